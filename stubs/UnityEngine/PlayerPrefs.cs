// Stand-in for UnityEngine.PlayerPrefs (Unity 4 API): kept in memory, loaded on first use from and written by
// Save and when the run ends (Host.End) to Path.Combine(Host.dataPath, "PlayerPrefs.txt"): one "type key
// value" line a key (i, f or s, then key and value separated by tabs, with \\, \t, \n and \r escaped).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine {

    public static class PlayerPrefs {
        static Dictionary<string, object> values;

        /// <summary>
        /// Prefs live in this plain text file, whereas Unity keeps them in platform storage such as
        /// the Windows registry or a macOS plist.
        /// </summary>
        static string FilePath { get { return Path.Combine(Host.dataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, object> Values {
            get {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                if (!File.Exists(FilePath)) return values;
                foreach (string line in File.ReadAllLines(FilePath)) {
                    string[] parts = line.Split('\t');
                    if (parts.Length != 3) continue;
                    string key = Unescape(parts[1]), v = Unescape(parts[2]);
                    if (parts[0] == "i" && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) values[key] = i;
                    else if (parts[0] == "f" && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) values[key] = f;
                    else if (parts[0] == "s") values[key] = v;
                }
                return values;
            }
        }

        static string Escape(string s) {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        static string Unescape(string s) {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++) {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static int GetInt(string key) { return Values.TryGetValue(key, out object v) && v is int i ? i : 0; }
        public static float GetFloat(string key) { return Values.TryGetValue(key, out object v) && v is float f ? f : 0f; }
        public static string GetString(string key) { return Values.TryGetValue(key, out object v) && v is string s ? s : ""; }
        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; }

        public static void Save() {
            var sb = new StringBuilder();
            foreach (var pair in Values) {
                string type = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
                string v = pair.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                sb.Append(type).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(v)).Append('\n');
            }
            Directory.CreateDirectory(Host.dataPath);
            File.WriteAllText(FilePath, sb.ToString());
        }
    }
}
