/*
 * A clickable info block whose button localizes the stored URL key through Localization.GetWord
 * and opens the result with Help.BrowseURL.
 */
using NostalgiaEditor;
using UnityEditor;
using UnityEngine;

namespace EditorSupport
{
    using Localization = NostalgiaEditor.Localization;
    internal class HelpLinkBlock : InfoBlock
    {
        private string url;

        public HelpLinkBlock(Texture2D image, string header, string text, string url) : base(image, header, text)
        {
            this.url = url;
        }

        protected override void OnClicked()
        {
            Help.BrowseURL(Localization.GetWord(url));
        }
    }
}
