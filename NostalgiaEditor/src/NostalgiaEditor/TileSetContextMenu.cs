/*
 * Editor menu commands for TileSet assets. The Reset context command strips every tile and its
 * components, then copies serialized defaults from a hidden template TileSet onto the asset while
 * keeping its name. TileSetCreator adds Create menu entries: one starts naming a new asset in the
 * project window, the other builds a TileSet next to a selected texture or material, reusing or
 * creating the material it needs.
 */
using UnityEngine;
using UnityEditor;
using Nostalgia;
using System.Reflection;
using App.Resources;

namespace NostalgiaEditor
{
	/// <summary>
	/// TilesetのContextMenu
	/// </summary>
	public class TileSetContextMenu
	{
		// TileSetのパラメータ初期化用
		private static TileSet _tileSet;
		private static TileSet tileSet
		{
			get
			{
				if(_tileSet == null)
				{
					_tileSet = ScriptableObject.CreateInstance<TileSet>();
					// HideAndDontSave keeps the template out of the hierarchy and out of saved
					// scenes; it is created once and reused across resets.
					_tileSet.hideFlags |= HideFlags.HideAndDontSave;
				}
				return _tileSet;
			}
		}

		//------------------------------------------------
		// 右クリックメニュー表示
		[MenuItem("CONTEXT/TileSet/Reset")]
		static private void ReplaceParams(MenuCommand menuCommand)
		{
			var target = menuCommand.context as TileSet;
			var name = target.name;

			// Tiles are removed from the last index down, so removing one never shifts a tile that
			// is still to be visited.
			for(int i = target.tileCount - 1; i >= 0; --i)
			{
				var tile = target.GetTile(i);

				// Component Remove
				var components = tile.GetComponents<TileComponent>();
				foreach(var component in components)
				{
					tile.RemoveComponent(component);
				}

				target.RemoveTile(tile);
			}


			Undo.RegisterCompleteObjectUndo(target, StringResources.StringResource231());

			// CopySerialized overwrites all serialized fields, the name included, so the name
			// saved earlier is restored right after.
			EditorUtility.CopySerialized(TileSetContextMenu.tileSet, target);
			target.name = name;

			// The method is looked up by name among public and non-public instance methods and
			// invoked only if it is found.
			var method = target.GetType().GetMethod(StringResources.StringResource231(), BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			if(method != null)
			{
				method.Invoke(target, null);
			}

			EditorUtility.SetDirty(target);
		}
	}

	public class TileSetCreator
	{
		static Texture2D _iconTex;
		static Texture2D iconTex
		{
			get
			{
				if(_iconTex == null)
				{
					_iconTex = EditorGUIUtility.FindTexture(StringResources.StringResource264());
				}
				return _iconTex;
			}
		}

		[MenuItem("Assets/Create/Nostalgia/TileSet")]
		public static void CreateAsset()
		{
			// Instance id 0 with an end-name-edit action: the DoCreateTileSetAsset action receives
			// the chosen name once editing ends.
			ProjectWindowUtil.StartNameEditingIfProjectWindowExists(
				0,
				ScriptableObject.CreateInstance<DoCreateTileSetAsset>(),
				StringResources.StringResource265(),
				iconTex,
				null
			);
		}

		[MenuItem("Assets/Create/Nostalgia/TileSet from selected Texture or Material")]
		public static void CreateAssetFromSelection()
		{
			var path = AssetDatabase.GetAssetPath(Selection.activeObject);
			var directory = System.IO.Path.GetDirectoryName(path);
			var name = System.IO.Path.GetFileNameWithoutExtension(path);
			// The TileSet path sits in the selection's folder under the selection's file name,
			// made unique if already taken.
			var tsPath = AssetDatabase.GenerateUniqueAssetPath(directory + StringResources.StringResource5() + name + StringResources.StringResource266());

			var tileSet = ScriptableObject.CreateInstance<TileSet>();
			if(Selection.activeObject is Material material)
			{
				tileSet.material = material;
			}
			else if(Selection.activeObject is Texture2D texture2D)
			{
				var mtPath = directory + StringResources.StringResource5() + name + StringResources.StringResource6();
				tileSet.material = AssetDatabase.LoadAssetAtPath(mtPath, typeof(Material)) as Material;
				// An existing material at the sibling path is reused only when its main texture is
				// the selected texture; otherwise a new unique path is generated for a fresh
				// material.
				if(tileSet.material != null && tileSet.material.mainTexture != Selection.activeObject)
				{
					tileSet.material = null;
					mtPath = AssetDatabase.GenerateUniqueAssetPath(mtPath);
				}

				if(tileSet.material == null)
				{
					tileSet.material = new Material(Shader.Find(StringResources.StringResource7()));
					tileSet.material.mainTexture = Selection.activeObject as Texture2D;
					AssetDatabase.CreateAsset(tileSet.material, mtPath);
				}
			}
			AssetDatabase.CreateAsset(tileSet, tsPath);
			ProjectWindowUtil.ShowCreatedAsset(tileSet);
		}

		/// <summary>
		/// Validate the menu item defined by the function above.
		/// The menu item will be disabled if this function returns false.
		/// </summary>
		[MenuItem("Assets/Create/Nostalgia/TileSet from selected Texture or Material", true)]
		public static bool ValidateCreateAssetFromSelection()
		{
			return Selection.activeObject is Texture2D || Selection.activeObject is Material;
		}
	}
}
