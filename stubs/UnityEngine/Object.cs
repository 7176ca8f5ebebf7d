// Stand-in for the Unity engine's object model: objects with instance ids, GameObjects and
// their components, MonoBehaviour with coroutines. No engine runs here; EngineHost steps frames.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum HideFlags
    {
        None,
        HideAndDontSave
    }

    public class Object
    {
        private static int _nextInstanceId = 1;

        /// <summary>
        /// The components of the loaded scene, in the order they were added.
        /// </summary>
        internal static readonly List<Component> Live = new List<Component>();

        private readonly int _instanceId = _nextInstanceId++;

        public string name;
        public HideFlags hideFlags;

        public int GetInstanceID()
        {
            return _instanceId;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Live.OfType<T>().ToArray();
        }
    }

    public class GameObject : Object
    {
        private readonly List<Component> _components = new List<Component>();

        public int layer;

        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        /// <summary>
        /// Adds the component to this object and the scene, and runs its Awake at once, as the
        /// engine does.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            _components.Add(component);
            Live.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                EngineHost.Send(behaviour, "Awake");
            }
            return component;
        }

        public T GetComponent<T>()
        {
            return _components.OfType<T>().FirstOrDefault();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 forward = new Vector3(0f, 0f, 1f);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool Started;
        internal readonly List<Coroutine> Coroutines = new List<Coroutine>();

        /// <summary>
        /// Runs the routine up to its first yield now; EngineHost resumes it on later frames.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(routine);
            if (coroutine.Advance())
            {
                Coroutines.Add(coroutine);
            }
            return coroutine;
        }
    }

    public sealed class Coroutine
    {
        private readonly IEnumerator _routine;
        private int _yieldFrame;

        internal Coroutine(IEnumerator routine)
        {
            _routine = routine;
        }

        /// <summary>
        /// A yield of null waits for the next frame; WaitForSecondsRealtime for unscaled time.
        /// </summary>
        internal bool IsDue
        {
            get
            {
                if (_routine.Current is WaitForSecondsRealtime wait)
                {
                    return Time.unscaledTime >= wait.WaitUntil;
                }
                return Time.frameCount > _yieldFrame;
            }
        }

        /// <summary>
        /// Runs to the next yield. False once the routine has ended.
        /// </summary>
        internal bool Advance()
        {
            _yieldFrame = Time.frameCount;
            return _routine.MoveNext();
        }
    }

    public sealed class WaitForSecondsRealtime
    {
        internal readonly float WaitUntil;

        public WaitForSecondsRealtime(float time)
        {
            WaitUntil = Time.unscaledTime + time;
        }
    }
}
