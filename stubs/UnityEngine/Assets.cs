// Stand-in for the Unity engine (not Unity's code): assets, the JSON asset-bundle format of this
// project's stand-in, Resources, Caching and scenes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal Func<bool> doneCheck;
        public bool isDone { get { return doneCheck == null || doneCheck(); } }
        /// <summary>
        /// Progress jumps from 0 to 1 with nothing in between, whereas Unity reports intermediate
        /// progress while an operation runs.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
    }

    /// <summary>A blank placeholder: only its name.</summary>
    public sealed class Sprite : Object
    {
        static readonly Dictionary<string, Sprite> byName = new Dictionary<string, Sprite>();
        internal static Sprite Named(string name)
        {
            if (!byName.TryGetValue(name, out var s) || s._destroyed) byName[name] = s = new Sprite { _name = name };
            return s;
        }
    }

    /// <summary>A blank placeholder clip of a given length.</summary>
    public sealed class AudioClip : Object
    {
        public float length;
    }

    public sealed class Shader : Object
    {
        internal static readonly List<Shader> loaded = new List<Shader>();
        /// <summary>
        /// Only shaders read from bundles can be found here, and other names give null; Unity's
        /// Shader.Find also finds shaders included in the build.
        /// </summary>
        public static Shader Find(string name) { return loaded.FirstOrDefault(s => s && s.name == name); }
        /// <summary>Nothing is drawn, so there is nothing to warm up.</summary>
        public static void WarmupAllShaders() { }
    }

    public class RuntimeAnimatorController : Object
    {
        internal List<KeyValuePair<string, float>> states = new List<KeyValuePair<string, float>>();
    }

    public class AssetBundleManifest : Object
    {
        internal List<(string name, Hash128 hash, string[] deps)> bundles = new List<(string, Hash128, string[])>();
        public string[] GetAllAssetBundles() { return bundles.Select(b => b.name).ToArray(); }
        public Hash128 GetAssetBundleHash(string assetBundleName) { return bundles.FirstOrDefault(b => b.name == assetBundleName).hash; }
        public string[] GetDirectDependencies(string assetBundleName) { return bundles.FirstOrDefault(b => b.name == assetBundleName).deps ?? new string[0]; }
        public string[] GetAllDependencies(string assetBundleName)
        {
            var all = new List<string>();
            var todo = new Queue<string>(GetDirectDependencies(assetBundleName));
            while (todo.Count > 0)
            {
                string d = todo.Dequeue();
                if (all.Contains(d)) continue;
                all.Add(d);
                foreach (var n in GetDirectDependencies(d)) todo.Enqueue(n);
            }
            return all.ToArray();
        }
    }

    public class AssetBundle : Object
    {
        internal List<Object> assets = new List<Object>();

        public Object LoadAsset(string name) { return assets.FirstOrDefault(a => a && string.Equals(a.name, name, StringComparison.OrdinalIgnoreCase)); }
        /// <summary>
        /// This matches by name only and then casts, so if a same-named asset of another type comes
        /// first the result is null; Unity's LoadAsset&lt;T&gt; picks the asset of type T among
        /// same-named ones.
        /// </summary>
        public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name) as T; }
        public Object[] LoadAllAssets() { return assets.Where(a => a).ToArray(); }
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (var a in assets) StandIn.DestroyNow(a);
            _destroyed = true;
        }

        internal static AssetBundle Read(string name, byte[] bytes)
        {
            var bundle = new AssetBundle { _name = name };
            var root = JObject.Parse(System.Text.Encoding.UTF8.GetString(bytes));
            foreach (JObject asset in (JArray)root["assets"] ?? new JArray()) bundle.assets.Add(AssetReader.Read(asset));
            return bundle;
        }
    }

    /// <summary>Reads one ASSET of the stand-in's JSON format (see the design notes).</summary>
    internal static class AssetReader
    {
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        internal static Type FindType(string fullName)
        {
            if (types.TryGetValue(fullName, out var t)) return t;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                t = asm.GetType(fullName);
                if (t != null) break;
            }
            if (t == null) throw new InvalidDataException("Unknown type in asset: " + fullName);
            return types[fullName] = t;
        }

        internal static Object Read(JObject a)
        {
            string name = (string)a["name"];
            Type type = FindType((string)a["type"]);
            Object result;
            if (type == typeof(GameObject)) result = ReadNode((JObject)a["root"]);
            else if (type == typeof(AssetBundleManifest))
            {
                var m = new AssetBundleManifest();
                foreach (JObject b in (JArray)a["bundles"])
                    m.bundles.Add(((string)b["name"], Hash128.Parse((string)b["hash"]), (b["dependencies"] ?? new JArray()).Select(d => (string)d).ToArray()));
                result = m;
            }
            else if (type == typeof(AudioClip)) result = new AudioClip { length = (float?)a["length"] ?? 0f };
            else if (type == typeof(Shader)) { var s = new Shader(); Shader.loaded.Add(s); result = s; }
            else if (type == typeof(RuntimeAnimatorController))
            {
                var c = new RuntimeAnimatorController();
                foreach (JObject s in (JArray)a["states"] ?? new JArray()) c.states.Add(new KeyValuePair<string, float>((string)s["name"], (float?)s["length"] ?? 0f));
                result = c;
            }
            else if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                var so = ScriptableObject.CreateInstance(type);
                Fill(so, (JObject)a["fields"]);
                result = so;
            }
            else throw new InvalidDataException("Unsupported asset type " + type);
            result._name = name;
            return result;
        }

        static GameObject ReadNode(JObject node)
        {
            var go = new GameObject((string)node["name"], false)
            {
                _activeSelf = (bool?)node["active"] ?? true,
                layer = (int?)node["layer"] ?? 0,
                tag = (string)node["tag"] ?? "Untagged",
            };
            foreach (JObject c in (JArray)node["components"] ?? new JArray())
            {
                Component comp = StandIn.NewComponent(go, FindType((string)c["type"]));
                Fill(comp, (JObject)c["fields"]);
            }
            foreach (JObject child in (JArray)node["children"] ?? new JArray())
            {
                GameObject cg = ReadNode(child);
                cg.transform._parent = go.transform;
                go.transform._children.Add(cg.transform);
            }
            return go;
        }

        /// <summary>Sets public fields, [SerializeField] fields and settable properties by name.</summary>
        internal static void Fill(object target, JObject fields)
        {
            if (fields == null) return;
            foreach (var p in fields.Properties())
            {
                MemberInfo m = Member(target.GetType(), p.Name);
                if (m is FieldInfo f) f.SetValue(target, Convert(p.Value, f.FieldType));
                else if (m is PropertyInfo pi) pi.SetValue(target, Convert(p.Value, pi.PropertyType));
                else throw new InvalidDataException(target.GetType() + " has no serialized field " + p.Name);
            }
        }

        static MemberInfo Member(Type type, string name)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null; t = t.BaseType)
            {
                var f = t.GetField(name, all);
                if (f != null && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null || t.Assembly == typeof(StandIn).Assembly)) return f;
                var p = t.GetProperty(name, all);
                if (p != null && p.CanWrite) return p;
            }
            return null;
        }

        internal static object Convert(JToken v, Type type)
        {
            if (v == null || v.Type == JTokenType.Null) return null;
            if (type == typeof(Vector2)) return new Vector2((float)v[0], (float)v[1]);
            if (type == typeof(Vector3)) return new Vector3((float)v[0], (float)v[1], v.Count() > 2 ? (float)v[2] : 0f);
            if (type == typeof(Color)) return new Color((float)v[0], (float)v[1], (float)v[2], v.Count() > 3 ? (float)v[3] : 1f);
            if (type == typeof(Color32)) return (Color32)new Color((float)v[0], (float)v[1], (float)v[2], v.Count() > 3 ? (float)v[3] : 1f);
            if (type == typeof(Sprite)) return Sprite.Named((string)v);
            if (type == typeof(Hash128)) return Hash128.Parse((string)v);
            if (type.IsArray)
            {
                var src = (JArray)v;
                var arr = Array.CreateInstance(type.GetElementType(), src.Count);
                for (int i = 0; i < src.Count; i++) arr.SetValue(Convert(src[i], type.GetElementType()), i);
                return arr;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (System.Collections.IList)Activator.CreateInstance(type);
                foreach (var item in (JArray)v) list.Add(Convert(item, type.GetGenericArguments()[0]));
                return list;
            }
            if (v.Type == JTokenType.Object && !type.IsPrimitive && type != typeof(string))
            {
                object o = Activator.CreateInstance(type, true);
                Fill(o, (JObject)v);
                return o;
            }
            if (type.IsEnum) return Enum.ToObject(type, (long)v);
            return v.ToObject(type);
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        public static T Load<T>(string path) where T : Object
        {
            if (!loaded.TryGetValue(path, out var o) || !o)
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
                if (!File.Exists(file)) return null;
                loaded[path] = o = AssetReader.Read(JObject.Parse(File.ReadAllText(file)));
            }
            return o as T;
        }
        /// <summary>
        /// Returns an operation that is already done and frees nothing, while Unity's
        /// UnloadUnusedAssets unloads unreferenced assets asynchronously.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }

    public sealed class Cache
    {
        public long spaceOccupied { get { return Caching.SpaceOccupied(); } }
    }

    /// <summary>Bundles fetched with a hash, kept (url, hash, bytes) in cache.json under persistentDataPath and
    /// matched by url and hash. A request's thread may store while the game reads, hence the lock.</summary>
    public static class Caching
    {
        internal static JArray entries = new JArray();
        static readonly object gate = new object();
        static string Dir { get { return Path.Combine(Application.persistentDataPath, "bundle_cache"); } }
        static string Index { get { return Path.Combine(Application.persistentDataPath, "cache.json"); } }

        public static Cache defaultCache { get { return new Cache(); } }

        internal static void Load() { lock (gate) entries = File.Exists(Index) ? JArray.Parse(File.ReadAllText(Index)) : new JArray(); }

        /// <summary>The bundle's file name in a url.</summary>
        internal static string Key(string url) { return Path.GetFileName(Unescaped(url)); }
        static string Unescaped(string url) { return Uri.UnescapeDataString(url.Split('?')[0]); }

        static JObject Find(string url, Hash128 hash)
        {
            return entries.OfType<JObject>().FirstOrDefault(e => Unescaped((string)e["url"]) == Unescaped(url) && (string)e["hash"] == hash.ToString());
        }

        internal static long SpaceOccupied() { lock (gate) return entries.Sum(e => (long)e["bytes"]); }

        public static bool IsVersionCached(string url, Hash128 hash) { lock (gate) return Find(url, hash) != null; }

        internal static byte[] Read(string url, Hash128 hash)
        {
            lock (gate)
            {
                var e = Find(url, hash);
                return e == null ? null : File.ReadAllBytes(Path.Combine(Dir, (string)e["file"]));
            }
        }

        internal static void Store(string url, Hash128 hash, byte[] bytes)
        {
            lock (gate)
            {
                if (Find(url, hash) != null) return;
                Directory.CreateDirectory(Dir);
                string file = Guid.NewGuid().ToString("N") + "." + Key(url);
                File.WriteAllBytes(Path.Combine(Dir, file), bytes);
                entries.Add(new JObject { ["url"] = url, ["hash"] = hash.ToString(), ["bytes"] = bytes.LongLength, ["file"] = file });
                File.WriteAllText(Index, entries.ToString());
            }
        }

        public static bool ClearCache()
        {
            lock (gate)
            {
                if (Directory.Exists(Dir)) Directory.Delete(Dir, true);
                entries = new JArray();
                File.WriteAllText(Index, entries.ToString());
            }
            // This stub always reports success, while Unity returns false when the cache is in use
            // and cannot be cleared.
            return true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    /// <summary>No scene is written: loading one clears the objects not kept by DontDestroyOnLoad.</summary>
    public static class SceneManager
    {
        static Scene active = new Scene { name = "launch" };
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        internal static void Reset() { active = new Scene { name = "launch" }; }
        public static Scene GetActiveScene() { return active; }

        /// <summary>
        /// Any scene name loads here, one frame later; Unity returns null and logs an error for a
        /// scene that is not in the build.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            bool done = false;
            StandIn.nextFrame.Add(() =>
            {
                foreach (var go in StandIn.world.ToArray())
                    if (!go._destroyed && go.transform._parent == null && !go._keep) StandIn.DestroyNow(go);
                active = new Scene { name = sceneName };
                done = true;
                sceneLoaded?.Invoke(active, LoadSceneMode.Single);
            });
            return new AsyncOperation { doneCheck = () => done };
        }
    }
}
