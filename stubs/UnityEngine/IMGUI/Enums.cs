// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
using System;

namespace UnityEngine
{
    public enum TextAnchor { UpperCenter, MiddleCenter, MiddleRight, LowerRight }

    public enum FontStyle { Normal, Bold }

    public enum ScaleMode { ScaleToFit }

    public enum FocusType { Passive }

    [Flags]
    public enum EventModifiers { None = 0, Shift = 1, Control = 2, Command = 8 }

    public enum EventType
    {
        MouseDown, MouseUp, MouseMove, MouseDrag, KeyDown, Repaint,
        DragUpdated, DragPerform, Ignore, Used, ValidateCommand, ExecuteCommand
    }

    public enum KeyCode
    {
        None, B, D, G, I, J, L, S, U, LeftBracket, RightBracket, LeftArrow, RightArrow
    }

    // GUIUtility.ExitGUI throws it; whoever runs OnGUI catches it and ends the pass quietly.
    public sealed class ExitGUIException : Exception
    {
    }
}
