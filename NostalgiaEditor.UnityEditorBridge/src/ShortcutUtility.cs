/*
 * Returns the key combination text bound to a shortcut id, through the editor's shortcut
 * integration.
 */
using UnityEditor.ShortcutManagement;

namespace NostalgiaEditor.UnityEditorBridge {
    public static class ShortcutUtility {
        public static string GetKeyCombinationFor(string shortcutId) {
            return ShortcutIntegration.instance.GetKeyCombinationFor(shortcutId);
        }
    }
}
