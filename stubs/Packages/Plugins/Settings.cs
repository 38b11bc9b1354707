// Stand-in for the Plugin.Settings package (Xam.Plugins.Settings, not served by NuGet here): the
// key-value store behind Helpers/Settings.cs, kept in a JSON file so that a restart keeps the
// signed-in user, the PIN and the lists. The file is GALDEVIA_SETTINGS, else
// <LocalApplicationData>/GaldeVia/settings.json; every write saves it, whole or not at all.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue);
        int GetValueOrDefault(string key, int defaultValue);
        void AddOrUpdateValue(string key, string value);
        void AddOrUpdateValue(string key, int value);
        void Clear();
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new SettingsImplementation();
    }

    public class SettingsImplementation : ISettings
    {
        readonly object locker = new object();
        string loadedPath;
        Dictionary<string, object> values;

        public string GetValueOrDefault(string key, string defaultValue) => Get(key, defaultValue);

        public int GetValueOrDefault(string key, int defaultValue) => Get(key, defaultValue);

        public void AddOrUpdateValue(string key, string value) => Set(key, value);

        public void AddOrUpdateValue(string key, int value) => Set(key, value);

        public void Clear()
        {
            lock (locker)
            {
                Values.Clear();
                Save();
            }
        }

        /// <summary>
        /// GALDEVIA_SETTINGS, else the file under the local application data.
        /// </summary>
        internal static string FilePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GALDEVIA_SETTINGS");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GaldeVia", "settings.json");
                return Path.GetFullPath(path);
            }
        }

        /// <summary>
        /// The values of the current file; the environment variable is read on each access, and a
        /// different path loads that file.
        /// </summary>
        Dictionary<string, object> Values
        {
            get
            {
                string path = FilePath;
                if (path != loadedPath)
                {
                    values = (File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path)) : null)
                        ?? new Dictionary<string, object>();
                    loadedPath = path;
                }
                return values;
            }
        }

        T Get<T>(string key, T defaultValue)
        {
            lock (locker)
                return Values.TryGetValue(key, out object value) ? (T)Convert.ChangeType(value, typeof(T)) : defaultValue;
        }

        void Set(string key, object value)
        {
            lock (locker)
            {
                // As on the phone, storing null removes the key.
                if (value == null)
                    Values.Remove(key);
                else
                    Values[key] = value;
                Save();
            }
        }

        void Save()
        {
            WriteWhole(loadedPath, JsonConvert.SerializeObject(values, Formatting.Indented));
        }

        /// <summary>
        /// Writes the text beside the file, then puts it in the file's place, so that the file holds
        /// either the old contents or the new ones whole, whenever the app is ended.
        /// </summary>
        internal static void WriteWhole(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            string written = path + ".new";
            File.WriteAllText(written, text);
            if (File.Exists(path))
                File.Replace(written, path, null);
            else
                File.Move(written, path);
        }
    }
}
