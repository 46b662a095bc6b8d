/*
 * Holds the Nostalgia editor preferences in a per-project asset under Library and exposes each one
 * as a static property on the shared instance. Setters store a value and call Save only when it
 * changed. gridSize and gridSplitNum are clamped first, and the language setters raise
 * onChangedLanguage when the effective language shifts. A SettingsProvider registered at
 * "Preferences/Nostalgia" draws part of these settings through PreferencesCallback, repaints the
 * Scene or Hierarchy views on edits, and offers a reset for the grid, hierarchy and collider
 * options.
 */
using UnityEngine;
using UnityEditor;
using System.Collections.Generic;
using System;
using EditorSupport;

namespace NostalgiaEditor
{
    [CacheLocation("Library/NostalgiaSettings.asset", CacheLocationAttribute.Location.ProjectFolder)]
    public class NostalgiaSettings : EditorSettings<NostalgiaSettings>
    {
        /// <summary>
        /// These defaults serve twice: as the initial field values below and as the values the
        /// reset button in PreferencesCallback writes back.
        /// </summary>
        private const bool ENABLE_HIERARCHY_ACTIVE_TOGGLE = false;
        private const bool TILE_COLLDIER_IS_COMBINE_DEFAULT = true;
        private const int GRID_SIZE = 16;
        private const int GRID_SPLIT_NUM = 4;
        /// <summary>
        /// The language starts out following the system language, with English kept as the manual
        /// choice.
        /// </summary>
        private const LanguageMode LANGUAGE_MODE = LanguageMode.System;
        private const SystemLanguage LANGUAGE = SystemLanguage.English;
        private const string PREFERENCES_PATH = "Preferences/Nostalgia";

        private static readonly Color GRID_MAJOR_COLOR = new Color(1f, 1f, 1f, 0.6f);
        private static readonly Color GRID_MINOR_COLOR = new Color(0.8f, 0.8f, 0.8f, 0.4f);
        private static readonly Color GRID_CELL_COLOR = new Color(0.5f, 0.5f, 0.5f, 0.3f);
        /// <summary>
        /// Static backing delegate for onChangedLanguage; the language setters invoke it directly.
        /// </summary>
        private static Action _onChangedLanguage;

        /// <summary>
        /// 言語が変わったことを通知します
        /// </summary>
        public static event Action onChangedLanguage
        {
            add => _onChangedLanguage += value;
            remove => _onChangedLanguage -= value;
        }

        [SerializeField]
        int _CursorWidth = 1;
        [SerializeField]
        int _CursorHeight = 1;
        [SerializeField]
        Color _BrushColor = Color.white;
        [SerializeField]
        float _BrushRadius = 0.5f;
        [SerializeField] 
        bool _EnableHierarchyActivateToggle = ENABLE_HIERARCHY_ACTIVE_TOGGLE;
        [SerializeField]
        bool _TileColliderIsCombineDefault = TILE_COLLDIER_IS_COMBINE_DEFAULT;
        [SerializeField]
        bool _ShowGrid = true;
        [SerializeField] 
        int _GridSize = GRID_SIZE;
        [SerializeField] 
        int _GridSplitNum = GRID_SPLIT_NUM;
        [SerializeField] 
        Color _GridMajorColor = GRID_MAJOR_COLOR;
        [SerializeField] 
        Color _GridMinorColor = GRID_MINOR_COLOR;
        [SerializeField] 
        Color _GridCellColor = GRID_CELL_COLOR;
        [SerializeField] 
        LanguageMode _LanguageMode = LANGUAGE_MODE;
        [SerializeField] 
        SystemLanguage _Language = LANGUAGE;
        /// <summary>
        /// Stored choice of this package's tool; selectedTool only reports it while Unity's own
        /// tool is None.
        /// </summary>
        [SerializeField] 
        ToolType _ToolType = ToolType.None;
        /// <summary>
        /// The tile selector scale and tiles panel width have no control on the Preferences page;
        /// they are read and written only through their properties.
        /// </summary>
        [SerializeField] 
        float _TileSelectorScale = 1f;
        [SerializeField] 
        float _TileSetTilesWidth = 300f;
        [SerializeField] 
        bool _ShowCollider = true;

