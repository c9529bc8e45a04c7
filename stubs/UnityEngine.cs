// Stand-in for the Unity engine, which can't run here: only the members the scripts in src/ call,
// plus Engine, the host's handle for scenes, frames and clicks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class HideInInspector : Attribute
    {
    }

    public class RequireComponent : Attribute
    {
        public RequireComponent(Type type)
        {
        }
    }

    public class Object
    {
        public virtual string name { get; set; }
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class GameObject : Object
    {
        internal static List<GameObject> all = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        bool self = true;
        public string tag = "Untagged";
        public int layer;
        public Transform transform;

        /// <summary>
        /// Made by the host: an object of the current scene, under parent if one is given.
        /// </summary>
        public GameObject(string name, Transform parent = null)
        {
            this.name = name;
            transform = (Transform)AddComponent(typeof(Transform));
            transform.parent = parent;
            parent?.children.Add(transform);
            all.Add(this);
        }

        /// <summary>
        /// Unlike Unity, SetActive here only sets the flag and never sends OnEnable or OnDisable.
        /// </summary>
        public bool activeInHierarchy { get { return self && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            self = value;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>
        /// Unlike Unity, which runs Awake at once on an active object, this waits for the next
        /// Engine.Frame to send Awake.
        /// </summary>
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        /// <summary>
        /// Unlike Unity, which throws for a tag that is not defined, this just gives null.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            return all.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        }

        public static GameObject FindWithTag(string tag)
        {
            return FindGameObjectWithTag(tag);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    /// <summary>
    /// World position and rotation; children don't follow their parent.
    /// </summary>
    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        internal Transform parent;
        internal List<Transform> children = new List<Transform>();

        public Vector3 forward { get { return rotation * new Vector3(0, 0, 1); } }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>
        /// Unlike Unity, a path such as "a/b" is not followed; only the direct children's names are
        /// matched.
        /// </summary>
        public Transform Find(string n)
        {
            return children.FirstOrDefault(c => c.name == n);
        }

        public void SetPositionAndRotation(Vector3 p, Quaternion r)
        {
            position = p;
            rotation = r;
        }

        public void LookAt(Transform target)
        {
            if (target != null)
            {
                var d = target.position - position;
                var m = d.magnitude;
                rotation = Quaternion.Euler(new Vector3(-(float)Math.Asin(d.y / m), (float)Math.Atan2(d.x, d.z), 0) * (180f / (float)Math.PI));
            }
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add((Time.time + time, this, methodName));
        }

        /// <summary>
        /// Unlike Unity, yielded values are ignored: each frame advances every routine one step, so
        /// yielding WaitForSeconds(2) resumes on the next frame. Nothing is returned to stop the
        /// routine.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            if (Engine.Step(routine))
            {
                Engine.routines.Add(routine);
            }
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        internal float this[int i] { get { return i == 0 ? x : i == 1 ? y : z; } }
        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
        public static Vector3 operator *(Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return a + b * -1; }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return a + (b - a) * Mathf.Clamp01(t);
        }

        public override string ToString()
        {
            return string.Format("({0:0.00}, {1:0.00}, {2:0.00})", x, y, z);
        }
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

        /// <summary>
        /// Degrees about Z, then X, then Y, as Unity does.
        /// </summary>
        public static Quaternion Euler(Vector3 e)
        {
            Func<float, float> half = a => a * (float)Math.PI / 360f;
            return new Quaternion(0, (float)Math.Sin(half(e.y)), 0, (float)Math.Cos(half(e.y)))
                * new Quaternion((float)Math.Sin(half(e.x)), 0, 0, (float)Math.Cos(half(e.x)))
                * new Quaternion(0, 0, (float)Math.Sin(half(e.z)), (float)Math.Cos(half(e.z)));
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var r = q * new Quaternion(v.x, v.y, v.z, 0) * new Quaternion(-q.x, -q.y, -q.z, q.w);
            return new Vector3(r.x, r.y, r.z);
        }

        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            float s = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0 ? -t : t;
            var q = new Quaternion(a.x * (1 - t) + b.x * s, a.y * (1 - t) + b.y * s, a.z * (1 - t) + b.z * s, a.w * (1 - t) + b.w * s);
            float m = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
        }
    }

    public static class Mathf
    {
        public static float Clamp01(float v)
        {
            return Math.Max(0f, Math.Min(1f, v));
        }
    }

    public static class Time
    {
        public static float deltaTime, time, timeScale = 1;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    /// <summary>
    /// Kept in memory for the run; a missing key reads 0.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, int> ints = new Dictionary<string, int>();

        public static int GetInt(string key)
        {
            return ints.TryGetValue(key, out var v) ? v : 0;
        }

        public static void SetInt(string key, int value)
        {
            ints[key] = value;
        }

        public static void DeleteAll()
        {
            ints.Clear();
        }
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        /// <summary>
        /// Unlike Unity, which moves a kinematic body during the next physics step, this sets the
        /// position at once.
        /// </summary>
        public void MovePosition(Vector3 p)
        {
            transform.position = p;
        }

        public void MoveRotation(Quaternion r)
        {
            transform.rotation = r;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    /// <summary>
    /// An axis-aligned box of size around its object's position.
    /// </summary>
    public class BoxCollider : Collider
    {
        public Vector3 size = new Vector3(1, 1, 1);

        internal bool Overlaps(BoxCollider o)
        {
            var d = transform.position - o.transform.position;
            var s = (size + o.size) * 0.5f;
            return Math.Abs(d.x) < s.x && Math.Abs(d.y) < s.y && Math.Abs(d.z) < s.z;
        }

        /// <summary>
        /// The distance along the ray to where it enters this box, or -1 for a miss.
        /// </summary>
        internal float Distance(Ray ray)
        {
            float near = 0, far = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float lo = (transform.position[i] - size[i] / 2 - ray.origin[i]) / ray.direction[i];
                float hi = (transform.position[i] + size[i] / 2 - ray.origin[i]) / ray.direction[i];
                if (float.IsNaN(lo) || float.IsNaN(hi))
                {
                    return -1;
                }
                near = Math.Max(near, Math.Min(lo, hi));
                far = Math.Min(far, Math.Max(lo, hi));
            }
            // Unlike Unity's Raycast, a ray starting inside a box hits it here, at distance 0.
            return near <= far ? near : -1;
        }
    }

    public class MeshRenderer : Component
    {
        public bool enabled = true;
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator LayerMask(int v)
        {
            return new LayerMask { value = v };
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
    }

    public struct RaycastHit
    {
        public Collider collider;
    }

    public static class Physics
    {
        /// <summary>
        /// The nearest enabled box collider of an active object on a layer in the mask.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, LayerMask layerMask)
        {
            hit = default(RaycastHit);
            float best = maxDistance;
            foreach (var c in Engine.Colliders().Where(c => (layerMask.value >> c.gameObject.layer & 1) == 1))
            {
                float d = c.Distance(ray);
                if (d >= 0 && d <= best)
                {
                    best = d;
                    hit.collider = c;
                }
            }
            return hit.collider != null;
        }
    }

    /// <summary>
    /// Looks along its rotation; the screen is 800 by 600.
    /// </summary>
    public class Camera : Behaviour
    {
        public static Camera main { get { return GameObject.all.Where(g => g.tag == "MainCamera" && g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(); } }

        public Ray ScreenPointToRay(Vector3 p)
        {
            var d = transform.rotation * new Vector3((p.x - 400) / 600, (p.y - 300) / 600, 1);
            return new Ray { origin = transform.position, direction = d * (1 / d.magnitude) };
        }
    }

    public static class Input
    {
        public static Vector3 mousePosition;
        internal static bool clicked;

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && clicked;
        }
    }

    public class Animator : Component
    {
        public Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
        }
    }

    /// <summary>
    /// There is no sound device: a clip played is written out by name.
    /// </summary>
    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool playOnAwake = true;
        public bool loop;

        public void PlayOneShot(AudioClip c)
        {
            Console.WriteLine("sound: " + c.name);
        }
    }

    public class AsyncOperation
    {
        public bool isDone;
        public float progress;
        internal string scene;
    }

    /// <summary>
    /// The host's handle on the stand-in: scene builders by name, the frame step and clicks.
    /// </summary>
    public static class Engine
    {
        public static Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        internal static AsyncOperation loading;
        internal static List<(float at, MonoBehaviour target, string method)> invokes = new List<(float, MonoBehaviour, string)>();
        internal static List<IEnumerator> routines = new List<IEnumerator>();
        static HashSet<(BoxCollider, BoxCollider)> touching = new HashSet<(BoxCollider, BoxCollider)>();

        /// <summary>
        /// Drops the current scene's objects and builds the one registered under name.
        /// </summary>
        public static void Load(string name)
        {
            GameObject.all.Clear();
            invokes.Clear();
            routines.Clear();
            touching.Clear();
            loading = null;
            Scenes[name]();
        }

        public static void Click(float x, float y)
        {
            Input.mousePosition = new Vector3(x, y, 0);
            Input.clicked = true;
        }

        /// <summary>
        /// One frame: scene loading, Awake, Start, Update, triggers, due Invokes, then coroutines.
        /// </summary>
        public static void Frame(float step)
        {
            Time.deltaTime = step * Time.timeScale;
            Time.time += Time.deltaTime;
            // A load started by LoadSceneAsync grows progress 0, 0.3, 0.6, 0.9 over three frames.
            // The scene is rebuilt on the fourth frame, which then runs its Awake and Start.
            if (loading != null && loading.progress >= 0.9f)
            {
                loading.isDone = true;
                Load(loading.scene);
            }
            else if (loading != null)
            {
                loading.progress = Math.Min(0.9f, loading.progress + 0.3f);
            }
            foreach (var b in Live().Where(b => !b.awoken))
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            foreach (var b in Live().Where(b => b.enabled && !b.started))
            {
                b.started = true;
                Send(b, "Start");
            }
            foreach (var b in Live().Where(b => b.started))
            {
                // Checked at its turn, since an earlier Update may disable or hide it.
                if (b.enabled && b.gameObject.activeInHierarchy)
                {
                    Send(b, "Update");
                }
            }
            Triggers();
            var due = invokes.Where(i => i.at <= Time.time).ToList();
            invokes.RemoveAll(due.Contains);
            due.ForEach(i => Send(i.target, i.method));
            routines.RemoveAll(r => !Step(r));
            Input.clicked = false;
        }

        static List<MonoBehaviour> Live()
        {
            return GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
        }

        internal static List<BoxCollider> Colliders()
        {
            return GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<BoxCollider>()).Where(c => c.enabled).ToList();
        }

        /// <summary>
        /// OnTriggerEnter to both objects when a body's collider starts to overlap a trigger; a
        /// pair stays entered until the two no longer overlap.
        /// </summary>
        static void Triggers()
        {
            touching.RemoveWhere(p => !p.Item1.Overlaps(p.Item2));
            var cols = Colliders();
            foreach (var a in cols.Where(c => c.GetComponent<Rigidbody>() != null))
            {
                foreach (var b in cols.Where(c => c.isTrigger && c.gameObject != a.gameObject && c.Overlaps(a)))
                {
                    if (!touching.Contains((b, a)) && touching.Add((a, b)))
                    {
                        // The component list is copied first, so a script that adds components
                        // during its handler does not disturb the loop.
                        a.gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(m => Send(m, "OnTriggerEnter", b));
                        b.gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(m => Send(m, "OnTriggerEnter", a));
                    }
                }
            }
        }

        internal static bool Step(IEnumerator routine)
        {
            try
            {
                return routine.MoveNext();
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception in a coroutine: " + e.GetType().Name + ": " + e.Message);
                return false;
            }
        }

        static void Send(MonoBehaviour target, string method, params object[] args)
        {
            var m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m != null)
            {
                Call(target, m, args);
            }
        }

        /// <summary>
        /// Calls a script's method; an exception is written out, as Unity's console does.
        /// </summary>
        public static void Call(object target, MethodInfo m, object[] args)
        {
            try
            {
                m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine("Exception in " + m.DeclaringType.Name + "." + m.Name + ": " + e.InnerException.GetType().Name + ": " + e.InnerException.Message);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return Engine.loading = new AsyncOperation { scene = sceneName };
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }

    public class Image : Component
    {
        public Sprite sprite;
    }

    public class Slider : Component
    {
        public float value;
    }

    public class Button : Component
    {
        public bool interactable = true;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        public static EventSystem current = new EventSystem();

        /// <summary>
        /// No UI is hit here.
        /// </summary>
        public bool IsPointerOverGameObject()
        {
            return false;
        }
    }
}
