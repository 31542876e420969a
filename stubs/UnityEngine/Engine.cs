// Stand-in for Unity's player loop, time, input, scenes, application services and logging,
// written from what the game's scripts call. Engine is the stand-in's own class: the host (player/)
// registers scenes, presses keys and runs frames through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public const float Step = 1f / 60f;
        internal static List<GameObject> objects = new List<GameObject>();
        static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static List<Routine> routines = new List<Routine>();
        static List<Routine> invokes = new List<Routine>();
        static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static Dictionary<KeyCode, bool> pendingKeys = new Dictionary<KeyCode, bool>();
        static string pendingScene;
        static bool loading;
        internal static string activeScene = "";
        static int frame;

        /// <summary>True while the host builds assets (prefabs): such objects never run and survive scene loads.</summary>
        public static bool buildingAssets;
        public static bool quitRequested;
        /// <summary>Exceptions thrown by the game's scripts; like Unity, the loop logs them and goes on.</summary>
        public static List<Exception> exceptions = new List<Exception>();

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public string method;
            public float resumeAt;
            public int startFrame;
        }

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        internal static void Register(GameObject go)
        {
            go.isAsset = buildingAssets;
            objects.Add(go);
        }

        public static IEnumerable<GameObject> Roots => objects.Where(g => !g.isAsset && g.transform.parent == null);

        // ---------- messages ----------

        static MethodInfo Find(Type type, string name, int args)
        {
            string key = type.FullName + "." + name + args;
            if (methods.TryGetValue(key, out var found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args);
            return methods[key] = found;
        }

        internal static object Send(MonoBehaviour target, string name, params object[] args)
        {
            var method = Find(target.GetType(), name, args.Length);
            if (method == null || target.destroyed) return null;
            try { return method.Invoke(target, args); }
            catch (TargetInvocationException e) { Report(e.InnerException); }
            return null;
        }

        static void Report(Exception e)
        {
            exceptions.Add(e);
            Console.Error.WriteLine(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        static IEnumerable<MonoBehaviour> Behaviours(GameObject go) => go.components.OfType<MonoBehaviour>().ToList();

        internal static void Awaken(GameObject go)
        {
            if (loading || go.isAsset || go.destroyed || !go.activeInHierarchy) return;
            go.awoken = true;
            foreach (var mb in Behaviours(go))
            {
                if (!mb.awoken)
                {
                    mb.awoken = true;
                    Send(mb, "Awake");
                }
                if (go.activeInHierarchy && mb.enabledField && !mb.enableSent && !mb.destroyed)
                {
                    mb.enableSent = true;
                    Send(mb, "OnEnable");
                }
            }
            foreach (Transform child in go.transform) Awaken(child.gameObject);
        }

        internal static void Deactivated(GameObject go)
        {
            if (go.isAsset) return;
            foreach (var mb in Behaviours(go)) SetEnabled(mb, false);
            foreach (Transform child in go.transform) Deactivated(child.gameObject);
        }

        internal static void SetEnabled(MonoBehaviour mb, bool on)
        {
            if (on && !mb.enableSent)
            {
                mb.enableSent = true;
                Send(mb, "OnEnable");
            }
            else if (!on && mb.enableSent)
            {
                mb.enableSent = false;
                Send(mb, "OnDisable");
                if (!mb.gameObject.activeInHierarchy) StopCoroutines(mb, null);
            }
        }

        // ---------- coroutines and invokes ----------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            var routine = new Routine { owner = owner, body = body, startFrame = frame };
            routines.Add(routine);
            Resume(routine);
            return new Coroutine();
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator body) =>
            routines.RemoveAll(r => r.owner == owner && (body == null || r.body == body));

        internal static void Invoke(MonoBehaviour owner, string method, float delay) =>
            invokes.Add(new Routine { owner = owner, method = method, resumeAt = Time.time + delay });

        internal static void CancelInvoke(MonoBehaviour owner, string method) =>
            invokes.RemoveAll(r => r.owner == owner && r.method == method);

        static void Resume(Routine routine)
        {
            bool more = false;
            try { more = routine.body.MoveNext(); }
            catch (Exception e) { Report(e); }
            if (!more)
            {
                routines.Remove(routine);
                return;
            }
            // Only WaitForSeconds waits. Any other yielded value, including a Coroutine or
            // WaitForEndOfFrame, resumes the routine on the next frame after Update. Unity instead
            // waits for a yielded Coroutine to finish.
            routine.resumeAt = routine.body.Current is WaitForSeconds wait ? Time.time + wait.seconds : Time.time;
        }

        // ---------- destroy ----------

        internal static void QueueDestroy(Object obj, float delay) =>
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivated(go);
                foreach (Transform child in go.transform) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToList()) DestroyNow(c);
                go.transform.parent?.children.Remove(go.transform);
                objects.Remove(go);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    SetEnabled(mb, false);
                    if (mb.awoken) Send(mb, "OnDestroy");
                    routines.RemoveAll(r => r.owner == mb);
                    invokes.RemoveAll(r => r.owner == mb);
                }
                if (!(c is Transform)) c.gameObject.components.Remove(c);
            }
            obj.destroyed = true;
        }

        // ---------- scenes ----------

        internal static void RequestScene(string name) => pendingScene = name;

        public static void LoadScene(string name)
        {
            // An unregistered name throws here, whereas Unity's SceneManager.LoadScene only logs
            // an error. Because SceneManager requests go through pendingScene, the exception comes
            // out of Frame.
            if (!scenes.ContainsKey(name)) throw new ArgumentException("Scene '" + name + "' is not registered");
            foreach (var root in Roots.Where(r => !r.kept).ToList()) DestroyNow(root);
            int first = objects.Count;
            loading = true;
            try { scenes[name](); }
            finally { loading = false; }
            activeScene = name;
            foreach (var go in objects.Skip(first).Where(g => !g.isAsset && g.transform.parent == null).ToList()) Awaken(go);
            SceneManager.sceneLoaded?.Invoke(SceneManager.GetActiveScene(), LoadSceneMode.Single);
        }

        // ---------- input ----------

        public static void SetKey(KeyCode key, bool down) => pendingKeys[key] = down;

        // ---------- the frame ----------

        static IEnumerable<MonoBehaviour> Running() =>
            objects.Where(g => !g.isAsset && g.activeInHierarchy).SelectMany(Behaviours).ToList();

        public static void Frame()
        {
            frame++;
            // Unity's deltaTime comes from real frame time. Here every frame advances by exactly
            // Step times timeScale, for example 1/120 s at timeScale 0.5.
            Time.deltaTime = Step * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.unscaledTime += Step;

            Input.down.Clear();
            Input.up.Clear();
            foreach (var key in pendingKeys)
            {
                if (key.Value && Input.held.Add(key.Key)) Input.down.Add(key.Key);
                if (!key.Value && Input.held.Remove(key.Key)) Input.up.Add(key.Key);
            }
            pendingKeys.Clear();

            foreach (var mb in Running())
                if (mb.enabledField && mb.awoken && !mb.started && !mb.destroyed && mb.gameObject.activeInHierarchy)
                {
                    mb.started = true;
                    Send(mb, "Start");
                }

            Each("Update");

            foreach (var routine in routines.ToList())
                if (routines.Contains(routine) && routine.startFrame < frame && Time.time >= routine.resumeAt - 1e-5f)
                    Resume(routine);

            foreach (var call in invokes.ToList())
                if (Time.time >= call.resumeAt - 1e-5f)
                {
                    invokes.Remove(call);
                    Send(call.owner, call.method);
                }

            // No FixedUpdate is ever sent. Physics steps once per frame with the scaled frame
            // delta, not in Unity's separate fixed-timestep loop.
            Physics.Simulate(Time.deltaTime);

            Each("LateUpdate");

            foreach (var item in destroyQueue.ToList())
                if (item.Value <= Time.time + 1e-5f)
                {
                    destroyQueue.Remove(item);
                    DestroyNow(item.Key);
                }

            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                LoadScene(name);
            }
        }

        static void Each(string message)
        {
            foreach (var mb in Running())
                if (mb.started && mb.enabledField && !mb.destroyed && mb.gameObject.activeInHierarchy)
                    Send(mb, message);
        }

        internal static void SendTrigger(GameObject go, string message, Collider other)
        {
            if (go.destroyed || go.isAsset) return;
            foreach (var mb in Behaviours(go)) Send(mb, message, other);
        }
    }

    public sealed class Coroutine { }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime => Engine.Step;
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        Mouse0 = 323, Mouse1, Mouse2,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4,
        JoystickButton5, JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9
    }

    public static class Input
    {
        internal static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool anyKeyDown => down.Count > 0;

        public static float GetAxisRaw(string axis)
        {
            // Only the arrow keys feed the axes, whereas Unity's default Horizontal and Vertical
            // axes also read other keys. Any other axis name throws, as in Unity.
            if (axis == "Horizontal") return (GetKey(KeyCode.RightArrow) ? 1 : 0) - (GetKey(KeyCode.LeftArrow) ? 1 : 0);
            if (axis == "Vertical") return (GetKey(KeyCode.UpArrow) ? 1 : 0) - (GetKey(KeyCode.DownArrow) ? 1 : 0);
            throw new ArgumentException("Input Axis " + axis + " is not setup");
        }

        /// <summary>
        /// No smoothing: GetAxis returns the same -1, 0 or 1 as GetAxisRaw, whereas Unity eases
        /// keyboard axes toward their target.
        /// </summary>
        public static float GetAxis(string axis) => GetAxisRaw(axis);
    }

    public static class Application
    {
        public static int targetFrameRate;

        public static string persistentDataPath
        {
            get
            {
                // Unity picks a platform folder derived from project settings. Here the path is
                // GAME_DATA_DIR or a folder under the user's home, and the directory is created on
                // every read.
                string path = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(path))
                    path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "Game");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void Quit()
        {
            foreach (var mb in Engine.objects.Where(g => !g.isAsset && g.activeInHierarchy).SelectMany(g => g.GetComponents<MonoBehaviour>()).ToList())
                Engine.Send(mb, "OnApplicationQuit");
            // Unity's Quit ends the player. Here only OnApplicationQuit is sent and a flag is set,
            // so Frame keeps running normally.
            Engine.quitRequested = true;
        }
        /// <summary>
        /// Only prints the URL and opens nothing.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
    }

    public static class Screen
    {
        public static int width, height;
        public static bool fullScreen;

        public static void SetResolution(int w, int h, bool full)
        {
            width = w;
            height = h;
            fullScreen = full;
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount, level;
        public static void SetQualityLevel(int index) => level = index;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Action<Scene, LoadSceneMode> sceneLoaded;
        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };
        public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName);

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            Engine.RequestScene(sceneName);
            return new AsyncOperation();
        }
    }
}

namespace UnityEngine
{
    public class AsyncOperation { }
}
