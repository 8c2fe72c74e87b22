// Stand-in for the Unity engine (not Unity's code): time, input, screen, application, logging,
// PlayerPrefs, system info and the enums the game reads.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform { Android = 11, LinuxPlayer = 13 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8,
        Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17,
        Hungarian = 18, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25,
        Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33,
        Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40,
        ChineseTraditional = 41, Unknown = 42
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get { return inFixed ? fixedDeltaTime : _deltaTime; } }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Fixed at 0.02 with no setter, unlike Unity, where fixedDeltaTime can be set.
        /// </summary>
        public static float fixedDeltaTime { get { return 0.02f; } }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        static float _deltaTime;
        internal static bool inFixed;

        internal static void Reset() { time = unscaledTime = _deltaTime = unscaledDeltaTime = 0; frameCount = 0; timeScale = 1; inFixed = false; }
        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            _deltaTime = dt * timeScale;
            time += _deltaTime;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed sizes here, where Unity reports the actual screen or window in pixels.
        /// </summary>
        public static int width { get { return 720; } }
        public static int height { get { return 1280; } }
    }

    public static class Input
    {
        static Vector2? pending;
        static bool down, held, up;
        static Vector3 position;

        public static Vector3 mousePosition { get { return position; } }
        /// <summary>
        /// Only the left button (0) ever reports input here, unlike Unity, which also reports the
        /// other mouse buttons. A press queued by Press shows as down and held for one frame and as
        /// up in the next.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static bool GetMouseButton(int button) { return button == 0 && held; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }

        internal static void Press(Vector2 p) { pending = p; }
        internal static void Reset() { pending = null; down = held = up = false; position = Vector3.zero; }
        internal static void BeginFrame()
        {
            up = held;
            down = held = false;
            if (pending.HasValue)
            {
                position = pending.Value;
                down = held = true;
                pending = null;
            }
        }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "Stand-in PC"; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
    }

    public class WWW
    {
        public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? string.Empty).Replace("%20", "+"); }
    }

    public static class Application
    {
        static JObject settings;
        internal static bool quitRequested;
        static JObject Settings
        {
            get
            {
                if (settings == null)
                {
                    string path = Path.Combine(AppContext.BaseDirectory, "ProjectSettings.json");
                    settings = File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
                }
                return settings;
            }
        }
        static string Setting(string key, string fallback) { return (string)Settings[key] ?? fallback; }

        public static string productName { get { return Setting("productName", "Game"); } }
        public static string companyName { get { return Setting("companyName", "DefaultCompany"); } }
        public static string identifier { get { return Setting("identifier", "com.company.game"); } }
        public static string version { get { return Setting("version", "1.0"); } }
        /// <summary>
        /// Platform, reachability and language are fixed values here, not read from the machine as
        /// Unity does.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.NotReachable; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", companyName, productName);
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        /// <summary>
        /// Only logs the URL; Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }

        /// <summary>Sends OnApplicationQuit to the live components and saves PlayerPrefs.</summary>
        public static void Quit()
        {
            if (quitRequested) return;
            quitRequested = true;
            foreach (var b in StandIn.Live<MonoBehaviour>()) StandIn.Send(b, "OnApplicationQuit");
            PlayerPrefs.Save();
        }
    }

    public interface ILogger { bool logEnabled { get; set; } }

    public static class Debug
    {
        class Logger : ILogger { public bool logEnabled { get; set; } = true; }
        static readonly Logger logger = new Logger();
        /// <summary>Every line logged, for the tests; nothing is kept when logging is off.</summary>
        public static readonly List<string> lines = new List<string>();
        public static bool echo = Environment.GetEnvironmentVariable("GAME_LOG") != "0";

        public static ILogger unityLogger { get { return logger; } }
        public static void Log(object message) { Write("Log", message); }
        public static void LogWarning(object message) { Write("Warning", message); }
        public static void LogError(object message) { Write("Error", message); }
        public static void LogException(Exception e) { Write("Exception", e); }

        static void Write(string kind, object message)
        {
            if (!logger.logEnabled) return;
            string line = kind + ": " + message;
            lock (lines) lines.Add(line);
            if (echo) Console.Error.WriteLine(line);
        }
    }

    /// <summary>Kept in memory; written to playerprefs.json in persistentDataPath on Save() and on quit.</summary>
    public static class PlayerPrefs
    {
        static JObject data = new JObject();
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        internal static void Load()
        {
            data = File.Exists(FilePath) ? JObject.Parse(File.ReadAllText(FilePath)) : new JObject();
        }

        public static bool HasKey(string key) { return data[key] != null; }
        public static void DeleteKey(string key) { data.Remove(key); }
        public static void DeleteAll() { data = new JObject(); }
        public static void Save() { File.WriteAllText(FilePath, data.ToString()); }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            JToken t = data[key];
            return t != null && t.Type == JTokenType.Integer ? (int)t : defaultValue;
        }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue)
        {
            JToken t = data[key];
            return t != null && (t.Type == JTokenType.Float || t.Type == JTokenType.Integer) ? (float)t : defaultValue;
        }
        public static string GetString(string key) { return GetString(key, string.Empty); }
        public static string GetString(string key, string defaultValue)
        {
            JToken t = data[key];
            return t != null && t.Type == JTokenType.String ? (string)t : defaultValue;
        }
        public static void SetInt(string key, int value) { data[key] = value; }
        public static void SetFloat(string key, float value) { data[key] = new JValue((double)value); }
        public static void SetString(string key, string value) { data[key] = value; }
    }
}

namespace UnityEngine.Profiling
{
    /// <summary>Namespace kept for the game's imports; nothing is profiled.</summary>
    internal static class Profiler { }
}
