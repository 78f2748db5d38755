// Stand-in for the Unity engine: Input and KeyCode. The host presses keys with SetKeyDown and sets
// mousePosition; a key pressed is "down" during the next EngineLoop.Frame and cleared after it.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        Space = 32,
        JoystickButton0 = 330,
        JoystickButton1 = 331,
        JoystickButton2 = 332,
        JoystickButton3 = 333,
        JoystickButton4 = 334,
        JoystickButton5 = 335,
        JoystickButton6 = 336,
        JoystickButton7 = 337,
        JoystickButton8 = 338,
        JoystickButton9 = 339
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; set; }

        public static bool GetKeyDown(KeyCode key)
        {
            return _down.Contains(key);
        }

        public static void SetKeyDown(KeyCode key)
        {
            _down.Add(key);
        }

        internal static void EndFrame()
        {
            _down.Clear();
        }

        internal static void Reset()
        {
            _down.Clear();
            mousePosition = Vector3.zero;
        }
    }
}
