/*
 * Interacting toggles the target's climbing state through its SK_PlayerControl skill. On exit,
 * climbing is switched off and the cached control reference is dropped.
 */
using UnityEngine;

/// <summary>
/// 可攀爬
/// </summary>
public class SK_CanClimb2 : InteractiveSkill 
{
	SK_PlayerControl pc;
	public override void OnInteraction(Unit target)
	{
		base.OnInteraction(target);
		pc = (SK_PlayerControl)target.GetSkill(typeof(SK_PlayerControl));
		if(pc)
		{
			pc.SetClimbingState(!pc.GetClimbingState());
		}
	}

	public override void OnExit_Unit (Unit targetUnit)
	{
		base.OnExit_Unit (targetUnit);
		if(pc)
		{
			if(pc.GetClimbingState())
			{
				pc.SetClimbingState(false);
			}
			pc = null;
		}
	}
}
