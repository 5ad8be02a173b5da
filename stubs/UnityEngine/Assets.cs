// Stand-in for Unity's asset and device classes: Resources (a folder on disk plus prefabs the host
// registers), TextAsset, Sprite, AudioClip (blank placeholders), AssetBundle (a text file, one asset
// name a line), WWW, AudioSource (remembers the clips played; there is no sound), Camera (a pinhole
// projection), Material, Shader, renderers and CanvasGroup.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; internal set; }
        /// <summary>
        /// The bytes are the UTF-8 encoding of the decoded text, not the raw file, so a binary file
        /// or one in another encoding does not round-trip as it does in Unity.
        /// </summary>
        public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text ?? ""); } }
    }

    public class Sprite : Object { }

    public class AudioClip : Object { }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            Object a;
            if (EngineHost.assets.TryGetValue(path, out a) && a is T) return (T)a;
            string dir = Path.Combine(EngineHost.resourcesRoot, Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            foreach (var f in Directory.GetFiles(dir).OrderBy(x => x, StringComparer.Ordinal))
                if (Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path))
                {
                    var o = FromFile<T>(f);
                    if (o != null) return o;
                }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var found = new List<T>();
            string prefix = path.TrimEnd('/') + "/";
            foreach (var pair in EngineHost.assets)
                if (pair.Key.StartsWith(prefix) && pair.Value is T) found.Add((T)pair.Value);
            string dir = Path.Combine(EngineHost.resourcesRoot, path);
            if (Directory.Exists(dir))
                foreach (var f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
                {
                    var o = FromFile<T>(f);
                    if (o != null) found.Add(o);
                }
            return found.OrderBy(o => o.name, StringComparer.Ordinal).ToArray();
        }

        /// <summary>TextAsset from a file's text; Sprite and AudioClip as blank placeholders named by the file.</summary>
        static T FromFile<T>(string file) where T : Object
        {
            if (file.EndsWith(".meta")) return null;
            string key = typeof(T).Name + "|" + Path.GetFullPath(file);
            Object o;
            if (!loaded.TryGetValue(key, out o))
            {
                if (typeof(T) == typeof(TextAsset)) o = new TextAsset { text = File.ReadAllText(file) };
                else if (typeof(T) == typeof(Sprite)) o = new Sprite();
                else if (typeof(T) == typeof(AudioClip)) o = new AudioClip();
                else return null;
                o.name = Path.GetFileNameWithoutExtension(file);
                loaded[key] = o;
            }
            return (T)o;
        }

        /// <summary>
        /// Nothing is unloaded here; Unity frees assets no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }

    public class AssetBundle : Object
    {
        List<string> assetNames;

        internal static AssetBundle FromText(string text)
        {
            var b = new AssetBundle();
            b.assetNames = text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToList();
            return b;
        }

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) return null;
            var b = FromText(File.ReadAllText(path));
            b.name = Path.GetFileName(path);
            return b;
        }

        /// <summary>Null where the name is not listed, else a blank asset of type T so named.</summary>
        public T LoadAsset<T>(string name) where T : Object
        {
            foreach (var n in assetNames)
                if (string.Equals(n, name, StringComparison.OrdinalIgnoreCase)) return Make<T>(n);
            return null;
        }

        static T Make<T>(string n) where T : Object
        {
            Object o;
            if (typeof(T) == typeof(GameObject) || typeof(T) == typeof(Object))
            {
                var go = new GameObject(n);
                EngineHost.MakeAsset(go);
                o = go;
            }
            else o = (Object)Activator.CreateInstance(typeof(T), true);
            o.name = n;
            return (T)o;
        }

        public AssetBundleRequest LoadAllAssetsAsync<T>() where T : Object
        {
            // Every listed name gives an object of type T, whereas Unity returns only the bundle's
            // assets that really are of type T.
            return new AssetBundleRequest(assetNames.Select(n => (Object)Make<T>(n)).ToArray());
        }

        /// <summary>
        /// The bundle stays as it is here; Unity unloads it and, with true, also destroys the
        /// objects loaded from it.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        readonly Object[] assets;
        internal AssetBundleRequest(Object[] assets) { this.assets = assets; }
        public Object[] allAssets { get { return isDone ? assets : new Object[0]; } }
    }

    /// <summary>file:// reads the file, http:// GETs (loopback only); done on a later frame.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly int startFrame;
        volatile bool finished;
        byte[] data;
        string err;

        public WWW(string url)
        {
            this.url = url;
            startFrame = Time.frameCount;
            var uri = new Uri(url);
            if (uri.IsFile)
            {
                try { data = File.ReadAllBytes(uri.LocalPath); }
                catch (Exception e) { err = e.Message; }
                finished = true;
            }
            else if (!uri.IsLoopback)
            {
                err = "Cannot connect to destination host";
                finished = true;
            }
            else
            {
                EngineHost.BeginWork();
                System.Threading.Tasks.Task.Run(async () =>
                {
                    try
                    {
                        using (var client = new HttpClient())
                        {
                            var res = await client.GetAsync(uri);
                            data = await res.Content.ReadAsByteArrayAsync();
                            if (!res.IsSuccessStatusCode) err = (int)res.StatusCode + " " + res.ReasonPhrase;
                        }
                    }
                    catch (Exception e) { err = e.Message; }
                    finished = true;
                    EngineHost.EndWork();
                });
            }
        }

        public string url { get; private set; }
        public bool isDone { get { return finished && Time.frameCount > startFrame; } }
        public override bool keepWaiting { get { return !isDone; } }
        public string error { get { return isDone ? err : null; } }
        public byte[] bytes { get { return isDone && data != null ? data : new byte[0]; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
        public AssetBundle assetBundle { get { return isDone && data != null ? AssetBundle.FromText(text) : null; } }
        /// <summary>
        /// Nothing is released or aborted here; Unity's Dispose stops a download that is still
        /// running and frees its data.
        /// </summary>
        public void Dispose() { }
    }

    public class AudioSource : Behaviour
    {
        /// <summary>Host side: every clip played, in order (there is no sound here).</summary>
        [NonSerialized] public List<AudioClip> playedClips = new List<AudioClip>();
        public float volume = 1;
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip != null) playedClips.Add(clip);
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        /// <summary>The enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (var c in Object.FindObjectsOfType<Camera>())
                    if (c.enabled && c.tag == "MainCamera") return c;
                return null;
            }
        }

        /// <summary>Pinhole projection with a vertical field of view onto the Screen's pixels; z is the depth.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = Screen.height, w = Screen.width;
            float f = (h / 2f) / (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
            if (Math.Abs(p.z) < 1e-6f) return new Vector3(w / 2f, h / 2f, 0);
            return new Vector3(w / 2f + f * p.x / p.z, h / 2f + f * p.y / p.z, p.z);
        }
    }

    public class Shader : Object
    {
        static readonly string[] builtIn = { "Standard", "Unlit/Texture", "Unlit/Color", "Mobile/Diffuse", "Particles/Additive", "Sprites/Default", "UI/Default", "Hidden/InternalErrorShader" };
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        /// <summary>A few built-in shaders; null for any other name.</summary>
        public static Shader Find(string name)
        {
            if (Array.IndexOf(builtIn, name) < 0) return null;
            Shader s;
            if (!found.TryGetValue(name, out s)) found[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        public Shader shader;
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source) { shader = source.shader; name = source.name; }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        public Material[] sharedMaterials = new Material[0];
        Material[] instances;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        /// <summary>This renderer's own copies of its shared materials, made on first access.</summary>
        public Material[] materials
        {
            get
            {
                if (instances == null)
                    instances = sharedMaterials.Select(m => new Material(m) { name = m.name + " (Instance)" }).ToArray();
                return instances;
            }
        }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class TrailRenderer : Renderer { }
    public class ParticleSystemRenderer : Renderer { }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }
}
