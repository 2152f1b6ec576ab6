/*
 * Binds one configurable control key and runs separate action lists when a press starts, while it
 * is held, and when it ends. Unit.thisUnit is set to the owner only during each run.
 */
using UnityEngine;

[SkillInfo (Name = "自定义技能(按键)")]
public class CustomSkill_Key : Skill {

	[Info (Name = "按键")] 
	public ControlKey ck;

	[Info (Name = "按下开始动作")] 
	public ActionDataArray startAda;

	[Info (Name = "按下中动作")] 
	public ActionDataArray ada;

	[Info (Name = "按下结束动作")] 
	public ActionDataArray endAda;




	protected override void SetControlKey ()
	{
		base.SetControlKey ();

		// ck is registered in addition to whatever keys the base adds.
		AddControlKey (ck);
	}


	public override void KeyInputStart ()
	{
		if (startAda != null) {
			Unit.thisUnit = unit;
			startAda.Run ();
			Unit.thisUnit = null;
		}
	}

	public override void KeyInput ()
	{
		if (ada != null) {
			Unit.thisUnit = unit;
			ada.Run ();
			Unit.thisUnit = null;
		}
	}

	public override void KeyInputEnd ()
	{
		if (endAda != null) {
			Unit.thisUnit = unit;
			endAda.Run ();
			Unit.thisUnit = null;
		}
	}






}
