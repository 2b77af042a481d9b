// Stand-in for the Unity engine's Android bridge and for the game's Android activity behind it:
// CCJ_GetChannelID answers with Host.ChannelInfo, sent to the named method on the scene's objects
// as UnitySendMessage does; any other call (CCJ_UpdatePlayer: fetch and install the APK) is
// logged with its values.
using System;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal AndroidJavaObject()
        {
        }

        public void Call(string methodName, params object[] args)
        {
            if (methodName == "CCJ_GetChannelID")
            {
                foreach (GameObject go in Host.s_Objects.ToArray())
                {
                    go.Send((string)args[1], Host.ChannelInfo);
                }
                return;
            }
            Debug.Log("Activity." + methodName + "(" + string.Join(", ", args.Skip(1)) + ")");
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
        }

        /// <summary>
        /// The activity, for UnityPlayer's currentActivity.
        /// </summary>
        public T GetStatic<T>(string fieldName)
        {
            return (T)(object)new AndroidJavaObject();
        }
    }
}
