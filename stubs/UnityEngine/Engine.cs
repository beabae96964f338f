// Stand-in for the Unity engine's core: the scene's objects, the lifecycle calls in Unity's order
// (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy), coroutines, Invoke and the
// destruction queue. Not Unity's code; written from what the game relies on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<Invocation> invocations = new List<Invocation>();
        static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        // While a scene is being built, components are only registered; they wake when it is complete.
        internal static bool building;
        internal static readonly List<MonoBehaviour> built = new List<MonoBehaviour>();
        internal static int frame;
        internal static readonly List<string> errors = new List<string>();

        class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float due;
        }

        internal static void Reset()
        {
            foreach (GameObject go in new List<GameObject>(roots)) DestroyNow(go);
            roots.Clear();
            behaviours.Clear();
            routines.Clear();
            invocations.Clear();
            doomed.Clear();
            built.Clear();
            errors.Clear();
            building = false;
            frame = 0;
        }

        internal static void AddRoot(GameObject go) { roots.Add(go); }

        internal static void RemoveRoot(GameObject go) { roots.Remove(go); }

        internal static int RootIndex(GameObject go) { return roots.IndexOf(go); }

        internal static List<GameObject> Roots() { return new List<GameObject>(roots); }

        internal static List<GameObject> AllObjects()
        {
            var all = new List<GameObject>();
            foreach (GameObject root in roots) AddTree(root.transform, all);
            return all;
        }

        static void AddTree(Transform t, List<GameObject> all)
        {
            all.Add(t.gameObject);
            foreach (Transform child in t.children) AddTree(child, all);
        }

        internal static bool IsEngineType(Type type)
        {
            return type.Assembly == typeof(Engine).Assembly && !(type.Namespace ?? "").StartsWith("UniRx");
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
        }

        // ---- lifecycle ----

        internal static void Register(MonoBehaviour b)
        {
            behaviours.Add(b);
            if (building) built.Add(b);
        }

        internal static void Activate(MonoBehaviour b)
        {
            if (building || b.destroyed || !b.gameObject.activeInHierarchy) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
                if (b.destroyed || !b.gameObject.activeInHierarchy) return;
            }
            if (b.enabled && !b.onEnableCalled)
            {
                b.onEnableCalled = true;
                Send(b, "OnEnable");
            }
        }

        internal static void Deactivate(MonoBehaviour b)
        {
            if (!b.onEnableCalled) return;
            b.onEnableCalled = false;
            Send(b, "OnDisable");
        }

        internal static void Activated(GameObject go)
        {
            if (go.activeInHierarchy) ActiveChanged(go, true);
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (building) return;
            foreach (Component c in new List<Component>(go.components))
                if (c is MonoBehaviour b)
                {
                    if (nowActive) Activate(b);
                    else
                    {
                        Deactivate(b);
                        StopAllCoroutines(b);
                    }
                }
            foreach (Transform child in new List<Transform>(go.transform.children))
                if (child.gameObject.activeSelf) ActiveChanged(child.gameObject, nowActive);
        }

        // Wakes the components a scene builder added, in the order they were added.
        internal static void WakeBuilt()
        {
            building = false;
            var woken = new List<MonoBehaviour>(built);
            built.Clear();
            foreach (MonoBehaviour b in woken) Activate(b);
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            var key = new KeyValuePair<Type, string>(type, name);
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == 0) { found = m; break; }
            methods[key] = found;
            return found;
        }

        internal static object CallMethod(MonoBehaviour b, string name)
        {
            MethodInfo m = FindMethod(b.GetType(), name);
            if (m == null)
            {
                Debug.LogError("Method " + name + " not found on " + b.GetType().Name);
                return null;
            }
            return Call(b, m, null);
        }

        internal static object Call(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
                return null;
            }
        }

        internal static void Report(Exception e)
        {
            errors.Add(e.ToString());
            Debug.LogException(e);
        }

        // Sends a lifecycle or event message to a behaviour that defines it.
        internal static void Send(MonoBehaviour b, string message, params object[] args)
        {
            MethodInfo m = null;
            var key = new KeyValuePair<Type, string>(b.GetType(), message + "/" + args.Length);
            if (!methods.TryGetValue(key, out m))
            {
                for (Type t = b.GetType(); t != null && m == null; t = t.BaseType)
                    foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (candidate.Name == message && candidate.GetParameters().Length == args.Length) { m = candidate; break; }
                methods[key] = m;
            }
            if (m == null) return;
            object result = Call(b, m, args.Length == 0 ? null : args);
            // This stub runs any message method that returns an IEnumerator as a coroutine, Awake
            // and Update included; in Unity, Awake and Update cannot be coroutines.
            if (result is IEnumerator routine && b.gameObject.activeInHierarchy) StartCoroutine(b, routine);
        }

        // ---- the frame ----

        internal static void Frame()
        {
            frame++;
            foreach (MonoBehaviour b in new List<MonoBehaviour>(behaviours))
                if (b.onEnableCalled && !b.started && !b.destroyed)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            foreach (MonoBehaviour b in new List<MonoBehaviour>(behaviours))
                if (b.onEnableCalled && b.started && !b.destroyed) Send(b, "Update");
            RunInvocations();
            RunRoutines(false);
        }

        internal static void LateFrame()
        {
            foreach (MonoBehaviour b in new List<MonoBehaviour>(behaviours))
                if (b.onEnableCalled && b.started && !b.destroyed) Send(b, "LateUpdate");
            RunRoutines(true);
            // Here destroyed objects are removed only after the end-of-frame coroutines have run,
            // so those coroutines still see them; Unity finishes destruction before rendering, and
            // so before WaitForEndOfFrame resumes.
            FlushDestroyed();
        }

        // ---- Invoke ----

        internal static void Invoke(MonoBehaviour b, string method, float time)
        {
            invocations.Add(new Invocation { owner = b, method = method, due = Time.time + time });
        }

        internal static void CancelInvoke(MonoBehaviour b)
        {
            invocations.RemoveAll(i => i.owner == (object)b);
        }

        static void RunInvocations()
        {
            foreach (Invocation i in new List<Invocation>(invocations))
            {
                if (!invocations.Contains(i) || Time.time + 1e-4f < i.due) continue;
                invocations.Remove(i);
                if (!i.owner.destroyed) CallMethod(i.owner, i.method);
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour b, IEnumerator routine, string method = null)
        {
            if (routine == null) return null;
            var c = new Coroutine { owner = b, root = routine, method = method };
            c.stack.Push(routine);
            routines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutine(MonoBehaviour b, Coroutine handle, IEnumerator routine, string method)
        {
            foreach (Coroutine c in new List<Coroutine>(routines))
                if (c.owner == (object)b && (c == handle || (routine != null && c.root == routine) || (method != null && c.method == method)))
                    Finish(c);
        }

        internal static void StopAllCoroutines(MonoBehaviour b)
        {
            foreach (Coroutine c in new List<Coroutine>(routines))
                if (c.owner == (object)b) Finish(c);
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            c.stack.Clear();
            routines.Remove(c);
        }

        static void RunRoutines(bool endOfFrame)
        {
            foreach (Coroutine c in new List<Coroutine>(routines))
                if (!c.done && c.Ready(endOfFrame)) Step(c);
        }

        static void Step(Coroutine c)
        {
            c.Clear();
            while (c.stack.Count > 0 && !c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Report(e); break; }
                if (c.done) return;
                if (!moved) { c.stack.Pop(); continue; }
                object y = top.Current;
                if (y is WaitForSeconds w) { c.waitUntil = Time.time + w.seconds; return; }
                if (y is WaitForEndOfFrame) { c.endOfFrame = true; return; }
                if (y is Coroutine other) { if (other.done) continue; c.waitOn = other; return; }
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.waitFrame = frame;
                return;
            }
            Finish(c);
        }

        // ---- destruction ----

        internal static void Destroy(Object obj, float t)
        {
            doomed.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        static void FlushDestroyed()
        {
            foreach (KeyValuePair<Object, float> pair in new List<KeyValuePair<Object, float>>(doomed))
                if (pair.Value <= Time.time + 1e-4f)
                {
                    doomed.Remove(pair);
                    if (!pair.Key.destroyed) DestroyNow(pair.Key);
                }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) ActiveChanged(go, false);
                go.transform.Detach();
                DestroyTree(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour b) { Deactivate(b); StopAllCoroutines(b); }
                c.gameObject.components.Remove(c);
                DestroyComponent(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in new List<Transform>(go.transform.children)) DestroyTree(child.gameObject);
            foreach (Component c in new List<Component>(go.components)) DestroyComponent(c);
            go.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour b)
            {
                StopAllCoroutines(b);
                CancelInvoke(b);
                if (b.awoken && !b.destroyed) Send(b, "OnDestroy");
                behaviours.Remove(b);
            }
            c.destroyed = true;
        }

        // Destroys every scene object not kept by DontDestroyOnLoad.
        internal static void UnloadScene()
        {
            foreach (GameObject go in new List<GameObject>(roots))
                if (!go.keptOnLoad) DestroyNow(go);
            doomed.RemoveAll(p => p.Key.destroyed);
        }
    }
}
