/*
 * Custom Unity inspector for Tile assets. OnInspectorGUI edits the tile's serialized fields and
 * ends with ColliderGUI, which offers a popup to swap the collider type and embeds a nested editor
 * for the current collider. RebuildEditors is a separate entry that refreshes the
 * TileEditorTracker, draws a foldable title bar and body for each tile component, then the
 * add-component menu button with its script drop zone. OnEnable and OnDisable pair the undo-redo
 * subscription, the static current pointer and the cached collider editor, while OnDestroy
 * disposes the tracker. After undo or redo, colliders and components that are no longer persistent
 * are put back into the tile's asset.
 */
using System;
using UnityEditor;
using UnityEngine;
using Nostalgia;
using App.Resources;
using EditorSupport;

namespace NostalgiaEditor
{
	//------------------------------------------------------------------------------
	// Tile
	//------------------------------------------------------------------------------
	[CustomEditor (typeof(Tile))]
	public class TileInspector : Editor
	{
		// Private Classes ---------------------------------------
		private class TileInspectorStyles
		{
			/// <summary>
			/// Static initializers run once, on first use of this nested class, so every inspector
			/// instance shares the same style objects; ToggleStyle both sizes and paints the custom
			/// title bar.
			/// </summary>
			public static GUIStyle HeaderStyle = StringResources.StringResource218();
			public static GUIStyle BoxStyle = StringResources.StringResource439();
			public static GUIStyle ToggleStyle = StringResources.StringResource439();
			public static GUIStyle LabelStyle = StringResources.StringResource426();
			public static GUIStyle RemoveButtonStyle = StringResources.StringResource440();
		}

		/// <summary>
		/// Returning false stops Unity adding its own margins; OnInspectorGUI and the nested editor
		/// bodies apply inspectorDefaultMargins themselves where needed.
		/// </summary>
		public override bool UseDefaultMargins()
		{
			return false;
		}

		//■ InspectorTitlebar ■
		private const int ICON_SIZE = 16;

		/// <summary>
		/// Hash used as the hint when the custom title bar asks for its control id.
		/// </summary>
		private readonly static int _componentTitlebarHash = StringResources.StringResource262().GetHashCode();

