/*
 * Declares loading of a Unity asset by path, with a runtime Type or generic type.
 */
using System;

namespace EditorSupport
{
    internal interface IAssetLoader
    {
        UnityEngine.Object LoadAsset(string path, Type type);

        T LoadTypedAsset<T>(string path) where T : UnityEngine.Object;
    }
}
