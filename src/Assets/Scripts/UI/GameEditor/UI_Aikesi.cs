/*
 * Shows hint texts in a speech bubble through a singleton that is found in the scene or created
 * from a prefab. Showing a new hint pushes the current one onto a wait list, and when the current
 * one ends by timeout or click, the most recently interrupted hint resumes, so the list acts as a
 * stack. Only the hint on screen accumulates time, and a resumed hint keeps the time it had. Each
 * hint's content passes through TextData.GetText before display.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 编辑器助手（艾克斯）：在对话气泡中显示提示文字
/// </summary>
public class UI_Aikesi : MonoBehaviour
{
    /// <summary>
    /// 一段提示文字
    /// </summary>
    public class TextContent
    {
        public string content;
        /// <summary>
        /// 显示时长，小于等于0时一直显示
        /// </summary>
        public float showTime;
        /// <summary>
        /// 已显示的时间
        /// </summary>
        public float showTime_;
        /// <summary>
        /// 点击气泡后结束
        /// </summary>
        public bool clickEnd;
        public bool isHelp;
        /// <summary>
        /// Raised by End after the hint has been removed and the bubble refreshed.
        /// </summary>
        public event Data.D_Void E_OnEnd;

        public TextContent(string content, float showTime)
        {
            this.content = content;
            this.showTime = showTime;
        }

        /// <summary>
        /// 修改内容并立即显示
        /// </summary>
        public string Content
        {
            get { return content; }
            set
            {
                content = value;
                // Setting re-shows this hint: if it is not current it interrupts the current one
                // and its timer restarts; if it is already current, only the text refreshes.
                Instance.SetTextContent(this);
            }
        }

        public void End()
        {
            if (E_OnEnd != null)
            {
                E_OnEnd();
            }
        }
    }

    public GameObject bubble;
    public Text text;
    public Button bubbleButton;
    public Color textColor = Color.black;
    public Color helpTextColor = Color.red;

    static UI_Aikesi instance;
    TextContent currentTextContent;
    //被打断的提示，当前提示结束后继续显示
    List<TextContent> waitList = new List<TextContent>();

    public static UI_Aikesi Instance
    {
        get
        {
            if (instance == null)
            {
                // An existing scene instance is preferred; otherwise one is created from the
                // prefab, whose Awake also assigns instance.
                instance = FindObjectOfType<UI_Aikesi>();
            }
            if (instance == null)
            {
                instance = OBJ.CreateUI("UI/GameEditor/UI_Aikesi").GetComponent<UI_Aikesi>();
            }
            return instance;
        }
    }

    public TextContent CurrentTextContent
    {
        get { return currentTextContent; }
    }

    void Awake()
    {
        instance = this;
        bubbleButton.onClick.AddListener(OnClickBubble);
        // Hides the bubble at start, since no hint is current yet.
        UpdateText();
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    void Update()
    {
        TextContent tc = currentTextContent;
        // A hint with non-positive showTime stays until clicked or replaced.
        if (tc == null || tc.showTime <= 0)
        {
            return;
        }
        tc.showTime_ += Time.deltaTime;
        if (tc.showTime_ >= tc.showTime)
        {
            // E.g. showTime 3 ends on the first frame at which the accumulated deltaTime reaches 3
            // seconds.
            EndTextContent(tc);
        }
    }

    public TextContent AddTextContent(string content, float showTime, bool clickEnd)
    {
        TextContent tc = new TextContent(content, showTime);
        tc.clickEnd = clickEnd;
        SetTextContent(tc);
        return tc;
    }

    public TextContent AddHelpTextContent(string content, float showTime)
    {
        TextContent tc = new TextContent(content, showTime);
        tc.isHelp = true;
        SetTextContent(tc);
        return tc;
    }

    /// <summary>
    /// 显示提示，打断的提示在它结束后继续显示
    /// </summary>
    public void SetTextContent(TextContent tc)
    {
        // Re-setting the current hint keeps its timer. Otherwise it is first taken out of the wait
        // list so it cannot be listed twice, and the displaced hint goes on top of the stack.
        if (currentTextContent != tc)
        {
            waitList.Remove(tc);
            if (currentTextContent != null)
            {
                waitList.Add(currentTextContent);
            }
            currentTextContent = tc;
            tc.showTime_ = 0;
        }
        UpdateText();
    }

    public void Clear()
    {
        // Drops hints without calling End, so E_OnEnd listeners are not notified.
        waitList.Clear();
        currentTextContent = null;
        UpdateText();
    }

    void EndTextContent(TextContent tc)
    {
        if (currentTextContent == tc)
        {
            currentTextContent = null;
            if (waitList.Count > 0)
            {
                // E.g. A is shown, B interrupts, then C: ending C resumes B, and ending B resumes
                // A.
                currentTextContent = waitList[waitList.Count - 1];
                waitList.RemoveAt(waitList.Count - 1);
            }
        }
        else
        {
            waitList.Remove(tc);
        }
        UpdateText();
        // End runs after the next hint is on screen, so a listener that shows a new hint pushes
        // the resumed one back onto the wait list.
        tc.End();
    }

    void OnClickBubble()
    {
        // Clicks do nothing unless the current hint allows click-to-end; UpdateText also disables
        // the button for hints that do not.
        if (currentTextContent != null && currentTextContent.clickEnd)
        {
            EndTextContent(currentTextContent);
        }
    }

    void UpdateText()
    {
        TextContent tc = currentTextContent;
        bubble.SetActive(tc != null);
        if (tc == null)
        {
            return;
        }
        text.text = TextData.GetText(tc.content);
        text.color = tc.isHelp ? helpTextColor : textColor;
        bubbleButton.interactable = tc.clickEnd;
    }
}
