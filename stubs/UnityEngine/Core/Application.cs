// Stand-in for Unity's UnityEngine.Application (paths settable by the Player and tests, the Linux player
// platform, Quit ending the Player's loop, the log message event), RuntimePlatform and SystemLanguage.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        private static string dataPathValue;
        private static string persistentDataPathValue;
        private static string streamingAssetsPathValue;

        /// <summary>The Assets folder: set by the Player and tests, else the nearest "Assets" folder above the working directory or the program.</summary>
        public static string dataPath
        {
            get
            {
                if (dataPathValue == null)
                {
                    dataPathValue = FindAssetsFolder();
                }
                return dataPathValue;
            }
        }

        public static string persistentDataPath
        {
            get
            {
                if (persistentDataPathValue == null)
                {
                    string home = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    persistentDataPathValue = Path.Combine(home, "unity3d", companyName, productName);
                }
                Directory.CreateDirectory(persistentDataPathValue);
                return persistentDataPathValue;
            }
        }

        public static string streamingAssetsPath
        {
            get { return streamingAssetsPathValue ?? dataPath + "/StreamingAssets"; }
        }

        public static string temporaryCachePath
        {
            get { return Path.GetTempPath(); }
        }

        public static void SetDataPath(string path)
        {
            dataPathValue = path == null ? null : Path.GetFullPath(path).TrimEnd('/');
        }

        public static void SetPersistentDataPath(string path)
        {
            persistentDataPathValue = path == null ? null : Path.GetFullPath(path).TrimEnd('/');
            PlayerPrefs.Unload();
        }

        public static void SetStreamingAssetsPath(string path)
        {
            streamingAssetsPathValue = path == null ? null : Path.GetFullPath(path).TrimEnd('/');
        }

        private static string FindAssetsFolder()
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                {
                    string candidate = Path.Combine(d.FullName, "Assets");
                    if (Directory.Exists(candidate))
                    {
                        return candidate;
                    }
                }
            }
            return Path.Combine(Directory.GetCurrentDirectory(), "Assets");
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static bool isMobilePlatform
        {
            get { return false; }
        }

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.LinuxPlayer; }
        }

        public static string version { get; set; } = "1.0.0";

        public static string productName { get; set; } = "Game";

        public static string companyName { get; set; } = "DefaultCompany";

        public static string identifier { get; set; } = "";

        public static string unityVersion
        {
            get { return "2018.4.0f1"; }
        }

        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        public static int targetFrameRate { get; set; } = -1;

        public static bool runInBackground { get; set; }

        public static bool isFocused
        {
            // Always true in this stub, whereas Unity reports whether the player window actually
            // has focus.
            get { return true; }
        }

        public static NetworkReachability internetReachability
        {
            // A fixed value in this stub, whereas Unity reports the device's current connection
            // state, which can be NotReachable.
            get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        /// <summary>Raised for each Debug log message (no stack trace is kept).</summary>
        public static event LogCallback logMessageReceived;

        internal static void CallLogMessageReceived(string condition, LogType type)
        {
            if (logMessageReceived != null)
            {
                logMessageReceived(condition, "", type);
            }
        }

        public static void Quit()
        {
            EngineLoop.QuitRequested = true;
        }

        public static void Quit(int exitCode)
        {
            // The exit code is ignored here, whereas Unity passes it to the operating system when
            // the player exits.
            Quit();
        }

        public static void OpenURL(string url)
        {
            // Only logs the URL, whereas Unity hands it to the system to open, for example in the
            // browser.
            Debug.Log("OpenURL: " + url);
        }
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17,
        WSAPlayerX86 = 18,
        WSAPlayerX64 = 19,
        WSAPlayerARM = 20,
        PS4 = 25,
        XboxOne = 27,
        tvOS = 31,
        Switch = 32
    }

    public enum SystemLanguage
    {
        Afrikaans = 0,
        Arabic = 1,
        Basque = 2,
        Belarusian = 3,
        Bulgarian = 4,
        Catalan = 5,
        Chinese = 6,
        Czech = 7,
        Danish = 8,
        Dutch = 9,
        English = 10,
        Estonian = 11,
        Faroese = 12,
        Finnish = 13,
        French = 14,
        German = 15,
        Greek = 16,
        Hebrew = 17,
        Icelandic = 19,
        Indonesian = 20,
        Italian = 21,
        Japanese = 22,
        Korean = 23,
        Latvian = 24,
        Lithuanian = 25,
        Norwegian = 26,
        Polish = 27,
        Portuguese = 28,
        Romanian = 29,
        Russian = 30,
        SerboCroatian = 31,
        Slovak = 32,
        Slovenian = 33,
        Spanish = 34,
        Swedish = 35,
        Thai = 36,
        Turkish = 37,
        Ukrainian = 38,
        Vietnamese = 39,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
        Unknown = 42,
        Hungarian = 18
    }
}
