/*
 * Gives a role unit hit points, death handling, skill input and four contact probes. On start it
 * places probe transforms at the sprite's top, bottom, left and right edges unless some are
 * already assigned. Each physics step casts a small circle at each probe and writes the result
 * into CollideInfo, whose indices 0 to 3 mean up, down, left and right. CollideInfo raises
 * E_OnCollisionDown only when the down probe goes from clear to touching, and subscribers use this
 * to detect landing.
 */
using UnityEngine;

public class RoleUnit : MovingUnit {
    [System.Serializable]
    public class CollideInfo
    {
        public delegate void OnCollisionWall();
        public event OnCollisionWall E_OnCollisionDown;

        public bool collideDown;
        public bool collideUp;
        public bool collideLeft;
        public bool collideRight;

        public Unit[] CollisionUnit = new Unit[4];

        public void SetCollide(int index, bool value, Collider2D c2d = null)
        {
            if (index == 0)
            {
                collideUp = value;
            }
            else if (index == 1)
            {
                //人从半空中落下 碰撞到地面时 发出事件
                if (value && !collideDown && E_OnCollisionDown != null)
                {
                    E_OnCollisionDown();
                }
                collideDown = value;
            }
            else if (index == 2)
            {
                collideLeft = value;
            }
            else if (index == 3)
            {
                collideRight = value;
            }

            // With no collider the stored unit is cleared; otherwise it is the first Unit found on
            // the collider or its parents, which can be null.
            if (c2d)
            {
                CollisionUnit[index] = c2d.GetComponentInParent<Unit>();
            }
            else
            {
                CollisionUnit[index] = null;
            }
        }
        public bool GetCollide(int index)
        {
            if (index == 0)
            {
                return collideUp;
            }
            else if (index == 1)
            {
                return collideDown;
            }
            else if (index == 2)
            {
                return collideLeft;
            }
            else if (index == 3)
            {
                return collideRight;
            }
            // Indices outside 0 to 3 report no contact.
            return false;
        }
    }
	Vector2 moveValue;
    public float moveSpeed = 3;

    float maxHp;
    float hp;
    float mp;

    public Transform[] collideTransform;

    public RoleUnitBehavior rub = new RoleUnitBehavior();

    public RoleUnit.CollideInfo ci = new RoleUnit.CollideInfo();

    public Vector2 MoveValue
    {
        get { return moveValue; }
        set { moveValue = value; }
    }
    public float MoveSpeed
    {
        get { return moveSpeed; }
        set { moveSpeed = value; }
    }
    public void Hurt(float value)
	{
        hp -= value;
        // Zero or below kills, so damage equal to the remaining hp is lethal.
        if (hp <= 0)
        {
            Kill();
        }
	}

    protected override void OnDeath()
    {
        // Spawns the death effect at the current position and adds one to the "Death" resource.
        PrefabManager.CreatePrefab("SE_Death", transform.position, 3f);
        GameResourceManager.AddResource("Death", 1);
    }
    protected override void OnRevive()
    {
    }
    protected override void OnStart()
    {
        base.OnStart();
        // Probes are created only when none are assigned, and an assigned array must keep the up,
        // down, left, right order. A sprite of world size 1 by 2 gives local positions (0,1),
        // (0,-1), (-0.5,0) and (0.5,0).
        if (collideTransform == null || collideTransform.Length <= 0)
        {
            collideTransform = new Transform[4];
            collideTransform[0] = CreateCollideTransform("Up", new Vector3(0, us.GetSpriteWorldSize().y * 0.5f, 0));
            collideTransform[1] = CreateCollideTransform("Down", new Vector3(0, -us.GetSpriteWorldSize().y * 0.5f, 0));
            collideTransform[2] = CreateCollideTransform("Left", new Vector3(-us.GetSpriteWorldSize().x * 0.5f, 0, 0));
            collideTransform[3] = CreateCollideTransform("Right", new Vector3(us.GetSpriteWorldSize().x * 0.5f, 0, 0));
        }
    }
    Transform CreateCollideTransform(string name, Vector3 pos)
    {
        Transform t = new GameObject(name).GetComponent<Transform>();
        t.SetParent(transform);
        t.localPosition = Vector3.zero + pos;
        return t;
    }

    void CollideCheck()
    {
        for (int i = 0; i < collideTransform.Length; i++)
        {
            // With a zero direction the cast only finds what overlaps a 0.1 radius circle at the
            // probe.
            RaycastHit2D[] hitArray = Physics2D.CircleCastAll(collideTransform[i].transform.position, 0.1f, Vector2.zero);

            bool collide = false;
            Collider2D c2d = null;
            for (int j = 0; j < hitArray.Length; j++)
            {
                // The unit's own collider and triggers are ignored, and the first other hit wins.
                if (hitArray[j].collider != us.c2d && hitArray[j].collider.isTrigger == false)
                {
                    c2d = hitArray[j].collider;
                    collide = true;
                    break;
                }
            }
            if (collide)
            {
                ci.SetCollide(i, true, c2d);
            }
            else
            {
                ci.SetCollide(i, false);
            }
        }
    }
    protected override void OnUpdate()
    {
        base.OnUpdate();

    }

    protected override void OnFixedUpdate()
    {
        base.OnFixedUpdate();

        CollideCheck();
    }

    void RoleUnitBehavior()
    {
        // Behavior runs only when one is assigned and the unit is not dead.
        if (rub != null && isDeath == false)
        {
            rub.Run(this);
        }
    }

    public override void OnPlayerInput(ControlKey ck, int type)
    {
        // Type 0 starts, 1 uses and 2 ends the skill bound to the key; an empty skill list or an
        // unbound key does nothing.
        if (skillList.Count <= 0)
        {
            return;
        }
        Skill skill = GetSkill(ck);
        if (skill == null)
        {
            return;
        }

        if (type == 0)
        {
            UseSkillStart(skill);
        }
        else if (type == 1)
        {
            UseSkill(skill);
        }
        else if (type == 2)
        {
            UseSkillEnd(skill);
        }
    }


    bool isDeath;
}
