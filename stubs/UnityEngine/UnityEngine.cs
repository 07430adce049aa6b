// Stand-in for the Unity engine: only what the game's scripts and the host call, with Unity's rules for them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public class Object
    {
        internal bool destroyed;

        // A destroyed object counts as null, as in Unity.
        public static implicit operator bool(Object o)
        {
            return !ReferenceEquals(o, null) && !o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            return (bool)a || (bool)b ? ReferenceEquals(a, b) : true;
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object o)
        {
            return this == o as Object;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        internal virtual void Kill()
        {
            destroyed = true;
        }

        /// <summary>
        /// Marks the object destroyed at once and sends no OnDisable or OnDestroy; Unity delays
        /// destruction until after the current Update loop and sends both.
        /// </summary>
        public static void Destroy(Object o)
        {
            o.Kill();
        }

        /// <summary>
        /// An empty body here; in Unity it keeps the object alive when a new scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object o)
        {
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<MonoBehaviour> components = new List<MonoBehaviour>();
        readonly List<GameObject> children = new List<GameObject>();
        readonly GameObject parent;
        public string name;

        /// <summary>
        /// Unity's constructor takes component types after the name, not a parent; there a parent
        /// is set through transform.
        /// </summary>
        public GameObject(string name, GameObject parent = null)
        {
            this.name = name;
            this.parent = parent;
            parent?.children.Add(this);
            all.Add(this);
        }

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy
        {
            get { return activeSelf && !destroyed && (parent == null || parent.activeInHierarchy); }
        }

        public T AddComponent<T>() where T : MonoBehaviour, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            if (activeInHierarchy)
            {
                Engine.Enable(component);
            }
            return component;
        }

        /// <summary>
        /// Deactivating sends no OnDisable and leaves coroutines running, whereas Unity sends
        /// OnDisable and stops the object's coroutines.
        /// </summary>
        public void SetActive(bool value)
        {
            bool wasActive = activeInHierarchy;
            activeSelf = value;
            if (!wasActive && activeInHierarchy)
            {
                Enable();
            }
        }

        void Enable()
        {
            components.ToList().ForEach(Engine.Enable);
            children.Where(c => c.activeSelf).ToList().ForEach(c => c.Enable());
        }

        internal IEnumerable<MonoBehaviour> Tree(bool includeInactive)
        {
            return (includeInactive || activeInHierarchy ? components : new List<MonoBehaviour>())
                .Concat(children.SelectMany(c => c.Tree(includeInactive)));
        }

        internal override void Kill()
        {
            base.Kill();
            all.Remove(this);
            components.ForEach(c => c.Kill());
            children.ForEach(c => c.Kill());
        }
    }

    public class MonoBehaviour : Object
    {
        public GameObject gameObject { get; internal set; }
        /// <summary>
        /// A plain field here: changing it sends no OnEnable or OnDisable, and Engine still sends
        /// OnEnable and Start to a disabled component, unlike Unity.
        /// </summary>
        public bool enabled = true;
        internal bool awoken;

        /// <summary>
        /// Returns nothing and starts even on an inactive object; Unity returns a Coroutine and
        /// refuses to start one when the GameObject is inactive.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            Engine.StartCoroutine(this, routine);
        }

        public void StopAllCoroutines()
        {
            Engine.routines.RemoveAll(r => r.owner == this);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return gameObject.Tree(includeInactive).OfType<T>().ToArray();
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }

    /// <summary>The host's side of the engine: runs frames and tells whether a request is still pending.</summary>
    public static class Engine
    {
        internal static readonly List<(MonoBehaviour owner, IEnumerator routine)> routines = new List<(MonoBehaviour, IEnumerator)>();
        static readonly List<MonoBehaviour> starts = new List<MonoBehaviour>();

        public static bool Pending
        {
            get { return routines.Exists(r => r.routine.Current is WWW); }
        }

        internal static void Enable(MonoBehaviour component)
        {
            if (!component.awoken)
            {
                component.awoken = true;
                Send(component, "Awake");
                starts.Add(component);
            }
            if (component)
            {
                Send(component, "OnEnable");
            }
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (Step(routine))
            {
                routines.Add((owner, routine));
            }
        }

        /// <summary>Calls Start of the active components that have not had it, then moves each coroutine on.</summary>
        public static void Frame()
        {
            for (int i = 0; i < starts.Count;)
            {
                MonoBehaviour component = starts[i];
                if (component && !component.gameObject.activeInHierarchy)
                {
                    i++;
                    continue;
                }
                starts.RemoveAt(i);
                if (component)
                {
                    Send(component, "Start");
                }
            }
            foreach (var r in routines.ToList())
            {
                bool waiting = r.routine.Current is CustomYieldInstruction wait && wait.keepWaiting;
                if (waiting && r.owner || !routines.Exists(x => x.routine == r.routine))
                {
                    continue;
                }
                if (!r.owner || !Step(r.routine))
                {
                    routines.RemoveAll(x => x.routine == r.routine);
                }
            }
        }

        static bool Step(IEnumerator routine)
        {
            try
            {
                return routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.Log(e);
                return false;
            }
        }

        // Unity finds its messages by name, private ones and those of a base class too.
        static void Send(MonoBehaviour component, string message)
        {
            for (Type type = component.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                if (method != null)
                {
                    try
                    {
                        method.Invoke(component, BindingFlags.DoNotWrapExceptions, null, null, null);
                    }
                    catch (Exception e)
                    {
                        Debug.Log(e);
                    }
                    return;
                }
            }
        }
    }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly DateTime until;

        public WaitForSecondsRealtime(float time)
        {
            until = DateTime.Now.AddSeconds(time);
        }

        public override bool keepWaiting
        {
            get { return DateTime.Now < until; }
        }
    }

    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task request;

        public WWW(string url)
        {
            request = Get(url);
        }

        public string text { get; private set; } = string.Empty;

        public string error { get; private set; }

        public override bool keepWaiting
        {
            get { return !request.IsCompleted; }
        }

        async Task Get(string url)
        {
            try
            {
                HttpResponseMessage response = await client.GetAsync(url);
                text = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                {
                    error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }
    }

    /// <summary>Kept in PlayerPrefs.json in the folder the game starts in.</summary>
    public static class PlayerPrefs
    {
        const string path = "PlayerPrefs.json";
        static readonly Dictionary<string, string> prefs = File.Exists(path)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
            : new Dictionary<string, string>();

        public static int GetInt(string key, int defaultValue = 0)
        {
            // Any stored text that parses as an int is returned, so a value set with SetString
            // reads back here; Unity keeps the stored type and returns the default.
            return prefs.TryGetValue(key, out string value) && int.TryParse(value, out int i) ? i : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return prefs.TryGetValue(key, out string value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            SetString(key, value.ToString());
        }

        public static void SetString(string key, string value)
        {
            prefs[key] = value;
            Save();
        }

        public static void DeleteAll()
        {
            prefs.Clear();
            Save();
        }

        static void Save()
        {
            File.WriteAllText(path, JsonSerializer.Serialize(prefs));
        }
    }
}
