/*
 * Shows an info box with the configured title and content when a unit interacts, and keeps at most
 * one box open: ib holds the open box and is cleared by its close event.
 */
using UnityEngine;

//信息框
[SkillInfo(Name = "信息框")]
public class SK_InfoBox : InteractiveSkill
{
    [Info(Name = "标题")]
    public string label;
    [Info(Name = "内容")]
    public string content;

    UI_InfoBox ib;

    protected override void OnInit()
    {
        base.OnInit();
        if (c2d)
        {
            c2d.isTrigger = true;
        }
    }

    public override string GetPromptText()
    {
        return "@<InteractionInfoBox>";
    }

    public override void OnInteraction(Unit target)
    {
        base.OnInteraction(target);
        if (ib)
            return;
        ib = UI_InfoBox.Create(label, content);
        ib.E_OnClose += OnClose;
    }

    void OnClose()
    {
        ib = null;
    }
}
