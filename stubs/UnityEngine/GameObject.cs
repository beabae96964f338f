// Stand-in for Unity's GameObject: components, activation, tags. Not Unity's code; written from
// the game's calls. Every object's transform is a RectTransform, as in a UI scene.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keptOnLoad;
        internal long shownAt;
        static long shownCount;
        bool active = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] componentTypes)
        {
            this.name = name;
            // Every object made here gets a RectTransform as its transform, unlike Unity, where a
            // new GameObject gets a plain Transform.
            var rect = new RectTransform();
            rect.gameObject = this;
            components.Add(rect);
            Engine.AddRoot(this);
            foreach (Type t in componentTypes) AddComponent(t);
        }

        public Transform transform { get { return (Transform)components[0]; } }

        public GameObject gameObject { get { return this; } }

        public string tag { get; set; } = "Untagged";

        public int layer { get; set; }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (value) shownAt = ++shownCount;
            if (was != activeInHierarchy) Engine.ActiveChanged(this, !was);
        }

        internal void SetActiveQuietly(bool value) { active = value; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            Component c = AddComponentQuietly(type);
            if (c is MonoBehaviour b) Engine.Activate(b);
            return c;
        }

        internal Component AddComponentQuietly(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour b) Engine.Register(b);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c)) return c;
            // The scene would have held the engine's own component; a blank one is added when first asked for.
            if (Engine.IsEngineType(type) && !type.IsAbstract && typeof(Component).IsAssignableFrom(type) && !destroyed)
                return AddComponent(type);
            return null;
        }

        internal T Find<T>()
        {
            foreach (Component c in components)
                if (c is T t) return t;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (Component c in components)
                if (c is T t) found.Add(t);
            return found.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found, true);
            return found.ToArray();
        }

        // The object itself is always searched, active or not; its children only while active.
        static void Collect<T>(GameObject go, bool includeInactive, List<T> found, bool self = false)
        {
            if (!includeInactive && !go.activeInHierarchy && !self) return;
            foreach (Component c in go.components)
                if (c is T t) found.Add(t);
            foreach (Transform child in go.transform)
                Collect(child.gameObject, includeInactive, found);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.Find<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        public static GameObject Find(string path)
        {
            // Only an object whose own name equals the whole string is found, so a path such as
            // "Parent/Child" finds nothing here, unlike Unity, which follows a path with slashes
            // down the hierarchy.
            foreach (GameObject go in Engine.AllObjects())
                if (go.activeInHierarchy && go.name == path) return go;
            return null;
        }
    }
}
