using UnityEngine;

/// <summary>
/// 感应技能
/// </summary>
[SkillInfo(Name = "自定义技能(线性感应)")]
public class InductiveSkill : Skill
{
    protected Vector2 inductiveDir;

    [Info(Name = "感应角度")]
    public float angle;
    [Info(Name = "不计算旋转")]
    public bool NCR;


    [Info(Name = "无视障碍")]
    public bool ignoreObstacles;
    [Info(Name = "运行动作")]
    public ActionDataArray ada;
    [Info(Name = "阻断目标类型")]
    public string collisionType = "Obstacle";
    [Info(Name = "感应目标类型")]
    public string targetType = "Player";
    [Info(Name = "感应范围")]
    public float range = 0.5f;
    [Info(Name = "最大距离")]
    public float maxDis = 100;

    private InductiveInfo ii = new InductiveInfo();
    private bool isActive = true;

    protected override void OnInit()
    {
        base.OnInit();

        inductiveDir = Tool.AngleToVector_New(angle);
    }

    public void SetActive(bool be)
    {
        isActive = be;
    }

    protected Vector2 CDirection(Vector2 dir)
    {
        if(NCR)
        {
            return dir;
        }

        return transform.TransformDirection(dir);
    }

    private float CAngle(float angle)
    {
        if(NCR)
        {
            return angle;
        }

        return angle + unit.GetRotate();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        if (!isActive)
        {
            return;
        }

        Vector2 pos = unit.GetPos();

        RaycastHit2D[] hit;
        if(range <= 0)
        {
            hit = Physics2D.RaycastAll(pos, CDirection(inductiveDir), maxDis);
        }
        else
        {
            hit = Physics2D.BoxCastAll(pos + CDirection(inductiveDir) * maxDis * 0.5f, 
                new Vector2(range, maxDis), CAngle(angle), Vector2.zero);
        }

        ii.target = null;
        for (int i = 0; i < hit.Length; i++)
        {
            if (uc == null || 
                (hit[i].transform != uc.transform && 
                hit[i].transform.IsChildOf(transform) == false))
            {
                Unit t = hit[i].transform.GetComponentInParent<Unit>();
                if (t != null && TargetDetection(t, targetType))
                {
                    ii.target = t;
                    ii.hit = hit[i];
                    break;
                }
            }
        }

        if (ii.target != null)
        {
            hit = Physics2D.RaycastAll(pos, CDirection(inductiveDir),
                Vector2.Distance(pos, ii.target.GetPos()));

            for (int i = 0; i < hit.Length; i++)
            {
                if (uc == null ||
                    (hit[i].transform != uc.transform &&
                    hit[i].transform.IsChildOf(transform) == false))
                {
                    Unit t = hit[i].transform.GetComponentInParent<Unit>();
                    if (t != null && TargetDetection(t, collisionType))
                    {
                        return;
                    }
                }
            }

            OnInductive(ii);
            SetActive(false);
        }
    }

    protected virtual void OnInductive(InductiveInfo ii)
    {
        if (ada != null)
        {
            Unit.triggerUnit = ii.target;
            Unit.targetUnit = ii.target;
            Unit.thisUnit = unit;
            ada.Run();
            Unit.triggerUnit = null;
            Unit.targetUnit = null;
            Unit.thisUnit = null;

            IsReLoadSkill = true;
        }
    }
}
