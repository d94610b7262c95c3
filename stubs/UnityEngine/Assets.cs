// Stand-in for the Unity engine (UnityEngine): assets. A bundle file here is a zip archive whose
// entries are the assets, named by asset name; Resources are files under dataPath/Resources.
// A prefab is such a file or entry named *.prefab, a JSON text naming the GameObject, its
// components by full type name and its children, each child in the same form (no field values):
//   {"name": "Hero", "components": ["Game.HeroUnit"], "children": [{"name": "Body", "components": ["UnityEngine.Animator"]}]}
// Loaded as a GameObject it is a template outside the scene (no Awake, Start or Update) that
// Object.Instantiate clones into the scene.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>A raw file asset: its bytes and its UTF-8 text.</summary>
    public class TextAsset : Object
    {
        private readonly byte[] _bytes;

        internal TextAsset(string name, byte[] bytes)
        {
            this.name = name;
            _bytes = bytes;
        }

        /// <summary>The file's bytes.</summary>
        public byte[] bytes => _bytes;

        /// <summary>Decodes UTF-8, honouring a byte order mark.</summary>
        internal static string Decode(byte[] data)
        {
            if (data == null)
            {
                return null;
            }

            using (var reader = new StreamReader(new MemoryStream(data), Encoding.UTF8, true))
            {
                return reader.ReadToEnd();
            }
        }
    }

    /// <summary>The manifest asset of a bundle set (the entry named "AssetBundleManifest").</summary>
    public class AssetBundleManifest : Object
    {
    }

    /// <summary>An image's size.</summary>
    public class Texture2D : Object
    {
        /// <summary>Creates a texture of that size.</summary>
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>Width in pixels.</summary>
        public int width { get; }

        /// <summary>Height in pixels.</summary>
        public int height { get; }
    }

    /// <summary>A rectangle of a texture shown by UI images.</summary>
    public class Sprite : Object
    {
        /// <summary>Creates a sprite from a rectangle of a texture, named after the texture.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { name = texture.name };
    }

    /// <summary>An archive of assets loaded from a file.</summary>
    public class AssetBundle : Object
    {
        private const string ManifestName = "AssetBundleManifest";
        private readonly Dictionary<string, byte[]> _entries;
        private readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        private AssetBundle(string name, Dictionary<string, byte[]> entries)
        {
            this.name = name;
            _entries = entries;
        }

        /// <summary>Opens a bundle file; null (with an error logged) when it is missing or not a bundle.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }

            var entries = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
            try
            {
                using (var zip = ZipFile.OpenRead(path))
                {
                    foreach (var entry in zip.Entries)
                    {
                        using (var stream = entry.Open())
                        using (var memory = new MemoryStream())
                        {
                            stream.CopyTo(memory);
                            entries[entry.FullName] = memory.ToArray();
                        }
                    }
                }
            }
            catch (InvalidDataException)
            {
                Debug.LogError("Failed to read data for the AssetBundle: " + path);
                return null;
            }

            return new AssetBundle(Path.GetFileName(path), entries);
        }

        /// <summary>The asset of that name as T (a GameObject template for *.prefab entries, TextAsset for plain ones), or null.</summary>
        public T LoadAsset<T>(string name) where T : Object
        {
            if (_loaded.TryGetValue(name, out var loaded) && loaded != null)
            {
                return loaded as T;
            }

            if (!_entries.TryGetValue(name, out var data))
            {
                return null;
            }

            Object asset = null;
            if (string.Equals(name, ManifestName, StringComparison.OrdinalIgnoreCase))
            {
                asset = new AssetBundleManifest { name = ManifestName };
            }
            else if (Prefab.Fits<T>(name))
            {
                asset = Prefab.Build(TextAsset.Decode(data));
            }
            else if (typeof(T).IsAssignableFrom(typeof(TextAsset)))
            {
                asset = new TextAsset(Path.GetFileNameWithoutExtension(name), data);
            }

            if (asset != null)
            {
                _loaded[name] = asset;
            }

            return asset as T;
        }

        /// <summary>Starts loading an asset; the request is done from the next frame on.</summary>
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
        {
            return new AssetBundleRequest(LoadAsset<T>(name));
        }

        /// <summary>Releases the bundle, destroying the assets loaded from it if asked.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (var asset in _loaded.Values)
                {
                    Destroy(asset);
                }
            }

            _loaded.Clear();
            _destroyed = true;
        }
    }

    /// <summary>An asset load from a bundle in progress.</summary>
    public class AssetBundleRequest : AsyncOperation
    {
        private readonly int _startFrame = Time.frameCount;
        private readonly Object _asset;

        internal AssetBundleRequest(Object asset) => _asset = asset;

        /// <summary>The loaded asset (null if the bundle has no such asset of that type).</summary>
        public Object asset => _asset;

        /// <summary>True from the frame after the request was made.</summary>
        public override bool isDone => Time.frameCount > _startFrame;
    }

    /// <summary>Assets stored under Application.dataPath/Resources.</summary>
    public static class Resources
    {
        /// <summary>Reads Resources/path.prefab as a GameObject template, else Resources/path.* as a TextAsset; null if there is no such file.</summary>
        public static T Load<T>(string path) where T : Object
        {
            var fullPath = Path.Combine(Application.dataPath, "Resources", path);
            if (Prefab.Fits<T>(fullPath + Prefab.Extension) && File.Exists(fullPath + Prefab.Extension))
            {
                return Prefab.Build(File.ReadAllText(fullPath + Prefab.Extension)) as T;
            }

            var folder = Path.GetDirectoryName(fullPath);
            var fileName = Path.GetFileName(fullPath);
            if (!typeof(T).IsAssignableFrom(typeof(TextAsset)) || !Directory.Exists(folder))
            {
                return null;
            }

            var matches = Directory.GetFiles(folder, fileName + ".*");
            return matches.Length == 0 ? null : new TextAsset(fileName, File.ReadAllBytes(matches[0])) as T;
        }

        /// <summary>
        /// Frees an asset's data; the stand-in holds nothing beyond the object. As in the engine, a
        /// GameObject or a component is no single asset and is refused with an error.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload)
        {
            if (assetToUnload is GameObject || assetToUnload is Component)
            {
                Debug.LogError("UnloadAsset takes single assets, not GameObjects or components: " + assetToUnload.name);
            }
        }
    }

    /// <summary>Builds the GameObject templates of prefab assets from their JSON text.</summary>
    internal static class Prefab
    {
        internal const string Extension = ".prefab";

        /// <summary>True when the asset of that name is a prefab and a GameObject is a T.</summary>
        internal static bool Fits<T>(string assetName) =>
            assetName.EndsWith(Extension, StringComparison.OrdinalIgnoreCase) && typeof(T).IsAssignableFrom(typeof(GameObject));

        /// <summary>The template: its hierarchy and components, kept out of the scene and never woken.</summary>
        internal static GameObject Build(string json)
        {
            using (var document = JsonDocument.Parse(json))
            {
                var template = BuildNode(document.RootElement, null);
                template._activeSelf = true;
                return template;
            }
        }

        /// <summary>Builds one object under the parent, inactive (a root) or below an inactive root, so no component wakes.</summary>
        private static GameObject BuildNode(JsonElement node, Transform parent)
        {
            var go = new GameObject(node.GetProperty("name").GetString());
            GameObject.Live.Remove(go);
            if (parent == null)
            {
                go._activeSelf = false;
            }
            else
            {
                go._transform._parent = parent;
                parent._children.Add(go._transform);
            }

            if (node.TryGetProperty("components", out var components))
            {
                foreach (var typeName in components.EnumerateArray())
                {
                    var type = FindType(typeName.GetString());
                    if (type == null)
                    {
                        Debug.LogError("Prefab component type not found: " + typeName.GetString());
                        continue;
                    }

                    go.AddComponent(type);
                }
            }

            if (node.TryGetProperty("children", out var children))
            {
                foreach (var child in children.EnumerateArray())
                {
                    BuildNode(child, go._transform);
                }
            }

            return go;
        }

        /// <summary>The type of that full name in any loaded assembly, or null.</summary>
        private static Type FindType(string fullName)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                var type = assembly.GetType(fullName);
                if (type != null)
                {
                    return type;
                }
            }

            return null;
        }
    }
}
