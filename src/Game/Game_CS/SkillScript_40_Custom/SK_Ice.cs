using UnityEngine;

/// <summary>
/// 冰
/// </summary>
[SkillInfo(Name = "冰")]
public class SK_Ice : Skill
{
}