		/// <summary>
		/// コンポーネントタイトルバーを描画
		/// </summary>
		/// <param name="expanded">展開</param>
		/// <param name="targetObject">タイトル</param>
		/// <returns>展開</returns>
		private static bool ComponentTitlebarInternal(bool expanded, UnityEngine.Object targetObject)
		{
			// 有効なオブジェクトであればnull扱いしない
			if (ComponentUtility.IsValidObject(targetObject))
			{
				// 従来メソッドを使用
				return EditorGUILayout.InspectorTitlebar(expanded, targetObject);
			}

			// カスタムタイトルバー
			var rect = GUILayoutUtility.GetRect(GUIContent.none, TileInspectorStyles.ToggleStyle);
			// Hot control and keyboard focus are tracked by this id, so the click, key and
			// highlight handling below all refer to the same control.
			int id = GUIUtility.GetControlID(_componentTitlebarHash, FocusType.Passive, rect);

			Event ec = Event.current;
			GUIContent componentName = EditorTools.GetContent(StringResources.StringResource241());
			// Row layout, e.g. for rect x=0, width 300 and 2px side padding: toggle 2..18, icon
			// 18..34, settings slot at 300-2-2-16=280, so the label starts at 38 and is
			// 280-34-4=242 wide.
			Rect toggleRect = new Rect(rect.x + TileInspectorStyles.ToggleStyle.padding.left, rect.y + TileInspectorStyles.ToggleStyle.padding.top, ICON_SIZE, ICON_SIZE);
			Rect iconRect = new Rect(toggleRect.xMax, toggleRect.y, ICON_SIZE, ICON_SIZE);
			Rect settingRect = new Rect(rect.xMax - TileInspectorStyles.ToggleStyle.padding.right - 2f - ICON_SIZE, toggleRect.y, ICON_SIZE, ICON_SIZE);//open setting

			Rect labelRect = new Rect(iconRect.xMax + 4f, toggleRect.y, settingRect.x - iconRect.xMax - 4f, toggleRect.height);

			// GetTypeForControl filters the current event for this id, so mouse events owned by
			// another hot control are not handled here.
			EventType typeForControl = ec.GetTypeForControl(id);
			switch(typeForControl)
			{
			case EventType.MouseDown:
				// Only a left click inside the bar takes focus and hot control; on the macOS
				// editor a click with Control held is left alone.
				if ((rect.Contains(ec.mousePosition) && ec.button == 0) && (Application.platform != RuntimePlatform.OSXEditor || !ec.control))
				{
					GUIUtility.keyboardControl = id;
					GUIUtility.hotControl = id;
					ec.Use();
				}
				break;

			case EventType.MouseUp:
				// Expansion flips only when the press started on this bar and the release is still
				// inside it; releasing elsewhere just gives up hot control.
				if (GUIUtility.hotControl == id)
				{
					GUIUtility.hotControl = 0;
					if (rect.Contains(ec.mousePosition))
					{
						expanded = !expanded;
					}
					ec.Use();
				}
				break;

			case EventType.KeyDown:
				// With keyboard focus, Left collapses and Right expands; other keys pass through
				// unused.
				if (GUIUtility.keyboardControl == id)
				{
					if (ec.keyCode == KeyCode.LeftArrow)
					{
						expanded = false;
						ec.Use();
					}
					if (ec.keyCode == KeyCode.RightArrow)
					{
						expanded = true;
						ec.Use();
					}
				}
				break;

			case EventType.Repaint:
				bool mouseover	= rect.Contains(ec.mousePosition);
				bool active		= GUIUtility.hotControl == id;
				bool focused	= GUIUtility.keyboardControl == id;

				// The background draws with expanded as its on state, so the foldout look follows
				// the value being returned.
				TileInspectorStyles.ToggleStyle.Draw(rect, GUIContent.none, mouseover, active, expanded, focused);

				// アイコン
				GUIStyle.none.Draw(iconRect, EditorTools.GetThumbnailContent(targetObject), mouseover, active, expanded, focused);

				// 名前
				TileInspectorStyles.LabelStyle.Draw (labelRect, componentName, mouseover, active, expanded, focused);

				// Drawn without content at a fixed 3px inset from the bar's top-left corner.
				TileInspectorStyles.RemoveButtonStyle.Draw(new Rect(rect.x + 3, rect.y + 3, ICON_SIZE, ICON_SIZE), mouseover, active, expanded, focused);
				break;
			}
			// ComponentTitlebar compares this with the value it passed in to detect a toggle.
			return expanded;
		}

		private void ComponentTitlebar(TileEditor[] activeEditors)
		{
			// Each tracked editor gets a title bar and, when expanded, its body, in the order the
			// tracker lists them.
			foreach (var editor in activeEditors)
			{
				var target = editor.component;

				if (ComponentUtility.IsExistObject(target))
				{
					// A control id is reserved per entry before its title bar, keyed on the
					// instance id when the component exists.
					GUIUtility.GetControlID(target.GetInstanceID(), FocusType.Passive);
				}
				else
				{
					//今の所存在しないけど、nullだとIDがなくて呼び出しでエラーになるから控えとく
					GUIUtility.GetControlID(componentNameId, FocusType.Passive);
				}

				var editorExpanded = editor.expanded;
				var expanded = ComponentTitlebarInternal(editorExpanded, target);

				// expanded is written back to the tracker entry only when the title bar changed
				// it.
				if (editorExpanded != expanded)
				{
					editor.expanded = expanded;
				}

				if (editor.expanded)
				{
					var componentEditor = editor.editor;
					if (componentEditor != null)
					{
						// The nested editor chooses its own margins through UseDefaultMargins.
						EditorGUILayout.BeginVertical(componentEditor.UseDefaultMargins() ? EditorStyles.inspectorDefaultMargins : GUIStyle.none);
						try
						{
							componentEditor.OnInspectorGUI();
						}
						catch (Exception e)
						{
							// Exceptions the helper marks for rethrow propagate; any other error
							// from the nested editor is logged so the remaining components still
							// draw.
							if (EditorTools.ShouldRethrowException(e))
							{
								throw;
							}

							Debug.LogException(e);
						}
						EditorGUILayout.EndVertical();
					}
					else
					{
						// Without an editor, the body shows the component's script as a disabled
						// object field when it can be resolved, followed by an error help box.
						EditorGUILayout.BeginVertical(EditorStyles.inspectorDefaultMargins);
						if (target != null)
						{
							var monoScript = EditorTools.GetMonoScript(target);
							if (monoScript != null)
							{
								EditorGUI.BeginDisabledGroup(true);
								EditorGUILayout.ObjectField(StringResources.StringResource242(), monoScript, typeof(MonoScript), false);
								EditorGUI.EndDisabledGroup();
							}
						}
						EditorGUILayout.HelpBox(Localization.GetWord(StringResources.StringResource243()), MessageType.Error);
						EditorGUILayout.EndVertical();
					}
				}
			}
		}

