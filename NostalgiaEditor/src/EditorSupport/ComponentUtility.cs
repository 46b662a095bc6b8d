/*
 * Installs an editor-side implementation of IComponentProcessor when the editor loads scripts: the
 * InitializeOnLoad static constructor creates one ComponentProcessor and stores it in
 * ComponentUtility.editorProcessor. The processor hands each request to Unity's editor APIs: Undo
 * for component creation, destruction and undo records, AssetDatabase and EditorUtility for
 * assets, dirty flags and selection rendering, and the Clipboard class for map copy and paste.
 * Undo records reuse the name of the current undo group when it has one, so several records made
 * under one group share its label. DelayCall collects callbacks into one batch and runs them
 * together on the next editor delay callback.
 */
using System;
using Nostalgia;
using NostalgiaEditor;
using UnityEditor;
using UnityEngine;

namespace EditorSupport
{
    /// <summary>
    /// Unity runs the static constructor below when the editor loads scripts, so the processor is
    /// installed without any explicit call.
    /// </summary>
    [InitializeOnLoad]
    internal class ComponentProcessorBootstrap
    {
        private static readonly ComponentProcessor editorProcessor;

        static ComponentProcessorBootstrap()
        {
            editorProcessor = new ComponentProcessor();
            ComponentUtility.editorProcessor = editorProcessor;
        }
    }

    /// <summary>
    /// Component addition and destruction go through Undo rather than AddComponent or
    /// DestroyImmediate, so both can be undone in the editor.
    /// </summary>
    internal sealed class ComponentProcessor : IComponentProcessor
    {
        public Component AddComponent(GameObject gameObject, Type type)
        {
            return Undo.AddComponent(gameObject, type);
        }

        public void Destroy(UnityEngine.Object objectToUndo)
        {
            Undo.DestroyObjectImmediate(objectToUndo);
        }

        #region Undo

        /// <summary>
        /// If a group name was already set, for example through SetCurrentGroupName, it takes
        /// priority over the name passed in, so every record made in that group carries the group's
        /// label; name is used only when the current name is null or empty.
        /// </summary>
        public void RecordObject(UnityEngine.Object objectToUndo, string name)
        {
            var currentGroupName = Undo.GetCurrentGroupName();
            if (string.IsNullOrEmpty(currentGroupName) == true)
            {
                currentGroupName = name;
            }
            Undo.RecordObject(objectToUndo, currentGroupName);
        }

        public void RegisterCreatedObjectUndo(UnityEngine.Object objectToUndo, string name)
        {
            var currentGroupName = Undo.GetCurrentGroupName();
            if (string.IsNullOrEmpty(currentGroupName) == true)
            {
                currentGroupName = name;
            }
            Undo.RegisterCreatedObjectUndo(objectToUndo, currentGroupName);
        }

        public void RegisterCompleteObjectUndo(UnityEngine.Object objectToUndo, string name)
        {
            var currentGroupName = Undo.GetCurrentGroupName();
            if (string.IsNullOrEmpty(currentGroupName) == true)
            {
                currentGroupName = name;
            }
            Undo.RegisterCompleteObjectUndo(objectToUndo, currentGroupName);
        }

        /// <summary>
        /// Same naming rule as the single-object overload, but one full-state record covers the
        /// whole array.
        /// </summary>
        public void RegisterCompleteObjectsUndo(UnityEngine.Object[] objectsToUndo, string name)
        {
            var currentGroupName = Undo.GetCurrentGroupName();
            if (string.IsNullOrEmpty(currentGroupName) == true)
            {
                currentGroupName = name;
            }
            Undo.RegisterCompleteObjectUndo(objectsToUndo, currentGroupName);
        }

        #endregion Undo

        public void AddObjectToAsset(UnityEngine.Object objectToAdd, UnityEngine.Object assetObject)
        {
            AssetDatabase.AddObjectToAsset(objectToAdd, assetObject);
        }

        public void SetDirty(UnityEngine.Object obj)
        {
            EditorUtility.SetDirty(obj);
        }

        public void SetSelectedWireframeHidden(Renderer renderer, bool enabled)
        {
            // enabled true hides the selection outline; false shows the selected renderer as
            // wireframe.
            EditorUtility.SetSelectedRenderState(renderer, enabled ? EditorSelectedRenderState.Hidden : EditorSelectedRenderState.Wireframe);
        }

        public void CopyMap(Map source)
        {
            Clipboard.CopyMap(source);
        }

        public void PasteMapValues(Map map)
        {
            Clipboard.PasteMapValues(map);
        }

        public bool ValidatePasteMapValues()
        {
            // Paste is offered only when the clipboard holds a map.
            return Clipboard.hasMap;
        }

        #region Undo Group

        public void IncrementCurrentGroup()
        {
            Undo.IncrementCurrentGroup();
        }

        public void SetCurrentGroupName(string name)
        {
            Undo.SetCurrentGroupName(name);
        }

        public int GetCurrentGroup()
        {
            return Undo.GetCurrentGroup();
        }

        /// <summary>
        /// Merges every undo operation recorded since groupIndex, usually a value from
        /// GetCurrentGroup, into a single undo step.
        /// </summary>
        public void CollapseUndoOperations(int groupIndex)
        {
            Undo.CollapseUndoOperations(groupIndex);
        }

        #endregion Undo Group

        #region 遅延呼び出し

        /// <summary>
        /// Callbacks added before the pending delay callback fires join one multicast batch;
        /// _isDelayCall ensures Callback is subscribed to EditorApplication.delayCall only once per
        /// batch. Adding the same delegate twice makes it run twice.
        /// </summary>
        public void DelayCall(ComponentUtility.DelayCallBack delayCall)
        {
            _delayCall += delayCall;
            if (_isDelayCall == false)
            {
                EditorApplication.delayCall += Callback;
                _isDelayCall = true;
            }
        }

        #endregion

        #region プレイヤーループ遅延呼び出し

        private event ComponentUtility.DelayCallBack _delayCall = null;
        private bool _isDelayCall = false;

        /// <summary>
        /// The batch is taken and the flag cleared before any callback runs, so a callback that
        /// calls DelayCall again starts a new batch and schedules a fresh Callback instead of being
        /// lost or run in this pass.
        /// </summary>
        private void Callback()
        {
            var delayCall = _delayCall;
            _delayCall = null;

            _isDelayCall = false;

            if (delayCall != null)
            {
                delayCall();
            }
        }

        #endregion

        public void QueuePlayerLoopUpdate()
        {
            EditorApplication.QueuePlayerLoopUpdate();
        }
    }
}
