// Stand-in for Unity: UnityEngine.UI.Text (string, font settings; preferred size estimated from the characters).
using System;
using System.Text.RegularExpressions;

namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] Font m_Font;
        [SerializeField] int m_FontSize = 14;
        [SerializeField] FontStyle m_FontStyle = FontStyle.Normal;
        [SerializeField] TextAnchor m_Alignment = TextAnchor.UpperLeft;
        [SerializeField] HorizontalWrapMode m_HorizontalOverflow = HorizontalWrapMode.Wrap;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
        public Font font { get { return m_Font; } set { m_Font = value; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
        public FontStyle fontStyle { get { return m_FontStyle; } set { m_FontStyle = value; } }
        public TextAnchor alignment { get { return m_Alignment; } set { m_Alignment = value; } }
        public HorizontalWrapMode horizontalOverflow { get { return m_HorizontalOverflow; } set { m_HorizontalOverflow = value; } }

        static readonly Regex richTag = new Regex("</?(b|i|size|color|material|quad)(=[^>]*)?>");

        // Width of one glyph: full-width (CJK) glyphs are as wide as the font size, others about half.
        float GlyphWidth(char c) { return c >= '\u2E80' ? m_FontSize : m_FontSize * 0.55f; }
        float LineHeight { get { return m_FontSize * 1.15f; } }

        /// <summary>
        /// Rich-text tags are always removed; Unity shows them as characters when supportRichText
        /// is off, a setting this stub lacks.
        /// </summary>
        string[] Lines() { return richTag.Replace(m_Text, "").Split('\n'); }

        float LineWidth(string line)
        {
            float w = 0;
            foreach (char c in line) w += GlyphWidth(c);
            return w;
        }

        public float preferredWidth
        {
            get
            {
                float max = 0;
                foreach (var line in Lines()) max = Math.Max(max, LineWidth(line));
                return max;
            }
        }

        // Lines wrap at the rect width when horizontalOverflow is Wrap.
        public float preferredHeight
        {
            get
            {
                var rt = rectTransform;
                float wrapWidth = m_HorizontalOverflow == HorizontalWrapMode.Wrap && rt != null ? rt.rect.width : 0;
                int count = 0;
                foreach (var line in Lines())
                {
                    int n = 1;
                    if (wrapWidth > 0)
                    {
                        float x = 0;
                        foreach (char c in line)
                        {
                            float g = GlyphWidth(c);
                            // Breaks at whichever character overflows rather than at word
                            // boundaries as Unity does, so the line count can differ.
                            if (x > 0 && x + g > wrapWidth) { n++; x = 0; }
                            x += g;
                        }
                    }
                    count += n;
                }
                return count * LineHeight;
            }
        }
    }
}