		/// <summary>
		/// 区切り線描画
		/// </summary>
		private void DrawSeparator(Rect rect)
		{
			// Draws only during Repaint; GUI.color is restored afterwards so the split tint does
			// not leak into later controls.
			if (Event.current.type == EventType.Repaint)
			{
				var color = GUI.color;
				GUI.color = EditorTools.GetSplitColor();
				GUI.DrawTexture(rect, EditorGUIUtility.whiteTexture);
				GUI.color = color;
			}
		}

		/// <summary>
		/// メニュー項目描画
		/// </summary>
		private void DrawMenuItem()
		{
			// A 1px layout rect that serves both as the separator line and as the top edge of the
			// drop area.
			var headerRect = GUILayoutUtility.GetRect(0f, 1f);
			DrawSeparator(headerRect);

			GUILayout.Space(5);
			Rect labelRect;
			EditorGUILayout.BeginHorizontal();
			{
				// Flexible space on both sides centers the fixed 230px button.
				GUILayout.FlexibleSpace();

				// ドロップダウンボタン
				const float menuWidth = 230;
				var content = new GUIContent(StringResources.StringResource240());
				// Height is measured at the fixed width so a label that wraps still fits.
				var height = TileInspectorStyles.HeaderStyle.CalcHeight(content, menuWidth);
				labelRect = GUILayoutUtility.GetRect(menuWidth, height, TileInspectorStyles.HeaderStyle);
				if(EditorTools.ButtonMouseDown(labelRect, content, TileInspectorStyles.HeaderStyle))
				{
					// The menu gets the button rect in screen coordinates so it can open next to
					// the button.
					TileContextMenus.instance.Menu(target as Tile, EditorTools.GUIToScreenRect(labelRect));

					// GUIの状態を抜ける
					GUIUtility.ExitGUI();
				}
				GUILayout.FlexibleSpace();
			}
			EditorGUILayout.EndHorizontal();

			// The drop area spans from the separator down to the button's bottom edge, across the
			// separator's full width.
			Rect bgRect = Rect.MinMaxRect(
				headerRect.xMin,
				headerRect.yMin,
				headerRect.xMax,
				labelRect.yMax
				);

			AddComponentFromDrop(bgRect);
		}

		/// <summary>
		/// ドロップされたスクリプトからTileComponentを追加
		/// </summary>
		private void AddComponentFromDrop(Rect rect)
		{
			// Events outside the area are ignored entirely, mouse-down included.
			if (!rect.Contains(Event.current.mousePosition))
			{
				return;
			}

			var eventType = Event.current.type;
			if (eventType == EventType.DragUpdated || eventType == EventType.DragPerform)
			{
				// Only MonoScripts whose class derives from TileComponent are taken; if none
				// match, visualMode is left unchanged and the drop is not accepted here.
				foreach (var obj in DragAndDrop.objectReferences)
				{
					var monoScript = obj as MonoScript;
					if (monoScript == null)
					{
						continue;
					}

					var componentType = monoScript.GetClass();
					if (componentType != null && componentType.IsSubclassOf(typeof(TileComponent)))
					{
						DragAndDrop.visualMode = DragAndDropVisualMode.Copy;
						// The loop tests the local eventType copy, so even after Use() marks the
						// event used, every further matching script in the same drop is added too.
						if (eventType == EventType.DragPerform)
						{
							(target as Tile).AddComponent(componentType);
							DragAndDrop.AcceptDrag();
						}
						Event.current.Use();
					}
				}
			}

			// A click inside the area clears keyboard focus and consumes the event.
			if (Event.current.type == EventType.MouseDown)
			{
				GUIUtility.keyboardControl = 0;
				Event.current.Use();
			}
		}

