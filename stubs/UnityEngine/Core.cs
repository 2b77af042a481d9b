// Stand-in for the Unity engine: the values, maths, time, input, log and application calls that
// this project's scripts use.
namespace UnityEngine
{
    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : (value > max ? max : value);
        }
    }

    public static class Random
    {
        static readonly System.Random s_Random = new System.Random();

        public static float Range(float min, float max)
        {
            return min + (float)s_Random.NextDouble() * (max - min);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public enum KeyCode
    {
        Escape
    }

    /// <summary>
    /// The stand-in has no keyboard: no key is ever held.
    /// </summary>
    public static class Input
    {
        public static bool GetKey(KeyCode key)
        {
            return false;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Host.Write("Log", message);
        }

        public static void LogWarning(object message)
        {
            Host.Write("Warning", message);
        }

        public static void LogError(object message)
        {
            Host.Write("Error", message);
        }
    }

    public enum RuntimePlatform
    {
        OSXPlayer,
        WindowsPlayer,
        OSXWebPlayer,
        WindowsWebPlayer,
        IPhonePlayer,
        Android
    }

    /// <summary>
    /// The host sets the paths, the platform and the version; Quit and LoadLevel are carried out by
    /// Host.
    /// </summary>
    public static class Application
    {
        public static string persistentDataPath;
        public static string streamingAssetsPath;
        public static RuntimePlatform platform;
        public static string version;

        public static void Quit()
        {
            Host.QuitRequested = true;
        }

        public static void LoadLevel(string name)
        {
            Host.s_LevelToLoad = name;
        }
    }
}
