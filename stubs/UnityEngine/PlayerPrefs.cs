// Stand-in for Unity's PlayerPrefs: a key-value store; the host saves it to a file, tests keep it in memory.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values = new Dictionary<string, object>();

        /// <summary>File that Save writes and Load reads; null keeps the store in memory.</summary>
        public static string FilePath;

        public static void Load(string path)
        {
            FilePath = path;
            values = new Dictionary<string, object>();
            if (!File.Exists(path)) return;
            foreach (var e in JsonConvert.DeserializeObject<Dictionary<string, string[]>>(File.ReadAllText(path)))
                values[e.Key] = e.Value[0] == "i" ? int.Parse(e.Value[1]) : e.Value[0] == "f" ? (object)float.Parse(e.Value[1], System.Globalization.CultureInfo.InvariantCulture) : e.Value[1];
        }

        public static void Save()
        {
            if (FilePath == null) return;
            var data = new Dictionary<string, string[]>();
            foreach (var e in values)
                data[e.Key] = new[] { e.Value is int ? "i" : e.Value is float ? "f" : "s", System.Convert.ToString(e.Value, System.Globalization.CultureInfo.InvariantCulture) };
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(data));
        }

        static T Get<T>(string key, T defaultValue)
        {
            object v;
            return values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
        }

        public static int GetInt(string key) { return Get(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static float GetFloat(string key) { return Get(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
        public static string GetString(string key) { return Get(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static void SetFloat(string key, float value) { values[key] = value; }
        public static void SetString(string key, string value) { values[key] = value; }
        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteKey(string key) { values.Remove(key); }
        public static void DeleteAll() { values.Clear(); }
    }
}
