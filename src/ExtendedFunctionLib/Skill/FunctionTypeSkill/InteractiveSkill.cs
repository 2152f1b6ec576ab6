using UnityEngine;

/// <summary>
/// 交互技能
/// </summary>
[FunctionClassInfo(Name = "技能_交互")]
public class InteractiveSkill : Skill
{
    [FunctionInfo(Name = "设置交互技能提示文本", Text = "设置·的·技能的提示文本为·")]
    public static void SetISPromptText(Unit unit, SkillData sk, string pt)
    {
        Skill s = Skill.GetSkill(unit, sk);
        if (s != null && s is InteractiveSkill)
        {
            ((InteractiveSkill)s).promptText = pt;
        }
    }

    [FunctionInfo(Name = "交互技能提示文本", Text = "·的·技能的提示文本", Type = "R")]
    public static string GetISPromptText(Unit unit, SkillData sk)
    {
        Skill s = Skill.GetSkill(unit, sk);
        if (s != null && s is InteractiveSkill)
        {
            return ((InteractiveSkill)s).promptText;
        }

        return string.Empty;
    }

    [FunctionInfo(Name = "设置交互技能是否可交互", Text = "设置·的·技能可交互状态为·")]
    public static void SetISCanInteractive(Unit unit, SkillData sk, bool be)
    {
        if(unit == null || sk == null)
        {
            return;
        }

        Skill s = unit.TGetSkill(sk);
        if (s != null && s is InteractiveSkill)
        {
            ((InteractiveSkill)s).CanInteractive = be;
        }
    }

    [FunctionInfo(Name = "交互技能可交互", Text = "·的·技能为可交互的", Type = "R")]
    public static bool GetISCanInteractive(Unit unit, SkillData sk)
    {
        Skill s = Skill.GetSkill(unit, sk);
        if (s != null && s is InteractiveSkill)
        {
            return ((InteractiveSkill)s).CanInteractive;
        }

        return false;
    }

    [Info(Name = "提示文本")]
    public string promptText;
    [Info(Name = "提示文本偏移")]
    public Vector2 promptTextOffset = Vector2.zero;

    private bool canInteractive = true;
    public bool CanInteractive
    {
        get { return canInteractive; }
        set
        {
            if(lockCanInteractiveState)
            {
                return;
            }

            canInteractive = value;

            if (!value)
            {
                DeletePromptText();
            }
        }
    }

    public bool lockCanInteractiveState;

    protected Unit dh;
    protected UI_FloatingText ft;
    protected string interactiveUnitTargetType = "Player";
    public string InteractiveUnitTargetType
    {
        get { return interactiveUnitTargetType; }
    }

    protected override void OnInit()
    {
        base.OnInit();

        if(c2d)
        {
            c2d.isTrigger = true;
        }
    }

    public virtual void OnInteraction(Unit target) { }

    public virtual void OnFirstEnter_InteractiveUnit(Unit interactiveUnit)
    {

    }

    public virtual void OnEnter_InteractiveUnit(Unit interactiveUnit)
    {
        if (!TargetDetection(interactiveUnit, interactiveUnitTargetType))
            return;

        if (dh != null)
        {
            return;
        }

        if (GetPromptTextStart() != null || GetAikesiPromptText() != null)
        {
            dh = interactiveUnit;
            TextData.player = dh.GetPlayer();

            if (GetPromptTextStart() != null)
            {
                ft = UI_FloatingTextManager.CreateFloatingText(GetPromptTextStart(), transform);
                ft.SetOffset(unit.GetSize_Scale(new Vector2(0, 0.5f) + promptTextOffset));
            }

            if (GetAikesiPromptText() != null)
            {
                UI_DialogBox.Create_System(TextData.GetText(GetAikesiPromptText()));
            }
        }
       
    }

    public virtual void OnExit_InteractiveUnit(Unit interactiveUnit)
    {
        if (dh == interactiveUnit)
        {
            dh = null;
            DeletePromptText();
            DeleteAikesiPromptText();
        }
    }

    public string GetPromptTextStart()
    {
        if (promptText != null && promptText.Length > 0)
        {
            return TextData.GetText(promptText);
        }

        return GetPromptText();
    }

    public virtual string GetPromptText()
    {
        return TextData.GetText(promptText);
    }

    public virtual string GetAikesiPromptText()
    {
        return null;
    }

    public void DeleteAikesiPromptText()
    {
        UI_DialogBox.Close();
    }

    public virtual void DeletePromptText()
    {
        if(ft)
        {
            ft.Delete_I(0.1f);
            ft = null;
        }
    }
}
