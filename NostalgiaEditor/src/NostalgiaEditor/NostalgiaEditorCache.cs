/*
 * Keeps per-project editor state in an asset under Library, as the CacheLocation attribute
 * declares, and exposes it through static properties on the shared instance. Each setter writes
 * the value and calls Save only when the new value differs, so reassigning the same value writes
 * nothing.
 */
using EditorSupport;
using Nostalgia;
using UnityEditor;
using UnityEngine;

namespace NostalgiaEditor
{
    [CacheLocation("Library/NostalgiaEditorCache.asset", CacheLocationAttribute.Location.ProjectFolder)]
    public sealed class NostalgiaEditorCache : EditorSettings<NostalgiaEditorCache>
    {
        /// <summary>
        /// Starts at Constants.VERSION, so a newly created cache already holds the current version.
        /// </summary>
        [SerializeField] string _WelcomeWindowOpenedVersion = Constants.VERSION;
        [SerializeField] bool _WelcomeWindowDontDisplayNextVersion;
        [SerializeField] string _TileComponentSearch = string.Empty;

        public static bool welcomeWindowDontDisplayNextVersion
        {
            get => instance._WelcomeWindowDontDisplayNextVersion;
            set { if (instance._WelcomeWindowDontDisplayNextVersion != value) { instance._WelcomeWindowDontDisplayNextVersion = value; Save(); } }
        }

        public static string welcomeWindowOpenedVersion
        {
            get => instance._WelcomeWindowOpenedVersion;
            set { if (instance._WelcomeWindowOpenedVersion != value) { instance._WelcomeWindowOpenedVersion = value; Save(); } }
        }

        public static string tileComponentSearch
        {
            get => instance._TileComponentSearch;
            set { if (instance._TileComponentSearch != value) { instance._TileComponentSearch = value; Save(); } }
        }
    }
}