        /// <summary>
        /// ツールを選択中かどうか
        /// </summary>
        public static ToolType selectedTool
        {
            get
            {
                // Any active built-in Unity tool (Move, Rotate and so on) hides the stored choice:
                // the getter then reports None while _ToolType keeps its value.
                if(Tools.current == Tool.None)
                {
                    return instance._ToolType;
                }

                return ToolType.None;
            }

            set
            {
                // Choosing a real tool clears Unity's built-in tool so that the getter will report
                // it. Setting None leaves Unity's tool as it is.
                if (value != ToolType.None)
                {
                    Tools.current = Tool.None;
                }

                // Save runs only when the stored tool changes, but Tools.current is cleared above
                // even when it does not.
                if (instance._ToolType != value) 
                { 
                    instance._ToolType = value;
                    Save();
                }
            }
        }

        /// <summary>
        /// ぬりつぶしブラシの幅
        /// </summary>
        public static int cursorWidth
        {
            get => instance._CursorWidth;
            set { if (instance._CursorWidth != value) { instance._CursorWidth = value; Save(); } }
        }

        /// <summary>
        /// ぬりつぶしブラシの高さ
        /// </summary>
        public static int cursorHeight
        {
            get => instance._CursorHeight;
            set { if (instance._CursorHeight != value) { instance._CursorHeight = value; Save(); } }
        }

        /// <summary>
        /// ペイントブラシの色
        /// </summary>
        public static Color brushColor
        {
            get => instance._BrushColor;
            set { if (instance._BrushColor != value) { instance._BrushColor = value; Save(); } }
        }

        /// <summary>
        /// ブラシの半径
        /// </summary>
        public static float brushRadius
        {
            get => instance._BrushRadius;
            set { if (instance._BrushRadius != value) { instance._BrushRadius = value; Save(); } }
        }

        /// <summary>
        /// ヒエラルキーにアクティブ切替トグルを表示するかどうか
        /// </summary>
        public static bool enableHierarchyActivateToggle
        {
            get => instance._EnableHierarchyActivateToggle;
            set { if (instance._EnableHierarchyActivateToggle != value) { instance._EnableHierarchyActivateToggle = value; Save(); } }
        }

        /// <summary>
        /// タイルのコライダーを、一枚の板状ON/OFFで結合して作成するかどうか
        /// </summary>
        public static bool tileColliderIsCombineDefault
        {
            get => instance._TileColliderIsCombineDefault;
            set { if (instance._TileColliderIsCombineDefault != value) { instance._TileColliderIsCombineDefault = value; Save(); } }
        }

        /// <summary>
        /// グリッドを表示する
        /// </summary>
        public static bool showGrid
        {
            get => instance._ShowGrid;
            set { if (instance._ShowGrid != value) { instance._ShowGrid = value; Save(); } }
        }

        /// <summary>
        /// グリッドサイズ
        /// </summary>
        public static int gridSize
        {
            get => instance._GridSize;
            set
            {
                // Clamps before comparing, so 0 stores 1 and 5000 stores 1000. A value that clamps
                // to the current one triggers no Save. The range matches the slider in
                // PreferencesCallback.
                value = Mathf.Clamp(value, 1, 1000);

                if (instance._GridSize != value) 
                { 
                    instance._GridSize = value; 
                    Save(); 
                }
            }
        }

        /// <summary>
        /// グリッド分割数
        /// </summary>
        public static int gridSplitNum
        {
            get => instance._GridSplitNum;
            set
            {
                // Same pattern with a range of 1 to 100; for example, 250 stores 100.
                value = Mathf.Clamp(value, 1, 100);

                if (instance._GridSplitNum != value)
                {
                    instance._GridSplitNum = value;
                    Save();
                }
            }
        }

        /// <summary>
        /// グリッドの、メジャーラインの色
        /// </summary>
        public static Color gridMajorColor
        {
            get => instance._GridMajorColor;
            set { if (instance._GridMajorColor != value) { instance._GridMajorColor = value; Save(); } }
        }

