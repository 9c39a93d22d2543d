// Stand-in for the Unity engine (UnityEngine): objects, components, prefabs, input, logging and the
// player loop that wakes, starts and updates the scene's components frame by frame. Nothing is rendered.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) => Make(original, null, position);

        public static GameObject Instantiate(GameObject original, Transform parent) => Make(original, parent, parent.position);

        // A prefab carries the function that builds it: Unity's prefab loading, without cloning.
        static GameObject Make(GameObject original, Transform parent, Vector3 position)
        {
            var g = new GameObject(original.name);
            original.build(g);
            g.transform.parent = parent;
            g.transform.position = position;
            PlayerLoop.Wake();
            return g;
        }

        public static void Destroy(GameObject obj)
        {
            // Takes effect at once and calls neither OnDisable nor OnDestroy, whereas Unity
            // destroys at the end of the frame and sends those messages.
            obj.activeSelf = false;
            PlayerLoop.scene.Remove(obj);
        }
    }

    public class GameObject : Object
    {
        public Transform transform;
        public bool activeSelf = true;
        public Action<GameObject> build;
        public List<Component> components = new();

        public GameObject(string name) : this(name, null) => PlayerLoop.scene.Add(this);

        // A prefab: a template outside the scene.
        public GameObject(string name, Action<GameObject> build)
        {
            this.name = name;
            this.build = build;
            transform = AddComponent<Transform>();
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            // Deactivating sends no OnDisable here, and Wake sends OnEnable only to components
            // never woken, while Unity sends OnEnable on every reactivation.
            activeSelf = value;
            if (value) PlayerLoop.Wake();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this, name = name };
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() where T : class => GetComponent<T>() ?? transform.children
            .Where(t => t.gameObject.activeSelf).Select(t => t.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);

        public static GameObject Find(string name) => PlayerLoop.Active.FirstOrDefault(g => g.name == name);
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public bool awake, started;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component { public bool enabled = true; }

    public class MonoBehaviour : Behaviour { }

    public class ScriptableObject : Object { }

    public class Sprite : Object { }

    public class Transform : Component
    {
        /// <summary>
        /// A plain world position: moving a parent leaves its children in place, unlike Unity,
        /// where children move with their parent.
        /// </summary>
        public Vector3 position;
        public Quaternion rotation;
        public Transform parent;
        public IEnumerable<Transform> children => PlayerLoop.scene.Select(g => g.transform).Where(t => t.parent == this);
        public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);
    }

    public class Rigidbody2D : Component
    {
        public Vector2 position { get => transform.position; set => transform.position = value; }
        /// <summary>
        /// Moves the body at once; Unity's MovePosition moves it during the next physics step.
        /// </summary>
        public void MovePosition(Vector2 p) => position = p;
    }

    // A circle trigger.
    public class Collider2D : Component { public float radius = 0.5f; }

    public class SpriteRenderer : Component { public Sprite sprite; }

    public class Animator : Behaviour
    {
        public Dictionary<string, float> floats = new();
        /// <summary>
        /// Records any name, while Unity's Animator only sets parameters that its controller
        /// defines.
        /// </summary>
        public void SetFloat(string n, float value) => floats[n] = value;
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) => (this.x, this.y) = (x, y);

        public float sqrMagnitude => x * x + y * y;
        public float magnitude => MathF.Sqrt(sqrMagnitude);
        public Vector2 normalized => magnitude > 0 ? this * (1 / magnitude) : this;
        public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => a + b * -1;
        public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
        public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);
        public override string ToString() => $"({x:0.00}, {y:0.00})";
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    }

    public struct Quaternion { public static Quaternion identity; }

    public enum KeyCode { E }

    public static class Input
    {
        // Set by the player: axes held, and the key pressed this frame.
        public static Dictionary<string, float> axes = new();
        public static KeyCode? down;
        /// <summary>
        /// An axis never set gives 0 here, whereas Unity throws for an axis not defined in the
        /// input settings.
        /// </summary>
        public static float GetAxisRaw(string axisName) => axes.GetValueOrDefault(axisName);
        public static bool GetKeyDown(KeyCode key) => down == key;
    }

    public static class Time { public static float deltaTime, fixedDeltaTime = 0.02f; }

    public static class Random
    {
        static System.Random random = new();
        public static void InitState(int seed) => random = new(seed);
        public static int Range(int min, int max) => random.Next(min, max);

        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = random.NextSingle() * 2 * MathF.PI, distance = MathF.Sqrt(random.NextSingle());
                return new(distance * MathF.Cos(angle), distance * MathF.Sin(angle));
            }
        }
    }

    public enum LogType { Error, Warning, Log, Exception }

    public static class Application { public static Action<string, string, LogType> logMessageReceived; }

    public static class Debug
    {
        public static void Log(object message) => Write(message, LogType.Log);
        public static void LogError(object message) => Write(message, LogType.Error);

        static void Write(object message, LogType type)
        {
            Console.WriteLine(message);
            Application.logMessageReceived?.Invoke(message.ToString(), "", type);
        }
    }

    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    public class TextAreaAttribute : Attribute { }

    public class CreateAssetMenuAttribute : Attribute { public string fileName, menuName; }

    // The engine's player loop: one Frame() runs the posted async continuations, Awake and OnEnable,
    // Start, FixedUpdate, the 2D triggers and Update, calling the messages by name as Unity does.
    public static class PlayerLoop
    {
        public static List<GameObject> scene = new();
        static Queue<(SendOrPostCallback, object)> posted = new();
        static HashSet<(Collider2D, Collider2D)> touching = new();
        static Stopwatch clock = new();

        class Context : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => posted.Enqueue((d, state));
        }

        public static IEnumerable<GameObject> Active => scene.Where(g => g.activeInHierarchy).ToArray();

        public static void Frame()
        {
            SynchronizationContext.SetSynchronizationContext(new Context());
            Time.deltaTime = (float)clock.Elapsed.TotalSeconds;
            clock.Restart();
            var continuations = posted;
            posted = new();
            foreach (var (d, state) in continuations) d(state);
            Wake();
            foreach (var b in Live().Where(b => !b.started))
            {
                b.started = true;
                Send(b, "Start");
            }
            // FixedUpdate runs exactly once per frame here, while Unity runs it as many times as
            // fixed steps fit in the elapsed time.
            foreach (var b in Live()) Send(b, "FixedUpdate");
            var colliders = Active.Select(g => g.GetComponent<Collider2D>()).Where(c => c != null).ToArray();
            foreach (var a in colliders)
            {
                foreach (var b in colliders)
                {
                    bool near = a != b && ((Vector2)a.transform.position - b.transform.position).magnitude < a.radius + b.radius
                        && (a.GetComponent<Rigidbody2D>() ?? b.GetComponent<Rigidbody2D>()) != null;
                    if (!near) touching.Remove((a, b));
                    else if (touching.Add((a, b))) foreach (var c in a.gameObject.components.ToArray()) Send(c, "OnTriggerEnter2D", b);
                }
            }
            foreach (var b in Live()) Send(b, "Update");
        }

        // Awake, then OnEnable, for each component of an active object not yet awoken.
        public static void Wake()
        {
            foreach (var c in Active.SelectMany(g => g.components).Where(c => !c.awake).ToArray())
            {
                c.awake = true;
                Send(c, "Awake");
                if (c is Behaviour { enabled: true }) Send(c, "OnEnable");
            }
        }

        static Behaviour[] Live() => Active.SelectMany(g => g.components).OfType<Behaviour>().Where(b => b.enabled).ToArray();

        static void Send(Component c, string message, params object[] args) => c.GetType()
            .GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(c, args);
    }
}
