/*
 * At start, links this unit to the target unit as consecutive path nodes: it adds PathNode
 * components to either object where missing, then sets this node's Next and the target's Last.
 * Chains of these skills build the routes that SK_PathMove follows.
 */
using UnityEngine;

[SkillInfo(Name = "路径节点")]
public class SK_PathNode : Skill, IPointing
{
    [Info(Name = "目标")]
    public Unit target;

    public void OnPointing(Unit unit)
    {
        target = unit;
    }

    protected override void OnStart()
    {
        base.OnStart();

        if (target)
        {
            PathNode last = gameObject.GetComponent<PathNode>();

            if (!last)
            {
                last = gameObject.AddComponent<PathNode>();
            }

            PathNode next = target.gameObject.GetComponent<PathNode>();

            if (!next)
            {
                next = target.gameObject.AddComponent<PathNode>();
            }

            // Links are overwritten, so a second skill pointing at the same target replaces that
            // target's Last.
            last.Next = next;
            next.Last = last;
        }
    }
}