        /// <summary>
        /// グリッドの、マイナーラインの色
        /// </summary>
        public static Color gridMinorColor
        {
            get => instance._GridMinorColor;
            set { if (instance._GridMinorColor != value) { instance._GridMinorColor = value; Save(); } }
        }

        /// <summary>
        /// グリッドのセルの色
        /// </summary>
        public static Color gridCellColor
        {
            get => instance._GridCellColor;
            set { if (instance._GridCellColor != value) { instance._GridCellColor = value; Save(); } }
        }

        /// <summary>
        /// 言語設定モード
        /// </summary>
        public static LanguageMode languageMode
        {
            get => instance._LanguageMode;
            set 
            { 
                if (instance._LanguageMode != value) 
                {
                    // The effective language is read before and after the change, so the event
                    // fires only when it really differs. For example, switching from Custom to
                    // System when the system language equals _Language raises nothing. Handlers
                    // run before Save.
                    var oldLanguage = currentLanguage;

                    instance._LanguageMode = value;

                    if(oldLanguage != currentLanguage) 
                    { 
                        _onChangedLanguage?.Invoke();
                    }

                    Save();
                } 
            }
        }

        /// <summary>
        /// 言語を手動で設定したときのモード
        /// </summary>
        public static SystemLanguage language
        {
            get => instance._Language;
            set 
            { 
                if(instance._Language != value) 
                {
                    // A new _Language only moves currentLanguage while the mode is Custom (or an
                    // unlisted mode). In System or UnityEditor mode this stores the value without
                    // raising the event.
                    var oldLanguage = currentLanguage;

                    instance._Language = value;

                    if(oldLanguage != currentLanguage) 
                    {
                        _onChangedLanguage?.Invoke();
                    }

                    Save();
                } 
            }
        }

        /// <summary>
        /// 現在の有効な言語設定
        /// </summary>
        public static SystemLanguage currentLanguage
        {
            get
            {
                switch (instance._LanguageMode)
                {
                    // default shares the Custom branch, so any LanguageMode value not listed falls
                    // back to the manually chosen language.
                    default:
                    case LanguageMode.Custom:
                        return instance._Language;

                    case LanguageMode.System:
                        return Localization.GetSystemLanguage();

                    case LanguageMode.UnityEditor:
                        return Localization.GetEditorLanguage();
                }
            }
        }

        public static float tileSelectorScale
        {
            get => instance._TileSelectorScale;
            set { if (instance._TileSelectorScale != value) { instance._TileSelectorScale = value; Save(); } }
        }

        public static float tileSetTilesWidth
        {
            get => instance._TileSetTilesWidth;
            set { if (instance._TileSetTilesWidth != value) { instance._TileSetTilesWidth = value; Save(); } }
        }

        public static bool showCollider
        {
            get => instance._ShowCollider;
            set { if (instance._ShowCollider != value) { instance._ShowCollider = value; Save(); } }
        }

        public static void OpenPreferences()
        {
            // Opens the User preferences window at the same path the provider below registers.
            SettingsService.OpenUserPreferences(PREFERENCES_PATH);
        }

        /// <summary>
        /// Unity calls methods marked SettingsProvider to build the Preferences page. The result is
        /// cached in the static provider field, so every later call returns the same instance.
        /// </summary>
        [SettingsProvider]
        private static SettingsProvider CreatePreferencesProvider()
        {
            if (provider == null) 
            {
                // Fixed keywords matching labels and headings drawn by PreferencesCallback, so
                // searching for them finds this page.
                var keywords = new List<string>()
                {
                    "Grid Size",
                    "Grid Color",
                    "Hierarchy",
                    "Items Picker",
                };

                // Wrapped only to collect search keywords from the instance's serialized fields,
                // which are appended after the four fixed ones.
                var serializedObject = new SerializedObject(instance);

                keywords.AddRange(SettingsProvider.GetSearchKeywordsFromSerializedObject(serializedObject));

                provider = new SettingsProvider(PREFERENCES_PATH, SettingsScope.User)
                {
                    label = "Nostalgia",
                    guiHandler = (searchContext) =>
                    {
                        // The search context is ignored; the page always draws the same fields.
                        PreferencesCallback();
                    },
                    keywords = keywords
                };
            }

            return provider;
        }

