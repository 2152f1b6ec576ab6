/*
 * Scrolling text item for a barrage panel. Create instantiates the prefab under a parent, and
 * SetLine places the item just outside the panel's right edge at its row's height. Update then
 * lerps it to just outside the left edge over time seconds and destroys it. OnDestroy removes it
 * from the owning panel's list, so later line choices ignore it.
 */
using UnityEngine;
using UnityEngine.UI;

// 一条弹幕：用time秒从面板右边移动到左边，然后删除
public class UI_Barrage : MonoBehaviour
{
    public Text text;
    public float time = 8f;

    // 弹幕所属的物体
    public object obj;
    [HideInInspector]
    public UI_BarragePanel bp;
    [HideInInspector]
    public int line;

    private RectTransform rt;
    private float time_;
    private float startX;
    private float endX;

    void Awake()
    {
        rt = GetComponent<RectTransform>();
    }

    void OnDestroy()
    {
        if (bp != null)
        {
            bp.Remove(this);
        }
    }

    public static UI_Barrage Create(Transform parent)
    {
        return OBJ.CreateUI("UI/Game/UI_Barrage", parent).GetComponent<UI_Barrage>();
    }

    public void SetText(string content)
    {
        text.text = content;
    }

    public void SetColor(Color c)
    {
        text.color = c;
    }

    // 设置所在的行，从面板右边外面开始，移动到左边外面
    public void SetLine(int line, int lineCount, float width, float height)
    {
        this.line = line;
        float w = text.preferredWidth;
        // Half the text width is added at both ends so the text starts and ends fully off-panel;
        // width 800 and text 100 give startX 450 and endX -450.
        startX = width * 0.5f + w * 0.5f;
        endX = -width * 0.5f - w * 0.5f;
        float y = height * 0.5f - (line + 0.5f) * height / lineCount;
        rt.anchoredPosition = new Vector2(startX, y);
    }

    // 移动的进度(0 ~ 1)
    public float GetSchedule()
    {
        return Mathf.Clamp01(time_ / time);
    }

    void Update()
    {
        time_ += Time.deltaTime;
        rt.anchoredPosition = new Vector2(Mathf.Lerp(startX, endX, GetSchedule()), rt.anchoredPosition.y);
        if (time_ >= time)
        {
            Destroy(gameObject);
        }
    }
}
