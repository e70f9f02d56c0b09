// Stand-in for the Unity engine (headless): Resources.Load from Engine.ResourcesPath (placeholders for missing textures and sounds), TextAsset and WWW.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; private set; }
    }

    public static class Resources
    {
        private const int PlaceholderSize = 256;
        private static readonly Dictionary<string, Object> Cache = new Dictionary<string, Object>();
        private static readonly string[] TextExtensions = { ".txt", ".json", ".bytes" };
        private static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg" };
        private static readonly string[] AudioExtensions = { ".wav", ".mp3", ".ogg" };

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static void UnloadAsset(Object asset)
        {
            foreach (var key in Cache.Where(pair => ReferenceEquals(pair.Value, asset)).Select(pair => pair.Key).ToList())
            {
                Cache.Remove(key);
            }
        }

        /// <summary>
        /// This empties the whole cache, assets still in use included, and returns nothing; Unity
        /// unloads only unreferenced assets and returns an AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets()
        {
            Cache.Clear();
        }

        internal static void Clear()
        {
            Cache.Clear();
        }

        private static Object Load(string path, Type type)
        {
            Object asset;
            if (Cache.TryGetValue(path, out asset) && asset && type.IsInstanceOfType(asset))
            {
                return asset;
            }
            // A missing texture or sound is not null here, as it would be in Unity: a 256 by 256
            // Texture2D or a one-second AudioClip is made and cached under the path instead.
            asset = LoadFile(path, type) ?? Placeholder(path, type);
            if (asset != null)
            {
                Cache[path] = asset;
            }
            return asset;
        }

        private static Object LoadFile(string path, Type type)
        {
            string full = Path.Combine(Engine.ResourcesPath, path.Replace('/', Path.DirectorySeparatorChar));
            string directory = Path.GetDirectoryName(full);
            if (!Directory.Exists(directory))
            {
                return null;
            }
            foreach (var file in Directory.GetFiles(directory, Path.GetFileName(full) + ".*").OrderBy(f => f, StringComparer.Ordinal))
            {
                if (Path.GetFileNameWithoutExtension(file) != Path.GetFileName(full))
                {
                    continue;
                }
                string extension = Path.GetExtension(file).ToLowerInvariant();
                if (TextExtensions.Contains(extension) && type.IsAssignableFrom(typeof(TextAsset)))
                {
                    return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(full) };
                }
                if (ImageExtensions.Contains(extension) && type.IsAssignableFrom(typeof(Texture2D)))
                {
                    int width, height;
                    ImageSize(File.ReadAllBytes(file), out width, out height);
                    // Only width and height are read from the file; the texture holds no pixels,
                    // unlike a Unity texture.
                    return new Texture2D(width, height) { name = Path.GetFileName(full) };
                }
                if (AudioExtensions.Contains(extension) && type.IsAssignableFrom(typeof(AudioClip)))
                {
                    // Only a WAV clip gets its real length, from its data chunk size divided by
                    // the byte rate; an MP3 or OGG clip is always one second long, unlike in
                    // Unity.
                    return new AudioClip(path, extension == ".wav" ? WavLength(File.ReadAllBytes(file)) : 1f);
                }
            }
            return null;
        }

        private static Object Placeholder(string path, Type type)
        {
            if (type == typeof(AudioClip) || (type == typeof(Object) && path.StartsWith("Sounds/", StringComparison.Ordinal)))
            {
                return new AudioClip(path, 1f);
            }
            if (type.IsAssignableFrom(typeof(Texture2D)))
            {
                return new Texture2D(PlaceholderSize, PlaceholderSize) { name = path };
            }
            return null;
        }

        internal static void ImageSize(byte[] data, out int width, out int height)
        {
            width = height = PlaceholderSize;
            if (data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = BigEndian(data, 16, 4);
                height = BigEndian(data, 20, 4);
                return;
            }
            for (int i = 2; i + 9 < data.Length && data[i] == 0xFF;)
            {
                byte marker = data[i + 1];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    height = BigEndian(data, i + 5, 2);
                    width = BigEndian(data, i + 7, 2);
                    return;
                }
                i += 2 + BigEndian(data, i + 2, 2);
            }
        }

        private static float WavLength(byte[] data)
        {
            int byteRate = 0;
            for (int i = 12; i + 8 <= data.Length;)
            {
                string id = Encoding.ASCII.GetString(data, i, 4);
                int size = BitConverter.ToInt32(data, i + 4);
                if (id == "fmt " && i + 20 <= data.Length)
                {
                    byteRate = BitConverter.ToInt32(data, i + 16);
                }
                else if (id == "data" && byteRate > 0)
                {
                    return (float)size / byteRate;
                }
                i += 8 + size + (size & 1);
            }
            return 1f;
        }

        private static int BigEndian(byte[] data, int offset, int count)
        {
            int value = 0;
            for (int i = 0; i < count; i++)
            {
                value = (value << 8) | data[offset + i];
            }
            return value;
        }
    }

    public class WWW
    {
        private readonly string _url;
        private readonly Task<byte[]> _download;

        public WWW(string url)
        {
            _url = url;
            _download = Download(url);
        }

        public bool isDone { get { return _download.IsCompleted; } }

        public string error
        {
            get { return _download.IsFaulted ? _download.Exception.GetBaseException().Message : _download.IsCanceled ? "canceled" : null; }
        }

        public string text
        {
            get { return _download.IsCompletedSuccessfully ? Encoding.UTF8.GetString(_download.Result) : ""; }
        }

        public Texture2D texture
        {
            get
            {
                if (!_download.IsCompletedSuccessfully)
                {
                    return null;
                }
                int width, height;
                Resources.ImageSize(_download.Result, out width, out height);
                // Like Resources.Load here, this gives only the image's width and height, with no
                // pixels; a 256 by 256 size is used when the header isn't recognised.
                return new Texture2D(width, height) { name = _url };
            }
        }

        private static async Task<byte[]> Download(string url)
        {
            var uri = new Uri(url);
            // A local file is read at once (by the next frame, as on a device); frames here take no real time.
            if (uri.IsFile)
            {
                return File.ReadAllBytes(uri.LocalPath);
            }
            using (var client = new HttpClient())
            {
                return await client.GetByteArrayAsync(uri);
            }
        }
    }
}
