// Stand-in for Unity (UnityEditor), written from this project's calls. Not Unity's code.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    // A window is open from Show (or ShowPopup, ShowAsDropDown) until Close.
    // CreateInstance calls OnEnable; Close calls OnDisable and OnDestroy.
    // The host drives it with SendEvent, which runs one GUI pass of OnGUI with that event.
    public class EditorWindow : ScriptableObject
    {
        static readonly List<EditorWindow> s_Open = new List<EditorWindow>();
        static EditorWindow s_Focused;

        internal HostView m_Parent;
        GUIContent m_TitleContent;
        VisualElement m_RootVisualElement;
        Rect m_Position = new Rect(0f, 0f, 400f, 600f);

        public GUIContent titleContent
        {
            get { return m_TitleContent ?? (m_TitleContent = new GUIContent(GetType().Name)); }
            set { m_TitleContent = value; }
        }

        // Where the window sits on the screen; GUI coordinates start at its top-left corner.
        public Rect position
        {
            get { return m_Position; }
            set { m_Position = value; }
        }

        public Vector2 minSize { get; set; }

        public Vector2 maxSize { get; set; }

        public bool wantsMouseMove { get; set; }

        public VisualElement rootVisualElement
        {
            get
            {
                if (m_RootVisualElement == null)
                    m_RootVisualElement = new VisualElement();
                m_RootVisualElement.layout = new Rect(0f, 0f, m_Position.width, m_Position.height);
                return m_RootVisualElement;
            }
        }

        public static EditorWindow focusedWindow
        {
            get { return s_Focused != null ? s_Focused : null; }
        }

        internal static EditorWindow[] openWindows
        {
            get { return s_Open.FindAll(w => w != null).ToArray(); }
        }

        // The open window of the type, or a new one, shown and focused.
        public static EditorWindow GetWindow(Type t)
        {
            EditorWindow window = null;
            foreach (var open in openWindows)
                if (open.GetType() == t)
                    window = open;
            if (window == null)
            {
                window = (EditorWindow)CreateInstance(t);
                window.Show();
            }
            window.Focus();
            return window;
        }

        public static T GetWindow<T>() where T : EditorWindow
        {
            return (T)GetWindow(typeof(T));
        }

        public static T GetWindow<T>(string title) where T : EditorWindow
        {
            var window = GetWindow<T>();
            window.titleContent = new GUIContent(title);
            return window;
        }

        public static T GetWindowWithRect<T>(Rect rect, bool utility, string title) where T : EditorWindow
        {
            var window = GetWindow<T>(title);
            window.position = rect;
            window.minSize = window.maxSize = rect.size;
            return window;
        }

        public void Show()
        {
            Open();
        }

        public void ShowPopup()
        {
            Open();
        }

        public void ShowAsDropDown(Rect buttonRect, Vector2 windowSize)
        {
            position = ShowAsDropDownFitToScreen(buttonRect, windowSize, null);
            ShowPopup();
            Focus();
        }

        // Below the button when it fits on the screen, else above it; kept inside the screen sideways.
        internal Rect ShowAsDropDownFitToScreen(Rect buttonRect, Vector2 windowSize, PopupLocation[] locationPriorityOrder)
        {
            var locations = locationPriorityOrder ?? new[] { PopupLocation.Below, PopupLocation.Above };
            float x = Mathf.Clamp(buttonRect.x, 0f, Mathf.Max(0f, Screen.width - windowSize.x));
            foreach (var location in locations)
            {
                if (location == PopupLocation.Below && buttonRect.yMax + windowSize.y <= Screen.height)
                    return new Rect(x, buttonRect.yMax, windowSize.x, windowSize.y);
                if (location == PopupLocation.Above && buttonRect.y - windowSize.y >= 0f)
                    return new Rect(x, buttonRect.y - windowSize.y, windowSize.x, windowSize.y);
            }
            return new Rect(x, Mathf.Max(0f, Screen.height - windowSize.y), windowSize.x, windowSize.y);
        }

        void Open()
        {
            if (m_Parent == null)
                m_Parent = new HostView(this);
            if (!s_Open.Contains(this))
                s_Open.Add(this);
            Focus();
        }

        public void Close()
        {
            s_Open.Remove(this);
            if (s_Focused == this)
                s_Focused = s_Open.Count > 0 ? s_Open[s_Open.Count - 1] : null;
            DestroyImmediate(this);
        }

        public void Focus()
        {
            s_Focused = this;
        }

        // Drawing is not rebuilt: the next event the host sends makes the pass.
        public void Repaint()
        {
        }

        // Runs one GUI pass of OnGUI with the event as Event.current, inside this window's view.
        // A MouseDown or KeyDown from the host is a new user action: it starts a new undo group.
        // Returns whether the GUI used the event.
        public bool SendEvent(Event e)
        {
            if (m_Parent == null)
                m_Parent = new HostView(this);
            EditorHost.BeginUserEvent(e);
            var previousView = GUIView.current;
            var previousEvent = previousView != null ? Event.current : null;
            GUIView.current = m_Parent;
            Event.current = e;
            try
            {
                GUIHost.BeginPass(position);
                SendMessageMethod(this, "OnGUI");
            }
            catch (ExitGUIException)
            {
                // GUIUtility.ExitGUI ends the pass early, as Unity's view does.
            }
            finally
            {
                GUIView.current = previousView;
                Event.current = previousEvent;
            }
            return e.type == EventType.Used;
        }

        internal static void SendToOpenWindows(string message)
        {
            foreach (var window in openWindows)
                SendMessageMethod(window, message);
        }
    }

    internal enum PopupLocation
    {
        Below,
        Above,
    }

    // The view that shows GUI; current is the one whose GUI pass is running.
    internal class GUIView
    {
        internal static GUIView current;
    }

    // The view that holds an editor window, inside a container window on the screen.
    internal class HostView : GUIView
    {
        internal HostView(EditorWindow actualView)
        {
            this.actualView = actualView;
            window = new ContainerWindow();
        }

        internal EditorWindow actualView { get; }

        internal ContainerWindow window { get; }
    }

    internal class ContainerWindow
    {
        // Set for drop-downs: the window layout does not keep them.
        internal bool m_DontSaveToLayout;
    }
}
