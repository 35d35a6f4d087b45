// Stand-in for SmartLocalization's LanguageManager: key=value language files read from Resources/Localization/<code>.
using System.Collections.Generic;
using UnityEngine;

namespace SmartLocalization
{
    public class LanguageManager
    {
        static LanguageManager instance;

        public static LanguageManager Instance { get { return instance ?? (instance = new LanguageManager()); } }

        Dictionary<string, string> texts;
        string loadedCode;
        readonly HashSet<string> missing = new HashSet<string>();

        public void ChangeLanguage(string languageCode)
        {
            if (languageCode == loadedCode && texts != null) return;
            var asset = Resources.Load<TextAsset>("Localization/" + languageCode);
            var parsed = new Dictionary<string, string>();
            foreach (string raw in asset == null ? new string[0] : asset.text.Split('\n'))
            {
                string line = raw.TrimEnd('\r');
                int eq = line.IndexOf('=');
                if (line.StartsWith("#") || eq <= 0) continue;
                parsed[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Replace("\\n", "\n");
            }
            if (parsed.Count == 0)
            {
                if (missing.Add(languageCode))
                    Debug.Log("SmartLocalization: no language file for " + languageCode + ", keeping " + (loadedCode ?? "en"));
                if (texts == null && languageCode != "en") ChangeLanguage("en");
                return;
            }
            texts = parsed;
            loadedCode = languageCode;
        }

        public string GetTextValue(string key)
        {
            if (texts == null) ChangeLanguage("en");
            string value;
            return texts != null && key != null && texts.TryGetValue(key, out value) ? value : null;
        }
    }
}
