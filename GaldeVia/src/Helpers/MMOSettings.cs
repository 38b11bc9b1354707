/*
 * Implements IMMOSettings by forwarding every call unchanged to the static Settings class, so code
 * written against the interface reads and writes the same stored values as direct Settings calls.
 */
using System;

namespace GaldeVia.Helpers
{
    public class MMOSettings : IMMOSettings
    {
        /// <summary>
        /// The suffix is passed with the key to Settings, which decides how the two combine into a
        /// stored entry.
        /// </summary>
        public int GetInt(SettingsKey key, string keySuffix, int defaultValue) {
            return Settings.GetInt(key, keySuffix, defaultValue);
        }
        public void SetInt(SettingsKey key, string keySuffix, int value) {
            Settings.SetInt(key, keySuffix, value);
        }
        public string GetString(SettingsKey key, string defaultValue) {
            return Settings.GetString(key, defaultValue);
        }
        public string GetString(SettingsKey key, string keySuffix, string defaultValue) {
            return Settings.GetString(key, keySuffix, defaultValue);
        }
        public void SetString(SettingsKey key, string value) {
            Settings.SetString(key, value);
        }
        public void SetString(SettingsKey key, string keySuffix, string value) {
            Settings.SetString(key, keySuffix, value);
        }

        public void DeleteAll()
        {
            Settings.DeleteAll();
        }
    }
}
