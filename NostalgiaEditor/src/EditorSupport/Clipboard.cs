/*
 * Holds one hidden Map that CopyMap fills from a source and PasteMapValues copies onto a target.
 * The hidden holder object is created on the first copy and reused by every later copy.
 */
using Nostalgia;
using UnityEngine;

namespace EditorSupport
{
    /// <summary>
    /// Map の「Copy Component」「Paste Component Values」で使うクリップボード
    /// </summary>
    internal static class Clipboard
    {
        // コピー元が変更・削除されても残るよう、切り離した複製を持つ
        private static Map s_Map;

        public static bool hasMap
        {
            get { return s_Map != null; }
        }

        public static void CopyMap(Map source)
        {
            if (s_Map == null)
            {
                var gameObject = new GameObject(source.name);
                // HideAndDontSave keeps the holder out of the hierarchy and out of saved scenes,
                // and stops a scene load from destroying it.
                gameObject.hideFlags = HideFlags.HideAndDontSave;
                s_Map = gameObject.AddComponent<Map>();
            }

            s_Map.Copy(source);
        }

        /// <summary>
        /// Check hasMap first: before the first CopyMap nothing is stored to paste from.
        /// </summary>
        public static void PasteMapValues(Map map)
        {
            map.Copy(s_Map);
        }
    }
}
