// Stand-in for Unity: Camera (orthographic mapping between screen pixels and world units; nothing is drawn).
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public static Camera main => GameObject.all.Where(g => g.activeInHierarchy && g.tag == "MainCamera")
            .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        public float orthographicSize { get; set; } = 5f;
        public float aspect => (float)Screen.width / Screen.height;
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);

        // Screen pixels → world: the screen's height spans 2 * orthographicSize units around the camera.
        float UnitsPerPixel => 2f * orthographicSize / Screen.height;

        /// <summary>
        /// Maps as an unrotated orthographic camera whatever the camera's rotation. In Unity, a
        /// perspective camera also scales the mapping by depth.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width * 0.5f) * UnitsPerPixel, c.y + (p.y - Screen.height * 0.5f) * UnitsPerPixel, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3((p.x - c.x) / UnitsPerPixel + Screen.width * 0.5f, (p.y - c.y) / UnitsPerPixel + Screen.height * 0.5f, p.z - c.z);
        }
    }
}
