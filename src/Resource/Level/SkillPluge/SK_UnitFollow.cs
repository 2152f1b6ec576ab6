/*
 * Makes the unit a kinematic trigger and, every physics step, eases it toward a point on the
 * target. The pivot and offset are mirrored by the target's facing.
 */
using UnityEngine;

[SkillInfo(Name = "单位跟随")]
public class SK_UnitFollow : Skill
{
	[Info(Name = "跟随目标")] public Unit target;
	[Info(Name = "中心点")] public Vector2 pivot = new Vector2(-1, 0.5f);  // 中心点
	[Info(Name = "中心点偏移")] public Vector2 offset = new Vector2(0, 0);
	[Info(Name = "过渡时间")] public float time = 3;



	protected override void OnInit()
	{
		base.OnInit();

		if(c2d)
		{
			c2d.isTrigger = true;
		}
		if(r2d)
		{
			r2d.isKinematic = true;
		}
	}


	public override void OnFixedUpdate()
	{
		base.OnFixedUpdate();
		if(target)
		{
			// Pivot (-1, 0.5) with direction (1, 1) stays (-1, 0.5); with direction (-1, 1) it
			// becomes (1, 0.5), so the unit keeps to the same side relative to the target's
			// facing.
			Vector2 targetPivot = new Vector2(pivot.x * target.GetDirection().x, pivot.y * target.GetDirection().y);
			// Each step closes time×fixedDeltaTime of the gap, e.g. 3×0.02 = 6%. The approach
			// slows as it nears the point rather than ending after time seconds.
			unit.SetPos(Vector2.Lerp(unit.GetPos(), target.GetPos_Pivot(targetPivot) + new Vector2(offset.x * target.GetDirection().x, offset.y * target.GetDirection().y), time * Time.fixedDeltaTime));
		}
	}
}
