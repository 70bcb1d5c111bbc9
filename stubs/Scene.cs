// Stand-in for the Unity engine, not the engine: game objects, components and the frame loop that
// the host program runs. Nothing is rendered.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Base of everything in the scene.</summary>
    public class Object
    {
        public string name;

        /// <summary>Removes a component from its object; null does nothing.</summary>
        public static void Destroy(Object obj)
        {
            Component component = obj as Component;
            if (component != null)
            {
                component.gameObject.components.Remove(component);
            }
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.Objects.SelectMany(o => o.components).OfType<T>().ToArray();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public readonly Transform transform;
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.Objects.Add(this);
        }

        /// <summary>Adds the component and calls its Awake at once.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            Engine.Call(component, "Awake");
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        Transform parent;
        readonly List<Transform> children = new List<Transform>();

        public void SetParent(Transform value)
        {
            parent = value;
            parent.children.Add(this);
        }

        public void SetAsLastSibling()
        {
            parent.children.Remove(this);
            parent.children.Add(this);
        }

        public int GetSiblingIndex()
        {
            return parent.children.IndexOf(this);
        }
    }

    public class MonoBehaviour : Component
    {
        /// <summary>Runs the routine to its first yield; the frame loop moves it on from there.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                Engine.Coroutines.Add(routine);
            }
        }
    }

    /// <summary>The frame loop: the host calls Step once a frame, and Clear for an empty scene.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<IEnumerator> Coroutines = new List<IEnumerator>();
        static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();

        /// <summary>Calls Start once on new behaviours, Update on all, moves each coroutine on by a step, then advances the clock.</summary>
        public static void Step(float seconds)
        {
            List<MonoBehaviour> behaviours = Objects.SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (started.Add(behaviour))
                {
                    Call(behaviour, "Start");
                }
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                Call(behaviour, "Update");
            }
            List<IEnumerator> running = new List<IEnumerator>(Coroutines);
            Coroutines.Clear();
            foreach (IEnumerator routine in running)
            {
                if (routine.MoveNext())
                {
                    Coroutines.Add(routine);
                }
            }
            Time.time += seconds;
        }

        public static void Clear()
        {
            Objects.Clear();
            Coroutines.Clear();
            started.Clear();
            Time.time = 0;
        }

        internal static void Call(object target, string method)
        {
            MethodInfo info = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (info != null)
            {
                info.Invoke(target, null);
            }
        }
    }
}
