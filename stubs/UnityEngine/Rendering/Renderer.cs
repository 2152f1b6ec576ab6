// Stand-in for Unity: Renderer, SpriteRenderer, MeshRenderer, Material and Shader (what would be drawn: sprite, colour, flips, sorting; bounds).
namespace UnityEngine
{
    public enum SpriteDrawMode { Simple = 0, Sliced = 1, Tiled = 2 }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public Material material { get; set; }
        /// <summary>
        /// Both names reach one object here; Unity's material getter instead makes a per-renderer
        /// copy.
        /// </summary>
        public Material sharedMaterial { get => material; set => material = value; }
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public SpriteDrawMode drawMode { get; set; }
        public Vector2 size { get; set; } = Vector2.one;

        // World box of the drawn sprite (or of `size` when sliced/tiled), scaled by the transform.
        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return new Bounds(transform.position, Vector3.zero);
                var local = drawMode == SpriteDrawMode.Simple ? sprite.bounds : new Bounds(Vector3.zero, new Vector3(size.x, size.y, 0));
                var s = transform.lossyScale;
                var center = transform.TransformPoint(local.center);
                var ext = local.size;
                return new Bounds(center, new Vector3(Mathf.Abs(ext.x * s.x), Mathf.Abs(ext.y * s.y), Mathf.Abs(ext.z * s.z)));
            }
        }
    }

    public sealed class MeshRenderer : Renderer { }

    public class Material : Object
    {
        public Shader shader { get; set; }
        public Vector2 mainTextureScale { get; set; } = Vector2.one;
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// Always returns a new shader; Unity returns null for an unknown name.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }
}
