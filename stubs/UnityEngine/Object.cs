// Stand-in for the Unity engine's Object base class (name, Instantiate, Destroy, DontDestroyOnLoad)
// and the serialization attributes; Instantiate clones a GameObject tree the way a prefab copy would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool IsDestroyed;

        public string name
        {
            get => this is Component c && c.gameObject != null ? c.gameObject.name : objectName;
            set { if (this is Component c && c.gameObject != null) c.gameObject.name = value; else objectName = value; }
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original is Component c ? c.gameObject : original as GameObject;
            // Assets that are neither GameObjects nor Components get only a shallow
            // MemberwiseClone with the old name, whereas Unity deep-copies their serialized data
            // and appends "(Clone)" to the name.
            if (source == null) return (T)original.MemberwiseClone();
            var map = new Dictionary<Object, Object>();
            GameObject root = CloneTree(source, map);
            foreach (var pair in map)
                if (pair.Key is Component from) CopyComponent(from, (Component)pair.Value, map);
            foreach (var pair in map)
                if (pair.Key is GameObject g && pair.Value != root) ((GameObject)pair.Value).activeSelf = g.activeSelf;
            root.name = source.name + "(Clone)";
            root.SetActive(source.activeSelf);
            return (T)map[original];
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T clone = Instantiate(original);
            Transform t = clone is Component c ? c.transform : (clone as GameObject)?.transform;
            if (t != null) { t.position = position; t.rotation = rotation; }
            return clone;
        }

        // As in the engine, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b) =>
            ReferenceEquals(a, b) || (a is null || a.IsDestroyed) && (b is null || b.IsDestroyed);

        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>
        /// Compares references only, so a destroyed object is not Equals(null) even though == says
        /// it is; Unity's Equals follows the same null-on-destroy rule as its == operator.
        /// </summary>
        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => base.GetHashCode();

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (Component c in EngineHost.Components)
                if (c is T found && !c.IsDestroyed && c.gameObject.activeInHierarchy) return found;
            return null;
        }

        public static void Destroy(Object obj)
        {
            if (obj != null) EngineHost.PendingDestroy.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target is Component c ? c.gameObject : target as GameObject;
            if (g?.Parent != null) Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
            else if (g != null) g.scene = SceneManager.DontDestroyScene;
        }

        // The clone tree is built inactive, so nothing wakes before the fields are copied.
        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name, false);
            map[source] = clone;
            map[source.transform] = clone.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
                CloneTree(child.gameObject, map).transform.SetParent(clone.transform);
            return clone;
        }

        static void CopyComponent(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).isEnabled = b.isEnabled;
            bool engine = from.GetType().Assembly == typeof(Object).Assembly;
            CopyFields(from, to, engine ? AllFields(from.GetType()) : SerializedFields(from.GetType()), map);
        }

        static void CopyFields(object from, object to, IEnumerable<FieldInfo> fields, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in fields)
                if (TryCopy(f.GetValue(from), map, out object value)) f.SetValue(to, value);
        }

        // Unity objects inside the tree are remapped, collections and [Serializable] classes copied,
        // events made fresh; anything the engine would not serialize keeps the clone's own value.
        static bool TryCopy(object value, Dictionary<Object, Object> map, out object copy)
        {
            copy = value;
            switch (value)
            {
                case null: case string: return true;
                case Object o: copy = map.TryGetValue(o, out Object m) ? m : o; return true;
                // Each event becomes a new empty instance, so listeners set on the original are
                // lost, whereas Unity copies an event's persistent listeners into the clone.
                case Events.UnityEventBase: copy = Activator.CreateInstance(value.GetType(), true); return true;
                case Delegate: return false;
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++)
                        if (TryCopy(a.GetValue(i), map, out object e)) array.SetValue(e, i);
                    copy = array;
                    return true;
            }
            Type t = value.GetType();
            if (t.IsValueType) return true;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                    if (TryCopy(item, map, out object e)) list.Add(e);
                copy = list;
                return true;
            }
            if (!t.IsDefined(typeof(SerializableAttribute), false)) return false;
            copy = Activator.CreateInstance(t, true);
            CopyFields(value, copy, SerializedFields(t), map);
            return true;
        }

        static readonly Dictionary<Type, List<FieldInfo>> serializedFields = new(), allFields = new();

        // Public or [SerializeField] instance fields, base types included, as the engine serializes them.
        internal static List<FieldInfo> SerializedFields(Type type) => Fields(type, serializedFields,
            f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly);

        // Every field of an engine component below Behaviour/Component, bookkeeping ([NonSerialized]) aside.
        static List<FieldInfo> AllFields(Type type) => Fields(type, allFields, f => !f.IsDefined(typeof(NonSerializedAttribute)));

        static List<FieldInfo> Fields(Type type, Dictionary<Type, List<FieldInfo>> cache, Func<FieldInfo, bool> keep)
        {
            if (cache.TryGetValue(type, out var list)) return list;
            list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour)
                 && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (keep(f)) list.Add(f);
            return cache[type] = list;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }
}
