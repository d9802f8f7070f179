// The engine stand-in's frame loop, in place of Unity's player: lifecycle messages (found by
// reflection, whatever their access), coroutines, deferred Destroy, scene loads and the output lines.
// EngineRunner is what the host example and the tests drive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Drives the stand-in engine: frames of a fixed 1/30 s, key presses, and a clean start for tests.
    /// </summary>
    public static class EngineRunner
    {
        /// <summary>
        /// Every frame advances game time by exactly 1/30 s, unlike Unity, where frame time varies
        /// with the machine. RunSeconds rounds to whole frames, so 0.5 s runs 15 frames.
        /// </summary>
        public const int FramesPerSecond = 30;

        /// <summary>Where the stand-ins print their lines (logs, scenes, sounds, animations, URLs, quit).</summary>
        public static TextWriter Output { get; set; } = Console.Out;

        /// <summary>Set once Application.Quit has been called.</summary>
        public static bool QuitRequested { get { return Engine.QuitRequested; } }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count && !Engine.QuitRequested; i++) Engine.Frame();
        }

        public static void RunSeconds(float seconds)
        {
            RunFrames((int)Math.Round(seconds * FramesPerSecond));
        }

        /// <summary>The key is down for one frame, which runs now.</summary>
        public static void PressKey(KeyCode key)
        {
            Input.KeysDown.Add(key);
            Engine.Frame();
        }

        /// <summary>Moves the mouse to the screen point and holds button 0 down or lets it go.</summary>
        public static void SetMouse(Vector2 position, bool held)
        {
            Input.mousePosition = position;
            Input.MouseHeld = held;
        }

        /// <summary>
        /// Removes every object, coroutine and loaded resource, resets time, and reads PlayerPrefs
        /// again from Application.persistentDataPath.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject root in Engine.Roots.ToArray()) Engine.DestroyNow(root);
            Engine.Clear();
            Time.Reset();
            Resources.Loaded.Clear();
            PlayerPrefs.Load();
        }
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> Roots = new List<GameObject>();
        internal static bool QuitRequested;

        static int _suspendAwake;
        static readonly List<Component> PendingAwake = new List<Component>();
        static readonly List<Object> PendingDestroy = new List<Object>();
        static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string, int), MethodInfo> Methods = new Dictionary<(Type, string, int), MethodInfo>();
        static string _pendingScene;

        internal static void Clear()
        {
            _suspendAwake = 0;
            PendingAwake.Clear();
            PendingDestroy.Clear();
            Coroutines.Clear();
            _pendingScene = null;
            QuitRequested = false;
            Input.KeysDown.Clear();
            Input.MouseHeld = Input.MouseHeldLastFrame = false;
        }

        internal static void Print(string line)
        {
            EngineRunner.Output.WriteLine(line);
        }

        /// <summary>
        /// This prints a single line with the exception type, its message and the method of the top
        /// stack frame, where Unity's console keeps the whole stack trace.
        /// </summary>
        internal static void LogException(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            var frame = new System.Diagnostics.StackTrace(e).GetFrame(0);
            MethodBase at = frame == null ? null : frame.GetMethod();
            Print(string.Format("[error] {0}: {1}{2}", e.GetType().Name, e.Message,
                at == null ? "" : string.Format(" (at {0}.{1})", at.DeclaringType == null ? "" : at.DeclaringType.Name, at.Name)));
        }

        /// <summary>
        /// Unlike Unity's player loop, this frame sends no FixedUpdate or OnGUI and renders
        /// nothing. It runs Start, Update, frame coroutines, LateUpdate, end-of-frame coroutines,
        /// pending Destroy and any scene load, in that order.
        /// </summary>
        internal static void Frame()
        {
            Time.Advance(1f / EngineRunner.FramesPerSecond);
            foreach (MonoBehaviour behaviour in RunStarts())
            {
                if (behaviour._started) SendIfLive(behaviour, "Update");
            }
            RunCoroutines(false);
            foreach (MonoBehaviour behaviour in LiveBehaviours())
            {
                if (behaviour._started) SendIfLive(behaviour, "LateUpdate");
            }
            RunCoroutines(true);
            Input.KeysDown.Clear();
            Input.MouseHeldLastFrame = Input.MouseHeld;
            // What is destroyed meanwhile (by OnDisable or OnDestroy) waits for the next frame's end.
            Object[] batch = PendingDestroy.ToArray();
            foreach (Object obj in batch) DestroyNow(obj);
            PendingDestroy.RemoveRange(0, batch.Length);
            if (_pendingScene != null) LoadScene();
        }

        /// <summary>Start for every live behaviour that has not had it; returns the live behaviours once all have.</summary>
        static List<MonoBehaviour> RunStarts()
        {
            while (true)
            {
                List<MonoBehaviour> live = LiveBehaviours();
                bool any = false;
                foreach (MonoBehaviour behaviour in live)
                {
                    if (behaviour._started) continue;
                    any = true;
                    behaviour._started = true;
                    SendIfLive(behaviour, "Start");
                }
                if (!any) return live;
            }
        }

        internal static void StartNow(Component c)
        {
            if (c is MonoBehaviour behaviour && behaviour._awoken && !behaviour._started)
            {
                behaviour._started = true;
                SendIfLive(behaviour, "Start");
            }
        }

        static void SendIfLive(MonoBehaviour behaviour, string message)
        {
            if (!behaviour._destroyed && behaviour.enabled && behaviour._gameObject.IsLive) SendLifecycle(behaviour, message);
        }

        static List<MonoBehaviour> LiveBehaviours()
        {
            return Object.FindObjectsOfType<MonoBehaviour>().Where(mb => mb.enabled).ToList();
        }

        #region Lifecycle
        internal static void SuspendAwake()
        {
            _suspendAwake++;
        }

        /// <summary>Awake (and OnEnable) for what was added meanwhile, once the outermost build ends.</summary>
        internal static void ResumeAwake()
        {
            if (--_suspendAwake > 0) return;
            Component[] pending = PendingAwake.ToArray();
            PendingAwake.Clear();
            foreach (Component c in pending)
            {
                if (!c._destroyed && c._gameObject.IsLive) Awaken(c);
            }
        }

        internal static void ComponentAdded(Component c)
        {
            if (_suspendAwake > 0) PendingAwake.Add(c);
            else if (c._gameObject.IsLive) Awaken(c);
        }

        static void Awaken(Component c)
        {
            if (c._awoken) return;
            c._awoken = true;
            SendLifecycle(c, "Awake");
            if (c is Behaviour b && b.enabled && !c._destroyed && c._gameObject.IsLive) SendLifecycle(c, "OnEnable");
        }

        internal static void BecomeLive(GameObject go)
        {
            foreach (Component c in go.GetComponentsInChildren<Component>())
            {
                if (_suspendAwake > 0) PendingAwake.Add(c);
                else if (!c._awoken) Awaken(c);
                else if (c is Behaviour b && b.enabled) SendLifecycle(c, "OnEnable");
            }
        }

        internal static void BecomeInactive(GameObject go)
        {
            foreach (Component c in go.GetComponentsInChildren<Component>())
            {
                if (c._awoken && c is Behaviour b && b.enabled) SendLifecycle(c, "OnDisable");
            }
        }

        internal static void SendLifecycle(Component c, string message)
        {
            if (!(c is MonoBehaviour)) return;
            MethodInfo method = FindMethod(c.GetType(), message, 0);
            if (method != null) Invoke(c, method, null);
        }

        /// <summary>
        /// The named method of the type or a base type, whatever its access, with the given number of
        /// parameters (-1: none or one).
        /// </summary>
        internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            var key = (type, name, parameterCount);
            MethodInfo found;
            if (Methods.TryGetValue(key, out found)) return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    int count = m.GetParameters().Length;
                    if (m.Name == name && (count == parameterCount || (parameterCount < 0 && count <= 1)))
                    {
                        found = m;
                        break;
                    }
                }
            }
            Methods[key] = found;
            return found;
        }

        internal static void Invoke(object target, MethodInfo method, object[] args)
        {
            try
            {
                method.Invoke(target, args);
            }
            catch (Exception e)
            {
                LogException(e);
            }
        }
        #endregion

        #region Destroy
        internal static void DestroyAtEndOfFrame(Object obj)
        {
            if (obj != null && !PendingDestroy.Contains(obj)) PendingDestroy.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                if (go.IsLive) BecomeInactive(go);
                MarkDestroyed(go);
                go._transform.Detach();
            }
            else if (obj is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'.");
            }
            else if (obj is Component c)
            {
                if (c._awoken && c._gameObject.IsLive && c is Behaviour b && b.enabled) SendLifecycle(c, "OnDisable");
                if (c._awoken) SendLifecycle(c, "OnDestroy");
                c._gameObject._components.Remove(c);
                c._destroyed = true;
            }
            else
            {
                obj._destroyed = true;
            }
        }

        static void MarkDestroyed(GameObject go)
        {
            foreach (Component c in go._components.ToArray())
            {
                if (c._awoken) SendLifecycle(c, "OnDestroy");
                c._destroyed = true;
            }
            go._destroyed = true;
            foreach (Transform child in go._transform._children.ToArray()) MarkDestroyed(child._gameObject);
        }
        #endregion

        #region Coroutines
        internal static void StartCoroutine(Coroutine coroutine)
        {
            Coroutines.Add(coroutine);
            Step(coroutine);
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in Coroutines)
            {
                if (c._owner == owner && (routine == null || c._routine == routine)) c._stopped = true;
            }
        }

        static void Step(Coroutine c)
        {
            bool more;
            try
            {
                more = c._routine.MoveNext();
            }
            catch (Exception e)
            {
                LogException(e);
                more = false;
            }
            if (!more)
            {
                c._stopped = true;
                return;
            }
            // Unity makes a coroutine that yields another Coroutine wait until that one finishes.
            // Here any yielded value other than WaitForSeconds or WaitForEndOfFrame, a Coroutine
            // included, resumes on the next frame.
            object current = c._routine.Current;
            c._yieldFrame = Time.frameCount;
            c._endOfFrame = current is WaitForEndOfFrame;
            c._resumeTime = current is WaitForSeconds wait ? Time.time + wait.m_Seconds : 0f;
        }

        // Resumes what waits for this point of the frame: a frame or some seconds, or the end of frame.
        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in Coroutines.ToArray())
            {
                if (c._stopped || !c._owner || !c._owner._gameObject.activeInHierarchy)
                {
                    c._stopped = true;
                    continue;
                }
                if (c._endOfFrame != endOfFrame) continue;
                if (!endOfFrame && (c._yieldFrame >= Time.frameCount || Time.time < c._resumeTime)) continue;
                Step(c);
            }
            Coroutines.RemoveAll(c => c._stopped);
        }
        #endregion

        #region Scenes
        internal static void RequestScene(string sceneName)
        {
            _pendingScene = sceneName;
        }

        /// <summary>
        /// Removes every object not marked DontDestroyOnLoad, then builds the blank scene: a root named
        /// after the scene holding its manager (SceneHome: SceneHomeManager), serialized fields filled.
        /// </summary>
        static void LoadScene()
        {
            string sceneName = _pendingScene;
            _pendingScene = null;
            foreach (GameObject root in Roots.ToArray())
            {
                if (!root._dontDestroyOnLoad) DestroyNow(root);
            }
            SuspendAwake();
            var sceneRoot = new GameObject(sceneName, true, true);
            Type manager = FindType(sceneName + "Manager");
            if (manager != null) Serialization.AddBlankComponent(sceneRoot, manager);
            Print("[scene] " + sceneName + " loaded");
            ResumeAwake();
        }

        internal static Type FindType(string fullName)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(fullName);
                if (type != null) return type;
            }
            return null;
        }
        #endregion
    }
}
