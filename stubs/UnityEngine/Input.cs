// Stand-in for Unity's Input: the keys that EngineRunner.PressKey holds down for one frame, and the
// mouse that EngineRunner.SetMouse moves and presses (button 0). There are no touches.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        internal static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
        internal static bool MouseHeld;
        internal static bool MouseHeldLastFrame;

        public static Vector3 mousePosition { get; internal set; }

        public static int touchCount { get { return 0; } }

        public static bool GetKeyDown(KeyCode key)
        {
            return KeysDown.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && MouseHeld;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && MouseHeld && !MouseHeldLastFrame;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && !MouseHeld && MouseHeldLastFrame;
        }
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }
}
