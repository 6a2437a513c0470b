// Stand-in for Unity's assets, storage and platform: Resources, PlayerPrefs, Application, WWW,
// Screen, Texture2D, the asset and renderer types, enums and attributes the scripts use. Not Unity.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>Where TextAssets are read from: Resources beside the running program.</summary>
        public static string folder = Path.Combine(AppContext.BaseDirectory, "Resources");
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>Makes an asset (a prefab) loadable under that name; the host's part.</summary>
        public static void Register(string path, Object asset) => assets[path] = asset;

        public static T Load<T>(string path) where T : Object
        {
            // Only TextAssets are read from disk here, and any other type that was not registered
            // gives null; Unity loads every asset type kept under a Resources folder.
            if (assets.TryGetValue(path, out var asset)) return asset as T;
            if (!typeof(T).IsAssignableFrom(typeof(TextAsset))) return null;
            string dir = Path.GetDirectoryName(Path.Combine(folder, path));
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            return file == null ? null : new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) } as T;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    /// <summary>Kept in PlayerPrefs.json under Application.persistentDataPath, written on each change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string loadedFrom;

        static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        internal static void Reload() => loadedFrom = null;

        static Dictionary<string, object> Values
        {
            get
            {
                if (loadedFrom == File) return values;
                loadedFrom = File;
                values = new Dictionary<string, object>();
                if (System.IO.File.Exists(File))
                    foreach (var p in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(System.IO.File.ReadAllText(File)))
                        values[p.Key] = p.Value.ValueKind == JsonValueKind.Number ? p.Value.GetInt32() : (object)p.Value.GetString();
                return values;
            }
        }

        static void Set(string key, object value)
        {
            Values[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            // Unity writes PlayerPrefs to disk on PlayerPrefs.Save or on quit, not on every set as
            // here.
            System.IO.File.WriteAllText(File, JsonSerializer.Serialize(values));
        }

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value);
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetString(string key, string value) => Set(key, value);
    }

    /// <summary>The platform's paths and facts; a host may set each.</summary>
    public static class Application
    {
        public static string persistentDataPath = Path.Combine(AppContext.BaseDirectory, "PersistentData");
        public static string streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string version = "1.0";
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        /// <summary>The language of the machine's culture, Unknown when it has none of these names.</summary>
        public static SystemLanguage systemLanguage = FromCulture(CultureInfo.CurrentUICulture);

        static SystemLanguage FromCulture(CultureInfo culture)
        {
            while (!culture.Parent.Equals(CultureInfo.InvariantCulture) && !culture.Equals(CultureInfo.InvariantCulture)) culture = culture.Parent;
            return Enum.TryParse(culture.EnglishName, out SystemLanguage language) ? language : SystemLanguage.Unknown;
        }
    }

    /// <summary>Reads a local path or file:// URL at once; error is set when that fails.</summary>
    public class WWW
    {
        public WWW(string url)
        {
            try { bytes = File.ReadAllBytes(url.StartsWith("file://") ? new Uri(url).LocalPath : url); }
            catch (Exception e) { error = e.Message; }
        }

        public string error { get; }
        public byte[] bytes { get; }
        public string text => bytes == null ? "" : Encoding.UTF8.GetString(bytes);
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed size here; Unity's width and height are read-only and report the real screen or
        /// window.
        /// </summary>
        public static int width = 360, height = 640;
    }

    public enum TextureFormat { RGB24, ARGB32 }

    public class Texture2D : Object
    {
        readonly int width, height;
        readonly byte[] pixels;

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
            // format and mipChain are ignored: every texture keeps 3 bytes per pixel, even for
            // ARGB32.
            pixels = new byte[width * height * 3];
        }

        /// <summary>There is no renderer here: the screen reads as black.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            for (int y = destY; y < Math.Min(height, destY + (int)source.height); y++)
                Array.Clear(pixels, (y * width + destX) * 3, Math.Min(width - destX, (int)source.width) * 3);
        }

        public byte[] EncodeToJPG(int quality = 75)
        {
            var stream = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WriteJpg(pixels, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlue, stream, quality);
            return stream.ToArray();
        }

        /// <summary>
        /// Compress and Apply do nothing here; in Unity, Compress converts the texture to a
        /// compressed format and Apply uploads its pixels to the GPU.
        /// </summary>
        public void Compress(bool highQuality) { }
        public void Apply() { }
    }

    public class Sprite : Object { }
    public class Font : Object { }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class SpriteMask : Component
    {
        public float alphaCutoff;
    }

    public class ParticleSystem : Component
    {
        /// <summary>
        /// Does nothing here, where Unity starts emitting particles.
        /// </summary>
        public void Play() { }
    }

    public enum SystemLanguage { Chinese, English, French, German, Japanese, Korean, Portuguese, Russian, Spanish, Unknown }

    public enum RuntimePlatform { Android, IPhonePlayer, LinuxPlayer, OSXPlayer, WindowsPlayer }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type type) { this.type = type; }
    }
}

namespace UnityEngine.Assertions
{
    /// <summary>Only the namespace is used (ObjectPool.cs imports it).</summary>
    public static class Assert { }
}
