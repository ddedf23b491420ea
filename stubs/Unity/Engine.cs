// Stand-in for the Unity engine (UnityEngine): the player loop that Unity runs, and the calls the
// example uses to drive it (register scenes, run one frame, deliver a touch or key, set the
// language and the prefs file, and a reset for tests).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>The fixed frame step, in seconds of game time.</summary>
        public const float Step = 1f / 30f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static float time;
        static int frame;
        internal static bool keyEscape, mouseDown;
        internal static Vector3 mousePosition;

        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static readonly List<(Object target, float at)> doomed = new List<(Object, float)>();
        static readonly List<Routine> routines = new List<Routine>();
        static bool building, nextEscape;
        static Vector3? nextTouch;
        static int? sceneToLoad;

        public static SystemLanguage Language { get; set; } = SystemLanguage.English;
        public static bool QuitRequested { get; internal set; }

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public object wait;
            public float until;
            public int afterFrame;
        }

        public static void RegisterScene(int index, Action build) { scenes[index] = build; }

        /// <summary>Builds the scene now: its objects wake once all of them are made, as in Unity.</summary>
        public static void LoadScene(int index)
        {
            foreach (GameObject g in objects.Where(g => g.transform.parent == null && !g.keep).ToList()) DestroyNow(g);
            building = true;
            try { scenes[index](); }
            finally { building = false; }
            foreach (GameObject g in objects.ToList()) Awaken(g);
        }

        internal static void RequestScene(int index) { sceneToLoad = index; }

        /// <summary>Takes an object out of the scene: a prefab, only ever instantiated.</summary>
        public static void MakePrefab(GameObject prefab)
        {
            prefab.isPrefab = true;
            objects.Remove(prefab);
            foreach (Transform child in prefab.transform) MakePrefab(child.gameObject);
        }

        public static void Touch(Vector2 point) { nextTouch = point; }

        public static void PressEscape() { nextEscape = true; }

        /// <summary>Runs one frame: input, Start, OnMouseDown, Update, coroutines, then destroys and scene loads.</summary>
        public static void Frame()
        {
            frame++;
            time += Step;
            keyEscape = nextEscape;
            mouseDown = nextTouch.HasValue;
            mousePosition = nextTouch ?? mousePosition;
            nextEscape = false;
            nextTouch = null;

            foreach (MonoBehaviour b in Live())
            {
                if (b.started || !b.awoken) continue;
                b.started = true;
                if (Send(b, "Start") is IEnumerator routine) StartCoroutine(b, routine);
            }
            if (mouseDown)
            {
                Collider2D hit = Physics2D.Raycast(mousePosition, Vector2.zero).collider;
                if (hit != null) foreach (MonoBehaviour b in hit.gameObject.components.OfType<MonoBehaviour>().ToList()) Send(b, "OnMouseDown");
            }
            foreach (MonoBehaviour b in Live()) if (b.started && b) Send(b, "Update");
            foreach (Routine r in routines.ToList())
            {
                if (!r.owner) { routines.Remove(r); continue; }
                bool ready = r.wait is WaitForSeconds ? time >= r.until - 1e-4f : r.wait is WWW www ? www.isDone : frame > r.afterFrame;
                if (ready) Advance(r);
            }

            foreach (var d in doomed.Where(d => d.at <= time + 1e-4f).ToList())
            {
                doomed.Remove(d);
                if (d.target is GameObject g) DestroyNow(g);
                else if (d.target is Component c && c) { c.gameObject.components.Remove(c); c.destroyed = true; }
            }
            if (sceneToLoad.HasValue)
            {
                int index = sceneToLoad.Value;
                sceneToLoad = null;
                LoadScene(index);
            }
        }

        /// <summary>Ends the application: OnApplicationQuit to every script.</summary>
        public static void Quit()
        {
            foreach (MonoBehaviour b in objects.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList()) Send(b, "OnApplicationQuit");
        }

        /// <summary>Back to nothing at all: no objects, time zero, no prefs file, English, seeded chance.</summary>
        public static void Reset(int seed)
        {
            foreach (GameObject g in objects.Where(g => g.transform.parent == null).ToList()) DestroyNow(g);
            objects.Clear();
            doomed.Clear();
            routines.Clear();
            scenes.Clear();
            time = 0;
            frame = 0;
            nextEscape = keyEscape = mouseDown = false;
            nextTouch = null;
            sceneToLoad = null;
            QuitRequested = false;
            Language = SystemLanguage.English;
            PlayerPrefs.Open(null);
            Random.source = new System.Random(seed);
        }

        static IEnumerable<MonoBehaviour> Live()
        {
            return objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>()
                .Where(b => b.enabled).ToList();
        }

        internal static void Awaken(GameObject g)
        {
            if (building || g.isPrefab || !g.activeInHierarchy) return;
            foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
            {
                if (b.awoken) continue;
                b.awoken = true;
                Send(b, "Awake");
            }
            foreach (Transform child in g.transform) Awaken(child.gameObject);
        }

        internal static void ScheduleDestroy(Object target, float delay) { doomed.Add((target, time + delay)); }

        static void DestroyNow(GameObject g)
        {
            if (g.destroyed) return;
            foreach (Transform child in g.transform) DestroyNow(child.gameObject);
            foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().Where(b => b.awoken)) Send(b, "OnDestroy");
            g.destroyed = true;
            g.transform.destroyed = true;
            foreach (Component c in g.components) c.destroyed = true;
            objects.Remove(g);
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            Routine r = new Routine { owner = owner, body = body };
            routines.Add(r);
            Advance(r);
        }

        static void Advance(Routine r)
        {
            bool more;
            try { more = r.body.MoveNext(); }
            catch (Exception e) { Console.WriteLine(e); more = false; }
            if (!more) { routines.Remove(r); return; }
            r.wait = r.body.Current;
            r.afterFrame = frame;
            if (r.wait is WaitForSeconds w) r.until = time + w.seconds;
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Method(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out MethodInfo m))
            {
                for (Type t = type; m == null && t != null; t = t.BaseType)
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[(type, name)] = m;
            }
            return m;
        }

        /// <summary>Sends a message the script may have, whatever its access; as in Unity, an exception is logged and play goes on.</summary>
        static object Send(MonoBehaviour b, string message)
        {
            MethodInfo m = Method(b.GetType(), message);
            if (m == null) return null;
            try { return m.Invoke(b, null); }
            catch (TargetInvocationException e) { Console.WriteLine(e.InnerException); return null; }
        }
    }

    public static class Time
    {
        /// <summary>
        /// This is always the fixed Step of 1/30 s, however long the frame really took; Unity
        /// reports the measured time of the last frame.
        /// </summary>
        public static float deltaTime { get { return Engine.Step; } }
        public static float time { get { return Engine.time; } }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public enum KeyCode { None, Escape }

    public static class Input
    {
        public static Vector3 mousePosition { get { return Engine.mousePosition; } }

        /// <summary>
        /// Only Escape is ever reported here, and any other key gives false; Unity reports every
        /// key.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) { return key == KeyCode.Escape && Engine.keyEscape; }

        /// <summary>
        /// Only button 0 can be down, and only in the frame a touch was delivered; Unity also
        /// reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && Engine.mouseDown; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public enum SystemLanguage
    {
        Arabic, Chinese, ChineseSimplified, ChineseTraditional, English, French, German, Japanese,
        Korean, Portuguese, Russian, Spanish, Unknown
    }

    public static class Application
    {
        public static SystemLanguage systemLanguage { get { return Engine.Language; } }

        /// <summary>
        /// Prints the address to the console; Unity opens it in the system's browser or handler.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL " + url); }

        /// <summary>
        /// Only sets QuitRequested, with no OnApplicationQuit sent; Unity ends a built player.
        /// </summary>
        public static void Quit() { Engine.QuitRequested = true; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        /// <summary>
        /// The value is only stored and has no effect here; Unity uses it to keep the device screen
        /// awake or let it dim.
        /// </summary>
        public static int sleepTimeout { get; set; }
    }

    public class Camera : Behaviour
    {
        public float aspect = 0.5625f;
        public float orthographicSize = 5f;

        /// <summary>The active camera tagged MainCamera.</summary>
        public static Camera main
        {
            get { return GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null); }
        }

        /// <summary>Screen points are world points here.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>At the end of the frame, destroys all but the kept objects and builds the scene.</summary>
        public static void LoadScene(int sceneBuildIndex) { Engine.RequestScene(sceneBuildIndex); }
    }
}
