// Stand-in for the Unity engine's assets, Resources and PlayerPrefs: Resources reads the Resources/
// folder beside the assemblies (.json/.txt as TextAsset, .png as Sprite, .wav as AudioClip), and
// PlayerPrefs keeps its keys in one JSON file whose path the host sets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; }

        public TextAsset(string text) { this.text = text; }

        public override string ToString() { return text; }
    }

    public class Sprite : Object
    {
    }

    public class Texture2D : Object
    {
        /// <summary>
        /// The width and height are dropped, so the texture has no size here, whereas in Unity the
        /// new texture takes that width and height.
        /// </summary>
        public Texture2D(int width, int height)
        {
        }
    }

    public class Material : Object
    {
        /// <summary>Host-facing: a material with a name.</summary>
        public Material(string name) { this.name = name; }

        /// <summary>
        /// Only the name is copied, while Unity's copy constructor also takes the source material's
        /// shader and property values.
        /// </summary>
        public Material(Material source) { name = source.name; }
    }

    public class AudioClip : Object
    {
        /// <summary>
        /// Only the name is kept, and the length, channels, frequency and stream arguments are
        /// ignored; a clip made by Unity has that many samples and channels at that frequency.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name };
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static Object Load(string path) { return Load<Object>(path); }

        /// <summary>The asset at the path (without extension), or null where there is no file.</summary>
        public static T Load<T>(string path) where T : Object
        {
            string full = Path.Combine(Root, path);
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir))
                return null;
            return Directory.GetFiles(dir)
                .Where(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(full))
                .Select(Asset).OfType<T>().FirstOrDefault();
        }

        public static Object[] LoadAll(string path) { return LoadAll<Object>(path); }

        /// <summary>Every asset in the folder and below it, sorted by name.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir))
                return new T[0];
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories)
                .Select(Asset).OfType<T>().OrderBy(a => a.name, StringComparer.Ordinal).ToArray();
        }

        static Object Asset(string file)
        {
            if (cache.TryGetValue(file, out Object found))
                return found;
            Object asset;
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".json":
                case ".txt":
                    asset = new TextAsset(File.ReadAllText(file));
                    break;
                case ".png":
                    asset = new Sprite();
                    break;
                case ".wav":
                    asset = new AudioClip();
                    break;
                default:
                    return null;
            }
            asset.name = Path.GetFileNameWithoutExtension(file);
            cache[file] = asset;
            return asset;
        }

        internal static void Reset() { cache.Clear(); }
    }

    public static class PlayerPrefs
    {
        /// <summary>Host-facing: the file that holds the keys.</summary>
        public static string path = "PlayerPrefs";

        static Dictionary<string, object> values;

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null)
                    return values;
                values = new Dictionary<string, object>();
                if (File.Exists(path))
                {
                    using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
                    {
                        foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                            values[p.Name] = p.Value.ValueKind == JsonValueKind.Number ? (object)p.Value.GetInt32() : p.Value.GetString();
                    }
                }
                return values;
            }
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static int GetInt(string key) { return Values.TryGetValue(key, out object v) && v is int i ? i : 0; }
        public static string GetString(string key) { return Values.TryGetValue(key, out object v) && v is string s ? s : string.Empty; }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? string.Empty); }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        static void Set(string key, object value)
        {
            Values[key] = value;
            Save();
        }

        /// <summary>
        /// Runs after every Set, DeleteKey and DeleteAll and rewrites the whole file each time,
        /// whereas Unity holds changes in memory until PlayerPrefs.Save is called or the
        /// application quits.
        /// </summary>
        static void Save()
        {
            File.WriteAllText(path, JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
        }

        internal static void Reset() { values = null; }
    }
}
