/*
 * Acts as a gate whose c2d stays solid until a condition passes; it then becomes a trigger, and
 * us, if present, gets alpha 0.25. The condition passes when any target unit's SK_LoadGame door
 * meets the level star requirement (along the lead chain when checkAll is set), or failing that,
 * when a game resource (default "Star") reaches starNeedCount. Targets come from pointing,
 * AddTargetUnit and IDs resolved at start. The first check runs on a 0.02 s timer and is repeated
 * whenever a unit enters while the gate is still closed.
 */
using UnityEngine;

[SkillInfo(Name = "通行检测")]
public class SK_PassInspection : Skill, IPointing
{   
    [Info(Name = "星星需求数量")]
    public int starNeedCount = -1;
    [Info(Name = "指定资源名字")]
    public string resName;
    [Info(Name = "星星需求数量(关卡)")]
    public int starNeedCount_Level = -1;
    [Info(Name = "检测全部")]
    public bool checkAll = false;

    [Info(Name = "目标单位", SetType = typeof(Unit[]))]
    public string[] targetUnitID;
    private Unit[] targetUnit;
    private SK_LoadGame leadLevelSK;

    public void OnPointing(Unit unit)
    {
        targetUnit = Tool.ArrayAddObject<Unit>(targetUnit, unit);
    }

    public void AddTargetUnit(Unit unit)
    {
        targetUnit = Tool.ArrayAddObject<Unit>(targetUnit, unit);
    }

    protected override void OnStart()
    {
        base.OnStart();

        if (targetUnitID != null)
        {
            for (int i = 0; i < targetUnitID.Length; i++)
            {
                Unit unit = UnitManager.GetInstance().GetUnit(targetUnitID[i]);

                if (unit)
                {
                    targetUnit = Tool.ArrayAddObject<Unit>(targetUnit, unit);
                }
            }
        }
    }

    protected override void OnStart_()
    {
        base.OnStart_();

        // Deferred by 0.02 s, so the target doors' start-up, which loads their cd, has a chance to
        // run first.
        Timer.Create(Check, 0.02f);
    }

    /// <summary>
    /// Starts from the given unit's SK_LoadGame door, which passes if it has a clearance record
    /// with at least starNeedCount_Level stars (any count when that is 0 or less). Without checkAll
    /// only that door counts. With checkAll the walk follows each passing door's leadLevel: a door
    /// with too few stars gives false, while a door with no record ends the walk and keeps the
    /// previous result. For example, with a need of 2, A with 3 stars leading to B with 1 star
    /// gives false.
    /// </summary>
    private bool CheckCondition(Unit leadLevel)
    {
        bool be = false;

        if (leadLevel != null)
        {
            leadLevelSK = (SK_LoadGame)leadLevel.GetSkill(typeof(SK_LoadGame));
        }
        else
        {
            leadLevel = null;
        }

        while (leadLevelSK)
        {
            if (leadLevelSK && leadLevelSK.cd != null)
            {
                if (starNeedCount_Level <= 0 || leadLevelSK.cd.star >= starNeedCount_Level)
                {
                    be = true;
                }
                else
                {
                    be = false;
                }

                if (checkAll && be)
                {
                    if (leadLevelSK.leadLevel != null)
                    {
                        leadLevelSK = (SK_LoadGame)leadLevelSK.leadLevel.GetSkill(typeof(SK_LoadGame));
                    }
                    else
                    {
                        leadLevelSK = null;
                    }
                }
                else
                {
                    leadLevelSK = null;
                }
            }
            else
            {
                leadLevelSK = null;
            }
        }

        return be;
    }

    private bool CheckStar()
    {
        // Runs only when starNeedCount is 0 or more; an empty or null resName falls back to the
        // "Star" resource.
        if (starNeedCount >= 0)
        {
            GameResourceData gd;

            if (resName != null && resName != string.Empty)
            {
                gd = GameResourceManager.GetResourceData(resName);
            }
            else
            {
                gd = GameResourceManager.GetResourceData("Star");
            }

            if (gd != null && gd.value >= starNeedCount)
            {
                return true;
            }
        }

        return false;
    }

    private void Check()
    {
        bool be = false;

        if (targetUnit != null)
        {
            // Targets are tried in order, stopping at the first that passes; the resource check is
            // only a fallback.
            for (int i = 0; i < targetUnit.Length; i++)
            {
                be = CheckCondition(targetUnit[i]);

                if (be)
                {
                    break;
                }
            }
        }

        if (!be)
        {
            be = CheckStar();
        }

        SetPass(be);
    }

    private void SetPass(bool be)
    {
        // Opening makes c2d a trigger so units pass through; closing makes it solid again but
        // leaves the alpha as it is.
        if (c2d)
        {
            if (be)
            {
                c2d.isTrigger = true;

                if (us)
                {
                    us.SetAlpha(0.25f);
                }
            }
            else
            {
                c2d.isTrigger = false;
            }
        }
    }

    /// <summary>
    /// The trigger state is the open flag; without c2d the gate counts as closed, so every entry
    /// runs Check again.
    /// </summary>
    private bool GetPass()
    {
        if (c2d)
        {
            return c2d.isTrigger;
        }
        else
        {
            return false;
        }
    }

    public override void OnEnter_Unit(Unit targetUnit)
    {
        base.OnEnter_Unit(targetUnit);

        if (!GetPass())
        {
            Check();
        }
    }
}
