// Stand-in for Unity: Font asset and the text enums (FontStyle, TextAnchor, HorizontalWrapMode).
namespace UnityEngine
{
    public class Font : Object
    {
    }

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public enum HorizontalWrapMode { Wrap, Overflow }
}
