// Stand-in for the Unity engine, which cannot run here: only the members that the scripts and the
// host program call, and the engine's part of a frame. No rendering, no physics but unit-box contacts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        /// <summary>
        /// Unity's Object overrides == so that a destroyed object compares equal to null. This stub
        /// keeps reference equality and only sets this flag.
        /// </summary>
        internal bool destroyed;

        // Public fields are copied, pointing at the clone where they pointed at the original.
        public static GameObject Instantiate(GameObject original)
        {
            var clone = new GameObject { tag = original.tag };
            clone.transform.position = original.transform.position;
            var own = new Dictionary<object, object> { [original] = clone };
            foreach(var c in original.components){
                own[c] = clone.AddComponent(c.GetType());
            }
            foreach(var c in original.components){
                foreach(var field in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)){
                    var value = field.GetValue(c);
                    field.SetValue(own[c], value != null && own.TryGetValue(value, out var mine) ? mine : value);
                }
            }
            return clone;
        }

        /// <summary>
        /// The object is removed at once, so FindObjectsOfType stops returning it within the same
        /// frame. Unity delays destruction until after the current Update loop.
        /// </summary>
        public static void Destroy(GameObject obj)
        {
            obj.destroyed = true;
            Engine.objects.Remove(obj);
        }

        public static T[] FindObjectsOfType<T>() where T : Component
        {
            return Engine.objects.SelectMany(o => o.components).OfType<T>().ToArray();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new();

        public GameObject()
        {
            Engine.objects.Add(this);
        }

        /// <summary>
        /// Any string is accepted here, whereas Unity throws when a tag that is not defined is
        /// assigned.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public Transform transform { get; } = new Transform();

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>
        /// No Awake is called here. Unity calls Awake on a script as it is added, but this stub's
        /// frames call only Start and Update.
        /// </summary>
        internal Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public void StartCoroutine(IEnumerator routine)
        {
            Engine.Resume(this, routine);
        }
    }

    public class Transform
    {
        public Vector3 position;
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static readonly Vector2 zero;

        public static bool operator ==(Vector2 a, Vector2 b)
        {
            return a.x == b.x && a.y == b.y;
        }

        public static bool operator !=(Vector2 a, Vector2 b)
        {
            return !(a == b);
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

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Math.Clamp(t, 0f, 1f);
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        public override string ToString()
        {
            return FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2})");
        }
    }

    public struct Bounds
    {
        public Vector3 size;
    }

    public class Sprite
    {
        public Bounds bounds;
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public class Collider : Component
    {
    }

    public class Animator : Component
    {
        public readonly SortedDictionary<string, object> values = new();

        public void SetInteger(string name, int value)
        {
            values[name] = value;
        }

        public void SetBool(string name, bool value)
        {
            values[name] = value;
        }
    }

    public static class Mathf
    {
        public static float Abs(float f)
        {
            return Math.Abs(f);
        }
    }

    public static class Random
    {
        static readonly System.Random random = new();

        public static int Range(int minInclusive, int maxExclusive)
        {
            return random.Next(minInclusive, maxExclusive);
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Input
    {
        /// <summary>
        /// The set value is returned at once with no smoothing, and 0 for an unknown axis, where
        /// Unity throws.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            return Engine.axes.TryGetValue(axisName, out var value) ? value : 0;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Engine
    {
        internal static readonly List<GameObject> objects = new();
        internal static readonly Dictionary<string, float> axes = new();
        internal static string sceneToLoad;
        static readonly Dictionary<string, Action> scenes = new();
        static readonly HashSet<(GameObject, GameObject)> touching = new();
        static List<(MonoBehaviour owner, IEnumerator routine, int frame, float time)> waiting = new();
        static int frame;

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        public static void LoadScene(string name)
        {
            objects.ForEach(o => o.destroyed = true);
            objects.Clear();
            touching.Clear();
            sceneToLoad = null;
            scenes[name]();
        }

        public static void SetAxis(string axisName, float value)
        {
            axes[axisName] = value;
        }

        public static void Frame(float deltaTime)
        {
            frame++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            foreach(var b in Object.FindObjectsOfType<MonoBehaviour>().Where(b => !b.started)){
                b.started = true;
                Call(b, "Start");
            }
            Contacts();
            foreach(var b in Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.started)){
                Call(b, "Update");
            }
            var due = waiting;
            waiting = new();
            foreach(var w in due.Where(w => !w.owner.gameObject.destroyed)){
                if(frame >= w.frame && Time.time >= w.time){
                    Resume(w.owner, w.routine);
                } else {
                    waiting.Add(w);
                }
            }
            if(sceneToLoad != null){
                LoadScene(sceneToLoad);
            }
        }

        // Runs a routine to its next yield; it resumes on the next frame, or after a WaitForSeconds.
        internal static void Resume(MonoBehaviour owner, IEnumerator routine)
        {
            if(routine.MoveNext()){
                var wait = routine.Current as WaitForSeconds;
                waiting.Add((owner, routine, frame + 1, wait == null ? 0 : Time.time + wait.seconds));
            }
        }

        /// <summary>
        /// Any two Colliders whose positions lie within one unit on both x and y count as touching.
        /// Unity sends trigger messages only when a trigger collider and a Rigidbody are involved,
        /// and it uses the colliders' real shapes.
        /// </summary>
        static void Contacts()
        {
            var bodies = Object.FindObjectsOfType<Collider>();
            for(int i = 0; i < bodies.Length; i++){
                for(int j = i + 1; j < bodies.Length; j++){
                    Vector3 p = bodies[i].transform.position, q = bodies[j].transform.position;
                    var pair = (bodies[i].gameObject, bodies[j].gameObject);
                    if(Mathf.Abs(p.x - q.x) >= 1 || Mathf.Abs(p.y - q.y) >= 1){
                        touching.Remove(pair);
                    } else if(touching.Add(pair)){
                        foreach(var (self, other) in new[] { (bodies[i], bodies[j]), (bodies[j], bodies[i]) }){
                            self.gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(b => Call(b, "OnTriggerEnter", other));
                        }
                    }
                }
            }
        }

        // Unity calls its messages by name, private or not, and not on destroyed objects.
        static void Call(MonoBehaviour b, string message, params object[] args)
        {
            if(!b.gameObject.destroyed){
                b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, args);
            }
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>
    /// The value is not clamped here. Unity's Slider keeps it between minValue and maxValue, which
    /// default to 0 and 1.
    /// </summary>
    public class Slider : Component
    {
        public float value;
    }

    public class Text : Component
    {
        public string text;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Takes effect at the end of the frame.
        public static void LoadScene(string sceneName)
        {
            Engine.sceneToLoad = sceneName;
        }
    }
}
