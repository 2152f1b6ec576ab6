using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 技能_范围感应(可禁用,每帧调用)
/// </summary>
public class RangeInductiveSkill : Skill
{
    private CircleCollider2D ic;

    private List<Unit> targetList = new List<Unit>();

    [Info(Name = "触发范围")]
    public float range = 6;
    [Info(Name = "触发目标")]
    public string inductiveTarget = "Player";
    public string collisionTarget = "Obstacle";

    public Unit CurrentTarget
    {
        get
        {
            if(targetList.Count > 0)
            {
                return targetList[0];
            }

            return null;
        }
    }

    protected override void OnInit()
    {
        base.OnInit();

        if (!ic)
        {
            ic = unit.gameObject.AddComponent<CircleCollider2D>();
            ic.isTrigger = true;
        }

        SetRange(range);
    }

    public void SetRange(float range)
    {
        this.range = range;
        ic.radius = range;
    }

    private bool Linecast(Unit target)
    {
        RaycastHit2D[] hits = Physics2D.LinecastAll(unit.GetPos(), target.GetPos());
        for(int i = 0; i < hits.Length; i++)
        {
            if(hits[i].collider != ic)
            {
                Unit u = hits[i].collider.GetComponentInParent<Unit>();
                if(u && TargetDetection(u, collisionTarget))
                {
                    return false;
                }
            }
        }

        return true;
    }

    private void OnTriggerEnter2D(Collider2D c2d)
    {
        Unit t = Unit.Get(c2d.gameObject);
        if (t && TargetDetection(t, inductiveTarget) && !targetList.Contains(t))
        {
            targetList.Add(t);
        }
    }

    private void OnTriggerExit2D(Collider2D c2d)
    {
        Unit t = Unit.Get(c2d.gameObject);
        if (t && targetList.Contains(t))
        {
            targetList.Remove(t);
        }
    }
}
