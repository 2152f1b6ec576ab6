/*
 * Target units entering this area ask the level to create the units in this unit's rect.
 * level.createUnitRectCount counts target units inside such areas. When it drops to 0 and not all
 * players are dead, CreateAllUnit_Timer is called on the level.
 */
using UnityEngine;

/// <summary>
/// 创建单位区域
/// </summary>
[SkillInfo(Name = "创建单位区域", AffectTargetType = "Player")]
public class SK_CreateUnitArea : Skill
{
    public override void OnEnter_Unit(Unit targetUnit)
    {
       
            if (!TargetDetection(targetUnit))
            {
                return;
            }
           
        base.OnEnter_Unit(targetUnit);
        // The count is kept on the level, not on this area, so several areas add to and take from
        // one shared total.
        level.createUnitRectCount++;
        level.CreateUnit_Rect(unit.GetRect(), true);
    }

    public override void OnExit_Unit(Unit targetUnit)
    {
        base.OnExit_Unit(targetUnit);
        if (!TargetDetection(targetUnit))
        {
            return;
        }
        level.createUnitRectCount--;
        // With two players inside, the first exit leaves the count at 1 and does nothing; only the
        // second exit triggers CreateAllUnit_Timer.
        if (level.createUnitRectCount <= 0 && !Game.isAllPlayerDeath)
        {
            level.CreateAllUnit_Timer();
        }
    }

	public static SK_CreateUnitArea CurrentCreateUnitArea
	{
		get
		{
			SK_CreateUnitArea sk = null;
			return sk;
		}
	}
}
