// Stand-in for the Unity engine: not Unity, only the parts that this project's scripts call, working
// as Unity does. Engine plays the engine's own part: it runs the frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object o) => o is not null && !o.destroyed;

        public static T FindObjectOfType<T>() where T : Object =>
            Engine.live.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Destruction takes effect at once, and anything but a GameObject is ignored. Unity also
        /// destroys single components and defers destruction to the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is not GameObject go || go.destroyed) return;
            go.SetActive(false);
            go.destroyed = true;
            go.components.ForEach(c => c.destroyed = true);
            Engine.objects.Remove(go);
        }

        public static void DontDestroyOnLoad(Object target) { }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            Engine.objects.Add(this);
        }

        public T AddComponent<T>() where T : Component
        {
            T component = Activator.CreateInstance<T>();
            component.gameObject = this;
            components.Add(component);
            if (activeSelf) component.Enable();
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value)
        {
            if (value == activeSelf || destroyed) return;
            activeSelf = value;
            foreach (Component c in components.ToList())
                if (value) c.Enable(); else c.Call("OnDisable");
        }

        /// <summary>
        /// A message that no component answers is ignored silently. Unity's SendMessage logs an
        /// error by default.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (Component c in components.ToList()) c.Call(methodName, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        internal bool awake, started;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal void Enable()
        {
            if (!awake) { awake = true; Call("Awake"); }
            Call("OnEnable");
        }

        // Unity finds its messages by name, private ones included.
        internal void Call(string methodName, params object[] args) =>
            GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);
    }

    public class MonoBehaviour : Component
    {
        readonly List<(string method, float time)> invokes = new List<(string, float)>();

        public static void print(object message) => Console.WriteLine(message);

        public void Invoke(string methodName, float time) => invokes.Add((methodName, Time.time + time));

        internal void RunInvokes()
        {
            foreach (var due in invokes.Where(i => i.time <= Time.time).ToList())
            {
                invokes.Remove(due);
                Call(due.method);
            }
        }
    }

    /// <summary>The engine's part: the frame loop, and a clean scene for the tests.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        public const float step = 1 / 16f;

        /// <summary>The components of the live, active GameObjects.</summary>
        internal static IEnumerable<Component> live => objects.Where(o => o.activeSelf).SelectMany(o => o.components);

        /// <summary>One frame: Start once, Update, then the due Invokes of each live behaviour.</summary>
        public static void Frame()
        {
            foreach (Component c in live.ToList())
            {
                if (!c || !c.gameObject.activeSelf) continue;
                if (!c.started) { c.started = true; c.Call("Start"); }
                c.Call("Update");
                (c as MonoBehaviour)?.RunInvokes();
            }
            // Time.time advances one step per frame whatever Time.timeScale is. In Unity,
            // Time.time slows or stops with timeScale.
            Time.time += step;
        }

        public static void Frames(float seconds)
        {
            for (int i = 0; i < seconds / step; i++) Frame();
        }

        public static void Reset()
        {
            objects.ToList().ForEach(Object.Destroy);
            Time.time = 0;
            Time.timeScale = 1;
            Application.loadedLevelName = null;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public enum RuntimePlatform { Android, IPhonePlayer }

    public static class Application
    {
        public static string loadedLevelName { get; internal set; }
        /// <summary>The device the game runs on: Android, unless a test sets it.</summary>
        public static RuntimePlatform platform = RuntimePlatform.Android;

        /// <summary>
        /// Only the name is recorded. Unity also replaces the scene and destroys objects not kept
        /// by DontDestroyOnLoad, whereas here every object survives the load.
        /// </summary>
        public static void LoadLevel(string name)
        {
            Console.WriteLine("Loading level " + name);
            loadedLevelName = name;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float timeScale = 1;
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static int Range(int min, int max) => max <= min ? min : random.Next(min, max);
    }

    /// <summary>Kept in a file in the working folder, so that the next start sees them.</summary>
    public static class PlayerPrefs
    {
        const string file = "PlayerPrefs.txt";

        static Dictionary<string, string> Read() => File.Exists(file)
            ? File.ReadAllLines(file).Select(l => l.Split('\t', 2)).ToDictionary(p => p[0], p => p[1])
            : new Dictionary<string, string>();

        public static string GetString(string key, string defaultValue = "") =>
            Read().TryGetValue(key, out string value) ? value : defaultValue;

        public static int GetInt(string key, int defaultValue = 0) =>
            int.TryParse(GetString(key, null), out int value) ? value : defaultValue;

        /// <summary>
        /// Written to the file at once. Unity keeps changes in memory until PlayerPrefs.Save or
        /// quit.
        /// </summary>
        public static void SetString(string key, string value)
        {
            var prefs = Read();
            prefs[key] = value;
            File.WriteAllLines(file, prefs.Select(p => p.Key + "\t" + p.Value));
        }

        public static void SetInt(string key, int value) => SetString(key, value.ToString());

        public static void DeleteAll() => File.Delete(file);
    }

    public class Texture2D : Object { }

    public class Ping { }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }
}
