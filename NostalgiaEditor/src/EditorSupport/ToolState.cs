/*
 * Editor singleton whose only state is a public IsChanged flag.
 */
namespace EditorSupport
{
    internal sealed class ToolState : NostalgiaEditor.ScriptableSingleton<ToolState>
    {
        public bool IsChanged;
    }
}
