/*
 * Draws a custom inspector for TileSet assets with four parts: a material field, a warning that
 * can switch the texture to point filtering, a foldout that turns checked sprite slices into new
 * tiles, and a split view with a tile grid on the left and the selected tile's own inspector on
 * the right. OnEnable resolves the target and sizes the import checkboxes through
 * UpdateImportedTile. OnInspectorGUI then calls DrawListArea before DrawDetailArea on each pass,
 * so an index changed in the grid is what the detail pane shows. tileIndex is shared by the list,
 * the detail pane, the import loop and the interactive preview.
 */
using System.Collections.Generic;
using UnityEditor;
using UnityEditor.AnimatedValues;
using UnityEditorInternal;
using UnityEditor.UIElements;
using UnityEngine;
using UnityEngine.UIElements;
using Nostalgia;
using static Nostalgia.ComponentUtility;
using TextureImporterUtility = NostalgiaEditor.UnityEditorBridge.TextureImporterUtility;
using EditorWindowUtility = NostalgiaEditor.UnityEditorBridge.EditorWindowUtility;

namespace NostalgiaEditor
{
	[CustomEditor(typeof(TileSet))]
	public class TileSetInspector : Editor
	{
		private TileSet tileSet;
		private int tileIndex;
		/// <summary>
		/// BoldStyle is a new GUIStyle copied from the skin's header style, so making it bold
		/// leaves the shared style unchanged.
		/// </summary>
		private static class Styles
		{
			public static readonly GUIStyle NormalStyle = "RL Background";
			public static readonly GUIStyle BoldStyle = new GUIStyle("RL Header");
			public static readonly GUIStyle BoxStyle = "IN Title";

			static Styles()
			{
				BoldStyle.fontStyle = FontStyle.Bold;
			}
		}

		/// <summary>
		/// Returns the toggled foldout state only when both the press and the release land on the
		/// rect. MouseDown claims hotControl, and MouseUp flips the state only if that same control
		/// still owns it. GUI.changed is set so surrounding change checks see the toggle.
		/// </summary>
		private bool Titlebar(bool foldout, string title, params GUILayoutOption[] options)
		{
			GUIStyle box = Styles.NormalStyle;
			GUIStyle header = Styles.BoldStyle;
			GUIContent content = new GUIContent(title);
			Rect rect = GUILayoutUtility.GetRect(content, box, options);
			// The ID is requested on every event in the same order, so the ID claimed at MouseDown
			// matches the one checked at MouseUp.
			int controlID = GUIUtility.GetControlID(tileHash, FocusType.Passive, rect);

			Event current = Event.current;
			switch (current.type)
			{
				case EventType.MouseDown:
					if (current.button == 0 && rect.Contains(current.mousePosition))
					{
						GUIUtility.hotControl = controlID;
						current.Use();
					}
					break;
				case EventType.MouseUp:
					if (GUIUtility.hotControl == controlID && rect.Contains(current.mousePosition))
					{
						foldout = !foldout;
						GUI.changed = true;
						GUIUtility.hotControl = 0;
						current.Use();
					}
					break;
				case EventType.Repaint:
					// The foldout flag is passed as the "on" state, so both styles draw their
					// active look while the foldout is open.
					box.Draw(rect, GUIContent.none, controlID, foldout);
					header.Draw(rect, content, controlID, foldout);
					break;
			}

			return foldout;
		}

		[SerializeField] private bool _ImportFoldout;
		/// <summary>
		/// Holds one checkbox per sprite slice of the material's texture. It is null when there is
		/// no material, no texture, or no sprite mode.
		/// </summary>
		private bool[] importSelection;

		void OnEnable()
		{
			tileSet = target as TileSet;

			Undo.undoRedoPerformed += UndoRedoPerformed;

			UpdateImportedTile();
		}

		void OnDisable()
		{
			Undo.undoRedoPerformed -= UndoRedoPerformed;

			if (tileEditor != null)
			{
				DestroyImmediate(tileEditor);
				tileEditor = null;
			}
		}

		/// <summary>
		/// After undo or redo, a tile in the list may no longer be stored in the asset file. Each
		/// such tile is added back as a sub-asset of the tile set, and the set is marked dirty only
		/// if at least one tile was re-added.
		/// </summary>
		void UndoRedoPerformed()
		{
			bool isModified = false;

			int count = tileSet.tileCount;
			Tile tile;
			for (int i = 0; i < count; i++)
			{
				tile = tileSet.GetTile(i);
				if (!EditorUtility.IsPersistent(tile))
				{
					AssetDatabase.AddObjectToAsset(tile, tileSet);
					isModified = true;
				}
			}

			if (isModified)
			{
				EditorUtility.SetDirty(tileSet);
			}
		}

