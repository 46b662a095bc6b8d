/*
 * Edits the points of tile edge and polygon colliders in the scene view. StartEditing chooses
 * which collider type is active and subscribes to undo/redo, and StopEditing clears it. OnGUI runs
 * per GUI event while editing and returns true when a vertex drag ends. Mouse moves hit-test the
 * nearest vertex and nearest edge across all paths. OnGUI then either shows a vertex handle for
 * dragging or deleting, or an edge handle that inserts a point. All changes go through SetPoint,
 * InsertPoint and DeletePoint, which record undo and mark the collider dirty. After undo/redo,
 * editing restarts so stale indices are dropped.
 */
namespace NostalgiaEditor
{
	using System.Collections.Generic;
	using App.Resources;
	using Nostalgia;
	using UnityEditor;
	using UnityEngine;

	public class PolygonEditor
	{
		/// <summary>
		/// Underlying tile collider being edited
		/// </summary>
		private TileColliderBase   _collider;

		/// <summary>
		/// Tile edge collider being edited
		/// </summary>
		private TileEdgeCollider   _edgeCollider;

		/// <summary>
		/// Tile polygon collider being edited
		/// </summary>
		private TilePolygonCollider _polyCollider;

		/// <summary>
		/// Whether the last point connects back to the first; polygons always loop, edges follow
		/// the collider's setting.
		/// </summary>
		private bool _loop;

		private static readonly int _hashPolyEditor = StringResources.StringResource163().GetHashCode();

		/// <summary>
		/// A point is deleted only while the path has more than this many points.
		/// </summary>
		private int _minimumPoints = 3;

		/// <summary>
		/// Hovered vertex (path and index) and hovered edge (path, first and second endpoint) plus
		/// their distances; -1 means nothing hovered.
		/// </summary>
		private int _selectedPathIndex  = -1;
		private int _selection          = -1;
		private int _pastePathIndex     = -1;
		private int _pasteSelection     = -1;
		private int _pasteEdge          = -1;
		private float _distance         = 0;
		private float _pasteDistance    = 0;

		private bool _deleteMode;
		private bool _leftIntersect;
		private bool _rightIntersect;

		public PolygonEditor()
		{
		}

		//////////////////////////////////////////////////////////////////////////

		private void OnUndoRedo()
		{
			if (_collider == null)
			{
				return;
			}
			// The collider is kept before StopEditing clears it, so editing restarts on the same
			// collider with reset selection.
			var c = _collider;
			StopEditing();
			StartEditing(c);
		}

		//////////////////////////////////////////////////////////////////////////

		public void StartEditing(TileColliderBase collider)
		{
			Undo.undoRedoPerformed += OnUndoRedo;
			ResetSelection();
			var edge = collider as TileEdgeCollider;
			// The Unity object conversion is false for null or destroyed objects, so a failed cast
			// falls through to the next type.
			if (edge)
			{
				_collider     = collider;
				_edgeCollider = edge;
				_polyCollider = null;
				_loop         = edge.loop;
				_minimumPoints = 2;
				return;
			}
			var polygon = collider as TilePolygonCollider;
			if (polygon)
			{
				_collider     = collider;
				_edgeCollider = null;
				_polyCollider = polygon;
				_loop         = true;
				_minimumPoints = 3;
				return;
			}
			// Any collider that is neither edge nor polygon throws.
			throw new System.NotImplementedException(string.Format(StringResources.StringResource162(), collider));
		}

		//////////////////////////////////////////////////////////////////////////

		public void StopEditing()
		{
			_collider       = null;
			_edgeCollider   = null;
			_polyCollider   = null;
			Undo.undoRedoPerformed -= OnUndoRedo;
		}

		//////////////////////////////////////////////////////////////////////////

