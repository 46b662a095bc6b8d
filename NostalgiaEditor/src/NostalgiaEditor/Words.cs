/*
 * String constants used as word keys; each value is spelled the same as its constant's name, and
 * every key here begins with "ht".
 */
namespace NostalgiaEditor
{
    /// <summary>
    /// Localization で引く単語のキー
    /// </summary>
    public static class Words
    {
        /// <summary>
        /// Nine keys name help URLs, from the official site through the forum.
        /// </summary>
        public const string htUrlOfficialSite = "htUrlOfficialSite";
        public const string htUrlOnline = "htUrlOnline";
        public const string htUrlInspectorReference = "htUrlInspectorReference";
        public const string htUrlScriptReference = "htUrlScriptReference";
        public const string htUrlWindow = "htUrlWindow";
        public const string htUrlMapEditToolWindow = "htUrlMapEditToolWindow";
        public const string htUrlSortingLayerWindow = "htUrlSortingLayerWindow";
        public const string htUrlReleaseNotes = "htUrlReleaseNotes";
        public const string htUrlForum = "htUrlForum";
        /// <summary>
        /// The keys from here on are not URL keys; changing a string value changes which word is
        /// looked up.
        /// </summary>
        public const string htIfTileMapNotSelectantWindowWillNotOpen = "htIfTileMapNotSelectantWindowWillNotOpen";
        public const string htTexture = "htTexture";
        public const string htCreateAndSave = "htCreateAndSave";
        public const string htNotImplemented = "htNotImplemented";
    }
}
