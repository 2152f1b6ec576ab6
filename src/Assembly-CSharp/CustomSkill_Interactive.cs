/*
 * Runs an action list when a unit that passes TargetDetection interacts with the owner. irc caps
 * the runs: zero disables them and a negative value means no cap.
 */
using UnityEngine;

[SkillInfo (Name = "自定义技能(交互)")]
public class CustomSkill_Interactive : InteractiveSkill {

	[Info (Name = "交互运行动作")] 
	public ActionDataArray ia;

	[Info (Name = "最大运行次数")] 
	public int irc = 1;

	int circ;




	public override string GetPromptText ()
	{
		return "@按下 [<O>] 键进行交互";
	}

	public override void OnInteraction (Unit target)
	{
		base.OnInteraction (target);


		if (TargetDetection (target)) {
			Unit.triggerUnit = target;
			Unit.thisUnit = unit;


			if (irc != 0) {

				if (irc > 0 && circ >= irc) {

					return;
				}

				circ++;


				if (ia != null)
					ia.Run ();

				Unit.triggerUnit = null;
				Unit.thisUnit = null;



				// With irc 1, the first run makes circ 1, which meets the cap and switches
				// interaction off.
				if (irc > 0 && circ >= irc) {
					
					CanInteractive = false;
				}

				IsReLoadSkill = true;
				
				
			}



		}
	}

	protected override void OnSkillDestroy ()
	{
		base.OnSkillDestroy ();

		if (ia != null)
			ia.Delete ();
	}






}
