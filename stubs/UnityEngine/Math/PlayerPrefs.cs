// Stand-in for UnityEngine.PlayerPrefs: kept in memory, written to a text file on Save.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        // File format: one line a key, "<i|f|s> <base64 key> <value>", the value of s in base64.
        static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();
        static string file;

        public static void StandInOpen(string path)
        {
            prefs.Clear();
            file = path;
            if (path == null || !File.Exists(path)) return;
            foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
            {
                string[] p = line.Split(' ');
                if (p.Length != 3) continue;
                try
                {
                    string key = FromB64(p[1]);
                    if (p[0] == "i") prefs[key] = int.Parse(p[2], CultureInfo.InvariantCulture);
                    else if (p[0] == "f") prefs[key] = float.Parse(p[2], CultureInfo.InvariantCulture);
                    else if (p[0] == "s") prefs[key] = FromB64(p[2]);
                }
                catch (FormatException) { }
            }
        }

        public static IEnumerable<KeyValuePair<string, object>> StandInAll() =>
            prefs.OrderBy(kv => kv.Key, StringComparer.Ordinal).ToList();

        /// <summary>
        /// Nothing reaches disk unless Save is called after StandInOpen with a non-null path. Unity
        /// persists prefs by itself, and also writes them when the application quits.
        /// </summary>
        public static void Save()
        {
            if (file == null) return;
            var sb = new StringBuilder();
            foreach (var kv in StandInAll())
            {
                string v = kv.Value switch
                {
                    int i => "i " + ToB64(kv.Key) + " " + i.ToString(CultureInfo.InvariantCulture),
                    float f => "f " + ToB64(kv.Key) + " " + f.ToString("R", CultureInfo.InvariantCulture),
                    _ => "s " + ToB64(kv.Key) + " " + ToB64((string)kv.Value),
                };
                sb.Append(v).Append('\n');
            }
            string dir = Path.GetDirectoryName(Path.GetFullPath(file));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            string tmp = file + ".tmp";
            File.WriteAllText(tmp, sb.ToString(), new UTF8Encoding(false));
            File.Move(tmp, file, true);
        }

        static string ToB64(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s ?? ""));
        static string FromB64(string s) => Encoding.UTF8.GetString(Convert.FromBase64String(s));

        public static int GetInt(string key, int defaultValue = 0) =>
            prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) =>
            prefs.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") =>
            prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

        public static void SetInt(string key, int value) { prefs[key] = value; }
        public static void SetFloat(string key, float value) { prefs[key] = value; }
        public static void SetString(string key, string value) { prefs[key] = value ?? ""; }

        public static bool HasKey(string key) => prefs.ContainsKey(key);
        public static void DeleteKey(string key) { prefs.Remove(key); }
    }
}
