// Stands in for UnityEngine.AssetBundle, AssetBundleCreateRequest and TextAsset, over the stand-in's own bundle
// format (not Unity's): a bundle is a folder or a zip archive whose files are text assets, addressed by their path
// relative to the bundle root with extension and '/' separators (case-insensitive). Objects the host registers with
// AssetBundle.Register (not a Unity API) are seen by the bundle of that name (the last segment of its path); a bundle
// with registered objects loads even when no file or folder exists. As in Unity: a missing or unreadable bundle
// logs an error and gives null, a bundle name cannot be open twice, Unload(false) keeps the loaded objects.
// Leaves out LoadFromMemory, Contains, GetAllAssetNames, LoadAllAssets, sub-assets, LoadAssetAsync, manifests,
// dependencies, crc checks, the request's progress and every asset kind but TextAsset from files; Unload(true)
// destroys only the text assets, never registered objects.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private static readonly Dictionary<string, Dictionary<string, Object>> _registered =
            new Dictionary<string, Dictionary<string, Object>>(StringComparer.OrdinalIgnoreCase);
        private static readonly HashSet<string> _open = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        private readonly Dictionary<string, Func<byte[]>> _files = new Dictionary<string, Func<byte[]>>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        static AssetBundle()
        {
            Host.Resetting += () =>
            {
                _registered.Clear();
                _open.Clear();
            };
        }

        private AssetBundle(string name)
        {
            this.name = name;
        }

        /// <summary>Not a Unity API: the host puts an in-memory asset (a prefab...) into the bundle named bundleName.</summary>
        public static void Register(string bundleName, string assetName, Object asset)
        {
            if (!_registered.TryGetValue(bundleName, out var assets))
            {
                _registered[bundleName] = assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
            }

            assets[assetName] = asset;
        }

        public static AssetBundle LoadFromFile(string path)
        {
            string name = Path.GetFileName(path.TrimEnd('/', '\\'));
            if (Directory.Exists(path))
            {
                var bundle = new AssetBundle(name);
                foreach (string file in Directory.EnumerateFiles(path, "*", SearchOption.AllDirectories))
                {
                    bundle._files[Path.GetRelativePath(path, file).Replace('\\', '/')] = () => File.ReadAllBytes(file);
                }

                return Open(bundle);
            }

            if (File.Exists(path))
            {
                return LoadFromMemory(File.ReadAllBytes(path), name);
            }

            if (_registered.ContainsKey(name))
            {
                return Open(new AssetBundle(name));
            }

            Debug.LogError("Unable to open archive file: " + path);
            return null;
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            return new AssetBundleCreateRequest(LoadFromFile(path));
        }

        internal static AssetBundle LoadFromMemory(byte[] binary, string name)
        {
            var bundle = new AssetBundle(name);
            try
            {
                using (var zip = new ZipArchive(new MemoryStream(binary), ZipArchiveMode.Read))
                {
                    foreach (var entry in zip.Entries.Where(e => !e.FullName.EndsWith("/")))
                    {
                        var bytes = new MemoryStream();
                        using (var stream = entry.Open())
                        {
                            stream.CopyTo(bytes);
                        }

                        byte[] content = bytes.ToArray();
                        bundle._files[entry.FullName.Replace('\\', '/')] = () => content;
                    }
                }
            }
            catch (InvalidDataException)
            {
                Debug.LogError($"Failed to read data for the AssetBundle '{name}'.");
                return null;
            }

            return Open(bundle);
        }

        private static AssetBundle Open(AssetBundle bundle)
        {
            if (bundle.name.Length > 0 && !_open.Add(bundle.name))
            {
                Debug.LogError($"The AssetBundle '{bundle.name}' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }

            return bundle;
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            if (!Alive(this))
            {
                throw new NullReferenceException("The AssetBundle has been unloaded.");
            }

            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("The input asset name cannot be null or empty.");
            }

            if (_registered.TryGetValue(this.name, out var assets) && assets.TryGetValue(name, out var asset))
            {
                return asset as T;
            }

            if (!_loaded.TryGetValue(name, out var loaded) && _files.TryGetValue(name, out var read))
            {
                _loaded[name] = loaded = new TextAsset(read()) { name = Path.GetFileNameWithoutExtension(name) };
            }

            return loaded as T;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (var loaded in _loaded.Values)
                {
                    loaded._destroyed = true;
                }
            }

            _open.Remove(name);
            _destroyed = true;
        }
    }

    // Loading is done at once; the request reports done from the next frame on.
    public class AssetBundleCreateRequest : AsyncOperation
    {
        private readonly int _frame = Time.frameCount;

        internal AssetBundleCreateRequest(AssetBundle bundle)
        {
            assetBundle = bundle;
        }

        public AssetBundle assetBundle { get; }

        public override bool isDone => Time.frameCount > _frame;
    }

    public class TextAsset : Object
    {
        private readonly byte[] _bytes;

        internal TextAsset(byte[] bytes)
        {
            _bytes = bytes;
            name = "";
        }

        public byte[] bytes => _bytes;

        /// <summary>UTF-8, without a leading byte-order mark.</summary>
        public string text
        {
            get
            {
                bool bom = _bytes.Length >= 3 && _bytes[0] == 0xEF && _bytes[1] == 0xBB && _bytes[2] == 0xBF;
                return bom ? Encoding.UTF8.GetString(_bytes, 3, _bytes.Length - 3) : Encoding.UTF8.GetString(_bytes);
            }
        }
    }
}
