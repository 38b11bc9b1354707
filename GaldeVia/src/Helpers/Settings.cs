using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace GaldeVia.Helpers
{
    /// <summary>
    /// This is the Settings static class that can be used in your Core solution or in any
    /// of your client applications. All settings are laid out the same exact way with getters
    /// and setters. 
    /// </summary>
    public static class Settings
    {
        
        /// <summary>
        /// if your are testing many settings changes then use SettingsKey and keySuffix with GetString & SetString methods
        /// </summary>
        const string SettingsKey = "settings_key";
        static readonly string SettingsDefault = string.Empty;

        static ISettings AppSettings => CrossSettings.Current;

        public static string GeneralSettings
        {
            // Returns the given default when nothing has been stored under the key.
            get => AppSettings.GetValueOrDefault(SettingsKey, SettingsDefault);
            set => AppSettings.AddOrUpdateValue(SettingsKey, value);
        }

        public static int GetInt( SettingsKey key, string keySuffix, int defaultValue )
        {
            // The stored name is the key's ToString() followed by the suffix, e.g. "Level" with
            // suffix "3" becomes "Level3". A null or empty suffix gives the bare key, so the entry
            // is shared with the overloads that take no suffix.
            string mainKey = key.ToString() + keySuffix;
            return AppSettings.GetValueOrDefault( mainKey, defaultValue );
        }

        public static void SetInt( SettingsKey key, string keySuffix, int value )
        {
            string mainKey = key.ToString() + keySuffix;
            // Only the composed key name is logged, not the value.
            Debug.LogInfo("Setting: "+mainKey);
            AppSettings.AddOrUpdateValue( mainKey, value );
        }

        public static string GetString(SettingsKey key, string defaultValue)
        {
            return AppSettings.GetValueOrDefault(key.ToString(), defaultValue);
        }

        public static string GetString(SettingsKey key, string keySuffix, string defaultValue)
        {
            string mainKey = key.ToString() + keySuffix;
            return AppSettings.GetValueOrDefault(mainKey, defaultValue);
        }

        public static void SetString( SettingsKey key, string value )
        {
            AppSettings.AddOrUpdateValue( key.ToString(), value );
        }

        public static void SetString(SettingsKey key, string keySuffix, string value)
        {
            AppSettings.AddOrUpdateValue(key.ToString() + keySuffix, value);
        }

        public static void DeleteAll()
        {
            // Also erases GeneralSettings and every suffixed key.
            AppSettings.Clear();
        }
    }
}
