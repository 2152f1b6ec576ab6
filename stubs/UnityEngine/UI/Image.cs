// Stand-in for Unity: UnityEngine.UI.Image and RawImage (hold sprite/texture and colour; nothing is drawn).
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        [SerializeField] Sprite m_Sprite;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
    }

    public class RawImage : Graphic
    {
    }
}
