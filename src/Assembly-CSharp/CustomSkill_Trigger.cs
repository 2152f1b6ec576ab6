/*
 * Registers an event/condition/action trigger at start. It is closed after maxRunCount run starts,
 * never by count when maxRunCount is zero or less, and always when the skill is destroyed.
 */
using UnityEngine;

[SkillInfo (Name = "自定义技能(触发器)")]
public class CustomSkill_Trigger : Skill {
	
	[Info (Name = "事件")] 
	public EventDataArray eda;

	[Info (Name = "条件")] 
	public ConditionDataArray cda;

	[Info (Name = "动作")] 
	public ActionDataArray ada;

	[Info (Name = "最大运行次数")] 
	public int maxRunCount = 1;


	TriggerData td;

	protected override void OnStart ()
	{
		base.OnStart ();

		if (eda != null && ada != null) {
			Unit.thisUnit = unit;
			td = TriggerData.RegisterTrigger (eda, cda, ada);
			// Hooked as the trigger's run-start callback, which counts runs and sets Unit.thisUnit
			// to the owner.
			td.De_OnRunStart = OnRunStart;
		}
	}

	int crc;

	void OnRunStart ()
	{
		Unit.thisUnit = unit;

		if (maxRunCount > 0 && td != null) {
			crc++;
			if (crc >= maxRunCount)
				td.Close ();
		}

	}

	protected override void OnSkillDestroy ()
	{
		base.OnSkillDestroy ();

		if (td != null)
			td.Close ();
	}




}
