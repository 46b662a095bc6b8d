/*
 * Routes component creation, destruction and editor bookkeeping calls either to the pluggable
 * processor in editorProcessor or to plain Unity calls. Most methods forward only when running in
 * the editor, the inEditor flag is set and a processor is assigned. Otherwise they fall back to
 * GameObject methods or do nothing. InEditorScope raises inEditor for the span of a using block
 * and restores the prior value when closed, so nested scopes unwind correctly.
 */
using System;
using UnityEngine;

namespace Nostalgia
{
	public static class ComponentUtility
	{
		public static IComponentProcessor editorProcessor = null;
		public static bool inEditor;

		public static Component AddComponent (GameObject gameObject, Type type)
		{
			// All three conditions must hold to forward; in a built player this always goes
			// straight to GameObject.AddComponent.
			if (Application.isEditor && inEditor && editorProcessor != null)
				return editorProcessor.AddComponent(gameObject, type);
			return gameObject.AddComponent(type);
		}

        public static T AddComponent<T>(GameObject gameObject) where T : Component
        {
            // The as cast yields null if the processor returns a component that is not a T.
            return AddComponent(gameObject, typeof(T)) as T;
        }


		public static void Destroy (UnityEngine.Object objectToUndo)
		{
			if (Application.isEditor && inEditor && editorProcessor != null) {
				editorProcessor.Destroy(objectToUndo);
			} else {
				// Outside play mode in the editor, deferred Destroy cannot be used, so the
				// immediate form is taken instead.
				if (Application.isEditor && !Application.isPlaying) {
					GameObject.DestroyImmediate (objectToUndo);
				} else {
					GameObject.Destroy (objectToUndo);
				}
			}
		}

		public static void DestroyImmediate (UnityEngine.Object objectToUndo)
		{
			// Never consults editorProcessor; in a built player it always defers, and in the
			// editor it destroys immediately when inEditor is set or play mode is off.
			if (Application.isEditor ? (inEditor || !Application.isPlaying) : false) {
				GameObject.DestroyImmediate (objectToUndo);
			} else {
				GameObject.Destroy (objectToUndo);
			}
		}
			
		public static void RecordObject (UnityEngine.Object objectToUndo, string name)
		{
			if (Application.isEditor && inEditor && editorProcessor != null) {
				editorProcessor.RecordObject (objectToUndo, name);
			}
		}

		public static void RegisterCreatedObjectUndo(UnityEngine.Object objectToUndo, string name)
		{
			if (Application.isEditor && inEditor && editorProcessor != null) {
				editorProcessor.RegisterCreatedObjectUndo (objectToUndo, name);
			}
		}

		public static void RegisterCompleteObjectUndo (UnityEngine.Object objectToUndo, string name)
		{
			if (Application.isEditor && inEditor && editorProcessor != null) {
				editorProcessor.RegisterCompleteObjectUndo (objectToUndo, name);
			}
		}

		public static void RegisterCompleteObjectsUndo(UnityEngine.Object[] objectsToUndo, string name)
		{
			if (Application.isEditor && inEditor && editorProcessor != null) {
				editorProcessor.RegisterCompleteObjectsUndo (objectsToUndo, name);
			}
		}
		public static void AddObjectToAsset (UnityEngine.Object objectToAdd, UnityEngine.Object assetObject)
		{
			if (Application.isEditor && inEditor && editorProcessor != null) {
				editorProcessor.AddObjectToAsset (objectToAdd, assetObject);
			}
		}

		public static void SetDirty (UnityEngine.Object obj)
		{
			// Unlike the undo helpers this ignores inEditor, and Unity's overloaded null check
			// also skips destroyed objects.
			if (Application.isEditor && editorProcessor != null && obj != null) {
				editorProcessor.SetDirty (obj);
			}
		}
			
		public static void SetSelectedWireframeHidden (Renderer renderer, bool enabled)
		{
			// Forwards whenever a processor is assigned, even outside the editor or without
			// inEditor.
			if (editorProcessor != null)
				editorProcessor.SetSelectedWireframeHidden (renderer, enabled);
		}
			
		public sealed class InEditorScope : GUI.Scope
		{
			bool previousInEditor;
			public InEditorScope ()
			{    
				previousInEditor = inEditor;
				inEditor = true;
			}

			protected override void CloseScope ()
			{
				inEditor = previousInEditor;
			}
		}

		public static void CopyMap(Map source)
		{
			if (editorProcessor != null)
				editorProcessor.CopyMap(source);
		}

		public static bool ValidatePasteMapValues()
		{
			// Without a processor, pasting is reported as not possible.
			return (editorProcessor != null) ? editorProcessor.ValidatePasteMapValues() : false;
		}

		public static void PasteMapValues(Map map)
		{
			if (editorProcessor != null)
				editorProcessor.PasteMapValues(map);
		}

		/// <summary>
		/// Only live MonoBehaviour or ScriptableObject instances pass; Unity's == treats destroyed
		/// objects as null.
		/// </summary>
		public static bool IsValidObject(UnityEngine.Object obj)
		{
			if (obj == null)
				return false;
			if (obj is MonoBehaviour)
				return true;
			if (obj is ScriptableObject)
				return true;

			return false;
		}

		public static bool IsExistObject(UnityEngine.Object obj)
		{
			// Casting to object bypasses Unity's overloaded null, so a destroyed reference still
			// counts while its instance ID is nonzero.
			return (object)obj != null && obj.GetInstanceID() != 0;
		}

		public static bool IsMissingObject(UnityEngine.Object obj)
		{
			// True for a reference that exists but fails IsValidObject, such as a destroyed
			// MonoBehaviour or a live GameObject.
			return !IsValidObject(obj) && IsExistObject(obj);
		}

		public delegate void DelayCallBack();

		public static void IncrementCurrentGroup()
		{
			if (editorProcessor != null)
				editorProcessor.IncrementCurrentGroup();
		}
			
		public static void SetCurrentGroupName(string name)
		{
			if (editorProcessor != null)
				editorProcessor.SetCurrentGroupName(name);
		}

		public static int GetCurrentGroup()
		{
			if (editorProcessor != null)
				return editorProcessor.GetCurrentGroup ();
			// Returns 0 when no processor is assigned.
			return 0;
		}

		public static void CollapseUndoOperations(int groupIndex)
		{
			if (editorProcessor != null)
				editorProcessor.CollapseUndoOperations(groupIndex);
		}
			
		public static void DelayCall(DelayCallBack delayCall)
		{
			// Skips the Application.isEditor check; without deferral the callback runs
			// synchronously before this returns.
			if (inEditor && editorProcessor != null)
				editorProcessor.DelayCall(delayCall);
			else
				delayCall();
		}

		public static void QueuePlayerLoopUpdate()
		{
			if (editorProcessor != null)
				editorProcessor.QueuePlayerLoopUpdate();
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public sealed class DontMoveAttribute : Attribute
	{
		/// <summary>
		/// Stored only; nothing here reads it.
		/// </summary>
		public readonly bool dontMoveGameObject;
		public DontMoveAttribute (bool dontMoveGameObject)
		{
			this.dontMoveGameObject = dontMoveGameObject;
		}
	}
}
