// Stand-in for the Xam.Plugins.Settings package (the phone's app preferences), which no registry here serves.
// Only the members the app calls. The values persist in one JSON file, named by the environment variable
// VALBENO_SETTINGS, else Valbeno/settings.json under the user's local application data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        int GetValueOrDefault(string key, int defaultValue);
        string GetValueOrDefault(string key, string defaultValue);
        DateTime GetValueOrDefault(string key, DateTime defaultValue);
        bool AddOrUpdateValue(string key, int value);
        bool AddOrUpdateValue(string key, string value);
        bool AddOrUpdateValue(string key, DateTime value);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new FileSettings();
    }

    class FileSettings : ISettings
    {
        static readonly object sync = new object();
        static readonly JsonSerializerSettings jsonSettings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };

        /// <summary>
        /// The path is looked up in the environment on every read and write rather than fixed once,
        /// so each new test Phone that sets VALBENO_SETTINGS sends all later reads and writes to
        /// its own file; the real plugin keeps these values in the platform's preferences store,
        /// with no file or environment variable.
        /// </summary>
        static string FilePath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("VALBENO_SETTINGS");
                if (string.IsNullOrWhiteSpace(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Valbeno", "settings.json");
                return path;
            }
        }

        static Dictionary<string, string> Load()
        {
            var path = FilePath;
            if (!File.Exists(path))
                return new Dictionary<string, string>();
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path), jsonSettings) ?? new Dictionary<string, string>();
        }

        static string Get(string key)
        {
            lock (sync)
            {
                return Load().TryGetValue(key, out var value) ? value : null;
            }
        }

        static bool Set(string key, string value)
        {
            lock (sync)
            {
                var values = Load();
                values[key] = value;
                var path = FilePath;
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                File.WriteAllText(path, JsonConvert.SerializeObject(values, Formatting.Indented));
                return true;
            }
        }

        public int GetValueOrDefault(string key, int defaultValue)
        {
            var value = Get(key);
            return value == null ? defaultValue : int.Parse(value, CultureInfo.InvariantCulture);
        }

        public string GetValueOrDefault(string key, string defaultValue)
        {
            return Get(key) ?? defaultValue;
        }

        public DateTime GetValueOrDefault(string key, DateTime defaultValue)
        {
            var value = Get(key);
            return value == null ? defaultValue : DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }

        public bool AddOrUpdateValue(string key, int value)
        {
            return Set(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public bool AddOrUpdateValue(string key, string value)
        {
            return Set(key, value);
        }

        public bool AddOrUpdateValue(string key, DateTime value)
        {
            return Set(key, value.ToString("o", CultureInfo.InvariantCulture));
        }
    }
}
