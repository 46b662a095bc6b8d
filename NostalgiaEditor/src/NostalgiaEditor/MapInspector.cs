/*
 * Custom inspector for Map components. It edits the tile set, sorting, color and edge-combine
 * fields, offers a button to open the map edit tool window, and renders a preview of the map's
 * chunk meshes. OnEnable caches the target and the serialized properties once. OnInspectorGUI
 * writes tileSet straight onto the object, and writes the other fields through serializedObject
 * between Update and ApplyModifiedProperties. The preview utility is created lazily from
 * OnPreviewSettings or OnPreviewGUI and released in OnDisable. Only non-canvas maps get a preview.
 */
namespace NostalgiaEditor
{
	using App.Resources;
	using Nostalgia;
	using NostalgiaEditor.UnityEditorBridge;
	using UnityEditor;
	using UnityEngine;

	[CustomEditor(typeof(Map))]
	public class MapInspector : Editor
	{
		private Map _map;

		private SerializedProperty _spSortingLayer;
		private SerializedProperty _spOrderInLayer;
		private SerializedProperty _spColor;
		private SerializedProperty _spEdgeCombine;

		private PreviewRenderUtility _previewUtil;

		//////////////////////////////////////////////////////////////////////////

		private void OnEnable()
		{
			// Properties are looked up once by name; FindProperty returns null when no serialized
			// field matches.
			_map             = target as Map;
			_spSortingLayer  = serializedObject.FindProperty(StringResources.StringResource138());
			_spOrderInLayer  = serializedObject.FindProperty(StringResources.StringResource139());
			_spColor         = serializedObject.FindProperty(StringResources.StringResource140());
			_spEdgeCombine   = serializedObject.FindProperty(StringResources.StringResource141());
		}

		public override void OnInspectorGUI()
		{
			using (new ProfilerScope(StringResources.StringResource142()))
			using (new ComponentUtility.InEditorScope())
			{
				// Help box
				if (QualitySettings.antiAliasing != 0)
				{
					// Shown whenever antialiasing is on; pressing the button opens a project
					// settings page.
					if (EditorTools.HelpButton(StringResources.StringResource143(), StringResources.StringResource144(), MessageType.Warning))
					{
						SettingsService.OpenProjectSettings(StringResources.StringResource145());
					}
				}

				// Tile set
				EditorGUI.BeginChangeCheck();
				var tileSet = EditorGUILayout.ObjectField(StringResources.StringResource146(), _map.tileSet, typeof(TileSet), false) as TileSet;
				if (EditorGUI.EndChangeCheck())
				{
					// Only written on a real change, so frames without edits leave the field
					// untouched.
					_map.tileSet = tileSet;
				}

				using (new ProfilerScope(StringResources.StringResource147()))
				{
					// Runs after the direct tileSet write, so the serialized copy reflects it
					// before the property fields draw.
					serializedObject.Update();
				}

				using (new ProfilerScope(StringResources.StringResource148()))
				{
					EditorGUILayout.Space();
					// Sorting Layer & Order
					if (!_map.isCanvas)
					{
						// Sorting layer and order are hidden for canvas maps.
						EditorGUILayoutBridge.SortingLayerField(EditorTools.GetContent(StringResources.StringResource149()), _spSortingLayer, EditorStyles.popup, EditorStyles.label);
						EditorGUILayout.PropertyField(_spOrderInLayer, EditorTools.GetContent(StringResources.StringResource150()));
						EditorGUILayout.Space();
					}

					// Other fields
					EditorGUILayout.PropertyField(_spColor);
					EditorGUILayout.PropertyField(_spEdgeCombine);
				}

				using (new ProfilerScope(StringResources.StringResource151()))
				{
					serializedObject.ApplyModifiedProperties();
				}

				// Detect redo/undo event after value changed
				if (Event.current.type == EventType.ValidateCommand || Event.current.type == EventType.ExecuteCommand)
				{
					if (Event.current.commandName == StringResources.StringResource152())
					{
						// Reacts to both the validate and the execute phase of the matching
						// command.
						_map.SetDirty(true);
					}
				}

				// Open map editor tool window button
				var guiEnabled = GUI.enabled;
				// Forces the button clickable even when the inspector is drawn disabled; the saved
				// state is restored right after.
				GUI.enabled = true;
				if (GUILayout.Button(StringResources.StringResource153()))
				{
					MapEditToolWindow.ShowWindowForMap(_map);
				}
				GUI.enabled = guiEnabled;
			}
		}

