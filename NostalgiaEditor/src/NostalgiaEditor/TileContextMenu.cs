/*
 * Adds three commands to the context menu of a Tile in the inspector: a reset that restores
 * default values but keeps the tile's set and component list, pasting a copied component as a new
 * one, and opening the tile's script. Two private Tile fields are found by reflection on first use
 * and cached in static fields. A hidden, lazily created Tile gives the default values for the
 * reset. Each validate function shares its command's menu path and decides whether that menu item
 * is enabled.
 */
using System.Reflection;
using App.Resources;
using Nostalgia;
using UnityEditor;
using UnityEngine;

namespace NostalgiaEditor
{
    public class TileContextMenu
    {
        /// <summary>
        /// Null until the first Get_ call looks the field up, then reused for every later call.
        /// </summary>
        private static FieldInfo fieldTileSet;
        private static FieldInfo fieldTileComponents;
        /// <summary>
        /// Hidden template Tile whose serialized values are copied over a tile during reset; it is
        /// created once and kept across calls.
        /// </summary>
        private static Tile s_tempTileForReset;

        static FieldInfo Get_Tile_TileSet()
        {
            if (fieldTileSet == null) {
                fieldTileSet = typeof(Tile).GetField(StringResources.StringResource238(),
                    BindingFlags.NonPublic | BindingFlags.Instance);
            }
            return fieldTileSet;
        }

        static FieldInfo Get_Tile_TileComponents()
        {
            if (fieldTileComponents == null) {
                fieldTileComponents = typeof(Tile).GetField(StringResources.StringResource239(),
                    BindingFlags.NonPublic | BindingFlags.Instance);
            }
            return fieldTileComponents;
        }

        static Tile Get_Tile_TempForReset()
        {
            if (s_tempTileForReset == null) {
                s_tempTileForReset = ScriptableObject.CreateInstance(typeof(Tile)) as Tile;
                // HideAndDontSave keeps the template out of the hierarchy and out of saved data,
                // and NotEditable blocks edits that would change the defaults it supplies.
                s_tempTileForReset.hideFlags = HideFlags.HideAndDontSave | HideFlags.NotEditable;
            }
            return s_tempTileForReset;
        }

        [MenuItem("CONTEXT/Tile/Reset", false, 0)]
        static void Tile_Reset(MenuCommand command)
        {
            var tile = command.context as Tile;
            // The tile set and component list are read before the overwrite so they can be written
            // back after it; the list is copied into a new List instance.
            var tileSet = tile.tileSet;
            var tileComponents = new System.Collections.Generic.List<TileComponent>(Get_Tile_TileComponents().GetValue(tile) as System.Collections.Generic.List<TileComponent>);

            // Registered before any change so that a single undo reverts the whole reset.
            Undo.RegisterCompleteObjectUndo(tile, StringResources.StringResource231());
            // Replaces every serialized value on the tile with the template's defaults, including
            // the two fields restored below.
            EditorUtility.CopySerialized(Get_Tile_TempForReset(), tile);
            Get_Tile_TileSet().SetValue(tile, tileSet);
            Get_Tile_TileComponents().SetValue(tile, tileComponents);
            // Looks up an instance method of any visibility on the tile's runtime type, named by
            // the same resource string as the undo label; it is invoked without arguments only if
            // it exists.
            var methodInfo = tile.GetType().GetMethod(StringResources.StringResource231(),
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (methodInfo != null) {
                methodInfo.Invoke(tile, null);
            }
        }

        [MenuItem("CONTEXT/Tile/Paste Component As New", true, 100)]
        static bool Tile_PasteComponentValidate(MenuCommand command)
        {
            // The paste item is enabled only while a tile component has been copied.
            return TileComponentUtility.IsCopiedComponent();
        }

        [MenuItem("CONTEXT/Tile/Paste Component As New", false, 100)]
        static void Tile_PasteComponent(MenuCommand command)
        {
            TileComponentUtility.PasteComponentAsNew(command.context as Tile);
        }

        [MenuItem("CONTEXT/Tile/Edit Script", true, 200)]
        static bool EditScriptValidate(MenuCommand command)
        {
            // MonoScript converts to bool, so the item is disabled when the tile has no script
            // asset.
            return MonoScript.FromScriptableObject(command.context as Tile);
        }

        [MenuItem("CONTEXT/Tile/Edit Script", false, 200)]
        static void EditScript(MenuCommand command)
        {
            var script = MonoScript.FromScriptableObject(command.context as Tile);
            if (script)
                AssetDatabase.OpenAsset(script);
        }
    }
}
