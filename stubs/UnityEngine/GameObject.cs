// Stand-in for the Unity engine's GameObject, Component, Behaviour and MonoBehaviour: activation,
// components, the Unity messages (Awake, OnEnable, Start, Update, OnDisable, OnDestroy) found by
// reflection, and the filling of scene references a scene file would have set.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal string scene;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool active)
        {
            this.name = name;
            activeSelf = active;
            scene = SceneManager.building ?? SceneManager.active;
            EngineHost.Objects.Add(this);
            // Every object gets a RectTransform, where Unity gives a plain Transform to objects
            // outside the UI.
            transform = new RectTransform();
            Attach(transform);
        }

        public Transform transform { get; }
        public bool activeSelf { get; internal set; }
        public bool activeInHierarchy => activeSelf && (Parent == null || Parent.activeInHierarchy);
        internal GameObject Parent => transform.parentTransform?.gameObject;
        internal GameObject Root => Parent == null ? this : Parent.Root;

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            bool was = activeInHierarchy;
            activeSelf = value;
            if (was != activeInHierarchy) Propagate(!was);
        }

        // Wakes or puts to sleep the behaviours of this object and its active children, re-checking
        // the state at each step since an Awake or OnDisable may change it.
        internal void Propagate(bool on)
        {
            foreach (Component c in components.ToArray())
            {
                if (activeInHierarchy != on) return;
                if (c is MonoBehaviour b && !b.IsDestroyed) { if (on) b.Wake(); else b.Sleep(); }
            }
            foreach (Transform child in transform.children.ToArray())
                if (child.gameObject.activeSelf && activeInHierarchy == on) child.gameObject.Propagate(on);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t) return t;
            return default;
        }

        public T GetComponentInParent<T>()
        {
            for (GameObject g = this; g != null; g = g.Parent)
            {
                T t = g.GetComponent<T>();
                if (t != null) return t;
            }
            return default;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponent(Type type) => Attach((Component)Activator.CreateInstance(type, true));

        internal Component Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            EngineHost.Components.Add(c);
            if (c is MonoBehaviour b && activeInHierarchy) b.Wake();
            return c;
        }

        /// <summary>
        /// A name containing '/' is compared whole here, while Unity's Find reads it as a path
        /// through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) =>
            EngineHost.Objects.Find(g => g.name == name && g.activeInHierarchy);

        public void SendMessage(string methodName)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
            {
                // Only public methods are looked up, so a private receiver counts as missing and
                // the error is logged; Unity's SendMessage also calls non-public methods.
                MethodInfo m = c is MonoBehaviour ? c.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public, null, Type.EmptyTypes, null) : null;
                if (m == null) continue;
                received = true;
                EngineHost.Call(m, c);
            }
            if (!received) Debug.EngineError("SendMessage " + methodName + " has no receiver!");
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        internal bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (this is MonoBehaviour b && b.awoken && gameObject.activeInHierarchy)
                {
                    if (value) b.Wake();
                    else if (b.enableCalled) { b.enableCalled = false; b.Send("OnDisable"); }
                }
            }
        }

        internal bool Live => !IsDestroyed && isEnabled && gameObject.activeInHierarchy;

        // Per-frame work of the engine's own components (video, animator).
        internal virtual void Tick() { }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, enableCalled, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.EngineError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            Coroutine.Running.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(Coroutine routine) => routine?.Stop();

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in Coroutine.Running.ToArray())
                if (c.owner == this && c.routine == routine) c.Stop();
        }

        public void StopAllCoroutines() => Coroutine.StopAll(this);

        internal void Wake()
        {
            if (!awoken)
            {
                awoken = true;
                FillReferences();
                Send("Awake");
            }
            if (isEnabled && !enableCalled && gameObject.activeInHierarchy)
            {
                enableCalled = true;
                Send("OnEnable");
            }
        }

        internal void Sleep()
        {
            Coroutine.StopAll(this);
            if (enableCalled) { enableCalled = false; Send("OnDisable"); }
        }

        internal void Send(string message)
        {
            MethodInfo m = Message(GetType(), message);
            if (m != null) EngineHost.Call(m, this);
        }

        static readonly Dictionary<(Type, string), MethodInfo> messages = new();

        // The most derived declaration, private or public, walking up to MonoBehaviour.
        static MethodInfo Message(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return messages[(type, name)] = m;
        }

        static readonly HashSet<Type> filling = new HashSet<Type>();

        // Stands for the references a scene sets: null object fields get a child carrying the
        // component, null arrays and lists become empty. A type being filled is not nested again.
        void FillReferences()
        {
            Type type = GetType();
            if (!filling.Add(type)) return;
            try
            {
                foreach (FieldInfo f in SerializedFields(type))
                {
                    Type ft = f.FieldType;
                    if (f.GetValue(this) != null) continue;
                    if (ft.IsArray) f.SetValue(this, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(this, Activator.CreateInstance(ft));
                    else if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && !filling.Contains(ft))
                    {
                        var child = new GameObject(f.Name);
                        child.transform.SetParent(transform);
                        f.SetValue(this, ft == typeof(GameObject) ? child : typeof(Transform).IsAssignableFrom(ft) ? child.transform : child.AddComponent(ft));
                    }
                }
            }
            finally { filling.Remove(type); }
        }
    }
}
