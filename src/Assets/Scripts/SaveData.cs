/*
 * Keeps string-keyed values in a dictionary, saved to and loaded from a file as one JSON object
 * through Newtonsoft.Json. Typed reads go through TryGetValue, which checks the stored object's
 * runtime type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

// A small key/value store saved as JSON; ints and bools come back as int and bool.
[Serializable]
public class SaveData
{
    Dictionary<string, object> data = new Dictionary<string, object> ();

    /// <summary>
    /// Unlike GetValue, reading a missing key here throws KeyNotFoundException.
    /// </summary>
    public object this [string key] {
        get { return data [key]; }
        set { data [key] = value; }
    }

    public void Save (string path)
    {
        File.WriteAllText (path, JsonConvert.SerializeObject (data));
    }

    // null when the file is missing or unreadable
    public static SaveData Load (string path)
    {
        try {
            var read = JsonConvert.DeserializeObject<Dictionary<string, object>> (File.ReadAllText (path));
            if (read == null)
                return null;
            SaveData sd = new SaveData ();
            foreach (var kv in read)
                sd.data [kv.Key] = kv.Value is long l ? (object)(int)l : kv.Value;
            return sd;
        } catch (Exception e) when (e is IOException || e is JsonException || e is UnauthorizedAccessException) {
            return null;
        }
    }

    public bool TryGetValue<T> (string key, out T value)
    {
        // A key that is missing or holds another type gives false and default, e.g. GetValue<int>
        // on a stored string gives 0.
        bool found = data.TryGetValue (key, out object o) && o is T;
        value = found ? (T)o : default (T);
        return found;
    }

    public T GetValue<T> (string key)
    {
        TryGetValue (key, out T value);
        return value;
    }
}