		/// <summary>
		/// Returning false drops the standard inspector padding so the split view can use the full
		/// width. Sections that need padding open their own inspectorDefaultMargins group.
		/// </summary>
		public override bool UseDefaultMargins()
		{
			return false;
		}

		public override void OnInspectorGUI()
		{
			using (new ProfilerScope("TileSetInspector.GUI"))
			using (new InEditorScope())
			{
				// calc height
				GUILayoutOption height = null;
				// Finds the inspector window's main scroll view and takes its viewport height
				// minus 4. It then subtracts this object's title bar and help box heights when
				// those containers exist. For example, a 600 viewport with a 22 title bar gives
				// 574. With no window or scroll view, the outer group keeps its natural height.
				EditorWindow window = EditorWindowUtility.current;
				ScrollView scrollView = null;
				if (window != null)
				{
					scrollView = window.rootVisualElement.Q<ScrollView>("", "unity-inspector-main-container");
				}

				if (scrollView != null)
				{
					var container = scrollView.contentViewport;
					float availableHeight = container.layout.height - 4;

					string title = ObjectNames.GetInspectorTitle(target);
					var titlebar = container.Q<IMGUIContainer>(title + "_IMGUIContainer");
					if (titlebar != null)
					{
						availableHeight -= titlebar.layout.height;
					}

					var warning = container.Q<IMGUIContainer>(title + "_HelpBox_IMGUIContainer");
					if(warning != null)
					{
						availableHeight -= warning.layout.height;
					}

					height = GUILayout.Height(availableHeight);
				}

				if (height != null)
				{
					EditorGUILayout.BeginVertical(height);
				}
				else
				{
					EditorGUILayout.BeginVertical();
				}

				EditorGUILayout.BeginVertical(EditorStyles.inspectorDefaultMargins);
				// The material field goes through SerializedObject, with Update before and Apply
				// after. A change resizes the import selection, because the new texture may have a
				// different slice count.
				serializedObject.Update();
				EditorGUI.BeginChangeCheck();
				EditorGUILayout.PropertyField(serializedObject.FindProperty("m_Material"));

				if (EditorGUI.EndChangeCheck())
				{
					UpdateImportedTile();
				}

				serializedObject.ApplyModifiedProperties();
				EditorGUILayout.EndVertical();

				if (tileSet.material != null)
				{
					EditorGUILayout.BeginVertical(EditorStyles.inspectorDefaultMargins);

					TextureImporter importer = null;
					if(tileSet.material.mainTexture != null)
					{
						string assetPath = AssetDatabase.GetAssetPath(tileSet.material.mainTexture);
						importer = AssetImporter.GetAtPath(assetPath) as TextureImporter;

						if(importer != null && importer.filterMode != FilterMode.Point)
						{
							if (EditorTools.HelpButton("You are not using Point Filter.", "Do you want to change?", MessageType.Warning))
							{
								// Undo is recorded before the filter mode changes. The reimport is
								// forced and synchronous, so the texture is updated before the
								// next repaint.
								Undo.RecordObject(importer, "Set FilterMode to Point");
								importer.filterMode = FilterMode.Point;
								AssetDatabase.ImportAsset(assetPath, ImportAssetOptions.ForceUpdate | ImportAssetOptions.ForceSynchronousImport);
								EditorUtility.SetDirty(importer);
							}
						}
					}

					// 分割されたスプライトから生成する
					_ImportFoldout = Titlebar(_ImportFoldout, "Create Tile from Sliced Sprite");
					if (_ImportFoldout)
					{
						EditorGUILayout.BeginVertical(Styles.BoxStyle);

						// Slicing needs a sprite import mode other than None; otherwise a warning
						// box is shown instead.
						if (importer != null && importer.spriteImportMode != SpriteImportMode.None)
						{
							EditorGUILayout.BeginHorizontal();

							float labelWidth = EditorGUIUtility.labelWidth;
							EditorGUIUtility.labelWidth = 90;
							// tileSize becomes the size of every tile imported below. previewSize
							// scales the thumbnails between 1x and 5x.
							tileSize = EditorGUILayout.IntField("Tile Size", tileSize);
							EditorGUIUtility.labelWidth = labelWidth;

							GUILayout.FlexibleSpace();

							previewSize = GUILayout.HorizontalSlider(previewSize, 1, 5, GUILayout.Width(100));

							EditorGUILayout.EndHorizontal();

							importPos = EditorGUILayout.BeginScrollView(importPos, false, false, GUI.skin.horizontalScrollbar, GUI.skin.verticalScrollbar, App.Resources.StringResources.StringResource209(), GUILayout.Height(300));

							var spriteMetaDatas = TextureImporterUtility.GetSpriteMetaDatas(importer);

							// The array is rebuilt, which clears all checks, whenever the slice
							// count differs from its length, for example after the texture is
							// re-sliced elsewhere.
							if (importSelection == null || importSelection.Length != spriteMetaDatas.Length)
							{
								importSelection = new bool[spriteMetaDatas.Length];
							}

							for (int i = 0; i < spriteMetaDatas.Length; i++)
							{
								var spriteMetaData = spriteMetaDatas[i];

								RectOffset padding = new RectOffset(4, 4, 4, 4);

								EditorGUILayout.BeginHorizontal(Styles.BoxStyle);

								importSelection[i] = EditorGUILayout.ToggleLeft("", importSelection[i], GUILayout.Width(16));

								// Each thumbnail box is the slice size times previewSize plus 8,
								// and the padding then trims 4 from each side. A 16x16 slice at
								// scale 2 gets a 40x40 box and a 32x32 drawing area.
								float previewWidth = spriteMetaData.rect.width * previewSize + 8;
								float previewHeight = spriteMetaData.rect.height * previewSize + 8;
								Rect area = GUILayoutUtility.GetRect(previewWidth, previewWidth, previewHeight, previewHeight, GUILayout.ExpandHeight(false), GUILayout.ExpandWidth(false));
								area = padding.Remove(area);

								// Divides the slice's pixel rect by the texture size to get 0 to 1
								// texture coordinates for the thumbnail.
								Rect tileRect = new Rect(
									spriteMetaData.rect.x / tileSet.material.mainTexture.width,
									spriteMetaData.rect.y / tileSet.material.mainTexture.height,
									spriteMetaData.rect.width / tileSet.material.mainTexture.width,
									spriteMetaData.rect.height / tileSet.material.mainTexture.height);
								GUI.DrawTextureWithTexCoords(area, tileSet.material.mainTexture, tileRect);

								EditorGUILayout.LabelField(spriteMetaData.name);

								EditorGUILayout.EndHorizontal();
							}

							EditorGUILayout.EndScrollView();

							EditorGUILayout.BeginHorizontal();
							if (GUILayout.Button("Select All", EditorStyles.miniButtonLeft, GUILayout.Width(100)))
							{
								for (int i = 0; i < spriteMetaDatas.Length; i++)
								{
									importSelection[i] = true;
								}
							}
							if (GUILayout.Button("DeSlect All", EditorStyles.miniButtonRight, GUILayout.Width(100)))
							{
								for (int i = 0; i < spriteMetaDatas.Length; i++)
								{
									importSelection[i] = false;
								}
							}

							EditorGUILayout.Space();

							// Import Selected is enabled only while at least one slice is checked.
							bool enabled = false;
							for (int i = 0; i < spriteMetaDatas.Length; i++)
							{
								if (importSelection[i]) { enabled = true; break; }
							}

							GUI.enabled = enabled;
							if (GUILayout.Button("Import Selected", EditorStyles.miniButton, GUILayout.Width(100)))
							{
								for (int i = 0; i < spriteMetaDatas.Length; i++)
								{
									if (importSelection[i])
									{
										var spriteMetaData = spriteMetaDatas[i];
										var tile = tileSet.AddTile();
										Undo.RecordObject(tileSet, "New Tile from Sprite");
										tile.name = spriteMetaData.name;
										// The y value is measured from the top by subtracting the
										// slice's yMax from the texture height. For example, a
										// 16-high slice at y=48 in a 64-high texture becomes y=0.
										tile.position = new Vector2(
											spriteMetaData.rect.x,
											tileSet.material.mainTexture.height - spriteMetaData.rect.yMax);
										tile.size = tileSize;

										EditorUtility.SetDirty(tileSet);

										// Selects the newest tile, so after a batch import the
										// last imported tile is shown in the detail pane.
										tileIndex = tileSet.tileCount - 1;
									}
								}
							}
							// GUI.enabled is restored so later controls are not left disabled.
							GUI.enabled = true;

							EditorGUILayout.EndHorizontal();
						}
						else
						{
							EditorGUILayout.HelpBox(Localization.GetWord("Textureのスプライトモードを設定してください。"), MessageType.Warning);
						}

						EditorGUILayout.Space();

						EditorGUILayout.EndVertical();
					}

					EditorGUILayout.EndVertical();

					EditorGUILayout.Space();

					using (new EditorGUILayout.HorizontalScope())
					{
						using (new EditorGUILayout.VerticalScope(GUILayout.Width(NostalgiaSettings.tileSetTilesWidth)))
						{
							DrawListArea();
						}

						EditorTools.DrawBorderLastRect();

						// Dragging the splitter sets the list column width, with a minimum of 200,
						// and stores it in NostalgiaSettings.
						NostalgiaSettings.tileSetTilesWidth = splitter.SliderValue(NostalgiaSettings.tileSetTilesWidth, 200, float.MaxValue);

						using (new EditorGUILayout.VerticalScope())
						{
							DrawDetailArea();
						}

						EditorTools.DrawBorderLastRect();
					}
				}
				else
				{
					EditorGUILayout.HelpBox(Localization.GetWord("まずはタイルセットに設定するマテリアルを登録してください。"), MessageType.Warning);
				}

				EditorGUILayout.EndVertical();
			}
		}

