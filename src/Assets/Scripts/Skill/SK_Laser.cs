/*
 * Fires a laser from the unit's left edge every cd seconds. Shoot spawns a "Laser_" unit parented
 * to the emitter that expires after duration. SetLaser runs every physics step and stretches the
 * beam to the first eligible hit along -transform.right. The beam charges over laserDamageTime and
 * stays thin and faint, with no collision, until the charge reaches 1.
 */
using UnityEngine;

[SkillInfo(Name = "激光器", TargetType = SkillData.TargetType.NonPlayerUnit, AffectTargetType = "Obstacle")]
public class SK_Laser : Skill
{
    [Info(Name = "冷却时间")]
    public float cd = 4;
    [Info(Name = "激光蓄力时间")]
    public float laserDamageTime = 1.5f;
    [Info(Name = "激光持续时间")]
    public float duration = 2.5f;

    private UnitData laserUD;
    private float cd_;
    private Unit laser;
    private Vector2 initLaserSize;
    private float laserDamageTime_;

    protected override void OnInit()
    {
        base.OnInit();

        this.laserUD = GameData.GetInstance().uda.GetUnitData("Laser_");
    }

    private void SetLaser()
    {
        if (this.laser == null)
            return;

        Vector2 pos = this.unit.GetPos_Pivot(new Vector2(-1, 0));;

        RaycastHit2D[] rs = Physics2D.RaycastAll(pos, -transform.right);

        RaycastHit2D result = new RaycastHit2D();
        for(int i = 0; i < rs.Length;i++)
        {
            // Hits on uc or on this object's children, and units rejected by TargetDetection, do
            // not stop the beam.
            if (this.uc && (rs[i].transform == this.uc.transform || rs[i].transform.IsChildOf(this.transform)))
                continue;

            Unit rsu = rs[i].transform.GetComponentInParent<Unit>();
            if(rsu)
            {
                if (this.TargetDetection(rsu) == false)
                    continue;
            }

            result = rs[i];
            break;
        }
        
        if(this.laserDamageTime_ < 1 && this.laserDamageTime > 0)
        {
            // The charge rises by fixedDeltaTime / laserDamageTime per step; with 1.5 s and a 0.02
            // s step that is about 0.0133, so it reaches 1 after about 75 steps.
            this.laserDamageTime_ += Time.fixedDeltaTime / this.laserDamageTime;
        } 

        float scale = this.laserDamageTime_;
        // While charging, the beam uses a fixed 0.25, giving alpha 0.625 and a quarter of the
        // initial height; at full charge it gets alpha 1 and full height.
        if (scale < 1)
            scale = 0.25f;

        this.laser.SetAlpha(Mathf.Lerp(0.5f, 1, scale), false);

        // With no eligible hit, the beam length is 100.
        if (!result)
            result.distance = 100;

        this.laser.SetSize_Pivot(new Vector2(result.distance, Mathf.Lerp(0, this.initLaserSize.y, scale)), new Vector2(1, 0));

        if (this.laserDamageTime_ >= 1)
            this.laser.SetCollisionEnabled(true);
        else
            this.laser.SetCollisionEnabled(false);
    }

    public override void OnFixedUpdate()
    {
        base.OnFixedUpdate();

        // A cd of zero or less disables automatic firing.
        if (cd > 0)
        {
            cd_ += Time.fixedDeltaTime;
            if(cd_ >= cd)
            {
                this.Shoot();
                this.cd_ = 0;
            }
        }

        SetLaser();
    }

    private void Shoot()
    {
        Vector2 pos = this.unit.GetPos_Pivot(new Vector2(-1, 0));

        if (laserUD != null)
        {
            laser = Unit.Create(laserUD);
            laser.SetPos_Pivot(pos, new Vector2(1, 0));
            laser.SetRotate_Pivot(this.unit.GetRotate(), new Vector2(1, 0));
            laser.SetParent(this.unit);
            laser.Delete_I(this.duration);
            this.laserDamageTime_ = 0;
            // The initial size is captured before the first SetLaser shrinks the beam; it is the
            // full height that later steps lerp toward.
            initLaserSize = laser.GetSize(true);


            SetLaser();
        }
    }
}
