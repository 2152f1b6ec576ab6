/*
 * Edits one StarData's time and death thresholds through two input fields, writing each value
 * straight into the StarData when its edit ends. A value that does not parse is refused, and the
 * field shows the stored value again.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 游戏信息中的一个星级评价条件（通关时间、死亡次数，大于0时生效）
/// </summary>
public class UI_StarFrame : MonoBehaviour
{
    public InputField timeIF;
    public InputField deathIF;

    public StarData sd;

    public static UI_StarFrame Create(StarData sd, Transform parent)
    {
        UI_StarFrame sf = OBJ.CreateUI("UI/GameEditor/UI_StarFrame", parent).GetComponent<UI_StarFrame>();
        sf.Set(sd);
        return sf;
    }

    void Awake()
    {
        // Typing is limited to decimal and whole numbers, but the end-edit handlers still parse
        // and check the text.
        timeIF.contentType = InputField.ContentType.DecimalNumber;
        deathIF.contentType = InputField.ContentType.IntegerNumber;
        timeIF.onEndEdit.AddListener(OnSetTimeEnd);
        deathIF.onEndEdit.AddListener(OnSetDeathEnd);
    }

    public void Set(StarData sd)
    {
        this.sd = sd;
        timeIF.text = sd.time.ToString();
        deathIF.text = sd.death.ToString();
    }

    void OnSetTimeEnd(string str)
    {
        float v;
        if (float.TryParse(str, out v))
        {
            sd.time = v;
        }
        // The field is rewritten from sd, so text that fails to parse, such as an empty field,
        // reverts to the previous time.
        timeIF.text = sd.time.ToString();
    }

    void OnSetDeathEnd(string str)
    {
        float v;
        if (float.TryParse(str, out v))
        {
            sd.death = v;
        }
        // The same revert applies here; for example, clearing the field brings back the stored
        // death count.
        deathIF.text = sd.death.ToString();
    }
}
