using UnityEngine;

/// <summary>
/// 发射子弹(物品技能)
/// </summary>
[SkillInfo(Name = "发射子弹(物品技能)")]
public class SK_BulletLaunch : Skill {

    private UnitData unitData_;

    [Info(Name = "发射延时")]
    public float launchDelay;
    public float launchDelay_;

    [Info(Name = "单位角度偏移")]
    public float unitAngleOffset;

    [Info(Name = "单位类型", SetType = typeof(UnitData))]
    public string unitData = "PlayerBullet";
    [Info(Name = "发射中心偏移")]
    public Vector2 launchPivotOffset = new Vector2(1, -0.25f);
    [Info(Name = "发射角度偏移")]
    public float launchAngleOffset = 90;
    [Info(Name = "单位移动速度")]
    public float unitMoveSpeed = 8;
    [Info(Name = "子弹最大存在时间")]
    public float unitET = -1;

    public override void OnRun()
    {
        base.OnRun();

        Unit unit = Unit.triggerUnit;

        if (unit != null)
        {
            if (unitData_ == null)
            {
                unitData_ = GameData.GetInstance().uda.GetUnitData(unitData);
            }

            if (unitData_ != null)
            {
                Vector2 pos = unit.GetPos_Pivot(new Vector2(launchPivotOffset.x * unit.GetDirection().x, launchPivotOffset.y));
                Unit bullet = Unit.Create(unitData_, pos);
                bullet.SetAssUnit(unit);
                bullet.SetDepth(unit.GetDepth() + 0.01f);
                bullet.SetRotate((unit.GetRotate() + launchAngleOffset + unitAngleOffset) * unit.GetDirection().x);
                bullet.LastsMove_SpeedDir(unitMoveSpeed, pos + unit.GetDirection());

                if(unitET > 0)
                {
                    bullet.Delete_I(unitET);
                }

                MusicManager.CreateSound(MusicManager.Get("IW_Bullet"));
            }
        }
    }
}
