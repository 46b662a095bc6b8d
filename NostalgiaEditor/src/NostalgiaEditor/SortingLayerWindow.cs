/*
 * Shows, in a dockable editor window, every scene object that has a map component, a renderer
 * reached through a sorting-layer component, a sprite renderer or a particle system renderer,
 * grouped under the project's sorting layers. Revalidate walks the hierarchy and wraps each object
 * in an ISortingEntry: MapEntry or RendererEntry. OnGUI re-sorts that list with CompareLayer on
 * every call and then consumes it in one forward pass, layer by layer, from the highest layer
 * index down. Each row can toggle active and enabled state, show a preview and change the editor
 * selection. Entries own lazily created Editor objects, so the list is disposed before every
 * rebuild and when the window is disabled.
 */
using App.Resources;
using Nostalgia;
using NostalgiaEditor.UnityEditorBridge;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEngine;
using UnityEngine.Rendering;


namespace NostalgiaEditor
{
    /// <summary>
    /// Map、SortingLayerのコンポーネント、SpriteRenderer、ParticleSystemRendererを描画レイヤーごとに表示します
    /// </summary>
    public class SortingLayerWindow : EditorWindow
    {
        /// <summary>
        /// Unique IDs, not indices, of the sorting layers whose groups are expanded. Because the
        /// field is serialized on the window, the expanded groups survive reloads, and reordering
        /// layers keeps each group's state.
        /// </summary>
        [SerializeField]
        List<int> _ExpandsLayers = new List<int>();

        /// <summary>
        /// Passed to BeginScrollView on every OnGUI call and stored back, so the scroll offset
        /// persists between repaints.
        /// </summary>
        Vector2 _ScrollPosition = Vector2.zero;
        /// <summary>
        /// Rebuilt only by Revalidate and cleared by OnDisable, while OnGUI sorts it in place on
        /// every call. Entries may point at objects that have since been destroyed, so every
        /// consumer checks IsDestroyed before reading layer data.
        /// </summary>
        List<ISortingEntry> _Targets = new List<ISortingEntry>();

        //色関連
        private static readonly UnityEngine.Color[] _TextColorsPersonalSkin; //ダーク時でも見やすくするためにProライトとProダークで色を分ける
        private static readonly UnityEngine.Color[] _TextColorsProSkin; //ダーク時でも見やすくするためにProライトとProダークで色を分ける
        /// <summary>
        /// Hint for GUIUtility.GetControlID in DoCollabsible, so that every group header draws its
        /// control IDs from the same hinted sequence.
        /// </summary>
        private static readonly int _FoldoutControlHash;

        /// <summary>
        /// Builds the text palettes once per domain load. Each palette holds eight colors: entries
        /// 0 to 3 are normal text and entries 4 to 7 are the matching text for selected rows.
        /// </summary>
        static SortingLayerWindow()
        {
            // The hash is computed from a fixed resource string, so the value is the same for
            // every window instance.
            _FoldoutControlHash = StringResources.StringResource205().GetHashCode();

            // Used when the editor is not on the pro skin. The first four entries are dark enough
            // to read on a light background, and entries 4 to 7 are light enough to read on a
            // selection highlight.
            _TextColorsPersonalSkin = new UnityEngine.Color[]{Color.black,
                                      new UnityEngine.Color(0f, 0.15f, 0.51f, 1f),
                                      new UnityEngine.Color(0.25f, 0.05f, 0.05f, 1f),
                                      Color.black,
                                      Color.white,
                                      new UnityEngine.Color(0.67f, 0.76f, 1f),
                                      new UnityEngine.Color(1f, 0.71f, 0.71f),
                                      Color.white};

            // Counterpart palette for the pro skin. Its first four entries are lighter, so the
            // text stays readable on a dark background.
            _TextColorsProSkin = new UnityEngine.Color[] {new UnityEngine.Color(0.705f, 0.705f, 0.705f, 1f),
                                              new UnityEngine.Color(0.3f, 0.5f, 0.85f, 1f),
                                              new UnityEngine.Color(0.7f, 0.4f, 0.4f, 1f),
                                              new UnityEngine.Color(0.705f, 0.705f, 0.705f, 1f),
                                              Color.white,
                                              new UnityEngine.Color(0.67f, 0.76f, 1f),
                                              new UnityEngine.Color(1f, 0.71f, 0.71f),
                                              Color.white};
        }

        /// <summary>
        /// Adds the menu command that opens the window. GetWindow focuses an already open
        /// SortingLayerWindow instead of creating a second one.
        /// </summary>
        [MenuItem("Window/Nostalgia/Sorting Layer")]
        static void CreateWindow()
        {
            GetWindow<SortingLayerWindow>(StringResources.StringResource149());
        }

