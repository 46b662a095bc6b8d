/*
 * Lists three language sources: custom, the system's, or the Unity editor's.
 */
using UnityEngine;

namespace NostalgiaEditor
{
    public enum LanguageMode
    {
        Custom,
        System,
        UnityEditor
    }
}