		public bool OnGUI()
		{
			var id       = GUIUtility.GetControlID(_hashPolyEditor, FocusType.Passive);
			var dirty    = false;

			// Hit tests work in collider space (mouse minus offset); drawing adds the offset back.
			var offset   = _collider.offset;

			var e        = Event.current;
			// Holding command or control switches to delete mode for this event.
			_deleteMode = e.command || e.control;

			GUIUtility.keyboardControl   = 0;
			var mousePos = EditorTools.GUIToHandlesPoint(e.mousePosition);

			var eventType = e.GetTypeForControl(id);
			switch (eventType)
			{
				case EventType.MouseUp:
					{
						// A change is reported only when the mouse up ends a drag owned by this
						// control.
						if (GUIUtility.hotControl == id)
						{
							dirty = true;
						}
						_leftIntersect           = false;
						_rightIntersect          = false;
						break;
					}
				case EventType.MouseMove:
					{
						var newVertexDistance = float.MaxValue;
						int newVertexIndex    = -1;
						int newPathIndex      = -1;

						// Any non-empty path gives a nearest vertex, so in practice the vertex
						// selection is cleared only when no points exist.
						if (TryHitTest(mousePos - offset, out newPathIndex, out newVertexIndex, out newVertexDistance))
						{
							_selectedPathIndex = newPathIndex;
							_selection    = newVertexIndex;
							_distance     = newVertexDistance;
						}
						else
						{
							_selectedPathIndex = -1;
						}

						var newPasteVertexDistance      = float.MaxValue;
						var newPasteVertexIndex1        = -1;
						var newPasteVertexIndex2        = -1;
						var newPastePathIndex           = -1;

						if (TryHitTestEdge(mousePos - offset, out newPastePathIndex, out newPasteVertexIndex1, out newPasteVertexIndex2, out newPasteVertexDistance))
						{
							_pastePathIndex             = newPastePathIndex;
							_pasteSelection             = newPasteVertexIndex1;
							_pasteEdge                  = newPasteVertexIndex2;
							_pasteDistance              = newPasteVertexDistance;
						}
						else
						{
							_pastePathIndex             = -1;
						}

						e.Use();
						break;
					}
			}

			var draw        = false;
			var pasteMode   = false;

			if (_selectedPathIndex != -1 && _pastePathIndex != -1)
			{
				// The edge wins only when it is closer than the vertex by more than half a handle
				// size. Example: handle size 0.2, vertex at 0.5, edge at 0.3 gives 0.3 < 0.4, so
				// paste mode.
				pasteMode = _pasteDistance < _distance - EditorTools.GetHandleSize() * 0.5f;
				draw        = !pasteMode;
			}
			else if (_selectedPathIndex != -1)
			{
				draw = true;
			}
			else if (_pastePathIndex != -1)
			{
				pasteMode = true;
			}

			// Delete mode overrides inserting and shows the vertex handle instead.
			if (_deleteMode && pasteMode)
			{
				pasteMode = false;
				draw    = true;
			}

			var drawingCut = false;
			if (pasteMode && !_deleteMode)
			{
				var line1 = Vertex(_pastePathIndex, _pasteSelection) + offset;
				var line2 = Vertex(_pastePathIndex, _pasteEdge) + offset;

				Handles.color = Color.green;
				Handles.DrawAAPolyLine(4, line1, line2);

				var pos = ClosestPointOnLine(mousePos, line1, line2);
				EditorGUI.BeginChangeCheck();
				EditorTools.Slider2D(pos, new Rect(-0.5f, -0.5f, 1f, 1f), id);
				if (EditorGUI.EndChangeCheck())
				{
					// The new point goes at the edge midpoint, at the second endpoint's index, so
					// it sits between the two. It becomes the selected vertex, so the same drag
					// keeps moving it.
					InsertPoint(_pastePathIndex, _pasteEdge, (line2 + line1) / 2f - offset);
					_selectedPathIndex = _pastePathIndex;
					_selection = _pasteEdge;
					_distance  = 0;
					draw       = true; 
					drawingCut = true;
				}
				Handles.color = Color.white;
			}

			if (draw)
			{
				var vertex = Vertex(_selectedPathIndex, _selection) + offset;
				var rect = EditorTools.GetHandleRect(vertex);
				// Deletion comes from a command or control click inside the handle, or from a
				// shortcut command.
				if ((_deleteMode && eventType == EventType.MouseDown && rect.Contains(mousePos)) || IsShortcutEvent(e))
				{
					// The validate phase only claims the event; deletion happens on execute or
					// mouse down, and never drops below the minimum.
					if (eventType != EventType.ValidateCommand && GetPointsCount(_selectedPathIndex) > _minimumPoints)
					{
						DeletePoint(_selectedPathIndex, _selection);
						ResetSelection();
						dirty = true;
						drawingCut = true;
					}
					e.Use();
				}

				EditorGUI.BeginChangeCheck();
				Handles.color = _deleteMode ? Color.red : Color.green;
				var pos = EditorTools.Slider2D(vertex, new Rect(-0.5f, -0.5f, 1f, 1f), id);
				Handles.color = Color.white;
				if (EditorGUI.EndChangeCheck() && !_deleteMode)
				{
					// Before moving, checks whether the two segments joining the new position to
					// its neighbours would cross other segments, which colors the cut lines.
					SelectNearestSegments(_selectedPathIndex, _selection, pos - offset, out _leftIntersect, out _rightIntersect, _loop);
					SetPoint(_selectedPathIndex, _selection, pos - offset);
					drawingCut = true;
				}

				// Cut lines are skipped in an event that inserted, deleted or moved a point.
				if (!drawingCut)
				{
					DrawCutLine(pos, _leftIntersect, _rightIntersect, _loop);
				}
			}

			// Shortcut commands are consumed even when no vertex is hovered.
			if (IsShortcutEvent(e))
			{
				e.Use();
			}

			return dirty;
		}

