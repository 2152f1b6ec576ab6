/*
 * Unit backed by a Rigidbody2D that keeps a list of the units it currently touches and caps force
 * applications per fixed step. Collision and trigger enter and exit events from us feed one list
 * with no duplicates. On disable, it asks each touching MovingUnit to drop it, then clears its own
 * list. AddForce counts applications, and the counter is reset after each base fixed update.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 可移动的单位
/// </summary>
public class MovingUnit : Unit
{
    public Rigidbody2D r2d;

    int addForceNumber;

    public List<Unit> collisionUnitList = new List<Unit>();
    protected override void OnAwake()
    {
        r2d = GetComponent<Rigidbody2D>();
        // Drag and frozen rotation are set only on a body added here; an existing Rigidbody2D
        // keeps its own settings.
        if (!r2d)
        {
            r2d = gameObject.AddComponent<Rigidbody2D>();
            r2d.drag = 1;
            r2d.freezeRotation = true;
        }
    }
    protected override void OnStart()
    {
        base.OnStart();

        us.E_OnCollisionUnitEnter += OnCollisionUnitEnter;
        us.E_OnCollisionUnitExit += OnCollisionUnitExit;

        // Triggers share the collision handlers, so a unit that both collides and triggers is
        // listed once.
        us.E_OnTriggerUnitEnter += OnCollisionUnitEnter;
        us.E_OnTriggerUnitExit += OnCollisionUnitExit;
    }
    protected override void OnCreateEnd()
    {
        base.OnCreateEnd();

        // Rigidbody settings from ud are applied only when present; otherwise the body keeps its
        // current values.
        if (ud != null && ud.rigidbodyData != null)
        {
            r2d.gravityScale = ud.rigidbodyData.gravity;
            r2d.bodyType = ud.rigidbodyData.type;
        }
    }
    private void OnEnable()
    {
        collisionUnitList.Clear();
    }
    private void OnDisable()
    {
        // Entries that are not MovingUnit are skipped, since only MovingUnit has the exit handler
        // to call.
        for (int i = 0;i < collisionUnitList.Count;i++)
        {
            if(collisionUnitList[i] as MovingUnit)
            {
                ((MovingUnit)collisionUnitList[i]).OnCollisionUnitExit(this);
            }
        }
        collisionUnitList.Clear();
    }
    void OnCollisionUnitEnter(Unit unit)
    {
        if(!collisionUnitList.Contains(unit))
        {
            collisionUnitList.Add(unit);
        }
    }
    void OnCollisionUnitExit(Unit unit)
    {
        if(collisionUnitList.Contains(unit))
        {
            collisionUnitList.Remove(unit);
        }
    }
    public virtual void ClearForce(bool x = true,bool y = true)
    {
        if (x)
        {
            r2d.velocity = new Vector2(0, r2d.velocity.y);
        }
        if (y)
        {
            r2d.velocity = new Vector2(r2d.velocity.x, 0);
        }
    }


    /// <summary>
    /// The check is &lt;=, so maxForceNumber n allows n+1 calls per step; the default 0 allows one.
    /// With max 2, the first three calls apply and the fourth is ignored.
    /// </summary>
    public void AddForce(Vector2 force, int maxForceNumber = 0)
    {

        if (addForceNumber <= maxForceNumber)
        {
            r2d.AddForce(force);

            addForceNumber++;
        }
    }
    protected override void OnFixedUpdate()
    {
        base.OnFixedUpdate();
        // Reset after the base update so the next step's AddForce calls start counting from zero.
        addForceNumber = 0;
    }
    public void ClearVelocity()
    {
        this.ClearVelocityX();
        this.ClearVelocityY();
    }
    public void ClearVelocityX()
    {
        r2d.velocity = new Vector2(0, r2d.velocity.y);
    }
    public void ClearVelocityY()
    {
        r2d.velocity = new Vector2(r2d.velocity.x, 0);
    }
} 
