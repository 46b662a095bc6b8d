// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
// StandInHost is stand-in-only: it lets a host (example, tests) do the engine's player loop.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class StandInHost
    {
        public static event Action frameEnded;

        // One frame: Start once per behaviour, then Update, then LateUpdate, on enabled behaviours of active objects.
        public static void RunFrame()
        {
            foreach (var behaviour in ActiveBehaviours())
            {
                if (behaviour.m_Started || !behaviour.isActiveAndEnabled)
                    continue;
                behaviour.m_Started = true;
                behaviour.SendBehaviourMessage("Start");
            }
            foreach (var behaviour in ActiveBehaviours())
                if (behaviour.isActiveAndEnabled)
                    behaviour.SendBehaviourMessage("Update");
            foreach (var behaviour in ActiveBehaviours())
                if (behaviour.isActiveAndEnabled)
                    behaviour.SendBehaviourMessage("LateUpdate");
            UI.Graphic.RebuildDirty();
            frameEnded?.Invoke();
        }

        private static List<MonoBehaviour> ActiveBehaviours()
        {
            var results = new List<MonoBehaviour>();
            foreach (var go in GameObject.s_SceneObjects.ToArray())
            {
                if (!go.activeInHierarchy)
                    continue;
                foreach (var component in go.m_Components)
                    if (component is MonoBehaviour behaviour)
                        results.Add(behaviour);
            }
            return results;
        }

        // Leaves the editor, if it was started, and plays as a built game: from here on Application.isEditor
        // is false and Application.isPlaying true.
        public static void PlayBuiltGame()
        {
            Application.isEditor = false;
            Application.isPlaying = true;
        }

        // Destroys every GameObject of the scene.
        public static void ClearScene()
        {
            foreach (var go in GameObject.s_SceneObjects.ToArray())
                if (go != null && go.transform.parent == null)
                    Object.DestroyImmediate(go);
        }
    }
}
