// Stand-in for the Unity engine (UnityEngine): Debug logging, Application paths and platform,
// and PlayerPrefs kept in a file under the persistent data path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>Logging: one line each to the console.</summary>
    public static class Debug
    {
        /// <summary>Writes the message.</summary>
        public static void Log(object message) => Console.Out.WriteLine(message);

        /// <summary>Writes "Warning: " and the message.</summary>
        public static void LogWarning(object message) => Console.Out.WriteLine("Warning: " + message);

        /// <summary>Writes "Error: " and the message.</summary>
        public static void LogError(object message) => Console.Out.WriteLine("Error: " + message);

        /// <summary>Log with string.Format.</summary>
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));

        /// <summary>LogWarning with string.Format.</summary>
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));

        /// <summary>LogError with string.Format.</summary>
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));

        /// <summary>Writes "Error: " and the exception's type and message.</summary>
        public static void LogException(Exception exception) => LogError(exception.GetType().FullName + ": " + exception.Message);
    }

    /// <summary>Platforms the player can run on.</summary>
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
    }

    /// <summary>Languages the operating system can report.</summary>
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English,
        Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian,
        Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian,
        Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified,
        ChineseTraditional, Unknown,
    }

    /// <summary>The application's paths, platform and language; the host sets them.</summary>
    public static class Application
    {
        /// <summary>Folder of the game's data (Resources live under it).</summary>
        public static string dataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Data");

        /// <summary>Folder of the read-only streaming assets.</summary>
        public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Data", "StreamingAssets");

        /// <summary>Writable folder kept across runs.</summary>
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "FennoDor", "persistent");

        /// <summary>The platform the game runs on.</summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

        /// <summary>The operating system's language.</summary>
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
    }

    /// <summary>Key/value preferences kept in a file under Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.json";
        private static readonly object Gate = new object();
        private static Dictionary<string, string> _values;
        private static string _loadedFrom;

        /// <summary>The stored string, or defaultValue if the key is unknown.</summary>
        public static string GetString(string key, string defaultValue)
        {
            lock (Gate)
            {
                return Values.TryGetValue(key, out var value) ? value : defaultValue;
            }
        }

        /// <summary>Stores a string (written to disk by Save).</summary>
        public static void SetString(string key, string value)
        {
            lock (Gate)
            {
                Values[key] = value;
            }
        }

        /// <summary>Removes every key (written to disk by Save).</summary>
        public static void DeleteAll()
        {
            lock (Gate)
            {
                Values.Clear();
            }
        }

        /// <summary>Writes the preferences to their file.</summary>
        public static void Save()
        {
            lock (Gate)
            {
                if (_values == null)
                {
                    return;
                }

                Directory.CreateDirectory(_loadedFrom);
                File.WriteAllText(Path.Combine(_loadedFrom, FileName), JsonSerializer.Serialize(_values));
            }
        }

        /// <summary>The values of the current persistent path, loaded on first use or when the path changed.</summary>
        private static Dictionary<string, string> Values
        {
            get
            {
                var folder = Application.persistentDataPath;
                if (_values == null || _loadedFrom != folder)
                {
                    var file = Path.Combine(folder, FileName);
                    _loadedFrom = folder;
                    _values = File.Exists(file)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))
                        : new Dictionary<string, string>();
                }

                return _values;
            }
        }
    }
}
