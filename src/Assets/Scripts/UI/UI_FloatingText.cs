/*
 * Shows text on the canvas at a world point or following a transform; each LateUpdate projects the
 * world position plus a drifting offset through the manager's main camera. Instances are created
 * through UI_FloatingTextManager, which keeps them in its list and removes them on Delete. Fading
 * works in three ways: a timed fade started by Delete_I, a steady fade while isDelete is set, and
 * a fade back in once isDelete is cleared. SetLevel and SetShowState together decide whether the
 * text is active.
 */
using UnityEngine;
using UnityEngine.UI;

// 漂浮文字：跟随世界中的坐标或物体显示的文字
[FunctionClassInfo(Name = "漂浮文字")]
public class UI_FloatingText : MonoBehaviour
{
    public Text text;

    // 为true时渐渐消失并删除，为false时恢复显示
    public bool isDelete;

    private UI_FloatingTextManager ftm;
    private RectTransform rt;
    private Transform target;
    /// <summary>
    /// Kept separately from target so that a followed transform which has been destroyed can be
    /// told apart from never having one.
    /// </summary>
    private bool hasTarget;
    private Vector2 pos;
    private Vector2 offset;
    /// <summary>
    /// World units per second added to offset each frame.
    /// </summary>
    private Vector2 move;
    private Level level;
    private bool showState = true;
    private float alpha = 1f;
    /// <summary>
    /// Length of a timed fade, where zero means no timed fade; deleteTime_ counts down the time
    /// left.
    /// </summary>
    private float deleteTime;
    private float deleteTime_;

    /// <summary>
    /// Alpha change per second, so a full fade out or in takes half a second.
    /// </summary>
    private const float FadeSpeed = 2f;

    void Awake()
    {
        rt = GetComponent<RectTransform>();
    }

    public static UI_FloatingText Create(UI_FloatingTextManager ftm)
    {
        UI_FloatingText ft = OBJ.CreateUI("UI/UI_FloatingText", ftm.transform).GetComponent<UI_FloatingText>();
        ft.ftm = ftm;
        // Registration in the manager's list pairs with DeleteFloatingText.
        ftm.list.Add(ft);
        return ft;
    }

    [FunctionInfoAttribute(Name = "创建", Text = "在·创建一个漂浮文字，内容为·")]
    public static UI_FloatingText Create(Vector2 pos, string content)
    {
        return UI_FloatingTextManager.CreateFloatingText(content, pos);
    }

    void LateUpdate()
    {
        // The followed object has been destroyed, so the text deletes itself.
        if (hasTarget && target == null)
        {
            Delete();
            return;
        }

        // The offset keeps drifting even while the text fades.
        offset += move * Time.deltaTime;

        // 定时删除
        if (deleteTime > 0)
        {
            deleteTime_ -= Time.deltaTime;
            // Alpha follows the fraction of time left; for example, one second after Delete_I(2)
            // alpha is 0.5. A timed fade takes priority over isDelete.
            SetAlpha(Mathf.Clamp01(deleteTime_ / deleteTime));
            if (deleteTime_ <= 0)
            {
                Delete();
                return;
            }
        }
        else if (isDelete)
        {
            // The fade depends on frame time; at 60 frames per second each frame removes about
            // 0.033 alpha.
            SetAlpha(alpha - Time.deltaTime * FadeSpeed);
            if (alpha <= 0)
            {
                Delete();
                return;
            }
        }
        else if (alpha < 1)
        {
            // Clearing isDelete part-way through a fade brings alpha back up at the same speed.
            SetAlpha(alpha + Time.deltaTime * FadeSpeed);
        }

        UpdatePosition();
    }

    // 世界坐标转到画布上
    private void UpdatePosition()
    {
        // Nothing is positioned until the manager has a camera.
        Camera cam = ftm.mainCamera;
        if (cam == null)
        {
            return;
        }
        Vector3 wp = (hasTarget ? target.position : (Vector3)pos) + (Vector3)offset;
        // The world point is converted to a screen point and then into canvas local space using
        // the canvas camera.
        Vector2 sp = cam.WorldToScreenPoint(wp);
        Vector2 lp;
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(ftm.canvasRT, sp, ftm.canvasCamera, out lp))
        {
            rt.anchoredPosition = lp;
        }
        if (cam.orthographicSize > 0)
        {
            // Scales with camera zoom; for example, with initCameraSize 5 and an orthographic size
            // of 10, the text is drawn at half size.
            rt.localScale = Vector3.one * (ftm.initCameraSize / cam.orthographicSize);
        }
    }

    private void SetAlpha(float a)
    {
        // Clamped so alpha stays within 0 to 1, which the fade checks rely on.
        alpha = Mathf.Clamp01(a);
        Color c = text.color;
        c.a = alpha;
        text.color = c;
    }

    [FunctionInfoAttribute(Name = "设置内容", Text = "设置·的内容为·")]
    public void SetText(string content)
    {
        text.text = TextData.GetText(content);
    }

    [FunctionInfoAttribute(Name = "内容", Text = "·的内容", Type = "R")]
    public string GetText()
    {
        return text.text;
    }

    public void SetPos(Vector2 pos)
    {
        this.pos = pos;
        // Setting a fixed position drops any followed target.
        target = null;
        hasTarget = false;
        UpdatePosition();
    }

    public void SetTarget(Transform target)
    {
        this.target = target;
        // Passing null switches back to the stored position instead of deleting the text.
        hasTarget = target != null;
        UpdatePosition();
    }

    public void SetTarget_Unit(Unit unit)
    {
        SetTarget(unit.transform);
        SetOffset(unit.GetSize_Scale(new Vector2(0, 0.5f), true));
    }

    public void SetOffset(Vector2 offset)
    {
        this.offset = offset;
        UpdatePosition();
    }

    // 每秒移动的距离
    public void SetMove(float x, float y)
    {
        move = new Vector2(x, y);
    }

    public void SetPivot(Vector2 pivot)
    {
        rt.pivot = pivot;
    }

    public void SetFontSize(int size)
    {
        text.fontSize = size;
    }

    public void SetFontStyle(FontStyle fs)
    {
        text.fontStyle = fs;
    }

    public void SetAlignment(TextAnchor ta)
    {
        text.alignment = ta;
    }

    [FunctionInfoAttribute(Name = "设置颜色", Text = "设置·的颜色为·")]
    public void SetColor(Color c)
    {
        // The current fade is kept by scaling the new colour's alpha; the next fade step sets
        // alpha directly again.
        c.a *= alpha;
        text.color = c;
    }

    // 只在这个关卡中显示
    public void SetLevel(Level level)
    {
        this.level = level;
        SetShowState(showState);
    }

    public void SetShowState(bool be)
    {
        showState = be;
        // The text is active only when shown and tied either to no level or to the current level.
        // For example, a text set to another level stays inactive even though showState is true,
        // and while inactive its LateUpdate does not run.
        gameObject.SetActive(be && (level == null || level == LevelManager.CurrentLevel));
    }

    public bool GetShowState()
    {
        return showState;
    }

    [FunctionInfoAttribute(Name = "删除", Text = "删除·")]
    public void Delete()
    {
        UI_FloatingTextManager.DeleteFloatingText(this);
    }

    // 在time秒内渐渐消失后删除
    public void Delete_I(float time)
    {
        // A time of zero or less deletes the text at once.
        if (time <= 0)
        {
            Delete();
            return;
        }
        // Both values are set, so each call restarts the countdown from the full time.
        deleteTime = time;
        deleteTime_ = time;
    }
}