		private EditorSupport.TileGridView tileGridView = new EditorSupport.TileGridView();
		private EditorSupport.HorizontalSliderControl splitter = new EditorSupport.HorizontalSliderControl();

		private int tileSize = 32;
		private float previewSize = 1;
		private Vector2 importPos = Vector2.zero;
		private Vector2 tilesPos = Vector2.zero;

		void UpdateImportedTile()
		{
			if (tileSet.material != null && tileSet.material.mainTexture != null)
			{
				TextureImporter importer = AssetImporter.GetAtPath(AssetDatabase.GetAssetPath(tileSet.material.mainTexture)) as TextureImporter;

				if (importer != null && importer.spriteImportMode != SpriteImportMode.None)
				{
					importSelection = new bool[TextureImporterUtility.GetSpriteMetaDatas(importer).Length];
				}
				else
				{
					importSelection = null;
				}
			}
			else
			{
				importSelection = null;
			}
		}

		#region Detail Area
		private static int tileHash = "_IMGUIContainer".GetHashCode();

		/// <summary>
		/// Caches each tile's expanded state as 1 for expanded and 0 for collapsed. A missing entry
		/// or -1 is filled from Unity's per-object inspector expanded flag on first query.
		/// </summary>
		private Dictionary<Tile, int> isShowDetails = new Dictionary<Tile, int>();

