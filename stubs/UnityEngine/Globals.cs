// Stand-in for the game engine's static services (time, input, logging, application, cursor), attributes and event delegates.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Both give the headless player's frame length, which is the same every frame. In Unity,
        /// deltaTime varies from frame to frame and fixedDeltaTime is a separate step that can be
        /// set.
        /// </summary>
        public static float deltaTime => Headless.Player.FrameTime;
        public static float fixedDeltaTime => Headless.Player.FrameTime;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Application
    {
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static bool isMobilePlatform => false;
    }

    public enum CursorMode
    {
        Auto = 0
    }

    public static class Cursor
    {
        /// <summary>
        /// Empty body: the cursor stays as it is, unlike Unity, which replaces the cursor image
        /// with the given texture.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
        }
    }

    public enum KeyCode
    {
        Space = 32,
        A = 97,
        D = 100,
        S = 115,
        W = 119,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276
    }

    /// <summary>Pointer and keys as set by the headless player; Down/Up are true only in the frame of the change.</summary>
    public static class Input
    {
        // Keys are stored as their KeyCode number, mouse buttons as -1 - button.
        private static readonly HashSet<int> held = new HashSet<int>();
        private static readonly HashSet<int> down = new HashSet<int>();
        private static readonly HashSet<int> up = new HashSet<int>();
        private static readonly List<(int code, bool press)> pending = new List<(int, bool)>();
        private static Vector3 pointer;

        public static Vector3 mousePosition => pointer;
        public static bool GetMouseButton(int button) => held.Contains(-1 - button);
        public static bool GetMouseButtonDown(int button) => down.Contains(-1 - button);
        public static bool GetMouseButtonUp(int button) => up.Contains(-1 - button);
        public static bool GetKey(KeyCode key) => held.Contains((int)key);
        public static bool GetKeyDown(KeyCode key) => down.Contains((int)key);
        public static bool GetKeyUp(KeyCode key) => up.Contains((int)key);

        internal static void SetPointer(float x, float y) => pointer = new Vector3(x, y, 0);
        internal static void Queue(int code, bool press) => pending.Add((code, press));
        internal static int Button(int button) => -1 - button;

        /// <summary>Start of a frame: the queued changes become this frame's edges.</summary>
        internal static void BeginFrame()
        {
            down.Clear();
            up.Clear();
            foreach (var (code, press) in pending)
            {
                if (press && held.Add(code))
                {
                    down.Add(code);
                }
                else if (!press && held.Remove(code))
                {
                    up.Add(code);
                }
            }
            pending.Clear();
        }

        internal static void Clear()
        {
            held.Clear();
            down.Clear();
            up.Clear();
            pending.Clear();
            pointer = Vector3.zero;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    public class ExecuteInEditMode : Attribute
    {
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}
