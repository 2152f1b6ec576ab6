/*
 * Holds two editable target-type strings, a trigger type and an influence type, and has no
 * behaviour of its own.
 */
using UnityEngine;

[SkillInfo(Name = "单位活跃区域")]
public class SK_UnitActiveRegion : Skill
{
	[Info(Name = "触发目标类型")] public string triggerTargetType = "Player";
	[Info(Name = "影响目标类型")] public string influenceTargetType = "InitUnit,!Special";
}
