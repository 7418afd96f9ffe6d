// Stands in for Xamarin.Essentials FileSystem, Preferences and SecureStorage: files in the folder
// named by COMMUNITY_DATA, else in a folder under the temp folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        public static string AppDataDirectory
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("COMMUNITY_DATA");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Path.GetTempPath(), "Community");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
    }

    public static class Preferences
    {
        static readonly object gate = new object();

        // One JSON file of strings a shared name, as Android keeps one preferences file a name.
        static string FileOf(string sharedName) => Path.Combine(FileSystem.AppDataDirectory, (sharedName ?? "preferences") + ".json");

        internal static string Read(string key, string sharedName)
        {
            lock (gate)
            {
                var file = FileOf(sharedName);
                if (!File.Exists(file)) return null;
                JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(file)).TryGetValue(key, out var value);
                return value;
            }
        }

        internal static void Write(string key, string value, string sharedName)
        {
            lock (gate)
            {
                var file = FileOf(sharedName);
                var all = File.Exists(file) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
                all[key] = value;
                File.WriteAllText(file, JsonConvert.SerializeObject(all));
            }
        }

        public static string Get(string key, string defaultValue) => Read(key, null) ?? defaultValue;

        public static bool Get(string key, bool defaultValue) => bool.TryParse(Read(key, null), out var value) ? value : defaultValue;

        public static void Set(string key, string value) => Write(key, value, null);
    }

    public static class SecureStorage
    {
        /// <summary>
        /// The value is read from a plain JSON file named securestorage in the data folder, unlike
        /// Essentials, which keeps it encrypted with the platform's key store.
        /// </summary>
        public static Task<string> GetAsync(string key) => Task.FromResult(Preferences.Read(key, "securestorage"));
    }
}
