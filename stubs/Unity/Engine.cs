/*
 * Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement,
 * UnityEngine.Rendering): a small object world with only the members that SRHM and the game
 * stand-in call, not the engine. Objects follow the engine's null rule (a destroyed object
 * compares equal to null), Destroy takes effect at the end of the frame, components get Awake
 * when added, and GameObject.Find walks hierarchy paths among active objects. EngineLoop runs
 * one frame the way the player loop does: physics, every behaviour's Update, OnGUI, then the
 * end-of-frame destroys and any scene load asked for during the frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum FindObjectsSortMode { None }
    public enum PrimitiveType { Sphere, Capsule, Cube }
    public enum KeyCode { C, F6, RightShift }

    public class Object
    {
        internal bool destroyed;
        private static readonly List<Object> PendingDestroys = new List<Object>();

        private string _name;

        public virtual string name { get => _name; set => _name = value; }

        public static bool operator ==(Object x, Object y)
        {
            if (x is null) return y is null || y.destroyed;
            if (y is null) return x.destroyed;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);
        public override bool Equals(object other) => other is Object o ? this == o : other is null && destroyed;
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>Takes effect at the end of the frame; until then the object stays alive.</summary>
        public static void Destroy(Object obj)
        {
            if (obj != null) PendingDestroys.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            if (target is GameObject go) go.persistent = true;
        }

        /// <summary>Components on active objects only, in creation order.</summary>
        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object =>
            GameObject.Live.Where(go => go.activeInHierarchy).SelectMany(go => go.Components.OfType<T>()).ToArray();

        public static T FindAnyObjectByType<T>() where T : Object => FindObjectsByType<T>(FindObjectsSortMode.None).FirstOrDefault();

        internal static void DestroyPending()
        {
            foreach (Object obj in PendingDestroys.ToList()) DestroyNow(obj);
            PendingDestroys.Clear();
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            obj.destroyed = true;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (Component c in go.Components) c.destroyed = true;
                go.transform.SetParent(null, false);
                GameObject.Live.Remove(go);
            }
            else if (obj is Component c)
            {
                c.gameObject.Components.Remove(c);
            }
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> Live = new List<GameObject>();
        internal readonly List<Component> Components = new List<Component>();
        internal bool persistent;
        private bool _activeSelf = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Components.Add(transform);
            Live.Add(this);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value) => _activeSelf = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>The component's Awake runs before this returns.</summary>
        public Component AddComponent(Type componentType)
        {
            var component = (Component)Activator.CreateInstance(componentType, true);
            component.gameObject = this;
            Components.Add(component);
            EngineLoop.SendMessage(component, "Awake");
            return component;
        }

        public T GetComponent<T>() => Components.OfType<T>().FirstOrDefault();
        public Component GetComponent(string type) => Components.FirstOrDefault(c => c.GetType().Name == type);

        /// <summary>
        /// A name with slashes is a hierarchy path from a root object; every object on the way
        /// must be active.
        /// </summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.Split('/');
            IEnumerable<Transform> level = Live.Where(go => go.transform.parent == null).Select(go => go.transform);
            Transform found = null;
            foreach (string part in parts)
            {
                found = level.FirstOrDefault(t => t.name == part && t.gameObject.activeSelf);
                if (found == null) return null;
                level = found.children;
            }
            return found.gameObject;
        }

        /// <summary>A shape one unit across (the capsule two units tall along y) with a renderer and the matching collider.</summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshRenderer>();
            if (type == PrimitiveType.Cube) go.AddComponent<BoxCollider>();
            else if (type == PrimitiveType.Sphere) go.AddComponent<SphereCollider>();
            else go.AddComponent<CapsuleCollider>();
            return go;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        /// <summary>A component goes by its GameObject's name.</summary>
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public Transform transform => gameObject.transform;
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition = Vector3.zero;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent { get; private set; }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.TransformPoint(localPosition);
            set => localPosition = parent == null ? value : parent.InverseTransformPoint(value);
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 inParent = localPosition + localRotation * Vector3.Scale(localScale, point);
            return parent == null ? inParent : parent.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 inParent = parent == null ? point : parent.InverseTransformPoint(point);
            Vector3 v = Quaternion.Inverse(localRotation) * (inParent - localPosition);
            return new Vector3(v.x / localScale.x, v.y / localScale.y, v.z / localScale.z);
        }

        /// <summary>With worldPositionStays the world position is kept; otherwise the local values are.</summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 world = position;
            this.parent?.children.Remove(this);
            this.parent = parent;
            parent?.children.Add(this);
            if (worldPositionStays) position = world;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour { }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;
        /// <summary>0, 1 and 2 lay the capsule along x, y and z.</summary>
        public int direction = 1;
    }

    /// <summary>Moved by its velocity each frame, before the behaviours update.</summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity = Vector3.zero;
        public Vector3 angularVelocity = Vector3.zero;
    }

    public class Renderer : Component
    {
        public Material material;
    }

    public class MeshRenderer : Renderer { }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public static Camera main => FindObjectsByType<Camera>(FindObjectsSortMode.None).FirstOrDefault(c => c.enabled);
    }

    public class Shader : Object
    {
        private static readonly string[] Known = { "HDRP/Lit" };
        public static Shader Find(string name) => Known.Contains(name) ? new Shader { name = name } : null;
    }

    /// <summary>Keeps every property, keyword and tag set on it, and lists them in ToString.</summary>
    public class Material : Object
    {
        private readonly SortedDictionary<string, object> _properties = new SortedDictionary<string, object>();
        private readonly SortedSet<string> _keywords = new SortedSet<string>();
        public int renderQueue;

        public Material(Shader shader) { name = shader.name; }

        public void SetOverrideTag(string tag, string value) => _properties["tag " + tag] = value;
        public void SetInt(string name, int value) => _properties[name] = value;
        public void SetColor(string name, Color value) => _properties[name] = value;
        public void EnableKeyword(string keyword) => _keywords.Add(keyword);
        public void DisableKeyword(string keyword) => _keywords.Remove(keyword);

        public override string ToString() =>
            $"{name} queue {renderQueue} {string.Join(" ", _properties.Select(p => $"{p.Key}={p.Value}"))} keywords {string.Join(" ", _keywords)}";
    }

    public static class Time
    {
        internal const float FrameSeconds = 1f / 60f;
        public static float timeScale = 1f;
        public static float deltaTime => FrameSeconds * timeScale;
    }

    public static class Application
    {
        /// <summary>-1 is the engine's default: no target.</summary>
        public static int targetFrameRate = -1;
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class Random
    {
        private static readonly System.Random Rng = new System.Random();
        public static int Range(int minInclusive, int maxExclusive) => Rng.Next(minInclusive, maxExclusive);
    }

    /// <summary>
    /// Keys and the wheel as the host types them: a key pressed, held or released, or a wheel
    /// delta, takes effect in the next frame. A pressed key is down for that one frame.
    /// </summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> Down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> Pressed = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> ToHold = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> ToRelease = new HashSet<KeyCode>();
        private static float _scroll, _nextScroll;

        public static bool GetKeyDown(KeyCode key) => Down.Contains(key);
        public static bool GetKey(KeyCode key) => Held.Contains(key);
        public static Vector2 mouseScrollDelta => new Vector2(0f, _scroll);
        /// <summary>The legacy wheel axis reads a tenth of the wheel delta.</summary>
        public static float GetAxis(string axisName) => axisName == "Mouse ScrollWheel" ? _scroll / 10f : 0f;

        internal static void Press(KeyCode key) => Pressed.Add(key);
        internal static void Hold(KeyCode key) => ToHold.Add(key);
        internal static void Release(KeyCode key) => ToRelease.Add(key);
        internal static void Scroll(float delta) => _nextScroll += delta;

        internal static void BeginFrame()
        {
            Down.Clear();
            foreach (KeyCode key in Pressed.Concat(ToHold))
            {
                if (Held.Add(key)) Down.Add(key);
            }
            Held.ExceptWith(ToRelease);
            ToRelease.Clear();
            ToHold.Clear();
            _scroll = _nextScroll;
            _nextScroll = 0f;
        }

        internal static void EndFrame()
        {
            Held.ExceptWith(Pressed);
            Pressed.Clear();
            Down.Clear();
            _scroll = 0f;
        }

        internal static void Reset()
        {
            foreach (var set in new[] { Held, Down, Pressed, ToHold, ToRelease }) set.Clear();
            _scroll = _nextScroll = 0f;
        }
    }

    /// <summary>
    /// The player loop. Not an engine API: the host calls it once a frame and resets it between
    /// runs.
    /// </summary>
    internal static class EngineLoop
    {
        internal static bool InFrame;
        private static readonly Dictionary<(Type, string), MethodInfo> Messages = new Dictionary<(Type, string), MethodInfo>();

        internal static void RunFrame()
        {
            InFrame = true;
            Input.BeginFrame();
            foreach (Rigidbody body in Object.FindObjectsByType<Rigidbody>(FindObjectsSortMode.None))
            {
                body.transform.position += body.velocity * Time.deltaTime;
            }
            foreach (MonoBehaviour behaviour in ActiveBehaviours()) SendMessage(behaviour, "Update");
            GUI.BeginPass();
            foreach (MonoBehaviour behaviour in ActiveBehaviours()) SendMessage(behaviour, "OnGUI");
            GUI.EndPass();
            Object.DestroyPending();
            InFrame = false;
            SceneManagement.SceneManager.FinishLoad();
            Input.EndFrame();
        }

        private static MonoBehaviour[] ActiveBehaviours() =>
            Object.FindObjectsByType<MonoBehaviour>(FindObjectsSortMode.None).Where(b => b.enabled).ToArray();

        /// <summary>Calls the named message method, public or not, declared anywhere up the type's bases.</summary>
        internal static void SendMessage(Component target, string message)
        {
            Type type = target.GetType();
            if (!Messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                Messages[(type, message)] = method;
            }
            method?.Invoke(target, null);
        }

        /// <summary>Destroys every object and puts the engine's and the game's static state back.</summary>
        internal static void Reset()
        {
            foreach (GameObject go in GameObject.Live.ToList()) Object.DestroyNow(go);
            Object.DestroyPending();
            Time.timeScale = 1f;
            Application.targetFrameRate = -1;
            Input.Reset();
            GUI.Reset();
            SceneManagement.SceneManager.Reset();
            GameScenes.Reset();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    /// <summary>
    /// Loads one scene at a time: the objects of the old scene, but those kept with
    /// DontDestroyOnLoad, are destroyed, the game builds the new scene's world, and
    /// activeSceneChanged fires. A load asked for during a frame happens at its end.
    /// </summary>
    public static class SceneManager
    {
        private static Scene _active;
        private static string _pending;

        public static event Action<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene() => _active;

        public static void LoadScene(string sceneName)
        {
            _pending = sceneName;
            if (!EngineLoop.InFrame) FinishLoad();
        }

        internal static void FinishLoad()
        {
            if (_pending == null) return;
            Scene previous = _active;
            _active = new Scene { name = _pending };
            _pending = null;
            foreach (GameObject go in GameObject.Live.Where(go => go.transform.parent == null && !go.persistent).ToList())
            {
                Object.DestroyNow(go);
            }
            GameScenes.Build(_active.name);
            activeSceneChanged?.Invoke(previous, _active);
        }

        internal static void Reset()
        {
            activeSceneChanged = null;
            _active = default;
            _pending = null;
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum BlendMode { SrcAlpha, OneMinusSrcAlpha }
    public enum RenderQueue { Transparent }
    public enum CompareFunction { LessEqual }
}
