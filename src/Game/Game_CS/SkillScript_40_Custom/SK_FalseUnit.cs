/*
 * Acts as a pass-through unit that turns translucent while any Player-type unit is inside it and
 * opaque when the last one leaves. With permanentDisplay, once made translucent it stays that way.
 * Each Show call in an official level adds 1 to the Hide achievement value.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 虚假单位
/// </summary>
[SkillInfo(Name = "虚假单位")]
public class SK_FalseUnit : Skill
{
	/// <summary>
	/// 永久显示
	/// </summary>
	[Info(Name="永久显示")]
	public bool permanentDisplay = false;

	/// <summary>
	/// 目标类型
	/// </summary>
	private string targetType = "Player";
	
	/// <summary>
	/// 目标单位列表
	/// </summary>
	List<Unit> targetUnitList = new List<Unit>();

	/// <summary>
	/// 透明度
	/// </summary>
	[Info(Name="透明度")]
	public float alpha = 0.2f;

	protected override void OnInit ()
	{
		base.OnInit ();
		if (c2d) {
			// Turning the collider into a trigger lets units pass through while enter and exit
			// still fire.
			c2d.isTrigger = true;
		}
		unit.SetSortingOrder (2);
	}

	public override void OnEnter_Unit (Unit targetUnit)
	{
		base.OnEnter_Unit (targetUnit);
		if (TargetDetection (targetUnit,targetType) && !targetUnitList.Contains(targetUnit)) {
			targetUnitList.Add (targetUnit);
		}
		if (targetUnitList.Count >= 1) {
			// Show runs on every entry while at least one target is listed, even entries by
			// non-target units, so the achievement value grows with each call.
			Show();
		}
	}

	public void Show()
	{
		// Color is set to white with the configured alpha, so any earlier tint is replaced.
		unit.SetColor(new Color(1f,1f,1f,alpha),true);
		if (Game.IsOfficialLevel()) {
			AchievementSystem.GetInstance ().AddValue ("Hide", 1);
		}
	}

	public void Hide()
	{
		unit.SetColor(new Color(1f,1f,1f,1f),true);
	}

	public override void OnExit_Unit (Unit targetUnit)
	{
		base.OnEnter_Unit (targetUnit);
		if (targetUnitList.Contains(targetUnit)) {
			targetUnitList.Remove (targetUnit);
		}
        if (permanentDisplay)
        {
            // Exits still leave the list, but with permanentDisplay the unit never goes back to
            // opaque.
            return;
        }
		if (targetUnitList.Count <= 0) {
			Hide();
		}
	}
}
