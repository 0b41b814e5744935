// Stand-in for the Unity engine, written for this project: Application (paths, platform, Quit, OpenURL, LoadLevel, log event).
using System;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsPlayer = 2,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public enum LogType
    {
        Error = 0,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public sealed class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        private static string dataPathValue;
        private static string persistentDataPathValue;
        internal static string loadedLevelNameValue = "";
        internal static bool quitRequested;

        public static event LogCallback logMessageReceived;

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback handler = logMessageReceived;
            if (handler != null) handler(condition, stackTrace, type);
        }

        // The setter is part of the host interface of the stand-in (Unity has none).
        public static string dataPath
        {
            get
            {
                return dataPathValue;
            }
            set { dataPathValue = value == null ? null : value.Replace('\\', '/').TrimEnd('/'); }
        }

        // The setter is part of the host interface of the stand-in.
        public static string persistentDataPath
        {
            get
            {
                return persistentDataPathValue;
            }
            set { persistentDataPathValue = value == null ? null : value.Replace('\\', '/').TrimEnd('/'); }
        }

        public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }

        public static bool isEditor { get { return false; } }

        public static bool isPlaying { get { return true; } }

        public static RuntimePlatform platform
        {
            get
            {
                if (OperatingSystem.IsWindows()) return RuntimePlatform.WindowsPlayer;
                if (OperatingSystem.IsMacOS()) return RuntimePlatform.OSXPlayer;
                return RuntimePlatform.LinuxPlayer;
            }
        }

        // The host ends its loop when Engine.QuitRequested is set; OnApplicationQuit is sent at the end of the frame.
        public static void Quit()
        {
            quitRequested = true;
        }

        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }

        public static string loadedLevelName { get { return loadedLevelNameValue; } }

        // Takes effect at the end of the current frame (Unity 4 loads on the next frame).
        public static void LoadLevel(string name)
        {
            Scene.pendingLevel = name;
        }

        internal static void Reset()
        {
            dataPathValue = null;
            persistentDataPathValue = null;
            loadedLevelNameValue = "";
            quitRequested = false;
            logMessageReceived = null;
        }
    }
}
