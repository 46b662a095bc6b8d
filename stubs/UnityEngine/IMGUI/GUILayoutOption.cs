// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
namespace UnityEngine
{
    public sealed class GUILayoutOption
    {
        internal enum Type { Width, Height, MinWidth, MinHeight, ExpandWidth, ExpandHeight }

        internal readonly Type type;
        internal readonly float value;

        internal GUILayoutOption(Type type, float value)
        {
            this.type = type;
            this.value = value;
        }
    }
}
