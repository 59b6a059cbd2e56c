// Stand-in for UnityEngine's assets and their loading: Resources (art is a blank placeholder, a text asset is read from
// the Resources folder beside the program, a prefab is one that Engine.AddPrefab registered, or null), Sprite, Texture, Material, Mesh,
// AudioClip, TextAsset, AssetBundle and WWW (no network: a download fails with an error, a bundle comes from the cache). SAGA_RESOURCES points the
// Resources folder elsewhere.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum FilterMode { Point }

    public enum TextureFormat { RGBA32 = 4 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;

        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false)
        {
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            this.format = format;
            pixels = new Color[width * height];
        }

        public Color GetPixel(int x, int y)
        {
            // Out-of-range coordinates are always clamped here, whereas Unity clamps or repeats
            // them according to the texture's wrap mode.
            return pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        }

        public void SetPixel(int x, int y, Color color)
        {
            pixels[y * width + x] = color;
        }

        public Color[] GetPixels()
        {
            return (Color[])pixels.Clone();
        }

        public void SetPixels(Color[] colors)
        {
            pixels = (Color[])colors.Clone();
        }

        /// <summary>
        /// Does nothing here, since no pixels go anywhere; in Unity, Apply uploads the changed
        /// pixels to the graphics card.
        /// </summary>
        public void Apply()
        {
        }

        public void Apply(bool updateMipmaps)
        {
            Apply();
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; internal set; }
        public Rect rect { get; internal set; }
        /// <summary>
        /// Uses a fixed 100 pixels per unit and a center at zero here, whereas Unity uses the
        /// sprite's own pixelsPerUnit and pivot.
        /// </summary>
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / 100f, rect.height / 100f, 0f)); } }
    }

    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            // Any name gives a new shader here, whereas Unity's Shader.Find returns null for a
            // shader it cannot find.
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            mainTexture = source.mainTexture;
            foreach (KeyValuePair<string, object> kv in source.properties)
                properties[kv.Key] = kv.Value;
        }

        public void SetFloat(string name, float value)
        {
            properties[name] = value;
        }

        public void SetTexture(string name, Texture value)
        {
            properties[name] = value;
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];
        public Color[] colors { get; set; } = new Color[0];
        public int vertexCount { get { return vertices.Length; } }

        public void Optimize()
        {
        }
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        public static string Folder
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("SAGA_RESOURCES");
                return string.IsNullOrEmpty(path) ? Path.Combine(AppContext.BaseDirectory, "Resources") : path;
            }
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string name = Path.GetFileName(path);
            GameObject prefab;
            if (Engine.Prefabs.TryGetValue(path, out prefab))
                return systemTypeInstance == typeof(GameObject) || systemTypeInstance == typeof(Object) ? prefab : prefab.GetComponent(systemTypeInstance);
            if (systemTypeInstance == typeof(TextAsset) || systemTypeInstance == typeof(Object))
            {
                string dir = Path.GetDirectoryName(Path.Combine(Folder, path));
                string file = Directory.Exists(dir) ? Directory.GetFiles(dir, name + ".*").FirstOrDefault() : null;
                return file == null ? null : new TextAsset { name = name, text = File.ReadAllText(file) };
            }
            // An unknown path for an art type still gives a blank placeholder here, where Unity's
            // Resources.Load returns null.
            Object placeholder = null;
            if (systemTypeInstance == typeof(Sprite))
                placeholder = new Sprite { texture = new Texture2D(1, 1) { name = name }, rect = new Rect(0, 0, 1, 1) };
            else if (systemTypeInstance == typeof(Texture2D) || systemTypeInstance == typeof(Texture))
                placeholder = new Texture2D(1, 1);
            else if (systemTypeInstance == typeof(Material))
                placeholder = new Material((Shader)null);
            else if (systemTypeInstance == typeof(AudioClip) || systemTypeInstance == typeof(Mesh))
                placeholder = (Object)Activator.CreateInstance(systemTypeInstance);
            if (placeholder != null)
                placeholder.name = name;
            return placeholder;
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            return LoadAsync(path, typeof(T));
        }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // The asset is loaded and the request finished at once, whereas Unity completes a
            // ResourceRequest on a later frame.
            var request = new ResourceRequest { asset = Load(path, type) };
            request.Finish();
            return request;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Finish();
            return op;
        }
    }

    public class AssetBundle : Object
    {
        // the placeholder art that the cached bundles hold, by bundle: the names that the tests' data give a monster's
        // skin and a battle's location
        static readonly Dictionary<string, string[]> art = new Dictionary<string, string[]>
        {
            { "monsters", new[] { "monsters/orc/orc.prefab" } },
            { "battle_backgrounds", new[] { "forest.prefab" } },
        };

        public Object mainAsset { get; internal set; }

        public string[] GetAllAssetNames()
        {
            string[] names;
            return art.TryGetValue(name, out names) ? names : new string[0];
        }

        // a blank placeholder: the art that Resources gives, the prefab registered under that name, or an empty object
        public T LoadAsset<T>(string path) where T : Object
        {
            Object asset = Resources.Load(Path.ChangeExtension(path, null), typeof(T));
            if (asset == null && typeof(T) == typeof(GameObject))
                asset = new GameObject(Path.GetFileNameWithoutExtension(path)) { asset = true };
            return asset as T;
        }

        /// <summary>
        /// Does nothing here; Unity frees the bundle's data, and also its loaded assets when the
        /// argument is true.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }

    // There is no network here: every download ends at once with an error, as an offline device's would. An asset bundle
    // (the bundles hold art only) is in the device's cache at the version asked: it is there at once, holding blank
    // placeholders (AssetBundle).
    public class WWW : CustomYieldInstruction, IDisposable
    {
        public string url { get; private set; }
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
        public string error { get; private set; }
        public string text { get { return ""; } }
        public byte[] bytes { get { return new byte[0]; } }
        public AssetBundle assetBundle { get; private set; }
        public override bool keepWaiting { get { return false; } }

        public WWW(string url)
        {
            this.url = url;
            error = "Cannot connect to destination host (no network)";
        }

        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            return new WWW(url) { error = null, assetBundle = new AssetBundle { name = Path.GetFileName(url) } };
        }

        public static string EscapeURL(string s)
        {
            return Uri.EscapeDataString(s);
        }

        public void Dispose()
        {
        }
    }
}
