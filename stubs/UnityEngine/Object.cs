/*
 * Stand-in for the engine's object model: Object, GameObject, Component, Behaviour and
 * MonoBehaviour, plus Engine, this stand-in's own calls for the host (load a scene, run a frame).
 * A destroyed object equals null; AddComponent on an active object calls Awake; Destroy takes an
 * object out at once and calls OnDestroy on behaviours that had woken; Instantiate copies a whole
 * hierarchy and points references inside the original at their copies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags
    {
        None = 0,
        HideAndDontSave = 61
    }

    public class Object
    {
        internal bool destroyed;
        private string objectName;

        public string name
        {
            get { var c = this as Component; return c != null ? c.gameObject.objectName : objectName; }
            set { var c = this as Component; if (c != null) c.gameObject.objectName = value; else objectName = value; }
        }

        public HideFlags hideFlags { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed;
            bool bNull = (object)b == null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            var o = other as Object;
            return (object)o != null ? this == o : other == null && this == null;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? ((Component)target).gameObject;
            go.kept = true;
        }

        public static void Destroy(Object target)
        {
            // Removal happens at once in this stub, unlike Unity, which waits until the end of the
            // current frame before it destroys the object, so here the target already reads as
            // null on the next line.
            DestroyImmediate(target);
        }

        public static void DestroyImmediate(Object target)
        {
            if (target == null) return;
            var go = target as GameObject;
            if (go != null) { Kill(go); return; }
            var component = target as Component;
            if (component != null)
            {
                component.gameObject.components.Remove(component);
                KillComponent(component);
                return;
            }
            target.destroyed = true;
        }

        private static void Kill(GameObject go)
        {
            if (go.destroyed) return;
            go.destroyed = true;
            var parent = go.transform.parent;
            if (parent != null) parent.children.Remove(go.transform);
            GameObject.all.Remove(go);
            foreach (var component in go.components.ToArray()) KillComponent(component);
            foreach (var child in go.transform.children.ToArray()) Kill(child.gameObject);
        }

        private static void KillComponent(Component component)
        {
            if (component.destroyed) return;
            component.destroyed = true;
            var behaviour = component as MonoBehaviour;
            if ((object)behaviour != null && behaviour.woken) behaviour.Call("OnDestroy");
        }

        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            var clones = new List<Object>();
            foreach (var t in original.GetComponentsInChildren<Transform>(true))
            {
                var go = (GameObject)t.gameObject.MemberwiseClone();
                map[t.gameObject] = go;
                clones.Add(go);
                foreach (var component in t.gameObject.components)
                {
                    var copy = (Component)component.MemberwiseClone();
                    copy.Cloned();
                    map[component] = copy;
                    clones.Add(copy);
                }
            }
            foreach (var clone in clones) Remap(clone, map);

            // The copy keeps the original's name here, unlike Unity, which appends (Clone) to the
            // name of the root copy.
            var root = (GameObject)map[original];
            root.kept = false;
            root.transform.parentTransform = null;
            root.transform.SetParent(parent, false);
            foreach (var t in root.GetComponentsInChildren<Transform>(true)) GameObject.all.Add(t.gameObject);
            if (root.activeInHierarchy)
            {
                foreach (var behaviour in root.GetComponentsInChildren<MonoBehaviour>(true))
                    if (behaviour.gameObject.activeInHierarchy) behaviour.Wake();
            }
            return root;
        }

        // Points every Object field, array or list of the copy that refers inside the original at
        // the matching copy; references outside the original stay as they were.
        private static void Remap(Object clone, Dictionary<Object, Object> map)
        {
            for (var type = clone.GetType(); type != typeof(Object); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var value = field.GetValue(clone);
                    var single = value as Object;
                    Object mapped;
                    if ((object)single != null)
                    {
                        if (map.TryGetValue(single, out mapped)) field.SetValue(clone, mapped);
                        continue;
                    }
                    var list = value as IList;
                    if (list == null) continue;
                    var element = field.FieldType.IsArray ? field.FieldType.GetElementType()
                        : field.FieldType.IsGenericType ? field.FieldType.GetGenericArguments()[0] : null;
                    if (element == null || !typeof(Object).IsAssignableFrom(element)) continue;
                    IList copy = field.FieldType.IsArray
                        ? (IList)((Array)value).Clone()
                        : (IList)Activator.CreateInstance(field.FieldType, value);
                    for (var i = 0; i < copy.Count; i++)
                    {
                        var item = copy[i] as Object;
                        if ((object)item != null && map.TryGetValue(item, out mapped)) copy[i] = mapped;
                    }
                    field.SetValue(clone, copy);
                }
            }
        }
    }

    public class GameObject : Object
    {
        /// <summary>Every live GameObject, in creation order.</summary>
        internal static readonly List<GameObject> all = new List<GameObject>();

        internal List<Component> components = new List<Component>();
        internal bool kept;
        private bool selfActive = true;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            var first = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            first.gameObject = this;
            this.components.Add(first);
            all.Add(this);
            foreach (var type in components)
                if (type != typeof(RectTransform)) AddComponent(type);
        }

        public Transform transform { get { return (Transform)components[0]; } }

        public int layer { get; set; }

        public bool activeSelf { get { return selfActive; } }

        public bool activeInHierarchy
        {
            get { return selfActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            // Only the flag changes here, unlike Unity, which also runs Awake on a first
            // activation and OnEnable or OnDisable on the object's scripts.
            selfActive = value;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            var behaviour = component as MonoBehaviour;
            // Only Awake runs here, unlike Unity, which follows it with OnEnable for an enabled
            // script.
            if (behaviour != null && activeInHierarchy) behaviour.Wake();
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (var component in components)
                if (!component.destroyed && component is T) return (T)(object)component;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            return components.Where(c => !c.destroyed).OfType<T>().ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            Collect(transform, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(Transform node, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !node.gameObject.activeInHierarchy) return;
            found.AddRange(node.gameObject.GetComponents<T>());
            foreach (var child in node.children) Collect(child, includeInactive, found);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T GetComponentInParent<T>()
        {
            for (var node = transform; node != null; node = node.parent)
            {
                var component = node.gameObject.GetComponent<T>();
                if (component != null) return component;
            }
            return default(T);
        }
    }

    public class Component : Object
    {
        private GameObject owner;

        public GameObject gameObject { get { return owner; } internal set { owner = value; } }

        public Transform transform { get { return owner.transform; } }

        /// <summary>Called on a fresh copy made by Instantiate.</summary>
        internal virtual void Cloned()
        {
        }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }

        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }

        public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool woken;

        internal override void Cloned()
        {
            woken = false;
        }

        internal void Wake()
        {
            woken = true;
            Call("Awake");
        }

        /// <summary>Calls the engine message of that name, private ones included, if the script has it.</summary>
        internal void Call(string message)
        {
            for (var type = GetType(); type != null; type = type.BaseType)
            {
                var method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method == null) continue;
                try { method.Invoke(this, null); }
                catch (TargetInvocationException e) { throw e.InnerException; }
                return;
            }
        }
    }

    /// <summary>The stand-in's own calls, made by the host in place of the engine's player loop.</summary>
    public static class Engine
    {
        /// <summary>Destroys every root object not kept with DontDestroyOnLoad, as loading a new scene does.</summary>
        public static void LoadScene()
        {
            foreach (var go in GameObject.all.ToArray())
                if (!go.destroyed && go.transform.parent == null && !go.kept) Object.Destroy(go);
        }

        /// <summary>Runs one frame: sets Time.deltaTime and calls LateUpdate on every live, enabled behaviour of an active object.</summary>
        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            var behaviours = GameObject.all.Where(go => go.activeInHierarchy)
                .SelectMany(go => go.GetComponents<MonoBehaviour>()).ToArray();
            foreach (var behaviour in behaviours)
                if (!behaviour.destroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy) behaviour.Call("LateUpdate");
        }
    }
}
