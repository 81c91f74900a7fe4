// Stand-in for the Unity engine's player loop: Host is the host loop that the start program and the tests call.
// Host.Frame(seconds) runs one frame: Start for behaviours not yet started, Update, coroutines, LateUpdate, then
// end-of-frame work (due destroys, a pending scene load). Host.Run(seconds) runs frames for that long.
// Host.Register(path, asset) makes Resources.Load(path) return the asset; Host.Prefab(go) takes an object out of
// the scene so it only serves as an Instantiate source; Host.Reset() empties everything between tests.
// Lifecycle methods (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy) and messages are found by
// name through reflection, private ones and base-class ones too; exceptions they throw are logged, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();        // scene objects, creation order
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();       // start order
        internal static readonly List<(Object obj, float at)> destroys = new List<(Object, float)>();
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        internal static bool inFrame;
        internal static string pendingScene;

        public static void Frame(float seconds = 1f / 30)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = seconds;
            Time.realtimeSinceStartup += seconds;
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            inFrame = true;
            behaviours.RemoveAll(b => b.destroyed);

            // Start, also for behaviours that come into being during this step.
            for (bool again = true; again;)
            {
                again = false;
                foreach (var b in behaviours.ToArray())
                {
                    if (!b.on || b.started) continue;
                    again = b.started = true;
                    if (Call(b, "Start") is IEnumerator routine) b.StartCoroutine(routine);
                }
            }
            foreach (var b in behaviours.ToArray()) if (b.on && b.started) Call(b, "Update");

            foreach (var co in coroutines.ToArray())
            {
                if (co.done || co.frame == Time.frameCount) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                if (co.wait is WaitForSeconds ? Time.time >= co.until : co.wait is Coroutine c ? c.done : true) Step(co);
            }
            coroutines.RemoveAll(co => co.done);

            foreach (var b in behaviours.ToArray()) if (b.on && b.started) Call(b, "LateUpdate");

            for (List<Object> due; (due = destroys.FindAll(d => d.at <= Time.time).ConvertAll(d => d.obj)).Count > 0;)
            {
                destroys.RemoveAll(d => d.at <= Time.time);
                due.ForEach(DestroyNow);
            }
            objects.RemoveAll(g => g.destroyed);
            inFrame = false;
            if (pendingScene != null) { var s = pendingScene; pendingScene = null; LoadNow(s); }
        }

        // Runs frames of length step until that much unscaled time has passed.
        public static void Run(float seconds, float step = 1f / 30)
        {
            for (double passed = 0; passed + 1e-4 < seconds; passed += step) Frame(step);
        }

        public static void Register(string path, Object asset)
        {
            assets[path] = asset;
            if (asset is GameObject go) Prefab(go);
        }

        // Out of the scene: not found by Find, no lifecycle calls, never destroyed by LoadScene.
        public static void Prefab(GameObject go)
        {
            go.prefab = true;
            foreach (var t in go.GetComponentsInChildren<Transform>(true))
            {
                objects.Remove(t.gameObject);
                foreach (var c in t.gameObject.components) if (c is MonoBehaviour b) b.on = false;
            }
        }

        // Destroys every scene object at once and forgets all pending work, for a clean start.
        public static void Reset()
        {
            // Teardown can make objects (a singleton fetched in OnDisable): those go too, or they would live on unseen.
            for (List<GameObject> roots; (roots = objects.FindAll(g => !g.destroyed && g.transform.parent == null)).Count > 0;)
                roots.ForEach(DestroyNow);
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); destroys.Clear(); assets.Clear();
            pendingScene = null;
            inFrame = false;
            Time.timeScale = 1f;
            Time.time = 0f;
            Time.frameCount = 0;
            SceneManager.sceneName = "";
        }

        internal static void LoadNow(string scene)
        {
            foreach (var g in objects.ToArray())
                if (g.transform.parent == null && !g.dontDestroy) DestroyNow(g);
            objects.RemoveAll(g => g.destroyed);
            SceneManager.sceneName = scene;
        }

        // ---- lifecycle ----

        // Brings a behaviour's state in line with its object: Awake once the object is active in hierarchy,
        // then OnEnable/OnDisable when "active and enabled" changes.
        internal static void Refresh(MonoBehaviour b)
        {
            var go = b.gameObject;
            if (b.destroyed) return;
            if (!b.awoken && go.activeInHierarchy) { b.awoken = true; Call(b, "Awake"); }
            if (!go.activeInHierarchy) b.StopAllCoroutines();
            bool want = b.enabled && go.activeInHierarchy;
            if (want == b.on) return;
            b.on = want;
            Call(b, want ? "OnEnable" : "OnDisable");
        }

        internal static void Refresh(GameObject go)
        {
            foreach (var c in go.components.ToArray()) if (c is MonoBehaviour b) Refresh(b);
            foreach (var t in go.transform.children.ToArray()) Refresh(t.gameObject);
        }

        static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed) return;
            if (o is GameObject go)
            {
                go.dying = true;
                Refresh(go);
                var all = go.GetComponentsInChildren<Component>(true);
                foreach (var c in all) if (c is MonoBehaviour b && b.awoken) Call(b, "OnDestroy");
                foreach (var c in all) c.destroyed = c.gameObject.destroyed = true;
                go.transform.parent?.children.Remove(go.transform);
            }
            else if (o is MonoBehaviour b)
            {
                b._enabled = false;
                Refresh(b);
                b.StopAllCoroutines();
                if (b.awoken) Call(b, "OnDestroy");
                Remove(b);
            }
            else if (o is Component c && c is not Transform) Remove(c);
            else if (o is not Transform) o.destroyed = true;
        }

        static void Remove(Component c) { c.destroyed = true; c.gameObject.components.Remove(c); }

        internal static object Call(MonoBehaviour b, string name)
        {
            var m = Method(b.GetType(), name, typeof(void));
            return m == null ? null : Invoke(b, m, null);
        }

        static object Invoke(Object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException, target); return null; }
        }

        // ---- coroutines ----

        // Runs the routine up to its next yield; a yielded IEnumerator runs nested, and the outer one waits for it.
        internal static void Step(Coroutine co)
        {
            co.frame = Time.frameCount;
            while (!co.done)
            {
                var e = co.stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex, co.owner); co.done = true; return; }
                if (!more) { co.stack.Pop(); co.done = co.stack.Count == 0; continue; }
                if (e.Current is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.wait = e.Current;
                if (co.wait is WaitForSeconds w) co.until = Time.time + w.seconds;
                return;
            }
        }

        // ---- messages ----

        // Calls methodName on every behaviour of an active object; answers whether any had it.
        internal static bool Send(GameObject go, string methodName, object value)
        {
            if (!go.activeInHierarchy) return false;
            bool received = false;
            foreach (var c in go.components.ToArray())
            {
                if (c is not MonoBehaviour b || b.destroyed) continue;
                var m = Method(b.GetType(), methodName, value?.GetType());
                if (m == null) continue;
                received = true;
                Invoke(b, m, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            return received;
        }

        static readonly Dictionary<(Type, string, Type), MethodInfo> methods = new Dictionary<(Type, string, Type), MethodInfo>();

        // The first declaration found from the most derived class up, with no parameter or one that takes the value
        // (arg: the value's type; null for a null value; typeof(void) for lifecycle calls, which take none).
        static MethodInfo Method(Type type, string name, Type arg)
        {
            if (methods.TryGetValue((type, name, arg), out var found)) return found;
            for (var t = type; found == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
            {
                MethodInfo none = null, one = null;
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name) continue;
                    var ps = m.GetParameters();
                    if (ps.Length == 0) none = m;
                    else if (ps.Length == 1 && arg != typeof(void) &&
                             (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsAssignableFrom(arg))) one = m;
                }
                found = arg != null && arg != typeof(void) ? one ?? none : none ?? one;
            }
            return methods[(type, name, arg)] = found;
        }

        // ---- Instantiate: a deep copy as Unity's serialization makes it ----

        internal static GameObject Clone(GameObject original, Dictionary<Object, Object> map)
        {
            var root = CloneTree(original, null, map);
            root.name = original.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component c && c is not Transform) CopyFields(c, pair.Value, map);
            Refresh(root);
            return root;
        }

        // New objects and new component instances (their constructors and field initialisers run).
        static GameObject CloneTree(GameObject s, Transform parent, Dictionary<Object, Object> map)
        {
            var g = new GameObject(s.name) { tag = s.tag, activeSelf = s.activeSelf };
            var t = g.transform;
            map[s] = g;
            map[s.transform] = t;
            t.localPosition = s.transform.localPosition;
            t.localScale = s.transform.localScale;
            t.eulerAngles = s.transform.eulerAngles;
            if (parent != null) { t._parent = parent; parent.children.Add(t); }
            foreach (var c in s.components)
            {
                if (c is Transform) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b) ((Behaviour)n)._enabled = b._enabled;
                g.Attach(n);
                map[c] = n;
            }
            foreach (var child in s.transform.children) CloneTree(child.gameObject, t, map);
            return g;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(from.GetType())) f.SetValue(to, Copy(f.GetValue(from), f.FieldType, map));
        }

        // References into the copied hierarchy go to the clones; other references are kept.
        static object Copy(object v, Type type, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var clone) ? clone : o;
                case string or Enum: return v;
                case Array a:
                    var et = a.GetType().GetElementType();
                    var arr = Array.CreateInstance(et, a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(Copy(a.GetValue(i), et, map), i);
                    return arr;
                case IList l:
                    var list = (IList)Activator.CreateInstance(type);
                    foreach (var e in l) list.Add(Copy(e, type.GetGenericArguments()[0], map));
                    return list;
            }
            if (type.IsPrimitive) return v;
            // A struct arrives boxed afresh by GetValue; a [Serializable] class gets a new instance.
            var copy = type.IsValueType ? v
                : type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                    ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(v, copy, map);
            return copy;
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        // Public fields and [SerializeField] private ones, inherited too, not [NonSerialized] or readonly,
        // of a type Unity serializes.
        static FieldInfo[] SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var fields)) return fields;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
                 && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && Serializable(f.FieldType))
                        list.Add(f);
            return fieldCache[type] = list.ToArray();
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t)
                   && !(t.Namespace ?? "").StartsWith("System");
        }
    }
}
