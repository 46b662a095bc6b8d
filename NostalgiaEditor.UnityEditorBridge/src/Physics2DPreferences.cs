/*
 * Reads the 2D physics awake-collider outline color from EditorPrefs. The color is stored as four
 * float channels under one key prefix, and a fixed default is used for any channel that is not
 * set.
 */
using UnityEditor;
using UnityEngine;

namespace NostalgiaEditor.UnityEditorBridge {
    public static class Physics2DPreferences {
        const string UniqueSettingsKey = "UnityEditor.U2D.Physics/";
        const string ColliderAwakeOutlineColorKey = UniqueSettingsKey + "ColliderAwakeOutlineColor";

        static readonly Color DefaultColliderAwakeOutlineColor = new Color(0.568f, 0.956f, 0.545f, 1f);

        /// <summary>
        /// Each channel is read on its own, for example red under the key plus "_r", so a partly
        /// saved color mixes stored and default channels.
        /// </summary>
        static Color GetColor(string key, Color defaultColor) {
            return new Color(
                EditorPrefs.GetFloat(key + "_r", defaultColor.r),
                EditorPrefs.GetFloat(key + "_g", defaultColor.g),
                EditorPrefs.GetFloat(key + "_b", defaultColor.b),
                EditorPrefs.GetFloat(key + "_a", defaultColor.a)
            );
        }

        public static Color colliderAwakeColor {
            get { return GetColor(ColliderAwakeOutlineColorKey, DefaultColliderAwakeOutlineColor); }
        }
    }
}
