// Stand-in for the Unity engine: only the members that the game's scripts call, and Engine.Frame
// in place of the engine's player loop. Physics and rendering are not rebuilt: collisions,
// triggers and OnBecameInvisible reach the scripts through SendMessage.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// The player loop: each Frame runs Awake and Start of new behaviours, FixedUpdate and Update
    /// of the active ones, the coroutines that are due and the timed Destroys.
    /// </summary>
    public static class Engine
    {
        public const float Step = 0.02f;
        internal const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        internal static readonly List<GameObject> live = new();
        internal static readonly List<(Object obj, float at)> doomed = new();
        static readonly List<(MonoBehaviour owner, IEnumerator routine, float until, int frame)> routines = new();
        static int frames;

        /// <summary>
        /// Takes an object and its children out of the scene, as a prefab that only Instantiate copies.
        /// </summary>
        public static void Asset(GameObject go) => live.RemoveAll(go.Tree().Contains);

        public static void Frame(bool tap = false)
        {
            frames++;
            Input.tap = tap;
            // deltaTime is always 0.02 s times timeScale, unlike Unity, where it is the measured
            // frame time; FixedUpdate also runs only once per frame.
            Time.deltaTime = Step * Time.timeScale;
            Time.time += Time.deltaTime;
            foreach (var b in Running().Where(b => !b.started))
            {
                b.started = true;
                // Awake and Start both run in the first frame after creation, unlike Unity, where
                // Awake runs as soon as the object is created or instantiated.
                Call(b, "Awake");
                Call(b, "Start");
            }
            foreach (var method in Time.timeScale > 0 ? new[] { "FixedUpdate", "Update" } : new[] { "Update" })
            {
                Running().Where(b => b.started).ToList().ForEach(b => Call(b, method));
            }
            foreach (var r in routines.ToArray().Where(r => r.frame < frames && Due(r.routine.Current, r.until)))
            {
                routines.Remove(r);
                if (live.Contains(r.owner.gameObject))
                {
                    Run(r.owner, r.routine);
                }
            }
            foreach (var d in doomed.ToArray().Where(d => Due(null, d.at)))
            {
                doomed.Remove(d);
                Object.Destroy(d.obj);
            }
            Input.tap = false;
        }

        static List<MonoBehaviour> Running() => live.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<MonoBehaviour>()).ToList();

        static void Call(MonoBehaviour b, string method)
        {
            if (b.enabled && live.Contains(b.gameObject) && b.gameObject.activeInHierarchy)
            {
                b.GetType().GetMethod(method, Any)?.Invoke(b, null);
            }
        }

        static bool Due(object wait, float until) => wait is AsyncOperation op ? op.isDone : Time.time >= until - Step / 2;

        internal static void Run(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                routines.Add((owner, routine, routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0, frames));
            }
        }
    }

    public class Object
    {
        public string name;

        /// <summary>
        /// Copies the object with its components and children; references inside it point to the copies.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<object, object>();
            var copy = Clone(original, null, map);
            foreach (var c in map.Values.OfType<MonoBehaviour>())
            {
                foreach (var f in c.GetType().GetFields(Engine.Any).Where(f => f.GetValue(c) is Object o && map.ContainsKey(o)))
                {
                    f.SetValue(c, map[f.GetValue(c)]);
                }
            }
            copy.transform.position = position;
            return copy;
        }

        static GameObject Clone(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            var copy = new GameObject(parent == null ? src.name + "(Clone)" : src.name) { tag = src.tag };
            copy.SetActive(src.activeSelf);
            copy.transform.parent = parent;
            copy.transform.local = src.transform.local;
            map[src] = copy;
            map[src.transform] = copy.transform;
            foreach (var c in src.components.Where(c => !(c is Transform)))
            {
                var k = (Component)c.MemberwiseClone();
                k.gameObject = copy;
                if (k is MonoBehaviour m)
                {
                    m.started = false;
                }
                copy.components.Add(k);
                map[c] = k;
            }
            src.transform.children.ForEach(child => Clone(child.gameObject, copy.transform, map));
            return copy;
        }

        public static T[] FindObjectsOfType<T>() where T : Object => Engine.live.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();

        public static void Destroy(Object obj, float t = 0)
        {
            if (t > 0)
            {
                Engine.doomed.Add((obj, Time.time + t));
            }
            else if (obj is GameObject go)
            {
                // A Component passed here is ignored and the object is removed at once, unlike
                // Unity, which removes components too and destroys at the end of the frame.
                Engine.live.RemoveAll(go.Tree().Contains);
            }
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public readonly Transform transform;
        internal readonly List<Component> components = new();

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            types.ToList().ForEach(t => AddComponent(t));
            Engine.live.Add(this);
        }

        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent?.gameObject.activeInHierarchy ?? true);

        public void SetActive(bool value) => activeSelf = value;

        public static GameObject Find(string name) => Engine.live.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.live.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();

        internal List<GameObject> Tree() => transform.children.SelectMany(c => c.gameObject.Tree()).Prepend(this).ToList();

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        /// <summary>
        /// Calls the named method, public or not, on every MonoBehaviour of this object.
        /// </summary>
        public void SendMessage(string method, object value = null)
        {
            foreach (var b in GetComponents<MonoBehaviour>())
            {
                var m = b.GetType().GetMethod(method, Engine.Any);
                // A missing method is skipped silently, unlike Unity, where SendMessage by default
                // logs an error when no component receives it.
                m?.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { value });
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
    }

    public class Transform : Component
    {
        Transform up;
        internal Vector3 local;
        internal readonly List<Transform> children = new();

        /// <summary>
        /// The world position: a child keeps its place relative to its parent.
        /// </summary>
        public Vector3 position
        {
            // Only offsets are added; parent rotation and scale, which Unity applies, are not
            // modelled.
            get => up == null ? local : up.position + local;
            set => local = up == null ? value : value - up.position;
        }

        public Transform parent
        {
            get => up;
            set
            {
                var p = position;
                up?.children.Remove(this);
                up = value;
                up?.children.Add(this);
                position = p;
            }
        }

        public Transform GetChild(int index) => children[index];
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>
        /// Returns nothing, unlike Unity, which returns a Coroutine handle; like Unity, it runs the
        /// routine to its first yield at once.
        /// </summary>
        public void StartCoroutine(IEnumerator routine) => Engine.Run(this, routine);
    }

    public class SerializeField : Attribute { }

    public class WaitForEndOfFrame { }

    public record WaitForSeconds(float seconds);

    public record AsyncOperation(Task task)
    {
        public bool isDone => task.IsCompleted;
    }

    public record struct Vector2(float x, float y)
    {
        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Math.Clamp(t, 0, 1);
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        public static Vector3 MoveTowards(Vector3 a, Vector3 b, float maxDelta)
        {
            var d = b - a;
            var length = (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
            return length <= maxDelta ? b : Lerp(a, b, maxDelta / length);
        }
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public record struct Color(float r, float g, float b, float a = 1)
    {
        public static Color blue => new Color(0, 0, 1);
        public static Color red => new Color(1, 0, 0);
    }

    public static class Mathf
    {
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
        public static float MoveTowards(float a, float b, float maxDelta) => Math.Abs(b - a) <= maxDelta ? b : a + Math.Sign(b - a) * maxDelta;
    }

    public static class Random
    {
        static readonly System.Random rng = new System.Random();

        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
    }

    public static class Time
    {
        public static float time, deltaTime, timeScale = 1;
    }

    public static class Input
    {
        internal static bool tap;

        public static bool GetMouseButtonDown(int button) => button == 0 && tap;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string persistentDataPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "BirdGame")).FullName;
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in memory and are lost when the process exits, unlike Unity's
        /// PlayerPrefs, which persists them.
        /// </summary>
        static readonly Dictionary<string, object> prefs = new();

        static T Get<T>(string key, T fallback) => prefs.TryGetValue(key, out var v) ? (T)v : fallback;
        public static int GetInt(string key, int fallback = 0) => Get(key, fallback);
        public static float GetFloat(string key, float fallback = 0) => Get(key, fallback);
        public static string GetString(string key, string fallback = "") => Get(key, fallback);
        public static void SetInt(string key, int value) => prefs[key] = value;
        public static void SetFloat(string key, float value) => prefs[key] = value;
        public static void SetString(string key, string value) => prefs[key] = value;
        public static void DeleteAll() => prefs.Clear();
    }

    public static class SystemInfo
    {
        /// <summary>
        /// The machine name is used, not a per-device identifier.
        /// </summary>
        public static string deviceUniqueIdentifier => Environment.MachineName;
    }

    public static class Social
    {
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Debug.Log("Achievement " + achievementID + ": " + progress + "%");
            // The callback always reports success, synchronously.
            callback(true);
        }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// System.Text.Json also writes public properties, which Unity's JsonUtility leaves out.
        /// </summary>
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), new JsonSerializerOptions { IncludeFields = true });
    }

    public class Camera : Component
    {
        public static Camera main { get; } = new Camera();

        // A 1920 x 1080 screen showing ten units of height around the origin.
        public Vector3 WorldToScreenPoint(Vector3 p) => new Vector3(960 + p.x * 108, 540 + p.y * 108, p.z);
    }

    public enum RigidbodyType2D { Dynamic, Kinematic }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public RigidbodyType2D bodyType;

        // A force on a body of mass 1 for one physics step.
        public void AddForce(Vector2 force) => velocity += new Vector2(force.x * Engine.Step, force.y * Engine.Step);
    }

    public class Animator : Component
    {
        // The state that the last trigger moved to.
        public string state;

        public void SetTrigger(string name) => state = name;
    }

    public class AudioSource : Component
    {
        public float volume = 1;
        public bool playOnAwake = true;
        float end = float.MinValue;

        // Every clip lasts half a second.
        public bool isPlaying => Time.time < end;

        public void Play() => end = Time.time + 0.5f;
    }

    public class Collider2D : Behaviour { }

    public class Collision2D { }

    public class SpriteRenderer : Component
    {
        public Color color = new Color(1, 1, 1);
    }

    public class Sprite : Object { }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        readonly List<Action> listeners = new();

        public void AddListener(Action call) => listeners.Add(call);

        public void Invoke() => listeners.ToList().ForEach(l => l());
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
        public Color color = new Color(0, 0, 0);
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public float fillAmount;
    }

    public class Button : Behaviour
    {
        public readonly Events.UnityEvent onClick = new Events.UnityEvent();
    }
}

