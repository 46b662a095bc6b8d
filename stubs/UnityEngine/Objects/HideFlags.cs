// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
using System;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        HideInHierarchy = 1,
        HideInInspector = 2,
        NotEditable = 8,
        DontSave = 52,
        HideAndDontSave = HideInHierarchy | DontSave | NotEditable,
    }
}
