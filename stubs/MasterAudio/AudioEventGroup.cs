// Stand-in for the MasterAudio plug-in: the type that ICustomEventReceiver names. Nothing in this
// project calls a member of it.
namespace DarkTonic.MasterAudio
{
    public class AudioEventGroup
    {
    }
}
