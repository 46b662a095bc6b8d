/*
 * Looks up display strings and documentation links for the current Nostalgia language, English or
 * Japanese, in two fixed tables, and returns the key itself when a table has no entry.
 * GetTextContent caches one GUIContent per key. When NostalgiaSettings reports a language change,
 * the text of each cached object is rewritten in place and onRebuild fires, which lets other
 * caches such as EditorContents rebuild. LanguagePopupLayout shows a popup with two automatic
 * modes followed by one entry per supported language, and writes the choice back to
 * NostalgiaSettings.
 */
using System;
using System.Collections.Generic;
using NostalgiaEditor.UnityEditorBridge;
using UnityEditor;
using UnityEngine;

namespace NostalgiaEditor
{
    /// <summary>
    /// エディタの表示言語に合わせて単語を引きます
    /// </summary>
    public static class Localization
    {
        /// <summary>
        /// Base of the English documentation links. The Japanese base adds a language folder, and
        /// both tables append the same page paths to their base.
        /// </summary>
        private const string URL = "https://nostalgia-docs.velvizo.com/";
        private const string URL_JA = "https://nostalgia-docs.velvizo.com/ja/";

        /// <summary>
        /// Parallel arrays: the language at index i appears in the popup under the name at the same
        /// index, so both arrays must keep the same length and order.
        /// </summary>
        private static readonly SystemLanguage[] s_Languages = { SystemLanguage.English, SystemLanguage.Japanese };
        private static readonly string[] s_LanguageNames = { "English", "日本語" };

        /// <summary>
        /// The English table holds the links and the Words keys. Keys that are already English text
        /// are left out, so GetWord returns them unchanged. The two keys written in Japanese are
        /// mapped to English sentences here.
        /// </summary>
        private static readonly Dictionary<string, string> s_English = new Dictionary<string, string>()
        {
            { Words.htUrlOfficialSite, URL },
            { Words.htUrlOnline, URL + "manual/" },
            { Words.htUrlInspectorReference, URL + "inspector/" },
            { Words.htUrlScriptReference, URL + "scripting/" },
            { Words.htUrlWindow, URL + "manual/window/normalmap-generator.html" },
            { Words.htUrlMapEditToolWindow, URL + "manual/window/mapedittool.html" },
            { Words.htUrlSortingLayerWindow, URL + "manual/window/sortinglayer.html" },
            { Words.htUrlReleaseNotes, URL + "releasenotes/" },
            { Words.htUrlForum, URL + "forum/" },
            { Words.htIfTileMapNotSelectantWindowWillNotOpen, "Select a TileSet. The window shows nothing until a TileSet is selected." },
            { Words.htTexture, "Set a height map texture." },
            { Words.htCreateAndSave, "Create and Save" },
            { Words.htNotImplemented, "Saving the normal map is not implemented yet." },
            { "Textureのスプライトモードを設定してください。", "Set the Sprite Mode of the texture." },
            { "まずはタイルセットに設定するマテリアルを登録してください。", "First, set the material of the tile set." },
        };

