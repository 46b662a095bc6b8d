/*
 * Provides an editor window and scene-view tooling for editing the tiles, stamps, cells and vertex
 * colours of a Map component. The window tracks one active map, kept both as a serialized
 * reference and as an instance ID so the reference can be recovered. OnGUI draws the toolbar, the
 * tool selector and the settings panel for the chosen tool. OnSceneGUI, hooked to
 * SceneView.duringSceneGui in OnEnable, draws the grid or bounds and the colliders, then passes
 * mouse events to the handler for NostalgiaSettings.selectedTool. Each handler turns the mouse ray
 * into a map cell or local point and calls the map's edit methods, with undo where the handler
 * records it.
 */
using System;
using System.Collections.Generic;
using App.Resources;
using EditorSupport;
using NostalgiaEditor.UnityEditorBridge;
using Nostalgia;
using Nostalgia.Pool;
using UnityEditor;
using UnityEditor.ShortcutManagement;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace NostalgiaEditor
{
    //==================================================
    /*!
		@brief	マップ編集ツールウィンドウ
	*/
    public class MapEditToolWindow : EditorWindow
    {
        /// <summary>
        /// Set in OnEnable and cleared in OnDisable. The static shortcut handlers reach the window
        /// only through this field, so they do nothing while no window is enabled. When several
        /// windows exist, it holds whichever was enabled last.
        /// </summary>
        static MapEditToolWindow s_instance = null;
        //! アクティブ・マップ
        [SerializeField]
        Map _ActiveMap;
        //! アクティブ・マップのインスタンスID
        [SerializeField]
        int _ActiveMapInstanceID;

        /// <summary>
        /// True once __OnDelayCall has registered _Shortcut. OnDisable deregisters only when this
        /// is set and then resets it, so each registration is paired with exactly one
        /// deregistration.
        /// </summary>
        bool       _RegiesterdShortuct;
        //! 選択中のタイル
        Tile       _SelectedTile;
        //! 選択中のパーツID
        ushort     _SelectedPartsID;
        //! 選択中のスタンプ
        Stamp      _SelectedStamp;
        //! 切り出しモード
        bool       _crop;
        //! 重なりを自動調整する
        bool       _OverlapAutomatic;
        /// <summary>
        /// Map cell under the mouse, written by RayToPoint in the tile tools on move, press, drag
        /// and release. Repaint reads it, so the preview shows the cell from the most recent mouse
        /// event rather than one tested during the repaint itself.
        /// </summary>
        Vector2Int _CursorPos;
        /// <summary>
        /// Map-local float position from Raycast, used by the two colour brush tools, which work on
        /// continuous coordinates rather than whole cells.
        /// </summary>
        Vector2    _LocalCursorPos;
        /// <summary>
        /// Result of the last ray test against the map. The Repaint branches draw the hover preview
        /// only when this is true. It is shared by every tool, so a value set by one tool is seen
        /// by the next until a new mouse event updates it.
        /// </summary>
        bool       _Hit;
        /// <summary>
        /// Cell where a drag began. Together with _CursorPos it spans the area for the rectangle
        /// fill, rectangle eraser, stamp crop and insert/remove cell tools. It is written only on a
        /// press that hits the map.
        /// </summary>
        Vector2Int _StartPos;
        /// <summary>
        /// Float start point for the rectangle colour brush drag, paired with _LocalCursorPos in
        /// the same way _StartPos pairs with _CursorPos.
        /// </summary>
        Vector2    _LocalStartPos;
        /// <summary>
        /// Raised when a tool is picked in the toolbar, or on enable while a tool is already
        /// selected. Update polls it and, once Tools.current is no longer Tool.None, clears it and
        /// repaints once.
        /// </summary>
        bool       _CheckToolCursor;

        //==================================================
        /*!
			@brief	UI コンテンツ
		*/
        static class ToolbarContents
        {
            /// <summary>
            /// One GUIContent per toolbar button. OnGUI casts the index returned by
            /// GUILayout.Toolbar straight to ToolType, and passes the current ToolType as the
            /// selected index, so the order of entries must match the enum's integer values.
            /// </summary>
            private static GUIContent[] __s_icons;
            /// <summary>
            /// Keyed by icon path, so each texture is loaded once through
            /// EditorResources.LoadTexture. Rebuilding the array reuses these same GUIContent
            /// objects and only rewrites their tooltips.
            /// </summary>
            private static Dictionary<string, GUIContent> __s_iconCaches = new Dictionary<string, GUIContent>();

            /// <summary>
            /// The static constructor runs on first use of the class, builds the contents, and
            /// subscribes three handlers. Shortcut rebinding, localization rebuild and a language
            /// change each rebuild the array, so tooltips keep the current wording and key hints.
            /// No code in this class removes these subscriptions.
            /// </summary>
            static ToolbarContents()
            {
                __CreateIconContents();
                ShortcutManager.instance.shortcutBindingChanged += __OnShortcutBindingChanged;
                Localization.onRebuild += __CreateIconContents;
                NostalgiaSettings.onChangedLanguage += __CreateIconContents;
            }

            //--------------------------------------------------
            static void __OnShortcutBindingChanged(ShortcutBindingChangedEventArgs args)
            {
                // Any binding change rebuilds every entry, not just the one affected. The work is
                // small: twelve lookups, all served from the cache after the first build.
                __UpdateIconContents();
            }

            //--------------------------------------------------
            static string __GetShortcutName(string name)
            {
                // Returns the key text for the named shortcut. __SetupTooltip treats a null or
                // empty result as an unbound shortcut.
                return ShortcutUtility.GetKeyCombinationFor(name);
            }

            //--------------------------------------------------
            static string __SetupTooltip(string tooltip, string shortcutName)
            {
                // The shortcut name here is a separate resource from the localized tooltip word,
                // so translation changes the tooltip but never the name used for the binding
                // lookup.
                string shortcut = __GetShortcutName(shortcutName);

                // With no bound key the plain tooltip is returned as is. Otherwise the tooltip and
                // key text go into a format resource as the first and second arguments.
                if (string.IsNullOrEmpty(shortcut))
                {
                    return tooltip;
                }
                else
                {
                    return string.Format(StringResources.StringResource319(), tooltip, shortcut);
                }
            }

            //--------------------------------------------------
            static GUIContent __GetIconContents(string path, string tooltip)
            {
                GUIContent result = null;

                // A cache miss loads the texture and stores a new GUIContent under the path. A hit
                // returns the stored object, so every rebuild hands back the same instances.
                if (!__s_iconCaches.TryGetValue(path, out result))
                {
                    result = new GUIContent(EditorResources.LoadTexture(path));

                    __s_iconCaches.Add(path, result);
                }

                // The tooltip is written on every call, including cache hits. This is how a
                // language or binding change reaches a GUIContent that was created earlier.
                result.tooltip = tooltip;

                return result;
            }

            //--------------------------------------------------
            static void __CreateIconContents()
            {
                // Exists as a parameterless method matching Localization.onRebuild and
                // NostalgiaSettings.onChangedLanguage. It forwards to the same rebuild used for
                // shortcut changes.
                __UpdateIconContents();
            }

            //--------------------------------------------------
            static void __UpdateIconContents()
            {
                // Builds twelve entries. Each entry combines an icon path resource, a localized
                // tooltip word and the shortcut name whose key is appended to the tooltip. Each
                // rebuild replaces the whole array; the cached contents inside it are reused.
                __s_icons = new[]
                {
                    __GetIconContents(StringResources.StringResource339(), __SetupTooltip(Localization.GetWord(StringResources.StringResource340()), StringResources.StringResource341())),
                    __GetIconContents(StringResources.StringResource342(), __SetupTooltip(Localization.GetWord(StringResources.StringResource343()), StringResources.StringResource344())),
                    __GetIconContents(StringResources.StringResource345(), __SetupTooltip(Localization.GetWord(StringResources.StringResource346()), StringResources.StringResource347())),
                    __GetIconContents(StringResources.StringResource348(), __SetupTooltip(Localization.GetWord(StringResources.StringResource349()), StringResources.StringResource350())),
                    __GetIconContents(StringResources.StringResource351(), __SetupTooltip(Localization.GetWord(StringResources.StringResource352()), StringResources.StringResource353())),
                    __GetIconContents(StringResources.StringResource354(), __SetupTooltip(Localization.GetWord(StringResources.StringResource355()), StringResources.StringResource356())),
                    __GetIconContents(StringResources.StringResource357(), __SetupTooltip(Localization.GetWord(StringResources.StringResource358()), StringResources.StringResource359())),
                    __GetIconContents(StringResources.StringResource360(), __SetupTooltip(Localization.GetWord(StringResources.StringResource361()), StringResources.StringResource362())),
                    __GetIconContents(StringResources.StringResource363(), __SetupTooltip(Localization.GetWord(StringResources.StringResource364()), StringResources.StringResource365())),
                    __GetIconContents(StringResources.StringResource366(), __SetupTooltip(Localization.GetWord(StringResources.StringResource367()), StringResources.StringResource368())),
                    __GetIconContents(StringResources.StringResource369(), __SetupTooltip(Localization.GetWord(StringResources.StringResource370()), StringResources.StringResource371())),
                    __GetIconContents(StringResources.StringResource372(), __SetupTooltip(Localization.GetWord(StringResources.StringResource373()), StringResources.StringResource374())),
                };
            }

            //--------------------
            public static GUIContent[] GetToolbarContents()
            {
                // Reading this runs the static constructor first, so the array already exists when
                // OnGUI asks for it.
                return __s_icons;
            }
        }

        //==================================================
        [MenuItem("Window/Nostalgia/MapEditTool")]
        internal static void OpenMapEditTool()
        {
            // Uses the Map on the selected GameObject. A selection without a Map, or no selection
            // at all, passes null, and the window still opens with no active map.
            ShowWindowForMap(Selection.activeGameObject != null ? Selection.activeGameObject.GetComponent<Map>() : null);
        }

        //--------------------------------------------------
        static void __BeginGeneralControls()
        {
            // Opens a horizontal group with flexible space on the left and an empty vertical group
            // inside. Controls drawn before __EndGeneralControls go into that vertical group. The
            // end call closes both groups in reverse order and adds matching space on the right,
            // which centres the contents.
            EditorGUILayout.BeginHorizontal();
            {
                GUILayout.FlexibleSpace();
                EditorGUILayout.BeginVertical();
                {
                }
            }
        }

        //--------------------------------------------------
        static void __EndGeneralControls()
        {
            // Must follow __BeginGeneralControls in the same OnGUI pass. Unbalanced Begin/End
            // layout calls make the layout system raise errors.
            EditorGUILayout.EndVertical();
            GUILayout.FlexibleSpace();
            EditorGUILayout.EndHorizontal();
        }

        //--------------------------------------------------
        internal static void ShowWindowForMap(Map map)
        {
            // GetWindow returns the open window of this type or creates one. Assigning through the
            // property runs __ChangeMap, which releases any previously registered map before
            // registering the new one.
            var window = EditorWindow.GetWindow<MapEditToolWindow>();
            window.Show();
            window.activeMap = map;
        }

        //--------------------
        public Map activeMap
        {
            get
            {
                // A null field with a nonzero ID means a map was registered earlier but the
                // reference no longer resolves; Unity's == also treats a destroyed object as null.
                // The ID is looked up again, and if that also fails, __ChangeMap(null) resets the
                // ID to 0, so the lookup is not repeated on the next read.
                if (_ActiveMap == null && _ActiveMapInstanceID != 0)
                {
                    // 背後のマップのインスタンスを保持してればそいつから補修する
                    var map = EditorUtility.InstanceIDToObject(_ActiveMapInstanceID) as Map;

                    __ChangeMap(map);
                }
                return _ActiveMap;
            }
            set
            {
                // Every assignment goes through __ChangeMap, so gizmo suppression and the tile set
                // event subscription follow the active map.
                __ChangeMap(value);
            }
        }

        //--------------------------------------------------
        void __RegisterActiveMap()
        {
            // While the window owns a map, that map's gizmos are suppressed and tile set changes
            // trigger __OnUpdateActiveMap. The instance ID is stored for the recovery path in the
            // getter. A null map stores 0, which the getter treats as nothing to recover.
            if (_ActiveMap != null)
            {
                _ActiveMap.disableGizmos = true;
                _ActiveMap.onChangedTileSet += __OnUpdateActiveMap;
                _ActiveMapInstanceID = _ActiveMap.GetInstanceID();
            }
            else
            {
                _ActiveMapInstanceID = 0;
            }
        }

        //--------------------------------------------------
        void __UnregisterActiveMap()
        {
            // Reverses the gizmo flag and the event subscription. The stored ID is left as it is,
            // because __RegisterActiveMap always overwrites it.
            if (_ActiveMap != null)
            {
                _ActiveMap.disableGizmos = false;
                _ActiveMap.onChangedTileSet -= __OnUpdateActiveMap;
            }
        }

        //--------------------------------------------------
        void __ChangeMap(Map map)
        {
            // Reassigning the same map returns early, which keeps the handler from being
            // subscribed a second time. Two nulls do not match this test, so clearing an already
            // empty map still runs and resets the ID to 0.
            if (_ActiveMap != null && _ActiveMap == map)
            {
                return;
            }

            // Unregistering must happen before the field is replaced, since it acts on whatever
            // _ActiveMap holds at that moment.
            __UnregisterActiveMap();

            _ActiveMap = map;

            __RegisterActiveMap();
        }

        /// <summary>
        /// Translucent white for the map bounds outline that is drawn when the grid is hidden.
        /// </summary>
        static readonly Color        s_rangeColor    = new Color(1f, 1f, 1f, 0.2f);
        /// <summary>
        /// Shared buffer for circle outlines. __CalcRegularPolygonPoints rotates by
        /// angle/(count-1), so a 360-degree sweep over 60 points takes 59 steps of about 6.1
        /// degrees, and the last point lands back on the first. Being static, it is only safe to
        /// use because drawing happens on the single editor GUI thread.
        /// </summary>
        static readonly Vector2[]    s_points        = new Vector2[60];

        //--------------------------------------------------
        void OnEnable()
        {
            // Starts the version check request when it is enabled in settings. __OnUpdateCheck is
            // the completion callback, and it repaints only when there is something to show.
            if (UpdateCheck.NostalgiaVersion.isUpdateCheck == true)
            {
                ScriptableSingleton<UpdateCheckState>.instance.ExecAssetStoreVersionCheckRequest(__OnUpdateCheck, true);
            }

            titleContent  = new GUIContent(StringResources.StringResource67());
            // Without this the window receives no MouseMove events and hover effects in its own
            // GUI would not update.
            wantsMouseMove = true;

            // OnDisable removes this same handler. Subscribing only here keeps one subscription
            // per enabled window.
            SceneView.duringSceneGui += OnSceneGUI;

            // Shortcut registration is deferred to an editor delay callback. __OnDelayCall checks
            // _RegiesterdShortuct so it registers at most once per enable.
            EditorApplication.delayCall += __OnDelayCall;

            s_instance = this;

            // Applies registration to whatever map the serialized fields restored, so gizmo
            // suppression and the event subscription hold again after the window is re-enabled.
            __RegisterActiveMap();

            // If a tool is already selected when the window is enabled, Update gets the same
            // one-off check it would get after a toolbar click.
            if (NostalgiaSettings.selectedTool != ToolType.None)
            {
                _CheckToolCursor = true;
            }
        }

        //--------------------------------------------------
        void __OnUpdateCheck()
        {
            // Completion callback for the version check. No result text means there is nothing to
            // report, so no repaint happens. A repaint is requested only when an update exists, so
            // the toolbar's notification icon appears.
            var loader = ScriptableSingleton<UpdateCheckState>.instance;

            if (loader.GetUpdateResultText() == null)
            {
                return;
            }

            if (loader.HasUpdate() == true)
            {
                Repaint();
            }
        }

        //--------------------------------------------------
        void OnDisable()
        {
            // Undoes what OnEnable set up: the scene-view hook, the shortcut registration when it
            // was made, and the static instance. _ActiveMap is released but not cleared, so a
            // later OnEnable can register it again.
            SceneView.duringSceneGui -= OnSceneGUI;

            if (_RegiesterdShortuct == true)
            {
                _Shortcut.Deregister();
                _RegiesterdShortuct = false;
            }

            s_instance = null;

            __UnregisterActiveMap();
        }

        //--------------------------------------------------
        void OnSelectionChange()
        {
            // Only a selection carrying a Map changes the active map. Selecting anything else, or
            // nothing, leaves the current map in place.
            var selected = Selection.activeGameObject;

            if (selected == null)
            {
                return;
            }

            var map = selected.GetComponent<Map>();

            if (map == null)
            {
                return;
            }

            activeMap = map;

            Repaint();
        }



        //--------------------------------------------------
        void ProcessAsync(Async async)
        {
            // Runs a long edit to completion on the calling thread by stepping its enumerator
            // until MoveNext returns false. Meanwhile a progress bar is updated at most once per
            // 0.1 seconds. A null Async returns at once, and no bar is shown.
            if (async == null)
            {
                return;
            }

            using (var pr = new ProfilerScope(StringResources.StringResource68()))
            {
                // Work happens inside each MoveNext call. The loop below decides only how often
                // the progress bar is refreshed between steps.
                var  enumerator = async.Process();
                bool progressBarShown = false;
                var  message    = new System.Text.StringBuilder();
                int  eta        = 0;
                var  startTime  = EditorApplication.timeSinceStartup;
                var  lastTime   = startTime;
                var  lastEtaTime = startTime;
                while (enumerator.MoveNext())
                {
                    var time = EditorApplication.timeSinceStartup;

                    // Steps finishing within 0.1 s of the last bar update skip all UI work.
                    // lastTime is reset only after a bar update, so the interval is measured from
                    // the end of the previous update.
                    if (time - lastTime <= 0.1)
                    {
                        continue;
                    }

                    // Progress is shown as a whole percentage: a progress of 0.375 gives 37, since
                    // the cast truncates.
                    float progress = async.progress;
                    {
                        message.AppendFormat(StringResources.StringResource69(), async.GetInfo(), (int)(progress * 100f));
                    }

                    {
                        // 残り時間（推定）を計算する
                        double elapsed = time - startTime;
                        // With no progress yet there is no basis for an estimate, so no time is
                        // added to the message. The remaining time is the projected total (elapsed
                        // divided by progress) minus elapsed. For example, 12 s at 0.25 gives 48 -
                        // 12 = 36 s.
                        if (progress > 0)
                        {
                            // The estimate is recomputed at most once per second, so the shown
                            // time changes in steps between recomputations.
                            if (time - lastEtaTime >= 1.0)
                            {
                                eta = Mathf.CeilToInt((float)((elapsed / progress) - elapsed));
                                lastEtaTime = time;
                            }

                            // Splits the seconds for display; for example, 125 s becomes 2 minutes
                            // and 5 seconds.
                            int minute = eta / 60;
                            int second = eta % 60;
                            message.AppendFormat(StringResources.StringResource70(), minute, second);
                        }
                    }


                    // Records that a bar was opened, so it is cleared after the loop. A job that
                    // finishes within the first 0.1 s never shows a bar and skips the clear.
                    progressBarShown = true;
                    // Cancellable jobs get a bar with a cancel button. Pressing it calls
                    // Discontinue, but the loop keeps calling MoveNext until the enumerator itself
                    // stops.
                    if (async.discontinuable == true)
                    {
                        if (EditorUtility.DisplayCancelableProgressBar(async.title, message.ToString(), progress) == true)
                        {
                            async.Discontinue();
                        }
                    }
                    else
                    {
                        EditorUtility.DisplayProgressBar(async.title, message.ToString(), progress);
                    }

                    // The builder is emptied after each update, so every message holds only the
                    // current percentage and time.
                    message.Length = 0;
                    lastTime = EditorApplication.timeSinceStartup;
                }

                // Clears the bar only if it was shown. The editor's progress bar stays up until it
                // is cleared explicitly.
                if (progressBarShown == true)
                {
                    EditorUtility.ClearProgressBar();
                }
            }
        }



        //==================
        // 描画系



        //--------------------------------------------------
        void OnSceneDrawGrid()
        {
            // Draws only on Repaint, as one GL line batch whose map-local points are turned into
            // world space by the map transform. There are three kinds of line. Major lines fall
            // every gridSize cells and always show. Minor lines fall every gridSize/gridSplitNum
            // cells, and single-cell lines fill the rest. The finer two appear only as the scene
            // view zooms in.
            var evt = Event.current;

            if (evt.type != EventType.Repaint)
            {
                return;
            }

            using (new ProfilerScope(StringResources.StringResource71()))
            {
                Vector3 _min  = new Vector3(0f, 0f, 0f);
                Vector3 _max  = new Vector3(activeMap.width, activeMap.height, 0f);
                var     tr    = activeMap.transform;
                // The length of lossyScale is the scale's overall size. For a unit scale (1,1,1)
                // it is √3 ≈ 1.73, which makes ds about 34.6.
                var     scale = tr.lossyScale.magnitude;

                var cellColor  = NostalgiaSettings.gridCellColor;
                var minorColor = NostalgiaSettings.gridMinorColor;
                var majorColor = NostalgiaSettings.gridMajorColor;

                // A smaller SceneView size means a closer view. Cell lines appear once size is at
                // most ds. Minor lines use ds × gdv, a larger threshold, so they appear earlier
                // while zooming in.
                var ds = 20f * scale;

                // Opens the GL batch. Every line below must be emitted before __EndDefaultMatrial
                // closes it at the end of this block.
                __ApplyDefaultMatrial(GL.LINES);


                // X軸方向
                {
                    // Major columns step by gridSize up to and including the map width. With width
                    // 10 and gridSize 4, majors fall at 0, 4 and 8.
                    for (int x = 0; x <= activeMap.width; x += NostalgiaSettings.gridSize)
                    {
                        if (SceneView.currentDrawingSceneView.size <= ds)
                        {
                            // Fills the columns between two majors one cell apart and stops at the
                            // map width. With gridSize 4 and x = 8 on a width of 10, it draws 9
                            // and 10.
                            for (int i = x + 1; i < x + NostalgiaSettings.gridSize && i <= activeMap.width; ++i)
                            {
                                GL.Color(cellColor);

                                Vector3 a = tr.TransformPoint(_min.x + i, _min.y, 0f);
                                Vector3 b = tr.TransformPoint(_min.x + i, _max.y, 0f);

                                __Line(a, b);
                            }
                        }

                        if (NostalgiaSettings.gridSplitNum >= 1)
                        {
                            // The spacing of the minor lines is rounded down. gridSize 16 with 4
                            // splits gives 4, so minors fall at x+4, x+8 and x+12. A spacing of 1
                            // or less is skipped, because the cell lines already cover it.
                            int gdv = Mathf.FloorToInt(NostalgiaSettings.gridSize / (float)(NostalgiaSettings.gridSplitNum));
                            if (gdv > 1)
                            {
                                // Minor columns reuse the cell loop's bounds but step by gdv, so
                                // they never go past the next major or the map width.
                                if (SceneView.currentDrawingSceneView.size <= (ds * gdv))
                                {
                                    for (int i = x + gdv; i < x + NostalgiaSettings.gridSize && i <= activeMap.width; i += gdv)
                                    {
                                        GL.Color(minorColor);

                                        Vector3 a = tr.TransformPoint(_min.x + i, _min.y, 0f);
                                        Vector3 b = tr.TransformPoint(_min.x + i, _max.y, 0f);

                                        __Line(a, b);
                                    }
                                }
                            }
                        }

                        // Major lines ignore zoom and are always emitted. They are drawn last in
                        // each step, so within the batch they come after the cell and minor lines
                        // for that step.
                        GL.Color(majorColor);

                        Vector3 n = tr.TransformPoint(_min.x + x, _min.y, 0f);
                        Vector3 m = tr.TransformPoint(_min.x + x, _max.y, 0f);

                        __Line(n, m);
                    }
                }

                // Y軸方向
                {
                    // Mirrors the column pass for rows. The cell and minor lines span the full
                    // width, at offsets along the map height.
                    for (int y = 0; y <= activeMap.height; y += NostalgiaSettings.gridSize)
                    {
                        if (SceneView.currentDrawingSceneView.size <= ds)
                        {
                            for (int i = y + 1; i < y + NostalgiaSettings.gridSize && i <= activeMap.height; ++i)
                            {
                                GL.Color(cellColor);

                                Vector3 a = tr.TransformPoint(_min.x, _min.y + i, 0f);
                                Vector3 b = tr.TransformPoint(_max.x, _min.y + i, 0f);

                                __Line(a, b);
                            }
                        }

                        if (NostalgiaSettings.gridSplitNum >= 1)
                        {
                            int gdv = Mathf.FloorToInt(NostalgiaSettings.gridSize / (float)(NostalgiaSettings.gridSplitNum));
                            if (gdv > 1)
                            {
                                if (SceneView.currentDrawingSceneView.size <= (ds * gdv))
                                {
                                    for (int i = y + gdv; i < y + NostalgiaSettings.gridSize && i <= activeMap.height; i += gdv)
                                    {
                                        GL.Color(minorColor);

                                        Vector3 a = tr.TransformPoint(_min.x, _min.y + i, 0f);
                                        Vector3 b = tr.TransformPoint(_max.x, _min.y + i, 0f);

                                        __Line(a, b);
                                    }
                                }
                            }
                        }

                        GL.Color(majorColor);

                        // Uses the same transform as tr. Points go from map-local to world space
                        // before being sent to GL.
                        Vector3 n = activeMap.transform.TransformPoint(_min.x, _min.y + y, 0f);
                        Vector3 m = activeMap.transform.TransformPoint(_max.x, _min.y + y, 0f);

                        __Line(n, m);
                    }
                }

                // Closes the batch and pops the matrix pushed by __ApplyDefaultMatrial.
                __EndDefaultMatrial();
            }
        }

        //--------------------------------------------------
        static bool __ApplyDefaultMatrial(int mode)
        {
            // Outside Repaint it returns false and opens no GL batch. On Repaint it sets up the
            // handle wire material with the current z-test and multiplies GL by Handles.matrix. It
            // then starts a batch in the given mode with Handles.color as the initial colour. Each
            // successful call must be matched by __EndDefaultMatrial, which ends the batch and
            // pops the matrix.
            var evt = Event.current;

            if (evt.type != EventType.Repaint)
            {
                return false;
            }

            HandleUtilityBridge.ApplyWireMaterial(Handles.zTest);

            GL.PushMatrix();
            // Multiplying by Handles.matrix lets the collider drawers emit collider-local points.
            // They set Handles.matrix to the collider's localToWorldMatrix before calling this
            // method.
            GL.MultMatrix(Handles.matrix);

            GL.Begin(mode);
            GL.Color(Handles.color);

            return true;
        }

        //--------------------------------------------------
        static void __Line(Vector3 a, Vector3 b)
        {
            // Emits a pair of vertices. Inside a GL.LINES batch each pair forms one segment, so
            // the call order has no effect on the lines joining up.
            GL.Vertex(a);
            GL.Vertex(b);
        }

        //--------------------------------------------------
        static void __EndDefaultMatrial()
        {
            // Must pair with a successful __ApplyDefaultMatrial, or the GL matrix stack becomes
            // unbalanced.
            GL.End();
            GL.PopMatrix();
        }

        //--------------------------------------------------
        void OnSceneDrawRange()
        {
            // Outlines the map bounds with four lines, drawn when the grid is hidden.
            // Handles.color is swapped to s_rangeColor around the batch and then restored.
            var evt = Event.current;

            if (evt.type != EventType.Repaint)
            {
                return;
            }

            using (new ProfilerScope(StringResources.StringResource72()))
            {
                Vector3 _min = new Vector3(0f, 0f, 0f);
                Vector3 _max = new Vector3(activeMap.width, activeMap.height, 0f);

                var orgColor = Handles.color;
                var tr       = activeMap.transform;

                // Must be set before __ApplyDefaultMatrial, which reads Handles.color into
                // GL.Color when it opens the batch.
                Handles.color = s_rangeColor;


                {
                    __ApplyDefaultMatrial(GL.LINES);

                    Vector3 p0 = tr.TransformPoint(_min.x, _min.y, 0f);
                    Vector3 p1 = tr.TransformPoint(_min.x, _max.y, 0f);

                    __Line(p0, p1);

                    Vector3 p2 = tr.TransformPoint(_max.x, _min.y, 0f);
                    Vector3 p3 = tr.TransformPoint(_max.x, _max.y, 0f);

                    __Line(p2, p3);

                    Vector3 p4 = tr.TransformPoint(_min.x, _min.y, 0f);
                    Vector3 p5 = tr.TransformPoint(_max.x, _min.y, 0f);

                    __Line(p4, p5);

                    Vector3 p6 = tr.TransformPoint(_min.x, _max.y, 0f);
                    Vector3 p7 = tr.TransformPoint(_max.x, _max.y, 0f);

                    __Line(p6, p7);

                    __EndDefaultMatrial();
                }


                // Restores the colour, so later Handles drawing in this scene pass is not tinted.
                Handles.color = orgColor;
            }
        }

        //--------------------------------------------------
        static void __DrawHandleRegularPolygon(Vector2 center, float radius)
        {
            // A full circle starting from the up direction. This is the only form the circle
            // collider needs.
            __DrawHandleRegularPolygon(center, Vector2.up, 360f, radius);
        }

        //--------------------------------------------------
        static void __CalcRegularPolygonPoints(Vector2[] points, Vector2 center, Vector2 start, float angle, float radius)
        {
            // Places count points on a circle around center. The first point lies along the start
            // direction, and each next point is rotated about the z axis by angle/(count-1).
            // Dividing by count-1 puts the last point at exactly start plus angle; with 360
            // degrees that closes the shape.
            int   count = points.Length;
            Vector2 dir = start; dir.Normalize();
            Quaternion stepRotation = Quaternion.AngleAxis(angle / (count - 1), Vector3.forward);

            for (int i = 0; i < count; ++i)
            {
                // The point is written before dir is rotated, so point 0 lies exactly on the start
                // direction.
                points[i] = center + (dir * radius);
                dir       = stepRotation * dir;
            }
        }

        //--------------------------------------------------
        static void __DrawHandleRegularPolygon(Vector2 center, Vector2 start, float angle, float radius)
        {
            // Fills the shared s_points buffer and draws it without an extra closing vertex, since
            // the last point already repeats the first.
            __CalcRegularPolygonPoints(s_points, center, start, angle, radius);

            __DrawHandleClosedPolyline(s_points, Vector2.zero, false);
        }

        //--------------------------------------------------
        static void __DrawHandleClosedPolyline(IList<Vector2> points, Vector2 offset, bool isClosed = true)
        {
            // Emits each point shifted by offset, in the space set by Handles.matrix. When
            // isClosed is true the first point is repeated to close the outline.
            __ApplyDefaultMatrial(2);

            for (int i = 0, num = points.Count; i < num; ++i)
                GL.Vertex(points[i] + offset);

            if (isClosed == true)
            {
                GL.Vertex(points[0] + offset);
            }

            __EndDefaultMatrial();
        }

        //--------------------------------------------------
        static void __DrawCollider(PolygonCollider2D col)
        {
            // Each collider overload returns early on null, sets Handles.matrix to the collider's
            // local-to-world transform, draws in collider-local space, and restores the previous
            // matrix.
            if (col == null)
            {
                return;
            }

            var matrix = Handles.matrix;
            Handles.matrix = col.transform.localToWorldMatrix;

            for (int i = 0, num = col.pathCount; i != num; ++i)
            {
                // A pooled list is borrowed for each path and returned when the using block ends,
                // so drawing many paths does not allocate a new list each time.
                using (PooledObject<List<Vector2>> p = CollectionPool<List<Vector2>, Vector2>.Get(out List<Vector2> path))
                {
                    // GetPath fills the list with the points of path i. The collider offset is
                    // applied at draw time, not stored in the list.
                    col.GetPath(i, path);
                    __DrawHandleClosedPolyline(path, col.offset);
                }
            }

            Handles.matrix = matrix;
        }

        //--------------------------------------------------
        static void __DrawCollider(EdgeCollider2D col)
        {
            if (col == null)
            {
                return;
            }

            var matrix = Handles.matrix;
            Handles.matrix = col.transform.localToWorldMatrix;

            // Edge collider points form an open chain, so no closing vertex is added.
            __DrawHandleClosedPolyline(col.points, col.offset, false);

            Handles.matrix = matrix;
        }

        //--------------------------------------------------
        static void __DrawCollider(BoxCollider2D col)
        {
            if (col == null)
            {
                return;
            }

            var matrix = Handles.matrix;
            Handles.matrix = col.transform.localToWorldMatrix;

            // Corners come from offset ± size/2. Offset (1, 0.5) with size (2, 1) gives min (0, 0)
            // and max (2, 1). Bottom-left is emitted again at the end to close the box.
            var o = col.offset;

            var size = col.size * 0.5f;
            var min = o - size;
            var max = o + size;

            Vector2 bottomLeft = min;
            Vector2 topLeft = new Vector2(min.x, max.y);
            Vector2 topRight = max;
            Vector2 bottomRight = new Vector2(max.x, min.y);

            __ApplyDefaultMatrial(2);
            GL.Vertex(bottomLeft);
            GL.Vertex(topLeft);
            GL.Vertex(topRight);
            GL.Vertex(bottomRight);
            GL.Vertex(bottomLeft);
            __EndDefaultMatrial();

            Handles.matrix = matrix;
        }

        //--------------------------------------------------
        static void __DrawCollider(CircleCollider2D col)
        {
            if (col == null)
            {
                return;
            }

            var matrix = Handles.matrix;
            Handles.matrix = col.transform.localToWorldMatrix;

            // Drawn in the collider's local space. Transform scale therefore stretches the outline
            // the same way it stretches the collider.
            __DrawHandleRegularPolygon(col.offset, col.radius);

            Handles.matrix = matrix;
        }

        //--------------------------------------------------
        void OnSceneDrawCollider()
        {
            // Draws on Repaint only, in the physics preferences' awake-collider colour. It first
            // draws the polygon collider of every map collider, then each cell's collider
            // according to its concrete 2D collider type. Handles.color is restored afterwards.
            var evt = Event.current;

            if (evt.type != EventType.Repaint)
            {
                return;
            }

            using (new ProfilerScope(StringResources.StringResource73()))
            {
                var orgColor = Handles.color;
                Handles.color = Physics2DPreferences.colliderAwakeColor;

                {
                    var numMapCollider = activeMap.mapColliderCount;
                    for (int i = 0; i < numMapCollider; ++i)
                    {
                        var col = activeMap.GetMapCollider(i);
                        // A missing polygon collider is skipped by the null check inside
                        // __DrawCollider.
                        __DrawCollider(col.polygonCollider);
                    }
                }

                {
                    var numCells = activeMap.cellCount;
                    for (int i = 0; i < numCells; ++i)
                    {
                        var cel = activeMap.GetCell(i);

                        var col2d = cel.collider;
                        // The four collider types are tested in turn. A cell whose collider is
                        // null or of any other type draws nothing.
                        if (col2d is BoxCollider2D)
                        {
                            __DrawCollider(col2d as BoxCollider2D);
                        }
                        else if (col2d is CircleCollider2D)
                        {
                            __DrawCollider(col2d as CircleCollider2D);
                        }
                        else if (col2d is PolygonCollider2D)
                        {
                            __DrawCollider(col2d as PolygonCollider2D);
                        }
                        else if (col2d is EdgeCollider2D)
                        {
                            __DrawCollider(col2d as EdgeCollider2D);
                        }
                    }
                }

                Handles.color = orgColor;
            }
        }

        //--------------------------------------------------
        void OnSceneGUI(SceneView sceneView)
        {
            // Both scopes are disposed when the method returns, including the early returns below.
            // The profiler sample therefore covers every path.
            using var scope1 = new ComponentUtility.InEditorScope();
            using var __pr   = new ProfilerScope(StringResources.StringResource74());

            // Reading activeMap can run the instance ID recovery in the getter, so a lost
            // reference may be restored here before the check.
            if (activeMap == null)
            {
                return;
            }

            // An inactive object or disabled Map gets neither overlays nor tool input.
            if (!activeMap.gameObject.activeInHierarchy || !activeMap.enabled)
            {
                return;
            }

            // グリッド表示
            if (NostalgiaSettings.showGrid == true)
            {
                // The grid and the plain bounds outline exclude each other; turning the grid off
                // shows the outline instead.
                OnSceneDrawGrid();
            }
            else
            {
                OnSceneDrawRange();
            }

            // コライダー表示
            if (NostalgiaSettings.showCollider == true)
            {
                // Collider outlines do not depend on the grid setting or on whether a tile set
                // exists.
                OnSceneDrawCollider();
            }

            // Without a tile set the overlays above are still drawn, but no tool receives input.
            if (activeMap.tileSet == null)
            {
                return;
            }

            // Clears a tile or stamp that is no longer part of the current map before any tool
            // uses it.
            __ValidateSelectTile();

            // ToolType.None matches no case, so the scene view gets overlays only.
            switch (NostalgiaSettings.selectedTool)
            {
                case ToolType.Pencil:
                    OnSceneGUIPencil();
                    break;

                case ToolType.Rectangle:
                    OnSceneGUIRectangle();
                    break;

                case ToolType.Bucket:
                    OnSceneGUIBucket();
                    break;

                case ToolType.Stamp:
                    OnSceneGUIStamp();
                    break;

                case ToolType.Eraser:
                    OnSceneGUIEraser();
                    break;

                case ToolType.RectangleEraser:
                    OnSceneGUIRectangleEraser();
                    break;

                case ToolType.BucketEraser:
                    OnSceneGUIBucketEraser();
                    break;

                case ToolType.EyeDropper:
                    OnSceneGUIEyeDropper();
                    break;

                case ToolType.ColorBrush:
                    OnSceneGUIColorBrush();
                    break;

                case ToolType.RectangleColorBrush:
                    OnSceneGUIRectangleColorBrush();
                    break;

                case ToolType.InsertCell:
                    OnSceneGUIInsertCell();
                    break;

                case ToolType.RemoveCell:
                    OnSceneGUIRemoveCell();
                    break;
            }

            // Marks any MouseMove that no tool used as used. Every tool handler calls Use on its
            // own MouseMove, so this catches only events that reach here unhandled.
            if (Event.current.type == EventType.MouseMove)
            {
                Event.current.Use();
            }
        }

        //--------------------------------------------------
        void __DrawRectangle(Vector2 p, float w, float h)
        {
            // Handles.matrix becomes the map's local-to-world transform times a translation to p.
            // The corners below are therefore in map-local units, measured from p.
            var m = Handles.matrix;
            Handles.matrix = activeMap.transform.localToWorldMatrix * Matrix4x4.TRS(p, Quaternion.identity, Vector3.one);

            var _p = new[]
            {
                        Vector3.zero,
                        new Vector3(w, 0f),
                        new Vector3(w, h),
                        new Vector3(0f, h),
        };

            // A translucent cyan fill with an opaque cyan outline marks the area a tool will
            // affect.
            var col = Color.cyan; col.a = 0.2f;
            Handles.DrawSolidRectangleWithOutline(_p, col, Color.cyan);

            Handles.matrix = m;
        }

        //--------------------------------------------------
        void __DrawRectangle(Vector2Int p, int w, int h)
        {
            // Converts a map cell to its map-local corner, so whole-cell rectangles line up with
            // the grid.
            __DrawRectangle(activeMap.MapPointToLocalPoint(p, false), w, h);
        }

        //--------------------------------------------------
        void __DrawCircle(Vector2 p, float r)
        {
            // Same matrix approach as the rectangle, centred on p, giving the brush circle in
            // map-local units.
            var m = Handles.matrix;
            Handles.matrix = activeMap.transform.localToWorldMatrix * Matrix4x4.TRS(p, Quaternion.identity, Vector3.one);
            var col = Color.cyan; col.a = 0.2f;

            var orgcol = Handles.color;
            Handles.color = col;
            // The disc's normal points along -Z, so it lies flat in the map's local XY plane.
            Handles.DrawSolidDisc(Vector2.zero, -Vector3.forward, r);

            Handles.color = Color.cyan;
            Handles.DrawWireDisc(Vector2.zero, -Vector3.forward, r);

            Handles.color = orgcol;
            Handles.matrix = m;
        }

        //--------------------------------------------------
        void __RegisterPreparationUndo(string undoName)
        {
            // Takes a full snapshot of the map, each of its chunks and each map collider under one
            // undo name. It must run before the edit it covers, because the snapshots hold the
            // state taken at this point.
            Undo.RegisterCompleteObjectUndo(activeMap, undoName);                                       // 保持するManagerクラスに登録

            var numChunks = activeMap.chunkCount;
            for (int i = 0; i < numChunks; ++i)
            {
                Undo.RegisterCompleteObjectUndo(activeMap.GetChunk(i), undoName);                       // 保持するクラスに登録
            }

            var numColiders = activeMap.mapColliderCount;
            for (int i = 0; i < numColiders; ++i)
            {
                Undo.RegisterCompleteObjectUndo(activeMap.GetMapCollider(i), undoName);                 // 保持するクラスに登録
            }
        }

        //==================================================
        // 各ツール機能

        //--------------------------------------------------
        void OnSceneGUIPencil()
        {
            // Paints a block of cursorWidth × cursorHeight cells centred on the cursor, using the
            // selected tile and parts ID. A press paints once and each drag event paints again, so
            // a stroke paints every position the mouse passes through.
            using var __pr = new ProfilerScope(StringResources.StringResource75());

            var     pos  = new Vector2Int();
            int     w    = 0;
            int     h    = 0;

            // The window's hash code is used as the hint, and the call happens at the same point
            // in each pass, so this handler gets the same ID for every event of a gesture. Passive
            // focus keeps keyboard focus from moving to it.
            int controlid = GUIUtility.GetControlID(this.GetHashCode(), FocusType.Passive);
            {
                var evt = Event.current;
                var eventtype = evt.GetTypeForControl(controlid);
                // Release is handled before the tile check, so hot control is freed even if the
                // selected tile disappears in the middle of a drag.
                if (eventtype == EventType.MouseUp)
                {
                    if (GUIUtility.hotControl == controlid)
                    {
                        GUIUtility.hotControl = 0;
                        GUIUtility.keyboardControl = 0;
                        evt.Use();
                    }
                }

                // With no tile selected nothing is previewed or painted. The handler returns
                // before the event switch.
                if (_SelectedTile == null)
                {
                    return;
                }

                using (new ProfilerScope(StringResources.StringResource76()))
                {
                    // Off the map the handler returns for every event type, Repaint included, so
                    // the preview disappears when the cursor leaves the map.
                    if (activeMap.RayToPoint(HandleUtility.GUIPointToWorldRay(evt.mousePosition), out pos) == false)
                    {
                        return;
                    }

                    w = NostalgiaSettings.cursorWidth;
                    h = NostalgiaSettings.cursorHeight;

                    if (_SelectedTile != null)
                    {
                        if (_SelectedTile.type == Tile.Type.Plane)
                        {
                            // A Plane tile enlarges the block to at least the tile's own size. A
                            // 1×1 cursor with a 2×3 plane tile paints 2×3.
                            w = Mathf.Max(w, _SelectedTile.width);
                            h = Mathf.Max(h, _SelectedTile.height);
                        }
                    }

                    // Centres the block on the cursor. Width 3 shifts by 1 and covers pos-1 to
                    // pos+1. Width 2 also shifts by 1 and covers pos-1 to pos, so even sizes lean
                    // toward lower coordinates.
                    pos.x -= w / 2;
                    pos.y -= h / 2;
                }

                switch (eventtype)
                {
                    // ポップアップの対策する
                    case EventType.MouseMove:
                        // Stores the already-centred corner. Repaint draws from this stored value
                        // with the current w and h.
                        _CursorPos = pos;
                        evt.Use();
                        break;

                    case EventType.Repaint:
                        using (new ProfilerScope(StringResources.StringResource77()))
                        {
                            __DrawRectangle(_CursorPos, w, h);
                        }
                        break;

                    case EventType.MouseDown:
                        // Only the left button paints. Other buttons are left for the scene view's
                        // own navigation.
                        if (evt.button != 0)
                        {
                            break;
                        }
                        using (new ProfilerScope(StringResources.StringResource78()))
                        {

                            // Taking hot control is what lets the MouseDrag case below accept
                            // events until release.
                            GUIUtility.keyboardControl = controlid;
                            GUIUtility.hotControl = controlid;

                            // アンドゥ処理
                            Undo.SetCurrentGroupName(StringResources.StringResource79());
                            // The undo snapshot is taken once per press, before the first fill.
                            // Fills made during the following drag record no undo of their own.
                            this.__RegisterPreparationUndo(StringResources.StringResource79());

                            _CursorPos = pos;
                            // Holding Shift passes false for the boolean flag; releasing it passes
                            // true.
                            activeMap.FillTile(pos, w, h, _SelectedTile, _SelectedPartsID, !evt.shift, _OverlapAutomatic);
                            evt.Use();
                        }
                        break;

                    case EventType.MouseDrag:
                        // Drags that began elsewhere are ignored, so painting only continues a
                        // stroke that started with a press on this control.
                        if (GUIUtility.hotControl != controlid)
                        {
                            break;
                        }

                        if (evt.button != 0)
                        {
                            break;
                        }
                        using (new ProfilerScope(StringResources.StringResource80()))
                        {

                            _CursorPos = pos;
                            activeMap.FillTile(pos, w, h, _SelectedTile, _SelectedPartsID, !evt.shift, _OverlapAutomatic);
                            using (new ProfilerScope(StringResources.StringResource81()))
                            {
                                evt.Use();
                            }
                        }
                        break;

                    default:
                        break;
                }
            }
        }

        //--------------------------------------------------
        void OnSceneGUIRectangle()
        {
            // A press on the map stores the start cell, drags track the cursor cell, and release
            // fills the inclusive rectangle between them. The fill runs as an async job through
            // ProcessAsync.
            using var __pr = new ProfilerScope(StringResources.StringResource82());

            int controlid = GUIUtility.GetControlID(this.GetHashCode(), FocusType.Passive);
            {
                var evt = Event.current;
                switch (evt.GetTypeForControl(controlid))
                {
                    // ポップアップの対策する
                    case EventType.MouseMove:
                        _Hit = activeMap.RayToPoint(HandleUtility.GUIPointToWorldRay(evt.mousePosition), out _CursorPos);
                        evt.Use();
                        break;

                    case EventType.Repaint:
                        if (GUIUtility.hotControl == controlid)
                        {
                            // 表示
                            var left = Mathf.Min(_CursorPos.x, _StartPos.x);
                            var bottom = Mathf.Min(_CursorPos.y, _StartPos.y);
                            // Normalises the two corners to bottom-left plus an inclusive size.
                            // Start (5,2) and cursor (3,6) give left 3, bottom 2, width 3, height
                            // 5.
                            var width = Mathf.Max(_CursorPos.x, _StartPos.x) - left + 1;
                            var height = Mathf.Max(_CursorPos.y, _StartPos.y) - bottom + 1;

                            __DrawRectangle(new Vector2Int(left, bottom), width, height);
                        }
                        else
                        {
                            // When no drag is active, a single-cell hover marker shows where a
                            // press would start.
                            if (_Hit == true)
                            {
                                __DrawRectangle(_CursorPos, 1, 1);
                            }
                        }
                        break;

                    case EventType.MouseDown:
                        // Hot control is taken only when the press hits the map, so a press
                        // outside never starts a rectangle. The event is still consumed either
                        // way.
                        if (evt.button == 0)
                        {
                            _Hit = activeMap.RayToPoint(HandleUtility.GUIPointToWorldRay(evt.mousePosition), out _CursorPos);
                            if (_Hit == true)
                            {
                                GUIUtility.keyboardControl = controlid;
                                GUIUtility.hotControl = controlid;

                                _StartPos = _CursorPos;
                            }
                            evt.Use();
                        }
                        break;

                    case EventType.MouseDrag:
                        if (GUIUtility.hotControl == controlid)
                        {
                            _Hit = activeMap.RayToPoint(HandleUtility.GUIPointToWorldRay(evt.mousePosition), out _CursorPos);
                            evt.Use();
                        }
                        break;

                    case EventType.MouseUp:
                        if (GUIUtility.hotControl == controlid)
                        {
                            GUIUtility.hotControl = 0;
                            GUIUtility.keyboardControl = 0;
                            evt.Use();

                            // The final corner is read from the release position, not from the
                            // last drag, so a quick release still uses the exact cell.
                            _Hit = activeMap.RayToPoint(HandleUtility.GUIPointToWorldRay(evt.mousePosition), out _CursorPos);

                            var left = Mathf.Min(_CursorPos.x, _StartPos.x);
                            var bottom = Mathf.Min(_CursorPos.y, _StartPos.y);
                            var width = Mathf.Max(_CursorPos.x, _StartPos.x) - left + 1;
                            var height = Mathf.Max(_CursorPos.y, _StartPos.y) - bottom + 1;

                            Undo.SetCurrentGroupName(StringResources.StringResource83());
                            __RegisterPreparationUndo(StringResources.StringResource83());

                            // The fill runs as an async job. ProcessAsync drives it to the end
                            // before the map is marked dirty.
                            var async = activeMap.FillTileAsync(new Vector2Int(left, bottom), width, height, _SelectedTile, _SelectedPartsID, !evt.shift, _OverlapAutomatic);

                            ProcessAsync(async);

                            EditorUtility.SetDirty(activeMap);

                            // ExitGUI throws an exception that the editor catches to end this GUI
                            // pass. Nothing after it in this handler or in OnSceneGUI runs for
                            // this event.
                            GUIUtility.ExitGUI();
                        }
                        break;

                    default:
                        break;
                }
            }
        }

        //--------------------------------------------------
        void OnSceneGUIBucket()
        {
            // Flood fills from the cell under the cursor on release, as long as the release lands
            // on the map. The press only claims hot control; no tiles change until the mouse is
            // released.
            using var __pr = new ProfilerScope(StringResources.StringResource84());

            int controlid = GUIUtility.GetControlID(this.GetHashCode(), FocusType.Passive);
            {
                var evt = Event.current;
                switch (evt.GetTypeForControl(controlid))
                {
                    // ポップアップの対策する
                    case EventType.MouseMove:
                        _Hit = activeMap.RayToPoint(HandleUtility.GUIPointToWorldRay(evt.mousePosition), out _CursorPos);
                        evt.Use();
                        break;

                    case EventType.Repaint:
                        if (_Hit == true)
                        {
                            // Marks the single seed cell the fill would start from.
                            __DrawRectangle(_CursorPos, 1, 1);

                        }
                        break;

                    case EventType.MouseDown:
                        if (evt.button == 0)
                        {
                            _Hit = activeMap.RayToPoint(HandleUtility.GUIPointToWorldRay(evt.mousePosition), out _CursorPos);
                            if (_Hit == true)
                            {
                                GUIUtility.keyboardControl = controlid;
                                GUIUtility.hotControl = controlid;
                            }
                            evt.Use();
                        }
                        break;

                    case EventType.MouseDrag:
                        if (GUIUtility.hotControl == controlid)
                        {
                            _Hit = activeMap.RayToPoint(HandleUtility.GUIPointToWorldRay(evt.mousePosition), out _CursorPos);
                            evt.Use();
                        }
                        break;

                    case EventType.MouseUp:
                        if (GUIUtility.hotControl == controlid)
                        {
                            GUIUtility.hotControl = 0;
                            GUIUtility.keyboardControl = 0;
                            evt.Use();

                            _Hit = activeMap.RayToPoint(HandleUtility.GUIPointToWorldRay(evt.mousePosition), out _CursorPos);

                            // Releasing off the map frees hot control without filling.
                            if (_Hit == true)
                            {
                                Undo.SetCurrentGroupName(StringResources.StringResource85());
                                __RegisterPreparationUndo(StringResources.StringResource85());
                                // The seed is the release cell, which can differ from the cell
                                // that was pressed.
                                var async = activeMap.BucketTileAsync(_CursorPos, _SelectedTile, _SelectedPartsID, !evt.shift, _OverlapAutomatic);
                                ProcessAsync(async);

                                EditorUtility.SetDirty(activeMap);

                                GUIUtility.ExitGUI();
                            }
                        }
                        break;

                    default:
                        break;
                }
            }
        }

        //--------------------------------------------------
        void OnSceneGUIStamp()
        {
            // Has two modes, chosen by _crop. In crop mode a drag selects a rectangle that becomes
            // a new stamp on release. Otherwise the selected stamp is placed centred on the
            // cursor, on press and on each drag event.
            using var __pr = new ProfilerScope(StringResources.StringResource86());

            int controlid = GUIUtility.GetControlID(this.GetHashCode(), FocusType.Passive);
            {
                var evt = Event.current;
                switch (evt.GetTypeForControl(controlid))
                {
                    // ポップアップの対策する
                    case EventType.MouseMove:
                        _Hit = activeMap.RayToPoint(HandleUtility.GUIPointToWorldRay(evt.mousePosition), out _CursorPos);
                        evt.Use();
                        break;

                    case EventType.Repaint:
                        if (_crop == true)
                        {
                            if (GUIUtility.hotControl == controlid)
                            {
                                // 表示
                                var left = Mathf.Min(_CursorPos.x, _StartPos.x);
                                // Same corner normalisation as the rectangle tool, applied to the
                                // crop selection.
                                var bottom = Mathf.Min(_CursorPos.y, _StartPos.y);
                                var width = Mathf.Max(_CursorPos.x, _StartPos.x) - left + 1;
                                var height = Mathf.Max(_CursorPos.y, _StartPos.y) - bottom + 1;

                                __DrawRectangle(new Vector2Int(left, bottom), width, height);
                            }
                            else
                            {
                                if (_Hit == true)
                                {
                                    __DrawRectangle(_CursorPos, 1, 1);
                                }
                            }
                        }
                        else
                        {
                            if (_SelectedStamp != null)
                            {
                                // Centres the stamp preview on the cursor. A stamp 5 cells wide
                                // shifts left by 2, so it covers cursor-2 to cursor+2.
                                var p = new Vector2Int(_CursorPos.x - _SelectedStamp.width / 2, _CursorPos.y - _SelectedStamp.height / 2);

                                __DrawRectangle(p, _SelectedStamp.width, _SelectedStamp.height);
                            }
                        }
                        break;

                    case EventType.MouseDown:
                        if (evt.button == 0)
                        {
                            // This tool takes hot control on every left press, whether or not the
                            // ray hits the map.
                            GUIUtility.keyboardControl = controlid;
                            GUIUtility.hotControl = controlid;

                            _Hit = activeMap.RayToPoint(HandleUtility.GUIPointToWorldRay(evt.mousePosition), out _CursorPos);
                            if (_crop == true)
                            {
                                // Crop mode only records the start cell here; the stamp is created
                                // on release.
                                _StartPos = _CursorPos;
                            }
                            else
                            {
                                if (_SelectedStamp != null)
                                {
                                    // The undo snapshot is taken on the press. Stamps placed
                                    // during the drag that follows add none of their own.
                                    Undo.SetCurrentGroupName(StringResources.StringResource87());
                                    __RegisterPreparationUndo(StringResources.StringResource87());

                                    var pos = new Vector2Int(_CursorPos.x - _SelectedStamp.width / 2, _CursorPos.y - _SelectedStamp.height / 2);

                                    // Placement uses the same centring as the preview, so the
                                    // stamp lands where the outline was drawn.
                                    activeMap.PutStamp(pos, _SelectedStamp, !evt.shift, _OverlapAutomatic);
                                }
                            }
                            evt.Use();
                        }
                        break;

                    case EventType.MouseDrag:
                        if (GUIUtility.hotControl != controlid)
                        {
                            break;
                        }

                        // The cursor is updated on every owned drag, so in crop mode the selection
                        // follows the mouse even though no stamp is placed.
                        _Hit = activeMap.RayToPoint(HandleUtility.GUIPointToWorldRay(evt.mousePosition), out _CursorPos);
                        if (evt.button == 0)
                        {
                            if (_crop == false)
                            {
                                if (_SelectedStamp != null)
                                {
                                    var pos = new Vector2Int(_CursorPos.x - _SelectedStamp.width / 2, _CursorPos.y - _SelectedStamp.height / 2);

                                    activeMap.PutStamp(pos, _SelectedStamp, !evt.shift, _OverlapAutomatic);
                                }
                            }
                        }
                        evt.Use();
                        break;

                    case EventType.MouseUp:
                        if (GUIUtility.hotControl == controlid)
                        {
                            GUIUtility.hotControl = 0;
                            GUIUtility.keyboardControl = 0;

                            if (_crop == true)
                            {
                                // 開始位置から現在位置で囲んだブロックを切り出す
                                _Hit = activeMap.RayToPoint(HandleUtility.GUIPointToWorldRay(evt.mousePosition), out _CursorPos);

                                var left = Mathf.Min(_CursorPos.x, _StartPos.x);
                                var bottom = Mathf.Min(_CursorPos.y, _StartPos.y);
                                var width = Mathf.Max(_CursorPos.x, _StartPos.x) - left + 1;
                                var height = Mathf.Max(_CursorPos.y, _StartPos.y) - bottom + 1;

                                Undo.SetCurrentGroupName(StringResources.StringResource88());

                                // The stamp created from the cropped block becomes the selected
                                // stamp. The window is repainted so the stamp panel shows it.
                                _SelectedStamp = activeMap.CreateStamp(new Vector2Int(left, bottom), width, height);

                                Repaint();
                            }

                            evt.Use();
                        }
                        break;

                    default:
                        break;
                }
            }
        }

        //--------------------------------------------------
        void OnSceneGUIEraser()
        {
            // Removes a block of cursorWidth × cursorHeight cells centred on the cursor, on press
            // and on each owned drag event. The map is marked dirty only when a call reports that
            // something was removed.
            using var __pr = new ProfilerScope(StringResources.StringResource89());

            int controlid = GUIUtility.GetControlID(this.GetHashCode(), FocusType.Passive);
            {
                var evt = Event.current;
                var eventtype = evt.GetTypeForControl(controlid);
                if (eventtype == EventType.MouseUp)
                {
                    if (GUIUtility.hotControl == controlid)
                    {
                        GUIUtility.hotControl = 0;
                        GUIUtility.keyboardControl = 0;
                        // Release is handled before the switch. The MouseUp case below has nothing
                        // left to do.
                        evt.Use();
                    }
                }

                // Collects whether any removal happened during this event, so SetDirty runs at
                // most once per event and only after a real change.
                bool isRemoved = false;

                switch (eventtype)
                {

                    // ポップアップの対策する
                    case EventType.MouseMove:
                        _Hit = activeMap.RayToPoint(HandleUtility.GUIPointToWorldRay(evt.mousePosition), out _CursorPos);
                        evt.Use();
                        break;

                    case EventType.Repaint:
                        if (_Hit == true)
                        {
                            var w = NostalgiaSettings.cursorWidth;
                            var h = NostalgiaSettings.cursorHeight;
                            // Same centring as the pencil: width 3 covers cursor-1 to cursor+1.
                            var pos = new Vector2Int(_CursorPos.x - w / 2, _CursorPos.y - h / 2);
                            __DrawRectangle(pos, w, h);
                        }
                        break;

                    case EventType.MouseDown:
                        if (evt.button == 0)
                        {
                            _Hit = activeMap.RayToPoint(HandleUtility.GUIPointToWorldRay(evt.mousePosition), out _CursorPos);
                            if (_Hit == true)
                            {
                                var w = NostalgiaSettings.cursorWidth;
                                var h = NostalgiaSettings.cursorHeight;
                                var pos = new Vector2Int(_CursorPos.x - w / 2, _CursorPos.y - h / 2);

                                GUIUtility.keyboardControl = controlid;
                                GUIUtility.hotControl = controlid;

                                // アンドゥ処理
                                Undo.SetCurrentGroupName(StringResources.StringResource90());
                                // The undo snapshot is taken once at the start of the stroke.
                                // Removals during the drag share it.
                                __RegisterPreparationUndo(StringResources.StringResource90());
                                // Holding Shift passes false for the map's boolean flag, the same
                                // convention as the paint tools.
                                if (activeMap.RemoveRectangleTile(pos, w, h, !evt.shift) == true)
                                {
                                    isRemoved = true;
                                }
                            }
                            evt.Use();
                        }
                        break;

                    case EventType.MouseDrag:
                        if (GUIUtility.hotControl == controlid)
                        {
                            if (evt.button == 0)
                            {
                                _Hit = activeMap.RayToPoint(HandleUtility.GUIPointToWorldRay(evt.mousePosition), out _CursorPos);
                                if (_Hit == true)
                                {
                                    var w = NostalgiaSettings.cursorWidth;
                                    var h = NostalgiaSettings.cursorHeight;
                                    var pos = new Vector2Int(_CursorPos.x - w / 2, _CursorPos.y - h / 2);
                                    if (activeMap.RemoveRectangleTile(pos, w, h, !evt.shift) == true)
                                    {
                                        isRemoved = true;
                                    }
                                }
                                evt.Use();
                            }
                        }
                        break;

                    case EventType.MouseUp:
                        break;

                    default:
                        break;
                }

                if (isRemoved == true)
                {
                    EditorUtility.SetDirty(activeMap);
                }
            }
        }

        //--------------------------------------------------
        void OnSceneGUIRectangleEraser()
        {
            // Works like the rectangle fill tool, but release removes tiles in the inclusive
            // rectangle through an async job instead of filling it.
            using var __pr = new ProfilerScope(StringResources.StringResource91());

            int controlid = GUIUtility.GetControlID(this.GetHashCode(), FocusType.Passive);
            {
                var evt = Event.current;
                switch (evt.GetTypeForControl(controlid))
                {
                    // ポップアップの対策する
                    case EventType.MouseMove:
                        _Hit = activeMap.RayToPoint(HandleUtility.GUIPointToWorldRay(evt.mousePosition), out _CursorPos);
                        evt.Use();
                        break;

                    case EventType.Repaint:
                        if (GUIUtility.hotControl == controlid)
                        {
                            // 表示
                            var left = Mathf.Min(_CursorPos.x, _StartPos.x);
                            var bottom = Mathf.Min(_CursorPos.y, _StartPos.y);
                            var width = Mathf.Max(_CursorPos.x, _StartPos.x) - left + 1;
                            // Start (2,7) and cursor (4,3) normalise to left 2, bottom 3, width 3,
                            // height 5.
                            var height = Mathf.Max(_CursorPos.y, _StartPos.y) - bottom + 1;

                            __DrawRectangle(new Vector2Int(left, bottom), width, height);
                        }
                        else
                        {
                            if (_Hit == true)
                            {
                                __DrawRectangle(_CursorPos, 1, 1);
                            }
                        }
                        break;

                    case EventType.MouseDown:
                        if (evt.button == 0)
                        {
                            _Hit = activeMap.RayToPoint(HandleUtility.GUIPointToWorldRay(evt.mousePosition), out _CursorPos);
                            if (_Hit == true)
                            {
                                GUIUtility.keyboardControl = controlid;
                                GUIUtility.hotControl = controlid;

                                _StartPos = _CursorPos;
                            }
                            evt.Use();
                        }
                        break;

                    case EventType.MouseDrag:
                        if (GUIUtility.hotControl == controlid)
                        {
                            _Hit = activeMap.RayToPoint(HandleUtility.GUIPointToWorldRay(evt.mousePosition), out _CursorPos);
                            evt.Use();
                        }
                        break;

                    case EventType.MouseUp:
                        if (GUIUtility.hotControl == controlid)
                        {
                            GUIUtility.hotControl = 0;
                            GUIUtility.keyboardControl = 0;
                            evt.Use();

                            _Hit = activeMap.RayToPoint(HandleUtility.GUIPointToWorldRay(evt.mousePosition), out _CursorPos);

                            var left = Mathf.Min(_CursorPos.x, _StartPos.x);
                            var bottom = Mathf.Min(_CursorPos.y, _StartPos.y);
                            var width = Mathf.Max(_CursorPos.x, _StartPos.x) - left + 1;
                            var height = Mathf.Max(_CursorPos.y, _StartPos.y) - bottom + 1;

                            Undo.SetCurrentGroupName(StringResources.StringResource92());
                            __RegisterPreparationUndo(StringResources.StringResource92());

                            // The removal runs under ProcessAsync with a progress bar before the
                            // map is marked dirty.
                            var async = activeMap.RemoveRectangleTileAsync(new Vector2Int(left, bottom), width, height, !evt.shift);
                            ProcessAsync(async);

                            EditorUtility.SetDirty(activeMap);

                            // Ends this GUI pass after the bulk change, as the rectangle fill
                            // does.
                            GUIUtility.ExitGUI();
                        }
                        break;

                    default:
                        break;
                }
            }
        }

        //--------------------------------------------------
        void OnSceneGUIBucketEraser()
        {
            // Flood-removes tiles starting from the cell where the mouse is released, if the
            // release is on the map. Press and drag only track the cursor.
            using var __pr = new ProfilerScope(StringResources.StringResource93());

            int controlid = GUIUtility.GetControlID(this.GetHashCode(), FocusType.Passive);
            {
                var evt = Event.current;
                switch (evt.GetTypeForControl(controlid))
                {
                    // ポップアップの対策する
                    case EventType.MouseMove:
                        _Hit = activeMap.RayToPoint(HandleUtility.GUIPointToWorldRay(evt.mousePosition), out _CursorPos);
                        evt.Use();
                        break;

                    case EventType.Repaint:
                        if (_Hit == true)
                        {
                            __DrawRectangle(_CursorPos, 1, 1);

                        }
                        break;

                    case EventType.MouseDown:
                        if (evt.button == 0)
                        {
                            _Hit = activeMap.RayToPoint(HandleUtility.GUIPointToWorldRay(evt.mousePosition), out _CursorPos);
                            if (_Hit == true)
                            {
                                GUIUtility.keyboardControl = controlid;
                                GUIUtility.hotControl = controlid;
                            }
                            evt.Use();
                        }
                        break;

                    case EventType.MouseDrag:
                        if (GUIUtility.hotControl == controlid)
                        {
                            _Hit = activeMap.RayToPoint(HandleUtility.GUIPointToWorldRay(evt.mousePosition), out _CursorPos);
                            evt.Use();
                        }
                        break;

                    case EventType.MouseUp:
                        if (GUIUtility.hotControl == controlid)
                        {
                            GUIUtility.hotControl = 0;
                            GUIUtility.keyboardControl = 0;
                            evt.Use();

                            _Hit = activeMap.RayToPoint(HandleUtility.GUIPointToWorldRay(evt.mousePosition), out _CursorPos);

                            if (_Hit == true)
                            {
                                Undo.SetCurrentGroupName(StringResources.StringResource94());
                                __RegisterPreparationUndo(StringResources.StringResource94());
                                // The seed is the release cell. Shift passes false for the boolean
                                // flag, as in the other tools.
                                var async = activeMap.RemoveBucketTileAsync(_CursorPos, !evt.shift);

                                ProcessAsync(async);

                                EditorUtility.SetDirty(activeMap);

                                GUIUtility.ExitGUI();
                            }
                        }
                        break;

                    default:
                        break;
                }
            }
        }

        //--------------------------------------------------
        void OnSceneGUIEyeDropper()
        {
            // Picks the tile of the cell under the cursor as the selected tile, on press and while
            // dragging. With Shift held the cell's parts ID is copied too; without it the parts ID
            // resets to 0.
            using var __pr = new ProfilerScope(StringResources.StringResource95());

            int controlid = GUIUtility.GetControlID(this.GetHashCode(), FocusType.Passive);
            {
                var evt = Event.current;
                switch (evt.GetTypeForControl(controlid))
                {
                    // ポップアップの対策する
                    case EventType.MouseMove:
                        _Hit = activeMap.RayToPoint(HandleUtility.GUIPointToWorldRay(evt.mousePosition), out _CursorPos);
                        evt.Use();
                        break;

                    case EventType.Repaint:
                        if (_Hit == true)
                        {
                            __DrawRectangle(_CursorPos, 1, 1);

                        }
                        break;

                    case EventType.MouseDown:
                        if (evt.button == 0)
                        {
                            _Hit = activeMap.RayToPoint(HandleUtility.GUIPointToWorldRay(evt.mousePosition), out _CursorPos);
                            if (_Hit == true)
                            {
                                GUIUtility.keyboardControl = controlid;
                                GUIUtility.hotControl = controlid;

                                // An empty cell returns null and leaves the current selection
                                // unchanged.
                                var c = activeMap.GetCell(_CursorPos);
                                if (c != null)
                                {
                                    _SelectedTile = c.tile;
                                    if (evt.shift)
                                    {
                                        _SelectedPartsID = c.partsID;
                                    }
                                    else
                                    {
                                        _SelectedPartsID = 0;
                                    }
                                    // Repaints the window so the tile grid and parts field show
                                    // the picked values.
                                    Repaint();
                                }
                            }
                            evt.Use();
                        }
                        break;

                    case EventType.MouseDrag:
                        if (GUIUtility.hotControl == controlid)
                        {
                            if (evt.button == 0)
                            {
                                _Hit = activeMap.RayToPoint(HandleUtility.GUIPointToWorldRay(evt.mousePosition), out _CursorPos);
                                if (_Hit == true)
                                {
                                    GUIUtility.keyboardControl = controlid;
                                    GUIUtility.hotControl = controlid;

                                    var c = activeMap.GetCell(_CursorPos);
                                    if (c != null)
                                    {
                                        _SelectedTile = c.tile;
                                        if (evt.shift)
                                        {
                                            _SelectedPartsID = c.partsID;
                                        }
                                        else
                                        {
                                            _SelectedPartsID = 0;
                                        }
                                        Repaint();
                                    }
                                }
                                evt.Use();
                            }
                        }
                        break;

                    case EventType.MouseUp:
                        // Release only frees hot control. Picking already happened during the
                        // press and the drag.
                        if (GUIUtility.hotControl == controlid) {
                            _Hit = activeMap.RayToPoint(HandleUtility.GUIPointToWorldRay(evt.mousePosition), out _CursorPos);

                            GUIUtility.hotControl = 0;
                            GUIUtility.keyboardControl = 0;
                            evt.Use();
                        }
                        break;

                    default:
                        break;
                }
            }
        }

        //--------------------------------------------------
        void OnSceneGUIColorBrush()
        {
            // Paints colour inside a circle around the map-local cursor point. Radius and colour
            // are read from settings once per event, so a change made in this event takes effect
            // from the next one.
            using var __pr = new ProfilerScope(StringResources.StringResource96());

            int controlid = GUIUtility.GetControlID(this.GetHashCode(), FocusType.Passive);
            {
                var evt = Event.current;
                var eventtype = evt.GetTypeForControl(controlid);

                // Frees hot control on release before the switch. The switch therefore has no
                // MouseUp case.
                if (eventtype == EventType.MouseUp)
                {
                    if (GUIUtility.hotControl == controlid)
                    {
                        GUIUtility.hotControl = 0;
                        GUIUtility.keyboardControl = 0;
                        evt.Use();
                    }
                }

                float radius = NostalgiaSettings.brushRadius;
                Color col = NostalgiaSettings.brushColor;

                switch (eventtype)
                {
                    // ポップアップの対策する
                    case EventType.MouseMove:
                        // This tool uses Raycast's float local point instead of a whole cell, so
                        // the brush moves smoothly across cells.
                        _Hit = activeMap.Raycast(HandleUtility.GUIPointToWorldRay(evt.mousePosition), out _LocalCursorPos);
                        evt.Use();
                        break;

                    case EventType.Repaint:
                        if (_Hit == true) {
                            __DrawCircle(_LocalCursorPos, radius);
                        }
                        break;

                    case EventType.KeyDown:
                        {
                            // The bracket keys shrink or grow the radius by 0.1 within 0.1 to 10,
                            // the same range as the settings slider. A radius of 0.15 minus 0.1
                            // clamps to 0.1.
                            if (evt.keyCode == KeyCode.LeftBracket)
                            {
                                NostalgiaSettings.brushRadius = Mathf.Clamp(radius - 0.1f, 0.1f, 10f);
                            }
                            else if (evt.keyCode == KeyCode.RightBracket)
                            {
                                NostalgiaSettings.brushRadius = Mathf.Clamp(radius + 0.1f, 0.1f, 10f);
                            }

                            Repaint();
                        }
                        break;

                    case EventType.MouseDown:
                        if (evt.button == 0)
                        {
                            _Hit = activeMap.Raycast(HandleUtility.GUIPointToWorldRay(evt.mousePosition), out _LocalCursorPos);
                            if (_Hit == true)
                            {
                                GUIUtility.keyboardControl = controlid;
                                GUIUtility.hotControl = controlid;

                                // アンドゥ処理
                                Undo.SetCurrentGroupName(StringResources.StringResource97());
                                {
                                    // Only the group name is set here. The map is marked dirty
                                    // only when ColorBrush reports a change. The Shift state is
                                    // passed through unchanged.
                                    if (activeMap.ColorBrush(_LocalCursorPos, radius, col, evt.shift) == true)
                                    {
                                        EditorUtility.SetDirty(activeMap);
                                    }
                                }
                            }
                            evt.Use();
                        }
                        break;

                    case EventType.MouseDrag:
                        if (GUIUtility.hotControl == controlid)
                        {
                            if (evt.button == 0)
                            {
                                _Hit = activeMap.Raycast(HandleUtility.GUIPointToWorldRay(evt.mousePosition), out _LocalCursorPos);
                                if (_Hit == true)
                                {
                                    if (activeMap.ColorBrush(_LocalCursorPos, radius, col, evt.shift) == true)
                                    {
                                        EditorUtility.SetDirty(activeMap);
                                    }
                                }
                                evt.Use();
                            }
                        }
                        break;

                    default:
                        break;
                }
            }
        }

        //--------------------------------------------------
        void OnSceneGUIRectangleColorBrush()
        {
            // Drag a free-form rectangle in map-local units and, on release, apply the brush
            // colour to it. Unlike the tile rectangle tools, the corners are not snapped to cells.
            using var __pr = new ProfilerScope(StringResources.StringResource98());

            int controlid = GUIUtility.GetControlID(this.GetHashCode(), FocusType.Passive);
            {
                var evt = Event.current;

                // The ray is tested on every event type before the switch, so _LocalCursorPos
                // follows the mouse even for events the switch ignores.
                _Hit = activeMap.Raycast(HandleUtility.GUIPointToWorldRay(evt.mousePosition), out _LocalCursorPos);
                if (GUIUtility.hotControl == controlid)
                {
                    // 表示
                    Vector2 pos;
                    pos = default(Vector2);
                    float width = 1f;
                    float height = 1f;

                    pos.x = Mathf.Min(_LocalCursorPos.x, _LocalStartPos.x);
                    pos.y = Mathf.Min(_LocalCursorPos.y, _LocalStartPos.y);
                    // The size is the exact difference between the corners, with no +1. Start
                    // (1.5, 2) and cursor (0.5, 3.25) give pos (0.5, 2) and size (1, 1.25). A
                    // click without a drag gives zero size.
                    width = Mathf.Max(_LocalCursorPos.x, _LocalStartPos.x) - pos.x;
                    height = Mathf.Max(_LocalCursorPos.y, _LocalStartPos.y) - pos.y;

                    __DrawRectangle(pos, width, height);
                }
                var col = NostalgiaSettings.brushColor;

                switch (evt.GetTypeForControl(controlid))
                {
                    // ポップアップの対策する
                    case EventType.MouseMove:
                        _Hit = activeMap.Raycast(HandleUtility.GUIPointToWorldRay(evt.mousePosition), out _LocalCursorPos);
                        evt.Use();
                        break;

                    case EventType.Repaint:
                        if (GUIUtility.hotControl == controlid)
                        {
                            // 表示
                            Vector2 pos;
                            pos = default(Vector2);
                            float width = 1f;
                            float height = 1f;

                            pos.x = Mathf.Min(_LocalCursorPos.x, _LocalStartPos.x);
                            pos.y = Mathf.Min(_LocalCursorPos.y, _LocalStartPos.y);
                            width = Mathf.Max(_LocalCursorPos.x, _LocalStartPos.x) - pos.x;
                            height = Mathf.Max(_LocalCursorPos.y, _LocalStartPos.y) - pos.y;

                            __DrawRectangle(pos, width, height);
                        }
                        break;

                    case EventType.MouseDown:
                        if (evt.button == 0)
                        {
                            _Hit = activeMap.Raycast(HandleUtility.GUIPointToWorldRay(evt.mousePosition), out _LocalCursorPos);
                            if (_Hit == true)
                            {
                                GUIUtility.keyboardControl = controlid;
                                GUIUtility.hotControl = controlid;
                                // The start point is recorded only when the press hits the map. A
                                // missed press does not begin a rectangle.
                                _LocalStartPos = _LocalCursorPos;
                            }
                            evt.Use();
                        }
                        break;

                    case EventType.MouseDrag:
                        if (GUIUtility.hotControl == controlid)
                        {
                            _Hit = activeMap.Raycast(HandleUtility.GUIPointToWorldRay(evt.mousePosition), out _LocalCursorPos);
                            evt.Use();
                        }
                        break;

                    case EventType.MouseUp:
                        if (GUIUtility.hotControl == controlid)
                        {
                            // The final corner comes from the release position, as in the
                            // cell-based rectangle tools.
                            _Hit = activeMap.Raycast(HandleUtility.GUIPointToWorldRay(evt.mousePosition), out _LocalCursorPos);

                            Vector2 pos;
                            pos = default(Vector2);
                            float width = 1f;
                            float height = 1f;
                            pos.x = Mathf.Min(_LocalCursorPos.x, _LocalStartPos.x);
                            pos.y = Mathf.Min(_LocalCursorPos.y, _LocalStartPos.y);
                            width = Mathf.Max(_LocalCursorPos.x, _LocalStartPos.x) - pos.x;
                            height = Mathf.Max(_LocalCursorPos.y, _LocalStartPos.y) - pos.y;

                            GUIUtility.hotControl = 0;
                            GUIUtility.keyboardControl = 0;

                            // アンドゥ処理
                            Undo.SetCurrentGroupName(StringResources.StringResource99());
                            {
                                // The map is marked dirty only when ColorBrushRectangle reports a
                                // change. Shift is passed through unchanged.
                                if (activeMap.ColorBrushRectangle(pos, width, height, col, evt.shift) == true)
                                {
                                    EditorUtility.SetDirty(activeMap);
                                }
                            }

                            evt.Use();
                        }
                        break;

                    default:
                        break;
                }
            }
        }


        //--------------------------------------------------
        void __DrawSceneMapCells(Vector2Int p, Vector2Int size, Color col)
        {
            // Normalises a negative drag so the size is positive. p.x 5 with size.x -2 becomes p.x
            // 2 with size.x 2. The same rule applies to y.
            if (size.x < 0)
            {
                p.x += size.x - 1;
                size.x = -size.x;
            }

            if (size.y < 0)
            {
                p.y += size.y - 1;
                size.y = -size.y;
            }


            // The band is anchored at p + (1,1). For a positive drag starting at cell 5, it
            // therefore begins at the point for cell 6.
            var localPos = activeMap.MapPointToLocalPoint(p + new Vector2Int(1, 1), false);

            var org      = Handles.matrix;
            // Drawing is done in map-local space, so the band spans the full map width or height
            // as set by the map's own dimensions.
            Handles.matrix = activeMap.transform.localToWorldMatrix;

            var orgcol = Handles.color;
            Handles.color = col;

            // X軸方向
            if (size.x > 0)
            {
                // Horizontal movement draws a vertical band, size.x wide, across the full map
                // height. Zero horizontal movement draws no band.
                var corners = new[]
                {
                            new Vector3(localPos.x,          0f ),
                            new Vector3(localPos.x + size.x, 0f ),
                            new Vector3(localPos.x + size.x, activeMap.height ),
                            new Vector3(localPos.x,          activeMap.height ),
            };

                var fillColor = Handles.color; fillColor.a = 0.2f;
                Handles.DrawSolidRectangleWithOutline(corners, fillColor, Handles.color);
            }

            if (size.y > 0)
            {
                // Y軸方向
                var corners = new[]
                {
                            new Vector3(0, localPos.y),
                            new Vector3(0, localPos.y + size.y),
                            new Vector3(activeMap.width, localPos.y + size.y),
                            new Vector3(activeMap.width, localPos.y),
            };

                // Vertical movement draws a horizontal band across the full map width. A diagonal
                // drag shows both bands at once.
                var fillColor = Handles.color; fillColor.a = 0.2f;
                Handles.DrawSolidRectangleWithOutline(corners, fillColor, Handles.color);
            }

            // Colour and matrix are restored so later Handles drawing is unaffected.
            Handles.color = orgcol;
            Handles.matrix = org;
        }

        //--------------------------------------------------
        void OnSceneGUIInsertCell()
        {
            // Press sets the anchor cell, dragging previews bands, and release passes the anchor
            // together with the cursor-minus-start offset to InsertCell. A drag from (3,4) to
            // (6,4) sends offset (3,0).
            using var __pr = new ProfilerScope(StringResources.StringResource100());

            int controlid = GUIUtility.GetControlID(this.GetHashCode(), FocusType.Passive);
            {
                var evt = Event.current;
                switch (evt.GetTypeForControl(controlid))
                {
                    // ポップアップの対策する
                    case EventType.MouseMove:
                        _Hit = activeMap.RayToPoint(HandleUtility.GUIPointToWorldRay(evt.mousePosition), out _CursorPos);
                        evt.Use();
                        break;

                    case EventType.Repaint:
                        if (GUIUtility.hotControl == controlid)
                        {
                            // 表示

                            var offset = new Vector2Int();
                            offset.x = _CursorPos.x - _StartPos.x;
                            offset.y = _CursorPos.y - _StartPos.y;

                            // The cyan bands preview where cells will be inserted. Both axes are
                            // drawn from the same offset.
                            __DrawSceneMapCells(_StartPos, offset, Color.cyan);
                        }
                        else
                        {
                            if (_Hit == true)
                            {
                                __DrawRectangle(_CursorPos, 1, 1);
                            }
                        }
                        break;

                    case EventType.MouseDown:
                        if (evt.button == 0)
                        {
                            _Hit = activeMap.RayToPoint(HandleUtility.GUIPointToWorldRay(evt.mousePosition), out _CursorPos);
                            if (_Hit == true)
                            {
                                GUIUtility.keyboardControl = controlid;
                                GUIUtility.hotControl = controlid;

                                _StartPos = _CursorPos;
                            }
                            evt.Use();
                        }
                        break;

                    case EventType.MouseDrag:
                        if (GUIUtility.hotControl == controlid)
                        {
                            _Hit = activeMap.RayToPoint(HandleUtility.GUIPointToWorldRay(evt.mousePosition), out _CursorPos);
                            evt.Use();
                        }
                        break;

                    case EventType.MouseUp:
                        if (GUIUtility.hotControl == controlid)
                        {
                            _Hit = activeMap.RayToPoint(HandleUtility.GUIPointToWorldRay(evt.mousePosition), out _CursorPos);

                            var offset = new Vector2Int();
                            offset.x = _CursorPos.x - _StartPos.x;
                            offset.y = _CursorPos.y - _StartPos.y;

                            GUIUtility.hotControl = 0;
                            GUIUtility.keyboardControl = 0;

                            // アンドゥ処理
                            Undo.SetCurrentGroupName(StringResources.StringResource101());

                            // Receives the signed offset as is. The normalising in
                            // __DrawSceneMapCells affects only the preview.
                            activeMap.InsertCell(_StartPos, offset);
                            EditorUtility.SetDirty(activeMap);

                            evt.Use();
                        }
                        break;

                    default:
                        break;
                }
            }
        }

        //--------------------------------------------------
        void OnSceneGUIRemoveCell()
        {
            // Mirrors the insert tool but calls RemoveCell and previews in red. Press, drag and
            // release follow the same pattern.
            using var __pr = new ProfilerScope(StringResources.StringResource102());

            int controlid = GUIUtility.GetControlID(this.GetHashCode(), FocusType.Passive);
            {
                var evt = Event.current;
                switch (evt.GetTypeForControl(controlid))
                {
                    // ポップアップの対策する
                    case EventType.MouseMove:
                        _Hit = activeMap.RayToPoint(HandleUtility.GUIPointToWorldRay(evt.mousePosition), out _CursorPos);
                        evt.Use();
                        break;

                    case EventType.Repaint:
                        if (GUIUtility.hotControl == controlid)
                        {
                            // 表示

                            var offset = _CursorPos - _StartPos;

                            // Red bands show the rows or columns a release would remove.
                            __DrawSceneMapCells(_StartPos, offset, Color.red);
                        }
                        else
                        {
                            if (_Hit == true)
                            {
                                __DrawRectangle(_CursorPos, 1, 1);
                            }
                        }
                        break;

                    case EventType.MouseDown:
                        if (evt.button == 0)
                        {
                            _Hit = activeMap.RayToPoint(HandleUtility.GUIPointToWorldRay(evt.mousePosition), out _CursorPos);
                            if (_Hit == true)
                            {
                                GUIUtility.keyboardControl = controlid;
                                GUIUtility.hotControl = controlid;

                                _StartPos = _CursorPos;
                            }
                            evt.Use();
                        }
                        break;

                    case EventType.MouseDrag:
                        if (GUIUtility.hotControl == controlid)
                        {
                            _Hit = activeMap.RayToPoint(HandleUtility.GUIPointToWorldRay(evt.mousePosition), out _CursorPos);
                            evt.Use();
                        }
                        break;

                    case EventType.MouseUp:
                        if (GUIUtility.hotControl == controlid)
                        {
                            _Hit = activeMap.RayToPoint(HandleUtility.GUIPointToWorldRay(evt.mousePosition), out _CursorPos);

                            var offset = _CursorPos - _StartPos;

                            GUIUtility.hotControl = 0;
                            GUIUtility.keyboardControl = 0;

                            // アンドゥ処理
                            Undo.SetCurrentGroupName(StringResources.StringResource103());

                            // Receives the signed offset. A drag from (5,5) to (5,2) passes
                            // (0,-3).
                            activeMap.RemoveCell(_StartPos, offset);
                            EditorUtility.SetDirty(activeMap);

                            evt.Use();
                        }
                        break;

                    default:
                        break;
                }
            }
        }

        //--------------------------------------------------
        void __OnNothingPreset()
        {
            // Draws a drop-down style button, disabled while no map is active. A press opens
            // MapResizeWindow anchored to the button's rectangle.
            using var scope1 = new EditorGUI.DisabledScope(activeMap == null);
            using var _pr  = new ProfilerScope(StringResources.StringResource104());

            var content = EditorTools.GetContent(StringResources.StringResource105());

            var rect  = GUILayoutUtility.GetRect(content, Styles.miniPullDown);

            if (EditorTools.ButtonMouseDown(rect, content, Styles.miniPullDown))
            {
                MapResizeWindow.Show(activeMap, rect);
            }
        }

        //--------------------------------------------------
        void __ValidateSelectTile()
        {
            // Clears the selected tile when there is no map or tile set, or when the tile set does
            // not contain the tile. The stamp is cleared in the same way when the map does not
            // contain it. Runs before both the scene tools and the window GUI.
            var map = activeMap;

            if (map == null || map.tileSet == null || map.tileSet.IndexOfTile(_SelectedTile) == -1)
            {
                _SelectedTile = null;
            }

            if (map == null || map.IndexOfStamp(_SelectedStamp) == -1)
            {
                _SelectedStamp = null;
            }
        }

        //--------------------------------------------------
        void OnMapEditToolBar()
        {
            // Builds the top toolbar: create map, map field, resize and clear buttons, grid and
            // collider toggles, notification icon, help menu and preferences.
            using (new EditorGUILayout.HorizontalScope(EditorStyles.toolbar, GUILayout.ExpandWidth(true)))
            {
                if (GUILayout.Button(Localization.GetTextContent(StringResources.StringResource106()), EditorStyles.toolbarButton))
                {
                    // Creates a new GameObject carrying a Map. The creation is recorded for undo,
                    // and the object is selected and made the active map.
                    var obj = new GameObject(StringResources.StringResource65(), typeof(Map));

                    Undo.RegisterCreatedObjectUndo(obj, StringResources.StringResource66());
                    Selection.activeObject = obj;
                    activeMap              = obj.GetComponent<Map>();
                }

                GUILayout.Space(4f);

                // MapField
                {
                    var rect = GUILayoutUtility.GetRect(200f, EditorGUIUtility.singleLineHeight);
                    // Centres the single-line field vertically in the toolbar. A toolbar 4 px
                    // taller than a line moves the field down 2 px.
                    rect.y += (EditorStyles.toolbar.fixedHeight - rect.height) * 0.5f;
                    // Allows scene objects, and writes back through the activeMap setter, so
                    // picking a different map re-registers it.
                    activeMap = EditorGUI.ObjectField(rect, activeMap, typeof(Map), true) as Map;
                }

                // Objects that live only as assets have no valid scene, so the resize and clear
                // buttons stay disabled for them.
                bool isSceneMap = (activeMap != null) && activeMap.gameObject.scene.IsValid();

                GUILayout.Space(4f);

                using (new EditorGUI.DisabledScope(!isSceneMap))
                {
                    var content = Localization.GetTextContent(StringResources.StringResource107());
                    var style   = EditorStyles.toolbarDropDown;
                    var rect    = GUILayoutUtility.GetRect(content, style);
                    if (EditorTools.ButtonMouseDown(rect, content, style))
                    {
                        MapResizeWindow.Show(activeMap, rect);
                    }

                    {
                        var c = Localization.GetTextContent(StringResources.StringResource108());
                        var s = EditorStyles.toolbarButton;
                        var r = GUILayoutUtility.GetRect(c, s);
                        if (GUI.Button(r, c, s))
                        {
                            // A new undo group is started and then collapsed to one entry, so a
                            // single undo reverses the whole clear.
                            Undo.IncrementCurrentGroup();
                            Undo.SetCurrentGroupName(StringResources.StringResource109());

                            activeMap.AllClear();

                            Undo.CollapseUndoOperations(Undo.GetCurrentGroup());
                            EditorUtility.SetDirty(activeMap);
                        }
                    }
                }

                GUILayout.FlexibleSpace();

                // Settings are written only when a toggle actually changes. All scene views are
                // then repainted, because the grid and collider overlays are drawn there.
                EditorGUI.BeginChangeCheck();
                var showGrid = GUILayout.Toggle(NostalgiaSettings.showGrid, Localization.GetTextContent(StringResources.StringResource110()), EditorStyles.toolbarButton);
                if (EditorGUI.EndChangeCheck())
                {
                    NostalgiaSettings.showGrid = showGrid;
                    SceneView.RepaintAll();
                }
                EditorGUI.BeginChangeCheck();
                var showCollider = GUILayout.Toggle(NostalgiaSettings.showCollider, Localization.GetTextContent(StringResources.StringResource111()), EditorStyles.toolbarButton);
                if (EditorGUI.EndChangeCheck())
                {
                    NostalgiaSettings.showCollider = showCollider;
                    SceneView.RepaintAll();
                }

                var loader = ScriptableSingleton<UpdateCheckState>.instance;

                // The notification icon appears only when the update check found an update or a
                // notice. Clicking it opens the update window.
                if (loader.HasUpdate() || loader.HasNotification())
                {
                    using (new ProfilerScope(StringResources.StringResource112()))
                    {
                        var color = GUI.contentColor;
                        // Forces a content colour that contrasts with the active editor skin, and
                        // restores it afterwards.
                        GUI.contentColor = EditorGUIUtility.isProSkin ? Color.white : Color.black;

                        if (EditorTools.IconButton(EditorContents.notificationIcon))
                        {
                            UpdateCheckWindow.ShowWindow();
                        }

                        GUI.contentColor = color;
                    }
                }

                // ヘルプメニュー
                {
                    if (EditorTools.IconButton(EditorContents.helpIcon, out var buttonRect))
                    {
                        // Every link is looked up through Localization, so each entry can open a
                        // page matching the current language.
                        var menu = new GenericMenu();

                        menu.AddItem(EditorContents.assetStore, false, UpdateCheck.NostalgiaVersion.OpenAssetStore);
                        menu.AddSeparator(StringResources.StringResource55());
                        menu.AddItem(EditorContents.officialSite, false, () => Help.BrowseURL(Localization.GetWord(StringResources.StringResource295())));
                        menu.AddItem(EditorContents.manual, false, () => Help.BrowseURL(Localization.GetWord(StringResources.StringResource375())));
                        menu.AddItem(EditorContents.inspectorReference, false, () => Help.BrowseURL(Localization.GetWord(StringResources.StringResource376())));
                        menu.AddItem(EditorContents.scriptReference, false, () => Help.BrowseURL(Localization.GetWord(StringResources.StringResource377())));
                        menu.AddSeparator(StringResources.StringResource55());
                        menu.AddItem(EditorContents.windowManual, false, () => Help.BrowseURL(Localization.GetWord(StringResources.StringResource378())));
                        menu.AddSeparator(StringResources.StringResource55());
                        menu.AddItem(EditorContents.releaseNotes, false, () => Help.BrowseURL(Localization.GetWord(StringResources.StringResource379())));
                        menu.AddItem(EditorContents.forum, false, () => Help.BrowseURL(Localization.GetWord(StringResources.StringResource301())));

                        // Drops the menu from the help button's rectangle, returned by IconButton.
                        menu.DropDown(buttonRect);
                    }

                    // 設定メニュー
                    if (EditorTools.IconButton(EditorContents.preferencesPopup))
                    {
                        // Opens the package's preferences page.
                        NostalgiaSettings.OpenPreferences();
                    }
                }
            }
        }



        //==================
        // コマンド系



        //--------------------------------------------------
        void Update()
        {
            // Editor Update runs repeatedly. While the flag is set it waits until Tools.current
            // leaves Tool.None, then clears the flag and repaints once.
            if (_CheckToolCursor == true)
            {
                // 選択中のツールがある
                if (Tools.current != Tool.None)
                {
                    _CheckToolCursor = false;
                    Repaint();
                }
            }
        }

        //--------------------------------------------------
        void __OnDelayCall()
        {
            if (_RegiesterdShortuct == false)
            {
                // Runs from the delay callback set in OnEnable. The flag check makes sure
                // _Shortcut is registered only once per enable.
                _Shortcut.Register();
                _RegiesterdShortuct = true;
            }
        }

        //==================================================
        [Shortcut("Nostalgia/Pencil", typeof(ShortcutContext), KeyCode.B)]
        static void Shortcut_Pencil()
        {
            // Each shortcut selects one ToolType. The default keys are B, U, G, D, J, L, S and I;
            // the last four tools have no default key.
            __ChangeTool(ToolType.Pencil);
        }

        //--------------------------------------------------
        [Shortcut("Nostalgia/Rectangle", typeof(ShortcutContext), KeyCode.U)]
        static void Shortcut_Rectangle()
        {
            __ChangeTool(ToolType.Rectangle);
        }

        //--------------------------------------------------
        [Shortcut("Nostalgia/Bucket", typeof(ShortcutContext), KeyCode.G)]
        static void Shortcut_Bucket()
        {
            __ChangeTool(ToolType.Bucket);
        }

        //--------------------------------------------------
        [Shortcut("Nostalgia/Eraser", typeof(ShortcutContext), KeyCode.D)]
        static void Shortcut_Eraser()
        {
            __ChangeTool(ToolType.Eraser);
        }

        //--------------------------------------------------
        [Shortcut("Nostalgia/Rectangle Eraser", typeof(ShortcutContext), KeyCode.J)]
        static void Shortcut_RectangleEraser()
        {
            __ChangeTool(ToolType.RectangleEraser);
        }

        //--------------------------------------------------
        [Shortcut("Nostalgia/Bucket Eraser", typeof(ShortcutContext), KeyCode.L)]
        static void Shortcut_BucketEraser()
        {
            __ChangeTool(ToolType.BucketEraser);
        }

        //--------------------------------------------------
        [Shortcut("Nostalgia/Stamp", typeof(ShortcutContext), KeyCode.S)]
        static void Shortcut_Stamp()
        {
            __ChangeTool(ToolType.Stamp);
        }

        //--------------------------------------------------
        [Shortcut("Nostalgia/Eye Dropper", typeof(ShortcutContext), KeyCode.I)]
        static void Shortcut_EyeDropper()
        {
            __ChangeTool(ToolType.EyeDropper);
        }

        //--------------------------------------------------
        [Shortcut("Nostalgia/Color Brush", typeof(ShortcutContext))]
        static void Shortcut_ColorBrush()
        {
            __ChangeTool(ToolType.ColorBrush);
        }

        //--------------------------------------------------
        [Shortcut("Nostalgia/Rectangle Color Brush", typeof(ShortcutContext))]
        static void Shortcut_RectangleColorBrush()
        {
            __ChangeTool(ToolType.RectangleColorBrush);
        }

        //--------------------------------------------------
        [Shortcut("Nostalgia/Insert Cell", typeof(ShortcutContext))]
        static void Shortcut_InsertCell()
        {
            __ChangeTool(ToolType.InsertCell);
        }

        //--------------------------------------------------
        [Shortcut("Nostalgia/Remove Cell", typeof(ShortcutContext))]
        static void Shortcut_RemoveCell()
        {
            __ChangeTool(ToolType.RemoveCell);
        }

        //--------------------------------------------------
        static void __ChangeTool(ToolType type)
        {
            // Without an enabled window the shortcut does nothing. Otherwise the tool is stored in
            // settings and the window repaints to show it.
            if (s_instance == null)
            {
                return;
            }

            NostalgiaSettings.selectedTool = type;
            s_instance.Repaint();
        }

        //--------------------------------------------------
        void __OnUpdateActiveMap(Map map)
        {
            // Called by the map's tile set change event. Only the current map causes a repaint,
            // since a stale subscription could still deliver events from another map.
            if (activeMap != map)
            {
                return;
            }

            Repaint();
        }

        //--
        private ShortcutContext _Shortcut = new ShortcutContext();
        /// <summary>
        /// Reused on every pass. OnGuiTiles sets its tile set and selection before drawing it and
        /// reads the selection back afterwards.
        /// </summary>
        private TileGridView    _Tiles    = new TileGridView();
        /// <summary>
        /// Reused like _Tiles. OnGuiStamp sets its map and selected stamp each pass, then reads the
        /// selection back.
        /// </summary>
        private StampPanel      _Stamps   = new StampPanel();

        //--------------------------------------------------
        void OnGUI()
        {
            // Draws the toolbar, a warning when there is no scene map, the centred tool selector,
            // and then the settings panel for the chosen tool. A settings panel appears only for a
            // map in a scene that has a tile set.
            using var __scope = new ComponentUtility.InEditorScope();
            OnMapEditToolBar();

            // Validation runs after the toolbar, so a map swapped through the map field is checked
            // before its tile and stamp panels are drawn.
            __ValidateSelectTile();

            bool isSceneMap = (activeMap != null) && activeMap.gameObject.scene.IsValid();

            // Shows one warning for no map and another for a map outside any scene.
            if (activeMap == null)
            {
                EditorGUILayout.HelpBox(Localization.GetWord(StringResources.StringResource113()), MessageType.Warning);
            }
            else if (activeMap.gameObject.scene.IsValid() == false)
            {
                EditorGUILayout.HelpBox(Localization.GetWord(StringResources.StringResource114()), MessageType.Warning);
            }

            //--------------------
            __BeginGeneralControls();
            {
                // ツールバー
                EditorGUI.BeginChangeCheck();
                // The toolbar's index is cast straight to ToolType, which relies on
                // ToolbarContents listing icons in enum order.
                var selectedTool = (ToolType)GUILayout.Toolbar((int)NostalgiaSettings.selectedTool, ToolbarContents.GetToolbarContents());
                if (EditorGUI.EndChangeCheck())
                {
                    NostalgiaSettings.selectedTool = selectedTool;

                    // Choosing a real tool starts the Update check that repaints once
                    // Tools.current leaves Tool.None.
                    if (selectedTool != ToolType.None)
                    {
                        _CheckToolCursor = true;
                    }
                }
            }
            __EndGeneralControls();


            if (isSceneMap == true)
            {
                // Each panel assumes a tile set is present. Without one a warning is shown
                // instead.
                if (activeMap.tileSet != null)
                {
                    switch (NostalgiaSettings.selectedTool)
                    {
                        case ToolType.Pencil:
                            OnGuiPencil();
                            break;

                        case ToolType.Rectangle:
                            OnGuiRectangle();
                            break;

                        case ToolType.Bucket:
                            OnGuiBucket();
                            break;

                        case ToolType.Stamp:
                            OnGuiStamp();
                            break;

                        case ToolType.Eraser:
                            OnGuiEraser();
                            break;

                        case ToolType.RectangleEraser:
                            OnGuiRectangleEraser();
                            break;

                        case ToolType.BucketEraser:
                            OnGuiBucketEraser();
                            break;

                        case ToolType.EyeDropper:
                            OnGuiEyeDropper();
                            break;

                        case ToolType.ColorBrush:
                            OnGuiColorBrush();
                            break;

                        case ToolType.RectangleColorBrush:
                            OnGuiRectangleColorbrush();
                            break;

                        case ToolType.InsertCell:
                            OnGuiInsertCell();
                            break;

                        case ToolType.RemoveCell:
                            OnGuiRemoveCell();
                            break;
                    }
                }
                else
                {
                    EditorGUILayout.HelpBox(Localization.GetWord(StringResources.StringResource115()), MessageType.Warning);
                }
            }

            // A click that no control used clears hot control and keyboard focus and consumes the
            // event, so clicking empty space drops focus from any field.
            if (Event.current.type == EventType.MouseDown)
            {
                GUIUtility.hotControl = 0;
                GUIUtility.keyboardControl = 0;
                Event.current.Use();
            }
        }

        Vector2 _tiles_scroll = Vector2.zero;

        //--------------------------------------------------
        void OnGuiTiles()
        {
            // Places the tile grid on the left and a narrow parts column on the right. The
            // selected tile goes into the grid before it draws and is read back after, so clicks
            // in the grid change _SelectedTile.
            EditorGUILayout.BeginHorizontal();

            EditorGUILayout.BeginVertical();
            {

                // タイル
                _Tiles.tileSet = activeMap.tileSet;
                _Tiles.currentTile = _SelectedTile;     // なんか入れ子になると値がリセットされるっぽい ので
                _Tiles.OnGUILayout(GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true), GUILayout.MinHeight(100f));

                // Reads back the selection the grid may have changed during this pass.
                _SelectedTile = _Tiles.currentTile;
            }
            EditorGUILayout.EndVertical();

            EditorGUILayout.BeginVertical(GUILayout.ExpandWidth(false));
            {
                // The parts field appears only when the tile set has a material and at least one
                // tile.
                if (activeMap.tileSet.material != null)
                {
                    if (activeMap.tileSet.tileCount > 0)
                    {
                        EditorGUILayout.BeginHorizontal(EditorStyles.toolbar, GUILayout.ExpandWidth(true));
                        EditorGUILayout.LabelField(EditorTools.GetContent(StringResources.StringResource116()), EditorStyles.miniBoldLabel, GUILayout.ExpandWidth(true));
                        EditorGUILayout.EndHorizontal();
                        // The field returns the parts ID for the selected tile. That ID is passed
                        // with the tile to FillTile and FillTileAsync.
                        _SelectedPartsID = EditorTools.SelectPartsField(_SelectedTile, _SelectedPartsID);
                    }
                }
            }
            EditorGUILayout.EndVertical();

            EditorGUILayout.EndHorizontal();
        }

        //--------------------------------------------------
        void OnGuiPencil()
        {
            using var __pr = new ProfilerScope(StringResources.StringResource117());

            // The overlap toggle is passed as the last argument to every fill, bucket and stamp
            // call.
            _OverlapAutomatic = EditorGUILayout.Toggle(EditorTools.GetContent(StringResources.StringResource118()), _OverlapAutomatic);
            EditorGUILayout.LabelField(EditorTools.GetContent(StringResources.StringResource119()), EditorStyles.boldLabel);

            // Values below 1 are stored as 1, so the brush always covers at least one cell.
            // Entering 0 stores 1.
            NostalgiaSettings.cursorWidth  = Mathf.Max(EditorGUILayout.IntField(EditorTools.GetContent(StringResources.StringResource120()),  NostalgiaSettings.cursorWidth),  1);
            NostalgiaSettings.cursorHeight = Mathf.Max(EditorGUILayout.IntField(EditorTools.GetContent(StringResources.StringResource121()), NostalgiaSettings.cursorHeight), 1);
            OnGuiTiles();
        }

        //--------------------------------------------------
        void OnGuiRectangle()
        {
            using var __pr = new ProfilerScope(StringResources.StringResource122());

            _OverlapAutomatic = EditorGUILayout.Toggle(EditorTools.GetContent(StringResources.StringResource118()), _OverlapAutomatic);
            OnGuiTiles();
        }

        //--------------------------------------------------
        void OnGuiBucket()
        {
            using var __pr = new ProfilerScope(StringResources.StringResource123());

            _OverlapAutomatic = EditorGUILayout.Toggle(EditorTools.GetContent(StringResources.StringResource118()), _OverlapAutomatic);
            OnGuiTiles();
        }

        //--------------------------------------------------
        void OnGuiStamp()
        {
            using var __pr = new ProfilerScope(StringResources.StringResource124());


            // The stamp tool shares the same overlap flag as the tile tools.
            _OverlapAutomatic = EditorGUILayout.Toggle(EditorTools.GetContent(StringResources.StringResource118()), _OverlapAutomatic);
            _Stamps.map   = activeMap;
            _Stamps.stamp = _SelectedStamp;
            _Stamps.OnGUILayout(GUILayout.ExpandHeight(true), GUILayout.MinHeight(100f));

            // Reads back the stamp the panel may have changed, as done for the tile grid.
            _SelectedStamp = _Stamps.stamp;

            EditorGUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();

            // Switches the scene tool between cropping a new stamp and placing the selected one.
            _crop = GUILayout.Toggle(_crop, Localization.GetTextContent(StringResources.StringResource125()), EditorStyles.miniButton);

            // Disabled while no stamp is selected, so the delete button always has a stamp to
            // remove.
            EditorGUI.BeginDisabledGroup(_SelectedStamp == null);
            if (GUILayout.Button(Localization.GetTextContent(StringResources.StringResource126()), EditorStyles.miniButton))
            {
                // After deleting, the stamp now at the same index is selected, clamped to the last
                // one. Removing index 3 of 4 leaves 3 stamps and selects index 2.
                int index = activeMap.IndexOfStamp(_SelectedStamp);
                activeMap.RemoveStamp(_SelectedStamp);
                index = Mathf.Clamp(index, 0, activeMap.stampCount - 1);
                _SelectedStamp    = activeMap.GetStamp(index);
            }
            EditorGUI.EndDisabledGroup();

            EditorGUILayout.EndHorizontal();

            if (_crop == true)
            {
                // While crop mode is on, an info box explains how to create a stamp.
                EditorGUILayout.HelpBox(Localization.GetWord(StringResources.StringResource127()), MessageType.Info);
            }
        }

        //--------------------------------------------------
        void OnGuiEraser()
        {
            using var __pr = new ProfilerScope(StringResources.StringResource128());

            // The eraser uses the same cursor size settings as the pencil, with the same minimum
            // of 1.
            EditorGUILayout.LabelField(EditorTools.GetContent(StringResources.StringResource119()), EditorStyles.boldLabel);
            NostalgiaSettings.cursorWidth  = Mathf.Max(EditorGUILayout.IntField(EditorTools.GetContent(StringResources.StringResource120()),  NostalgiaSettings.cursorWidth),  1);
            NostalgiaSettings.cursorHeight = Mathf.Max(EditorGUILayout.IntField(EditorTools.GetContent(StringResources.StringResource121()), NostalgiaSettings.cursorHeight), 1);
        }

        //--------------------------------------------------
        void OnGuiRectangleEraser()
        {
            // This tool has no settings, so only the profiler scope runs.
            using var __pr = new ProfilerScope(StringResources.StringResource129());

        }

        //--------------------------------------------------
        void OnGuiBucketEraser()
        {
            // This tool has no settings, so only the profiler scope runs.
            using var __pr = new ProfilerScope(StringResources.StringResource130());

        }

        //--------------------------------------------------
        void OnGuiEyeDropper()
        {
            using var __pr = new ProfilerScope(StringResources.StringResource131());

            // Shows the tile grid so the picked tile and parts ID are visible after sampling.
            OnGuiTiles();
        }

        //--------------------------------------------------
        void OnGuiColorBrush()
        {
            using var __pr = new ProfilerScope(StringResources.StringResource132());

            // カラーブラシ

            NostalgiaSettings.brushColor  = EditorGUILayout.ColorField (EditorTools.GetContent(StringResources.StringResource133()),  NostalgiaSettings.brushColor);
            // The slider range of 0.1 to 10 matches the clamp applied by the bracket keys in the
            // scene view.
            NostalgiaSettings.brushRadius = EditorGUILayout.Slider     (EditorTools.GetContent(StringResources.StringResource134()), NostalgiaSettings.brushRadius, 0.1f, 10f);
        }

        //--------------------------------------------------
        void OnGuiRectangleColorbrush()
        {
            using var __pr = new ProfilerScope(StringResources.StringResource135());

            // Only the colour applies here, because the rectangle takes its size from the drag.
            NostalgiaSettings.brushColor = EditorGUILayout.ColorField(EditorTools.GetContent(StringResources.StringResource133()), NostalgiaSettings.brushColor);
        }

        //--------------------------------------------------
        void OnGuiInsertCell()
        {
            // This tool has no settings; its input is handled entirely in the scene view.
            using var __pr = new ProfilerScope(StringResources.StringResource136());

        }

        //--------------------------------------------------
        void OnGuiRemoveCell()
        {
            // This tool has no settings; its input is handled entirely in the scene view.
            using var __pr = new ProfilerScope(StringResources.StringResource137());

        }
    }
}
