using UnityEngine;

[SkillInfo(Name = "重置死亡")]
public class SK_ReDeath : Skill
{
    public override void OnReGame()
    {
        base.OnReGame();

        unit.Kill();
    }
}
