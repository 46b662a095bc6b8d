// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
namespace UnityEngine
{
    public sealed class Event
    {
        static Event s_Current;

        // The event of the pass under way; with none sent, a Repaint is assumed.
        public static Event current
        {
            get { return s_Current ?? new Event { type = EventType.Repaint }; }
            set { s_Current = value; }
        }

        Vector2 m_MousePosition;

        public EventType type;
        public int button;
        public int clickCount;
        public KeyCode keyCode;
        public string commandName = "";
        public EventModifiers modifiers;

        public Event() { }

        public Event(Event other)
        {
            type = other.type;
            m_MousePosition = other.m_MousePosition;
            button = other.button;
            clickCount = other.clickCount;
            keyCode = other.keyCode;
            commandName = other.commandName;
            modifiers = other.modifiers;
        }

        // Read inside GUI groups and scroll views, the position of the current event is local to them.
        public Vector2 mousePosition
        {
            get { return this == s_Current ? m_MousePosition - GUIClip.offset : m_MousePosition; }
            set { m_MousePosition = this == s_Current ? value + GUIClip.offset : value; }
        }

        public bool shift { get { return Has(EventModifiers.Shift); } set { Set(EventModifiers.Shift, value); } }
        public bool control { get { return Has(EventModifiers.Control); } set { Set(EventModifiers.Control, value); } }
        public bool command { get { return Has(EventModifiers.Command); } }

        bool Has(EventModifiers m) { return (modifiers & m) != 0; }
        void Set(EventModifiers m, bool on) { modifiers = on ? modifiers | m : modifiers & ~m; }

        public void Use() { type = EventType.Used; }

        // While a control holds the mouse (hotControl), mouse events reach only it.
        public EventType GetTypeForControl(int controlID)
        {
            switch (type)
            {
                case EventType.MouseDown:
                case EventType.MouseUp:
                case EventType.MouseMove:
                case EventType.MouseDrag:
                    if (GUIUtility.hotControl != 0 && GUIUtility.hotControl != controlID)
                        return EventType.Ignore;
                    break;
                case EventType.KeyDown:
                    if (GUIUtility.keyboardControl != 0 && GUIUtility.keyboardControl != controlID)
                        return EventType.Ignore;
                    break;
            }
            return type;
        }
    }
}
