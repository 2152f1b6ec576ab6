// Stand-in for Unity: Input (keys, mouse, axes, touches; on a phone the pointer is a touch), with setters for the host; edges are per frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static HashSet<KeyCode> downNow = new HashSet<KeyCode>(), upNow = new HashSet<KeyCode>();
        static HashSet<KeyCode> downNext = new HashSet<KeyCode>(), upNext = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static string typedNext = "";
        static Vector3 mousePos, lastMousePos, mouseDelta;
        static Touch[] touchList = new Touch[0];

        public static Vector3 mousePosition => mousePos;
        public static string inputString { get; private set; } = "";
        public static bool anyKey => held.Count > 0;
        public static bool anyKeyDown => downNow.Count > 0;
        public static int touchCount => Touches().Length;
        public static Touch[] touches => (Touch[])Touches().Clone();
        public static Touch GetTouch(int index) => Touches()[index];

        // On the phone player the pointer is a finger: while the host sets no touches, the left button held (or let go
        // this frame) is touch 0 at the pointer.
        static Touch[] Touches()
        {
            bool phone = Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
            if (touchList.Length > 0 || !phone || !(GetMouseButton(0) || GetMouseButtonUp(0))) return touchList;
            TouchPhase phase = GetMouseButtonDown(0) ? TouchPhase.Began : GetMouseButtonUp(0) ? TouchPhase.Ended
                : mouseDelta != Vector3.zero ? TouchPhase.Moved : TouchPhase.Stationary;
            return new[] { new Touch { fingerId = 0, position = mousePos, phase = phase } };
        }

        // Host side: the state that the next frame sees.
        public static void SetKey(KeyCode key, bool down)
        {
            if (down == held.Contains(key)) return;
            if (down) { held.Add(key); downNext.Add(key); }
            else { held.Remove(key); upNext.Add(key); }
        }
        public static void SetMouseButton(int button, bool down) => SetKey(KeyCode.Mouse0 + button, down);
        public static void SetMousePosition(Vector3 position) => mousePos = position;
        public static void SetAxis(string axisName, float value) { if (float.IsNaN(value)) axes.Remove(axisName); else axes[axisName] = value; }
        public static void SetTouches(params Touch[] list) => touchList = list ?? new Touch[0];
        public static void AddInputString(string text) => typedNext += text;

        internal static void BeginFrame()
        {
            downNow = downNext; upNow = upNext;
            downNext = new HashSet<KeyCode>(); upNext = new HashSet<KeyCode>();
            inputString = typedNext; typedNext = "";
            mouseDelta = mousePos - lastMousePos; lastMousePos = mousePos;
        }
        internal static void ResetAll()
        {
            held.Clear(); downNow.Clear(); upNow.Clear(); downNext.Clear(); upNext.Clear(); axes.Clear();
            typedNext = inputString = ""; mousePos = lastMousePos = mouseDelta = Vector3.zero; touchList = new Touch[0];
        }

        public static bool GetKey(KeyCode key) => key == KeyCode.AnyKey ? anyKey : held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => key == KeyCode.AnyKey ? anyKeyDown : downNow.Contains(key);
        public static bool GetKeyUp(KeyCode key) => key == KeyCode.AnyKey ? upNow.Count > 0 : upNow.Contains(key);
        public static bool GetKey(string name) => GetKey(KeyFromName(name));
        public static bool GetKeyDown(string name) => GetKeyDown(KeyFromName(name));
        public static bool GetKeyUp(string name) => GetKeyUp(KeyFromName(name));
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        // Unity's default axes, with no smoothing; a value set by the host wins.
        public static float GetAxis(string axisName) => GetAxisRaw(axisName);
        public static float GetAxisRaw(string axisName)
        {
            if (axes.TryGetValue(axisName, out var v)) return v;
            switch (axisName)
            {
                case "Horizontal": return Pair(KeyCode.RightArrow, KeyCode.D) - Pair(KeyCode.LeftArrow, KeyCode.A);
                case "Vertical": return Pair(KeyCode.UpArrow, KeyCode.W) - Pair(KeyCode.DownArrow, KeyCode.S);
                case "Mouse X": return mouseDelta.x * 0.1f;
                case "Mouse Y": return mouseDelta.y * 0.1f;
                // An axis name that is neither set by the host nor listed above reads as 0 here,
                // while Unity throws an ArgumentException for an axis that is not set up.
                default: return 0f;
            }
        }
        static float Pair(KeyCode a, KeyCode b) => GetKey(a) || GetKey(b) ? 1f : 0f;

        // Unity's key names ("a", "space", "left shift", "up", "[1]", "mouse 0", …).
        static KeyCode KeyFromName(string name)
        {
            name = name.ToLowerInvariant();
            if (name.Length == 1 && name[0] >= 'a' && name[0] <= 'z') return KeyCode.A + (name[0] - 'a');
            if (name.Length == 1 && name[0] >= '0' && name[0] <= '9') return KeyCode.Alpha0 + (name[0] - '0');
            if (name.Length == 3 && name[0] == '[' && char.IsDigit(name[1])) return KeyCode.Keypad0 + (name[1] - '0');
            if (name.StartsWith("mouse ")) return KeyCode.Mouse0 + int.Parse(name.Substring(6));
            if (name.Length > 1 && name[0] == 'f' && int.TryParse(name.Substring(1), out int f)) return KeyCode.F1 + (f - 1);
            switch (name)
            {
                case "space": return KeyCode.Space;
                case "return": case "enter": return KeyCode.Return;
                case "escape": return KeyCode.Escape;
                case "tab": return KeyCode.Tab;
                case "backspace": return KeyCode.Backspace;
                case "delete": return KeyCode.Delete;
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "left shift": return KeyCode.LeftShift;
                case "right shift": return KeyCode.RightShift;
                case "left ctrl": return KeyCode.LeftControl;
                case "right ctrl": return KeyCode.RightControl;
                case "left alt": return KeyCode.LeftAlt;
                case "right alt": return KeyCode.RightAlt;
                // An unknown key name gives KeyCode.None here, so it reads as never pressed, while
                // Unity throws an ArgumentException for a key name it does not know.
                default: return Enum.TryParse(name, true, out KeyCode k) ? k : KeyCode.None;
            }
        }
    }

}
