/*
 * Plays a full-screen colour transition that runs on unscaled time and then removes itself. Over
 * the first half of the total time the image moves from the start colour to the end colour, the
 * callback runs once at the midpoint, and over the second half the colour returns. SetStartColor
 * and SetEndColor can change the colours after Create.
 */
using UnityEngine;
using UnityEngine.UI;

// 过渡动画：画面在前一半时间里从开始颜色变到结束颜色，这时回调，后一半时间再变回来
public class UI_FilterPanel : MonoBehaviour
{
    public Image image;

    private float time;
    private float time_;
    private Data.D_Void callback;
    private bool isCallback;
    private Color startColor = new Color(0, 0, 0, 0);
    private Color endColor = Color.black;

    public static UI_FilterPanel Create(float time, Data.D_Void callback)
    {
        UI_FilterPanel fp = OBJ.CreateUI("UI/Game/UI_FilterPanel", null).GetComponent<UI_FilterPanel>();
        // SetAsLastSibling puts the panel after its siblings, so it draws over them.
        fp.transform.SetAsLastSibling();
        fp.time = time;
        fp.callback = callback;
        fp.image.color = fp.startColor;
        return fp;
    }

    public void SetStartColor(Color c)
    {
        startColor = c;
        image.color = c;
    }

    public void SetEndColor(Color c)
    {
        endColor = c;
    }

    void Update()
    {
        // 游戏暂停时也要播放
        time_ += Time.unscaledDeltaTime;
        float half = time * 0.5f;
        // For example, a time of 2 gives half = 1: at 0.5 seconds the colour is midway from start
        // to end, and at 1.5 seconds it is midway back.
        if (time_ < half)
        {
            image.color = Color.Lerp(startColor, endColor, time_ / half);
            return;
        }
        // isCallback makes the callback run once, on the first frame past the midpoint. With a
        // time of 0 that is the very first frame, and the panel is destroyed in that same frame.
        if (!isCallback)
        {
            isCallback = true;
            image.color = endColor;
            if (callback != null)
            {
                callback();
            }
        }
        if (time_ < time)
        {
            image.color = Color.Lerp(endColor, startColor, (time_ - half) / half);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
