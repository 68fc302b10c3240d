// Stand-in for Unity's UnityEngine.Input: no real devices; the device events (DeviceEvents, tests) press
// a key or a mouse button for the next frame that runs, compared with Time.frameCount.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly Dictionary<KeyCode, int> keyDownFrame = new Dictionary<KeyCode, int>();
        private static readonly Dictionary<int, int> mouseDownFrame = new Dictionary<int, int>();
        private static Vector3 lastMousePosition;

        /// <summary>Presses key during the next frame that runs.</summary>
        public static void SimulateKeyDown(KeyCode key)
        {
            keyDownFrame[key] = Time.frameCount + 1;
        }

        /// <summary>Presses the mouse button at screenPosition during the next frame that runs; the pointer stays there.</summary>
        public static void SimulateMouseDown(int button, Vector3 screenPosition)
        {
            mouseDownFrame[button] = Time.frameCount + 1;
            lastMousePosition = screenPosition;
        }

        /// <summary>Forgets every press and the pointer position (EngineLoop.Reset).</summary>
        internal static void Reset()
        {
            keyDownFrame.Clear();
            mouseDownFrame.Clear();
            lastMousePosition = Vector3.zero;
        }

        private static bool IsThisFrame(int frame) { return frame == Time.frameCount; }

        public static Vector3 mousePosition { get { return lastMousePosition; } }

        public static Touch[] touches { get { return new Touch[0]; } }

        public static bool GetKeyDown(KeyCode key)
        {
            int frame;
            return keyDownFrame.TryGetValue(key, out frame) && IsThisFrame(frame);
        }

        public static bool GetKey(KeyCode key) { return GetKeyDown(key); }

        public static bool GetKeyUp(KeyCode key)
        {
            int frame;
            return keyDownFrame.TryGetValue(key, out frame) && frame == Time.frameCount - 1;
        }

        public static bool GetMouseButtonDown(int button)
        {
            int frame;
            return mouseDownFrame.TryGetValue(button, out frame) && IsThisFrame(frame);
        }

        public static bool GetMouseButton(int button) { return GetMouseButtonDown(button); }

        public static bool anyKeyDown
        {
            get
            {
                foreach (int frame in keyDownFrame.Values)
                    if (IsThisFrame(frame)) return true;
                foreach (int frame in mouseDownFrame.Values)
                    if (IsThisFrame(frame)) return true;
                return false;
            }
        }

        public static float GetAxis(string axisName) { return 0f; }
    }

    /// <summary>A touch on a touch screen; there is none here.</summary>
    public struct Touch
    {
    }
}
