// The host's part of the Unity engine stand-in, not Unity's API: what Unity's player does around the scripts.
// The start program and the tests drive the game through it:
// - EngineHost.Reset(): destroys every object, clears the scene, resets Time (time 0, timeScale 1), Input and the Random
//   seed, and points Application.persistentDataPath at a fresh temp folder unless the environment variable
//   PERSISTENT_DATA_PATH is set.
// - EngineHost.RegisterScene(name, build): Application.LoadLevel(name) and LoadLevelAdditiveAsync(name) run the builder
//   (LoadLevel first destroys the scene's objects); the async load runs at the start of the next frame.
// - EngineHost.Frame(): one frame on the fixed step EngineHost.DeltaTime (1/30 s): pending Awake/OnEnable/Start,
//   FixedUpdate (every Time.fixedDeltaTime of game time) and the physics step, Update, coroutines, Invokes, LateUpdate,
//   then the destroys. EngineHost.Frames(n) and EngineHost.RunFor(seconds) stop early once Application.Quit() set QuitRequested.
// - Input is set through Input.SetKey, Input.SetMouse and Input.SetTouches; EngineHost.NetworkAvailable switches WWW off
//   (off from the start when the environment variable NO_NETWORK is set).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class EngineHost
    {
        class Invocation { public MonoBehaviour Owner; public string Method; public float Time; public float Rate; }
        class Pending { public string Scene; public AsyncOperation Operation; }

        static readonly List<GameObject> _scene = new List<GameObject>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<Invocation> _invokes = new List<Invocation>();
        static readonly List<Object> _destroys = new List<Object>();
        static readonly List<Pending> _loads = new List<Pending>();
        static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        static float _fixedAccumulator;

        public static float DeltaTime = 1f / 30f;
        public static bool QuitRequested;
        public static bool NetworkAvailable = Environment.GetEnvironmentVariable("NO_NETWORK") == null;

        public static void Reset()
        {
            foreach (GameObject go in SceneObjects()) if (go.transform.parent == null) go.DestroyNow();
            _scene.Clear();
            _coroutines.Clear();
            _invokes.Clear();
            _destroys.Clear();
            _loads.Clear();
            _fixedAccumulator = 0f;
            DeltaTime = 1f / 30f;
            QuitRequested = false;
            NetworkAvailable = Environment.GetEnvironmentVariable("NO_NETWORK") == null;
            Time.time = Time.deltaTime = Time.unscaledDeltaTime = Time.fixedTime = Time.realtimeSinceStartup = Time._levelLoadTime = 0f;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            Time.fixedDeltaTime = 0.02f;
            Input.Reset();
            Random.seed = 0;
            Resources.Clear();
            Application.persistentDataPath = NewDataPath();
        }

        internal static string NewDataPath()
        {
            string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
            if (string.IsNullOrEmpty(path)) return Directory.CreateTempSubdirectory("persistent").FullName;
            Directory.CreateDirectory(path);
            return path;
        }

        public static void RegisterScene(string name, Action build) { _scenes[name] = build; }

        public static void Frame()
        {
            Time.frameCount++;
            // Game time advances by the fixed EngineHost.DeltaTime times timeScale, and
            // realtimeSinceStartup advances by DeltaTime, however much wall time passes, whereas
            // Unity measures both from the real clock.
            float dt = DeltaTime * Time.timeScale;
            Time.unscaledDeltaTime = DeltaTime;
            Time.realtimeSinceStartup += DeltaTime;
            Time.time += dt;
            Time.deltaTime = dt;
            Input.NewFrame();
            foreach (Pending load in _loads.ToArray())
            {
                _loads.Remove(load);
                LoadScene(load.Scene, true);
                load.Operation.isDone = true;
            }
            RunStarts();
            _fixedAccumulator += dt;
            // This runs as many fixed steps as the accumulated time holds, with no cap such as
            // Unity's Time.maximumDeltaTime; with DeltaTime 1/30 and fixedDeltaTime 0.02 the first
            // frame runs one step and leaves 0.0133, and the next holds 0.0467 and runs two.
            while (Time.fixedDeltaTime > 0f && _fixedAccumulator >= Time.fixedDeltaTime)
            {
                _fixedAccumulator -= Time.fixedDeltaTime;
                Time.fixedTime += Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
                Time.deltaTime = dt;
            }
            RunStarts();
            Broadcast("Update");
            // Coroutines of an inactive object are only skipped here and resume once it is active
            // again, whereas Unity stops them when the GameObject is deactivated.
            foreach (Coroutine c in _coroutines.ToArray())
                if (!c._owner._destroyed && c._owner.gameObject.activeInHierarchy) c.Step();
            _coroutines.RemoveAll(c => c._done || c._owner._destroyed);
            foreach (Invocation i in _invokes.ToArray())
            {
                if (i.Owner._destroyed) { _invokes.Remove(i); continue; }
                if (i.Time > Time.time) continue;
                i.Time += i.Rate;
                Messages.Call(i.Owner, i.Method);
            }
            Broadcast("LateUpdate");
            foreach (Object d in _destroys.ToArray()) Object.DestroyImmediate(d);
            _destroys.Clear();
        }

        public static void Frames(int n) { for (int i = 0; i < n && !QuitRequested; i++) Frame(); }
        public static void RunFor(float seconds) { Frames((int)Math.Ceiling(seconds / DeltaTime - 1e-4)); }

        static void RunStarts()
        {
            foreach (MonoBehaviour b in Behaviours(false))
                if (!b._started && !b._destroyed && b.isActiveAndEnabled)
                {
                    b._started = true;
                    object result;
                    Messages.Call(b, "Start", null, out result);
                    if (result is System.Collections.IEnumerator) b.StartCoroutine((System.Collections.IEnumerator)result);
                }
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour b in Behaviours(true))
                if (!b._destroyed && b.isActiveAndEnabled) Messages.Call(b, message);
        }

        static List<MonoBehaviour> Behaviours(bool startedOnly)
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in _scene)
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go._components)
                {
                    var b = c as MonoBehaviour;
                    if (b != null && b.enabled && b._awoken && (b._started || !startedOnly)) list.Add(b);
                }
            }
            return list;
        }

        internal static void LoadScene(string name, bool additive)
        {
            Action build;
            if (!_scenes.TryGetValue(name, out build))
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            if (!additive)
            {
                foreach (GameObject go in SceneObjects())
                    if (go.transform.parent == null) go.DestroyNow();
                Time._levelLoadTime = Time.time;
            }
            build();
        }

        internal static AsyncOperation LoadSceneAsync(string name)
        {
            var op = new AsyncOperation();
            _loads.Add(new Pending { Scene = name, Operation = op });
            return op;
        }

        internal static GameObject[] SceneObjects() { return _scene.ToArray(); }
        internal static void AddToScene(GameObject go)
        {
            if (go._inScene) return;
            go._inScene = true;
            _scene.Add(go);
            foreach (Transform child in go.transform._children) AddToScene(child.gameObject);
        }
        internal static void RemoveFromScene(GameObject go) { _scene.Remove(go); }

        internal static void ScheduleDestroy(Object obj) { _destroys.Add(obj); }

        internal static void AddCoroutine(Coroutine c) { _coroutines.Add(c); }
        internal static void StopCoroutines(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine c in _coroutines)
                if (c._owner == owner && (methodName == null || c._methodName == methodName)) c._done = true;
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
        {
            _invokes.Add(new Invocation { Owner = owner, Method = method, Time = Time.time + time, Rate = rate });
        }
    }
}