		/// <summary>
		/// aboutにも相当するのでシングルトン参照用
		/// </summary>
		private static TileInspector _instance;
		/// <summary>
		/// Holds the most recently enabled inspector; OnDisable on any instance sets it back to
		/// null.
		/// </summary>
		public static TileInspector current
		{
			get
			{
				return _instance;
			}
		}

		// プロパティ等の管理オブジェクト
		private TileEditorTracker _tracker;
		public TileEditorTracker tracker
		{
			get
			{
				// Built lazily for the current target and disposed in OnDestroy.
				if(_tracker == null)
				{
					_tracker = new TileEditorTracker(target as Tile);
				}
				return _tracker;
			}
		}

		/// <summary>
		/// Hint hashes for control ids: componentNameId stands in for components that do not exist,
		/// menuId is used for the collider header.
		/// </summary>
		private static readonly int componentNameId = StringResources.StringResource261().GetHashCode();
		private static readonly int menuId = StringResources.StringResource263().GetHashCode();

		/// <summary>
		/// 詳細描画
		/// </summary>
		public override void OnInspectorGUI()
		{
			using (new ProfilerScope(StringResources.StringResource247()))
			using (new ComponentUtility.InEditorScope())
			{
				var tileSetProp					= serializedObject.FindProperty(StringResources.StringResource248());
				var typeProp					= serializedObject.FindProperty(StringResources.StringResource249());
				var positionProp				= serializedObject.FindProperty(StringResources.StringResource250());
				var sizeProp					= serializedObject.FindProperty(StringResources.StringResource251());
				var widthProp					= serializedObject.FindProperty(StringResources.StringResource252());
				var heightProp					= serializedObject.FindProperty(StringResources.StringResource253());
				var colorProp					= serializedObject.FindProperty(StringResources.StringResource254());
				var animationProp				= serializedObject.FindProperty(StringResources.StringResource255());
				var animationFrameRateProp		= serializedObject.FindProperty(StringResources.StringResource256());
				var uvShiftInsideProp			= serializedObject.FindProperty(StringResources.StringResource257());
				var combinationGroupNameProp	= serializedObject.FindProperty(StringResources.StringResource258());
				var combinationSideFlagsProp	= serializedObject.FindProperty(StringResources.StringResource259());

				var tileColliderProp			= serializedObject.FindProperty(StringResources.StringResource260());

				EditorGUILayout.BeginVertical(EditorStyles.inspectorDefaultMargins);
				{
					// Update pulls the latest target values before drawing;
					// ApplyModifiedProperties at the end writes the edits back, including the
					// forced sizes below.
					serializedObject.Update();

					EditorGUILayout.PropertyField(tileSetProp);
					EditorGUILayout.PropertyField(typeProp);
					EditorGUILayout.PropertyField(positionProp);
					EditorGUILayout.PropertyField(sizeProp);

					var type = typeProp.enumValueIndex;
					// Only Plane tiles may span several cells, with width and height kept at 1 or
					// more; every other type is forced to 1x1.
					if(type == (int)Tile.Type.Plane)
					{
						EditorTools.IntMinField(widthProp, 1);
						EditorTools.IntMinField(heightProp, 1);
					}
					else
					{
						// Values are written only when they differ, so an untouched tile gets no
						// modified property.
						if(widthProp.intValue != 1)
						{
							widthProp.intValue = 1;
						}
						if(heightProp.intValue != 1)
						{
							heightProp.intValue = 1;
						}
					}

					EditorGUILayout.PropertyField(colorProp);
					// The animation value is kept at 1 or more.
					EditorTools.IntMinField(animationProp, 1);

					// アニメーション速度とUVのずらし
					EditorGUILayout.PropertyField(animationFrameRateProp);
					EditorGUILayout.PropertyField(uvShiftInsideProp);


					// 組み合わせ
					EditorGUILayout.PropertyField(combinationGroupNameProp);

					// Side flags appear for every non-Plane tile, and for a Plane tile only once a
					// combination group name is set.
					if(type != (int)Tile.Type.Plane || !string.IsNullOrEmpty(combinationGroupNameProp.stringValue))
					{
						EditorGUILayout.PropertyField(combinationSideFlagsProp);
					}
					ColliderGUI(tileColliderProp);

					serializedObject.ApplyModifiedProperties();
				}
				EditorGUILayout.EndVertical();
			}
		}

