// Stands in for the Unity engine: objects, components, the frame loop, coroutines, time and input.
// Plain: no rendering; the host program calls Engine.Frame once a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Clones a GameObject with its children and components, field values copied; for a
        /// component, returns the clone's.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(object)original).gameObject;
            GameObject copy = Clone(source, null);
            copy.name += "(Clone)";
            return original is Component c ? (T)(object)copy.components[source.components.IndexOf(c)] : (T)(object)copy;
        }

        private static GameObject Clone(GameObject source, Transform parent)
        {
            GameObject copy = new GameObject(source.name) { layer = source.layer, active = source.active };
            copy.transform.SetParent(parent);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component component in source.components)
            {
                if (component is Transform)
                    continue;
                // This is a shallow copy. Unlike Unity, references to objects inside the copied
                // hierarchy still point at the originals, and the clone's Awake waits for the next
                // Engine.Frame instead of running within Instantiate.
                Component clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                if (clone is MonoBehaviour behaviour)
                    behaviour.awoken = behaviour.started = false;
                copy.components.Add(clone);
            }
            foreach (Transform child in source.transform.children)
                Clone(child.gameObject, copy.transform);
            return copy;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];

        internal bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : class => components.Find(c => c is T) as T;

        /// <summary>
        /// Searches this object first, then its children depth first.
        /// </summary>
        public T GetComponentInChildren<T>() where T : class
        {
            T found = GetComponent<T>();
            // Unlike Unity's default, this also finds components on inactive children.
            foreach (Transform child in transform.children)
                found = found ?? child.gameObject.GetComponentInChildren<T>();
            return found;
        }

        public void SetActive(bool value) => active = value;
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() where T : class => gameObject.GetComponentInChildren<T>();
    }

    /// <summary>
    /// A parent offsets its children's positions and turns their rotations; scale is its own.
    /// </summary>
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get; private set; }

        public Vector3 position
        {
            // Unlike Unity, the parent's rotation and scale don't act on the local position; the
            // parent's position is only added.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        /// <summary>
        /// Keeps the world position and rotation.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            position = worldPosition;
            rotation = worldRotation;
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;
        public bool enabled = true;

        /// <summary>
        /// The routine runs on if this behaviour's object is deactivated, where Unity stops it, and
        /// no Coroutine is returned.
        /// </summary>
        public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(routine);
    }

    public class WaitForEndOfFrame { }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    /// <summary>
    /// The host's side: it loads a scene, leaves prefabs out of it, and runs one frame at a time.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();

        private class Routine
        {
            public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public float wake;
            public int frame;
        }

        private static readonly List<Routine> routines = new List<Routine>();
        private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private static int frame;

        /// <summary>
        /// Drops every object of the running scene; what is created next belongs to the new one.
        /// </summary>
        public static void Load()
        {
            objects.Clear();
            routines.Clear();
            touching.Clear();
            AudioSource.played.Clear();
        }

        /// <summary>
        /// Keeps a prefab out of the running scene, as an asset is.
        /// </summary>
        public static void Asset(GameObject prefab)
        {
            objects.Remove(prefab);
            foreach (Transform child in prefab.transform.children)
                Asset(child.gameObject);
        }

        /// <summary>
        /// One frame: the behaviours' Awake, Start and Update, the coroutines that are due, the
        /// triggers entered, then the frame's input is cleared.
        /// </summary>
        public static void Frame(float seconds)
        {
            frame++;
            Time.unscaledDeltaTime = seconds;
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;

            List<MonoBehaviour> live = All<MonoBehaviour>();
            foreach (MonoBehaviour behaviour in live)
                if (!behaviour.awoken)
                {
                    behaviour.awoken = true;
                    Send(behaviour, "Awake");
                }
            foreach (MonoBehaviour behaviour in live)
                if (!behaviour.started)
                {
                    // Start runs here even on a disabled behaviour; Unity waits until the
                    // behaviour is enabled.
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            foreach (MonoBehaviour behaviour in live)
                if (behaviour.enabled)
                    Send(behaviour, "Update");

            foreach (Routine routine in routines.ToArray())
                if (routine.frame < frame && Time.time >= routine.wake)
                    Step(routine);

            List<Collider> colliders = All<Collider>();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    // Unlike Unity, no Rigidbody is needed and layers are not filtered. Only
                    // OnTriggerEnter is sent, never OnTriggerStay or OnTriggerExit.
                    if ((a.isTrigger || b.isTrigger) && a.bounds.Intersects(b.bounds))
                    {
                        now.Add((a, b));
                        if (!touching.Contains((a, b)))
                        {
                            SendAll(a.gameObject, "OnTriggerEnter", b);
                            SendAll(b.gameObject, "OnTriggerEnter", a);
                        }
                    }
                }
            touching = now;
            Input.Clear();
        }

        internal static List<T> All<T>() where T : Component
        {
            List<T> found = new List<T>();
            foreach (GameObject go in objects)
                if (go.activeInHierarchy)
                    foreach (Component component in go.components)
                        if (component is T t)
                            found.Add(t);
            return found;
        }

        internal static void StartCoroutine(IEnumerator routine)
        {
            Routine started = new Routine();
            started.stack.Push(routine);
            routines.Add(started);
            Step(started);
        }

        /// <summary>
        /// Runs to the next yield: a nested IEnumerator runs to its end first, WaitForSeconds
        /// waits scaled time, anything else waits for the next frame.
        /// </summary>
        private static void Step(Routine routine)
        {
            routine.frame = frame;
            while (routine.stack.Count > 0)
            {
                IEnumerator top = routine.stack.Peek();
                if (!top.MoveNext())
                    routine.stack.Pop();
                else if (top.Current is IEnumerator nested)
                    routine.stack.Push(nested);
                else
                {
                    // WaitForEndOfFrame, which Unity resumes late in the same frame, waits here
                    // for the next frame like any other value.
                    routine.wake = Time.time + ((top.Current as WaitForSeconds)?.seconds ?? 0);
                    return;
                }
            }
            routines.Remove(routine);
        }

        private static void SendAll(GameObject target, string message, params object[] args)
        {
            foreach (Component component in target.components.ToArray())
                if (component is MonoBehaviour behaviour)
                    Send(behaviour, message, args);
        }

        /// <summary>
        /// Calls the behaviour's method of that name, public or not, where it has one.
        /// </summary>
        private static void Send(MonoBehaviour behaviour, string message, params object[] args)
        {
            (Type, string) key = (behaviour.GetType(), message);
            if (!messages.TryGetValue(key, out MethodInfo method))
                messages[key] = method = key.Item1.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // An exception from the message leaves Frame here, whereas Unity logs it and goes on.
            method?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
    }

    public static class Time
    {
        public static float time, deltaTime, unscaledDeltaTime, timeScale = 1;
    }

    public enum KeyCode { UpArrow, DownArrow, LeftArrow, RightArrow }

    /// <summary>
    /// Fed by the host: what it presses holds for the coming frame.
    /// </summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        private static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        private static bool clicked;

        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        public static bool GetMouseButtonDown(int button) => button == 0 && clicked;
        public static void Press(KeyCode key) => keys.Add(key);
        public static void Click() => clicked = true;

        internal static void Clear()
        {
            keys.Clear();
            clicked = false;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public class SerializeField : Attribute { }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    /// <summary>
    /// Sets serialized fields by name, private ones too, as Unity's serializer does from a scene
    /// file; Get reads one back.
    /// </summary>
    public static class Serializer
    {
        public static T Set<T>(T target, params object[] namesAndValues)
        {
            for (int i = 0; i < namesAndValues.Length; i += 2)
                Field(target, (string)namesAndValues[i]).SetValue(target, namesAndValues[i + 1]);
            return target;
        }

        public static T Get<T>(object target, string name) => (T)Field(target, name).GetValue(target);

        private static FieldInfo Field(object target, string name) =>
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            ?? throw new MissingFieldException(target.GetType().Name, name);
    }
}
