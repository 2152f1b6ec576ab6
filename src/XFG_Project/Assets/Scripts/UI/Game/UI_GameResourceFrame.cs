/*
 * Displays one GameResourceData as text or an icon, with optional base and max values. Update
 * either refreshes the text every frame or, when animation is on, plays a scale pulse started by
 * SetValue and refreshes when the pulse ends. SetText caches the last value, max and base so that
 * unchanged data does no work. Values show as plain numbers or as minutes and seconds, and color
 * marks when base or max is reached.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_GameResourceFrame : MonoBehaviour {

    public GameResourceData grd;

    public Image image;
    public Text text, nameText;

    private AnimationCurve ac;
    private float acTime = .5f;
    private float acTime_ = 1f;

    private float lastGrdValue;
    private float lastGrdMaxValue;
    private float lastGrdBaseValue;

    private bool isInit = true;

    public static UI_GameResourceFrame Create( GameResourceData grd, Transform parent )
    {
        UI_GameResourceFrame uI_GameResourceFrame = OBJ.CreateUI("UI/UI_ResourceFrame", parent).GetComponent<UI_GameResourceFrame>();
        uI_GameResourceFrame.grd = grd;
        uI_GameResourceFrame.SetIcon(grd.icon);
        uI_GameResourceFrame.SetName(grd.name);
        uI_GameResourceFrame.SetUseIcon(grd.useIcon);
        uI_GameResourceFrame.SetText();
        return uI_GameResourceFrame;
    }

    void Awake()
    {
        // The pulse scales the text from 1 up to 1.5 at 70% of its run, then back to 1.
        ac = new AnimationCurve();
        ac.AddKey(0, 1);
        ac.AddKey(0.7f, 1.5f);
        ac.AddKey(1f, 1);
    }

    void Update () {
		if(grd == null)
        {
            return;
        }
        if (grd.useAnimation && !isInit)
        {
            if (acTime_ < 1f)
            {
                // With acTime at 0.5 the pulse lasts half a second; at 60 fps it takes about 30
                // frames.
                acTime_ += Time.deltaTime / acTime;
                text.transform.localScale = new Vector3(ac.Evaluate(acTime_), ac.Evaluate(acTime_), ac.Evaluate(acTime_));
                if (acTime_ >= 1f)
                {
                    SetText();
                }
            }
        }
        else
        {
            SetText();
        }
        // The first Update always takes the else branch and calls SetText directly.
        isInit = false;
    }

    public void SetValue()
    {
        // A new pulse starts only when the previous one has finished or is past 25%. Calls in the
        // first quarter are ignored. A pulse restarted midway first refreshes the text.
        if(acTime_ >= 1f || (acTime_ < 1f && acTime_ > 0.25f))
        {
            if(acTime_ < 1f && acTime_ > 0.25f)
            {
                SetText();
            }
            acTime_ = 0f;
        }
    }

    public void SetText()
    {
        if( lastGrdValue == grd.value &&
            lastGrdMaxValue == grd.maxValue &&
            lastGrdBaseValue == grd.baseValue)
        {
            return;
        }
        lastGrdValue = grd.value;
        lastGrdMaxValue = grd.maxValue;
        lastGrdBaseValue = grd.baseValue;
        if (grd.valueText != null)
        {
            text.text = grd.valueText;
        }
        else
        {
            if (grd.sm == GameResourceData.ShowMode.Common)
            {
                text.text = grd.value.ToString();
            }
            else
            {
                // In the non-Common mode, a value of 125 gives minute 2 and the text "2:5", with
                // seconds not zero-padded. A value of 45 shows as "45".
                int minute = (int)grd.value / 60;
                if ( minute > 0)
                {
                    text.text = minute + ":" + (int)grd.value % 60;
                }
                else
                {
                    text.text = grd.value.ToString();
                }
            }
        }
        if (grd.baseValue > 0)
        {
            if (grd.sm == GameResourceData.ShowMode.Common)
            {
                text.text += " / " + grd.baseValue;
            }
            else
            {
                int minute = (int)grd.baseValue / 60;
                if (minute > 0)
                {
                    text.text += " / " + minute + ":" + (int)grd.baseValue % 60;
                }
                else
                {
                    text.text += " / " + grd.baseValue;
                }
            }
            // Reaching the base value switches to the base color.
            if (grd.value >= grd.baseValue)
            {
                text.color = grd.OverstepBaseValueColor;
            }
            else
            {
                text.color = grd.defaultColor;
            }
        }
        // The max block runs after the base block, so its color overrides the base color.
        if (grd.maxValue > 0)
        {
            if (grd.sm == GameResourceData.ShowMode.Common)
            {
                text.text += " / <color=red>" + grd.maxValue + "</color>";
            }
            else
            {
                int minute = (int)grd.maxValue / 60;
                if (minute > 0)
                {
                    text.text += " / <color=red>" + minute + ":" + (int)grd.maxValue % 60 + "</color>";
                }
                else
                {
                    text.text += " / <color=red>" + grd.maxValue + "</color>";
                }
            }
            
            // && binds first, so with max 10 a value of 10 is flagged only when overstepping isn't
            // allowed, and 11 is always flagged.
            if (grd.value >= grd.maxValue && !grd.canOverstepMaxValue || grd.value > grd.maxValue)
            {
                text.color = grd.OverstepMaxValueColor;
            }
            else
            {
                text.color = grd.defaultColor;
            }
        }
    }

    public void SetIcon( Sprite sp )
    {
        image.sprite = sp;
    }

    public Sprite GetIcon()
    {
        return image.sprite;
    }

    public void SetName ( string name )
    {
        nameText.text = name;
        // Without an icon, the name box shrinks to fit the name, and the value text is placed 11
        // units to its right.
        if (!grd.useIcon)
        {
            nameText.rectTransform.sizeDelta = new Vector2(nameText.preferredWidth, nameText.rectTransform.sizeDelta.y);
            text.rectTransform.anchoredPosition = new Vector2(nameText.preferredWidth + 11, text.rectTransform.anchoredPosition.y);
        }
    }

    public void SetUseIcon( bool be )
    {
        // Either the icon or the name label is visible, never both.
        nameText.gameObject.SetActive(!be);
        image.gameObject.SetActive(be);
    }
}