		//////////////////////////////////////////////////////////////////////////

		private void InitializePreviewUtility()
		{
			if (_previewUtil != null)
			{
				return;
			}
			_previewUtil                   = new PreviewRenderUtility();
			_previewUtil.cameraFieldOfView = 30;
		}

		//////////////////////////////////////////////////////////////////////////

		public override bool HasPreviewGUI()
		{
			var map = target as Map;
			// Canvas maps report no preview, so OnPreviewGUI is not requested for them.
			return !map.isCanvas;
		}

		//////////////////////////////////////////////////////////////////////////

		public override void OnPreviewSettings()
		{
			// Without rect render texture support, no preview utility is created here.
			if (!ShaderUtil.hardwareSupportsRectRenderTexture)
			{
				return;
			}
			GUI.enabled = true;
			InitializePreviewUtility();
		}

		//////////////////////////////////////////////////////////////////////////

		private void DoRenderPreview(Rect r)
		{
			var map      = target as Map;
			var fog      = RenderSettings.fog;
			// Fog is turned off only for this render; the saved value is restored after
			// camera.Render.
			Unsupported.SetRenderSettingsUseFogNoDirty(false);

			var ratio   = map.width / r.width;
			var yratio  = map.height / r.height;
			float scale = 1.0f;
			// Orthographic size is half the visible height. When the map is wider than the rect's
			// aspect, height is derived from width so the full width fits. Example: map 40x10 and
			// rect 200x100 give ratio 0.2 > yratio 0.1, so scale = 100/200*40*0.5 = 10, a
			// 20-unit-high and 40-unit-wide view.
			if (ratio > yratio)
			{
				scale = r.height / r.width * map.width * 0.5f;
			}
			else
			{
				scale = map.height * 0.5f;
			}

			Vector3 extents = new Vector3(map.width, map.height, 0);
			Bounds bounds   = new Bounds(extents * 0.5f, extents);
			Camera camera   = _previewUtil.camera;
			// With identity rotation the camera looks along +z from 10 units behind the map
			// center, so the clip range 1–100 contains the z = 0 plane.
			camera.transform.position    = bounds.center - Vector3.forward * 10f;
			camera.transform.rotation    = Quaternion.identity;
			camera.orthographic          = true;
			camera.orthographicSize      = scale;
			camera.nearClipPlane         = 1f;
			camera.farClipPlane          = 100f;
			camera.clearFlags            = CameraClearFlags.SolidColor;
			// A transparent clear lets DrawTextureTransparent show the checkerboard behind empty
			// tiles.
			camera.backgroundColor       = Color.clear;

			var chunkCount = map.chunkCount;
			for (var i = 0; i < chunkCount; i++)
			{
				var chunk = map.GetChunk(i);
				// Each chunk mesh is placed by its local position only, with the map's material
				// and no rotation.
				_previewUtil.DrawMesh(chunk.cachedMesh, chunk.transform.localPosition, Quaternion.identity, map.material, 0);
			}
			camera.Render();
			Unsupported.SetRenderSettingsUseFogNoDirty(fog);
		}

		//////////////////////////////////////////////////////////////////////////

		public override void OnPreviewGUI(Rect r, GUIStyle background)
		{
			if (!ShaderUtil.hardwareSupportsRectRenderTexture)
			{
				if (Event.current.type == EventType.Repaint)
				{
					EditorGUI.DropShadowLabel(new Rect(r.x, r.y, r.width, 40), StringResources.StringResource154());
				}
			}
			else
			{
				InitializePreviewUtility();
				// The preview is rendered only on Repaint; other events just ensure the utility
				// exists.
				if (Event.current.type == EventType.Repaint)
				{
					_previewUtil.BeginPreview(r, background);
					DoRenderPreview(r);
					Texture resultRender = _previewUtil.EndPreview();
					EditorGUI.DrawTextureTransparent(r, resultRender, ScaleMode.ScaleToFit);
				}
			}
		}

		//////////////////////////////////////////////////////////////////////////

		private void OnDisable()
		{
			if (_previewUtil != null)
			{
				// Nulling lets InitializePreviewUtility create a fresh utility if the editor is
				// enabled again.
				_previewUtil.Cleanup();
				_previewUtil = null;
			}
		}
	}
}
