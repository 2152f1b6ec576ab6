/*
 * Contact skill that accepts a contact only when its collision direction is Up.
 */
using UnityEngine;

/// <summary>
/// 地形技能
/// </summary>
public class TerrainSkill : ContactSkill {

	public override bool ContactCondition (UnitCollider.CollisionInfo ci)
	{
		if(ci.cd == UnitCollider.CollisionInfo.CollisionDirection.Up)
		{
			return true;
		}
		return false;
	}
}
