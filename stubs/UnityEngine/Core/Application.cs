// Stand-in for Unity: Application (paths inside one data folder that the host sets, platform (a setting), version, Quit; OpenURL prints the address).
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public static class Application
    {
        static string dataFolder;

        // Stand-in's own: the one folder that holds dataPath, persistentDataPath, streamingAssetsPath and temporaryCachePath.
        public static void SetDataFolder(string path)
        {
            dataFolder = Path.GetFullPath(path);
            Directory.CreateDirectory(dataFolder);
            PlayerPrefs.Unload();
        }
        internal static string DataFolder
        {
            get
            {
                if (dataFolder == null) SetDataFolder(Path.Combine(AppContext.BaseDirectory, "Data"));
                return dataFolder;
            }
        }
        static string Sub(string name) { var p = Path.Combine(DataFolder, name); Directory.CreateDirectory(p); return p.Replace('\\', '/'); }

        // Stand-in's own: the folder that Resources.Load reads views and art from.
        public static string resourcesPath { get => resources ?? Path.Combine(AppContext.BaseDirectory, "Resources"); set { resources = value; Resources.ClearCache(); } }
        static string resources;

        public static string dataPath => DataFolder.Replace('\\', '/');
        public static string persistentDataPath => Sub("Persistent");
        public static string streamingAssetsPath => Sub("StreamingAssets");
        public static string temporaryCachePath => Sub("Temp");

        // The player's platform: this machine's desktop player unless the host sets another (e.g. Android, the phone player).
        public static RuntimePlatform platform { get; set; } =
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsPlayer :
            RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static string version { get; set; } = "1.0";

        // Nothing is opened: the address the player would open goes to standard output.
        public static void OpenURL(string url) { Console.WriteLine("open url: " + url); }

        // Stand-in's own: set by Quit (after OnApplicationQuit has gone to every active script), read by the host.
        public static bool quitRequested { get; internal set; }
        public static void Quit()
        {
            if (quitRequested) return;
            quitRequested = true;
            foreach (var go in GameObject.All)
                if (go.activeInHierarchy)
                    foreach (var c in go.components.ToArray())
                        if (c is MonoBehaviour && !c.destroyed) Life.CallMessage(c, "OnApplicationQuit", null);
        }

        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void RaiseLog(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);
    }
}
