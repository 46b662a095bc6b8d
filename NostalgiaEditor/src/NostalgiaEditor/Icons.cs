/*
 * Exposes the package icon, looking it up through EditorResources on every read.
 */
using UnityEngine;

namespace NostalgiaEditor
{
    public static class Icons
    {
        public static Texture2D iconImage
        {
            get { return EditorResources.LoadTexture("Icons/Nostalgia.png"); }
        }
    }
}
