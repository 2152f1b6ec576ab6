/*
 * Moves and jumps a RoleUnit from input. OnPlayerInput turns a key index and a press, hold or
 * release type into a move direction, an interaction, a jump or a revive. Run, which reads
 * Time.fixedDeltaTime and so belongs in the physics step, applies movement and then the current
 * jump. A jump lifts at a fixed vertical speed while its timer runs. Holding the key pauses that
 * timer for up to a per-jump hold limit, and landing resets the jump count.
 */
using UnityEngine;

public class RoleUnitBehavior {

    RoleUnit ru;

    Rigidbody2D r2d
    {
        get { return ru.r2d; }
    }


    /// <summary>
    /// Indexed by jump number: the first jump uses speed 5 with 0.24 s of hold, the second 4 with
    /// 0.14 s. jumpSpeedArray must be at least as long as jumpContinuousTimeArray.
    /// </summary>
    public float[] jumpSpeedArray = new float[] { 5, 4 };
    public float jumpInitSpeed = 5;
    public float jumpSpeed = 5;

    public float jumpTime = 0.02f;
    public bool isJump;

    public float[] jumpContinuousTimeArray = new float[] { 0.24f, 0.14f };
    public float jumpContinuousTime = 0.16f;
    public float currentJumpSpeed;

    public float jumpContinuousTime_;
    public float currentJumpTime;


    /// <summary>
    /// -1 means no jump is in progress.
    /// </summary>
    public float jumpTime_ = -1;

    public int jumpNumber;

    public void Run(RoleUnit ru)
    {
        this.ru = ru;
        Move();
        Jump();
    }

    void Move()
    {
        // Eases toward MoveValue.x times MoveSpeed by 20% per step while slower than MoveSpeed;
        // above that speed, only opposing input acts, at 5% of the target per step.
        if ((r2d.velocity.x < ru.MoveSpeed && r2d.velocity.x >= 0) || (r2d.velocity.x > -ru.MoveSpeed && r2d.velocity.x <= 0))
        {
            r2d.velocity = new Vector2(Mathf.Lerp(r2d.velocity.x, ru.MoveValue.x * ru.MoveSpeed, 0.2f), r2d.velocity.y);
        }
        else if ((r2d.velocity.x < 0 && ru.MoveValue.x > 0) || (r2d.velocity.x > 0 && ru.MoveValue.x < 0))
        {
            //若果施加的力是向左 而人物速度是正的 就会和施加的力加起来 所以要先把施加的力和人物的速度归零
            r2d.velocity += new Vector2(ru.MoveValue.x * ru.MoveSpeed * 0.05f, 0);
        }
    }
    void Jump()
    {
        // The count resets only on the ground once the hold has ended, so the take-off step itself
        // does not reset it.
        if (ru.ci.collideDown && isJump == false)
        {
            jumpNumber = 0;
        }
        if (jumpTime_ < 0)
        {
            return;
        }

        // While the key is held and under the hold limit, the hold timer advances instead of
        // jumpTime_. With a 0.02 s step, a first jump held throughout lifts for about 0.24 s plus
        // the 0.02 s base window, and a tap lifts for the base window only.
        if (isJump && jumpContinuousTime_ < jumpContinuousTime)
        {
            jumpContinuousTime_ += Time.fixedDeltaTime;
        }
        else
        {
            jumpTime_ += Time.fixedDeltaTime;
        }

        r2d.velocity = new Vector2(r2d.velocity.x, jumpSpeed);

        // Touching a ceiling ends the jump at once.
        if (jumpTime_ >= jumpTime || ru.ci.collideUp)
        {
            JumpEnd();
        }
    }

    void JumpEnd()
    {
        jumpTime_ = -1;
        isJump = false;
    }
    void JumpStart()
    {
        // A third press is refused because both arrays hold two entries.
        if (jumpNumber < jumpContinuousTimeArray.Length)
        {
            jumpContinuousTime = jumpContinuousTimeArray[jumpNumber];
            jumpSpeed = jumpSpeedArray[jumpNumber];

            if (jumpNumber <= 0)
            {
                // The dust effect appears at the feet probe only for the first jump.
                PrefabManager.CreatePrefab("SE_Jump", ru.collideTransform[1].transform.position, 3); 
            }
        }
        else
        {
            return;
        }
        jumpNumber++;
        MusicManager.CreateSound(MusicManager.GetInstance().audioClipList[1]);
        jumpContinuousTime_ = 0;
        jumpTime_ = 0;
        isJump = true;
    }

    public void OnPlayerInput(int index, int type)
    {
        // Indices 0 to 3 are up, down, left and right, and a release (type 2) zeroes the
        // direction.
        if (index < 4)
        {
            Vector2 dirValue = Vector2.zero;
            if (type != 2)
            {
                switch (index)
                {
                    case 0: dirValue.y += 1; break;
                    case 1: dirValue.y += -1; break;
                    case 2: dirValue.x += -1; break;
                    case 3: dirValue.x += 1; break;
                }
            }
            ru.MoveValue = dirValue;
        }
        else if (index == 5)
        {
            if (type == 0)
            {
                for (int i = 0; i < ru.collisionUnitList.Count; i++)
                {
                    ru.collisionUnitList[i].OnUnitInteraction(ru);
                }
            }
        }
        else if (index == 6)
        {
            // Releasing the jump key ends the hold extension but not the jump itself.
            if (type == 2)
            {
                isJump = false;
            }
            if (type == 0)
            {
                JumpStart();
            }
        }
        else if (index == 7)
        {
            if (type == 0)
            {
                ru.Revive();
            }
        }
    }
}
