/*
 * Each frame it shows the panel only while the player unit has SK_UnitAttribute with useHPUI on,
 * then fills the slider and the text.
 */
using UnityEngine;
using UnityEngine.UI;

// 系统血条：显示玩家单位的血量(单位属性技能开启了"使用系统血条UI"时)
public class UI_HP : MonoBehaviour
{
    public GameObject panel;
    public Slider hpSlider;
    public Text hpText;

    void Update()
    {
        Unit u = Unit.GetPlayerUnit();
        SK_UnitAttribute ua = u != null ? (SK_UnitAttribute)u.GetSkill(typeof(SK_UnitAttribute)) : null;
        bool show = ua != null && ua.useHPUI;
        if (panel.activeSelf != show)
        {
            panel.SetActive(show);
        }
        if (!show)
        {
            return;
        }
        // Example: HP 12.3 of 50 gives slider 0.246 and text "13 / 50".
        hpSlider.value = ua.GetMaxHP() > 0 ? ua.GetHP() / ua.GetMaxHP() : 0;
        hpText.text = Mathf.CeilToInt(ua.GetHP()) + " / " + Mathf.CeilToInt(ua.GetMaxHP());
    }
}
