// Stand-in for the Unity engine (not Unity's code): cameras, renderers, 2D physics triggers,
// particle systems, animators and audio. Nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }
    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }

    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float farClipPlane = 1000f;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        public static Camera main
        {
            get
            {
                foreach (var c in StandIn.Live<Camera>()) if (c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }

        /// <summary>
        /// Always an orthographic projection that ignores the camera's rotation, even when
        /// orthographic is false, whereas Unity uses a perspective projection in that case.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(((p.x - c.x) / (2 * orthographicSize * aspect) + 0.5f) * Screen.width,
                ((p.y - c.y) / (2 * orthographicSize) + 0.5f) * Screen.height, p.z - c.z);
        }

        /// <summary>
        /// Uses the same orthographic mapping as WorldToScreenPoint, ignoring rotation and the
        /// orthographic flag, so it also differs from Unity for a perspective camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width - 0.5f) * 2 * orthographicSize * aspect,
                c.y + (p.y / Screen.height - 0.5f) * 2 * orthographicSize, c.z + p.z);
        }
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
        public bool pixelPerfect;
        public float planeDistance = 100f;
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public struct SortingLayer
    {
        public string name { get; private set; }
        public int id { get; private set; }
        static SortingLayer[] all;
        public static SortingLayer[] layers
        {
            get
            {
                // A fixed list of 32 layers named Default, then Layer1 to Layer31, with ids equal
                // to their index; Unity lists only the sorting layers defined in the project,
                // under their own names and ids.
                if (all == null) all = Enumerable.Range(0, 32).Select(i => new SortingLayer { id = i, name = i == 0 ? "Default" : "Layer" + i }).ToArray();
                return (SortingLayer[])all.Clone();
            }
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }

    public enum SpriteDrawMode { Simple = 0, Sliced = 1, Tiled = 2 }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public Vector2 size = Vector2.one;
        public SpriteDrawMode drawMode;
    }

    public class Rigidbody2D : Component
    {
        public float gravityScale = 1f;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        internal Vector2 Center { get { return transform.TransformPoint(offset); } }
        /// <summary>The body on this object or its nearest ancestor; colliders of one body never touch each other.</summary>
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    var body = t.GetComponent<Rigidbody2D>();
                    if (body != null) return body;
                }
                return null;
            }
        }
        /// <summary>
        /// Colliders other than circles and boxes contain no point here, so OverlapPoint never
        /// returns them; Unity tests the real shape of every 2D collider type.
        /// </summary>
        internal virtual bool Contains(Vector2 p) { return false; }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal float WorldRadius { get { var s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }
        internal override bool Contains(Vector2 p) { return (p - Center).magnitude <= WorldRadius; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal Vector2 Half { get { var s = transform.lossyScale; return new Vector2(Math.Abs(size.x * s.x) / 2, Math.Abs(size.y * s.y) / 2); } }
        internal override bool Contains(Vector2 p)
        {
            Vector2 c = Center, h = Half;
            return Math.Abs(p.x - c.x) <= h.x && Math.Abs(p.y - c.y) <= h.y;
        }
    }

    /// <summary>No simulation: only trigger overlaps of colliders, checked every fixed step. As in Unity, a pair
    /// needs a body on at least one side, and colliders of one body do not touch.</summary>
    public static class Physics2D
    {
        internal static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        public static Collider2D OverlapPoint(Vector2 point, int layerMask)
        {
            foreach (var c in StandIn.Live<Collider2D>())
                if (((1 << c.gameObject.layer) & layerMask) != 0 && c.Contains(point)) return c;
            return null;
        }

        static bool Overlap(Collider2D a, Collider2D b)
        {
            if (a is BoxCollider2D && b is CircleCollider2D) return Overlap(b, a);
            if (a is CircleCollider2D ca)
            {
                if (b is CircleCollider2D cb) return (ca.Center - cb.Center).magnitude < ca.WorldRadius + cb.WorldRadius;
                var bb = (BoxCollider2D)b;
                Vector2 c = bb.Center, h = bb.Half, p = ca.Center;
                var nearest = new Vector2(Mathf.Clamp(p.x, c.x - h.x, c.x + h.x), Mathf.Clamp(p.y, c.y - h.y, c.y + h.y));
                return (p - nearest).magnitude < ca.WorldRadius;
            }
            var ba = (BoxCollider2D)a;
            var bx = (BoxCollider2D)b;
            return Math.Abs(ba.Center.x - bx.Center.x) < ba.Half.x + bx.Half.x && Math.Abs(ba.Center.y - bx.Center.y) < ba.Half.y + bx.Half.y;
        }

        /// <summary>
        /// Only scripts on the collider's own object get the message; Unity also sends trigger
        /// messages to the object that holds the collider's attached Rigidbody2D.
        /// </summary>
        static void Tell(Collider2D self, Collider2D other, string message)
        {
            if (!self || !self.gameObject) return;
            foreach (var m in self.gameObject.GetComponents<MonoBehaviour>())
                if (m._awoken && m.enabled) StandIn.Send(m, message, other);
        }

        internal static void Step()
        {
            var live = StandIn.Live<Collider2D>();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider2D a = live[i], b = live[j];
                    if (!a.isTrigger && !b.isTrigger) continue;
                    Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if (ra == rb) continue;
                    if (Overlap(a, b)) now.Add((a, b));
                }
            foreach (var pair in contacts.ToArray())
            {
                if (now.Contains(pair)) continue;
                contacts.Remove(pair);
                Tell(pair.Item1, pair.Item2, "OnTriggerExit2D");
                Tell(pair.Item2, pair.Item1, "OnTriggerExit2D");
            }
            foreach (var pair in now)
            {
                string message = contacts.Add(pair) ? "OnTriggerEnter2D" : "OnTriggerStay2D";
                if (!pair.Item1 || !pair.Item2 || !pair.Item1.isActiveAndEnabled || !pair.Item2.isActiveAndEnabled) continue;
                Tell(pair.Item1, pair.Item2, message);
                Tell(pair.Item2, pair.Item1, message);
            }
        }
    }

    public class ParticleSystem : Component
    {
        internal MinMaxGradient _startColor = new MinMaxGradient { color = Color.white };
        public MainModule main { get { return new MainModule(this); } }

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public MinMaxGradient startColor { get { return system._startColor; } set { system._startColor = value; } }
        }

        public struct MinMaxGradient
        {
            public Color color;
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient { color = color }; }
        }
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        public float normalizedTime { get; internal set; }
        public bool IsName(string name) { return stateName == name; }
    }

    public class Animator : Behaviour
    {
        RuntimeAnimatorController controller;
        [NonSerialized] string state;
        [NonSerialized] float stateTime;
        public AnimatorUpdateMode updateMode;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controller; }
            set { controller = value; state = null; stateTime = 0; }
        }

        /// <summary>
        /// string.GetHashCode can differ between runs on .NET Core, so these ids hold only within
        /// one process; Unity's hash of a name is the same in every run.
        /// </summary>
        public static int StringToHash(string name) { return name.GetHashCode(); }

        public bool HasState(int layerIndex, int stateID)
        {
            return layerIndex == 0 && controller != null && controller.states.Any(s => StringToHash(s.Key) == stateID);
        }

        /// <summary>
        /// Switches state at once and ignores the transition duration, which Unity blends over; an
        /// unknown state name or a missing controller leaves the current state as it is.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration)
        {
            if (controller == null || !controller.states.Any(s => s.Key == stateName)) return;
            state = stateName;
            stateTime = 0;
        }

        /// <summary>
        /// The layer index is ignored, so every layer reports the same single state; with no state
        /// chosen yet, the controller's first entry counts as current.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (controller == null || controller.states.Count == 0) return new AnimatorStateInfo();
            if (state == null) state = controller.states[0].Key;
            float length = controller.states.First(s => s.Key == state).Value;
            return new AnimatorStateInfo { stateName = state, normalizedTime = length <= 0 ? 1f : stateTime / length };
        }

        internal void Tick()
        {
            if (state != null) stateTime += updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
        }
    }

    public class AudioListener : Behaviour
    {
    }

    /// <summary>Keeps its play state and time; no sound is made.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool playOnAwake;
        [NonSerialized] bool playing, paused;
        public float time { get; set; }
        public bool isPlaying { get { return playing && !paused; } }

        public void Play() { playing = true; paused = false; time = 0; }
        public void Stop() { playing = paused = false; time = 0; }
        public void Pause() { paused = true; }
        public void UnPause() { paused = false; }

        internal void Tick()
        {
            if (!isPlaying) return;
            float dt = Time.unscaledDeltaTime;
            time += dt;
            float length = clip == null ? 0 : clip.length;
            if (time >= length)
            {
                if (loop && length > 0) time %= length;
                else Stop();
            }
        }
    }
}