		bool HasShowDetails(Tile tile)
		{
			if (tile == null)
			{
				return false;
			}

			int value = -1;
			if (!isShowDetails.TryGetValue(tile, out value) || value == -1)
			{
				value = InternalEditorUtility.GetIsInspectorExpanded(tile) ? 1 : 0;
				isShowDetails.Add(tile, value);
			}
			return value == 1;
		}

		void SetShowDetails(Tile tile, bool value)
		{
			if (tile == null)
			{
				return;
			}

			// Writes both Unity's flag and the cache so the two stay in step.
			InternalEditorUtility.SetIsInspectorExpanded(tile, value);
			isShowDetails[tile] = value ? 1 : 0;
		}

		void DrawDetailArea()
		{
			using (new EditorGUILayout.HorizontalScope(EditorStyles.toolbar))
			{
				EditorTools.ToolbarLabel(EditorTools.GetContent("Tile Details"));
			}

			tilesPos = EditorGUILayout.BeginScrollView(tilesPos, false, false, GUIStyle.none, GUI.skin.verticalScrollbar, GUI.skin.scrollView, GUILayout.ExpandWidth(true));

			// The pane stays empty when tileIndex is out of range, such as -1 on a tile set with
			// no tiles.
			if (0 <= tileIndex && tileIndex < tileSet.tileCount)
			{
				Tile tile = tileSet.GetTile(tileIndex);
				if (tile != null)
				{
					// The nested editor is rebuilt only when the selected tile changes. The old
					// one is destroyed first.
					if (tileEditor == null)
					{
						tileEditor = CreateEditor(tile);
					}
					else if (tileEditor.target != tile)
					{
						DestroyImmediate(tileEditor);
						tileEditor = CreateEditor(tile);
					}

					if (tileEditor != null)
					{
						GUILayout.Space(-2f);

						bool show = HasShowDetails(tile);
						bool showAfter = EditorGUILayout.InspectorTitlebar(show, tile);
						if (showAfter != show)
						{
							SetShowDetails(tile, showAfter);
						}

						// Uses the state from before the title bar click, so a toggle shows on the
						// next GUI pass.
						if (show)
						{
							using (new EditorGUILayout.VerticalScope(tileEditor.UseDefaultMargins() ? EditorStyles.inspectorDefaultMargins : GUIStyle.none))
							{
								float labelWidth = EditorGUIUtility.labelWidth;
								// Narrows the label width to 90% for the nested inspector and
								// restores it in finally, even when drawing throws. Exceptions
								// that EditorTools.ShouldRethrowException flags are rethrown; all
								// others are logged so the rest of this inspector still draws.
								EditorGUIUtility.labelWidth = labelWidth * 0.9f;
								try
								{
									tileEditor.OnInspectorGUI();
								}
								catch (System.Exception exception)
								{
									if (EditorTools.ShouldRethrowException(exception))
									{
										throw;
									}
									Debug.LogException(exception);
								}
								finally
								{
									EditorGUIUtility.labelWidth = labelWidth;
								}
							}
						}

						if (tileEditor is TileInspector tmpTileEditor)
						{
							tmpTileEditor.RebuildEditors();
						}
					}
				}
			}

			EditorGUILayout.EndScrollView();
		}
		#endregion