        /// <summary>
        /// The Japanese table holds the same Words keys with Japanese links and text, plus the
        /// English interface keys translated. The numbered placeholders keep the same meaning in
        /// both languages, so one string.Format call fills either text.
        /// </summary>
        private static readonly Dictionary<string, string> s_Japanese = new Dictionary<string, string>()
        {
            { Words.htUrlOfficialSite, URL_JA },
            { Words.htUrlOnline, URL_JA + "manual/" },
            { Words.htUrlInspectorReference, URL_JA + "inspector/" },
            { Words.htUrlScriptReference, URL_JA + "scripting/" },
            { Words.htUrlWindow, URL_JA + "manual/window/normalmap-generator.html" },
            { Words.htUrlMapEditToolWindow, URL_JA + "manual/window/mapedittool.html" },
            { Words.htUrlSortingLayerWindow, URL_JA + "manual/window/sortinglayer.html" },
            { Words.htUrlReleaseNotes, URL_JA + "releasenotes/" },
            { Words.htUrlForum, URL_JA + "forum/" },
            { Words.htIfTileMapNotSelectantWindowWillNotOpen, "タイルセットを選択してください。選択するまでウィンドウには何も表示されません。" },
            { Words.htTexture, "ハイトマップのテクスチャを設定してください。" },
            { Words.htCreateAndSave, "作成して保存" },
            { Words.htNotImplemented, "ノーマルマップの保存はまだ実装されていません。" },

            // Preferences
            { "List Language", "表示言語" },
            { "System Language", "システムの言語" },
            { "Unity Editor Language", "Unityエディタの言語" },
            { "Grid", "グリッド" },
            { "Grid Size", "グリッドサイズ" },
            { "Grid Split Number", "グリッド分割数" },
            { "Grid Color (Main)", "グリッドの色 (メイン)" },
            { "Grid Color", "グリッドの色" },
            { "Grid Cell Color", "グリッドのセルの色" },
            { "Hierarchy", "ヒエラルキー" },
            { "Enable Hierarchy Activate Toggle", "ヒエラルキーにアクティブ切替トグルを表示" },
            { "Items Picker", "アイテムピッカー" },
            { "Tile Collider is Combine Default", "タイルのコライダーを結合して作成" },
            { "Reset to default values", "初期値に戻す" },

            // MapEditTool
            { "Create Map", "マップ作成" },
            { "Resize Map", "リサイズ" },
            { "All Clear", "全消去" },
            { "Collider", "コライダー" },
            { "Select a Map or create a new one.", "マップを選択するか、新しく作成してください。" },
            { "The Map is not in a scene.", "マップがシーン上にありません。" },
            { "Set a TileSet on the Map.", "マップにタイルセットを設定してください。" },
            { "Crop", "切り出し" },
            { "Remove", "削除" },
            { "Drag on the map to make a stamp from the region.", "マップ上をドラッグすると、その範囲からスタンプを作成します。" },
            { "Pencil", "ペン" },
            { "Rectangle", "矩形" },
            { "Bucket", "塗りつぶし" },
            { "Stamp", "スタンプ" },
            { "Eraser", "消しゴム" },
            { "Rectangle Eraser", "矩形消しゴム" },
            { "Bucket Eraser", "塗りつぶし消しゴム" },
            { "Eye Dropper", "スポイト" },
            { "Color Brush Tool", "カラーブラシ" },
            { "Rectangle Color Brush", "矩形カラーブラシ" },
            { "Insert Cell Tool", "セル挿入" },
            { "Remove Cell Tool", "セル削除" },

            // Inspector
            { "There is no Renderer on this GameObject.", "このゲームオブジェクトにはRendererがありません。" },
            { "The associated script can not be loaded.\nPlease fix any compile errors\nand assign a valid script.", "関連付けられたスクリプトを読み込めません。\nコンパイルエラーを修正し、\n有効なスクリプトを割り当ててください。" },

            // Update check
            { "Nostalgia {1} is available. You are using {0}.", "Nostalgia {1} が公開されています。現在のバージョンは {0} です。" },
            { "Nostalgia {1} has been released. You are using {0}.", "Nostalgia {1} がリリースされました。現在のバージョンは {0} です。" },
            { "See the release notes for the changes.", "変更点はリリースノートをご覧ください。" },
            { "Nostalgia {0} is the latest version.", "Nostalgia {0} は最新バージョンです。" },

            // EditorContents
            { "Help", "ヘルプ" },
            { "Preferences", "環境設定" },
            { "Asset Store", "アセットストア" },
            { "Official Site", "公式サイト" },
            { "Manual", "マニュアル" },
            { "Inspector Reference", "インスペクタリファレンス" },
            { "Script Reference", "スクリプトリファレンス" },
            { "Window Manual", "ウィンドウのマニュアル" },
            { "Release Notes", "リリースノート" },
            { "Forum", "フォーラム" },
            { "Update Information", "アップデート情報" },
            { "Upgrade", "アップグレード" },
            { "Release", "リリース" },
            { "Patch", "パッチ" },
            { "Download Page", "ダウンロードページ" },
        };

