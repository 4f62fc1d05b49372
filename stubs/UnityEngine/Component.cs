// Stand-in for the Unity engine (UnityEngine): Component, Behaviour and MonoBehaviour (messages, Invoke, coroutines).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public override string name { get => go?.name; set => go.name = value; }
        public string tag { get => go.tag; set => go.tag = value; }
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        internal bool on = true;
        public bool enabled { get => on; set { if (on == value) return; on = value; if (go != null && this is MonoBehaviour m) m.Sync(); } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, live, started;
        internal readonly List<Routine> routines = new List<Routine>();
        internal readonly List<(string name, float at)> invokes = new List<(string, float)>();

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo Method(Type t, string name)
        {
            if (methods.TryGetValue((t, name), out var m)) return m;
            for (var x = t; m == null && x != null && x != typeof(MonoBehaviour); x = x.BaseType)
                m = x.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return methods[(t, name)] = m;
        }

        // Calls a message by name when the type has it; an IEnumerator result runs as a coroutine, as Unity does for Start.
        internal void Call(string name)
        {
            var m = Method(GetType(), name);
            if (m == null) return;
            // An exception thrown by the message reaches the caller here unwrapped; Unity instead
            // logs such an exception and carries on.
            if (m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null) is IEnumerator e) StartCoroutine(e);
        }

        // Brings Awake/OnEnable/OnDisable in line with the object's state.
        internal void Sync()
        {
            if (destroyed || Engine.Holding) return;
            if (!awoken && Engine.InPlay(go)) { awoken = true; Call("Awake"); }
            bool want = awoken && on && !destroyed && Engine.InPlay(go);
            if (want && !live) { live = true; Call("OnEnable"); }
            else if (!want && live) { live = false; Call("OnDisable"); }
            if (!go.activeInHierarchy) StopAllCoroutines();
        }

        public void Invoke(string methodName, float time)
        {
            if (Method(GetType(), methodName) == null) Debug.LogError($"Trying to Invoke method: {GetType().Name}.{methodName} couldn't be called.");
            else invokes.Add((methodName, Time.time + time));
        }

        internal void RunInvokes()
        {
            var due = invokes.FindAll(i => i.at <= Time.time);
            foreach (var i in due)
            {
                if (destroyed || !invokes.Remove(i)) continue;
                Call(i.name);
            }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (go == null || !go.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            var r = new Routine(routine);
            routines.Add(r);
            r.Step();
            return r.handle;
        }
        public void StopAllCoroutines() { foreach (var r in routines.ToArray()) Stop(r); }
        void Stop(Routine r) { r.handle.done = true; routines.Remove(r); }

        internal void RunRoutines(bool endOfFrame)
        {
            foreach (var r in routines.ToArray())
            {
                if (!r.handle.done && r.Ready(endOfFrame)) r.Step();
                if (r.handle.done) routines.Remove(r);
            }
        }
    }
}
