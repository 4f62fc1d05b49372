// Stand-in for the Unity engine (UnityEngine.SceneManagement): SceneManager, and the engine's object registry,
// waking, scene filling (in place of scene files), Instantiate's deep copy and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// The old scene is torn down and the new one built during this call, where Unity loads the
        /// scene in the next frame.
        /// </summary>
        public static void LoadScene(string sceneName) => Engine.Load(sceneName);
    }
}

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> all = new List<GameObject>(); // live objects in creation order
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static List<GameObject> building; // objects made while a scene builder runs
        static int hold;
        internal static bool EndOfFrame;
        internal static bool Holding => building != null || hold > 0;

        internal static void Register(GameObject g) { all.Add(g); building?.Add(g); }
        internal static bool IsEngine(Type t) => t.Assembly == typeof(Object).Assembly;
        internal static bool InPlay(GameObject g) => !g.destroyed && g.activeInHierarchy && !g.IsAsset;
        internal static GameObject Go(Object o) => o as GameObject ?? (o as Component)?.go;

        internal static void RefreshTree(GameObject g)
        {
            if (Holding || g.destroyed) return;
            foreach (var c in g.comps.ToArray()) if (c is MonoBehaviour m) m.Sync();
            foreach (var ch in g.transform.children.ToArray()) RefreshTree(ch.go);
        }

        internal static List<Object> Live(Type type)
        {
            var found = new List<Object>();
            foreach (var g in all)
                if (InPlay(g)) foreach (var c in g.comps) if (type.IsInstanceOfType(c)) found.Add(c);
            if (type == typeof(GameObject)) found.AddRange(all.FindAll(InPlay));
            return found;
        }

        // Every MonoBehaviour that is awake, enabled and on an active object, in creation order.
        internal static List<MonoBehaviour> Running()
        {
            var list = new List<MonoBehaviour>();
            foreach (var g in all) if (InPlay(g)) foreach (var c in g.comps) if (c is MonoBehaviour m && m.live) list.Add(m);
            return list;
        }

        internal static void Load(string name)
        {
            if (!scenes.TryGetValue(name, out var build)) throw new ArgumentException($"Scene '{name}' is not registered (Host.RegisterScene).");
            foreach (var g in all.ToArray()) if (!g.destroyed && g.transform.par == null && !g.kept) Destroy(g);
            var made = building = new List<GameObject>();
            try
            {
                build();
                int n = made.Count;
                for (int i = 0; i < n; i++) foreach (var c in made[i].comps.ToArray()) Fill(c, made[i], 0);
            }
            finally { building = null; }
            foreach (var g in all.ToArray()) if (!g.destroyed) foreach (var c in g.comps.ToArray()) if (c is MonoBehaviour m) m.Sync();
        }

        // Serialized fields as Unity's serializer sees them; engine types: all their own fields.
        static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();
        static List<FieldInfo> Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var list)) return list;
            list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsDefined(typeof(NonSerializedAttribute)) && (IsEngine(type) || (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType))))
                        list.Add(f);
            return fieldCache[type] = list;
        }
        static bool Serializable(Type t) =>
            t.IsPrimitive || t.IsEnum || t == typeof(string) || IsEngine(t) || typeof(Object).IsAssignableFrom(t) || Plain(t)
            || (t.IsArray && t.GetArrayRank() == 1 && Serializable(t.GetElementType()))
            || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]));
        static bool Plain(Type t) => t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false)
            && !(t.Namespace ?? "").StartsWith("System") && !(t.Namespace ?? "").StartsWith("Newtonsoft");
        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        // Filling a scene: what the builder left null gets what Unity's scene file would hold.
        static void Fill(object target, GameObject owner, int depth)
        {
            var type = target.GetType();
            if (IsEngine(type) || depth > 3) return;
            foreach (var f in Fields(type))
            {
                Type t = f.FieldType, et = t.IsArray ? t.GetElementType() : IsList(t) ? t.GetGenericArguments()[0] : null;
                object v = f.GetValue(target);
                if (t == typeof(string)) { if (v == null) f.SetValue(target, ""); }
                else if (et != null)
                {
                    var l = (IList)(v ?? (t.IsArray ? Array.CreateInstance(et, 0) : Activator.CreateInstance(t)));
                    for (int i = 0; i < l.Count; i++) if (l[i] == null) l[i] = Make(et, f.Name + i, owner, depth);
                    f.SetValue(target, l);
                }
                else if (v == null) f.SetValue(target, Make(t, f.Name, owner, depth));
            }
        }
        /// <summary>
        /// A null reference to a component or GameObject becomes a new child object holding that
        /// component, and a null engine asset a new named instance, where Unity would leave an
        /// unassigned reference null; the game's ScriptableObjects stay null.
        /// </summary>
        static object Make(Type t, string name, GameObject owner, int depth)
        {
            if (Plain(t) && t.GetConstructor(Type.EmptyTypes) != null) { var o = Activator.CreateInstance(t); Fill(o, owner, depth + 1); return o; }
            if (!typeof(Object).IsAssignableFrom(t) || t.IsAbstract || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) return null;
            if (!typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject))
            {
                if (!IsEngine(t)) return null; // the game's ScriptableObjects come from Resources
                var a = (Object)Activator.CreateInstance(t, true);
                a.name = name;
                return a;
            }
            if (!IsEngine(t) && depth >= 3) return null;
            var g = new GameObject(name);
            g.transform.Attach(owner.transform, -1);
            if (t == typeof(GameObject)) return g;
            var c = g.GetComponent(t) ?? g.AddComponent(t);
            Fill(c, g, depth + 1);
            return c;
        }

        // Instantiate: a deep copy of the hierarchy, references into it pointing at the copies.
        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = Go(original);
            // A copy of an asset keeps the original's name here, where Unity adds (Clone) as it
            // does for objects.
            if (src == null) return original.Clone();
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root;
            hold++;
            try
            {
                root = CopyTree(src, map);
                foreach (var pair in new List<KeyValuePair<object, object>>(map))
                {
                    if (pair.Key is not Component from) continue;
                    var to = (Component)pair.Value;
                    foreach (var f in Fields(from.GetType())) f.SetValue(to, Copy(f.GetValue(from), map, 0));
                    if (from is Behaviour b) ((Behaviour)to).on = b.on;
                }
                root.name = src.name + "(Clone)";
                root.transform.Attach(parent, -1);
                if (position.HasValue) root.transform.position = position.Value;
                if (rotation.HasValue) root.transform.rotation = rotation.Value;
            }
            finally { hold--; }
            RefreshTree(root);
            return (Object)map[original];
        }
        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            var g = new GameObject(src.name) { tag = src.tag, active = src.active };
            map[src] = g;
            map[src.transform] = g.transform;
            for (int i = 1; i < src.comps.Count; i++)
            {
                var c = (Component)Activator.CreateInstance(src.comps[i].GetType(), true);
                c.go = g;
                g.comps.Add(c);
                map[src.comps[i]] = c;
            }
            foreach (var ch in src.transform.children) CopyTree(ch.go, map).transform.Attach(g.transform, -1);
            return g;
        }
        static object Copy(object v, Dictionary<object, object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case UnityEvent e: return e.Clone(x => map.TryGetValue(x, out var y) ? y : x);
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(Copy(a.GetValue(i), map, depth), i);
                    return arr;
            }
            var t = v.GetType();
            if (IsList(t))
            {
                var l = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) l.Add(Copy(x, map, depth));
                return l;
            }
            if (t.IsValueType || !Plain(t) || depth > 8) return v;
            var n = t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            foreach (var f in Fields(t)) f.SetValue(n, Copy(f.GetValue(v), map, depth + 1));
            return n;
        }

        internal static void Destroy(Object o)
        {
            if (!o) return;
            if (o is GameObject g) { g.transform.Attach(null, -1); Kill(g); }
            else if (o is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else if (o is Component c) { c.go.comps.Remove(c); End(c); }
            else o.destroyed = true;
        }
        static void Kill(GameObject g)
        {
            foreach (var c in g.comps.ToArray()) End(c);
            foreach (var ch in g.transform.children.ToArray()) Kill(ch.go);
            g.destroyed = true;
            all.Remove(g);
        }
        static void End(Component c)
        {
            if (c is MonoBehaviour m)
            {
                m.StopAllCoroutines();
                m.invokes.Clear();
                if (m.live) { m.live = false; m.Call("OnDisable"); }
                if (m.awoken) m.Call("OnDestroy");
            }
            c.destroyed = true;
        }
    }
}
