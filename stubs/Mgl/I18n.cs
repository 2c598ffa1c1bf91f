// Stand-in for the Mgl i18n library: a locale is the JSON object of key to text in
// Resources/<path><locale>.json; a key without a text comes back as it is.
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace Mgl
{
    public class I18n
    {
        private static readonly I18n instance = new I18n();
        private static string path = string.Empty;
        private static string locale = string.Empty;
        private static string loadedFrom;
        private static Dictionary<string, string> texts = new Dictionary<string, string>();

        public static I18n Instance { get { return instance; } }

        public static void SetPath(string localePath) { path = localePath; }
        public static void SetLocale(string newLocale) { locale = newLocale; }
        public static string GetLocale() { return locale; }

        public string __(string key)
        {
            if (loadedFrom != path + locale)
            {
                loadedFrom = path + locale;
                TextAsset file = Resources.Load<TextAsset>(loadedFrom);
                texts = file == null ? new Dictionary<string, string>() : JsonSerializer.Deserialize<Dictionary<string, string>>(file.text);
            }
            return key != null && texts.TryGetValue(key, out string text) ? text : key;
        }
    }
}
