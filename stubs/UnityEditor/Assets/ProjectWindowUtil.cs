// Stand-in for Unity (UnityEditor), written from this project's calls. Not Unity's code.
using UnityEditor.ProjectWindowCallback;
using UnityEngine;

namespace UnityEditor
{
    // The stand-in has no project window to type a name in: the naming ends at once with the name given,
    // made unique under "Assets/" when it names no folder.
    public static class ProjectWindowUtil
    {
        /// <summary>
        /// The icon is ignored here; Unity shows it beside the name being typed.
        /// </summary>
        public static void StartNameEditingIfProjectWindowExists(int instanceID, EndNameEditAction endAction, string pathName, Texture2D icon, string resourceFile)
        {
            if (!pathName.Contains("/"))
                pathName = "Assets/" + pathName;
            endAction.Action(instanceID, AssetDatabase.GenerateUniqueAssetPath(pathName), resourceFile);
            endAction.CleanUp();
        }

        // Selects the new asset, as the project window shows it.
        public static void ShowCreatedAsset(Object o)
        {
            Selection.activeObject = o;
        }
    }
}

namespace UnityEditor.ProjectWindowCallback
{
    public abstract class EndNameEditAction : ScriptableObject
    {
        public abstract void Action(int instanceId, string pathName, string resourceFile);

        public virtual void CleanUp()
        {
            DestroyImmediate(this);
        }
    }
}
