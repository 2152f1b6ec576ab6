// Stand-in for Unity: PlayerPrefs (kept as JSON in PlayerPrefs.json inside the data folder, saved on each change).
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }
        static Store store;

        static string FilePath => Path.Combine(Application.DataFolder, "PlayerPrefs.json");
        static Store S
        {
            get
            {
                if (store == null)
                    store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) ?? new Store() : new Store();
                return store;
            }
        }
        internal static void Unload() => store = null;

        /// <summary>
        /// Every Set call writes the whole store to PlayerPrefs.json straight away. Unity instead
        /// keeps changes in memory until Save is called or the player quits.
        /// </summary>
        public static void SetFloat(string key, float value) { DeleteQuiet(key); S.floats[key] = value; Save(); }
        public static void SetString(string key, string value) { DeleteQuiet(key); S.strings[key] = value; Save(); }
        public static float GetFloat(string key, float defaultValue = 0f) => S.floats.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => S.strings.TryGetValue(key, out var v) ? v : defaultValue;
        public static bool HasKey(string key) => S.floats.ContainsKey(key) || S.strings.ContainsKey(key);
        public static void DeleteKey(string key) { DeleteQuiet(key); Save(); }
        public static void DeleteAll() { store = new Store(); Save(); }
        public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(S, new JsonSerializerOptions { WriteIndented = true }));

        static void DeleteQuiet(string key) { S.floats.Remove(key); S.strings.Remove(key); }
    }
}
