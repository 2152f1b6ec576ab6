/*
 * Locks the unit's other interactive skills until requirements are met: lead levels with enough
 * stars, resource amounts, held items with enough uses, and a condition set. Shortly after start,
 * only the level requirement sets the initial state. When an interacting unit first enters, all
 * four checks run. SetLockState switches every other interactive skill on this unit to the
 * opposite of this skill's own interactivity, so while locked this skill can be interacted with
 * and the others cannot.
 */
using UnityEngine;

//交互锁定
[Info(Name = "交互锁定")]
public class SK_InteractiveLock : InteractiveSkill, IPointing
{
    [Info(Name = "前置关卡")]
    public Unit leadLevel;
    SK_LoadGame leadLevelSK;
    [Info(Name = "检测全部")]
    public bool checkAll = false;

    [Info(Name = "需求物品")]
    public ItemData[] needItem;
    [Info(Name = "需求物品数量")]
    public int[] needItemCount;
    [Info(Name = "需求资源名字")]
    public string[] needResource;
    [Info(Name = "需求资源数量")]
    public int[] needResourceCount;
    [Info(Name = "需求条件")]
    public ConditionDataArray needCondition;
    [Info(Name = "星星需求数量")]
    public int starNeedCount = -1;

    /// <summary>
    /// Pointing at a unit sets it as the lead level, and OnStart_ looks up that unit's load-game
    /// skill.
    /// </summary>
    public void OnPointing(Unit target)
    {
        leadLevel = target;
    }

    protected override void OnStart_()
    {
        if (leadLevel != null)
            leadLevelSK = (SK_LoadGame)leadLevel.GetSkill(typeof(SK_LoadGame));
        Timer.Create(SetLockInitState, 0.01f);
    }

    public override void OnFirstEnter_InteractiveUnit(Unit interactiveUnit)
    {
        base.OnEnter_InteractiveUnit(interactiveUnit);
        SetLockState(!LevelCheck() || !ResourceCheck(interactiveUnit) || !ItemCheck(interactiveUnit) || !ConditionCheck(interactiveUnit));
    }

    bool LevelCheck()
    {
        bool tf = true;
        SK_LoadGame sk = leadLevelSK;
        // Walks the lead-level chain: each level's data must exist and have at least starNeedCount
        // stars, and further leads are followed only when checkAll is set. With the default of -1,
        // any existing level data passes, and with no lead level the check passes.
        while (sk != null)
        {
            if (sk != null && sk.cd != null && sk.cd.star >= starNeedCount)
            {
                if (checkAll && sk.leadLevel != null)
                    sk = (SK_LoadGame)sk.leadLevel.GetSkill(typeof(SK_LoadGame));
                else
                    sk = null;
            }
            else
                return false;
        }
        return tf;
    }

    bool ItemCheck(Unit unit)
    {
        bool tf = true;
        if (needItem != null && needItem.Length > 0)
        {
            SK_ItemControl sk = (SK_ItemControl)unit.GetSkill(typeof(SK_ItemControl));
            if (sk == null)
                return false;
            for (int i = 0; i < needItem.Length; i++)
            {
                ItemData id = sk.GetItem(needItem[i]);
                if (id == null)
                    return false;
                // Counts pair with items by index, so an item without a matching count entry fails
                // the check.
                if (i < needItemCount.Length)
                {
                    if (id.canUseCount >= needItemCount[i])
                        tf = true;
                    else
                        return false;
                }
                else
                    return false;
            }
        }
        return tf;
    }
    bool ResourceCheck(Unit unit)
    {
        bool tf = true;
        if (needResource != null && needResource.Length > 0)
        {
            for (int i = 0; i < needResource.Length; i++)
            {
                GameResourceData grd = GameResourceManager.GetResourceData(needResource[i]);
                if (grd == null)
                    return false;
                if (i < needResourceCount.Length)
                {
                    if (grd.value >= needResourceCount[i])
                        tf = true;
                    else
                        return false;
                }
                else
                    return false;
            }
        }
        return tf;
    }

    bool ConditionCheck(Unit unit)
    {
        if (needCondition == null)
            return true;
        // The condition reads the static trigger and target units, so this unit and the
        // interacting unit are set for the check and cleared after it.
        Unit.triggerUnit = this.unit;
        Unit.targetUnit = unit;
        bool tf = needCondition.CheckingCondition();
        Unit.triggerUnit = null;
        Unit.targetUnit = null;
        return tf;
    }

    //设置锁状态
    void SetLockInitState()
    {
        SetLockState(!LevelCheck());
    }

    void SetLockState(bool be)
    {
        Skill[] sk = unit.GetAllSkill();
        for (int i = 0; i < sk.Length; i++)
        {
            if (sk[i] != this && sk[i] is InteractiveSkill)
            {
                ((InteractiveSkill)sk[i]).CanInteractive = !be;
            }
        }
        CanInteractive = be;
    }
}
