/*
 * Passes an object to Help.GetNiceHelpNameForObject and returns the help name it produces.
 */
using UnityEditor;
using UnityEngine;

namespace NostalgiaEditor.UnityEditorBridge {
    public static class HelpBridge {
        public static string GetNiceHelpNameForObject(Object obj) {
            return Help.GetNiceHelpNameForObject(obj);
        }
    }
}