		//////////////////////////////////////////////////////////////////////////

		private void ResetSelection()
		{
			_selectedPathIndex      = -1;
			_selection              = -1;
			_pastePathIndex         = -1;
			_pasteSelection         = -1;
			_pasteEdge              = -1;
			_leftIntersect          = false;
			_rightIntersect         = false;
		}

		//////////////////////////////////////////////////////////////////////////

		private Vector2 Vertex(int pathIndex, int index)
		{
			// Edge colliders have a single path, so pathIndex is ignored for them.
			Vector2 ret = Vector2.zero;
			if (_edgeCollider)
			{
				ret = _edgeCollider.points[index];
			}
			else if (_polyCollider)
			{
				ret = _polyCollider.paths[pathIndex].points[index];
			}
			return ret;
		}

		private void SetPoint(int pathIndex, int index, Vector2 pos)
		{
			if (_edgeCollider)
			{
				Undo.RecordObject(_edgeCollider, StringResources.StringResource8());
				_edgeCollider.points[index] = pos;
				EditorUtility.SetDirty(_edgeCollider);
			}
			else if (_polyCollider)
			{
				Undo.RecordObject(_polyCollider, StringResources.StringResource8());
				_polyCollider.paths[pathIndex].points[index] = pos;
				EditorUtility.SetDirty(_polyCollider);
			}
		}

		private void InsertPoint(int pathIndex, int index, Vector2 pos)
		{
			if (_edgeCollider)
			{
				Undo.RecordObject(_edgeCollider, StringResources.StringResource8());
				ArrayUtility.Insert(ref _edgeCollider.points, index, pos);
				EditorUtility.SetDirty(_edgeCollider);
			}
			else if (_polyCollider)
			{
				Undo.RecordObject(_polyCollider, StringResources.StringResource8());
				ArrayUtility.Insert(ref _polyCollider.paths[pathIndex].points, index, pos);
				EditorUtility.SetDirty(_polyCollider);
			}
		}

		private void DeletePoint(int pathIndex, int index)
		{
			if (_edgeCollider)
			{
				Undo.RecordObject(_edgeCollider, StringResources.StringResource8());
				ArrayUtility.RemoveAt(ref _edgeCollider.points, index);
				EditorUtility.SetDirty(_edgeCollider);
			}
			else if (_polyCollider)
			{
				Undo.RecordObject(_polyCollider, StringResources.StringResource8());
				ArrayUtility.RemoveAt(ref _polyCollider.paths[pathIndex].points, index);
				EditorUtility.SetDirty(_polyCollider);
			}
		}

		private int GetPointsCount(int pathIndex)
		{
			int count = 0;
			if (_edgeCollider)
			{
				count = _edgeCollider.points.Length;
			}
			else if (_polyCollider)
			{
				count = _polyCollider.paths[pathIndex].points.Length;
			}
			return count;
		}

		/// <summary>
		/// For the segments from the dragged point to the previous neighbour (select1) and the next
		/// neighbour (select2), tests every existing segment that does not touch the selected
		/// vertex. At the open ends of a non-looping path no test is made. The scan stops once both
		/// segments are found crossing.
		/// </summary>
		private void SelectNearestSegments(int pathIndex, int index, Vector2 draggedPoint, out bool select1, out bool select2, bool loop)
		{
			Vector2[] points = null;
			if (_edgeCollider)
			{
				points = _edgeCollider.points;
			}
			else if (_polyCollider)
			{
				points = _polyCollider.paths[pathIndex].points;
			}
			select1 = false;
			select2 = false;
			if (points == null)
			{
				return;
			}
			var s1 = true;
			var s2 = true;
			var count = GetPointsCount(pathIndex);
			var index1 = index - 1;
			if (index1 == -1)
			{
				index1 = count - 1;
				s1 = loop; // trivial segment if loop is false...
			}
			var index2 = index + 1;
			if (index2 == count)
			{
				index2 = 0;
				s2 = loop;
			}
			// A path of n points has n - 1 segments, or n when looping.
			var trivialSegmentCount = count - 1;
			if (loop)
			{
				trivialSegmentCount++;
			}
			for (var i = 0; i < trivialSegmentCount && !(select1 && select2); ++i)
			{
				var line1 = i % count;
				var line2 = (i + 1) % count;
				if (s1 && !select1 && line1 != index && line2 != index) // no shared points
				{
					select1 = Intersect(draggedPoint, points[index1], points[line1], points[line2]);
				}
				if (s2 && !select2 && line1 != index && line2 != index) // no shared points
				{
					select2 = Intersect(draggedPoint, points[index2], points[line1], points[line2]);
				}
			}
		}

