// Stand-in for Unity's display settings (UnityEngine.Screen, Resolution, QualitySettings, Cursor): no window,
// only state: a 1920x1080 full-screen display at 60 Hz, the usual quality levels.
using System;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        /// <summary>Includes the refresh rate, as in Unity.</summary>
        public override string ToString() { return string.Format("{0} x {1} @ {2}Hz", width, height, refreshRate); }
    }

    public static class Screen
    {
        private static readonly Resolution[] modes =
        {
            Mode(1024, 768), Mode(1280, 720), Mode(1280, 800), Mode(1366, 768), Mode(1600, 900),
            Mode(1680, 1050), Mode(1920, 1080), Mode(1920, 1200)
        };

        private static Resolution Mode(int w, int h) { return new Resolution { width = w, height = h, refreshRate = 60 }; }

        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;

        /// <summary>The display's own mode (the desktop), whatever the game's window size.</summary>
        public static Resolution currentResolution { get { return Mode(1920, 1080); } }

        /// <summary>The modes the display offers, smallest first.</summary>
        public static Resolution[] resolutions { get { return (Resolution[])modes.Clone(); } }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            Screen.fullScreen = fullscreen;
        }

        internal static void Reset()
        {
            width = 1920;
            height = 1080;
            fullScreen = true;
        }
    }

    public static class QualitySettings
    {
        private static int level = 3;

        public static int GetQualityLevel() { return level; }

        public static void SetQualityLevel(int index) { level = index; }

        internal static void Reset()
        {
            level = 3;
        }
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }

    public enum CursorMode
    {
        Auto
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }

        /// <summary>No pointer is drawn: the image is not kept.</summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
        }

        internal static void Reset()
        {
            lockState = CursorLockMode.None;
        }
    }

    /// <summary>Resets the device and display state of this part of the stand-in on EngineLoop.Reset.</summary>
    internal static class WorldState
    {
#pragma warning disable CA2255
        [ModuleInitializer]
        internal static void Hook()
        {
            EngineLoop.Resetting += Reset;
        }
#pragma warning restore CA2255

        internal static void Reset()
        {
            Input.Reset();
            Screen.Reset();
            QualitySettings.Reset();
            Cursor.Reset();
        }
    }
}
