/*
 * Deactivates the unit's game object as soon as the skill initializes.
 */
using UnityEngine;

//初始隐藏对象
[SkillInfo(Name = "初始隐藏")]
public class SK_InitialHiding : Skill
{
    protected override void OnInit()
    {
        unit.gameObject.SetActive(false);
    }
}