		/// <summary>
		/// Draws lines from the vertex to its neighbours, red when crossing or in delete mode. An
		/// open end gets no line.
		/// </summary>
		private void DrawCutLine(Vector2 vertexPos, bool line1select, bool line2select, bool loop)
		{
			var line1BothSides  = true;
			var line2BothSides  = true;
			var count           = GetPointsCount(_selectedPathIndex);
			var index0          = _selection - 1;
			if (index0 == -1)
			{
				index0          = count - 1;
				line1BothSides  = loop; // trivial segment if loop is false...
			}
			var index2 = _selection + 1;
			if (index2 == count)
			{
				index2 = 0;
				line2BothSides = loop;
			}
			var offset = _collider.offset;
			var p0 = Vertex(_selectedPathIndex, index0) + offset;
			var p2 = Vertex(_selectedPathIndex, index2) + offset;
			if (line1BothSides)
			{
				Handles.color = line1select || _deleteMode ? Color.red : Color.green;
				Handles.DrawAAPolyLine(4, vertexPos, p0);
			}
			if (line2BothSides)
			{
				Handles.color = line2select || _deleteMode ? Color.red : Color.green;
				Handles.DrawAAPolyLine(4, vertexPos, p2);
			}
			Handles.color = Color.white;
		}

		/// <summary>
		/// Nearest edge across all paths; a later path replaces the current one only when strictly
		/// closer, so the earlier path wins ties.
		/// </summary>
		private bool TryHitTestEdge(Vector2 mousePos, out int pathIndex, out int index1, out int index2, out float distance)
		{
			pathIndex = -1;
			index1 = -1;
			index2 = -1;
			distance = float.MaxValue;

			if (_edgeCollider)
			{
				if (TryHitTest(_edgeCollider.points, mousePos, out index1, out index2, out distance, _loop))
				{
					pathIndex = 0;
					return true;
				}
			}
			else if (_polyCollider)
			{
				var newDistance = float.MaxValue;
				var newIndex1 = -1;
				var newIndex2 = -1;
				for (int i  = _polyCollider.paths.Length, j = 0; j < i; ++j)
				{
					if (TryHitTest(_polyCollider.paths[j].points, mousePos, out newIndex1, out newIndex2, out newDistance, _loop)
						&& distance > newDistance)
					{
						pathIndex   = j;
						index1      = newIndex1;
						index2      = newIndex2;
						distance    = newDistance;
					}
				}
				return pathIndex != -1;
			}

			return false;
		}

		/// <summary>
		/// Nearest vertex across all paths, with the same tie rule as edges.
		/// </summary>
		private bool TryHitTest(Vector2 mousePos, out int pathIndex, out int index, out float distance)
		{
			pathIndex = -1;
			index = -1;
			distance = float.MaxValue;
			if (_edgeCollider)
			{
				if (TryHitTest(_edgeCollider.points, mousePos, out index, out distance, _loop))
				{
					pathIndex = 0;
					return true;
				}
			}
			else if (_polyCollider)
			{
				var newDistance = float.MaxValue;
				var newIndex    = -1;
				for (int i  = _polyCollider.paths.Length, j = 0; j < i; ++j)
				{
					if (TryHitTest(_polyCollider.paths[j].points, mousePos, out newIndex, out newDistance, _loop)
						&& distance > newDistance) 
					{
						pathIndex   = j;
						index       = newIndex;
						distance    = newDistance;
					}
				}
				return pathIndex != -1;
			}

			return false;
		}

		//////////////////////////////////////////////////////////////////////////

