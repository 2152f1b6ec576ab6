/*
 * Shows one star's time and death limits, and tints the star yellow when achieved or dark grey
 * when not.
 */
using UnityEngine;
using UnityEngine.UI;

// 星级信息：一颗星的条件(通关时间、死亡次数)和是否达成
public class UI_StarInfoFrame : MonoBehaviour
{
    public Image starImage;
    public Text conditionText;

    public StarData sd;
    public bool completionStatus;

    public static UI_StarInfoFrame Create(StarData sd, Transform parent)
    {
        UI_StarInfoFrame sf = OBJ.CreateUI("UI/UI_StarInfoFrame", parent).GetComponent<UI_StarInfoFrame>();
        sf.sd = sd;
        // Both limits are printed as given, including those that are zero.
        sf.conditionText.text = "时间 ≤ " + sd.time + "\n死亡 ≤ " + sd.death;
        return sf;
    }

    public void SetCompletionStatus(bool be)
    {
        completionStatus = be;
        starImage.color = be ? Color.yellow : new Color(0.3f, 0.3f, 0.3f, 1f);
    }
}
