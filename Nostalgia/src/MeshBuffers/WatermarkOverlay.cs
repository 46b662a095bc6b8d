/*
 * Draws a fixed text label in the lower-right of the screen's safe area from one hidden
 * GameObject, and switches that label to a second message once a player build has run for 120
 * seconds. EnsureInstance creates the object lazily, and only a call to it performs the message
 * switch. ReportErrorOnce logs one error and uses a shared static flag to stay silent afterwards.
 */
using UnityEngine;
using Localization;
using Debug = UnityEngine.Debug;

namespace MeshBuffers
{
    [AddComponentMenu("")]
    internal sealed class WatermarkOverlay : MonoBehaviour
    {
        private static GUIStyle s_Style = null;
        private static WatermarkOverlay s_Instance;
        private static bool s_IsWarning = false;
        private static string s_Message = StringTable.GetString94();

        public static bool IsTimeLimitReached()
        {
            // The editor never reaches the limit. Real time since startup is used, so pausing or
            // changing the time scale does not delay it.
            return !Application.isEditor && Time.realtimeSinceStartup >= 120;
        }

        public static void EnsureInstance()
        {
            if (s_Instance == null)
            {
                var go = new GameObject(StringTable.GetString91(), typeof(WatermarkOverlay));
                go.hideFlags |= HideFlags.HideInHierarchy;
                s_Instance = go.GetComponent<WatermarkOverlay>();
            }
            // The message is swapped only here, so the first label stays until EnsureInstance runs
            // again after the 120 seconds have passed.
            if (IsTimeLimitReached())
            {
                s_Message = StringTable.GetString92();
            }
        }

        public static void ReportErrorOnce()
        {
            if (!s_IsWarning)
            {
                Debug.LogError(StringTable.GetString93());
                s_IsWarning = true;
            }
        }

        void OnGUI()
        {
            // The style is built lazily on the first OnGUI because GUI.skin is only valid inside
            // GUI calls. It is then reused for every later frame.
            if (s_Style == null)
            {
                s_Style = new GUIStyle(GUI.skin.label);
                s_Style.fontSize = 40;
                s_Style.alignment = TextAnchor.LowerRight;
                s_Style.fontStyle = FontStyle.Bold;
                s_Style.padding = new RectOffset(20, 20, 5, 5);
                s_Style.normal.textColor = new Color(1, 1, 1, 0.8f);
            }
            GUI.Label(Screen.safeArea, s_Message, s_Style);
        }
    }
}
