// Stand-in for the Unity player loop: the host's entry points (Step, Reset, ResourcesPath) and the
// bookkeeping behind messages, Invoke, coroutines, destroys and level loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        class Pending { public MonoBehaviour target; public string method; public float at, repeat; }

        static readonly List<GameObject> scene = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Pending> invokes = new List<Pending>();
        static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
        static readonly List<Action> nextFrame = new List<Action>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        static float fixedAccumulator;
        internal static string pendingLevel;

        /// <summary>Folder that Resources.Load reads.</summary>
        public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>Scene names by build index, for Application.LoadLevel(int).</summary>
        public static readonly List<string> Levels = new List<string> { "MainMenu" };

        /// <summary>Called after a level has loaded, before OnLevelWasLoaded; the host builds the scene here.</summary>
        public static event Action<string> LevelLoaded;

        /// <summary>Exceptions thrown by game code during messages and coroutines, in order.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        public static bool QuitRequested { get; internal set; }

        internal static IEnumerable<GameObject> SceneObjects() { return scene.Where(g => !g.destroyed).ToArray(); }

        internal static void AddToScene(GameObject go)
        {
            foreach (Transform t in go.transform.GetComponentsInChildren<Transform>(true))
                if (!t.gameObject.inScene) { t.gameObject.inScene = true; scene.Add(t.gameObject); }
        }

        internal static Type FindType(string name)
        {
            Type t;
            if (types.TryGetValue(name, out t)) return t;
            t = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(x => x != null);
            if (t == null)
            {
                // An assembly nothing has touched yet (e.g. NGUI) is not loaded: load the referenced ones and look again.
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                    foreach (AssemblyName r in a.GetReferencedAssemblies())
                        try { Assembly.Load(r); } catch (Exception) { }
                t = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(x => x != null);
            }
            return types[name] = t;
        }

        internal static void Report(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Errors.Add(e);
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        static MethodInfo Method(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            MethodInfo m;
            if (methods.TryGetValue(key, out m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsAbstract)
                    .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return methods[key] = m;
        }

        /// <summary>Calls a message on a component by name; false when it has no such method.</summary>
        internal static bool Send(Component c, string name, object value)
        {
            if (!(c is MonoBehaviour)) return false;
            MethodInfo m = Method(c.GetType(), name);
            if (m == null) return false;
            try
            {
                object r = Invoke(c, m, value);
                if (r is IEnumerator && (name == "Start" || name == "OnLevelWasLoaded")) StartCoroutine((MonoBehaviour)c, (IEnumerator)r, null);
            }
            catch (Exception e) { Report(e); }
            return true;
        }

        internal static object Call(Component c, string name, object value)
        {
            MethodInfo m = Method(c.GetType(), name);
            return m == null ? null : Invoke(c, m, value);
        }

        static object Invoke(Component c, MethodInfo m, object value)
        {
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            return m.Invoke(m.IsStatic ? null : c, args);
        }

        /// <summary>Runs a at the start of the next frame: the stand-ins of outside services answer so.</summary>
        public static void NextFrame(Action a) { nextFrame.Add(a); }

        internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat)
        {
            invokes.Add(new Pending { target = target, method = method, at = Time.time + time, repeat = repeat });
        }

        internal static void CancelInvokes(MonoBehaviour target, string method)
        {
            invokes.RemoveAll(p => p.target == (object)target && (method == null || p.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour target, string method)
        {
            return invokes.Any(p => p.target == (object)target && (method == null || p.method == method));
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var co = new Coroutine(owner, routine, methodName);
            coroutines.Add(co);
            co.Resume();
            co.lastFrame = Time.frameCount;
            return co;
        }

        internal static void StopCoroutines(Component owner, string methodName)
        {
            foreach (Coroutine co in coroutines)
                if (co.owner == (object)owner && (methodName == null || co.methodName == methodName)) co.done = true;
        }

        internal static void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine co in coroutines) if (co.stack.Contains(routine)) co.done = true;
        }

        internal static void ScheduleDestroy(Object o, float delay)
        {
            destroys.Add(new KeyValuePair<Object, float>(o, Time.time + delay));
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject)
            {
                GameObject go = (GameObject)o;
                foreach (Transform t in go.transform.GetComponentsInChildren<Transform>(true).Reverse())
                {
                    foreach (Component c in t.gameObject.components.ToArray()) DestroyComponent(c);
                    t.gameObject.destroyed = true;
                    scene.Remove(t.gameObject);
                }
                go.transform.SetParentRaw(null);
            }
            else if (o is Component) { if (!(o is Transform)) { DestroyComponent((Component)o); ((Component)o).gameObject.components.Remove((Component)o); } }
            else o.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            c.Sleep();
            if (c.awoken) Send(c, "OnDestroy", null);
            c.destroyed = true;
            invokes.RemoveAll(p => p.target == (object)c);
        }

        static IEnumerable<MonoBehaviour> Live()
        {
            foreach (GameObject go in SceneObjects())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray())
                        if (c is MonoBehaviour && ((MonoBehaviour)c).enabledValue && !c.destroyed) yield return (MonoBehaviour)c;
        }

        static void CallAll(string name)
        {
            foreach (MonoBehaviour b in Live().ToArray())
                if (!b.destroyed && b.enabledValue && b.started && b.gameObject.activeInHierarchy) Send(b, name, null);
        }

        /// <summary>Advances the game by one frame of dt seconds.</summary>
        public static void Step(float dt)
        {
            Time.frameCount++;
            Time.deltaTime = dt;
            Time.time += dt;
            Action[] due = nextFrame.ToArray();
            nextFrame.Clear();
            foreach (Action a in due)
            {
                try { a(); }
                catch (Exception e) { Report(e); }
            }
            // What a Start makes (a level laying its obstacles) starts in the same frame, before any
            // Update, as in Unity.
            for (bool any = true; any; )
            {
                any = false;
                foreach (MonoBehaviour b in Live().ToArray())
                    if (!b.started && !b.destroyed && b.enabledValue && b.gameObject.activeInHierarchy) { any = b.started = true; Send(b, "Start", null); }
            }
            fixedAccumulator += dt;
            // No maximumDeltaTime cap applies, so a long dt runs as many FixedUpdates as fit (dt
            // 0.1 with a 0.02 step gives five); Unity limits the catch-up.
            while (fixedAccumulator >= Time.fixedDeltaTime)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                CallAll("FixedUpdate");
            }
            Time.deltaTime = dt;
            // Physics runs once per frame after all FixedUpdates, whereas Unity simulates after
            // each fixed step.
            Physics.Simulate();
            CallAll("Update");
            foreach (Pending p in invokes.ToArray())
            {
                if (p.at > Time.time || !invokes.Contains(p)) continue;
                if (p.repeat >= 0f) p.at += Mathf.Max(p.repeat, 0.0001f); else invokes.Remove(p);
                if (p.target) Send(p.target, p.method, null);
            }
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done || !co.owner || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                if (co.Ready()) co.Resume();
            }
            coroutines.RemoveAll(co => co.done);
            CallAll("LateUpdate");
            // OnGUI is called once per frame here; Unity may call it several times a frame, once
            // for each GUI event.
            CallAll("OnGUI");
            Input.EndFrame();
            foreach (var d in destroys.ToArray())
                if (d.Value <= Time.time) { destroys.Remove(d); DestroyNow(d.Key); }
            if (pendingLevel != null) LoadPendingLevel();
        }

        static void LoadPendingLevel()
        {
            string level = pendingLevel;
            pendingLevel = null;
            foreach (GameObject go in SceneObjects())
                if (go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
            if (!Levels.Contains(level)) Levels.Add(level);
            Application.loadedLevelName = level;
            Application.loadedLevel = Levels.IndexOf(level);
            if (LevelLoaded != null) LevelLoaded(level);
            foreach (MonoBehaviour b in Live().ToArray()) Send(b, "OnLevelWasLoaded", Application.loadedLevel);
        }

        /// <summary>Destroys every object and clears PlayerPrefs, time and pending work (tests call it).</summary>
        public static void Reset()
        {
            foreach (GameObject go in scene) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; }
            scene.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            nextFrame.Clear();
            Errors.Clear();
            pendingLevel = null;
            QuitRequested = false;
            fixedAccumulator = 0f;
            Time.time = 0f;
            Time.frameCount = 0;
            Application.loadedLevelName = Levels[0];
            Application.loadedLevel = 0;
            PlayerPrefs.DeleteAll();
            Network.Reset();
            Resources.ClearCache();
            Physics.Reset();
            Input.Reset();
            GUI.Reset();
            Social.Reset();
        }
    }
}
