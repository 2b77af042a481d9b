// Stand-in for the Spine runtime: the types that Spine's TextureLoader and Timeline declarations
// name. Nothing in this project calls a member of them.
namespace Spine
{
    public class AtlasPage
    {
    }

    public class Skeleton
    {
    }

    public class Event
    {
    }
}
