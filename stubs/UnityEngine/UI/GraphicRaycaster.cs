// Stand-in for Unity: UnityEngine.UI.GraphicRaycaster (marks a Canvas as receiving pointer input; the host delivers the input).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class GraphicRaycaster : UIBehaviour
    {
    }
}
