/*
 * On every click the markup is parsed again. Tags are stripped to get the shown characters and
 * each link's range within them. The click's horizontal position across the rect width is then
 * mapped to a character index, and the link containing that index is reported.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 带超链接的文本：文本中的 &lt;a href=xxx&gt;文字&lt;/a&gt; 可以点击，点击时发出 onHrefClick(xxx)
/// 点击位置按字符等宽折算到去掉标签后的文字上
/// </summary>
public class LinkImageText : Text, IPointerClickHandler
{
    public class HrefClickEvent : UnityEvent<string> { }

    public HrefClickEvent onHrefClick = new HrefClickEvent();

    class HrefInfo
    {
        public string name;
        public int startIndex;
        public int endIndex;
    }

    static readonly Regex hrefRegex = new Regex(@"<a href=([^>\n\s]+)>(.*?)(</a>)", RegexOptions.Singleline);
    static readonly Regex tagRegex = new Regex(@"<[^>]*>");

    /// <summary>
    /// 去掉标签后的文字，以及其中每个超链接的位置
    /// </summary>
    string GetOutputText(List<HrefInfo> hrefList)
    {
        string str = text;
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        int last = 0;
        foreach (Match m in hrefRegex.Matches(str))
        {
            // Text between links has its tags stripped too, so every index counts only visible
            // characters.
            sb.Append(tagRegex.Replace(str.Substring(last, m.Index - last), string.Empty));
            HrefInfo hi = new HrefInfo();
            hi.name = m.Groups[1].Value;
            // startIndex is inclusive and endIndex exclusive, so a link with empty text can never
            // be hit.
            hi.startIndex = sb.Length;
            sb.Append(tagRegex.Replace(m.Groups[2].Value, string.Empty));
            hi.endIndex = sb.Length;
            hrefList.Add(hi);
            last = m.Index + m.Length;
        }
        sb.Append(tagRegex.Replace(str.Substring(last), string.Empty));
        return sb.ToString();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        List<HrefInfo> hrefList = new List<HrefInfo>();
        string output = GetOutputText(hrefList);
        // Text with no links, or with nothing left after stripping tags, ignores the click.
        if (hrefList.Count <= 0 || output.Length <= 0)
        {
            return;
        }
        Vector2 lp;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, eventData.pressEventCamera, out lp);
        Rect r = rectTransform.rect;
        // Example: rect x = -100, width 200, 20 output characters, click at lp.x = 10 gives (110 /
        // 200) * 20 = 11. Only x is used, so on multi-line text every line maps onto the whole
        // string.
        int index = Mathf.Clamp((int)((lp.x - r.x) / r.width * output.Length), 0, output.Length - 1);
        for (int i = 0; i < hrefList.Count; i++)
        {
            if (index >= hrefList[i].startIndex && index < hrefList[i].endIndex)
            {
                onHrefClick.Invoke(hrefList[i].name);
                return;
            }
        }
    }
}
