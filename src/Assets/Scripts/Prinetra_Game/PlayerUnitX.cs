/*
 * Drives a player-controlled role on top of RoleUnit. Move stores a horizontal direction and flips
 * the sprite, and each physics step eases velocity toward that direction and applies jump speed. A
 * jump takes two kinds of call: a press counts the jump and opens a short launch window, and a
 * hold keeps lifting while the shared jump timer stays under its limit. Landing, reported by the
 * inherited collision info, and ClearForce both reset the jump count.
 */
using UnityEngine;

public class PlayerUnitX : RoleUnit {

	Vector2 moveValue;
    public float moveSpeed = 4;

    float jumpInitTime_;
    [SerializeField]
    public float jumpSpeed = 5.5f;
    [SerializeField]
    float jumpTime;
    float jumpInitTime = 0.02f;
    float jumpMaxTime = 0.25f;
    [SerializeField]
    int jumpNumber;
    int jumpMaxNumber = 2;
    bool isJump;

    UnitAnimation ua;


	protected override void OnStart () 
	{
		base.OnStart(); 
        SetTag("Player");


        // Landing resets the jump count, so both jumps are available again.
        ci.E_OnCollisionDown += OnCollisionDown;


        us.E_OnCollisionEnter += OnCollision;

        r2d.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
	}

    void OnCollision(Collision2D c2d)
    {
        
    }
	void OnCollisionDown()
	{
        jumpNumber = 0;
	}


	void Move(Vector2 v)
	{
        moveValue = v;

		Vector3 ls = transform.localScale;
		// An x of zero leaves the facing unchanged.
		if (v.x < 0)
		{
			ls.x = Mathf.Abs(ls.x) * -1;
		}
		else if (v.x > 0)
		{
			ls.x = Mathf.Abs(ls.x);
		}
		transform.localScale = ls;
	}
    protected override void OnFixedUpdate()
    {
        base.OnFixedUpdate();
       
        // Below moveSpeed in either direction, velocity moves 20% of the way to the target each
        // step; from 0 toward 1 × 4 the first step gives 0.8. At exactly moveSpeed or faster this
        // branch is skipped, and only opposing input acts, at 0.2 per step.
        if ((r2d.velocity.x < moveSpeed && r2d.velocity.x >= 0) || (r2d.velocity.x > -moveSpeed && r2d.velocity.x <= 0))
        {
            r2d.velocity = new Vector2(Mathf.Lerp(r2d.velocity.x, moveValue.x * moveSpeed, 0.2f), r2d.velocity.y);
        }
        else if ((r2d.velocity.x < 0 && moveValue.x > 0) || (r2d.velocity.x > 0 && moveValue.x < 0))
        {
            //若果施加的力是向左 而人物速度是正的 就会和施加的力加起来 所以要先把施加的力和人物的速度归零
            r2d.velocity += new Vector2(moveValue.x * moveSpeed * 0.05f, 0);
        }

        if (jumpTime < jumpMaxTime)
        {
            jumpTime += Time.fixedDeltaTime;
        }

        // The launch window forces upward speed for 0.02 s after a press; a hold continues it
        // after that.
        if (isJump || jumpInitTime_ > 0)
        {
            r2d.velocity = new Vector2(r2d.velocity.x, jumpSpeed);
        }
        if (jumpInitTime_ > 0)
        {
            jumpInitTime_ -= Time.fixedDeltaTime;
        }
    }
    protected override void OnUpdate()
    {
        base.OnUpdate();


        if (Input.GetKeyDown(KeyCode.Space))
        {
            for (int i = 0; i < collisionUnitList.Count; i++)
            {
                collisionUnitList[i].OnUnitInteraction(this);
            }
        }
    }

    void Jump(int type)
    {
        // Each call clears the hold, so a held jump must be sent again every time.
        isJump = false;
        if (type == 0)
        {
            if (jumpNumber < jumpMaxNumber)
            {
                jumpNumber++;
                //贴着墙的时或在空中跳起时
                if (jumpNumber == 1)
                {
                    // Only the first jump restarts the timer, so a second jump's hold gets what is
                    // left of the first jump's 0.25 s.
                    jumpTime = 0;
                }
                jumpInitTime_ = jumpInitTime;
            }
        }
        else if (type == 1)
        {
            if (jumpTime < jumpMaxTime && jumpNumber <= jumpMaxNumber)
            {
                isJump = true;
            }
        }
    }
    public override void ClearForce(bool x = true, bool y = true)
    {
        base.ClearForce(x, y);
        // Setting the timer to its maximum ends any hold extension at once.
        jumpTime = jumpMaxTime;
        jumpNumber = 0;
    }
}