		internal void RebuildEditors()
		{
			// コンポーネントが更新される可能性があるため、一度更新
			tracker.RebuildIfNecessary();

			// インスペクタ描画
			ComponentTitlebar(tracker.activeEditors);

			// The menu button and its drop area come last, below the component list.
			DrawMenuItem();
		}

		void OnEnable()
		{
			// Subscribed here and removed in OnDisable, so the handler lives only while this
			// inspector is enabled.
			Undo.undoRedoPerformed += _OnUndoRedoPerformed;

			var tile = target as Tile;
			// A collider editor is built up front only when the tile already has a collider and
			// none is cached.
			if(_tileColliderEditor == null && tile.tileCollider != null)
				_tileColliderEditor = Editor.CreateEditor(tile.tileCollider) as TileColliderBaseInspector;

			_instance = this;
		}

		void OnDisable()
		{
			_instance = null;


			// The cached collider editor is an object of its own and is destroyed here so it does
			// not outlive the inspector.
			if(_tileColliderEditor != null)
			{
				GameObject.DestroyImmediate(_tileColliderEditor);
				_tileColliderEditor = null;
			}
			Undo.undoRedoPerformed -= _OnUndoRedoPerformed;
		}

		/// <summary>
		/// TileColliderやTileComponentが削除された場合はそのデータなどをアセットに戻す
		/// </summary>
		private void _OnUndoRedoPerformed()
		{
			var tile = target as Tile;
			// The target can be gone after undo, in which case nothing is done.
			if(tile == null)
				return;

			bool dirty = false;
			var collider = tile.tileCollider;
			// A collider or component that is not persistent after undo or redo is added back into
			// the tile's asset file as a sub-asset.
			if(collider != null && !EditorUtility.IsPersistent(collider))
			{
				AssetDatabase.AddObjectToAsset(collider, tile);
				dirty = true;
			}

			foreach(var c in tile.GetComponents<TileComponent>())
			{
				if(!EditorUtility.IsPersistent(c))
				{
					AssetDatabase.AddObjectToAsset(c, tile);
					dirty = true;
				}
			}

			// The tile is marked dirty only when something was re-added; Repaint runs in every
			// case so the inspector shows the restored state.
			if(dirty)
				EditorUtility.SetDirty(tile);

			Repaint();
		}

		void OnDestroy()
		{
			if(_tracker != null)
			{
				_tracker.Dispose();
				_tracker = null;
			}
		}


		// Collider ---------------------------------------------
		private Editor _tileColliderEditor;
		private Editor CreateOrDestoryColliderEditor()
		{
			// Returns the cached editor for the tile's collider, replacing it when stale; the
			// result can be null.
			var tile = target as Tile;

			// 破棄
			if(_tileColliderEditor != null)
			{
				// The cache is dropped when its target was destroyed, the tile has no collider
				// object, or that object is now a different one.
				if(_tileColliderEditor.target == null || tile.tileColliderObj == null ||
					_tileColliderEditor.target != tile.tileColliderObj)
				{
					UnityEngine.Object.DestroyImmediate(_tileColliderEditor);
					_tileColliderEditor = null;
				}
			}

			// 生成
			if(_tileColliderEditor == null && tile.tileColliderObj is TileColliderBase)
			{
				// A new editor is made only when the collider object is a TileColliderBase;
				// otherwise null is returned.
				_tileColliderEditor = Editor.CreateEditor(tile.tileCollider);
			}
			return _tileColliderEditor;
		}

