// Stand-in for the Unity engine (UnityEngine): PlayerPrefs, kept in a JSON file under
// Application.persistentDataPath (written on each change). Written from the project's callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly object s_lock = new object();
        static Dictionary<string, object> s_values;

        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        // Stored as key -> [kind, text], kind being "i", "f" or "s".
        static Dictionary<string, object> Values
        {
            get
            {
                if (s_values != null) return s_values;
                s_values = new Dictionary<string, object>();
                try
                {
                    if (File.Exists(FilePath))
                    {
                        var raw = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath));
                        foreach (var kv in raw ?? new Dictionary<string, string[]>())
                        {
                            var v = kv.Value;
                            if (v == null || v.Length != 2) continue;
                            s_values[kv.Key] = v[0] == "i" ? int.Parse(v[1], CultureInfo.InvariantCulture)
                                : v[0] == "f" ? float.Parse(v[1], CultureInfo.InvariantCulture) : (object)v[1];
                        }
                    }
                }
                catch (Exception e) { Debug.LogWarning("PlayerPrefs: could not read " + FilePath + ": " + e.Message); }
                return s_values;
            }
        }

        static void Write()
        {
            var raw = new Dictionary<string, string[]>();
            foreach (var kv in Values)
                raw[kv.Key] = kv.Value switch
                {
                    int i => new[] { "i", i.ToString(CultureInfo.InvariantCulture) },
                    float f => new[] { "f", f.ToString("R", CultureInfo.InvariantCulture) },
                    _ => new[] { "s", (string)kv.Value },
                };
            File.WriteAllText(FilePath, JsonSerializer.Serialize(raw));
        }

        static void Set(string key, object value)
        {
            lock (s_lock) { Values[key] = value; Write(); }
        }

        static T Get<T>(string key, T defaultValue)
        {
            lock (s_lock) return Values.TryGetValue(key, out var v) && v is T t ? t : defaultValue;
        }

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static int GetInt(string key) => Get(key, 0);
        public static int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        public static float GetFloat(string key) => Get(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Get(key, defaultValue);
        public static string GetString(string key) => Get(key, "");
        public static string GetString(string key, string defaultValue) => Get(key, defaultValue);

        public static bool HasKey(string key)
        {
            lock (s_lock) return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            lock (s_lock) { if (Values.Remove(key)) Write(); }
        }

        public static void DeleteAll()
        {
            lock (s_lock) { Values.Clear(); Write(); }
        }

        /// <summary>
        /// Save only rewrites what every setter has already written to the file, unlike Unity,
        /// where changes reach the disk on Save or when the application quits.
        /// </summary>
        public static void Save()
        {
            lock (s_lock) Write();
        }
    }
}
