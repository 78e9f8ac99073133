// Stand-in for the UnityEngine engine, which can't run here: the members this game's scripts call, and
// a small host (Engine) that plays the engine's part: MonoBehaviour lifecycle, frames, Instantiate,
// an orthographic camera ray and raycasts against sphere colliders. It renders nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public class SerializeField : Attribute { }
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class ColorUsageAttribute : Attribute { public ColorUsageAttribute(bool showAlpha, bool hdr) { } }

    public class Object {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object self) => self != null && !self.destroyed;

        /// <summary>Copies the hierarchy with its serialized fields; references into it point at the copies.</summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            var copy = Engine.Copy(original as GameObject ?? ((Component)(Object)original).gameObject, null, map, pairs);
            foreach (var (from, to) in pairs) Engine.CopyFields(from, to, map);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            Engine.Wake(copy);
            return (T)map[original];
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.Live().SelectMany(x => x.components).OfType<T>().ToArray();
    }

    public sealed class GameObject : Object {
        internal readonly List<Component> components = new();
        internal bool asset;
        public int layer;
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        public Transform transform { get; }

        public GameObject(string name = "GameObject") {
            this.name = name;
            transform = (Transform)Add(typeof(Transform));
            Engine.objects.Add(this);
        }

        internal Component Add(Type type) {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T AddComponent<T>() where T : Component {
            var component = (T)Add(typeof(T));
            Engine.Fill(component);
            if (Engine.Playing && !asset && activeInHierarchy && component is MonoBehaviour behaviour) behaviour.Enable();
            return component;
        }

        public void SetActive(bool value) {
            var before = Behaviours().Where(x => x.gameObject.activeInHierarchy).ToList();
            activeSelf = value;
            if (!Engine.Playing || asset) return;
            foreach (var behaviour in Behaviours()) {
                var now = behaviour.gameObject.activeInHierarchy;
                if (now && !before.Contains(behaviour)) behaviour.Enable();
                else if (!now && before.Contains(behaviour)) behaviour.Call("OnDisable");
            }
        }

        internal IEnumerable<GameObject> Tree() => transform.children.SelectMany(x => x.gameObject.Tree()).Prepend(this);
        internal IEnumerable<MonoBehaviour> Behaviours() => Tree().SelectMany(x => x.components).OfType<MonoBehaviour>().ToList();

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>(bool includeInactive = false) =>
            Tree().Where(x => includeInactive || x.activeInHierarchy).Select(x => x.GetComponent<T>()).FirstOrDefault(x => x != null);

        public T GetComponentInParent<T>() {
            for (var t = transform; t is not null; t = t.parent) {
                var component = t.gameObject.GetComponent<T>();
                if (component != null) return component;
            }
            return default;
        }

        public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
    }

    public class Transform : Component {
        internal Transform _parent;
        internal readonly List<Transform> children = new();
        [SerializeField] private Vector3 _localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion rotation = Quaternion.identity;

        public Vector3 position {
            // The world position is the parent's position plus the local offset. Parent rotation
            // and scale are ignored, unlike Unity, which applies both.
            get => _parent is null ? _localPosition : _parent.position + _localPosition;
            set => _localPosition = _parent is null ? value : value - _parent.position;
        }

        public Transform parent { get => _parent; set => SetParent(value); }

        public void SetParent(Transform newParent) {
            var world = position;
            _parent?.children.Remove(this);
            _parent = newParent;
            newParent?.children.Add(this);
            position = world;
        }
    }

    public class MonoBehaviour : Component {
        private static readonly Dictionary<(Type, string), MethodInfo> Messages = new();
        internal bool awoken, started;

        internal void Call(string message) {
            if (!Messages.TryGetValue((GetType(), message), out var method)) {
                for (var type = GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
                    method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                Messages[(GetType(), message)] = method;
            }
            // DoNotWrapExceptions lets a message's exception reach the caller and stop the frame.
            // Unity instead logs it and runs the other scripts.
            method?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        internal void Enable() {
            if (!awoken) {
                awoken = true;
                Call("Awake");
            }
            Call("OnEnable");
        }
    }

    /// <summary>The host's side of the engine: sets the scene going, runs frames, clears the scene.</summary>
    public static class Engine {
        internal static readonly List<GameObject> objects = new();
        public static bool Playing { get; private set; }

        internal static IEnumerable<GameObject> Live() => objects.Where(x => x.activeInHierarchy);
        static List<MonoBehaviour> Behaviours() => Live().SelectMany(x => x.components).OfType<MonoBehaviour>().ToList();

        /// <summary>Makes a hierarchy a prefab: an asset with no lifecycle that no search finds.</summary>
        public static void Asset(GameObject prefab) {
            foreach (var go in prefab.Tree()) {
                go.asset = true;
                objects.Remove(go);
            }
        }

        public static void Play() {
            Playing = true;
            foreach (var root in objects.Where(x => x.transform.parent is null).ToList()) Wake(root);
        }

        internal static void Wake(GameObject root) {
            foreach (var behaviour in root.Behaviours())
                if (behaviour.gameObject.activeInHierarchy) behaviour.Enable();
        }

        public static void Frame(float deltaTime) {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            // Starts run until none is pending, so objects made in a Start get theirs this frame.
            List<MonoBehaviour> pending;
            while ((pending = Behaviours().Where(x => !x.started).ToList()).Count > 0)
                foreach (var behaviour in pending) {
                    behaviour.started = true;
                    behaviour.Call("Start");
                }
            foreach (var behaviour in Behaviours())
                if (behaviour.started && behaviour.gameObject.activeInHierarchy) behaviour.Call("Update");
            DG.Tweening.Tween.Tick(deltaTime);
        }

        public static void Clear() {
            foreach (var behaviour in Behaviours().Where(x => x.awoken)) behaviour.Call("OnDisable");
            foreach (var go in objects) {
                go.destroyed = true;
                go.components.ForEach(x => x.destroyed = true);
            }
            objects.Clear();
            Playing = false;
            Time.time = 0;
            DG.Tweening.Tween.Clear();
        }

        internal static GameObject Copy(GameObject source, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs) {
            var go = new GameObject(source.name) { layer = source.layer };
            if (!source.activeSelf) go.SetActive(false);
            map[source] = go;
            go.transform.SetParent(parent);
            foreach (var component in source.components) {
                var copy = component is Transform ? go.transform : go.Add(component.GetType());
                map[component] = copy;
                pairs.Add((component, copy));
            }
            foreach (var child in source.transform.children) Copy(child.gameObject, go.transform, map, pairs);
            return go;
        }

        static IEnumerable<FieldInfo> Serialized(Type type) {
            for (; type != null; type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!field.IsInitOnly && (field.IsPublic || field.IsDefined(typeof(SerializeField))))
                        yield return field;
        }

        static bool IsSerializable(Type type) =>
            type != typeof(string) && !typeof(Object).IsAssignableFrom(type) && type.IsDefined(typeof(SerializableAttribute), false);

        internal static void CopyFields(object from, object to, Dictionary<object, object> map) {
            foreach (var field in Serialized(from.GetType())) field.SetValue(to, CopyValue(field.GetValue(from), map));
        }

        static object CopyValue(object value, Dictionary<object, object> map) {
            if (value == null || value is string || value.GetType().IsValueType) return value;
            // An object met twice maps to one copy, so fields sharing a BoolReference still share
            // one in the clone. Unity's serializer gives each field its own copy of a plain
            // serializable object.
            if (map.TryGetValue(value, out var copy)) return copy;
            if (value is Object) return value;
            if (value is Array array) {
                var arrayCopy = (Array)array.Clone();
                map[value] = arrayCopy;
                for (var i = 0; i < array.Length; i++) arrayCopy.SetValue(CopyValue(array.GetValue(i), map), i);
                return arrayCopy;
            }
            // A public field whose class lacks [Serializable] becomes null in the copy. Unity
            // skips such a field and leaves the clone's initial value.
            if (!IsSerializable(value.GetType())) return null;
            copy = map[value] = Activator.CreateInstance(value.GetType(), true);
            CopyFields(value, copy, map);
            return copy;
        }

        /// <summary>As Unity's serializer does, gives null serialized arrays and plain objects a value.</summary>
        internal static void Fill(object target) {
            foreach (var field in Serialized(target.GetType())) {
                if (field.GetValue(target) != null) continue;
                if (field.FieldType.IsArray) field.SetValue(target, Array.CreateInstance(field.FieldType.GetElementType(), 0));
                else if (IsSerializable(field.FieldType) && !field.FieldType.IsAbstract) {
                    var value = Activator.CreateInstance(field.FieldType, true);
                    Fill(value);
                    field.SetValue(target, value);
                }
            }
        }
    }

    public class Camera : Component {
        public float orthographicSize = 5;
        /// <summary>
        /// The screen is fixed at 800 by 600 pixels and always orthographic. In Unity, pixelWidth
        /// and pixelHeight are read-only from the screen and a new camera is perspective.
        /// </summary>
        public int pixelWidth = 800, pixelHeight = 600;

        /// <summary>
        /// This returns the first camera on a live object. Unity returns the first enabled camera
        /// tagged MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectOfType<Camera>();

        float UnitsPerPixel => 2 * orthographicSize / pixelHeight;

        /// <summary>Orthographic, looking along +z.</summary>
        public Ray ScreenPointToRay(Vector3 point) {
            var c = transform.position;
            return new Ray(new Vector3(c.x + (point.x - pixelWidth / 2f) * UnitsPerPixel, c.y + (point.y - pixelHeight / 2f) * UnitsPerPixel, c.z), new Vector3(0, 0, 1));
        }

        public Vector3 WorldToScreenPoint(Vector3 point) {
            var c = transform.position;
            return new Vector3((point.x - c.x) / UnitsPerPixel + pixelWidth / 2f, (point.y - c.y) / UnitsPerPixel + pixelHeight / 2f, point.z - c.z);
        }
    }

    public abstract class Collider : Component {
        internal abstract bool Raycast(Ray ray, out float distance);
    }

    public class SphereCollider : Collider {
        public float radius = 0.5f;

        internal override bool Raycast(Ray ray, out float distance) {
            var offset = ray.origin - transform.position;
            float b = Vector3.Dot(offset, ray.direction), c = Vector3.Dot(offset, offset) - radius * radius, d = b * b - c;
            distance = MathF.Max(0, -b - MathF.Sqrt(MathF.Max(d, 0)));
            // A ray starting inside the sphere hits at distance 0, and the radius ignores scale.
            // In Unity, a raycast misses a collider containing its origin, and the radius scales
            // with the object.
            return d >= 0 && (c <= 0 || b < 0);
        }
    }

    public struct Ray {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit {
        public Collider collider;
        public float distance;
    }

    public struct LayerMask {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new() { value = value };
    }

    public static class Physics {
        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance, int layerMask) {
            var count = 0;
            foreach (var collider in Object.FindObjectsOfType<Collider>()) {
                if (count == results.Length) break;
                if ((layerMask & 1 << collider.gameObject.layer) != 0 && collider.Raycast(ray, out var distance) && distance <= maxDistance)
                    results[count++] = new RaycastHit { collider = collider, distance = distance };
            }
            return count;
        }
    }

    public static class Input {
        /// <summary>Set by the host.</summary>
        public static Vector3 mousePosition { get; set; }
    }

    public static class Time {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public class Animator : Component {
        private readonly Dictionary<string, bool> _bools = new();
        private string _state = "";

        /// <summary>
        /// Parameters are only stored and only Play changes the state. In Unity, the controller's
        /// transitions react to parameters.
        /// </summary>
        public void SetBool(string name, bool value) => _bools[name] = value;
        public bool GetBool(string name) => _bools.TryGetValue(name, out var value) && value;
        public void Play(string stateName) => _state = stateName;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new(layerIndex == 0 ? _state : "");
    }

    public readonly struct AnimatorStateInfo {
        private readonly string _name;
        internal AnimatorStateInfo(string name) => _name = name;
        /// <summary>
        /// Only the bare state name matches here, while Unity also accepts the layer-qualified
        /// name.
        /// </summary>
        public bool IsName(string name) => _name == name;
    }

    public class Renderer : Component {
        [SerializeField] private Material _material = new();
        public Material material => _material;
    }

    public class SpriteRenderer : Renderer {
        public Color color = Color.white;
    }

    [Serializable]
    public class Material {
        /// <summary>
        /// Color is a field here, so material.color.a can be written in place. In Unity it is a
        /// property returning a copy, and that assignment does not compile.
        /// </summary>
        public Color color = Color.white;
    }

    public struct Vector2 {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static implicit operator Vector3(Vector2 v) => new(v.x, v.y);
        public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
    }

    public struct Vector3 {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 one => new(1, 1, 1);
        public float magnitude => MathF.Sqrt(Dot(this, this));
        /// <summary>
        /// A zero vector gives NaN components here; Unity returns the zero vector.
        /// </summary>
        public Vector3 normalized => this * (1 / magnitude);
        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
        public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
    }

    public struct Quaternion {
        public float x, y, z, w;
        public static Quaternion identity => new() { w = 1 };
    }

    public struct Color {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new(1, 1, 1);
    }

    public static class Mathf {
        /// <summary>
        /// The tolerance is fixed at 1e-5, whereas Unity scales it with the larger magnitude of the
        /// two values.
        /// </summary>
        public static bool Approximately(float a, float b) => MathF.Abs(a - b) < 1e-5f;
    }
}

namespace UnityEngine.Serialization {
    public class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}

namespace UnityEngine.Events {
    /// <summary>Listeners are not serialized, so Instantiate does not copy them.</summary>
    [Serializable]
    public class UnityEvent {
        private readonly List<Action> _calls = new();
        public void AddListener(Action call) => _calls.Add(call);
        public void RemoveListener(Action call) => _calls.Remove(call);
        public void Invoke() => Array.ForEach(_calls.ToArray(), x => x());
    }

    [Serializable]
    public class UnityEvent<T> {
        private readonly List<Action<T>> _calls = new();
        public void AddListener(Action<T> call) => _calls.Add(call);
        public void RemoveListener(Action<T> call) => _calls.Remove(call);
        public void Invoke(T arg) => Array.ForEach(_calls.ToArray(), x => x(arg));
    }
}
