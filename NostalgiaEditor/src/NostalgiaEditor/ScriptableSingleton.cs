namespace NostalgiaEditor
{
    using UnityEngine;

    // This class is used to create a ScriptableObject singleton: an object that
    // follows the singleton pattern, is unique to the project and is automatically
    // found or created when needed.
    //
    // Derive from this class, then use it via
    //     public class EditorFoobar : ScriptableSingleton<EditorFoobar>
    // and one single instance of EditorFoobar will be automatically available
    // via EditorFoobar.instance.
    public class ScriptableSingleton<T> : ScriptableObject
        where T : UnityEngine.ScriptableObject
    {
        public static T instance
        {
            get
            {
                // Unity's == treats a destroyed object as null, and statics are cleared on domain
                // reload, so an already loaded instance is looked up first. If several exist, the
                // first found is used.
                if (m_Instance == null)
                {
                    T[] results = Resources.FindObjectsOfTypeAll<T>();
                    if (results.Length > 0)
                    {
                        m_Instance = results[0];
                    }
                }
                if (m_Instance == null)
                {
                    m_Instance          = CreateInstance<T>();
                    // HideAndDontSave keeps the instance out of saved scenes and stops scene
                    // unloads from destroying it.
                    m_Instance.hideFlags = HideFlags.HideAndDontSave | HideFlags.HideInInspector;
                }
                return m_Instance;
            }
        }

        private static T m_Instance = null;
    }
}