		#region List Area
		/// <summary>
		/// ----------- The left side list of images -----------
		/// </summary>
		void DrawListArea()
		{
			// With zero tiles the upper bound is -1, and the clamp yields -1, which disables
			// Insert and Remove below.
			tileIndex = Mathf.Clamp(tileIndex, 0, tileSet.tileCount - 1);

			tileGridView.tileSet = tileSet;
			tileGridView.currentTile = tileSet.GetTile(tileIndex);
			tileGridView.OnGUILayout(GUILayout.ExpandHeight(true));

			// The grid may change currentTile on a click. The new index is read back, and keyboard
			// focus is cleared so an active text field does not carry its edit over to the newly
			// selected tile.
			int newIndex = tileSet.IndexOfTile(tileGridView.currentTile);
			if (newIndex != tileIndex)
			{
				tileIndex = newIndex;
				GUIUtility.keyboardControl = 0;
			}

			// Left-hand side tile set management buttons
			EditorGUILayout.BeginHorizontal(EditorStyles.toolbar);
			{
				GUILayout.FlexibleSpace();

				GUI.enabled = tileIndex >= 0;
				if (GUILayout.Button("Insert: " + tileIndex.ToString(), EditorStyles.toolbarButton, GUILayout.MinWidth(100)))
				{
					tileSet.InsertTile(tileIndex);
					GUIUtility.keyboardControl = 0;
				}

				GUI.enabled = true;
				if (GUILayout.Button("Add", EditorStyles.toolbarButton))
				{
					tileSet.AddTile();
					tileIndex = tileSet.tileCount - 1;
					GUIUtility.keyboardControl = 0;
				}

				GUI.enabled = 0 <= tileIndex && tileIndex < tileSet.tileCount;
				GUILayout.Space(4);
				var color = GUI.color;
				GUI.color = Color.red;
				if (GUILayout.Button("Remove", EditorStyles.toolbarButton))
				{
					Tile tile = tileSet.GetTile(tileIndex);
					tileSet.RemoveTile(tile);
					// Clamping after removal selects the new last tile when the last one was
					// removed, or -1 when no tiles remain.
					tileIndex = Mathf.Clamp(tileIndex, 0, tileSet.tileCount - 1);
				}
				GUI.color = color;
				GUI.enabled = true;
			}
			EditorGUILayout.EndHorizontal();
		}
		#endregion

		#region Preview

		/// <summary>
		/// A preview is offered only when the material has a main texture. The interactive preview
		/// passes true and the current tileIndex; the static preview passes false and 0.
		/// </summary>
		public override bool HasPreviewGUI()
		{
			return tileSet.material != null && tileSet.material.mainTexture != null;
		}

		public override void OnInteractivePreviewGUI(Rect r, GUIStyle background)
		{
			EditorTools.DrawTileSetPreview(r, tileSet, background, true, tileIndex);
		}

		public override void OnPreviewGUI(Rect r, GUIStyle background)
		{
			EditorTools.DrawTileSetPreview(r, tileSet, background, false, 0);
		}

		#endregion

		#region Focus

		private Editor tileEditor;

		/// <summary>
		/// Runs on editor load and destroys every TileInspector still in memory, including nested
		/// editors created by DrawDetailArea.
		/// </summary>
		[InitializeOnLoadMethodAttribute]
		private static void DestroyTileInspectors()
		{
			foreach (TileInspector tileInspector in Resources.FindObjectsOfTypeAll<TileInspector>())
			{
				DestroyImmediate(tileInspector);
			}
		}
		#endregion

	}
}
