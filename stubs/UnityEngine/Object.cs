// Stand-in for the Unity engine (UnityEngine): objects, components and a frame loop that the host
// drives with EngineLoop.RunFrame. Plain: no physics, no rendering, and Destroy takes effect at once.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_Destroyed;

        public string name { get; set; } = "";

        /// <summary>
        /// A component leaves its GameObject and its OnDestroy runs; a GameObject takes its
        /// components and children with it.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is Component component) component.gameObject.RemoveComponent(component);
            else if (obj is GameObject gameObject) gameObject.DestroyAll();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return GameObject.s_Live.SelectMany(gameObject => gameObject.m_Components).OfType<T>().FirstOrDefault();
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> s_Live = new List<GameObject>();
        internal readonly List<Component> m_Components = new List<Component>();

        public int layer { get; set; }
        public Transform transform { get; }

        public GameObject(string name = "")
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            m_Components.Add(transform);
            s_Live.Add(this);
        }

        /// <summary>
        /// Runs the new component's Awake, as the engine does.
        /// </summary>
        public T AddComponent<T>() where T : Component
        {
            var component = (T)Activator.CreateInstance(typeof(T), true);
            component.gameObject = this;
            m_Components.Add(component);
            (component as MonoBehaviour)?.Call("Awake");
            return component;
        }

        public T GetComponent<T>()
        {
            return m_Components.OfType<T>().FirstOrDefault();
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        /// <summary>
        /// This object's components of T, then those of all its descendants.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            return m_Components.OfType<T>()
                .Concat(transform.m_Children.SelectMany(child => child.gameObject.GetComponentsInChildren<T>()))
                .ToArray();
        }

        internal void RemoveComponent(Component component)
        {
            if (!m_Components.Remove(component)) return;
            component.m_Destroyed = true;
            (component as MonoBehaviour)?.Call("OnDestroy");
        }

        internal void DestroyAll()
        {
            s_Live.Remove(this);
            m_Destroyed = true;
            foreach (var child in transform.m_Children.ToList()) child.gameObject.DestroyAll();
            foreach (var component in m_Components.ToList()) RemoveComponent(component);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class MonoBehaviour : Component
    {
        /// <summary>
        /// Calls a message method such as Awake, Update or OnDestroy by name, private or not, as
        /// the engine does.
        /// </summary>
        internal void Call(string message)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var type = GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                var method = type.GetMethod(message, flags, null, Type.EmptyTypes, null);
                if (method == null) continue;
                method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
                return;
            }
        }

        /// <summary>
        /// Runs the routine to its first yield at once; EngineLoop.RunFrame resumes it each frame.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            if (coroutine.Step()) EngineLoop.s_Running.Add(coroutine);
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            routine.m_Done = true;
            EngineLoop.s_Running.Remove(routine);
        }
    }

    public sealed class Coroutine
    {
        private readonly MonoBehaviour m_Owner;
        private readonly IEnumerator m_Routine;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Routine = routine;
        }

        internal bool Step()
        {
            m_Done = m_Done || m_Owner.m_Destroyed || !m_Routine.MoveNext();
            return !m_Done;
        }
    }

    public sealed class WaitForEndOfFrame
    {
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    /// <summary>
    /// The host's part of the engine: one call runs one frame.
    /// </summary>
    public static class EngineLoop
    {
        internal static readonly List<Coroutine> s_Running = new List<Coroutine>();

        /// <summary>
        /// Sets Time.deltaTime, calls Update on each live MonoBehaviour, then resumes each
        /// coroutine that was waiting before this frame began.
        /// </summary>
        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            var waiting = s_Running.ToList();
            var behaviours = GameObject.s_Live.ToList().SelectMany(gameObject => gameObject.m_Components.OfType<MonoBehaviour>()).ToList();
            foreach (var behaviour in behaviours)
            {
                if (!behaviour.m_Destroyed) behaviour.Call("Update");
            }
            foreach (var coroutine in waiting)
            {
                if (!coroutine.Step()) s_Running.Remove(coroutine);
            }
        }
    }
}
