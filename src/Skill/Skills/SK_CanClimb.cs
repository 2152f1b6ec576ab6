/*
 * Terrain skill that only carries an Info-annotated flag, useIWM, with no behavior of its own.
 */
using UnityEngine;

/// <summary>
/// 可攀爬
/// </summary>
[SkillInfo(Name = "可攀爬")]
public class SK_CanClimb : TerrainSkill {
	[Info(Name = "使用IW模式")]
	public bool useIWM = false;

}
