using UnityEngine;

[SkillInfo(Name = "碰撞伤害", AffectTargetType = "Player,Destructable", TargetType = SkillData.TargetType.PlayerUnit)]
public class SK_CollisionDamage : Skill
{
    [Info(Name = "伤害值")]
    public float damage = 1;

    protected override void OnInit()
    {
        base.OnInit();

        canSetEnabled = false;
    }

    public override void OnEnter_Unit(Unit targetUnit)
    {
        base.OnEnter_Unit(targetUnit);

        Damage(targetUnit);
    }

    private void Damage(Unit unit)
    {
        if (TargetDetection(unit))
        {
            unit.Damage(damage);
        }
    }
}