        /// <summary>
        /// Null until the first CreatePreferencesProvider call fills it.
        /// </summary>
        private static SettingsProvider provider = null;

        /// <summary>
        /// Preferencesを表示
        /// </summary>
        private static void PreferencesCallback()
        {
            // Widens labels for the long setting names. The method ends by setting the width back
            // to 0, which restores Unity's default.
            EditorGUIUtility.labelWidth = 250f;

            // The language popup sits outside any change check, so choosing a language repaints no
            // view here.
            Localization.LanguagePopupLayout(Localization.GetTextContent("List Language"), EditorStyles.popup);

            EditorGUILayout.Space();

            // Any edit among the five grid fields repaints every Scene view; each property setter
            // has already saved its own change.
            EditorGUI.BeginChangeCheck();

            EditorGUILayout.LabelField(Localization.GetTextContent("Grid"), EditorStyles.boldLabel);

            // Slider limits match the clamps in the gridSize and gridSplitNum setters.
            gridSize = EditorGUILayout.IntSlider(Localization.GetTextContent("Grid Size"), gridSize, 1, 1000);
            gridSplitNum = EditorGUILayout.IntSlider(Localization.GetTextContent("Grid Split Number"), gridSplitNum, 1, 100);
            gridMajorColor = EditorGUILayout.ColorField(Localization.GetTextContent("Grid Color (Main)"), gridMajorColor);
            gridMinorColor = EditorGUILayout.ColorField(Localization.GetTextContent("Grid Color"), gridMinorColor);
            gridCellColor = EditorGUILayout.ColorField(Localization.GetTextContent("Grid Cell Color"), gridCellColor);

            if (EditorGUI.EndChangeCheck())
            {
                SceneView.RepaintAll();
            }

            EditorGUILayout.Space();

            EditorGUILayout.LabelField(Localization.GetTextContent("Hierarchy"), EditorStyles.boldLabel);


            // Toggling this repaints the Hierarchy window so the new setting shows at once.
            EditorGUI.BeginChangeCheck();

            enableHierarchyActivateToggle = EditorGUILayout.Toggle(Localization.GetTextContent("Enable Hierarchy Activate Toggle"), enableHierarchyActivateToggle);

            if (EditorGUI.EndChangeCheck())
            {
                EditorApplication.RepaintHierarchyWindow();
            }

            EditorGUILayout.Space();

            EditorGUILayout.LabelField(Localization.GetTextContent("Items Picker"), EditorStyles.boldLabel);

            EditorGUI.BeginChangeCheck();

            // A change here repaints the Hierarchy window as well, like the toggle above.
            tileColliderIsCombineDefault = EditorGUILayout.Toggle(Localization.GetTextContent("Tile Collider is Combine Default"), tileColliderIsCombineDefault);

            if (EditorGUI.EndChangeCheck())
            {
                EditorApplication.RepaintHierarchyWindow();
            }

            GUILayout.FlexibleSpace();

            // Writes the fields directly, bypassing the setters, so one Save covers all seven and
            // no clamp or comparison runs. Cursor, brush, language, tool and selector values are
            // left as they are.
            if (GUILayout.Button(Localization.GetTextContent("Reset to default values"), GUILayout.Width(120f)))
            {
                instance._GridSize = GRID_SIZE;
                instance._GridSplitNum = GRID_SPLIT_NUM;
                instance._GridMajorColor = GRID_MAJOR_COLOR;
                instance._GridMinorColor = GRID_MINOR_COLOR;
                instance._GridCellColor = GRID_CELL_COLOR;
                instance._EnableHierarchyActivateToggle = ENABLE_HIERARCHY_ACTIVE_TOGGLE;
                instance._TileColliderIsCombineDefault = TILE_COLLDIER_IS_COMBINE_DEFAULT;

                NostalgiaSettings.Save();

                // Both views are repainted because the reset touches grid and hierarchy settings
                // together.
                SceneView.RepaintAll();
                EditorApplication.RepaintHierarchyWindow();
            }

            EditorGUIUtility.labelWidth = 0f;
        }
    }
}
