/*
 * Declares one operation that takes a GUIStyle to apply a style to.
 */
using UnityEngine;

namespace EditorSupport
{
    internal interface IStyleApplicator
    {
        void ApplyStyle(GUIStyle style);
    }
}