		private void SetCollider(object type)
		{
			using(new ComponentUtility.InEditorScope())
			{
				// Everything below goes into a new named undo group, collapsed at the end so the
				// whole switch undoes in one step.
				Undo.IncrementCurrentGroup();
				Undo.SetCurrentGroupName(StringResources.StringResource244());

				// Callback from the collider type menu; the chosen System.Type arrives boxed as
				// object.
				var colliderType = (Type)type;
				var tile = target as Tile;
				// Nothing changes when the tile already has a collider of exactly this type; the
				// GetType() comparison treats a subclass as a different type.
				if(tile.tileCollider == null || tile.tileCollider.GetType() != colliderType)
				{
					//保持用に
					PhysicsMaterial2D material = null;
					// Defaults when there was no collider: no material, not a trigger, combine
					// taken from NostalgiaSettings and map splitting on.
					bool trigger = false;
					bool isCombine = NostalgiaSettings.tileColliderIsCombineDefault;
					bool isSplitMapCollider = true;

					if(tile.tileCollider != null)
					{
						material = tile.tileCollider.physicsMaterial;
						trigger = tile.tileCollider.isTrigger;
						// Combine settings are read only when the old collider implements
						// ITileColliderCombinable, and applied only when the new one does.
						if(tile.tileCollider is ITileColliderCombinable oldCombinable)
						{
							isCombine = oldCombinable.isCombine;
							isSplitMapCollider = oldCombinable.isSplitMapCollider;
						}
					}

					// Inspector破棄
					if(_tileColliderEditor != null)
					{
						// The old collider's editor is destroyed before SetTileCollider replaces
						// the collider, so it never draws the object being replaced.
						UnityEngine.Object.DestroyImmediate(_tileColliderEditor);
						_tileColliderEditor = null;
					}

					tile.SetTileCollider(colliderType);

					// If SetTileCollider leaves no collider, the carried settings are dropped.
					if(tile.tileCollider != null)
					{
						// Recorded before the carried values are written so they belong to the
						// same undo step.
						ComponentUtility.RecordObject(tile.tileCollider, StringResources.StringResource244());

						// 保持したものを適応
						tile.tileCollider.physicsMaterial = material;
						tile.tileCollider.isTrigger = trigger;
						if(tile.tileCollider is ITileColliderCombinable newCombinable)
						{
							newCombinable.isCombine = isCombine;
							newCombinable.isSplitMapCollider = isSplitMapCollider;
						}

						ComponentUtility.SetDirty(tile.tileCollider);
						_tileColliderEditor = Editor.CreateEditor(tile.tileCollider) as TileColliderBaseInspector;
					}
					// ChangedCollider runs whenever the type changed, with or without a new
					// collider.
					tile.ChangedCollider();
				}

				Undo.CollapseUndoOperations(Undo.GetCurrentGroup());
			}
		}

		private bool GetCollider(out Type colliderType)
		{
			colliderType = null;

			var tile = target as Tile;
			colliderType = tile.tileCollider != null ? tile.tileCollider.GetType() : null;
			return false;
		}

