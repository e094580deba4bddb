// Stand-in for the engine's PlayerPrefs (UnityEngine): typed key/value pairs kept in
// persistentDataPath/playerprefs.json, loaded on first use and written by Save (and at quit).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly object gate = new object();
        static Dictionary<string, object> values;

        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                try
                {
                    if (File.Exists(FilePath) && JsonNode.Parse(File.ReadAllText(FilePath)) is JsonObject root)
                        foreach (var kv in root)
                        {
                            if (kv.Value is not JsonObject entry) continue;
                            string type = (string)entry["type"];
                            var v = entry["value"];
                            if (type == "int") values[kv.Key] = (int)v;
                            else if (type == "float") values[kv.Key] = (float)v;
                            else if (type == "string") values[kv.Key] = (string)v;
                        }
                }
                catch (Exception e) { Debug.LogWarning("PlayerPrefs: could not read " + FilePath + ": " + e.Message); }
                return values;
            }
        }

        public static bool HasKey(string key) { lock (gate) return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (gate) Values.Remove(key); }

        public static void SetInt(string key, int value) { lock (gate) Values[key] = value; }
        public static void SetFloat(string key, float value) { lock (gate) Values[key] = value; }
        public static void SetString(string key, string value) { lock (gate) Values[key] = value ?? ""; }

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) { lock (gate) return Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) { lock (gate) return Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue; }
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) { lock (gate) return Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }

        public static void Save()
        {
            lock (gate)
            {
                if (values == null) return;
                var root = new JsonObject();
                foreach (var kv in values)
                {
                    var entry = new JsonObject();
                    switch (kv.Value)
                    {
                        case int i: entry["type"] = "int"; entry["value"] = i; break;
                        case float f: entry["type"] = "float"; entry["value"] = f; break;
                        default: entry["type"] = "string"; entry["value"] = (string)kv.Value; break;
                    }
                    root[kv.Key] = entry;
                }
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                    string tmp = FilePath + ".tmp";
                    File.WriteAllText(tmp, root.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
                    File.Move(tmp, FilePath, true);
                }
                catch (Exception e) { Debug.LogWarning("PlayerPrefs: could not write " + FilePath + ": " + e.Message); }
            }
        }
    }
}
