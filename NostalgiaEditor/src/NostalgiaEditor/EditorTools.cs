/*
 * Static editor helpers that draw tiles, stamps, checkerboards, grids and handles with
 * immediate-mode GL, plus small IMGUI controls, search fields and help buttons. Tile drawing
 * follows a fixed bracket: StartDraw binds a tile set's texture to the GUI blit material and opens
 * a GL quad batch, DrawCell or DrawUv emit the quads, and EndDraw closes the batch and pops the
 * matrix. The tile, stamp, checker and grid drawers return early outside Repaint events. Line and
 * solid-rect drawing instead apply the wire material and the Handles matrix, and the sliders
 * convert mouse positions into that handles space before hit-testing. Materials, icons and
 * GUIContent objects are cached in static fields on first use and reused afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEditor;
using NostalgiaEditor.UnityEditorBridge;
using Object = UnityEngine.Object;
using Material = UnityEngine.Material;


namespace NostalgiaEditor
{
	using Nostalgia;
	
	
	public class EditorTools
	{
		#region Stamp

		/// <summary>
		/// Read once through reflection from GUI's non-public static blitMaterial property and
		/// cached; StartDraw sets its guiTex texture and pass before every quad batch.
		/// </summary>
		public static Material blitMaterial {
			get {
				if (_blitMaterial == null) {
					_blitMaterial = (Material)typeof (GUI).GetProperty ("blitMaterial", BindingFlags.NonPublic | BindingFlags.Static).GetValue (null);
				}

				return _blitMaterial;
			}
		}

		private static Material _blitMaterial;

		/// <summary>
		/// Each help icon is looked up by its built-in editor texture name on first access; Unity's
		/// overloaded null check makes the getter look it up again if the cached texture has been
		/// destroyed.
		/// </summary>
		public static Texture2D helpWarnIcon {
			get {
				if (_helpWarnIcon == null) {
					_helpWarnIcon = EditorGUIUtility.FindTexture("warning");
				}

				return _helpWarnIcon;
			}
		}
		
		private static Texture2D _helpWarnIcon;

		public static Texture2D helpInfoIcon {
			get {
				if (_helpInfoIcon == null) {
					_helpInfoIcon = EditorGUIUtility.FindTexture("console.infoicon");
				}

				return _helpInfoIcon;
			}
		}
		
		private static Texture2D _helpInfoIcon;

		public static Texture2D helpErrorIcon {
			get {
				if (_helpErrorIcon == null) {
					_helpErrorIcon = EditorGUIUtility.FindTexture("console.erroricon");
				}

				return _helpErrorIcon;
			}
		}
		
		private static Texture2D _helpErrorIcon;

		/// <summary>
		/// Loaded on every access with no cache: GridBox.psd for the pro skin, GridBoxDark.psd
		/// otherwise.
		/// </summary>
		private static Texture2D checker {
			get {
				if (EditorGUIUtility.isProSkin) {
					return EditorGUIUtility.LoadRequired("GridBox.psd") as Texture2D;
				} else {
					return EditorGUIUtility.LoadRequired("GridBoxDark.psd") as Texture2D;
				}
			}
		}


		public static void DrawCheckerTexture(Rect position)
		{
			if (Event.current.type != EventType.Repaint) {
				return;
			}

			// The scales count how often the checker texture repeats across the rect, and the UV
			// origin at minus half centres the pattern: a 64 px wide rect with a 16 px checker
			// gives xScale 4 and UVs from -2 to 2.
			float xScale = position.width / checker.width;
			float yScale = position.height / checker.height;
			
			GUI.DrawTextureWithTexCoords (
				position, checker,
				new Rect (-0.5f * xScale, -0.5f * yScale, xScale, yScale),
				false
			);
		}
		
		
		/// <summary>
		/// Draws the tile's full square region of the tile set texture, with no part splitting.
		/// </summary>
		public static void DrawTile(Rect position, Tile tile)
		{
			if (Event.current.type != EventType.Repaint) {
				return;
			}

			var tileSet = tile.tileSet;

			
			var texture = tileSet.material.mainTexture;
			if (texture == null) {
				texture = EditorGUIUtility.whiteTexture;
			}
			
			float texScaleX = texture.width;
			float texScaleY = texture.height;
			
			// StartDraw opens the GL.QUADS batch that DrawUv writes into, so it must come first,
			// and EndDraw must follow to close the batch and pop the matrix.
			StartDraw(tileSet);
			
			// Tile positions are measured in texels from the top of the texture, while UV v runs
			// upward, so v is flipped: with a 256 px tall texture, position.y 32 and size 16, v
			// starts at 1 - 48/256 = 0.8125 and spans 0.0625.
			var uvRect = new Rect(
				tile.position.x / texScaleX,
				1.0f - (tile.position.y + tile.size) / texScaleY,
				tile.size / texScaleX,
				tile.size / texScaleY
			);

			DrawUv(position, uvRect, tile.color);

			EndDraw();
		}

		/// <summary>
		/// Emits one quad and is only valid inside a StartDraw/EndDraw pair. GUI y grows downward,
		/// so the top edge (yMin) takes uv.yMax; the vertices go top-left, bottom-left,
		/// bottom-right, top-right.
		/// </summary>
		static void DrawUv(Rect position, Rect uv, Color color)
		{
			GL.Color(color);

			GL.TexCoord2(uv.xMin, uv.yMax);
			GL.Vertex3(position.xMin, position.yMin, 0);
			
			GL.TexCoord2(uv.xMin, uv.yMin);
			GL.Vertex3(position.xMin, position.yMax, 0);
			
			GL.TexCoord2(uv.xMax, uv.yMin);
			GL.Vertex3(position.xMax, position.yMax, 0);
			
			GL.TexCoord2(uv.xMax, uv.yMax);
			GL.Vertex3(position.xMax, position.yMin, 0);
		}

		/// <summary>
		/// Splits rect into four quarters and fills each one with the tile part chosen for that
		/// quarter by partsID, so a cell is built from four independent half-size texture pieces.
		/// </summary>
		static void DrawCell(Rect rect, Tile tile, ushort partsID, Vector2Int tilePos)
		{
			if (tile == null) {
				return;
			}
			
			
			var texture = tile.tileSet.material.mainTexture;
			if (texture == null) {
				texture = EditorGUIUtility.whiteTexture;
			}
			
			float texScaleX = texture.width;
			float texScaleY = texture.height;
			
			var halfSize = tile.size * 0.5f;
			var shiftInside = tile.uvShiftInside;
			
			// Each quarter samples halfSize minus uvShiftInside texels. A 16 px tile with no shift
			// samples 8×8 texels per quarter.
			var uvWidth = (halfSize - shiftInside) / texScaleX;
			var uvHeight = (halfSize - shiftInside) / texScaleY;
			var partRect = new Rect (rect.x, rect.y, rect.width * 0.5f, rect.height * 0.5f);
			// Quarters are visited left to right within a row, top row first, which matches the
			// (x, y) order passed to Cell.GetPartsIndex.
			for (int y = 0; y < 2; y++) {
				for (int x = 0; x < 2; x++) {
					var partsIndex = Cell.GetPartsIndex(partsID, x, y);
					
					var texelPos = tile.IndexToPos (partsIndex, x, y, tilePos);
					
					// The texel position from IndexToPos is moved inward by uvShiftInside before
					// it becomes a UV origin, matching the smaller uvWidth and uvHeight.
					texelPos.x += shiftInside;
					texelPos.y += shiftInside;
					
					var uvRect = new Rect (texelPos.x / texScaleX, 1.0f - (texelPos.y + halfSize) / texScaleY, uvWidth, uvHeight);
					
					DrawUv(partRect, uvRect, tile.color);

					partRect.x += partRect.width;
				}

				// Returns to the left column and moves one quarter-height down for the second row.
				partRect.x = rect.x;
				
				partRect.y += partRect.height;
			}
		}

		static void StartDraw(TileSet tileSet)
		{
			var mainTexture = tileSet.material.mainTexture;
			if (mainTexture == null) {
				mainTexture = EditorGUIUtility.whiteTexture;
			}

			var mat = blitMaterial;
			
			// The texture has to be set before SetPass, because SetPass applies the material state
			// that the following GL quads are drawn with.
			mat.SetTexture("guiTex", mainTexture);
			mat.SetPass(0);
			
			GL.PushMatrix();
			GL.Begin(GL.QUADS);
		}

		static void EndDraw()
		{
			GL.End();
			GL.PopMatrix();
		}
		
		public static void DrawTile(Rect position, Tile tile, ushort partsID, Vector2Int tilePos)
		{
			if (Event.current.type != EventType.Repaint) {
				return;
			}

			// The null check runs before StartDraw, so no GL batch is opened that EndDraw would
			// not close.
			if (tile == null) {
				return;
			}
			
			StartDraw(tile.tileSet);
			DrawCell(position, tile, partsID, tilePos);
			EndDraw();
		}

		/// <summary>
		/// Draws a layout field that edits a cell's four-part ID through eight toggles around a
		/// live preview, and returns the new ID. For Plane tiles and a null tile the value is
		/// returned unchanged; a null tile also draws no preview.
		/// </summary>
		public static ushort SelectPartsField(Tile tile, ushort value)
		{
			float margin = 24;
			
			// The reserved rect is at least 80 px square: a 24 px toggle band on each side around
			// a 32 px minimum preview.
			float size = margin * 2 + 32;

			var position = GUILayoutUtility.GetRect(
				size,
				size,
				GUILayout.ExpandWidth(true),
				GUILayout.ExpandHeight(true)
			);

			
			
			float previewSize = Mathf.Min(position.width, position.height) - margin * 2;

			// A 3×3 grid of flags indexed row * 3 + col; index 4, the centre, is never set or
			// toggled.
			var on = new bool[9];
			for (int y = 0; y < 2; y++)
			{
				for (int x = 0; x < 2; x++)
				{
					// Decodes one quarter into grid flags. For x = 1, y = 0: col 2, row 0, so the
					// vertical edge is index 1, the horizontal edge index 5 and the corner index
					// 2.
					int partsIndex = Cell.GetPartsIndex(value, x, y);

					int col = (x == 0 ? 0 : 2);
					int row = (y == 0 ? 0 : 2);

					int verticalEdge = row * 3 + 1;
					int horizontalEdge = 3 + col;
					int corner = row * 3 + col;

					// Part 0 sets both edges and the corner, 3 sets both edges, 2 only the
					// top/bottom edge, 1 only the left/right edge, and 4 sets nothing.
					switch (partsIndex) {
						case 4:
							break;
						
						case 3:
							on[verticalEdge] = true;
							on[horizontalEdge] = true;
							break;
						
						case 1:
							on[horizontalEdge] = true;
							break;
								
						case 2:
							on[verticalEdge] = true;
							break;
						
						case 0:
							on[verticalEdge] = true;
							on[horizontalEdge] = true;
							on[corner] = true;
							break;
								
						default:
							break;
					}
				}
			}

			if (tile != null && tile.type != Tile.Type.Plane) {
				// The outer check still sees changes recorded inside the nested per-toggle checks,
				// so any toggle edit triggers the rebuild below.
				EditorGUI.BeginChangeCheck ();
				for (int x = 0; x < 3; x++) {
					for (int y = 0; y < 3; y++) {
						if (x == 1 && y == 1) {
							continue;
						}

						var rect = new Rect(position.x, position.y, 16, 16);

						// Columns and rows sit at the centre of the left band, the middle of the
						// preview, or the centre of the right band; with margin 24 a 16 px toggle
						// sits 4 px into its band.
						switch (x) {
							case 0:
								rect.x += (margin - 16) * 0.5f;
								break;
							case 1:
								rect.x += margin + (previewSize - 16) * 0.5f;
								break;
							case 2:
								rect.x += margin + previewSize + (margin - 16) * 0.5f;
								break;
						}
						
						switch (y) {
							case 0:
								rect.y += (margin - 16) * 0.5f;
								break;
							case 1:
								rect.y += margin + (previewSize - 16) * 0.5f;
								break;
							case 2:
								rect.y += margin + previewSize + (margin - 16) * 0.5f;
								break;
						}
						
						EditorGUI.BeginChangeCheck ();
						on[y * 3 + x] = EditorGUI.Toggle(rect, on[y * 3 + x]);
						// Turning a corner on also turns on its two neighbouring edges, because a
						// corner part is only encoded when both of its edges are set. Turning a
						// corner off leaves its edges as they are.
						if( EditorGUI.EndChangeCheck() && on[y * 3 + x] ) {
							if (x == 0 && y == 0) {
								on[1] = true;
								on[3] = true;
							} else if (x == 2 && y == 0) {
								on[1] = true;
								on[5] = true;
							} else if (x == 0 && y == 2) {
								on[3] = true;
								on[7] = true;
							} else if (x == 2 && y == 2) {
								on[5] = true;
								on[7] = true;
							}
						}
					}
				}
				if( EditorGUI.EndChangeCheck()) {
					value = 0;
					for (int y = 0; y < 2; y++) {
						for (int x = 0; x < 2; x++) {
							// Here y picks the column and x the row, and SetPartsIndex gets (y,
							// x); this matches the decode loop, where the column comes from the
							// first coordinate passed to GetPartsIndex.
							int col = (y == 0 ? 0 : 2);
							int row = (x == 0 ? 0 : 2);

							int verticalEdge = row * 3 + 1;

							int horizontalEdge = 3 + col;

							int corner = row * 3 + col;

							// Checks run from most to fewest flags: edges plus corner give 0, both
							// edges 3, vertical only 2, horizontal only 1. A corner without both
							// of its edges falls back to 4.
							int partsIndex = 4;

							if (on[verticalEdge] && on[horizontalEdge] && on[corner]) {
								partsIndex = 0;
							} else if (on[verticalEdge] && on[horizontalEdge]) {
								partsIndex = 3;
							} else if (on[verticalEdge]) {
								partsIndex = 2;
							} else if (on[horizontalEdge]) {
								partsIndex = 1;
							}

							value = Nostalgia.Cell.SetPartsIndex (value, y, x, partsIndex);
						}
					}
				}
			}

			if (tile != null) {
				
				var previewRect = new Rect (position.x + margin, position.y + margin, previewSize, previewSize);
				if (Event.current.type == EventType.Repaint) {
					var style = Styles.border;
					// The preview border is grown by the style's border offsets, then pulled in by
					// 1 px on every side.
					var borderRect = style.border.Add(previewRect);
					borderRect.xMin += 1;
					borderRect.xMax -= 1;
					borderRect.yMin += 1;
					borderRect.yMax -= 1;
					
					style.Draw (borderRect, GUIContent.none, false, false, false, false);
				}
				// The preview always samples the tile at tile position zero.
				DrawTile (previewRect, tile, value, Vector2Int.zero);
			}

			return value;
		}

		/// <summary>
		/// Sizes a palette of seven 32 px columns plus 4 px padding. With 15 tiles that is
		/// ceil(15/7) = 3 rows, giving 228 × 100; with no tiles it gives 228 × 4.
		/// </summary>
		public static Vector2 CalcSize(TileSet tileSet)
		{
			int rowCount = Mathf.CeilToInt(tileSet.tileCount / 7.0f);
            
			return new Vector2 (32 * 7 + 4, rowCount * 32 + 4);
		}

		public static void DrawStamp(Rect position, Stamp stamp ) {
			if (Event.current.type != EventType.Repaint) {
				return;
			}
			
			var w = position.width;
			var h = position.height;
			// Fits the stamp's aspect ratio inside position and then re-centres it. A 100×100 rect
			// and a 4×2 stamp give 100×50, moved 25 px down, with 25 px cells.
			if (stamp.width > stamp.height) {
				h *= (float)stamp.height / (float)stamp.width;
			} else {
				w *= (float)stamp.width / (float)stamp.height;
			}

			var lastCenter = position.center;
			position.size = new Vector2 (w, h);
			position.center = lastCenter;

			var cellSize = new Vector2 (w / stamp.width, h / stamp.height);
			
			// One batch is used for the whole stamp, so every cell is drawn with the texture of
			// stamp.map.tileSet.
			StartDraw (stamp.map.tileSet);
			
			for (int i = 0, count = stamp.cells.Count; i < count; i++) {
				var cell = stamp.cells [i];

				// Stamp rows count upward while GUI y grows downward, so row 0 is drawn in the
				// bottom cell row.
				DrawCell (
					new Rect (
						position.x + cell.position.x * cellSize.x,
						position.y + (stamp.height - cell.position.y - 1) * cellSize.y,
						cellSize.x,
						cellSize.y
					),
					cell.tile,
					cell.partsID,
					cell.tilePos
				);
			}
			
			EndDraw();
		}
		/// <summary>
		/// Edits eight side flags laid out as a 3×3 grid of 32 px cells with the centre skipped;
		/// each 16 px toggle is inset 8 px.
		/// </summary>
		public static CombinationSideFlags CombinationSideFlagsField(Rect rect, CombinationSideFlags value)
		{
			for (var y = 0; y < 3; y++) {
				for (var x = 0; x < 3; x++) {
					if (x == 1 && y == 1) {
						continue;
					}
					
					var r = new Rect (
						rect.x + 32 * x + 8,
						rect.y + 32 * y + 8,
						16, 16
					);

					// Grid indices after the skipped centre move down one place, so the eight
					// cells map to bits 0–7. For example x = 2, y = 1 gives 5, then 4, so the flag
					// is 1 << 4.
					var i = x + y * 3;
					if (i >= 4) {
						i -= 1;
					}
					var flag = (CombinationSideFlags)(1 << i);
					
					EditorGUI.BeginChangeCheck ();
					var isOn = EditorGUI.Toggle (r, (value & flag) == flag);
					if (EditorGUI.EndChangeCheck ()) {
						if (isOn) {
							value |= flag;
						} else {
							value &= ~flag;
						}
					}
				}
			}

			return value;
		}
		
		static void DrawLine(Vector2 a, Vector2 b)
		{
			GL.Vertex(a);
			GL.Vertex(b);
		}
		
		/// <summary>
		/// Draws vertical and then horizontal lines every gridSize units over rect, using the wire
		/// material and GL.LINES.
		/// </summary>
		public static void DrawGrid(Rect rect, float gridSize, Color gridColor)
		{
			if (Event.current.type != EventType.Repaint) {
				return;
			}
			

			HandleUtilityBridge.ApplyWireMaterial ();
			
			GL.PushMatrix ();
			GL.Begin (GL.LINES);
			GL.Color (gridColor);
			
			float x;
			// The start snaps to a multiple of gridSize; C# % keeps the sign of its left operand,
			// so xMin 37 with grid 16 starts at 32, while xMin -5 starts at 0. Approximately lets
			// a line fall exactly on xMax.
			for (x = rect.xMin - rect.xMin % gridSize; x < rect.xMax || Mathf.Approximately (x, rect.xMax);) {
				DrawLine (new Vector2 (x, rect.yMin), new Vector2 (x, rect.yMax));
				var p = x;
				x += gridSize;
				// If adding gridSize no longer changes x (for example gridSize 0, or a step too
				// small for the float), the loop stops instead of running forever.
				if (p == x) {
					break;
				}
			}
			GL.Color (gridColor);
			float y;
			for (y = rect.yMin - rect.yMin % gridSize; y < rect.yMax || Mathf.Approximately (y, rect.yMax);) {
				DrawLine (new Vector2 (rect.xMin, y), new Vector2 (rect.xMax, y));
				var p = y;
				y += gridSize;
				if (p == y) {
					break;
				}
			}
			GL.End ();
			GL.PopMatrix ();
		}
		
		/// <summary>
		/// Emits eight vertices as four separate segments, so the caller must already have opened
		/// GL.LINES.
		/// </summary>
		public static void DrawRect(Rect rect)
		{
			GL.Vertex(new Vector3(rect.xMin, rect.yMin));
			GL.Vertex(new Vector3(rect.xMax, rect.yMin));

			GL.Vertex(new Vector3(rect.xMax, rect.yMin));
			GL.Vertex(new Vector3(rect.xMax, rect.yMax));

			GL.Vertex(new Vector3(rect.xMax, rect.yMax));
			GL.Vertex(new Vector3(rect.xMin, rect.yMax));

			GL.Vertex(new Vector3(rect.xMin, rect.yMax));
			GL.Vertex(new Vector3(rect.xMin, rect.yMin));
		}


		public static void DrawSolidRect(Vector2 min, Vector2 max, Color color)
		{
			HandleUtilityBridge.ApplyWireMaterial ();
			
			GL.PushMatrix ();
			// Coordinates are multiplied by Handles.matrix, so min and max are in handles space;
			// the quad is drawn as two triangles.
			GL.MultMatrix (Handles.matrix);
			GL.Begin (GL.TRIANGLES);
			GL.Color (color);
			GL.Vertex (new Vector3(min.x, min.y, 0));
			GL.Vertex (new Vector3(max.x, min.y, 0));
			GL.Vertex (new Vector3(max.x, max.y, 0));
			GL.Vertex (new Vector3(max.x, max.y, 0));
			GL.Vertex (new Vector3(min.x, max.y, 0));
			GL.Vertex (new Vector3(min.x, min.y, 0));
			GL.End ();
			GL.PopMatrix ();
		}
		
		public static void DrawSolidRect(Rect rect, Color color)
		{
			HandleUtilityBridge.ApplyWireMaterial ();
			
			GL.PushMatrix ();
			GL.MultMatrix (Handles.matrix);
			GL.Begin (GL.TRIANGLES);
			GL.Color (color);
			
			GL.Vertex(new Vector3(rect.xMin, rect.yMin));
			GL.Vertex(new Vector3(rect.xMax, rect.yMin));

			GL.Vertex(new Vector3(rect.xMax, rect.yMax));
			GL.Vertex(new Vector3(rect.xMax, rect.yMax));

			GL.Vertex(new Vector3(rect.xMin, rect.yMax));
			GL.Vertex(new Vector3(rect.xMin, rect.yMin));
			
			GL.End ();
			GL.PopMatrix ();
		}

		/// <summary>
		/// Drawn in Handles.selectedColor while this control holds hotControl, and in Handles.color
		/// otherwise.
		/// </summary>
		public static void DrawSolidRect (int controlId, Rect rect)
		{
			DrawSolidRect (rect, (GUIUtility.hotControl != controlId) ? Handles.color : Handles.selectedColor);
		}
		
		#endregion
		
		#region Util
		
		public static readonly bool useNewSearchField;

		const string searchFieldAssemblyName = "UnityEditor";
		const string searchFieldTypeName = "UnityEditor.AddComponent.AddComponentWindow";
		const string searchFieldMethodName = "OnGUI";

		/// <summary>
		/// useNewSearchField becomes true only when AddComponentWindow exists and declares no
		/// non-public instance OnGUI; DropdownSearchField uses it to pick a layout. If the type is
		/// missing, the flag stays false.
		/// </summary>
		static EditorTools()
		{
			var searchFieldType = Assembly.Load (searchFieldAssemblyName).GetType (searchFieldTypeName, false);

			useNewSearchField = searchFieldType != null && searchFieldType.GetMethod (
				searchFieldMethodName,
				BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.NonPublic
			) == null;
		}

		const int searchWordHistoryMaxCount = 7;

		public static void DrawPreviewTexture(
			Rect r, 
			Texture2D texture, 
			GUIStyle background
		) {
			GUI.BeginGroup(r, background);
			// BeginGroup moves the origin to the group's corner, so drawing inside it uses local
			// coordinates starting at zero.
			r.x = 0f;
			r.y = 0f;
			if (Event.current.type == EventType.Repaint)
			{
				// Scaling is capped at 1, so textures shrink but never grow, and the result is
				// centred: a 200×100 area and a 400×100 texture give a 200×50 image at y 25.
				float scale = Mathf.Min(Mathf.Min(r.width / texture.width, r.height / texture.height), 1f);
				Rect position = new Rect(r.x + (r.width - texture.width * scale) * 0.5f, r.y + (r.height - texture.height * scale) * 0.5f, texture.width * scale, texture.height * scale);
				if (texture != null && texture.alphaIsTransparency)
				{
					EditorGUI.DrawTextureTransparent(position, texture);
				}
				else
				{
					EditorGUI.DrawPreviewTexture(position, texture);
				}
			}
			GUI.EndGroup();
		}

		/// <summary>
		/// Draws the tile set's texture fitted and centred like DrawPreviewTexture, then outlines
		/// each tile, in cyan when select is set and its index equals selectedIndex.
		/// </summary>
		public static void DrawTileSetPreview(
			Rect r, 
			TileSet tileSet,
			GUIStyle background,
			bool select,
			int selectedIndex
			)
		{
			if (Event.current.type == EventType.Repaint)
			{
				background.Draw(r, false, false, false, false);
			}			
			
			var tex = tileSet.material.mainTexture as Texture2D;
			if (tex == null) {
				tex = EditorGUIUtility.whiteTexture;
			}

			var scale = Mathf.Min(Mathf.Min(r.width / tex.width, r.height / tex.height), 1f);
			var previewWidth = tex.width * scale;
			var previewHeight = tex.height * scale;
			var previewRect = new Rect(r.x + (r.width - previewWidth) * 0.5f, r.y + (r.height - previewHeight) * 0.5f, previewWidth, previewHeight);
			
			if (tex != null && tex.alphaIsTransparency)
			{
				EditorGUI.DrawTextureTransparent(previewRect, tex);
			}
			else
			{
				EditorGUI.DrawPreviewTexture(previewRect, tex);
			}

			if (tileSet.tileCount > 0) {

				HandleUtilityBridge.ApplyWireMaterial ();
				GL.PushMatrix ();
				GL.MultMatrix (Handles.matrix);
				GL.Begin (GL.LINES);
				for (int i = 0; i < tileSet.tileCount; i++) {
					var tile = tileSet.GetTile (i);
					if (tile == null) {
						continue;
					}

					GL.Color (select && i == selectedIndex ? Color.cyan : new Color(1,1,1,0.5f));

					Rect tileRect = default(Rect);
					// Outline sizes come from the tile type: Plane uses width × height tile units,
					// DOUBLE 2×3, TRIPLE 1×5. Any other type keeps a zero rect.
					switch (tile.type) {
						
						case Tile.Type.Plane:
							tileRect = new Rect (
								tile.position.x,
								tile.position.y,
								tile.size * tile.width,
								tile.size * tile.height
							);
							break;
						
						case Tile.Type.DOUBLE:
							tileRect = new Rect (
								tile.position.x,
								tile.position.y,
								tile.size * 2,
								tile.size * 3
							);
							break;
							
						case Tile.Type.TRIPLE:
							tileRect = new Rect (
								tile.position.x,
								tile.position.y,
								tile.size,
								tile.size * 5
							);
							break;

						default:
							break;
					}
					
					// Texel coordinates map proportionally onto the preview with y measured from
					// the top, the same texel convention DrawTile flips for UVs.
					DrawRect(
						new Rect() {
							xMin = previewRect.xMin + (tileRect.xMin / tex.width) * previewRect.width,
							xMax = previewRect.xMin + (tileRect.xMax / tex.width) * previewRect.width,
							
							yMin = previewRect.yMin + (tileRect.yMin / tex.height) * previewRect.height,
							yMax = previewRect.yMin + (tileRect.yMax / tex.height) * previewRect.height
						}
					);
				}
				GL.End ();
				GL.PopMatrix ();
			} 

		}

		/// <summary>
		/// Returns true on the left-button MouseDown inside position and consumes that event,
		/// unlike GUI.Button, which fires on release.
		/// </summary>
		public static bool ButtonMouseDown(Rect position, GUIContent content, GUIStyle style)
		{
			Event current = Event.current;
			int controlID = GUIUtility.GetControlID("ButtonMouseDown".GetHashCode(), FocusType.Passive, position);
			EventType eventType = current.type;
			if (eventType != EventType.MouseDown)
			{
				if (eventType == EventType.Repaint)
				{
					style.Draw(position, content, controlID, false);
				}
			}
			else if (position.Contains(current.mousePosition) && current.button == 0)
			{
				Event.current.Use();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Values below min are thrown away: the property stays unchanged and the method returns
		/// false. It returns true only when a value at or above min is written.
		/// </summary>
		public static bool IntMinField (SerializedProperty property, int min) {
			EditorGUI.BeginChangeCheck ();
			var value = EditorGUILayout.IntField (
				ObjectNames.NicifyVariableName (property.name),
				property.intValue
			);
			
			if (EditorGUI.EndChangeCheck ()) {
				if (value >= min) {
					property.intValue = value;
					return true;
				}
			}

			return false;
		}
		
		static Dictionary<string, GUIContent> _guiContent = new Dictionary<string, GUIContent>();
		
		/// <summary>
		/// Returns one shared GUIContent per distinct text, so changing a returned instance changes
		/// it for every caller; text must not be null, since Dictionary rejects null keys.
		/// </summary>
		public static GUIContent GetContent(string text)
		{
			GUIContent content;
			if (_guiContent.TryGetValue(text, out content)) {
				return content;
			}

			content = new GUIContent(text);
			_guiContent.Add(text, content);

			return content;
		}

		public static Vector2 GUIToHandlesVector(Vector2 position)
		{
			// A vector ignores the translation of the inverse Handles matrix, while the point
			// version below applies it.
			return Handles.inverseMatrix.MultiplyVector(position);
		}

		public static Vector2 GUIToHandlesPoint(Vector2 position)
		{
			return Handles.inverseMatrix.MultiplyPoint(position);
		}

		/// <summary>
		/// Measures 10 GUI pixels along x in handles space; a Handles matrix that scales by 2 gives
		/// 5.
		/// </summary>
		public static float GetHandleSize()
		{
			var v = GUIToHandlesVector (Vector2.right * 10);
			return v.x;
		}

		public static Rect GetHandleRect(Vector2 handlePos)
		{
			var size = GetHandleSize ();
			return new Rect (
				handlePos.x - size * 0.5f,
				handlePos.y - size * 0.5f,
				size,
				size
			);
		}
		
		/// <summary>
		/// A 0–1 value along the segment from startPosition to endPosition, with a square handle
		/// drawn at the lerped point. Clicks are grabbed only when no other control is hot, with
		/// the left button, inside the handle.
		/// </summary>
		public static float Slider(float value, Vector2 startPosition, Vector2 endPosition, int controlId)
		{
			var handleRect = GetHandleRect (Vector2.Lerp(startPosition, endPosition, value));
			
			var guiEvent = Event.current;
			var mousePos = GUIToHandlesPoint (guiEvent.mousePosition);
			
			switch (guiEvent.GetTypeForControl(controlId))
			{
				case EventType.MouseDown:
					if (GUIUtility.hotControl == 0 && guiEvent.button == 0 && handleRect.Contains(mousePos))
					{
						GUIUtility.hotControl = controlId;
						guiEvent.Use();
					}
					break;
						
				case EventType.MouseUp:
					if (GUIUtility.hotControl == controlId)
					{
						GUIUtility.hotControl = 0;
						guiEvent.Use();
					}
					break;
					
				case EventType.MouseDrag:
					if (GUIUtility.hotControl == controlId)
					{
						var lineDir = (endPosition - startPosition);
						// The mouse is projected onto the segment and divided by its length. With
						// start (0,0), end (100,0) and the mouse at (25,40) the value is 0.25,
						// clamped to 0–1.
						value = Mathf.Clamp01(Vector2.Dot(mousePos - startPosition, lineDir.normalized) / lineDir.magnitude);
						GUI.changed = true;
						guiEvent.Use();
					}
					break;
						
				case EventType.Repaint:
					DrawSolidRect (controlId, handleRect);
					break;
				
			}

			return value;
		}


		static readonly int controlHint = "kb_slide".GetHashCode();
		public static float Slider(float value, Vector2 startPosition, Vector2 endPosition)
		{
			// The control ID depends on call order, so the slider must be called in the same
			// sequence on every event to keep its drag state.
			var controlId = GUIUtility.GetControlID(controlHint, FocusType.Passive);
			
			return Slider (value, startPosition, endPosition, controlId);
		}

		public static Vector2 Slider2D(Vector2 handlePos, Rect rect, int controlId)
		{
			var handleRect = GetHandleRect (handlePos);
			
			var guiEvent = Event.current;
			var mousePos = GUIToHandlesPoint (guiEvent.mousePosition);
			
			switch (guiEvent.GetTypeForControl(controlId))
			{
				case EventType.MouseDown:
					if (GUIUtility.hotControl == 0 && guiEvent.button == 0 && handleRect.Contains(mousePos))
					{
						GUIUtility.hotControl = controlId;
						guiEvent.Use();
					}
					break;
						
				case EventType.MouseUp:
					if (GUIUtility.hotControl == controlId)
					{
						GUIUtility.hotControl = 0;
						guiEvent.Use();
					}
					break;
					
				case EventType.MouseDrag:
					if (GUIUtility.hotControl == controlId)
					{
						handlePos = mousePos;
						// The dragged handle follows the mouse directly, clamped to rect on each
						// axis.
						handlePos.x = Mathf.Clamp(handlePos.x, rect.xMin, rect.xMax);
						handlePos.y = Mathf.Clamp(handlePos.y, rect.yMin, rect.yMax);
						
						GUI.changed = true;
						guiEvent.Use();
					}
					break;
						
				case EventType.Repaint:
					DrawSolidRect (controlId, handleRect);
					break;
				
			}

			return handlePos;
		}

		static readonly int hash2D = "kb_slide_2d".GetHashCode(); 
		public static Vector2 Slider2D(Vector2 handlePos, Rect rect)
		{
			var controlId = GUIUtility.GetControlID(hash2D, FocusType.Passive);

			return Slider2D (handlePos, rect, controlId);
		}

		/// <summary>
		/// Reflection wraps thrown exceptions in TargetInvocationException, so the chain is
		/// unwrapped first. Only an ExitGUIException at the root, which Unity uses to abort the
		/// current GUI pass, is reported for rethrowing.
		/// </summary>
		public static bool ShouldRethrowException(Exception exception)
		{
			while (
				   exception is TargetInvocationException 
				&& exception.InnerException != null
			) {
				exception = exception.InnerException;
			}
			return exception is ExitGUIException;
		}

		static Dictionary<Object, GUIContent> _thumbnailDic = new Dictionary<Object, GUIContent>();

		/// <summary>
		/// Builds a mini-thumbnail GUIContent the first time an object is asked for and returns the
		/// cached instance afterwards.
		/// </summary>
		public static GUIContent GetThumbnailContent (Object obj) {
			GUIContent value = null;
			
			if (!_thumbnailDic.TryGetValue (obj, out value)) {
				value = new GUIContent (AssetPreview.GetMiniThumbnail (obj));
				_thumbnailDic.Add (obj, value);
			}

			return value;
		}

		/// <summary>
		/// Returns the script asset for MonoBehaviours and ScriptableObjects, and null for any
		/// other object.
		/// </summary>
		public static MonoScript GetMonoScript (Object obj) {
			var monoBehaviour = obj as MonoBehaviour;
			if (monoBehaviour != null) {
				return MonoScript.FromMonoBehaviour (monoBehaviour);
			}
			
			var scriptableObject = obj as ScriptableObject;
			if (scriptableObject != null) {
				return MonoScript.FromScriptableObject (scriptableObject);
			}

			return null;
		}
		
		static Texture2D GetIconForMessageType(MessageType type)
		{
			switch (type)
			{
				default:
					return null;
				
				case MessageType.Info:
					return helpInfoIcon;
				
				case MessageType.Warning:
					return helpWarnIcon;
				
				case MessageType.Error:
					return helpErrorIcon;
			}
		}

		const string helpBoxStyleName = "HelpBox";

		static GUIContent helpLabel;

		/// <summary>
		/// A help box with an icon, a word-wrapped message and a button; it returns whether the
		/// button was clicked this event. The shared helpLabel is overwritten on every call.
		/// </summary>
		public static bool HelpButton (
			string message, 
			string buttonText, 
			MessageType messageType
			) {		
			EditorGUILayout.BeginVertical ((GUIStyle)helpBoxStyleName);

			if (helpLabel == null) {
				helpLabel = new GUIContent ();
			}
			helpLabel.text = message;
			helpLabel.image = GetIconForMessageType(messageType);

			GUILayout.Box (
				helpLabel, 
				EditorStyles.wordWrappedMiniLabel
			);
			
			var result = GUILayout.Button (buttonText); 

			EditorGUILayout.EndVertical ();

			return result;
		}
		
		
		public static void ToolbarLabel (GUIContent label)
		{
		    var style = EditorStyles.miniBoldLabel;
		    var extents = style.CalcSize (label);
		    // Reserves exactly the label's measured size in the layout.
		    var rect = GUILayoutUtility.GetRect (extents.x, extents.y);
			
		    if (Event.current.type == EventType.Repaint) {
				style.Draw (rect, label, false, false, false, false);
		    }
		}

		public static void DrawBorderLastRect()
		{
			// Outlines whatever layout rect was reserved last, so it must be called right after
			// the control it frames.
			if (Event.current.type == EventType.Repaint) {
				Styles.grey_border.Draw (GUILayoutUtility.GetLastRect (), false, false, false, false);
			}
		}

		static readonly Color splitColorPro = new Color(0.12f, 0.12f, 0.12f, 1.333f);
		static readonly Color splitColorBasic = new Color(0.6f, 0.6f, 0.6f, 1.333f);
		
		public static Color GetSplitColor(bool isDarkSkin)
		{
			return isDarkSkin ? splitColorPro : splitColorBasic;
		}

		public static Color GetSplitColor()
		{
			return GetSplitColor (EditorGUIUtility.isProSkin);
		}

		public static void OpenAssetStore(string storeURL)
		{
			// storeURL must contain "content/"; only the part from that marker on is passed to the
			// Asset Store window.
			storeURL = storeURL.Substring(storeURL.IndexOf("content/", StringComparison.Ordinal));
			UnityEditorInternal.AssetStore.Open(storeURL);
		}

		public static bool CircleButton(GUIContent iconContent, params GUILayoutOption[] options)
		{
			var result = false;

			var style = Styles.circleButton;
			
			var position = GUILayoutUtility.GetRect(iconContent, style, options);
			
			var radius = position.width * 0.5f;
			
			var controlId = GUIUtility.GetControlID("kbButton".GetHashCode(), FocusType.Passive, position);
			
			var current = Event.current;
			
			// Hit-testing is circular, with half the rect width as the radius, so the corners of
			// the square rect do not react.
			var isHover = Vector2.Distance(position.center, current.mousePosition) <= radius;

			switch (current.GetTypeForControl(controlId)) {
				
				case EventType.MouseDown:
					if (current.button == 0 & isHover) {
						GUIUtility.hotControl = controlId;
						current.Use();
					}

					break;
				
				// A click counts only when the release happens inside the circle after a press
				// that took hotControl; releasing elsewhere clears the hot state without a result.
				case EventType.MouseUp:
					if (GUIUtility.hotControl == controlId) {
						if (current.button == 0) {
							if (isHover) {
								result = true;
							}

							GUIUtility.hotControl = 0;
						}

						current.Use();
					}

					break;
					
				case EventType.Repaint:
					style.Draw(
						position, 
						iconContent,
						isHover || GUIUtility.hotControl == controlId,
						GUIUtility.hotControl == controlId,
						false,
						false
					);

					break;
			}
			
			return result;
		}
		
		
		/// <summary>
		/// Also reports the reserved rect, so callers can place something next to the button.
		/// </summary>
		public static bool IconButton(GUIContent content, out Rect buttonPosition)
		{
			var style = Styles.iconButton;
			buttonPosition = GUILayoutUtility.GetRect(content, style);
			return GUI.Button (buttonPosition, content, style);
		}

		public static bool IconButton(GUIContent content)
		{
			return IconButton (content, out var _);
		}

		static GUIContent iconContent;

		public static void HelpButton (Rect position, string url, string tooltip, GUIStyle style) {
			if (iconContent == null) {
				iconContent = new GUIContent (EditorGUIBridge.GUIContents.helpIcon);
			}
			
			// The shared iconContent gets the caller's tooltip on every call before it is drawn.
			iconContent.tooltip = tooltip;

			if (GUI.Button (position, iconContent, style)) {
				Help.BrowseURL (url);
			}
		}
		
		public static void HelpButton (Rect position, string url, string tooltip) {
			HelpButton (position, url, tooltip, Styles.iconButton);
		}

		/// <summary>
		/// True when the script's info has a help URL or Unity has built-in help for the object.
		/// </summary>
		public static bool HasHelpButton (Object obj) {
			return !string.IsNullOrEmpty(
				ScriptInfoUtility.GetScriptInfo(
					obj
				).helpUrl
			) || Help.HasHelpForObject (
				obj
			);
		}
		
		/// <summary>
		/// Prefers the script info's URL and tooltip and falls back to Unity's built-in help with a
		/// generated tooltip. The result says whether a button was drawn, not whether it was
		/// clicked.
		/// </summary>
		public static bool HelpButton (Rect position, Object obj, GUIStyle style) 
		{
			var scriptInfo = ScriptInfoUtility.GetScriptInfo(obj);
			
			var url = scriptInfo.helpUrl;
			var tooltip = scriptInfo.helpTooltip;
			if (string.IsNullOrEmpty (url)) {
				if (Help.HasHelpForObject (obj)) {
					url = Help.GetHelpURLForObject (obj);
					var niceName = HelpBridge.GetNiceHelpNameForObject (obj);
					tooltip = string.Format("Open {0} Scripting Reference", niceName);
				}
			}

			if (!string.IsNullOrEmpty (url)) {
				HelpButton (position, url, tooltip, style);
				return true;
			}

			return false;
		}
		
		public static bool HelpButton (Rect position, Object obj) {
			return HelpButton (position, obj, Styles.iconButton);
		}

		/// <summary>
		/// Only the script info of the type is used here, with no built-in help fallback.
		/// </summary>
		public static bool HelpButton (Rect position, Type type, GUIStyle style) {
			var scriptInfo = ScriptInfoUtility.GetScriptInfo(type);
			
			var url = scriptInfo.helpUrl;
			var tooltip = scriptInfo.helpTooltip;
			if (!string.IsNullOrEmpty (url)) {
				HelpButton (position, url, tooltip, style);
				return true;
			}
			return false;
		}
		public static bool HelpButton (Rect position, Type type) {
			return HelpButton (position, type, Styles.iconButton);
		}

		public static string DropdownSearchField(string searchWord)
		{
			Rect position;
			string value;
			if (useNewSearchField) {
				// The newer search field takes its height from the style and is inset 1 px on the
				// left, right and top; the older one uses a 20 px row with 8 px side padding.
				position = GUILayoutUtility.GetRect (0f, Styles.toolbarSearchField.fixedHeight, Styles.toolbarSearchField);
				position.height = Styles.toolbarSearchField.fixedHeight;

				position.xMin += 1;
				position.xMax -= 1;
				position.yMin += 1;

				value = EditorGUIBridge.ToolbarSearchField (position, searchWord, false);
			} else {
				position = GUILayoutUtility.GetRect (10, 20);
				position.x += 8;
				position.width -= 16;
				value = EditorGUIBridge.SearchField (position, searchWord);
			}

			return value;
		}
		
		public static Rect GetSettingsRect(Rect position, GUIStyle baseStyle, GUIStyle iconButtonStyle)
		{
			var settingsIconSize = 
				iconButtonStyle.CalcSize(EditorGUIBridge.GUIContents.titleSettingsIcon);
			
			// Right-aligns the settings icon inside the titlebar's padding and vertically centres
			// it within fixedHeight, offset by the top padding.
			return new Rect (
				position.xMax 
				- baseStyle.padding.right
				- EditorGUIBridge.kInspTitlebarSpacing
				- EditorGUIBridge.kInspTitlebarIconWidth,
				position.y 
				+ (baseStyle.fixedHeight - settingsIconSize.y) / 2 
				+ baseStyle.padding.top,
				settingsIconSize.x,
				settingsIconSize.y
			);
		}
		
		public static Rect GUIToScreenRect(Rect guiRect)
		{
			// Only the position is converted to screen space; width and height stay as given.
			var point = GUIUtility.GUIToScreenPoint (new Vector2 (guiRect.x, guiRect.y));
			guiRect.x = point.x;
			guiRect.y = point.y;
			return guiRect;
		}

		#endregion
	}
}
