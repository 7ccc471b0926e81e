/*
 * Stand-in for what the Unity player does around the scripts: it keeps the scene's objects, calls
 * their messages (Awake, OnEnable, Start, Update, OnGUI, OnDisable, OnDestroy) by reflection, runs
 * coroutines and Invoke, destroys objects at the end of a frame and loads scenes through builders that
 * the host registers. The host (example/ and the tests) steps the frames and feeds the input.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> allObjects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly List<(float at, Action action)> timers = new List<(float, Action)>();
        static string pendingLevel;
        static bool building;
        static long tick;

        public static float frameTime = 1f / 30f;
        public static int frameCount;
        public static string loadedLevelName = "";
        public static readonly List<string> log = new List<string>();
        public static readonly List<string> errors = new List<string>();
        public static bool quiet;

        /// <summary>Runs at the start of every frame: the device side (the Java stand-ins) hooks in here.</summary>
        public static event Action OnFrame;

        /// <summary>Runs at the end of every frame, before the WaitForEndOfFrame coroutines resume.</summary>
        public static event Action OnEndOfFrame;

        internal class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float at;
        }

        public static void RegisterScene(string name, Action builder) { scenes[name] = builder; }

        public static void Print(string line)
        {
            log.Add(line);
            if (!quiet) Console.WriteLine(line);
        }

        internal static void LogException(Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            errors.Add(e.ToString());
            Print("Exception: " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        /// <summary>Clears every object, scene, timer and hook: a new run of the player.</summary>
        public static void Reset()
        {
            foreach (GameObject go in allObjects.ToArray()) DestroyNow(go);
            allObjects.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            invokes.Clear();
            timers.Clear();
            scenes.Clear();
            log.Clear();
            errors.Clear();
            OnFrame = null;
            OnEndOfFrame = null;
            pendingLevel = null;
            loadedLevelName = "";
            frameCount = 0;
            Time.Reset();
            Input.Reset();
            Application.Reset();
            PlayerPrefs.Reload();
            Resources.cache.Clear();
        }

        /// <summary>A prefab: an object outside the scene that scripts copy with Instantiate.</summary>
        public static GameObject CreatePrefab(string name)
        {
            GameObject go = new GameObject(name);
            go.isPrefab = true;
            return go;
        }

        /// <summary>An object of the scene by its path from a root ("Canvas/PopUps/PopUpStore"), active or not.</summary>
        public static GameObject Find(string path)
        {
            string[] parts = path.Split(new[] { '/' }, 2);
            foreach (GameObject go in SceneObjects())
            {
                if (go.transform.parent != null || go.isPrefab || go.name != parts[0]) continue;
                Transform found = parts.Length == 1 ? go.transform : go.transform.Find(parts[1]);
                if (found != null) return found.gameObject;
            }
            return null;
        }

        /// <summary>Calls action after the given seconds of game time (what an animation event would do).</summary>
        public static void Schedule(float seconds, Action action) { timers.Add((Time.time + seconds, action)); }

        /// <summary>Loads the first scene at once, as the player does on launch.</summary>
        public static void Start(string firstScene)
        {
            pendingLevel = firstScene;
            LoadPending();
        }

        internal static void RequestLoad(string level) { pendingLevel = level; }

        public static void Frame()
        {
            frameCount++;
            // Time moves by the fixed frameTime each frame, unlike Unity, where the step follows
            // real elapsed time; no FixedUpdate or LateUpdate is ever called.
            Time.Advance(frameTime);
            OnFrame?.Invoke();
            WWW.WaitPending();
            foreach (MonoBehaviour mb in Behaviours())
                if (!mb.started && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    Call(mb, "Start", null);
                }
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.started && mb.isActiveAndEnabled) Call(mb, "Update", null);
            RunCoroutines(false);
            foreach (Invocation inv in invokes.ToArray())
                if (Time.time >= inv.at && invokes.Remove(inv) && !inv.owner.destroyed) Call(inv.owner, inv.method, null);
            foreach (var timer in timers.ToArray())
                if (Time.time >= timer.at && timers.Remove(timer)) Run(timer.action);
            // OnGUI is called once per frame with no event, where Unity calls it for each GUI
            // event, often several times in a frame.
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.started && mb.isActiveAndEnabled) Call(mb, "OnGUI", null);
            OnEndOfFrame?.Invoke();
            RunCoroutines(true);
            ProcessDestroys();
            LoadPending();
            Input.EndFrame();
        }

        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / frameTime));
            for (int i = 0; i < frames; i++) Frame();
        }

        /// <summary>Runs a host action as the player runs an input event: an exception is logged, not thrown.</summary>
        public static void Run(Action action)
        {
            try { action(); }
            catch (Exception e) { LogException(e); }
        }

        internal static GameObject[] SceneObjects() { return allObjects.ToArray(); }

        /// <summary>
        /// Behaviours come in the creation order of their objects, then in component order, while
        /// Unity's order between scripts is not fixed unless it is set in Script Execution Order.
        /// </summary>
        static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in allObjects.ToArray())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray())
                        if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) list.Add(mb);
            return list;
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && (found == null || m.GetParameters().Length < found.GetParameters().Length)) found = m;
            methods[(type, name)] = found;
            return found;
        }

        /// <summary>Calls the named method of a script whatever its access; false when it has none.</summary>
        internal static bool Call(MonoBehaviour mb, string name, object[] args)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null) return false;
            ParameterInfo[] ps = m.GetParameters();
            object[] callArgs = null;
            if (ps.Length > 0)
            {
                callArgs = new object[ps.Length];
                for (int i = 0; i < ps.Length; i++)
                    callArgs[i] = args != null && i < args.Length ? args[i] : ps[i].HasDefaultValue ? ps[i].DefaultValue : null;
            }
            try
            {
                object result = m.Invoke(m.IsStatic ? null : mb, callArgs);
                // Only a Start that returns IEnumerator is run as a coroutine; an enumerator
                // returned by any other message is dropped, while Unity also runs some others,
                // such as collision callbacks, as coroutines.
                if (result is IEnumerator routine && name == "Start") StartCoroutine(mb, routine, name);
            }
            catch (Exception e) { LogException(e); }
            return true;
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (!building) Visit(go, nowActive, true);
        }

        static void Visit(GameObject go, bool activate, bool first = false)
        {
            if (activate ? !go.activeInHierarchy : !first && !go.activeFlag) return;
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                if (activate)
                {
                    if (!mb.awoken)
                    {
                        mb.awoken = true;
                        Call(mb, "Awake", null);
                    }
                    if (mb.enabled && go.activeInHierarchy) Call(mb, "OnEnable", null);
                }
                else
                {
                    if (mb.awoken && mb.enabled) Call(mb, "OnDisable", null);
                    StopCoroutines(mb, co => true);
                }
            }
            foreach (Transform child in go.transform.children.ToArray()) Visit(child.gameObject, activate);
        }

        internal static void ComponentAdded(Component c)
        {
            if (building || !(c is MonoBehaviour mb) || !c.gameObject.activeInHierarchy) return;
            mb.awoken = true;
            Call(mb, "Awake", null);
            if (mb.enabled) Call(mb, "OnEnable", null);
        }

        internal static GameObject Clone(GameObject original)
        {
            Dictionary<object, object> map = new Dictionary<object, object>();
            bool wasBuilding = building;
            building = true;
            GameObject copy = CloneTree(original, null, map);
            building = wasBuilding;
            Func<object, object> remap = o => o != null && map.TryGetValue(o, out object m) ? m : o;
            foreach (object value in map.Values)
                if (value is Component c) c.Remap(remap);
            copy.name = original.name + "(Clone)";
            if (!building) Visit(copy, true);
            return copy;
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(source.name);
            go.components.Clear();
            foreach (Component c in source.components)
                if (!c.destroyed)
                {
                    Component copy = c.CloneFor(go);
                    go.components.Add(copy);
                    map[c] = copy;
                }
            map[source] = go;
            go.activeFlag = source.activeFlag;
            go.layer = source.layer;
            go.tag = source.tag;
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (Transform child in source.transform.children) CloneTree(child.gameObject, go.transform, map);
            return go;
        }

        static void ProcessDestroys()
        {
            while (destroyQueue.Count > 0)
            {
                Object[] batch = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
        }

        // As in Unity, a destroyed hierarchy gets all its OnDisable calls, then all its OnDestroy calls, while it still stands.
        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            List<Component> parts = new List<Component>();
            List<bool> active = new List<bool>();
            Collect(obj as GameObject ?? (obj as Component)?.gameObject, obj as Component, parts, active);
            for (int i = 0; i < parts.Count; i++)
                if (parts[i] is MonoBehaviour mb && active[i] && mb.awoken && mb.enabled) Call(mb, "OnDisable", null);
            foreach (Component c in parts)
                if (c is MonoBehaviour mb && mb.awoken) Call(mb, "OnDestroy", null);
            foreach (Component c in parts)
            {
                if (c is MonoBehaviour mb)
                {
                    StopCoroutines(mb, co => true);
                    invokes.RemoveAll(i => i.owner == (object)mb);
                }
                c.destroyed = true;
            }
            if (obj is GameObject go)
            {
                foreach (Component c in parts) c.gameObject.destroyed = true;
                Transform parent = go.transform.parent;
                if (parent != null) parent.children.RemoveAll(t => ReferenceEquals(t, go.transform));
                allObjects.RemoveAll(g => g.destroyed);
            }
            else if (obj is Component comp) comp.gameObject.components.RemoveAll(c => ReferenceEquals(c, comp));
            else obj.destroyed = true;
        }

        static void Collect(GameObject go, Component only, List<Component> parts, List<bool> active)
        {
            if (go == null) return;
            foreach (Component c in go.components)
                if (!c.destroyed && (only == null || c == (object)only))
                {
                    parts.Add(c);
                    active.Add(go.activeInHierarchy);
                }
            if (only == null)
                foreach (Transform child in go.transform.children) Collect(child.gameObject, null, parts, active);
        }

        static void LoadPending()
        {
            if (pendingLevel == null) return;
            string level = pendingLevel;
            pendingLevel = null;
            foreach (GameObject go in SceneObjects())
                if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
            // Every scheduled action is dropped on load, even one meant for an object kept across
            // the load, whose animation events would still fire in Unity.
            timers.Clear();
            if (!scenes.TryGetValue(level, out Action builder))
            {
                Debug.LogError("Level '" + level + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            loadedLevelName = level;
            int first = allObjects.Count;
            building = true;
            try { builder(); }
            finally { building = false; }
            foreach (GameObject go in allObjects.GetRange(first, allObjects.Count - first).ToArray())
                if (go.transform.parent == null) Visit(go, true);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine co = new Coroutine { owner = owner, methodName = methodName };
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                co.done = true;
                return co;
            }
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in coroutines)
                if (co.owner == (object)owner && match(co)) co.done = true;
        }

        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    LogException(e);
                    co.done = true;
                    return;
                }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                object wait = top.Current;
                if (wait is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.waitFor = wait;
                co.waitTick = tick;
                co.waitFrame = frameCount;
                if (wait is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
                return;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            tick++;
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done || co.waitTick >= tick) continue;
                object w = co.waitFor;
                bool ready;
                if (endOfFrame) ready = w is WaitForEndOfFrame;
                else if (w is WaitForEndOfFrame) ready = false;
                else if (co.waitFrame >= frameCount) ready = false;
                else if (w is WaitForSeconds) ready = Time.time >= co.resumeAt - 0.0001f;
                else if (w is Coroutine other) ready = other.done;
                else if (w is WWW www) ready = www.isDone;
                else ready = true;
                if (ready) Step(co);
            }
            coroutines.RemoveAll(c => c.done);
        }
    }
}
