/*
 * Moves the unit along chained PathNode links at a constant speed, snapping onto each node when it
 * is within one step and then picking the next node. The first node comes from initNodeUnit or,
 * failing that, from a PathNode on an object hit by a zero-direction cast of uc.c2d at start. With
 * isCollisionRun, movement waits until a matching unit lands on top; those units are tracked in
 * list, and when useFT is on, floating text shows the remaining distance to the next node. At
 * chain ends the direction reverses if loop is set and otherwise movement stops; OnReGame resets
 * position, node and direction when no tracked unit remains.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[SkillInfo(Name = "路径移动")]
public class SK_PathMove : Skill, IPointing
{
    [Info(Name = "初始路径节点")]
    public Unit initNodeUnit;
    public PathNode currentNode;
    [Info(Name = "移动速度")]
    public float speed = 1.5f;
    [Info(Name = "是否循环")]
    public bool loop = true;
    [Info(Name = "循环回原点停止")]
    public bool loopEndStop = false;
    [Info(Name = "是否触碰运行")]
    public bool isCollisionRun = false;
    [Info(Name = "触碰运行允许单位")]
    public string collisionTargetType = "Player";
    [Info(Name = "使用反向移动")]
    public bool useReverseMove = false;

    [Info(Name = "使用漂浮文字")]
    public bool useFT = true;
    [Info(Name = "漂浮文字位置")]
    public Vector2 ftPos = new Vector2(0, -1);
    [Info(Name = "漂浮文字偏移")]
    public Vector2 ftOffset = new Vector2(0, .25f);

    [Info(Name = "玩家复活后重置")]
    public bool autoRe = true;

    private Vector2 initPos;
    private bool isRun = true;
    /// <summary>
    /// The first node the unit heads to, one step after the start node; it is the reset target and
    /// the stop point for loopEndStop.
    /// </summary>
    private PathNode reInitNode;
    private bool initUseReverseMove = false;
    private UI_FloatingText ft;

    List<Unit> list = new List<Unit>();

    public void OnPointing(Unit unit)
    {
        initNodeUnit = unit;
    }

    protected override void OnStart_()
    {
        initPos = unit.GetPos();
        initUseReverseMove = useReverseMove;

        if (isCollisionRun)
        {
            isRun = false;
        }

        // Kinematic, so physics forces do not move the body while positions are set directly.
        if (r2d)
        {
            r2d.isKinematic = true;
        }

        if (initNodeUnit != null)
        {
            currentNode = initNodeUnit.GetComponent<PathNode>();

            if (currentNode != null)
            {
                SetInitNode(currentNode);
                return;
            }
        }

        // Takes up to 100 hits and uses the first whose object or one of its parents has a
        // PathNode.
        RaycastHit2D[] results = new RaycastHit2D[100];
        int count = uc.c2d.Raycast(Vector2.zero, results);

        for (int i = 0; i < count; i++)
        {
            currentNode = results[i].collider.gameObject.GetComponentInParent<PathNode>();

            if (currentNode != null)
            {
                SetInitNode(currentNode);
                break;
            }
        }
    }

    private void SetInitNode(PathNode pn)
    {
        if (pn == null)
            return;

        currentNode = pn;

        // The unit heads for the node after the start node, not the start node itself; starting on
        // A in A→B→C, it moves to B first.
        UpdateCurrentNode();

        reInitNode = currentNode;
    }

    public override void OnEnter_CollisionInfo(UnitCollider.CollisionInfo ci)
    {
        base.OnEnter_CollisionInfo(ci);

        // Movement starts only for a contact whose ci.cdv equals Vector2.up and whose unit matches
        // collisionTargetType.
        if (ci.cdv == Vector2.up && TargetDetection(ci.unit, collisionTargetType))
        {
            isRun = true;

            if (!list.Contains(ci.unit))
            {
                list.Add(ci.unit);
            }

            if (ft == null && useFT)
            {
                ft = UI_FloatingTextManager.CreateFloatingText(string.Empty, unit.transform);
                ft.SetOffset(unit.GetSize_Scale(ftPos) + ftOffset);
            }
        }
    }

    public override void OnExit_Unit(Unit targetUnit)
    {
        base.OnExit_Unit(targetUnit);

        if (list.Contains(targetUnit))
        {
            list.Remove(targetUnit);
        }

        // The text is deleted once the last tracked unit has left.
        if (list.Count <= 0 && ft)
        {
            ft.Delete();
        }
    }

    public override void OnReGame()
    {
        base.OnRevive();

        if (list.Count <= 0 && autoRe)
        {
            Re();
        }
    }

    private void Re()
    {
        unit.SetPos(initPos);
        // Restores the initial running state: running, unless the skill waits for contact.
        isRun = !isCollisionRun;
        currentNode = reInitNode;
        useReverseMove = initUseReverseMove;
    }

    public override void OnFixedUpdate_IC()
    {
        if (!isRun)
        {
            if (ft)
            {
                ft.Delete();
            }

            return;
        }

        base.OnFixedUpdate_IC();

        if (currentNode)
        {
            // The snap threshold is one fixed step of travel; for example, speed 1.5 at 0.02 s
            // gives 0.03 units.
            if (Vector2.Distance(unit.GetPos(), currentNode.GetPos()) <= speed * Time.fixedDeltaTime)
            {
                unit.SetPos(currentNode.GetPos());

                UpdateCurrentNode();

                // The check runs after the next node is chosen, so the unit stops at the node from
                // which reInitNode would be chosen again, such as back on A in a ring A→B→C→A.
                if (loopEndStop)
                {
                    if (currentNode == reInitNode)
                    {
                        isRun = false;
                    }
                }
            }
            else
            {
                unit.SetPos(Vector2.MoveTowards(transform.position, currentNode.GetPos(), speed * Time.deltaTime));

                if (ft)
                {
                    ft.SetText(Vector2.Distance(unit.GetPos(), currentNode.GetPos()).ToString("f0"));
                }
            }
        }
        else
        {
            if (ft)
            {
                ft.Delete();
            }
        }
    }

    /// <summary>
    /// Steps forward through Next or backward through Last. At a chain end with loop set, the
    /// direction flips and the other neighbour is taken, so going forward in A→B→C turns back to B
    /// at C; without loop, currentNode becomes null and movement stops.
    /// </summary>
    private void UpdateCurrentNode()
    {
        if (currentNode == null)
            return;

        if (useReverseMove)
        {
            PathNode next = currentNode.Last;

            if (next == null && loop)
            {
                useReverseMove = false;
                next = currentNode.Next;
            }

            currentNode = next;
        }
        else
        {
            PathNode next = currentNode.Next;

            if (next == null && loop)
            {
                useReverseMove = true;
                next = currentNode.Last;
            }

            currentNode = next;
        }
    }
}