		/// <summary>
		/// Colliderの設定
		/// </summary>
		/// <param name="tileColliderProp"></param>
		private void ColliderGUI(SerializedProperty tileColliderProp)
		{
			var tile = target as Tile;

			GUIStyle titleLabelStyle = StringResources.StringResource245();
			var headerRect = GUILayoutUtility.GetRect(GUIContent.none, titleLabelStyle);
			var controlId = GUIUtility.GetControlID(menuId, FocusType.Passive, headerRect);

			// PrefixLabel draws the nicified property name and returns the remaining rect, used
			// for the collider type label.
			var labelRect = EditorGUI.PrefixLabel(headerRect, controlId, new GUIContent(ObjectNames.NicifyVariableName(tileColliderProp.name)));

			var popupContent = EditorGUIUtility.IconContent(StringResources.StringResource246());
			var popupContentSize = GUI.skin.button.CalcSize(popupContent);

			// 優先度が高くなるためボタンを右側へ優先
			labelRect.width -= popupContentSize.x + 2;
			// Example: a 200px remaining rect and a 24px icon button give a 174px label, with the
			// button at label.x+176, 2px to its right.
			var buttonRect = new Rect(labelRect);
			buttonRect.x += labelRect.width + 2;
			buttonRect.width = popupContentSize.x;

			var collider = tile.tileColliderObj;
			// type is null unless the collider is valid; it is passed to the menu as the current
			// choice.
			var type = ComponentUtility.IsValidObject(collider) ? collider.GetType() : null;

			GUIContent labelContent;
			// The label names the collider type, or shows one string resource for a missing
			// collider and another when there is none.
			if(ComponentUtility.IsValidObject(collider))
			{
				labelContent = EditorTools.GetContent(SetTileColliderMenu.GetName(type));
			}
			else if(ComponentUtility.IsMissingObject(collider))
			{
				labelContent = EditorTools.GetContent(StringResources.StringResource241());
			}
			else
			{
				labelContent = EditorTools.GetContent(StringResources.StringResource170());
			}

			var ec = Event.current;
			var typeForControl = ec.type;
			switch(typeForControl)
			{
			case EventType.MouseDown:
				// Any mouse-down over the label opens the type menu, which calls SetCollider when
				// an entry is chosen; the event is not consumed here.
				if(labelRect.Contains(ec.mousePosition))
				{
					//クリック
					SetTileColliderMenu.Open(labelRect, type, SetCollider);
				}
				break;

			case EventType.Repaint:
				titleLabelStyle.Draw(labelRect, labelContent, controlId);
				break;
			}

			// 設定項目開くボタン
			using(new EditorGUI.DisabledGroupScope(tile.tileCollider == null))
			{
				// The settings button is disabled while the tile has no collider.
				EditorGUI.BeginChangeCheck();

				// The toggle's state shows whether a collider window is already open for this
				// collider.
				var open = GUI.Toggle(
					buttonRect,
					EditColliderWindow.IsOpen(tile.tileCollider),
					EditorGUIUtility.IconContent(StringResources.StringResource246()),
					GUI.skin.button
					);

				// The window opens only when the toggle switches on; switching it off does nothing
				// here.
				if(EditorGUI.EndChangeCheck() && open)
				{
					EditColliderWindow.Open(buttonRect, tile.tileCollider);
				}
			}

			//ColliderがMissingならEditorを生成しないで墨ませる
			if(ComponentUtility.IsExistObject(collider))
			{
				// The nested collider editor is drawn inside a box, with the same exception
				// handling and missing-script fallback as the component bodies.
				EditorGUILayout.BeginVertical(GUI.skin.box);
				// Called on every GUI pass so a stale cached editor is replaced before drawing.
				var editor = CreateOrDestoryColliderEditor();
				if(editor != null)
				{
					EditorGUILayout.BeginVertical(editor.UseDefaultMargins() ? EditorStyles.inspectorDefaultMargins : GUIStyle.none);
					{
						try
						{
							editor.OnInspectorGUI();
						}
						catch(Exception e)
						{
							if(EditorTools.ShouldRethrowException(e))
							{
								throw;
							}

							Debug.LogException(e);
						}
					}
					EditorGUILayout.EndVertical();
				}
				else
				{
					EditorGUILayout.BeginVertical(EditorStyles.inspectorDefaultMargins);
					if(collider != null)
					{
						var monoScript = EditorTools.GetMonoScript(collider);
						if(monoScript != null)
						{
							EditorGUI.BeginDisabledGroup(true);
							EditorGUILayout.ObjectField(StringResources.StringResource242(), monoScript, typeof(MonoScript), false);
							EditorGUI.EndDisabledGroup();
						}
					}
					EditorGUILayout.HelpBox(Localization.GetWord(StringResources.StringResource243()), MessageType.Error);
					EditorGUILayout.EndVertical();
				}
				EditorGUILayout.EndVertical();
			}
		}
	}
}
