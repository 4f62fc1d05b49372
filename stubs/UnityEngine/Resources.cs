// Stand-in for the Unity engine (UnityEngine): Resources (files under <app>/Resources), TextAsset and ScriptableObject.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
        public override string ToString() => text;
    }

    public class ScriptableObject : Object { }

    public static class Resources
    {
        static readonly string[] exts = { ".json", ".csv", ".txt" };
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        /// <summary>
        /// Only files ending in .json, .csv or .txt are looked for; JSON is read into
        /// ScriptableObjects by System.Text.Json, and other types get only a TextAsset or null.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            foreach (var ext in exts)
            {
                var file = Path.Combine(Root, path + ext);
                if (!File.Exists(file)) continue;
                string text = File.ReadAllText(file);
                Object o = typeof(ScriptableObject).IsAssignableFrom(type) && ext == ".json"
                    ? (Object)JsonSerializer.Deserialize(text, type, new JsonSerializerOptions { IncludeFields = true })
                    : type.IsAssignableFrom(typeof(TextAsset)) ? new TextAsset(text) : null;
                if (o != null) { o.name = Path.GetFileName(path); return o; }
            }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var found = new List<T>();
            var dir = Path.Combine(Root, path);
            if (Directory.Exists(dir))
                foreach (var f in Directory.GetFiles(dir))
                    if (Load(Path.Combine(path, Path.GetFileNameWithoutExtension(f)), typeof(T)) is T t) found.Add(t);
            return found.ToArray();
        }
    }
}
