/*
 * Runs the initial action list once at init with Unit.thisUnit set to the owner, and deletes the
 * list when the skill is destroyed.
 */
using UnityEngine;

[SkillInfo (Name = "自定义技能(初始)")]
public class CustomSkill_Init : Skill {

	[Info (Name = "初始运行动作")] 
	public ActionDataArray ia;


	protected override void OnInit ()
	{
		base.OnInit ();

		Unit.thisUnit = unit;

		if (ia != null)
			ia.Run ();

		Unit.thisUnit = null;

		IsReLoadSkill = true;
	}

	protected override void OnSkillDestroy ()
	{
		base.OnSkillDestroy ();

		if (ia != null)
			ia.Delete ();
	}




}
