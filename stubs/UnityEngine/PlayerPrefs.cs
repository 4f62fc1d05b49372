// Stand-in for the Unity engine (UnityEngine): PlayerPrefs, kept in a JSON file in Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, int> ints;
        static string file;

        // The values of the current data folder, read again when the host points it elsewhere.
        static Dictionary<string, int> Ints
        {
            get
            {
                string f = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (f != file) { file = f; ints = File.Exists(f) ? JsonSerializer.Deserialize<Dictionary<string, int>>(File.ReadAllText(f)) : new(); }
                return ints;
            }
        }
        public static int GetInt(string key, int defaultValue = 0) => Ints.TryGetValue(key, out int v) ? v : defaultValue;
        public static void SetInt(string key, int value) { Ints[key] = value; File.WriteAllText(file, JsonSerializer.Serialize(ints)); }
    }
}
