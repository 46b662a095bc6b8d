/*
 * Marks a class with where its cached asset is stored: a path, and whether that path is relative
 * to Unity's preferences folder or to the project folder. ResolvedPath turns that pair into the
 * path to use.
 */
using System;
using App.Resources;
using UnityEditorInternal;
using UnityEngine;

namespace EditorSupport
{
    [AttributeUsage(AttributeTargets.Class)]
    internal sealed class CacheLocationAttribute : Attribute
    {
        private string _Path;
        public readonly Location location;

        public string ResolvedPath
        {
            get
            {
                string path = _Path;

                // Only a non-empty path under PreferencesFolder gets the prefix. ProjectFolder
                // paths such as "Library/X.asset" come back unchanged.
                if (!string.IsNullOrEmpty(_Path) && location == Location.PreferencesFolder)
                {
                    path = InternalEditorUtility.unityPreferencesFolder + StringResources.StringResource5() + _Path;
                }

                return path;
            }
        }

        public CacheLocationAttribute(string path, Location location)
        {
            _Path = path;
            this.location = location;

            if (string.IsNullOrEmpty(_Path))
            {
                Debug.LogError(StringResources.StringResource171());
                return;
            }

            // Strips a single leading slash, so "/a/b" becomes "a/b".
            if (_Path[0] == '/')
            {
                _Path = _Path.Substring(1);
            }
        }

        public enum Location
        {
            PreferencesFolder = 0,
            ProjectFolder = 1,
        }
    }
}
