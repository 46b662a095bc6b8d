/*
 * Reads the editor's current language from LocalizationDatabase and returns it unchanged.
 */
using UnityEditor;

namespace NostalgiaEditor.UnityEditorBridge {
    public static class LocalizationDatabaseBridge {
        public static UnityEngine.SystemLanguage currentEditorLanguage {
            get { return LocalizationDatabase.currentEditorLanguage; }
        }
    }
}