        /// <summary>
        /// Cache filled by GetTextContent. Entries stay for the editor session and are updated in
        /// place, so callers may keep the returned objects.
        /// </summary>
        private static readonly Dictionary<string, GUIContent> s_TextContents = new Dictionary<string, GUIContent>();

        /// <summary>
        /// 言語が変わり、単語を引き直したことを通知します
        /// </summary>
        public static event Action onRebuild;

        static Localization()
        {
            // The settings event is hooked in the static constructor, so Rebuild only runs after
            // something has first used Localization.
            NostalgiaSettings.onChangedLanguage += Rebuild;
        }

        private static void Rebuild()
        {
            // Text is rewritten on the existing objects rather than replacing them, so popups and
            // labels that hold these references pick up the new language.
            foreach (var pair in s_TextContents)
            {
                pair.Value.text = GetWord(pair.Key);
            }

            // Fired after the cache is updated, so listeners that call GetWord already get the new
            // language.
            onRebuild?.Invoke();
        }

        /// <summary>
        /// 現在の言語の単語を返します。見つからなければキーをそのまま返します
        /// </summary>
        public static string GetWord(string key)
        {
            // Any current language other than Japanese uses the English table.
            var words = NostalgiaSettings.currentLanguage == SystemLanguage.Japanese ? s_Japanese : s_English;

            string word;
            if (words.TryGetValue(key, out word))
            {
                return word;
            }

            // Example: "Manual" has no English entry, so English shows "Manual", while the
            // Japanese table supplies its translation.
            return key;
        }

        public static GUIContent GetTextContent(string key)
        {
            GUIContent content;
            if (!s_TextContents.TryGetValue(key, out content))
            {
                // The content is built on the first request for a key, in the language current at
                // that moment. Later changes reach it through Rebuild.
                content = new GUIContent(GetWord(key));
                s_TextContents.Add(key, content);
            }

            return content;
        }

        public static SystemLanguage GetSystemLanguage()
        {
            // The operating system's language as reported by Unity.
            return Application.systemLanguage;
        }

        public static SystemLanguage GetEditorLanguage()
        {
            // The Unity editor's interface language, read through the bridge.
            return LocalizationDatabaseBridge.currentEditorLanguage;
        }

        /// <summary>
        /// 言語の選択欄を表示します
        /// </summary>
        public static void LanguagePopupLayout(GUIContent label, GUIStyle style)
        {
            // The two automatic modes come first, then one entry per language: 2 + 2 = 4 options.
            var options = new GUIContent[2 + s_Languages.Length];
            options[0] = GetTextContent("System Language");
            options[1] = GetTextContent("Unity Editor Language");
            for (int i = 0; i < s_Languages.Length; i++)
            {
                // Language names are shown in their own language and are not translated.
                options[2 + i] = new GUIContent(s_LanguageNames[i]);
            }

            int index;
            switch (NostalgiaSettings.languageMode)
            {
                case LanguageMode.System:
                    index = 0;
                    break;

                case LanguageMode.UnityEditor:
                    index = 1;
                    break;

                default:
                    // IndexOf returns -1 for a language that is not listed, and Max clamps that to
                    // 0, so the popup then shows English. Japanese gives 1 + 2 = 3.
                    index = 2 + Mathf.Max(Array.IndexOf(s_Languages, NostalgiaSettings.language), 0);
                    break;
            }

            // Settings are written only when the selection really changes; redrawing with the same
            // value writes nothing.
            EditorGUI.BeginChangeCheck();
            index = EditorGUILayout.Popup(label, index, options, style);
            if (EditorGUI.EndChangeCheck())
            {
                if (index == 0)
                {
                    NostalgiaSettings.languageMode = LanguageMode.System;
                }
                else if (index == 1)
                {
                    NostalgiaSettings.languageMode = LanguageMode.UnityEditor;
                }
                else
                {
                    // Indices from 2 upward map back through index - 2, so 3 becomes Japanese, and
                    // the mode becomes Custom.
                    NostalgiaSettings.language = s_Languages[index - 2];
                    NostalgiaSettings.languageMode = LanguageMode.Custom;
                }
            }
        }
    }
}
