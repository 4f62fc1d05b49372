// Stand-in for the Unity engine (UnityEngine): PlayerPrefs, kept in a JSON file in Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new();
            public Dictionary<string, float> Floats { get; set; } = new();
            public Dictionary<string, string> Strings { get; set; } = new();
        }
        static Store store;
        static string file;

        // The values of the current data folder, read again when the host points it elsewhere.
        static Store S
        {
            get
            {
                string f = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (f != file) { file = f; store = File.Exists(f) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(f)) : new Store(); }
                return store;
            }
        }
        static T Get<T>(Dictionary<string, T> d, string key, T def) => d.TryGetValue(key, out T v) ? v : def;
        static void Set<T>(Dictionary<string, T> d, string key, T v) { DeleteKey(key); d[key] = v; Save(); }

        public static int GetInt(string key, int defaultValue = 0) => Get(S.Ints, key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0) => Get(S.Floats, key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(S.Strings, key, defaultValue);
        public static void SetInt(string key, int value) => Set(S.Ints, key, value);
        public static void SetFloat(string key, float value) => Set(S.Floats, key, value);
        public static void SetString(string key, string value) => Set(S.Strings, key, value);
        public static bool HasKey(string key) => S.Ints.ContainsKey(key) || S.Floats.ContainsKey(key) || S.Strings.ContainsKey(key);
        public static void DeleteKey(string key) { S.Ints.Remove(key); S.Floats.Remove(key); S.Strings.Remove(key); Save(); }
        public static void Save() { Store s = S; File.WriteAllText(file, JsonSerializer.Serialize(s)); }
    }
}
