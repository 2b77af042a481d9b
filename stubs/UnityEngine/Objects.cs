// Stand-in for the Unity engine: the scene objects, components and coroutines that this project's
// scripts use, run by the frame loop in Host.cs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            go.m_KeepOnLoad = true;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
    }

    public class Transform : Component
    {
        public Vector3 position;
    }

    public class Camera : Component
    {
        public static Camera main
        {
            get
            {
                GameObject go = GameObject.FindGameObjectWithTag("MainCamera");
                return go != null ? go.GetComponent<Camera>() : null;
            }
        }
    }

    public sealed class GameObject : Object
    {
        public string name;
        public string tag = "Untagged";
        internal bool m_KeepOnLoad = false;
        internal readonly List<Component> m_Components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Host.s_Objects.Add(this);
        }

        public Transform transform { get; private set; }
        public bool activeSelf { get; private set; } = true;

        /// <summary>
        /// Only sets the flag here. Unity also calls OnEnable or OnDisable on the object's scripts
        /// when the state changes.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        /// <summary>
        /// Awake runs at once; Start runs before the component's first Update.
        /// </summary>
        public Component AddComponent(Type componentType)
        {
            Component component = (Component)Activator.CreateInstance(componentType, true);
            component.gameObject = this;
            m_Components.Add(component);
            Host.Call(component, "Awake", null);
            return component;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component component in m_Components)
            {
                if (type.IsInstanceOfType(component))
                {
                    return component;
                }
            }
            return null;
        }

        public T GetComponent<T>() where T : Component
        {
            return (T)GetComponent(typeof(T));
        }

        /// <summary>
        /// A tag that no object carries gives null here whether or not it is defined. Unity throws
        /// for a tag that is not defined in the project.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Host.s_Objects)
            {
                if (go.activeSelf && go.tag == tag)
                {
                    return go;
                }
            }
            return null;
        }

        public void SendMessage(string methodName, object value)
        {
            if (!Send(methodName, value))
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        /// <summary>
        /// Calls the method on every component of this object that has it; false when none has.
        /// </summary>
        internal bool Send(string methodName, object value)
        {
            bool received = false;
            foreach (Component component in m_Components.ToArray())
            {
                received |= Host.Call(component, methodName, value) != Host.NoMethod;
            }
            return received;
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool m_Started = false;
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

        /// <summary>
        /// Runs the routine up to its first yield at once, then on with the frames.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(routine);
            m_Coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine((IEnumerator)Host.Call(this, methodName, null));
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine coroutine in m_Coroutines)
            {
                coroutine.m_Done = true;
            }
            m_Coroutines.Clear();
        }
    }

    public sealed class Coroutine
    {
        readonly IEnumerator m_Routine;
        object m_Waiting = null;
        double m_ResumeTime = 0;
        internal bool m_Done = false;

        internal Coroutine(IEnumerator routine)
        {
            m_Routine = routine;
        }

        /// <summary>
        /// Goes on to the next yield once what the routine waits for is done: a frame (null), the
        /// time of a WaitForSeconds, another coroutine or a WWW.
        /// </summary>
        internal void Step()
        {
            if (m_Done || (m_Waiting is Coroutine && !((Coroutine)m_Waiting).m_Done)
                || (m_Waiting is WWW && !((WWW)m_Waiting).isDone) || Host.s_Time < m_ResumeTime)
            {
                return;
            }
            try
            {
                m_Done = !m_Routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                m_Done = true;
            }
            m_Waiting = m_Done ? null : m_Routine.Current;
            if (m_Waiting is WaitForSeconds)
            {
                m_ResumeTime = Host.s_Time + ((WaitForSeconds)m_Waiting).m_Seconds;
            }
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        /// <summary>
        /// The menu name is ignored here. In Unity it places the script under that path in the
        /// editor's Component menu.
        /// </summary>
        public AddComponentMenu(string menuName)
        {
        }
    }
}
