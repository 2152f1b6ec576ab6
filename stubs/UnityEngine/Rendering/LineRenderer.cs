// Stand-in for Unity: LineRenderer and TextMesh (values only; nothing is drawn).
namespace UnityEngine
{
    public sealed class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[0];
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public void SetPositions(Vector3[] positions) { points = (Vector3[])positions.Clone(); }
        /// <summary>
        /// Read-only here; Unity also lets positionCount be set.
        /// </summary>
        public int positionCount => points.Length;
        public Vector3 GetPosition(int index) => points[index];
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }
}
