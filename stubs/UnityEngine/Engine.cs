// Stand-in for the Unity engine's player loop: message dispatch (Awake, OnEnable, Start, Update,
// LateUpdate, OnDisable, OnDestroy found by name), coroutines, deferred destruction, Instantiate's cloning
// and scene loading from builders that the console player registers. Not part of Unity's API: the player
// and the tests drive frames through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Drives the game's scripts frame by frame without Unity. Each Step advances Time by a fixed
    /// amount, then runs pending Start calls, Update, coroutines, LateUpdate and trigger checks,
    /// and ends with destruction and queued scene loads. A component is awoken once (Awake, then
    /// OnEnable) and then waits in a start queue. Only awoken, started and enabled behaviours on
    /// active objects get Update. Scenes come from registered builder actions, and their objects
    /// are awoken only after the builder finishes. Instantiate copies a tree by reflection and
    /// remaps references to the cloned objects.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal float resumeAt;
        internal bool stopped, done;
        internal int frame;
    }

    public static class Engine
    {
        /// <summary>
        /// Every frame lasts exactly this long in game time, unlike Unity, where Time.deltaTime
        /// varies with the real frame rate.
        /// </summary>
        public const float FrameTime = 0.1f;
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Coroutine> Routines = new List<Coroutine>();
        static readonly HashSet<MonoBehaviour> awoken = new HashSet<MonoBehaviour>();
        static readonly List<MonoBehaviour> toStart = new List<MonoBehaviour>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<(string name, LoadSceneMode mode)> toLoad = new List<(string, LoadSceneMode)>();
        internal static readonly List<Scene> Scenes = new List<Scene>();
        internal static readonly Scene DontDestroyScene = new Scene("DontDestroyOnLoad");
        internal static Scene CurrentScene = new Scene("Init");
        static int sceneSerial;

        /// <summary>Errors and exceptions logged since the last Reset (the tests check it stays empty).</summary>
        public static readonly List<string> Errors = new List<string>();
        public static int Frame { get; private set; }

        public static void RegisterScene(string name, Action build) => builders[name] = build;
        public static IEnumerable<string> SceneNames => builders.Keys;

        /// <summary>Destroys every object and forgets the scenes, for a fresh run in the same process.</summary>
        public static void Reset()
        {
            // Objects made while tearing down (a singleton's Instance read in OnDestroy) go too.
            for (int i = 0; i < 3 && Objects.Count > 0; i++) foreach (var g in Objects.ToArray()) DestroyNow(g);
            Objects.Clear(); Routines.Clear(); awoken.Clear(); toStart.Clear(); toDestroy.Clear(); toLoad.Clear();
            Scenes.Clear(); Errors.Clear();
            CurrentScene = new Scene("Init");
            Time.Reset();
            Input.Clear();
        }

        public static void RunStartupMethods(Assembly assembly, RuntimeInitializeLoadType type)
        {
            foreach (var m in assembly.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
            {
                var a = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                if (a != null && a.loadType == type) Call(null, m, null);
            }
        }

        // ---------------- frames ----------------
        public static void Step()
        {
            Frame++;
            Time.Advance(FrameTime);
            RunStarts();
            foreach (var mb in Behaviours()) Message(mb, "Update");
            RunCoroutines();
            RunStarts();
            foreach (var mb in Behaviours()) Message(mb, "LateUpdate");
            // Trigger messages are sent here, after LateUpdate. Unity sends them in its physics
            // step before Update, so within one frame scripts see them in a different order than
            // in Unity.
            Physics.CheckTriggers();
            Input.EndFrame();
            FlushDestroy();
            FlushLoads();
        }

        public static void Step(int frames) { for (int i = 0; i < frames; i++) Step(); }

        /// <summary>The app goes to the background (true) or comes back (false), as when another app is open.</summary>
        internal static void ApplicationPause(bool pause) { foreach (var mb in Behaviours()) Message(mb, "OnApplicationPause", pause); }

        /// <summary>True when no scene load, start or destruction is pending.</summary>
        public static bool Idle => toLoad.Count == 0 && toDestroy.Count == 0 && !toStart.Any(m => m.enabled && m.gameObject.activeInHierarchy);

        static IEnumerable<MonoBehaviour> Behaviours() =>
            Objects.ToArray().Where(g => g.activeInHierarchy).SelectMany(g => g.components.ToArray()).OfType<MonoBehaviour>()
                .Where(m => m.enabled && !m.destroyed && awoken.Contains(m) && !toStart.Contains(m)).ToArray();

        static void RunStarts()
        {
            while (toStart.Count > 0)
            {
                var ready = toStart.Where(m => m.destroyed || (m.enabled && m.gameObject.activeInHierarchy)).ToList();
                if (ready.Count == 0) return;
                foreach (var m in ready)
                {
                    toStart.Remove(m);
                    if (!m.destroyed) Message(m, "Start");
                }
            }
        }

        // ---------------- messages ----------------
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        public static MethodInfo FindMethod(Type type, string name, int args)
        {
            if (methods.TryGetValue((type, name, args), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
            return methods[(type, name, args)] = m;
        }

        internal static void Message(MonoBehaviour mb, string name, object arg = null)
        {
            var m = FindMethod(mb.GetType(), name, arg == null ? 0 : 1);
            if (m == null) return;
            var result = Call(mb, m, arg == null ? null : new[] { arg });
            if (result is IEnumerator e && (name == "Start" || name.StartsWith("OnTrigger"))) mb.StartCoroutine(e);
        }

        internal static object Call(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return null;
        }

        internal static bool IsAwake(MonoBehaviour mb) => awoken.Contains(mb);

        static bool building;

        internal static void Added(Component c)
        {
            if (!building && c is MonoBehaviour mb && c.gameObject.activeInHierarchy) Awaken(mb);
        }

        static void Awaken(MonoBehaviour mb)
        {
            if (!awoken.Add(mb)) return;
            Message(mb, "Awake");
            if (mb.destroyed) return;
            if (mb.enabled && mb.gameObject.activeInHierarchy) Message(mb, "OnEnable");
            toStart.Add(mb);
        }

        internal static IEnumerable<GameObject> Tree(GameObject g)
        {
            yield return g;
            foreach (var c in g.transform.children.ToArray())
                foreach (var x in Tree(c.gameObject)) yield return x;
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            foreach (var g in Tree(go).ToArray())
            {
                if (nowActive != g.activeInHierarchy) continue;
                foreach (var mb in g.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (nowActive)
                    {
                        if (!awoken.Contains(mb)) Awaken(mb);
                        else if (mb.enabled) Message(mb, "OnEnable");
                    }
                    else if (awoken.Contains(mb))
                    {
                        StopCoroutines(mb);
                        if (mb.enabled) Message(mb, "OnDisable");
                    }
                }
            }
        }

        // ---------------- destruction ----------------
        internal static void DestroyLater(Object o) { if (!toDestroy.Contains(o)) toDestroy.Add(o); }

        static void FlushDestroy()
        {
            while (toDestroy.Count > 0)
            {
                var o = toDestroy[0];
                toDestroy.RemoveAt(0);
                DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o == null) return;
            if (o is GameObject g)
            {
                foreach (var c in g.transform.children.ToArray()) DestroyNow(c.gameObject);
                bool wasActive = g.activeInHierarchy;
                foreach (var c in g.components.ToArray()) DestroyComponent(c, wasActive);
                g.transform.parent?.children.Remove(g.transform);
                g.destroyed = true;
                Objects.Remove(g);
            }
            else if (o is Component c) DestroyComponent(c, c.gameObject.activeInHierarchy);
            else o.destroyed = true;
        }

        static void DestroyComponent(Component c, bool active)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb && awoken.Contains(mb))
            {
                StopCoroutines(mb);
                if (active && mb.enabled) Message(mb, "OnDisable");
                Message(mb, "OnDestroy");
            }
            c.destroyed = true;
            if (c is MonoBehaviour m) { awoken.Remove(m); toStart.Remove(m); }
        }

        // ---------------- coroutines ----------------
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, frame = Frame };
            co.stack.Push(routine);
            if (!owner.gameObject.activeInHierarchy) { Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!"); return co; }
            Routines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in Routines.Where(c => c.owner == owner)) co.stopped = true;
        }

        static void RunCoroutines()
        {
            foreach (var co in Routines.ToArray())
            {
                if (co.stopped || co.done || co.owner.destroyed) { Routines.Remove(co); continue; }
                if (co.frame == Frame) continue;
                if (!Ready(co)) continue;
                Advance(co);
                if (co.done) Routines.Remove(co);
            }
        }

        static bool Ready(Coroutine co)
        {
            switch (co.waitFor)
            {
                case WaitForSeconds _: return Time.time >= co.resumeAt - 1e-4f;
                case Coroutine other: return other.done || other.stopped;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        static void Advance(Coroutine co)
        {
            co.waitFor = null;
            co.frame = Frame;
            while (!co.stopped && co.stack.Count > 0)
            {
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; return; }
                if (co.stopped) return;
                if (!more)
                {
                    co.stack.Pop();
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                if (y is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
                co.waitFor = y;
                return;
            }
            co.done = true;
        }

        // ---------------- scenes ----------------
        internal static void QueueLoad(string name, LoadSceneMode mode)
        {
            if (!builders.ContainsKey(name)) { Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings"); return; }
            toLoad.Add((name, mode));
        }

        static void FlushLoads()
        {
            while (toLoad.Count > 0)
            {
                var (name, mode) = toLoad[0];
                toLoad.RemoveAt(0);
                Load(name, mode);
            }
        }

        /// <summary>Loads a scene at once (the player's first scene).</summary>
        public static void Load(string name, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (var g in Objects.Where(g => g.transform.parent == null && Scenes.Contains(g.scene)).ToArray()) DestroyNow(g);
                Scenes.Clear();
            }
            var scene = new Scene(name) { handle = ++sceneSerial };
            Scenes.Add(scene);
            var previous = CurrentScene;
            CurrentScene = scene;
            building = true;
            int first = Objects.Count;
            try { builders[name](); }
            catch (Exception e) { Debug.LogException(e); }
            finally { building = false; }
            // as a scene file does: every field is filled before the first Awake
            foreach (var g in Objects.Skip(first).Where(g => g.activeInHierarchy).ToArray())
                foreach (var mb in g.components.OfType<MonoBehaviour>().ToArray()) Awaken(mb);
            if (mode == LoadSceneMode.Additive && previous != null && Scenes.Contains(previous)) CurrentScene = previous;
        }

        // ---------------- Instantiate ----------------
        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position)
        {
            var sourceGo = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var previous = CurrentScene;
            if (parent != null) CurrentScene = parent.gameObject.scene;
            var copy = CopyTree(sourceGo, map);
            CurrentScene = previous;
            copy.name = sourceGo.name + "(Clone)";
            foreach (var pair in map.ToArray()) CopyFields(pair.Key, pair.Value, map);
            if (parent != null) copy.transform.SetParent(parent, worldStays);
            copy.transform.localPosition = worldStays && parent != null ? sourceGo.transform.position - parent.position : sourceGo.transform.localPosition;
            if (position.HasValue) copy.transform.position = position.Value;
            foreach (var g in Tree(copy).ToArray())
                foreach (var mb in g.components.OfType<MonoBehaviour>().ToArray())
                    if (g.activeInHierarchy && !mb.destroyed) Awaken(mb);
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform) { tag = source.tag, layer = source.layer };
            copy.active = source.active;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var c in source.components)
            {
                if (c is Transform) continue;
                var n = (Component)Activator.CreateInstance(c.GetType());
                n.gameObject = copy;
                copy.components.Add(n);
                map[c] = n;
            }
            foreach (var child in source.transform.children)
                CopyTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        static void CopyFields(Object source, Object target, Dictionary<Object, Object> map)
        {
            if (source is GameObject) return;
            if (source is Transform st)
            {
                var tt = (Transform)target;
                tt.localPosition = st.localPosition; tt.localRotation = st.localRotation; tt.localScale = st.localScale;
                if (st is RectTransform sr) ((RectTransform)tt).sizeDelta = sr.sizeDelta;
                return;
            }
            bool stub = false;
            for (var t = source.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                stub |= t.Assembly == typeof(Engine).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = f.IsPublic || f.GetCustomAttribute<SerializeField>() != null || t.Assembly == typeof(Engine).Assembly;
                    if (!serialized || f.IsInitOnly || f.IsNotSerialized || typeof(IDictionary).IsAssignableFrom(f.FieldType) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    f.SetValue(target, Remap(f.GetValue(source), map));
                }
            }
            if (source is Behaviour sb) typeof(Behaviour).GetField("isEnabled", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, sb.enabled);
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case UnityEventBase e: return e.CloneWith(x => (Object)Remap(x, map));
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(Remap(a.GetValue(i), map), i);
                    return arr;
                case IList l when value.GetType().IsGenericType:
                    var list = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var x in l) list.Add(Remap(x, map));
                    return list;
                // Values of other types, such as instances of plain serializable classes, are
                // returned unchanged, so the clone shares them with the original, whereas Unity's
                // Instantiate gives the clone its own serialized copy.
                default: return value;
            }
        }
    }
}
