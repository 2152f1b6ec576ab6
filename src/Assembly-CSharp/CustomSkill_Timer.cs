/*
 * Runs an action list on a countdown advanced in OnUpdate, with an optional different first delay
 * and an optional cap on runs.
 */
using UnityEngine;

[SkillInfo (Name = "自定义技能(计时器)")]
public class CustomSkill_Timer : Skill {

	[Info (Name = "第一次运行间隔")] 
	public float initRunCD = -1;

	[Info (Name = "运行间隔")] 
	public float runCD = 2;

	[Info (Name = "最大运行次数")] 
	public int runMaxCount = -1;

	[Info (Name = "运行动作")] 
	public ActionDataArray ada;



	float runCD_;
	int runCount;

	protected override void OnInit ()
	{
		base.OnInit ();

		// A negative initRunCD makes the first run wait a full runCD. Zero becomes 0.01 so the
		// positive-countdown guard still passes and the immediate OnUpdate can run at once.
		if (initRunCD >= 0) {

			if (initRunCD == 0)
				runCD_ = 0.01f;
			else
				runCD_ = initRunCD;


			OnUpdate ();

		} else {

			runCD_ = runCD;

		}
	}

	public override void OnUpdate ()
	{
		base.OnUpdate ();

		if (runCD_ > 0) {

			runCD_ -= Time.deltaTime;

			if (runCD_ <= 0) {

				if (runMaxCount < 0 || runCount < runMaxCount) {

					// Once the cap is reached, runCD_ stays at or below zero, so the countdown
					// stops for good.
					runCD_ = runCD;


					Unit.thisUnit = unit;

					if (ada != null)
						ada.Run ();

					Unit.thisUnit = null;

					runCount++;

					IsReLoadSkill = true;

				}
			}
		}
	}

	protected override void OnSkillDestroy ()
	{
		base.OnSkillDestroy ();

		if (ada != null)
			ada.Delete ();
	}




}
