// Part of the stand-ins for Plugin.Calendars and Plugin.Permissions: what a device keeps when the app
// is closed and opened again (calendar events, the last event id, permission answers), in a JSON file
// beside the Plugin.Settings file and named after it (settings.json → settings.device.json), so a
// fresh GALDEVIA_SETTINGS is a fresh device. Not in the settings file, which Sign Out and Delete clears.
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Settings;

namespace Plugin
{
    internal static class DeviceState
    {
        static readonly object locker = new object();

        static string FilePath => Path.ChangeExtension(SettingsImplementation.FilePath, ".device.json");

        /// <summary>
        /// The part stored under the key, or a new one when there is none.
        /// </summary>
        public static T Read<T>(string key) where T : new()
        {
            lock (locker)
                return Load()[key] is JToken part ? part.ToObject<T>() : new T();
        }

        /// <summary>
        /// Stores the part under the key; null removes it.
        /// </summary>
        public static void Write(string key, object part)
        {
            lock (locker)
            {
                JObject all = Load();
                if (part == null)
                    all.Remove(key);
                else
                    all[key] = JToken.FromObject(part);
                SettingsImplementation.WriteWhole(FilePath, all.ToString(Formatting.Indented));
            }
        }

        static JObject Load() => File.Exists(FilePath) ? JObject.Parse(File.ReadAllText(FilePath)) : new JObject();
    }
}
