// Stand-in for the Unity player itself: the frame loop that calls the scripts (Awake, OnEnable,
// Start, FixedUpdate, Update, LateUpdate, OnAnimatorIK, OnGUI, coroutines, Invoke), destruction at
// the end of the frame and scene loading. The host (examples/Play, or a test) registers the scenes
// and drives it with Step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static List<GameObject> objects = new List<GameObject>();
        static List<Behaviour> behaviours = new List<Behaviour>();
        static List<Coroutine> coroutines = new List<Coroutine>();
        static List<InvokeEntry> invokes = new List<InvokeEntry>();
        static List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
        static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int building;
        static string pendingScene;
        static float fixedAccumulator;

        static List<KeyValuePair<float, Action>> later = new List<KeyValuePair<float, Action>>();

        class InvokeEntry { public MonoBehaviour owner; public string name; public float time; public float rate; }

        /// <summary>Every line the engine logs (Debug.Log and friends), with its type.</summary>
        public static event Action<LogType, string> LogMessage;
        /// <summary>Every change of a UI Text's content.</summary>
        public static event Action<UI.Text, string> TextChanged;
        /// <summary>Called by Reset, so that other parts of the stand-in clear their state.</summary>
        public static event Action Resetting;
        /// <summary>Called after each fixed step's FixedUpdate: the physics.</summary>
        public static event Action FixedStep;
        /// <summary>Called after every batch of script callbacks (the network stand-in watches SyncVars here).</summary>
        public static event Action AfterCallbacks;
        public static List<string> Exceptions { get; } = new List<string>();
        public static bool QuitRequested { get; set; }
        public static string CurrentScene { get; private set; } = "";

        // An exception on another thread (a socket callback) is logged, as Unity does, and the program goes on.
        static Engine()
        {
            System.Runtime.ExceptionServices.ExceptionHandling.SetUnhandledExceptionHandler(ex => { Debug.LogException(ex); return true; });
        }

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        /// <summary>Clears all objects, time, input and stand-in state (tests call it first).</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray()) if (!go.destroyed && go.transform.parentField == null) DestroyNow(go);
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear(); later.Clear();
            scenes.Clear(); pendingScene = null; CurrentScene = ""; building = 0; fixedAccumulator = 0;
            Exceptions.Clear(); QuitRequested = false;
            LogMessage = null; TextChanged = null;
            Time.Reset(); Input.Reset(); PlayerPrefs.Reset();
            Resetting?.Invoke();
        }

        // ---- logging ----
        internal static void Log(LogType type, string text)
        {
            if (type == LogType.Exception) Exceptions.Add(text);
            if (LogMessage != null) LogMessage(type, text); else Console.WriteLine(text);
        }
        internal static void OnTextChanged(UI.Text t, string value) { TextChanged?.Invoke(t, value); }

        // ---- scenes ----
        /// <summary>Loads a scene now: the objects of the old one (but DontDestroyOnLoad ones) go, the builder runs, then Awake.</summary>
        public static void LoadScene(string name)
        {
            if (!scenes.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parentField == null && !go.dontDestroy && !go.isPrefab) DestroyNow(go);
            destroys.RemoveAll(d => !Object.Alive(d.Key));
            CurrentScene = name;
            Build(build);
            SceneManagement.SceneManager.OnLoaded(name);
        }
        internal static void RequestScene(string name) { pendingScene = name; }

        /// <summary>Runs a builder with Awake held back, as a scene or prefab is loaded: fields are set first.</summary>
        public static void Build(Action build)
        {
            building++;
            try { build(); }
            finally { building--; }
            if (building == 0) foreach (GameObject go in objects.ToArray()) ActivateTree(go);
            RunAfterCallbacks();
        }

        /// <summary>Makes a built object a prefab: it is kept out of the scene and copied by Instantiate.</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            go.isPrefab = true;
            return go;
        }

        /// <summary>For the host: the objects of that name, active or not (GameObject.Find sees the first active one only).</summary>
        public static GameObject[] FindAll(string name) { return AllObjects().Where(g => g.name == name && !g.transform.root.gameObject.isPrefab).ToArray(); }

        // ---- registry ----
        internal static bool IsLive(GameObject go) { return !go.destroyed; }
        internal static IEnumerable<GameObject> AllObjects() { return objects.ToArray().Where(g => !g.destroyed); }
        internal static IEnumerable<GameObject> Roots() { return AllObjects().Where(g => g.transform.parentField == null); }
        internal static List<Object> FindAll(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in AllObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.components.ToArray())
                    if (!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
            }
            return found;
        }

        internal static void Introduce(GameObject go)
        {
            foreach (Transform t in go.transform.Descendants(true))
                if (!objects.Contains(t.gameObject)) objects.Add(t.gameObject);
            if (building == 0) { ActivateTree(go); RunAfterCallbacks(); }
        }
        internal static void Register(Behaviour b) { behaviours.Add(b); }
        /// <summary>
        /// This hook does nothing; Unity sends OnTransformParentChanged to the scripts of a
        /// transform whose parent changes.
        /// </summary>
        internal static void ParentChanged(Transform t, bool wasRoot) { }

        internal static void Awaken(Behaviour b)
        {
            if (building > 0 || b.awoken || !b.go.activeInHierarchy) return;
            b.awoken = true;
            Call(b, "Awake");
            if (b.enabledField && !b.destroyed && b.go.activeInHierarchy && !b.enabledCalled) { b.enabledCalled = true; Call(b, "OnEnable"); }
            RunAfterCallbacks();
        }

        static void ActivateTree(GameObject root)
        {
            if (!root.activeInHierarchy) return;
            foreach (Transform t in root.transform.Descendants(false).ToArray())
                foreach (Component c in t.gameObject.components.ToArray())
                {
                    if (!(c is Behaviour b) || c.destroyed || !t.gameObject.activeInHierarchy) continue;
                    if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
                    if (b.enabledField && !b.destroyed && !b.enabledCalled && t.gameObject.activeInHierarchy) { b.enabledCalled = true; Call(b, "OnEnable"); }
                }
        }

        static void DeactivateTree(GameObject root)
        {
            foreach (Transform t in root.transform.Descendants(true).ToArray())
                foreach (Component c in t.gameObject.components.ToArray())
                    if (c is Behaviour b && b.enabledCalled && !t.gameObject.activeInHierarchy)
                    {
                        b.enabledCalled = false;
                        Call(b, "OnDisable");
                        if (b is MonoBehaviour mb) StopCoroutines(mb, x => true);
                    }
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (building > 0) return;
            bool now = go.activeInHierarchy;
            if (!wasActive && now) ActivateTree(go);
            else if (wasActive && !now) DeactivateTree(go);
            RunAfterCallbacks();
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (building > 0 || b.go == null || !b.go.activeInHierarchy || !b.awoken) return;
            if (b.enabledField && !b.enabledCalled) { b.enabledCalled = true; Call(b, "OnEnable"); }
            else if (!b.enabledField && b.enabledCalled) { b.enabledCalled = false; Call(b, "OnDisable"); }
            RunAfterCallbacks();
        }

        // ---- destruction ----
        internal static void ScheduleDestroy(Object obj, float time) { destroys.Add(new KeyValuePair<Object, float>(obj, time)); }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj)) return;
            if (obj is GameObject go)
            {
                Transform[] all = go.transform.Descendants(true).ToArray();
                foreach (Transform t in all)
                    foreach (Component c in t.gameObject.components.ToArray()) EndComponent(c);
                foreach (Transform t in all) { t.gameObject.destroyed = true; foreach (Component c in t.gameObject.components) c.destroyed = true; }
                go.transform.parentField?.children.Remove(go.transform);
                objects.RemoveAll(o => o.destroyed);
            }
            else if (obj is Component c)
            {
                if (c is Transform) { Debug.LogError("Can't destroy Transform component of '" + c.name + "'."); return; }
                EndComponent(c);
                c.destroyed = true;
                c.go.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void EndComponent(Component c)
        {
            if (!(c is Behaviour b) || b.destroyed) return;
            if (b.enabledCalled) { b.enabledCalled = false; Call(b, "OnDisable"); }
            if (b.awoken) Call(b, "OnDestroy");
            behaviours.Remove(b);
            if (b is MonoBehaviour mb) { StopCoroutines(mb, x => true); invokes.RemoveAll(i => i.owner == mb); }
        }

        // ---- reflection calls ----
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .Where(x => x.Name == name).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            methods[(type, name)] = m;
            return m;
        }

        internal static bool Call(Behaviour b, string name, params object[] args)
        {
            MethodInfo m = FindMethod(b.GetType(), name);
            if (m == null) return false;
            object[] pass = m.GetParameters().Length == 0 ? null : m.GetParameters().Select((p, i) => i < args.Length ? args[i] : (p.HasDefaultValue ? p.DefaultValue : null)).ToArray();
            try
            {
                object r = m.Invoke(b, pass);
                if (r is IEnumerator e && b is MonoBehaviour mb) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
            catch (ArgumentException ex) { Debug.LogException(ex); }
            RunAfterCallbacks();
            return true;
        }

        internal static bool CallMessage(MonoBehaviour mb, string name, object value)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null) return false;
            bool r = value == null ? Call(mb, name) : Call(mb, name, value);
            RunAfterCallbacks();
            return r;
        }

        internal static void RunAfterCallbacks() { AfterCallbacks?.Invoke(); }

        // ---- invoke ----
        internal static void AddInvoke(MonoBehaviour owner, string name, float time, float rate)
        {
            invokes.Add(new InvokeEntry { owner = owner, name = name, time = Time.time + time, rate = rate });
        }
        internal static void CancelInvoke(MonoBehaviour owner, string name) { invokes.RemoveAll(i => i.owner == owner && (name == null || i.name == name)); }
        internal static bool IsInvoking(MonoBehaviour owner, string name) { return invokes.Any(i => i.owner == owner && (name == null || i.name == name)); }

        /// <summary>Runs an action of the stand-in itself after a delay, in the frame's Invoke phase.</summary>
        internal static void After(float seconds, Action a) { later.Add(new KeyValuePair<float, Action>(Time.time + seconds, a)); }

        /// <summary>Calls a message on every active script that has it (as Unity does for the legacy network messages).</summary>
        internal static void SendToAll(string name, params object[] args)
        {
            foreach (Behaviour b in behaviours.ToArray())
                if (b is MonoBehaviour && b.isActiveAndEnabled && FindMethod(b.GetType(), name) != null) Call(b, name, args);
            RunAfterCallbacks();
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Advance(c);
            return c;
        }
        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in coroutines.Where(c => c.owner == owner && which(c)).ToArray()) { c.done = true; coroutines.Remove(c); }
        }

        static void Advance(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception ex) { Debug.LogException(ex); more = false; }
            RunAfterCallbacks();
            if (!more) { c.done = true; coroutines.Remove(c); return; }
            object y = c.routine.Current;
            c.waitFor = y;
            c.waitUntil = Time.frameCount + 1;
            if (y is WaitForSeconds w) c.waitUntil = Time.time + w.seconds;
            else if (y is IEnumerator nested) c.waitFor = StartCoroutine(c.owner, nested);
        }

        static bool Ready(Coroutine c, string phase)
        {
            object w = c.waitFor;
            if (w is WaitForFixedUpdate) return phase == "fixed";
            if (w is WaitForEndOfFrame) return phase == "end";
            if (phase != "update") return false;
            if (w is WaitForSeconds) return Time.time >= c.waitUntil;
            if (w is Coroutine nested) return nested.done;
            return Time.frameCount >= c.waitUntil;
        }

        static void RunCoroutines(string phase)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (!Object.Alive(c.owner) || !c.owner.go.activeInHierarchy) { c.done = true; coroutines.Remove(c); continue; }
                if (Ready(c, phase)) Advance(c);
            }
        }

        // ---- the frame ----
        static void ForEach(string name, Func<Behaviour, bool> when = null)
        {
            foreach (Behaviour b in behaviours.ToArray())
                if (b.started && b.isActiveAndEnabled && (when == null || when(b))) Call(b, name);
            RunAfterCallbacks();
        }

        /// <summary>Runs one frame of dt seconds.</summary>
        public static void Step(float dt)
        {
            // What was destroyed between frames (input, a UI event) is gone before this frame, as at the end of the frame that asked.
            DestroyDue();
            Time.BeginFrame(dt);
            // Objects made by a Start (a spawned player) start in the same pass, before the physics.
            for (bool started = true; started;)
            {
                started = false;
                foreach (Behaviour b in behaviours.ToArray())
                    if (!b.started && b.awoken && b.isActiveAndEnabled) { b.started = true; started = true; Call(b, "Start"); }
            }

            fixedAccumulator += Time.deltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                Time.fixedTime += Time.fixedDeltaTime;
                ForEach("FixedUpdate");
                FixedStep?.Invoke();
                RunAfterCallbacks();
                RunCoroutines("fixed");
                Time.inFixedStep = false;
            }

            ForEach("Update");
            foreach (InvokeEntry i in invokes.ToArray())
            {
                if (i.time > Time.time || !invokes.Contains(i)) continue;
                if (i.rate > 0f) i.time += i.rate; else invokes.Remove(i);
                if (Object.Alive(i.owner))
                {
                    if (FindMethod(i.owner.GetType(), i.name) == null) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.name + " couldn't be called.");
                    else Call(i.owner, i.name);
                    RunAfterCallbacks();
                }
            }
            foreach (var l in later.ToArray())
                if (l.Key <= Time.time) { later.Remove(l); try { l.Value(); } catch (Exception ex) { Debug.LogException(ex); } RunAfterCallbacks(); }
            RunCoroutines("update");
            // Called once per frame for any script whose object has an enabled Animator; Unity
            // calls OnAnimatorIK only for Animator layers with IK Pass on, once per such layer.
            ForEach("OnAnimatorIK", b => b.GetComponent<Animator>() is Animator a && a.enabled);
            ForEach("LateUpdate");
            // OnGUI runs once per frame here; Unity calls it at least twice a frame, for the
            // layout and repaint events, and again for each input event.
            ForEach("OnGUI");
            RunCoroutines("end");

            DestroyDue();
            RunAfterCallbacks();
            Input.EndFrame();
            if (pendingScene != null) { string s = pendingScene; pendingScene = null; LoadScene(s); }
        }

        static void DestroyDue()
        {
            foreach (var d in destroys.ToArray())
                if (d.Value <= Time.time) { destroys.Remove(d); DestroyNow(d.Key); }
        }

        /// <summary>Runs frames of dt seconds for the given time.</summary>
        public static void Run(float seconds, float dt = 1f / 60f)
        {
            int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / dt));
            for (int i = 0; i < frames && !QuitRequested; i++) Step(dt);
        }
    }
}
