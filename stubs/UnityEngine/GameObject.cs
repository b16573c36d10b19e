// Stands in for the Unity engine's GameObject: components, tags, activation and the component searches.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool keepOnLoad;
        bool active = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = components != null && components.Contains(typeof(RectTransform));
            transform = rect ? new RectTransform() : new Transform();
            transform.gameObject = this;
            this.components.Add(transform);
            all.Add(this);
            foreach (var t in components ?? Type.EmptyTypes) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public Transform transform { get; private set; }
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is taken, unlike Unity, which throws when the tag is not defined in the
        /// project; CompareTag here only compares strings.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool CompareTag(string tag) => this.tag == tag;
        public bool activeSelf => active;
        public bool activeInHierarchy => !destroyed && active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value || destroyed) return;
            bool was = activeInHierarchy;
            active = value;
            PlayerLoop.ActiveChanged(this, was);
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(transform is RectTransform)) UseTransform(new RectTransform());
                return transform;
            }
            foreach (var needed in Required(type))
                if (GetComponent(needed) == null) AddComponent(needed);
            var c = Attach(type);
            if (activeInHierarchy) PlayerLoop.Awaken(c);
            return c;
        }

        /// <summary>
        /// For the host, as a scene file holds an inactive object: the component comes in the order given,
        /// and only then what it requires that is not there yet.
        /// </summary>
        public Component AddComponentAsSaved(Type type)
        {
            var c = GetComponent(type) ?? Attach(type);
            foreach (var needed in Required(type))
                if (GetComponent(needed) == null) AddComponentAsSaved(needed);
            return c;
        }

        static IEnumerable<Type> Required(Type type) =>
            type.GetCustomAttributes(typeof(RequireComponent), true).Cast<RequireComponent>()
                .SelectMany(req => new[] { req.m_Type0, req.m_Type1, req.m_Type2 }).Where(t => t != null && !t.IsAbstract);

        internal Component Attach(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            PlayerLoop.live.Add(c);
            return c;
        }

        internal void UseTransform(Transform t)
        {
            Transform old = transform;
            t.gameObject = this;
            t.CopyFrom(old);
            components[components.IndexOf(old)] = t;
            transform = t;
            old.destroyed = true;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public T[] GetComponents<T>() => components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
        public Component[] GetComponents(Type type) => components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        /// <summary>This object's and its active children's components of type T, depth first; none if this object is inactive.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<Component>();
            Collect(this, typeof(T), found);
            return found.Cast<T>().ToArray();
        }
        static void Collect(GameObject go, Type type, List<Component> found)
        {
            if (!go.activeInHierarchy) return;
            found.AddRange(go.GetComponents(type));
            foreach (var child in go.transform.children.ToArray()) Collect(child.gameObject, type, found);
        }
    }
}
