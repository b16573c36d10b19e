// Stands in for the Unity engine's PlayerPrefs: keys kept in a JSON file (playerprefs.json) in the data folder.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        static Dictionary<string, object> Values
        {
            get
            {
                string file = FilePath;
                if (values == null || loadedFrom != file)
                {
                    values = File.Exists(file) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(file)) ?? new Dictionary<string, object>() : new Dictionary<string, object>();
                    loadedFrom = file;
                }
                return values;
            }
        }

        /// <summary>
        /// Each Set writes the whole file straight away; Unity keeps changes in memory until Save
        /// is called or the application quits.
        /// </summary>
        static void Set(string key, object value) { Values[key] = value; Save(); }
        static object Get(string key) => Values.TryGetValue(key, out var v) ? v : null;

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0) => Get(key) is long l ? (int)l : Get(key) is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Get(key) is double d ? (float)d : Get(key) is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Get(key) is string s ? s : defaultValue;
        /// <summary>Removes every key (also the file); tests call it between runs.</summary>
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
    }
}
