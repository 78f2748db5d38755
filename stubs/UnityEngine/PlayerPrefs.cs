// Stand-in for the Unity engine: PlayerPrefs, kept in memory (EngineLoop.Reset clears them).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public static bool HasKey(string key) => _values.ContainsKey(key);

        public static string GetString(string key, string defaultValue = "")
        {
            return _values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return _values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return _values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        }

        public static void SetString(string key, string value) => _values[key] = value;
        public static void SetInt(string key, int value) => _values[key] = value;
        public static void SetFloat(string key, float value) => _values[key] = value;
        public static void DeleteKey(string key) => _values.Remove(key);
        public static void DeleteAll() => _values.Clear();

        /// <summary>
        /// Does nothing in this stub, so values are never written out; Unity writes changed
        /// preferences to disk.
        /// </summary>
        public static void Save()
        {
        }
    }
}