		private static bool TryHitTest(IList<Vector2> poly, Vector2 mousePos, out int index, out float smallestDistance, bool loop)
		{
			index = -1;
			smallestDistance = float.MaxValue;
			var pos = mousePos;

			var count = poly.Count;
			var n = count;
			if (loop)
			{
				n += 1;
			}
			for (int i = 0; i < n; ++i)
			{
				var v = poly[i % count];
				var distance = Vector2.Distance(v, pos);
				if (distance < smallestDistance)
				{
					index = i;
					smallestDistance = distance;
				}
			}
			return index != -1;
		}

		/// <summary>
		/// Squared distance from p to segment vw. The projection c1 falls before v or past w for
		/// endpoint cases; otherwise it is the perpendicular part. Example: v (0,0), w (4,0), p
		/// (1,2) gives c1 4 and c2 16, so 5 - 16/16 = 4, a distance of 2.
		/// </summary>
		private static float SqrDistanceToSegment(Vector2 v, Vector2 w, Vector2 p)
		{
			var distSqrd = 0f;
			Vector2 vw = w - v;
			Vector2 vp = p - v;
			Vector2 wp = p - w;

			var c1 = Vector2.Dot(vw, vp);
			if (c1 <= 0)
			{
				distSqrd = Vector2.Dot(vp, vp);
				return distSqrd;
			}

			var c2 = Vector2.Dot(vw, vw);
			if (c1 >= c2)
			{
				distSqrd = Vector2.Dot(wp, wp);
				return distSqrd;
			}

			distSqrd = Vector2.Dot(vp, vp) - c1 * c1 / c2;
			return distSqrd;
		}

		private static bool TryHitTest(IList<Vector2> poly, Vector2 mousePos, out int index1, out int index2, out float distance, bool loop)
		{
			index1 = -1;
			index2 = -1;
			var smallestDistance = float.MaxValue;
			distance = 0;
			var pos = mousePos;

			var count = poly.Count;
			var n = count - 1;
			if (loop)
			{
				n += 1; 
			}
			for (var i = 0; i < n; ++i)
			{
				var i0 = i % count;
				var i1 = (i + 1) % count;
				var v = poly[i0];
				var w = poly[i1];
				var d = SqrDistanceToSegment(v, w, pos);
				if (d <= smallestDistance)
				{
					index1 = i0;
					index2 = i1;
					smallestDistance = d;
				}
			}
			if (index1 == -1)
			{
				return false;
			}
			distance = Mathf.Sqrt(smallestDistance);
			return true;
		}

		/// <summary>
		/// Projects onto segment AB, clamped to the ends. Example: A (0,0), B (4,0), P (5,1) give d
		/// = 5 ≥ 4, so B.
		/// </summary>
		private static Vector2 ClosestPointOnLine(Vector2 vPoint, Vector2 vA, Vector2 vB)
		{
			var vVector1 = vPoint - vA;
			var vVector2 = (vB - vA).normalized;

			var d = Vector2.Dot(vVector2, vVector1);
			if (d <= 0)
			{
				return vA;
			}

			if (d >= Vector2.Distance(vA, vB))
			{
				return vB;
			}

			var vVector3 = vVector2 * d;

			var vClosestPoint = vA + vVector3;

			return vClosestPoint;
		}

		/// <summary>
		/// Twice the signed area of triangle u, v, w; its sign tells which side of line uv the
		/// point w lies on.
		/// </summary>
		private static float Det(Vector2 u, Vector2 v, Vector2 w)
		{
			return (u.x - w.x) * (v.y - w.y) - (u.y - w.y) * (v.x - w.x);
		}

		private static bool Intersect(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
		{
			// Proper crossing needs c and d strictly on opposite sides of ab and a and b strictly
			// on opposite sides of cd, so touching or collinear segments do not count.
			var detABC = Det(a, b, c);
			var detABD = Det(a, b, d);
			if (detABC * detABD < 0)
			{
				var detCDA = Det(c, d, a);
				// Derived from the four-point identity Det(c,d,b) = Det(c,d,a) + Det(a,b,c) -
				// Det(a,b,d), saving a fourth Det call.
				var detCDB = detCDA + detABC - detABD;
				if (detCDA * detCDB < 0)
				{
					return true;
				}
			}
			return false;
		}

		private static bool IsShortcutEvent(Event e)
		{
			// Matches either of two command names, in both the validate and execute phases.
			return (e.type == EventType.ExecuteCommand || e.type == EventType.ValidateCommand) && 
				(e.commandName == StringResources.StringResource160() || e.commandName == StringResources.StringResource161());
		}
	}
}
