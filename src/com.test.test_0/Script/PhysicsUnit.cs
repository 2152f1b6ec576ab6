/*
 * Unit wrapping a Rigidbody2D with velocity and force helpers tagged with FunctionInfo names.
 * AddForce passes the force to the body and then raises E_OnAddForce with the same arguments.
 * MinAddForceTime is a countdown lowered by the fixed time step on each step while it is positive.
 * Death stops physics simulation unless isReviveKill is set, and revive turns simulation back on
 * with zero velocity.
 */
using UnityEngine;

//物理单位
public class PhysicsUnit : Unit
{
    public delegate void D_OnAddForce(Vector2 f, ForceMode2D fm);
    public event D_OnAddForce E_OnAddForce;
     
    public Rigidbody2D r2d;

    private float minAddForceTime;

    protected override void OnAwake()
    {
        r2d = GetComponent<Rigidbody2D>();
        if (!r2d)
        {
            // Drag and frozen rotation are set only when the body is added here.
            r2d = gameObject.AddComponent<Rigidbody2D>();
            r2d.drag = 1;
            r2d.freezeRotation = true;
        }
    }
    protected override void OnStart()
    {
        base.OnStart();

        pu = this;
    }
    protected override void OnCreateEnd()
    {
        base.OnCreateEnd();
         
        // Expects ud and its rigidbodyData to be set by the time creation ends.
        r2d.gravityScale = ud.rigidbodyData.gravity;
        r2d.bodyType = ud.rigidbodyData.type;
    }
    protected override void OnFixedUpdate()
    {
        base.OnFixedUpdate();

        // The countdown can end slightly below zero: with a 0.02 step, 0.05 becomes 0.03, then
        // 0.01, then -0.01, and then stops.
        if (minAddForceTime > 0)
        {
            minAddForceTime -= Time.fixedDeltaTime;
        }

    }
     

    public float MinAddForceTime
    {
        get { return minAddForceTime; }
        set { minAddForceTime = value; }
    }
    [FunctionInfo(Name = "添加力")]
    public void AddForce(Vector2 f,ForceMode2D fm = ForceMode2D.Force)
    {
        r2d.AddForce(f, fm);

        // Listeners are told only after the body has received the force.
        if (E_OnAddForce != null)
        {
            E_OnAddForce(f, fm);
        }
    }
    [FunctionInfo(Name = "设置速率")]
    public void SetVelocity(Vector2 v)
    {
        r2d.velocity = v;
    }

    [FunctionInfo(Name = "设置速率(x轴)")]
    public void SetVelocity_X(float v)
    {
        r2d.velocity = new Vector2(v, r2d.velocity.y);
    }
    [FunctionInfo(Name = "设置速率(y轴)")]
    public void SetVelocity_Y(float v)
    {
        r2d.velocity = new Vector2(r2d.velocity.x, v);
    }

    [FunctionInfo(Name = "速率")]
    public Vector2 GetVelocity()
    {
        return r2d.velocity;
    }

    [FunctionInfo(Name = "速率(x轴)")]
    public float GetVelocity_X()
    {

        return r2d.velocity.x;
    }
    [FunctionInfo(Name = "速率(y轴)")]
    public float GetVelocity_Y()
    {

        return r2d.velocity.y;
    }

    [FunctionInfo(Name = "清除力")]
    public void ClearForce()
    {
        // These "clear force" helpers work by zeroing velocity on the chosen axes.
        r2d.velocity = Vector2.zero;
    }

    [FunctionInfo(Name = "清除力(x轴)")]
    public void ClearForce_X()
    {
        r2d.velocity = new Vector2(0,r2d.velocity.y);
    }
    [FunctionInfo(Name = "清除力(y轴)")]
    public void ClearForce_Y()
    {
        r2d.velocity = new Vector2(r2d.velocity.x,0);
    }
    protected override void OnDeath()
    {
        base.OnDeath();

        // A death marked with isReviveKill keeps the body simulated.
        if (r2d && !this.isReviveKill)
        {
            r2d.simulated = false;
        }
    }
    protected override void OnRevive()
    {
        base.OnRevive();
        if (r2d)
        {
            r2d.simulated = true;
            // Velocity is reset so the revived unit does not keep its momentum from before death.
            r2d.velocity = Vector2.zero;
        }
    }
}
