// Stand-in for the Unity engine: the entry point of the host (the tests, example/), which is no
// part of Unity's API. The host sets Application's values, the address map and the phone's channel
// info, creates the scene's objects and advances frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static double s_Time = 0;
        internal static string s_LevelToLoad = null;
        internal static readonly object NoMethod = new object();

        /// <summary>
        /// "host:port" of a URL mapped to another, so that a fixed address reaches this machine.
        /// </summary>
        public static readonly Dictionary<string, string> AddressMap = new Dictionary<string, string>();

        /// <summary>
        /// What the phone answers to CCJ_GetChannelID: "platformID|channelId|platform|uuid".
        /// </summary>
        public static string ChannelInfo = string.Empty;

        public static string LoadedLevel { get; private set; }
        public static bool QuitRequested { get; internal set; }

        /// <summary>
        /// Every line that Debug writes to the console.
        /// </summary>
        public static event Action<string> Logged;

        /// <summary>
        /// One frame: Start where it has not run, Update, the coroutines, then a level that
        /// Application.LoadLevel asked for.
        /// </summary>
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            s_Time += deltaTime;
            // A coroutine started in this frame has run to its first yield already.
            List<Coroutine> running = ActiveBehaviours().SelectMany(b => b.m_Coroutines).ToList();
            foreach (MonoBehaviour behaviour in ActiveBehaviours().Where(b => !b.m_Started))
            {
                behaviour.m_Started = true;
                IEnumerator routine = Call(behaviour, "Start", null) as IEnumerator;
                if (routine != null)
                {
                    behaviour.StartCoroutine(routine);
                }
            }
            foreach (MonoBehaviour behaviour in ActiveBehaviours())
            {
                Call(behaviour, "Update", null);
            }
            foreach (Coroutine coroutine in running)
            {
                coroutine.Step();
            }
            foreach (MonoBehaviour behaviour in ActiveBehaviours())
            {
                behaviour.m_Coroutines.RemoveAll(c => c.m_Done);
            }
            if (s_LevelToLoad != null)
            {
                LoadedLevel = s_LevelToLoad;
                s_LevelToLoad = null;
                Destroy(s_Objects.Where(go => !go.m_KeepOnLoad));
            }
        }

        /// <summary>
        /// An empty scene again: every object destroyed, no level loaded, no quit asked for.
        /// </summary>
        public static void Reset()
        {
            Destroy(s_Objects);
            LoadedLevel = null;
            s_LevelToLoad = null;
            QuitRequested = false;
        }

        static void Destroy(IEnumerable<GameObject> objects)
        {
            foreach (GameObject go in objects.ToArray())
            {
                s_Objects.Remove(go);
                foreach (MonoBehaviour behaviour in go.m_Components.OfType<MonoBehaviour>())
                {
                    behaviour.StopAllCoroutines();
                    Call(behaviour, "OnDestroy", null);
                }
            }
        }

        static List<MonoBehaviour> ActiveBehaviours()
        {
            return s_Objects.Where(go => go.activeSelf).SelectMany(go => go.m_Components.OfType<MonoBehaviour>()).ToList();
        }

        /// <summary>
        /// Calls a script's method by name, public or not, with the value where it takes one; an
        /// exception is logged, as the engine does. NoMethod when the script has no such method.
        /// </summary>
        internal static object Call(object target, string methodName, object value)
        {
            MethodInfo method = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null)
            {
                return NoMethod;
            }
            try
            {
                return method.Invoke(target, method.GetParameters().Length == 1 ? new object[] { value } : null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
                return null;
            }
        }

        internal static void Write(string level, object message)
        {
            string line = level + ": " + message;
            Console.WriteLine(line);
            if (Logged != null)
            {
                Logged(line);
            }
        }
    }
}
