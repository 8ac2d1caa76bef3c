// Stand-in for Unity's Application, Debug and PlayerPrefs (an Android-like player, log to standard output, preferences in a JSON file), plus the UnityEngine.EventSystems/UI namespaces that src imports.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, Android = 11 }
    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }
    public enum LogType { Error, Assert, Warning, Log, Exception }
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish,
        French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish,
        Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese,
        ChineseSimplified, ChineseTraditional, Unknown,
    }

    public delegate void LogCallback(string condition, string stackTrace, LogType type);

    public static class Application
    {
        public static event LogCallback logMessageReceived;
        /// <summary>
        /// The platform is always reported as Android in this stub, unlike Unity, which reports the
        /// platform the player actually runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static int targetFrameRate { get; set; } = -1;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static SystemLanguage systemLanguage =>
            Enum.TryParse(Environment.GetEnvironmentVariable("STUB_LANGUAGE"), true, out SystemLanguage l) ? l : SystemLanguage.English;

        /// <summary>
        /// Quit only logs and sets EngineLoop.QuitRequested in this stub, whereas Unity's
        /// Application.Quit shuts the running player down.
        /// </summary>
        public static void Quit()
        {
            Debug.Log("[Application] Quit");
            EngineLoop.QuitRequested = true;
        }
        /// <summary>
        /// OpenURL only writes the address to the log here; Unity hands the URL to the system to
        /// open.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("[Application] OpenURL " + url);

        static bool s_InCallback;
        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback cb = logMessageReceived;
            if (cb == null || s_InCallback) return;
            s_InCallback = true;
            try { cb(condition, stackTrace, type); }
            catch (Exception e) { Console.WriteLine("Exception in log callback: " + e); }
            finally { s_InCallback = false; }
        }
        internal static bool HasLogListeners => logMessageReceived != null;
    }

    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception exception)
        {
            string cond = exception.GetType().Name + ": " + exception.Message;
            Console.WriteLine("[Exception] " + exception);
            Application.RaiseLog(cond, exception.StackTrace ?? "", LogType.Exception);
        }

        static void Write(LogType type, object message)
        {
            string text = message?.ToString() ?? "Null";
            Console.WriteLine(type == LogType.Log ? text : "[" + type + "] " + text);
            if (Application.HasLogListeners) Application.RaiseLog(text, new StackTrace(2, false).ToString(), type);
        }
    }

    public static class PlayerPrefs
    {
        internal static Dictionary<string, object> s_Data;

        static string FilePath => Environment.GetEnvironmentVariable("STUB_PLAYERPREFS") is string p && p.Length > 0 ? p : Path.Combine(Environment.CurrentDirectory, "playerprefs.json");

        static Dictionary<string, object> Data
        {
            get
            {
                if (s_Data != null) return s_Data;
                s_Data = new Dictionary<string, object>();
                if (!File.Exists(FilePath)) return s_Data;
                using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FilePath));
                foreach (JsonProperty section in doc.RootElement.EnumerateObject())
                    foreach (JsonProperty p in section.Value.EnumerateObject())
                        s_Data[p.Name] = section.Name == "int" ? p.Value.GetInt32() : section.Name == "float" ? p.Value.GetSingle() : (object)p.Value.GetString();
                return s_Data;
            }
        }

        static T Get<T>(string key, T defaultValue) => Data.TryGetValue(key, out object v) && v is T t ? t : defaultValue;
        /// <summary>
        /// Set writes the whole JSON file after every change, whereas Unity keeps preferences in
        /// memory and writes them to disk on quit or when Save is called.
        /// </summary>
        static void Set(string key, object value)
        {
            Data[key] = value;
            Save();
        }

        public static int GetInt(string key) => Get(key, 0);
        public static int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        public static string GetString(string key) => Get(key, "");
        public static string GetString(string key, string defaultValue) => Get(key, defaultValue);
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");

        public static void Save()
        {
            var sections = new Dictionary<string, Dictionary<string, object>>
            {
                ["int"] = new Dictionary<string, object>(), ["float"] = new Dictionary<string, object>(), ["string"] = new Dictionary<string, object>(),
            };
            foreach (KeyValuePair<string, object> kv in Data)
                sections[kv.Value is int ? "int" : kv.Value is float ? "float" : "string"][kv.Key] = kv.Value;
            string dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
            Directory.CreateDirectory(dir);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(sections));
        }
    }
}

namespace UnityEngine.EventSystems
{
    internal class EventSystemNamespace { }
}

namespace UnityEngine.UI
{
    internal class UINamespace { }
}
