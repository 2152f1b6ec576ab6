/*
 * When a unit enters, checks the trigger limit and target detection, then passes the configured
 * key and key type to that unit's OnPlayerInput through a zero-frame timer.
 */
using UnityEngine;

/// <summary>
/// 碰撞交互
/// </summary>
[SkillInfo(Name = "碰撞交互", AffectTargetType = "Player")]
public class SK_CollisionInteraction : Skill
{
	/// <summary>
	/// 按键
	/// </summary>
	[Info(Name = "按键")]
	public ControlKey ck = ControlKey.Interaction;

	/// <summary>
	/// 按键类型
	/// </summary>
	[Info(Name="按键类型")]
	public int ckType;

	/// <summary>
	/// 可触发次数
	/// </summary>
	[Info(Name="触发次数")]
	public int count = 1;
	private int count_;

	public override void OnEnter_Unit (Unit targetUnit)
	{
		// A count of zero or less means there is no limit.
		if (count > 0 && count_ >= count) {
			return;
		}
		if (!TargetDetection (targetUnit)) {
			return;
		}
		count_++;
		base.OnEnter_Unit (targetUnit);
		// The timer callback reads this field, so a later entry overwrites the unit it will act
		// on.
		interactionUnit = targetUnit;
		Timer.Create_DelayFrame (RunInteraction, 0);
	}

	private Unit interactionUnit;
	private void RunInteraction()
	{
		interactionUnit.OnPlayerInput (ck,ckType);
	}
}
