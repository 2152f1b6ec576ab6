// Stand-in for Unity: GraphicsBuffer and the UnityEngine.AI namespace, which the game only names in using directives.
namespace UnityEngine
{
    public sealed class GraphicsBuffer { }
}

namespace UnityEngine.AI
{
    public static class NavMesh { }
}