        /// <summary>
        /// Turns a layer's unique ID into its current position in the project's sorting layer list
        /// with a linear search. It returns -1 when no current layer has that ID, and the sort and
        /// the draw loop rely on that value.
        /// </summary>
        static int GetSortingLayerIndex(int id)
        {
            var count = SortingLayerUtility.GetSortingLayerCount();
            for (var i = 0; i < count; i++)
            {
                if (SortingLayerUtility.GetSortingLayerUniqueID(i) == id)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Orders entries for OnGUI: live entries first, then by layer index descending, then by
        /// sorting order descending. For example, x on layer index 2 and y on index 0 give 0 - 2 =
        /// -2, so x comes first, matching OnGUI's top-down layer loop.
        /// </summary>
        static int CompareLayer(ISortingEntry x, ISortingEntry y)
        {
            if (x.IsDestroyed() || y.IsDestroyed())
            {
                // bool.CompareTo puts false before true, so destroyed entries sink to the end of
                // the list. When both are destroyed the result is 0 and their relative order does
                // not matter.
                return x.IsDestroyed().CompareTo(y.IsDestroyed());
            }

            var xindex = GetSortingLayerIndex(x.GetSortingLayerID());
            var yindex = GetSortingLayerIndex(y.GetSortingLayerID());
            if (yindex != xindex)
            {
                // A positive result places x after y, so larger layer indices come first. Entries
                // whose layer ID is unknown have index -1, so they sort after every real layer.
                return yindex - xindex;
            }
            // When both IDs are unknown (index -1) but differ, ordering by raw ID keeps entries
            // that share an unknown ID next to each other.
            if (yindex == -1 && y.GetSortingLayerID() != x.GetSortingLayerID())
            {
                return y.GetSortingLayerID() - x.GetSortingLayerID();
            }
            // Within one layer, higher sorting orders are listed first. For example, orders 5 and
            // 2 give 2 - 5 = -3, so the order-5 entry is drawn above the order-2 entry.
            return y.GetSortingOrder() - x.GetSortingOrder();
        }

        //GameObjectを列挙してコンポーネントを取り出します
        void Revalidate()
        {
            //１度全部Dispose
            var count = _Targets.Count;
            // Each entry may hold an Editor created for its preview. Disposing before clearing
            // destroys those editors instead of leaving them behind.
            for (int i = 0; i < count; i++)
            {
                _Targets[i].Dispose();
            }
            _Targets.Clear();



            // Walks the game objects of the open scenes in hierarchy order. colorCode is taken
            // from the same cursor, so the label tint matches what the hierarchy view shows for
            // that object.
            var hierarchy = new HierarchyProperty(HierarchyType.GameObjects);
            // Items that do not resolve to a GameObject are skipped.
            while (hierarchy.Next(null))
            {
                var go = hierarchy.pptrValue as GameObject;
                if (go == null)
                {
                    continue;
                }

                //マップ
                var map = go.GetComponent<global::Nostalgia.Map>();
                // A map takes precedence: an object with a map yields exactly one MapEntry, and
                // its renderers are not listed separately.
                if (map != null)
                {
                    _Targets.Add(new MapEntry(map, hierarchy.colorCode));
                    continue;
                }

                // The renderer next to a sorting-layer component is tried first. An object that
                // has none of the handled components falls through and is not listed.
                var target = go.GetComponent<global::Nostalgia.SortingLayer>();
                var renderer = target != null ? target.GetComponent<Renderer>() : null;
                if (renderer == null)
                {
                    // Without a sorting-layer component, a plain sprite renderer is the next
                    // candidate.
                    renderer = go.GetComponent<SpriteRenderer>();
                }
                if (renderer == null)
                {
                    // Particle systems are listed through their ParticleSystemRenderer, because
                    // that renderer carries the sorting layer and order.
                    var ps = go.GetComponent<ParticleSystem>();
                    if (ps != null)
                    {
                        renderer = ps.GetComponent<ParticleSystemRenderer>();
                    }
                }
                // At most one entry is added per GameObject, even when the object carries several
                // of the handled components.
                if (renderer != null)
                {
                    _Targets.Add(new RendererEntry(renderer, hierarchy.colorCode));
                    continue;
                }
            }

            //元の見た目維持するために少しリペイントしとく
            Repaint();
        }

        //非アクティブ要素を見たいので定期的に更新かける
        private void OnInspectorUpdate()
        {
            Repaint();
        }

        //再取得
        private void OnHierarchyChange()
        {
            // Any hierarchy change can add or remove relevant objects, so the whole list is
            // rebuilt rather than patched.
            Revalidate();
        }

        //有効化
        private void OnEnable()
        {
            // Builds the list when the window opens and again after a reload, because _Targets
            // itself is not serialized.
            Revalidate();
        }

        /// <summary>
        /// Destroys the preview editors owned by the entries. OnEnable rebuilds the list from
        /// scratch.
        /// </summary>
        private void OnDisable()
        {
            var count = _Targets.Count;
            for (int i = 0; i < count; i++)
            {
                _Targets[i].Dispose();
            }
            _Targets.Clear();
        }

        /// <summary>
        /// グループ項目表示
        /// </summary>
        bool DoCollabsible(bool expanded, string label, params GUILayoutOption[] options)
        {

            // The header has two click regions: a 16x16 settings icon at the right edge, and the
            // rest of the header, which toggles expansion. The method returns the new expanded
            // state and raises GUI.changed when it flips, which lets the caller's EndChangeCheck
            // detect the toggle.
            var labelstyle = StyleCache.FoldoutStyle;
            var content = new GUIContent(label);
            var rect = GUILayoutUtility.GetRect(content, labelstyle, options);

            // Must be requested on every event type, so that the MouseDown, MouseUp and Repaint
            // passes of the same header receive the same ID.
            var controlID = GUIUtility.GetControlID(_FoldoutControlHash, FocusType.Passive, rect);
            // Example: with right padding 4 and a header ending at x = 300, the icon spans x = 278
            // to 294 at the header's top.
            var hotspot = new Rect(rect.xMax - labelstyle.padding.right - 2 - 16, rect.y, 16, 16);

            switch (Event.current.type)
            {
                // A left click on the icon opens the tag manager with its sorting layer section
                // expanded, and does not toggle the group.
                case EventType.MouseDown:
                    if (Event.current.button == 0)
                    {
                        if (hotspot.Contains(Event.current.mousePosition))
                        {
                            TagManagerUtility.ShowWithInitialExpansion(TagManagerUtility.InitialExpansionState.SortingLayers);
                            Event.current.Use();
                        }
                        else if (rect.Contains(Event.current.mousePosition))
                        {
                            // Capturing hotControl makes the toggle happen only when the press and
                            // the release both land on this header.
                            GUIUtility.hotControl = controlID;
                            Event.current.Use();
                        }
                    }
                    break;

                case EventType.MouseUp:
                    if (GUIUtility.hotControl == controlID && rect.Contains(Event.current.mousePosition))
                    {
                        expanded = !expanded;
                        // The toggle fires on release, not press, so a drag that ends outside the
                        // header leaves the state unchanged.
                        GUI.changed = true;
                        GUIUtility.hotControl = 0;
                        Event.current.Use();
                    }
                    break;

                // The icon is drawn with the same controlID and expanded flag as the header, so
                // both share hover and on-state styling.
                case EventType.Repaint:
                    labelstyle.Draw(rect, content, controlID, expanded);
                    StyleCache.IconStyle.Draw(hotspot, EditorGUIBridge.GUIContents.titleSettingsIcon, controlID, expanded);
                    break;
            }

            return expanded;
        }

        /// <summary>
        /// 項目の表示
        /// </summary>
        void DoTarget(ISortingEntry item)
        {
            // Selected rows are framed in the blue highlight color only while this window has
            // focus, and in a grey frame otherwise.
            var isFocused = EditorWindow.focusedWindow == this;
            var padding = new RectOffset(4, 4, 4, 4);
            // Each row is 40 pixels high: a 32 pixel content area plus 4 pixels of padding on top
            // and 4 below.
            var rect = GUILayoutUtility.GetRect(0, 0, GUILayout.ExpandWidth(true), GUILayout.Height(32 + padding.vertical));
            // Using the object's instance ID as the hint keeps each row's control ID tied to its
            // object even though the list is re-sorted every frame.
            var controlID = GUIUtility.GetControlID(item.GetGameObject().GetInstanceID(), FocusType.Passive, rect);
            // Selection.gameObjects is scanned linearly for every row on every event.
            var isSelected = Selection.gameObjects.Contains(item.GetGameObject());
            if (isSelected)
            {
                //枠
                var frameColorDark = new Color[] { new Color32(72, 72, 72, 255), new Color32(62, 95, 150, 255) };
                // Each array holds the unfocused color first and the focused color second, as
                // indexed just below.
                var frameColorLight = new Color[] { new Color32(142, 142, 142, 255), new Color32(62, 124, 230, 255) };
                var frameColors = EditorGUIUtility.isProSkin ? frameColorDark : frameColorLight;
                var frameColor = isFocused ? frameColors[1] : frameColors[0];
                EditorGUI.DrawRect(rect, frameColor);
            }

            // Shrinks the rect to the 32 pixel content area. Every later position, and the click
            // test, is measured from it, so the frame padding does not accept clicks.
            rect = padding.Remove(rect);

            //可視チェックボックス
            var origin = new Rect(rect);
            {
                // rect.height is 32, so y = rect.y + 0: the active toggle fills the upper 16
                // pixels and the enabled toggle the lower 16.
                origin.y = rect.y + (rect.height * 0.5f - 16);
                origin.width = 16;
                origin.height = 16;

                EditorGUI.BeginChangeCheck();
                // The change check makes SetActive run only on a user click, so repaints never
                // write to the object or record undo.
                var isActive = EditorGUI.Toggle(origin, item.IsActive());
                if (EditorGUI.EndChangeCheck())
                {
                    item.SetActive(isActive);
                }
            }

            //描画タイプごとのon offスイッチ
            origin = new Rect(rect);
            {
                // Toggles the component's enabled flag, not the GameObject's active flag. The two
                // are independent.
                origin.y = rect.y + (rect.height * 0.5f);
                origin.width = 16;
                origin.height = 16;
                EditorGUI.BeginChangeCheck();
                var isEnabled = EditorGUI.Toggle(origin, item.IsEnabled(), StyleCache.ToggleStyle);
                if (EditorGUI.EndChangeCheck())
                {
                    item.SetEnabled(isEnabled);
                }

            }

            //マテリアルプレビュー
            origin = new Rect(rect);
            {
                // The preview sits right of the toggles, at offsets 16 to 48.
                origin.x += 16;
                origin.width = 32;
                origin.height = 32;
                item.DrawPreview(origin, GUI.skin.box);
            }

            //ラベル描画
            if (UnityEngine.Event.current.type == EventType.Repaint)
            {
                // Labels are only drawn during Repaint. The style colors are set just before
                // drawing because the cached styles are shared and are overwritten for every row.
                var name = new GUIContent(item.GetName());
                var order = new GUIContent(item.GetSortingOrder().ToString());

                var nameLabelStyle = StyleCache.ValueLabelStyle;
                var orderLabelStyle = StyleCache.RightValueStyle;

                //名前
                origin = new Rect(rect);
                {
                    // The name starts after the toggles and preview (48) and leaves a 4 pixel
                    // right margin. It is vertically centred using its computed height.
                    origin.x += 48;
                    origin.width -= 48 + 4;
                    var nameHeight = nameLabelStyle.CalcHeight(name, origin.width);
                    origin.y += (origin.height - nameHeight) * 0.5f;
                    origin.height = nameHeight;
                }
                var numRect = new Rect(rect);
                {
                    // The sorting order occupies the rightmost 100 pixels, overlapping the end of
                    // the name area. It is also vertically centred.
                    numRect.x = rect.xMax - 100;
                    numRect.width = 100;
                    var numHeight = orderLabelStyle.CalcHeight(order, numRect.width);
                    numRect.y += (numRect.height - numHeight) * 0.5f;
                    numRect.height = numHeight;
                }

                var textColors = EditorGUIUtility.isProSkin ? _TextColorsProSkin : _TextColorsPersonalSkin;
                var colorCode = item.GetColorCode();
                // The low two bits pick the base color, and the same bits + 4 pick the selected
                // color. Example: colorCode 5 gives 5 & 3 = 1, so text uses entry 1, selected text
                // uses entry 5, and alpha is 0.6 because 5 >= 4.
                var textColor = textColors[colorCode & 3];
                var selectedTextColor = textColors[(colorCode & 3) + 4];
                var alpha = colorCode >= 4 ? 0.6f : 1f;
                selectedTextColor.a = alpha;
                textColor.a = alpha;
                // The normal states carry the plain color and the on states carry the selected
                // color. Draw picks the on states through its isSelected argument.
                nameLabelStyle.normal.textColor = textColor;
                nameLabelStyle.focused.textColor = textColor;
                nameLabelStyle.hover.textColor = textColor;
                nameLabelStyle.active.textColor = textColor;
                nameLabelStyle.onNormal.textColor = selectedTextColor;
                nameLabelStyle.onHover.textColor = selectedTextColor;
                nameLabelStyle.onActive.textColor = selectedTextColor;
                nameLabelStyle.onFocused.textColor = selectedTextColor;
                nameLabelStyle.Draw(origin, name, false, false, isSelected, isFocused);
                orderLabelStyle.Draw(numRect, order, false, false, isSelected, isFocused);
            }

            //クリック
            var ev = Event.current;
            switch (ev.type)
            {
                case EventType.MouseDown:
                    // Clicks are tested against the padded content rect, so the frame border
                    // around a row does not respond.
                    if (ev.button == 0 && rect.Contains(Event.current.mousePosition))
                    {
                        // A double click frames the current selection in the last used scene view.
                        // It does not change the selection itself, which the first click's MouseUp
                        // has already set.
                        if (Event.current.clickCount == 2)
                        {
                            if (SceneView.lastActiveSceneView != null)
                            {
                                SceneView.lastActiveSceneView.FrameSelected();
                            }
                        }
                        else
                        {
                            // Clearing keyboardControl takes focus away from any field, so key
                            // input does not go to a previously focused control.
                            GUIUtility.hotControl = controlID;
                            GUIUtility.keyboardControl = 0;
                        }
                        ev.Use();
                    }
                    break;
                case EventType.MouseUp:
                    if (GUIUtility.hotControl == controlID && rect.Contains(Event.current.mousePosition))
                    {
                        // With the platform action key held, the row's object is added to or
                        // removed from the selection. Otherwise the object becomes the only
                        // selection.
                        if (EditorGUI.actionKey)
                        {
                            var selectList = Selection.objects;
                            if (selectList.Contains(item.GetGameObject()))
                            {
                                ArrayUtility.Remove(ref selectList, item.GetGameObject());
                            }
                            else
                            {
                                ArrayUtility.Add(ref selectList, item.GetGameObject());
                            }
                            Selection.objects = selectList;
                        }
                        else
                        {
                            Selection.activeGameObject = item.GetGameObject();
                        }
                        GUIUtility.hotControl = 0;
                        ev.Use();
                    }
                    break;
            }
        }

        //オールウェイズショートカット
        void DoToolbar()
        {
            // A toolbar row with a help drop-down and a preferences button, pushed to the right
            // edge by the flexible space.
            using (new EditorGUILayout.HorizontalScope(EditorStyles.toolbar, GUILayout.ExpandWidth(true)))
            {
                GUILayout.FlexibleSpace();

                // IconButton also reports the button position, so the menu can drop down directly
                // under the icon.
                if (EditorTools.IconButton(EditorContents.helpIcon, out var position))
                {
                    var menu = new GenericMenu();
                    menu.AddItem(EditorContents.assetStore, false, () => NostalgiaEditor.UpdateCheck.NostalgiaVersion.OpenAssetStore());
                    menu.AddSeparator(StringResources.StringResource55());
                    // Each link is passed through Localization.GetWord, so the opened page can
                    // differ by editor language.
                    menu.AddItem(EditorContents.officialSite, false, () => Help.BrowseURL(Localization.GetWord(StringResources.StringResource295())));
                    menu.AddItem(EditorContents.manual, false, () => Help.BrowseURL(Localization.GetWord(StringResources.StringResource375())));
                    menu.AddItem(EditorContents.inspectorReference, false, () => Help.BrowseURL(Localization.GetWord(StringResources.StringResource376())));
                    menu.AddItem(EditorContents.scriptReference, false, () => Help.BrowseURL(Localization.GetWord(StringResources.StringResource377())));
                    menu.AddSeparator(StringResources.StringResource55());
                    menu.AddItem(EditorContents.windowManual, false, () => Help.BrowseURL(Localization.GetWord(StringResources.StringResource428())));
                    menu.AddSeparator(StringResources.StringResource55());
                    menu.AddItem(EditorContents.releaseNotes, false, () => Help.BrowseURL(Localization.GetWord(StringResources.StringResource379())));
                    menu.AddItem(EditorContents.forum, false, () => Help.BrowseURL(Localization.GetWord(StringResources.StringResource301())));
                    menu.DropDown(position);
                }


                // Opens the preferences page with the package's own settings.
                if (EditorTools.IconButton(EditorContents.preferencesPopup))
                {
                    NostalgiaSettings.OpenPreferences();
                }
            }
        }

        /// <summary>
        /// Draws the toolbar, then the grouped list inside a scroll view, then handles clicks on
        /// empty space. The sort runs on every call, so entries whose layer or order changed
        /// elsewhere move to their new group on the next repaint.
        /// </summary>
        void OnGUI()
        {
            //とれたツールバー
            DoToolbar();

            //ソートした情報に基づいて描画していく
            _Targets.Sort(CompareLayer);

            _ScrollPosition = EditorGUILayout.BeginScrollView(_ScrollPosition);
            // A single cursor into the sorted list. Each layer consumes the run of entries with
            // its ID, and whatever remains after the loop belongs to unknown layers.
            var index = 0;
            // Iterates from the highest index down, the same direction as CompareLayer, so the
            // runs in the sorted list appear in the order the groups are drawn.
            for (int i = SortingLayerUtility.GetSortingLayerCount() - 1; i >= 0; i--)
            {
                var layerID = SortingLayerUtility.GetSortingLayerUniqueID(i);
                var isExpand = _ExpandsLayers.Contains(layerID);
                EditorGUI.BeginChangeCheck();
                // The header is drawn for every layer, even an empty one. Its change check sees
                // only this header's toggle because BeginChangeCheck starts just before it.
                var newExpand = DoCollabsible(isExpand, SortingLayerUtility.GetSortingLayerName(i), GUILayout.ExpandWidth(true));
                if (EditorGUI.EndChangeCheck())
                {
                    if (newExpand)
                    {
                        _ExpandsLayers.Add(layerID);
                    }
                    else
                    {
                        _ExpandsLayers.Remove(layerID);
                    }
                }
                // Uses the state from before this frame's click, so a toggle takes visible effect
                // on the next repaint.
                if (isExpand)
                {
                    GUILayout.Label(GUIContent.none, StyleCache.SplitLineStyle);
                }

                //ソート順に対して同じものを列挙する
                while (index < _Targets.Count)
                {
                    // Entries are consumed even when the group is collapsed, so the cursor still
                    // advances past this layer's run.
                    var item = _Targets[index];
                    if (item.IsDestroyed())
                    {
                        index++;
                        continue;
                    }
                    // The first entry with a different layer ID ends this layer's run. Sorting
                    // guarantees that the rest of the run does not come later in the list.
                    if (item.GetSortingLayerID() != layerID)
                    {
                        break;
                    }

                    if (isExpand)
                    {
                        DoTarget(item);
                        GUILayout.Label(GUIContent.none, StyleCache.SplitLineStyle);
                    }
                    index++;
                }
            }
            //不正な値を列挙して終わり
            if (index != _Targets.Count)
            {
                // Everything left here has a layer ID that matches no current layer. The expand
                // state of the whole red group is keyed on the first leftover entry's ID.
                var layerID = _Targets[index].GetSortingLayerID();
                var isExpand = _ExpandsLayers.Contains(layerID);
                EditorGUI.BeginChangeCheck();
                var oldColor = GUI.color;
                // Tints only this header red. The previous color is restored right after, so the
                // rows below are drawn normally.
                GUI.color = Color.red;
                var newExpand = DoCollabsible(isExpand, StringResources.StringResource206(), GUILayout.ExpandWidth(true));
                GUI.color = oldColor;
                if (EditorGUI.EndChangeCheck())
                {
                    if (newExpand)
                    {
                        _ExpandsLayers.Add(layerID);
                    }
                    else
                    {
                        _ExpandsLayers.Remove(layerID);
                    }
                }
                if (isExpand)
                {
                    GUILayout.Label(GUIContent.none, StyleCache.SplitLineStyle);
                }
                // Lists every remaining entry regardless of layer ID, skipping destroyed ones.
                while (index < _Targets.Count)
                {
                    //ソート順に対して同じものを列挙する
                    var item = _Targets[index];
                    if (item.IsDestroyed())
                    {
                        index++;
                        continue;
                    }

                    if (isExpand)
                    {
                        DoTarget(item);
                        GUILayout.Label(GUIContent.none, StyleCache.SplitLineStyle);
                    }
                    index++;
                }
            }
            EditorGUILayout.EndScrollView();

            //背景クリック
            var clickID = GUIUtility.GetControlID(FocusType.Passive);
            // Requested after the scroll view, so it only receives a mouse press that no row or
            // header has already consumed with Use. Such a press on empty space clears the
            // selection.
            switch (Event.current.type)
            {
                case EventType.MouseDown:
                    if (Event.current.button != 0)
                    {
                        break;
                    }
                    GUIUtility.hotControl = clickID;
                    Selection.activeObject = null;
                    Event.current.Use();
                    break;
                case EventType.MouseUp:
                    // Releases the capture taken on press and consumes the release, so no later
                    // control reacts to it.
                    if (GUIUtility.hotControl != clickID)
                    {
                        break;
                    }
                    GUIUtility.hotControl = 0;
                    Event.current.Use();
                    break;
            }

        }

        /// <summary>
        /// 描画順序の情報
        /// </summary>
        private interface ISortingEntry : System.IDisposable
        {
            /// <summary>
            /// Display name, taken from the wrapped object.
            /// </summary>
            string GetName();
            /// <summary>
            /// The owning GameObject, used for selection, control IDs and active state.
            /// </summary>
            GameObject GetGameObject();
            bool IsActive();
            void SetActive(bool value);
            bool IsEnabled();
            void SetEnabled(bool value);
            /// <summary>
            /// The hierarchy color code captured when the entry was built. DoTarget uses its low
            /// two bits and whether it is at least 4.
            /// </summary>
            int GetColorCode();
            int GetSortingLayerID();
            int GetSortingOrder();
            /// <summary>
            /// True once the wrapped component has been destroyed. Unity's overloaded null check
            /// makes a destroyed component compare equal to null.
            /// </summary>
            bool IsDestroyed();
            /// <summary>
            /// Writes layer and order together as one undo step.
            /// </summary>
            void SetSorting(int layerID, int order);
            /// <summary>
            /// Draws a 32x32 preview or type icon into the given rect.
            /// </summary>
            void DrawPreview(Rect rect, GUIStyle background);
        }

        /// <summary>
        /// SortingLayerの差し替え等を行うとき処理を共通化するためのコンポーネント実体
        /// </summary>
        private class MapEntry : ISortingEntry
        {
            /// <summary>
            /// The wrapped map. Every member reads through it, so it must be checked with
            /// IsDestroyed before use.
            /// </summary>
            global::Nostalgia.Map map;
            int colorCode_;
            /// <summary>
            /// Created on the first DrawPreview call and destroyed in Dispose.
            /// </summary>
            UnityEditor.Editor editor;
            public MapEntry(global::Nostalgia.Map map, int colorCode)
            {
                this.map = map;
                colorCode_ = colorCode;
            }

            public string GetName() => map.name;
            public GameObject GetGameObject() => map.gameObject;

            public bool IsActive() => GetGameObject().activeSelf;
            /// <summary>
            /// Writes only when the value differs, so no empty undo step is recorded.
            /// </summary>
            public void SetActive(bool value)
            {
                if (GetGameObject().activeSelf != value)
                {
                    UnityEditor.Undo.RecordObject(GetGameObject(), StringResources.StringResource44());
                    GetGameObject().SetActive(value);
                    EditorUtility.SetDirty(GetGameObject());
                }
            }
            public bool IsEnabled() => map.enabled;
            public void SetEnabled(bool value)
            {
                if (map.enabled != value)
                {
                    // The undo label depends on the direction of the change.
                    UnityEditor.Undo.RecordObject(map, value ? StringResources.StringResource464() : StringResources.StringResource468());
                    map.enabled = value;
                    EditorUtility.SetDirty(map);
                }
            }
            public int GetColorCode() => colorCode_;
            public int GetSortingLayerID() => map.sortingLayerID;
            public void SetSortingLayerID(int value)
            {
                if (map.sortingLayerID != value)
                {
                    UnityEditor.Undo.RecordObject(map, StringResources.StringResource465());
                    map.sortingLayerID = value;
                    EditorUtility.SetDirty(map);
                }
            }
            public int GetSortingOrder() => map.sortingOrder;
            public void SetSortingOrder(int value)
            {
                if (map.sortingOrder != value)
                {
                    UnityEditor.Undo.RecordObject(map, StringResources.StringResource466());
                    map.sortingOrder = value;
                    EditorUtility.SetDirty(map);
                }
            }
            /// <summary>
            /// Once the map is destroyed, other members that dereference the map fail, so callers
            /// check this first.
            /// </summary>
            public bool IsDestroyed() => map == null;

            /// <summary>
            /// Unlike the single-value setters, this records undo and writes even when the values
            /// are unchanged.
            /// </summary>
            public void SetSorting(int layerID, int order)
            {
                UnityEditor.Undo.RecordObject(map, StringResources.StringResource467());
                map.sortingLayerID = layerID;
                map.sortingOrder = order;
                EditorUtility.SetDirty(map);
            }

            public void DrawPreview(Rect rect, GUIStyle background)
            {
                // The Editor is created lazily and reused on later repaints. It is only released
                // by Dispose.
                if (editor == null)
                {
                    editor = UnityEditor.Editor.CreateEditor(map);
                }

                // The component editor's own preview is used when it provides one, and the method
                // returns without drawing anything else.
                if (editor != null && editor.HasPreviewGUI())
                {
                    editor.OnPreviewGUI(rect, background);
                    return;
                }

                // The type thumbnail is only drawn during Repaint.
                if (Event.current.type == EventType.Repaint)
                {
                    EditorGUI.DrawTextureTransparent(rect, AssetPreview.GetMiniTypeThumbnail(map.GetType()));
                }
            }

            /// <summary>
            /// Destroys the cached Editor immediately, because an editor-created object is not
            /// freed just by dropping the reference.
            /// </summary>
            public void Dispose()
            {
                if (editor != null)
                {
                    UnityEngine.Object.DestroyImmediate(editor);
                    editor = null;
                }
                System.GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Same contract as MapEntry, for a Renderer. The undo labels include the renderer's type
        /// name where noted, and the thumbnail fallback is drawn differently.
        /// </summary>
        private class RendererEntry : ISortingEntry
        {
            Renderer renderer;
            int colorCode_;
            UnityEditor.Editor editor;
            public RendererEntry(Renderer renderer, int colorCode)
            {
                this.renderer = renderer;
                colorCode_ = colorCode;
            }

            public string GetName() => renderer.name;
            public GameObject GetGameObject() => renderer.gameObject;

            public bool IsActive() => GetGameObject().activeSelf;
            public void SetActive(bool value)
            {
                if (GetGameObject().activeSelf != value)
                {
                    UnityEditor.Undo.RecordObject(GetGameObject(), StringResources.StringResource44());
                    GetGameObject().SetActive(value);
                    EditorUtility.SetDirty(GetGameObject());
                }
            }
            public bool IsEnabled() => renderer.enabled;
            public void SetEnabled(bool value)
            {
                if (renderer.enabled != value)
                {
                    // The disable label has the renderer's type name appended, so the undo history
                    // shows which kind of renderer was turned off.
                    UnityEditor.Undo.RecordObject(renderer, value ? StringResources.StringResource464() : StringResources.StringResource463() + renderer.GetType().Name);
                    renderer.enabled = value;
                    EditorUtility.SetDirty(renderer);
                }
            }
            public int GetColorCode() => colorCode_;
            public int GetSortingLayerID() => renderer.sortingLayerID;
            public void SetSortingLayerID(int value)
            {
                if (renderer.sortingLayerID != value)
                {
                    UnityEditor.Undo.RecordObject(renderer, StringResources.StringResource465());
                    renderer.sortingLayerID = value;
                    EditorUtility.SetDirty(renderer);
                }
            }
            public int GetSortingOrder() => renderer.sortingOrder;
            public void SetSortingOrder(int value)
            {
                if (renderer.sortingOrder != value)
                {
                    UnityEditor.Undo.RecordObject(renderer, StringResources.StringResource466());
                    renderer.sortingOrder = value;
                    EditorUtility.SetDirty(renderer);
                }
            }
            /// <summary>
            /// Relies on Unity's overloaded equality, so a destroyed renderer reports true.
            /// </summary>
            public bool IsDestroyed() => renderer == null;

            public void SetSorting(int layerID, int order)
            {
                UnityEditor.Undo.RecordObject(renderer, StringResources.StringResource467());
                renderer.sortingLayerID = layerID;
                renderer.sortingOrder = order;
                EditorUtility.SetDirty(renderer);
            }

            /// <summary>
            /// Follows the same lazy editor pattern as MapEntry.DrawPreview.
            /// </summary>
            public void DrawPreview(Rect rect, GUIStyle background)
            {
                if (editor == null)
                {
                    editor = UnityEditor.Editor.CreateEditor(renderer);
                }

                if (editor != null && editor.HasPreviewGUI())
                {
                    editor.OnPreviewGUI(rect, background);
                    return;
                }

                if (Event.current.type == EventType.Repaint)
                {
                    // A particle system renderer shows the ParticleSystem thumbnail, because the
                    // list represents the particle system. The icon is drawn with the passed
                    // background style rather than as a transparent texture.
                    var mini = new GUIContent(AssetPreview.GetMiniTypeThumbnail(renderer is ParticleSystemRenderer ? typeof(ParticleSystem) : renderer.GetType()));
                    background.Draw(rect, mini, false, false, false, false);
                }
            }

            /// <summary>
            /// Releases the preview editor as MapEntry does.
            /// </summary>
            public void Dispose()
            {
                if (editor != null)
                {
                    UnityEngine.Object.DestroyImmediate(editor);
                    editor = null;
                }
                System.GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// 使用したスタイル。Unity本家からコピーしたものを使用してるため、apiが変わったら見え方もかわる
        /// </summary>
        private class StyleCache
        {
            /// <summary>
            /// Read-only after the static constructor and not refreshed on a skin change, unlike
            /// the other styles.
            /// </summary>
            public static readonly GUIStyle ToggleStyle;

            static GUIStyle labelNumber_;
            static GUIStyle labelName_;
            static GUIStyle titleText_;
            static GUIStyle titleSettingsIcon_;
            static GUIStyle splitLine_;
            /// <summary>
            /// The skin the cached styles were read from. Each property compares it with GUI.skin
            /// before returning a style.
            /// </summary>
            static GUISkin currentSkin_;
            static StyleCache()
            {
                // Looks up a named toggle style in the current skin first, and builds a fallback
                // only when it is missing.
                ToggleStyle = GUI.skin.FindStyle(StringResources.StringResource421());
                if (ToggleStyle == null)
                {
                    var textureActive = EditorGUIUtility.FindTexture(StringResources.StringResource422());
                    var texture = EditorGUIUtility.FindTexture(StringResources.StringResource423());
                    ToggleStyle = new GUIStyle();
                    ToggleStyle.normal.background = textureActive;
                    ToggleStyle.onNormal.background = texture;
                    // The fallback's fixed size is taken from the texture used for its normal
                    // state, so the toggle matches the texture size.
                    ToggleStyle.fixedHeight = textureActive.height;
                    ToggleStyle.fixedWidth = textureActive.width;
                    ToggleStyle.border = new RectOffset(2, 2, 2, 2);
                    ToggleStyle.padding = new RectOffset(3, 3, 3, 3);
                    ToggleStyle.overflow = new RectOffset(-1, 1, -2, 2);
                }

                // Loads the skin-dependent styles once at type initialization. After that they are
                // reloaded only by CheckSkinChange.
                ReloadStyle();
            }
            static void ReloadStyle()
            {
                // The skin is recorded before the styles are re-fetched, and CheckSkinChange
                // compares against this value.
                currentSkin_ = GUI.skin;
                titleText_ = StringResources.StringResource425();
                labelName_ = StringResources.StringResource424();
                labelNumber_ = StringResources.StringResource427();
                titleSettingsIcon_ = StringResources.StringResource426();
                splitLine_ = StringResources.StringResource381();
            }
            /// <summary>
            /// スキンが違った場合再取得する
            /// </summary>
            private static void CheckSkinChange()
            {
                // A reference comparison, so any swap of the GUI skin object triggers a full
                // reload of the cached styles.
                if (currentSkin_ != GUI.skin)
                {
                    ReloadStyle();
                }
            }

            //変更はサポートしない
            public static GUIStyle ValueLabelStyle
            {
                // The returned style is shared. DoTarget changes its text colors on every repaint,
                // and those colors stay in effect until the next change.
                get
                {
                    CheckSkinChange();
                    return labelName_;
                }
            }
            public static GUIStyle RightValueStyle
            {
                get
                {
                    CheckSkinChange();
                    return labelNumber_;
                }
            }
            public static GUIStyle FoldoutStyle
            {
                get
                {
                    CheckSkinChange();
                    return titleText_;
                }
            }
            public static GUIStyle IconStyle
            {
                get
                {
                    CheckSkinChange();
                    return titleSettingsIcon_;
                }
            }
            public static GUIStyle SplitLineStyle
            {
                get
                {
                    CheckSkinChange();
                    return splitLine_;
                }
            }
        }
    }
}
