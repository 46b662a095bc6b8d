// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        private bool m_Enabled = true;
        private bool m_Awoken;
        private bool m_EnabledSent;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                    return;
                m_Enabled = value;
                // Setting enabled on a destroyed behaviour only stores the value in this stub,
                // while Unity throws a MissingReferenceException.
                if (!isDestroyed)
                    RefreshState(gameObject.activeInHierarchy);
            }
        }

        public bool isActiveAndEnabled { get { return m_EnabledSent; } }

        // Awake once when first active, then OnEnable/OnDisable as active && enabled changes.
        internal void RefreshState(bool activeInHierarchy)
        {
            if (activeInHierarchy && !m_Awoken)
            {
                m_Awoken = true;
                SendBehaviourMessage("Awake");
                if (isDestroyed)
                    return;
            }
            bool on = activeInHierarchy && m_Enabled;
            if (on == m_EnabledSent)
                return;
            m_EnabledSent = on;
            SendBehaviourMessage(on ? "OnEnable" : "OnDisable");
        }

        internal void SendDisable()
        {
            if (!m_EnabledSent)
                return;
            m_EnabledSent = false;
            SendBehaviourMessage("OnDisable");
        }

        internal void SendDestroy()
        {
            if (m_Awoken)
                SendBehaviourMessage("OnDestroy");
        }

        // Script messages only reach MonoBehaviours; in the editor outside play mode only [ExecuteInEditMode] ones.
        internal void SendBehaviourMessage(string methodName)
        {
            if (!(this is MonoBehaviour))
                return;
            if (Application.isEditor && !Application.isPlaying && !GetType().IsDefined(typeof(ExecuteInEditMode), true))
                return;
            SendMessageMethod(this, methodName);
        }
    }
}
