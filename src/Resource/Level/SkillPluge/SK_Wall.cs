/*
 * When a non-Player unit stops touching the wall, deletes it if it ended up on the side that dir
 * points to.
 */
using UnityEngine;

public class SK_Wall : Skill
{
	public Vector2 dir;



	public override void OnExit_Unit(Unit targetUnit)
	{
		base.OnExit_Unit(targetUnit);

		if(TargetDetection(targetUnit, "Player")) return;

		// Only one axis is tested, and x takes priority over y; a zero dir deletes nothing.
		if(dir.x > 0)
		{
			if(targetUnit.GetPos().x > unit.GetPos().x)
			{
				targetUnit.Delete();
			}
		}
		else if(dir.x < 0)
		{
			if(targetUnit.GetPos().x < unit.GetPos().x)
			{
				targetUnit.Delete();
			}
		}
		else if(dir.y > 0)
		{
			if(targetUnit.GetPos().y > unit.GetPos().y)
			{
				targetUnit.Delete();
			}
		}
		else if(dir.y < 0)
		{
			if(targetUnit.GetPos().y < unit.GetPos().y)
			{
				targetUnit.Delete();
			}
		}

	}
}
