// Stand-in for Unity's Component, Behaviour and MonoBehaviour: lookups, enabling, coroutines and
// Invoke. Not Unity's code; written from the game's calls.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject { get { return owner; } internal set { owner = value; } }

        public Transform transform { get { return owner.transform; } }

        public override string name { get { return owner.name; } set { owner.name = value; } }

        public string tag { get { return owner.tag; } set { owner.tag = value; } }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }

        public Component GetComponent(Type type) { return owner.GetComponent(type); }

        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return owner.GetComponentInChildren<T>(includeInactive); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }

        public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (this is MonoBehaviour b)
                {
                    if (value) Engine.Activate(b);
                    else Engine.Deactivate(b);
                }
            }
        }

        public bool isActiveAndEnabled { get { return isEnabled && owner != null && owner.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        // Lifecycle state kept by the engine stand-in.
        [NonSerialized] internal bool awoken, onEnableCalled, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.StartCoroutine(this, routine);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            var routine = (IEnumerator)Engine.CallMethod(this, methodName);
            // Named, so that StopCoroutine(methodName) finds it.
            return gameObject.activeInHierarchy ? Engine.StartCoroutine(this, routine, methodName) : StartCoroutine(routine);
        }

        public void StopCoroutine(Coroutine routine) { Engine.StopCoroutine(this, routine, null, null); }

        public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutine(this, null, routine, null); }

        public void StopCoroutine(string methodName) { Engine.StopCoroutine(this, null, null, methodName); }

        public void Invoke(string methodName, float time) { Engine.Invoke(this, methodName, time); }

    }
}
