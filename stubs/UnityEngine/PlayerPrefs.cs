// Stands in for the Unity engine: small saved settings, kept in a file under Application.persistentDataPath
// (written on Save and when the game quits, read again whenever that path changes).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.json";
        private static Dictionary<string, object> values = new Dictionary<string, object>();
        private static string loadedFrom;

        private static Dictionary<string, object> Values
        {
            get
            {
                string dir = Application.persistentDataPath;
                // When persistentDataPath changes, values set but not saved are dropped and the
                // new folder's file is read; Unity's prefs are not kept under persistentDataPath
                // at all.
                if (dir != loadedFrom) Load(dir);
                return values;
            }
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = value;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value ?? "";
        }

        // Each value is written as its kind and its text: {"key": ["int", "3"], ...}.
        public static void Save()
        {
            var saved = new Dictionary<string, string[]>();
            foreach (var pair in Values)
            {
                string kind = pair.Value is int ? "int" : pair.Value is float ? "float" : "string";
                saved[pair.Key] = new[] { kind, System.Convert.ToString(pair.Value, CultureInfo.InvariantCulture) };
            }
            File.WriteAllText(Path.Combine(loadedFrom, FileName), JsonSerializer.Serialize(saved));
        }

        internal static void Reload()
        {
            Load(Application.persistentDataPath);
        }

        private static void Load(string dir)
        {
            loadedFrom = dir;
            values = new Dictionary<string, object>();
            string path = Path.Combine(dir, FileName);
            if (!File.Exists(path)) return;
            var saved = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(path));
            foreach (var pair in saved)
            {
                string text = pair.Value[1];
                switch (pair.Value[0])
                {
                    case "int": values[pair.Key] = int.Parse(text, CultureInfo.InvariantCulture); break;
                    case "float": values[pair.Key] = float.Parse(text, CultureInfo.InvariantCulture); break;
                    default: values[pair.Key] = text; break;
                }
            }
        }
    }
}
