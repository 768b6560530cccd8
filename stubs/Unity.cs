// Stand-in for the Unity engine (UnityEngine and the sub-namespaces the plugin imports). It is not
// Unity: it keeps a tree of GameObjects with their components, sends the MonoBehaviour messages,
// runs frames when the host asks for them, and prints what is spawned on the network.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
        internal bool destroyed;

        public static implicit operator bool(Object obj) => obj != null && !obj.destroyed;

        public static T Instantiate<T>(T original) where T : Object => (T)original.Copy();

        public static GameObject Instantiate(GameObject original, Transform parent) => original.Clone(parent, null);

        /// <summary>
        /// The rotation argument is ignored here, while Unity applies it to the copy. The stub's
        /// Quaternion holds no values at all.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) =>
            original.Clone(null, position);

        internal virtual Object Copy()
        {
            var copy = (Object)MemberwiseClone();
            copy.name = name + "(Clone)";
            return copy;
        }

        /// <summary>
        /// Destruction happens at once here, with OnDisable and OnDestroy sent during the call,
        /// while Unity defers it to the end of the frame. Objects other than GameObjects and
        /// components are left as they are, while Unity destroys those too.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject gameObject) gameObject.Kill();
            else if (obj is Component component) component.Remove();
        }
    }

    public sealed class GameObject : Object
    {
        /// <summary>The inactive holder of every prefab, so prefabs get no messages.</summary>
        internal static readonly GameObject prefabRoot = new GameObject("Prefabs") { activeSelf = false };

        internal readonly List<Component> components = new List<Component>();
        public bool activeSelf { get; private set; } = true;
        public Transform transform => (Transform)components[0];
        public bool activeInHierarchy => !destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        private GameObject() { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Attach(components.Any(typeof(UI.Graphic).IsAssignableFrom) ? new RectTransform() : new Transform());
            foreach (var type in components) AddComponent(type);
        }

        private Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public Component AddComponent(Type type)
        {
            var component = Attach((Component)Activator.CreateInstance(type, true));
            if (component is Behaviour behaviour)
            {
                Behaviour.all.Add(behaviour);
                if (activeInHierarchy) behaviour.Activate();
            }
            return component;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            activeSelf = value;
            if (was != activeInHierarchy) Broadcast(!was);
        }

        private void Broadcast(bool active)
        {
            foreach (var behaviour in components.OfType<Behaviour>().ToList())
                if (active) behaviour.Activate();
                else behaviour.Deactivate();
            foreach (var child in transform.children.ToList())
                if (child.gameObject.activeSelf) child.gameObject.Broadcast(active);
        }

        internal void Kill()
        {
            if (destroyed) return;
            if (activeInHierarchy) Broadcast(false);
            var own = transform;
            destroyed = own.destroyed = true;
            foreach (var child in own.children.ToList()) child.gameObject.Kill();
            foreach (var component in components.ToList())
                if (component != own) component.Remove();
            own.parent?.children.Remove(own);
        }

        internal override Object Copy() => Clone(null, null);

        /// <summary>Copies the tree inactive, places it, then activates it as the original was.</summary>
        internal GameObject Clone(Transform parent, Vector3? position)
        {
            var copy = CopyTree(prefabRoot.transform, name + "(Clone)");
            copy.activeSelf = false;
            copy.transform.SetParent(parent, false);
            if (position.HasValue) copy.transform.position = position.Value;
            copy.SetActive(activeSelf);
            return copy;
        }

        internal GameObject CopyTree(Transform parent, string copyName)
        {
            var copy = new GameObject { name = copyName, activeSelf = false };
            foreach (var component in components) copy.Attach(component.CloneFor(copy));
            copy.transform.parent = null;
            copy.transform.SetParent(parent, false);
            foreach (var child in transform.children) child.gameObject.CopyTree(copy.transform, child.name);
            copy.activeSelf = activeSelf;
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        /// <summary>A copy for another object, with its own empty UnityEvents.</summary>
        internal virtual Component CloneFor(GameObject owner)
        {
            var copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            for (var type = GetType(); type != typeof(Component); type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (typeof(UnityEventBase).IsAssignableFrom(field.FieldType))
                        field.SetValue(copy, Activator.CreateInstance(field.FieldType));
            return copy;
        }

        internal virtual void Remove()
        {
            gameObject.components.Remove(this);
            destroyed = true;
        }
    }

    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        public Transform parent { get; internal set; }
        public Vector3 localPosition { get; set; }
        public int childCount => children.Count;

        /// <summary>
        /// Position is only the sum of local positions up the tree, while Unity also applies each
        /// parent's rotation and scale.
        /// </summary>
        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public Transform GetChild(int index) => children[index];

        public Transform Find(string path) =>
            path.Split('/').Aggregate(this, (transform, part) => transform?.children.FirstOrDefault(child => child.name == part));

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            var world = position;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays) position = world;
        }

        internal override Component CloneFor(GameObject owner)
        {
            var copy = (Transform)base.CloneFor(owner);
            copy.children = new List<Transform>();
            return copy;
        }
    }

    public class RectTransform : Transform { }

    public class Behaviour : Component
    {
        internal static readonly List<Behaviour> all = new List<Behaviour>();
        private bool awake;
        internal bool started;
        private bool on = true;

        public bool enabled
        {
            get => on;
            set
            {
                if (on == value) return;
                bool live = awake && gameObject.activeInHierarchy;
                on = value;
                if (live) Send(value ? "OnEnable" : "OnDisable");
            }
        }

        public bool isActiveAndEnabled => on && !destroyed && gameObject.activeInHierarchy;

        internal void Send(string message) =>
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)
                ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);

        internal void Activate()
        {
            if (!awake)
            {
                awake = true;
                Send("Awake");
            }
            if (on) Send("OnEnable");
        }

        internal void Deactivate()
        {
            if (awake && on) Send("OnDisable");
        }

        internal override Component CloneFor(GameObject owner)
        {
            var copy = (Behaviour)base.CloneFor(owner);
            copy.awake = copy.started = false;
            all.Add(copy);
            return copy;
        }

        internal override void Remove()
        {
            if (isActiveAndEnabled) Send("OnDisable");
            if (awake) Send("OnDestroy");
            all.Remove(this);
            base.Remove();
        }
    }

    public class MonoBehaviour : Behaviour { }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T { name = typeof(T).Name };
    }

    /// <summary>The frame loop, run by the host: Start once, then FixedUpdate and Update.</summary>
    public static class PlayerLoop
    {
        /// <summary>
        /// FixedUpdate runs exactly once per frame here, and Time.fixedTime advances by the frame's
        /// deltaTime. Unity instead runs FixedUpdate zero or more times per frame on a fixed
        /// timestep.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.fixedTime += deltaTime;
            foreach (var behaviour in Behaviour.all.ToList())
                if (!behaviour.started && behaviour.isActiveAndEnabled)
                {
                    behaviour.started = true;
                    behaviour.Send("Start");
                }
            foreach (var message in new[] { "FixedUpdate", "Update" })
                foreach (var behaviour in Behaviour.all.ToList())
                    if (behaviour.started && behaviour.isActiveAndEnabled) behaviour.Send(message);
        }
    }

    public static class Time
    {
        public static float deltaTime;
        public static float fixedTime;
    }

    public struct Vector3
    {
        public float x, y, z;
        public static readonly Vector3 zero = new Vector3(0, 0, 0);
        public static readonly Vector3 down = new Vector3(0, -1, 0);

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static bool operator ==(Vector3 a, Vector3 b) => a.x == b.x && a.y == b.y && a.z == b.z;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override bool Equals(object other) => other is Vector3 v && this == v;
        public override int GetHashCode() => (x, y, z).GetHashCode();
        public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
    }

    public struct Quaternion
    {
        /// <summary>
        /// This identity holds no components, while Unity's identity rotation is (0, 0, 0, 1).
        /// </summary>
        public static readonly Quaternion identity = default;
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static readonly Color white = new Color(1, 1, 1);
        public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
    }

    public struct Color32
    {
        public byte r, g, b, a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
    }

    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }

        public Vector3 origin { get; }
        public Vector3 direction { get; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
    }

    public struct LayerMask
    {
        public int value;
    }

    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public static class Mathf
    {
        public static float Max(float a, float b) => Math.Max(a, b);
    }

    public static class Random
    {
        /// <summary>
        /// The generator is seeded with a fixed value, so every run gives the same sequence, while
        /// Unity seeds its generator differently at each start.
        /// </summary>
        internal static readonly System.Random generator = new System.Random(1);

        /// <summary>An integer from min to max - 1.</summary>
        public static int Range(int min, int max) => generator.Next(min, max);
    }

    public static class Shader
    {
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        public static int PropertyToID(string name) =>
            ids.TryGetValue(name, out var id) ? id : ids[name] = ids.Count + 1;
    }

    public class Texture : Object { }

    public class Texture2D : Texture { }

    public class Material : Object
    {
        internal Dictionary<int, object> properties = new Dictionary<int, object>();

        public Material(string name) => this.name = name;

        public void SetTexture(int nameID, Texture texture) => properties[nameID] = texture;
        public void SetColor(int nameID, Color color) => properties[nameID] = color;

        internal override Object Copy()
        {
            var copy = (Material)base.Copy();
            copy.properties = new Dictionary<int, object>(properties);
            return copy;
        }
    }

    public class Renderer : Component
    {
        /// <summary>
        /// Reading material here gives back the assigned object itself, while Unity's getter gives
        /// an instance copy of the shared material, made on first access.
        /// </summary>
        public Material material { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public class ParticleSystem : Component
    {
        internal Color startColor = Color.white;
        public MainModule main => new MainModule { system = this };

        public struct MainModule
        {
            internal ParticleSystem system;

            public Color startColor
            {
                get => system.startColor;
                set => system.startColor = value;
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase { }

    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void Invoke() => listeners.ToList().ForEach(call => call());
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
        public void Invoke(T0 arg0) => listeners.ToList().ForEach(call => call(arg0));
    }
}

namespace UnityEngine.Networking
{
    public static class NetworkServer
    {
        public static bool active;

        /// <summary>
        /// Spawn only prints the object's name and position and does not check active, while
        /// Unity's NetworkServer sends the object to clients.
        /// </summary>
        public static void Spawn(GameObject obj) =>
            Console.WriteLine($"[Net] spawned {obj.name} at {obj.transform.position}");

        public static void Destroy(GameObject obj)
        {
            Console.WriteLine($"[Net] destroyed {obj.name}");
            Object.Destroy(obj);
        }
    }
}

namespace UnityEngine.AddressableAssets
{
    using UnityEngine.ResourceManagement.AsyncOperations;

    public static class Addressables
    {
        /// <summary>Loads at once from the stand-in game's asset catalog.</summary>
        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key)
        {
            var asset = RoR2.GameAssets.Load<T>((string)key);
            Console.WriteLine($"[Addressables] loaded {key}");
            return new AsyncOperationHandle<T>(asset);
        }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    /// <summary>An operation that has already completed: handlers run as soon as they are added.</summary>
    public class AsyncOperationHandle<T>
    {
        internal AsyncOperationHandle(T result) => Result = result;

        public T Result { get; }

        public event Action<AsyncOperationHandle<T>> Completed
        {
            add => value(this);
            // Removing a handler does nothing here, while the Addressables handle unsubscribes it.
            remove { }
        }

        public T WaitForCompletion() => Result;
    }
}

namespace UnityEngine.Rendering.PostProcessing
{
    public class PostProcessProfile : ScriptableObject { }

    public class PostProcessVolume : MonoBehaviour
    {
        public bool isGlobal;
        public PostProcessProfile profile;
    }
}
