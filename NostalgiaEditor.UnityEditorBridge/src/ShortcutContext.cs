/*
 * A tool context that always reports itself active. Register adds it to the editor's shortcut
 * context manager, and Deregister removes it.
 */
using UnityEditor.ShortcutManagement;

namespace NostalgiaEditor.UnityEditorBridge {
    // Simple shortcut context to just register individual shortcuts to
    public sealed class ShortcutContext : IShortcutToolContext
    {
        public bool active => true;
        public void Register() {
            ShortcutIntegration.instance.contextManager.RegisterToolContext(this);
        }

        public void Deregister() {
            ShortcutIntegration.instance.contextManager.DeregisterToolContext(this);
        }
    }
}
