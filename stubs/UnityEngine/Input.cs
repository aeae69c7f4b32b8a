// Stand-in for the Unity engine's Input: state that the start or a test sets (engine host, not rebuilt).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Space = 32
    }

    public static class Input
    {
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        static readonly Dictionary<KeyCode, bool> s_Keys = new Dictionary<KeyCode, bool>();
        static readonly Dictionary<KeyCode, int> s_KeyChanged = new Dictionary<KeyCode, int>();

        public static Vector3 acceleration { get; private set; }

        public static int touchCount { get; private set; }

        /// <summary>
        /// An axis that was never set gives 0 in this stub, unlike Unity, which throws an
        /// ArgumentException for an axis that is not set up.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            float value;
            return s_Axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        public static bool GetKey(KeyCode key)
        {
            bool down;
            return s_Keys.TryGetValue(key, out down) && down;
        }

        public static bool GetKeyDown(KeyCode key) { return GetKey(key) && ChangedThisFrame(key); }

        static bool ChangedThisFrame(KeyCode key)
        {
            int frame;
            return s_KeyChanged.TryGetValue(key, out frame) && frame == Time.frameCount;
        }

        // Setters for the start and tests. A key change set between frames shows as KeyDown/KeyUp during the next frame.

        public static void SetAxis(string axisName, float value) { s_Axes[axisName] = value; }

        public static void SetKey(KeyCode key, bool down)
        {
            if (GetKey(key) == down) return;
            s_Keys[key] = down;
            s_KeyChanged[key] = Time.frameCount + 1;
        }

        public static void SetAcceleration(Vector3 value) { acceleration = value; }

        public static void SetTouchCount(int count) { touchCount = count; }

        internal static void Clear()
        {
            s_Axes.Clear();
            s_Keys.Clear();
            s_KeyChanged.Clear();
            acceleration = Vector3.zero;
            touchCount = 0;
        }
    }
}
