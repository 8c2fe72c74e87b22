// Stand-in for the Unity engine (not Unity's code): the player loop and the host's entry points.
// Only the host and the tests call this class; the game's code never does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class StandIn
    {
        internal static List<GameObject> world = new List<GameObject>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly List<Action> nextFrame = new List<Action>();
        static float fixedAccumulator;
        public const float FrameTime = 1f / 60f;

        /// <summary>Starts a fresh world: no objects, time at 0, data read from <paramref name="dataDir"/>.</summary>
        public static void Reset(string dataDir)
        {
            foreach (var go in world.ToArray()) Kill(go);
            world.Clear();
            pendingDestroy.Clear();
            nextFrame.Clear();
            fixedAccumulator = 0;
            if (dataDir != null) Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
            Time.Reset();
            Input.Reset();
            Physics2D.contacts.Clear();
            DG.Tweening.DOTween.KillAllInternal();
            SceneManagement.SceneManager.Reset();
            PlayerPrefs.Load();
            Caching.Load();
            Application.quitRequested = false;
        }

        /// <summary>Runs frames of 1/60 s until <paramref name="seconds"/> of game time have passed.</summary>
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < frames; i++) Frame(FrameTime);
        }

        /// <summary>Presses at a screen point during the next frame.</summary>
        public static void Press(Vector2 screenPoint) { Input.Press(screenPoint); }

        public static IEnumerable<GameObject> Objects { get { return world.Where(g => !g._destroyed); } }

        public static void Frame(float dt)
        {
            Networking.UnityWebRequest.WaitInFlight(dt);
            Time.Advance(dt);
            Input.BeginFrame();
            var actions = nextFrame.ToArray();
            nextFrame.Clear();
            foreach (var a in actions) Guard(a);

            foreach (var b in Live<MonoBehaviour>()) if (!b._started) { b._started = true; Send(b, "Start"); }

            fixedAccumulator += Time.deltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixed = true;
                foreach (var b in Live<MonoBehaviour>()) Send(b, "FixedUpdate");
                Physics2D.Step();
                Time.inFixed = false;
            }
            foreach (var b in Live<MonoBehaviour>()) if (b._started) Send(b, "Update");
            foreach (var b in Live<MonoBehaviour>())
                foreach (var co in b._coroutines.ToArray())
                    if (!co.done && Ready(co)) StepCoroutine(b, co);
            foreach (var b in Live<MonoBehaviour>()) b._coroutines.RemoveAll(c => c.done);
            foreach (var b in Live<MonoBehaviour>()) if (b._started) Send(b, "LateUpdate");
            foreach (var b in Live<MonoBehaviour>()) if (b._started) Send(b, "OnGUI");
            foreach (var a in Live<Animator>()) a.Tick();
            foreach (var s in Live<AudioSource>()) s.Tick();
            DG.Tweening.DOTween.Tick(Time.deltaTime, Time.unscaledDeltaTime);
            foreach (var o in pendingDestroy.ToArray()) if (!o._destroyed) DestroyNow(o);
            pendingDestroy.Clear();
            world.RemoveAll(g => g._destroyed);
        }

        internal static List<T> Live<T>() where T : Behaviour
        {
            var list = new List<T>();
            foreach (var go in world.ToArray())
            {
                if (go._destroyed || !go.activeInHierarchy) continue;
                foreach (var c in go._components.ToArray())
                    if (c is T t && !c._destroyed && t._enabled && c._awoken) list.Add(t);
            }
            return list;
        }

        internal static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static void Register(GameObject go) { world.Add(go); }

        internal static Component NewComponent(GameObject go, Type type)
        {
            if (type == typeof(Transform)) return go.transform;
            if (type == typeof(RectTransform))
            {
                if (go.transform is RectTransform) return go.transform;
                Transform old = go.transform;
                var rt = new RectTransform { _go = go, _parent = old._parent, _children = old._children,
                    _localPosition = old._localPosition, _localRotation = old._localRotation, _localScale = old._localScale };
                if (old._parent != null) old._parent._children[old._parent._children.IndexOf(old)] = rt;
                foreach (var c in rt._children) c._parent = rt;
                go._components[0] = rt;
                return rt;
            }
            var comp = (Component)Activator.CreateInstance(type, true);
            comp._go = go;
            go._components.Add(comp);
            return comp;
        }

        internal static void Wake(Component c)
        {
            if (c._awoken) return;
            c._awoken = true;
            Send(c, "Awake");
            if (c is Behaviour b && b._enabled && !c._destroyed) Send(c, "OnEnable");
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (!go._inWorld) return;
            foreach (var c in go._components.ToArray())
            {
                if (c._destroyed) continue;
                if (nowActive)
                {
                    if (!c._awoken) Wake(c);
                    else if (c is Behaviour b && b._enabled) Send(c, "OnEnable");
                }
                else if (c._awoken && c is Behaviour b && b._enabled)
                {
                    Send(c, "OnDisable");
                    if (c is MonoBehaviour m) m.StopAllCoroutines();
                }
            }
            foreach (var child in go.transform._children.ToArray())
                if (child._go._activeSelf) ActiveChanged(child._go, nowActive);
        }

        /// <summary>Sends a message found by name on the component's type, public or not, as Unity does.</summary>
        public static void Send(Component c, string message, params object[] args)
        {
            MethodInfo m = FindMessage(c.GetType(), message, args.Length);
            if (m == null) return;
            try { m.Invoke(c, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        static MethodInfo FindMessage(Type type, string name, int argc)
        {
            var key = (type, name + argc);
            if (messages.TryGetValue(key, out var found)) return found;
            for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(mi => mi.Name == name && mi.GetParameters().Length == argc);
                if (found != null) break;
            }
            messages[key] = found;
            return found;
        }

        internal static void DestroyLater(Object o) { if (!pendingDestroy.Contains(o)) pendingDestroy.Add(o); }

        internal static void DestroyNow(Object o)
        {
            if (o is GameObject go)
            {
                if (go._inWorld && go.activeInHierarchy) ActiveChanged(go, false);
                Kill(go);
                if (go.transform._parent != null) go.transform._parent._children.Remove(go.transform);
            }
            else if (o is Component c)
            {
                // Unity does not permit destroying a Transform and only logs an error; this stub
                // destroys the Transform's whole game object instead.
                if (c is Transform) { DestroyNow(c._go); return; }
                if (c._awoken && c is Behaviour b && b._enabled && c._go.activeInHierarchy) Send(c, "OnDisable");
                if (c._awoken) Send(c, "OnDestroy");
                c._destroyed = true;
                c._go._components.Remove(c);
            }
            else o._destroyed = true;
        }

        static void Kill(GameObject go)
        {
            foreach (var child in go.transform._children.ToArray()) Kill(child._go);
            foreach (var c in go._components.ToArray())
            {
                if (c._awoken && go._inWorld) Send(c, "OnDestroy");
                if (c is MonoBehaviour m) m.StopAllCoroutines();
                c._destroyed = true;
            }
            go._destroyed = true;
        }

        internal static bool Ready(Coroutine co)
        {
            object w = co.waitFor;
            if (w == null) return Time.frameCount > co.yieldFrame;
            if (w is WaitForSeconds s) return Time.time >= s.until;
            if (w is AsyncOperation op) return op.isDone;
            if (w is Coroutine c) return c.done;
            // Any other yielded object resumes on the next frame here, whereas Unity gives some
            // yield instructions their own timing, such as the end of the frame or the next fixed
            // step.
            return Time.frameCount > co.yieldFrame;
        }

        internal static void StepCoroutine(MonoBehaviour owner, Coroutine co)
        {
            while (!co.done)
            {
                if (co.stack.Count == 0) { co.done = true; return; }
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; return; }
                if (!moved) { co.stack.Pop(); continue; }
                object cur = top.Current;
                if (cur is IEnumerator nested) { co.stack.Push(nested); continue; }
                if (cur is WaitForSeconds ws) ws.until = Time.time + ws.seconds;
                co.waitFor = cur;
                co.yieldFrame = Time.frameCount;
                return;
            }
        }

        /// <summary>Deep copy of a game object tree with its components and their serialized field values.</summary>
        internal static GameObject CopyTree(GameObject src, Transform parent)
        {
            var map = new Dictionary<object, object>();
            var pairs = new List<(Component, Component)>();
            GameObject root = CopyNode(src, map, pairs);
            root._name = src.name + "(Clone)";
            foreach (var (from, to) in pairs) CopyFields(from, to, map);
            root.transform._parent = parent;
            if (parent != null) parent._children.Add(root.transform);
            RegisterTree(root);
            if (root.activeInHierarchy) ActiveChanged(root, true);
            return root;
        }

        static GameObject CopyNode(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var dst = new GameObject(src.name, false) { layer = src.layer, tag = src.tag, _activeSelf = src._activeSelf };
            map[src] = dst;
            foreach (var c in src._components)
            {
                if (c._destroyed) continue;
                Component copy = NewComponent(dst, c.GetType());
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (var child in src.transform._children)
            {
                if (child._destroyed) continue;
                GameObject cc = CopyNode(child._go, map, pairs);
                cc.transform._parent = dst.transform;
                dst.transform._children.Add(cc.transform);
            }
            return dst;
        }

        static void RegisterTree(GameObject go)
        {
            go._inWorld = true;
            world.Add(go);
            foreach (var c in go.transform._children) RegisterTree(c._go);
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                bool ownAssembly = t.Assembly == typeof(StandIn).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!ownAssembly && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    // UnityEvent fields keep the clone's own initial value, whereas Unity's
                    // Instantiate copies an event's serialized listeners.
                    if (f.FieldType.IsSubclassOf(typeof(Events.UnityEventBase))) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (v is Object && map.TryGetValue(v, out var mapped)) return mapped;
            if (v is Array arr)
            {
                var copy = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map), i);
                return copy;
            }
            if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (var item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            // Any other reference, such as an instance of a plain serializable class or a
            // dictionary, is shared with the original here. Unity's clone gets its own copy of a
            // serializable class and leaves a field it does not serialize at its initial value.
            return v;
        }
    }
}
