// Stands in for the Unity engine: keys, mouse and touches, set by the host program or a test through the members marked as the host's.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Ended = 3, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        Backspace = 8, Return = 13, Escape = 27,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C,
        KeypadMinus = 269, KeypadPlus = 270,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public sealed class Gyroscope
    {
        public bool enabled { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>(), _heldLastFrame = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>(), _up = new HashSet<KeyCode>();
        static Touch[] _touches = new Touch[0];
        static readonly Gyroscope _gyro = new Gyroscope();

        public static Vector3 mousePosition { get; private set; }
        public static Gyroscope gyro { get { return _gyro; } }

        public static bool GetKeyDown(KeyCode key) { return _down.Contains(key); }
        public static bool GetMouseButton(int button) { return _held.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return _down.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return _up.Contains(KeyCode.Mouse0 + button); }

        public static int touchCount { get { return _touches.Length; } }
        public static Touch GetTouch(int index) { return _touches[index]; }

        // The host's: a key (or mouse button, KeyCode.Mouse0...) held or released from now on.
        public static void SetKey(KeyCode key, bool held) { if (held) _held.Add(key); else _held.Remove(key); }

        // The host's: the mouse position and whether its left button is held.
        public static void SetMouse(Vector3 position, bool button0)
        {
            mousePosition = position;
            SetKey(KeyCode.Mouse0, button0);
        }

        // The host's: the touches of the frames to come.
        public static void SetTouches(params Touch[] touches) { _touches = touches ?? new Touch[0]; }

        // Called by the loop at the start of each frame: a change seen since the last frame is "down" or "up" for this frame.
        internal static void NewFrame()
        {
            _down.Clear();
            _up.Clear();
            foreach (KeyCode k in _held) if (!_heldLastFrame.Contains(k)) _down.Add(k);
            foreach (KeyCode k in _heldLastFrame) if (!_held.Contains(k)) _up.Add(k);
            _heldLastFrame.Clear();
            _heldLastFrame.UnionWith(_held);
        }

        internal static void Reset()
        {
            _held.Clear(); _heldLastFrame.Clear(); _down.Clear(); _up.Clear();
            _touches = new Touch[0];
            mousePosition = Vector3.zero;
            _gyro.enabled = false;
        }
    }
}
