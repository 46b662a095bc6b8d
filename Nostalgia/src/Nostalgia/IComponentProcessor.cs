/*
 * Gathers, behind one interface, the operations a caller needs on Unity objects: adding
 * components, destroying objects and recording undo steps. It also covers asset and dirty
 * handling, wireframe visibility, copying and pasting map values, undo group control, delayed
 * calls and queued player-loop updates. Code that takes an IComponentProcessor can therefore run
 * with whatever implementation is supplied.
 */
using System;
using UnityEngine;

namespace Nostalgia
{
	public interface IComponentProcessor
	{
		Component AddComponent(GameObject gameObject, Type type);

		void Destroy(UnityEngine.Object objectToUndo);

		void RecordObject(UnityEngine.Object objectToUndo, string name);

		void RegisterCreatedObjectUndo(UnityEngine.Object objectToUndo, string name);

		void RegisterCompleteObjectUndo(UnityEngine.Object objectToUndo, string name);

		void RegisterCompleteObjectsUndo(UnityEngine.Object[] objectsToUndo, string name);

		void AddObjectToAsset(UnityEngine.Object objectToAdd, UnityEngine.Object assetObject);

		void SetDirty(UnityEngine.Object obj);

		void SetSelectedWireframeHidden(Renderer renderer, bool enabled);

		void CopyMap(Map source);

		void PasteMapValues(Map map);

		bool ValidatePasteMapValues();

		void IncrementCurrentGroup();

		void SetCurrentGroupName(string name);

		int GetCurrentGroup();

		void CollapseUndoOperations(int groupIndex);

		void DelayCall(ComponentUtility.DelayCallBack delayCall);

		void QueuePlayerLoopUpdate();
	}
}
