/*
 * Runs configurable action lists when a unit starts or stops touching the owner. Enter comes
 * either from collision info, filtered by cd unless cd is None, or from trigger enter and exit.
 * unitList tracks each unit between enter and exit, so enter actions fire once per stay. erc and
 * exrc cap the runs: zero disables the actions and a negative value means no cap. Unit.triggerUnit
 * and Unit.thisUnit are set only around each Run.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[SkillInfo (Name = "自定义技能(碰撞)", AffectTargetType = "Player")]
public class CustomSkill_Collision : Skill {

	[Info (Name = "指定碰撞方向")] 
	public UnitCollider.CollisionInfo.CollisionDirection cd;

	[Info (Name = "进入动作")] 
	public ActionDataArray ea;

	[Info (Name = "进入动作运行次数")] 
	public int erc = 1;

	[Info (Name = "离开动作")] 
	public ActionDataArray exa;

	[Info (Name = "离开动作运行次数")] 
	public int exrc = 1;

	int cerc;
	int cexrc;


	public override void OnEnter_CollisionInfo (UnitCollider.CollisionInfo ci)
	{
		base.OnEnter_CollisionInfo (ci);

		if (cd == UnitCollider.CollisionInfo.CollisionDirection.None || cd == ci.cd) {

			OnEnter_Unit_ (ci.unit);
		}
	}

	public override void OnExit_CollisionInfo (UnitCollider.CollisionInfo ci)
	{
		base.OnExit_CollisionInfo (ci);

		OnExit_Unit_ (ci.unit);
	}

	public override void OnEnter_Unit (Unit targetUnit)
	{
		// Unit callbacks are handled only while this skill's collider is a trigger.
		if (c2d == null || !c2d.isTrigger)
			return;

		OnEnter_Unit_ (targetUnit);
	}

	public override void OnExit_Unit (Unit targetUnit)
	{
		if (c2d == null || !c2d.isTrigger)
			return;

		OnExit_Unit_ (targetUnit);
	}




	List<Unit> unitList = new List<Unit> ();

	public void OnEnter_Unit_ (Unit targetUnit)
	{
		if (unitList.Contains (targetUnit))
			return;

		if (TargetDetection (targetUnit)) {
			if (erc != 0) {
				if (erc > 0 && cerc >= erc) {
					return;
				}

				cerc++;


				Unit.triggerUnit = targetUnit;
				Unit.thisUnit = unit;

				if (ea != null)
					ea.Run ();

				Unit.triggerUnit = null;
				Unit.thisUnit = null;



				IsReLoadSkill = true;


				// Only units whose enter actions ran are listed, so exit actions fire only for
				// them.
				unitList.Add (targetUnit);
			}
		}



	}

	public void OnExit_Unit_ (Unit targetUnit)
	{
		if (unitList.Contains (targetUnit)) {

			
			// The unit is removed before the exit cap check, so even a capped exit lets it enter
			// again.
			unitList.Remove (targetUnit);

			if (exrc != 0) {

				if (exrc > 0 && cexrc >= exrc) {

					return;
				}

				cexrc++;


				Unit.triggerUnit = targetUnit;
				Unit.thisUnit = unit;

				if (exa != null)
					exa.Run ();

				Unit.triggerUnit = null;
				Unit.thisUnit = null;

			}


		}
	}


	protected override void OnSkillDestroy ()
	{
		base.OnSkillDestroy ();

		if (ea != null)
			ea.Delete ();

		if (exa != null)
			exa.Delete ();
	}






}
