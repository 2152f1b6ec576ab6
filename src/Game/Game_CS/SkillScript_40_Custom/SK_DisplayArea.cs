/*
 * Tracks the target units inside this area. The area is registered with GameCamera when a new one
 * enters and removed once the list is empty. IsContainAllPlayer reports whether every living
 * player is inside.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 显示区域
/// </summary>
[SkillInfo(Name = "显示区域", AffectTargetType = "LocalPlayer")]
public class SK_DisplayArea : Skill
{
	/// <summary>
	/// 进入单位列表
	/// </summary>
	private List<Unit> enterUnitList = new List<Unit>();

	public bool IsContainAllPlayer()
	{
		// Living players are the total minus Game.deathPlayerCount. With 3 players and 1 dead,
		// this is true once 2 units are listed.
		if (enterUnitList.Count >= PlayerManager.GetPlayerCount() - Game.deathPlayerCount) {
			return true;
		}
		return false;
	}

	public override void OnEnter_Unit (Unit targetUnit)
	{
		base.OnEnter_Unit (targetUnit);
		if (!TargetDetection (targetUnit)) {
			return;
		}
		if (!enterUnitList.Contains (targetUnit)) {
			enterUnitList.Add (targetUnit);
			// Registration repeats for every new unit entering, not only the first.
			GameCamera.GetInstance ().AddDisplayAreaSK (this);
		} else {
			return;
		}
	}
	
	public override void OnExit_Unit (Unit targetUnit)
	{
		base.OnExit_Unit (targetUnit);
		if (enterUnitList.Contains (targetUnit)) {
			enterUnitList.Remove (targetUnit);
			// The area is unregistered only after its last listed unit exits.
			if (enterUnitList.Count <= 0) {
				GameCamera.GetInstance ().RemoveDisplayAreaSK (this);
			}
		}
	}
}