namespace UnityEngine.SceneManagement
{
    public record struct Scene(string name);

    public enum LoadSceneMode { Single }

    public static class SceneManager
    {
        static Scene active;

        /// <summary>
        /// Handed each loaded scene, for whoever builds its objects.
        /// </summary>
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => active;

        /// <summary>
        /// Objects are destroyed and the new scene built before this returns, unlike Unity, where
        /// LoadScene completes in the next frame.
        /// </summary>
        public static void LoadScene(string name)
        {
            foreach (var g in Engine.live.ToArray())
            {
                Object.Destroy(g);
            }
            active = new Scene(name);
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }
    }
}

namespace UnityEngine.Networking
{
    public record UploadHandlerRaw(byte[] data);

    // Sends the request, with its content headers, through System.Net.Http.
    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly string url, method;
        readonly List<(string name, string value)> headers = new();
        public UploadHandlerRaw uploadHandler;
        public bool isNetworkError, isHttpError;
        public string error;
        public long responseCode;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public void SetRequestHeader(string name, string value) => headers.Add((name, value));

        /// <summary>
        /// Does nothing here; the shared HttpClient stays open.
        /// </summary>
        public void Dispose() { }

        public AsyncOperation SendWebRequest() => new AsyncOperation(Send());

        async Task Send()
        {
            var request = new HttpRequestMessage(new HttpMethod(method), url) { Content = new ByteArrayContent(uploadHandler?.data ?? new byte[0]) };
            headers.ForEach(h => request.Content.Headers.TryAddWithoutValidation(h.name, h.value));
            try
            {
                var response = await client.SendAsync(request);
                responseCode = (long)response.StatusCode;
                isHttpError = responseCode >= 400;
                error = isHttpError ? "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase : null;
            }
            catch (HttpRequestException e)
            {
                isNetworkError = true;
                error = e.Message;
            }
        }
    }
}
