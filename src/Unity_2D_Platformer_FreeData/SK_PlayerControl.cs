/*
 * Drives a locally controlled platformer unit's running, jumping, wall climbing and ice sliding on
 * top of a 2D rigidbody. Input arrives through AxisMotion, which stores the raw move axis, and
 * through KeyInputStart/KeyInputEnd for the jump key. RunMoveBehavior turns the axis into position
 * shifts or velocity changes, and OnLateFixedUpdate applies the climb slowdown, animations, drag
 * and friction, platform following and the fall-speed cap. The enter, stay and exit collision
 * callbacks keep the ground, climb and ice references and groundList up to date; IsCollisionGround
 * and OnFallToTheGround read these to reset the jump counter. JumpStart spends jumps from the
 * current count and from a separate airborne counter, and the static T-prefixed methods expose the
 * tuning values through the unit's skill lookup.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 玩家控制技能
/// </summary>
[SkillInfo(Name = "玩家控制")]
[FunctionClassInfo(Name="技能_玩家控制")]
public class SK_PlayerControl : BehaviorSkill
{
    /// <summary>
    /// 移动值
    /// </summary>
    Vector2 moveValue;

    /// <summary>
    /// Working copy of moveValue with each axis clamped to [-1,1] every physics step, while
    /// moveValue keeps the raw axis for the climb checks.
    /// </summary>
    Vector2 moveValue_;

    /// <summary>
    /// When false, RunMoveBehavior stops right after the base call, so input no longer moves the
    /// unit but drag, friction and gravity still act.
    /// </summary>
    public bool moveActive = true;

    /// <summary>
    /// Pushed to the rigidbody and saved as the default only in OnStart, so later edits to this
    /// field are not applied by this class.
    /// </summary>
    [Info(Name = "重力比例")]
    public float gravityScale = 1f;
    [Info(Name = "移动速度")]
    public float moveSpeed = 3f;
    /// <summary>
    /// Zero disables the cap. A positive value is negated in place by OnLateFixedUpdate, e.g. 9
    /// becomes -9, and any vertical velocity at or below it is clamped to it.
    /// </summary>
    [Info(Name = "最大下落速度")]
    public float maxFallSpeed;

    /// <summary>
    /// While isSlid is set, these values replace xDrag and xFriction in OnLateFixedUpdate, and
    /// maxSlidSpeed caps horizontal speed in both directions.
    /// </summary>
    public float xDrag_Slid = 2;
    public float xFriction_Slid = 3;
    public float maxSlidSpeed = 10;

    public bool isSlid;
    /// <summary>
    /// Added each physics step as moveValue_ * slidSpeed, so full right input adds 0.2 per step
    /// before the maxSlidSpeed clamp.
    /// </summary>
    public float slidSpeed = 0.2f;

    /// <summary>
    /// 跳跃按键
    /// </summary>
    [Info(Name="跳跃按键")]
    public ControlKey jumpCK = ControlKey.Jump;
    /// <summary>
    /// 跳跃按键(小跳)
    /// </summary>
    [Info(Name = "跳跃按键(小跳)")]
    public ControlKey mJumpCK = ControlKey.MJump;
    /// <summary>
    /// 开启极限跳跃后的提示
    /// </summary>
    int openMJumpRC = 10;

    /// <summary>
    /// 初始跳跃速度
    /// </summary>
    [Info(Name = "初始跳跃速度")]
    public float jumpSpeed = 7.2f;
    /// <summary>
    /// 多段跳跃速度
    /// </summary>
    [Info(Name = "多段跳跃速度")]
    public float jumpSpeed2 = 6f;
    /// <summary>
    /// 最大跳跃次数
    /// </summary>
    [Info(Name = "最大跳跃次数")]
    public int maxJumpCount = 2;
    /// <summary>
    /// 当前跳跃次数
    /// </summary>
    int maxJumpCount_;
    /// <summary>
    /// 空中最大跳跃次数
    /// </summary>
    [Info(Name = "空中最大跳跃次数")]
    public int maxJumpCount_Sky = -1;

    /// <summary>
    /// 跳跃音效
    /// </summary>
    [Info(Name="跳跃音效", SetType=typeof(AudioClip))]
    public string jumpAC = "Jump";
    /// <summary>
    /// 二段跳跃音效
    /// </summary>
    [Info(Name = "二段跳跃音效", SetType = typeof(AudioClip))]
    public string jump2AC = "Jump";
    /// <summary>
    /// Resolved from the jumpAC and jump2AC names in OnStart; a null clip is skipped when a jump
    /// plays its sound.
    /// </summary>
    AudioClip jumpAC_;
    AudioClip jump2AC_;

    /// <summary>
    /// X轴的阻力值
    /// </summary>
    [Info(Name = "X轴阻力")]
    public float xDrag = 6f;
    /// <summary>
    /// X轴摩擦力
    /// </summary>
    [Info(Name="X轴摩擦力")]
    public float xFriction = 4;

    /// <summary>
    /// 是否处于攀爬状态
    /// </summary>
    bool isClimb;
    /// <summary>
    /// Set on touching a climbable side and cleared when that contact exits; it lets KeyInputStart
    /// ignore the jump limit and JumpStart ignore jumpActive.
    /// </summary>
    bool isClimb_;
    /// <summary>
    /// 是否处于攀爬状态
    /// </summary>
    bool isClimb2;

    /// <summary>
    /// 攀爬跳跃后的最低等待攀爬时间
    /// </summary>
    float climbJumpMinTime;
    /// <summary>
    /// 攀爬跳跃后的最低等待攀爬时间(实时)
    /// </summary>
    float climbJumpMinTime_;
    /// <summary>
    /// 攀爬跳跃后的方向
    /// </summary>
    Vector2 climbJumpMinDir;

    CollisionInfo lci;
    CollisionInfo rci;
    CollisionInfo dci;

    /// <summary>
    /// Overwritten by each collision lookup, and null when the touched unit lacks that skill.
    /// </summary>
    SK_CanClimb cc;
    SK_Ice ice;

    /// <summary>
    /// The latest downward contact; FollowMove carries the unit along with this contact's unit.
    /// </summary>
    CollisionInfo ground;
    /// <summary>
    /// Side contact with a climbable unit that does not use useIWM; pressing toward it slows
    /// falling to -0.5.
    /// </summary>
    CollisionInfo climbInfo;
    /// <summary>
    /// Side contact with a climbable unit that uses useIWM. While it is set, falling is capped at
    /// -1.5, the jump key is refused in KeyInputStart, and AxisMotion jumps when the player pushes
    /// away.
    /// </summary>
    CollisionInfo climbInfo_IW;
    CollisionInfo slidInfo;

    /// <summary>
    /// Throttle for OnStay_CollisionInfo, counted down in OnUpdate. OnEnter clears it so new
    /// contacts are always handled. A positive jump count restarts it, so the ground just left
    /// cannot reset the counter at once.
    /// </summary>
    float updateCollisionInfoMinTime = 0.1f;
    float updateCollisionInfoMinTime_;
    /// <summary>
    /// Jump count saved when an useIWM surface is first touched; it is restored when that contact
    /// exits and used by the wall jump.
    /// </summary>
    int lastJumpCount;

    /// <summary>
    /// When false, JumpStart works only while isClimb_ is set, and landing does not reset the
    /// counter.
    /// </summary>
    bool jumpActive = true;
    bool isJump;

    /// <summary>
    /// Every downward contact not yet exited. A non-empty list counts as grounded even when ground
    /// is null, and JumpStart prunes entries whose collider is gone or has become a trigger.
    /// </summary>
    List<CollisionInfo> groundList = new List<CollisionInfo>();

    /// <summary>
    /// Snapshot taken in OnStart after the useIWP override and restored by ReAllSpeed.
    /// </summary>
    float defMaxFallSpeed;
    float defMoveSpeed;
    float defJumpSpeed;
    float defJumpSpeed2;
    float defGravityScale;

    
    /// <summary>
    /// When set, OnStart changes the global Physics2D.gravity, which affects every rigidbody in the
    /// scene, and swaps in its own jump and fall values.
    /// </summary>
    bool useIWP;    //使用逆向世界参数

    #region 函数信息
    /// <summary>
    /// Each static helper looks this skill up on the unit; when the unit lacks it, setters do
    /// nothing and getters return 0, false or zero.
    /// </summary>
    [FunctionInfo(Name="设置移动速度", Text="设置·的移动速度为·")]
    public static void TSetMoveSpeed(Unit unit, float speed)
    {
        SK_PlayerControl spc = (SK_PlayerControl)unit.GetSkill(typeof(SK_PlayerControl));
        if (spc != null)
        {
            spc.moveSpeed = speed;
        }
    }
    [FunctionInfo(Name="移动速度", Text="·的移动速度", Type="R")]
    public static float TGetMoveSpeed(Unit unit)
    {
        SK_PlayerControl spc = (SK_PlayerControl)unit.GetSkill(typeof(SK_PlayerControl));
        if (spc != null)
        {
            return spc.moveSpeed;
        }
        return 0;
    }
    [FunctionInfo(Name = "设置跳跃速度", Text = "设置·的跳跃速度为·")]
    public static void TSetJumpSpeed(Unit unit, float speed)
    {
        SK_PlayerControl spc = (SK_PlayerControl)unit.GetSkill(typeof(SK_PlayerControl));
        if (spc != null)
        {
            spc.jumpSpeed = speed;
        }
    }
    [FunctionInfo(Name = "跳跃速度", Text = "·的跳跃速度", Type = "R")]
    public static float TGetJumpSpeed(Unit unit)
    {
        SK_PlayerControl spc = (SK_PlayerControl)unit.GetSkill(typeof(SK_PlayerControl));
        if (spc != null)
        {
            return spc.jumpSpeed;
        }
        return 0;
    }
    [FunctionInfo(Name = "设置跳跃速度(多段)", Text = "设置·的多段跳跃速度为·")]
    public static void TSetJumpSpeed2(Unit unit, float speed)
    {
        SK_PlayerControl spc = (SK_PlayerControl)unit.GetSkill(typeof(SK_PlayerControl));
        if (spc != null)
        {
            spc.jumpSpeed2 = speed;
        }
    }
    [FunctionInfo(Name = "跳跃速度(多段)", Text = "·的多段跳跃速度", Type = "R")]
    public static float TGetJumpSpeed2(Unit unit)
    {
        SK_PlayerControl spc = (SK_PlayerControl)unit.GetSkill(typeof(SK_PlayerControl));
        if (spc != null)
        {
            return spc.jumpSpeed2;
        }
        return 0;
    }
    [FunctionInfo(Name = "移动值", Text = "·的移动值", Type = "R")]
    public static Vector2 TGetMoveValue(Unit unit)
    {
        SK_PlayerControl spc = (SK_PlayerControl)unit.GetSkill(typeof(SK_PlayerControl));
        if (spc != null)
        {
            return spc.GetMoveValue();
        }
        return Vector2.zero;
    }
    [FunctionInfo(Name = "跳跃", Text = "使·跳跃一次")]
    public static void TJump(Unit unit)
    {
        SK_PlayerControl spc = (SK_PlayerControl)unit.GetSkill(typeof(SK_PlayerControl));
        if (spc != null)
        {
            // Calls JumpStart directly, so it skips the jump-count and climb checks in
            // KeyInputStart but still honours the ceiling, jumpActive and the airborne limit.
            spc.JumpStart();
        }
    }
    [FunctionInfo(Name="设置最大跳跃次数", Text="设置·的最大跳跃次数为·")]
    public static void TSetMaxJumpCount(Unit unit, int value)
    {
        SK_PlayerControl spc = (SK_PlayerControl)unit.GetSkill(typeof(SK_PlayerControl));
        if (spc != null)
        {
            spc.maxJumpCount = value;
        }
    }
    [FunctionInfo(Name="最大跳跃次数", Text="·的最大跳跃次数", Type="R")]
    public static int TGetMaxJumpCount(Unit unit)
    {
        SK_PlayerControl spc = (SK_PlayerControl)unit.GetSkill(typeof(SK_PlayerControl));
        if (spc != null)
        {
            return spc.maxJumpCount;
        }
        return 0;
    }
    [FunctionInfo(Name="设置当前跳跃次数", Text="设置·的当前跳跃次数为·")]
    public static void TSetCurrentJumpCount(Unit unit, int value)
    {
        SK_PlayerControl spc = (SK_PlayerControl)unit.GetSkill(typeof(SK_PlayerControl));
        if (spc != null)
        {
            // Goes through SetCurrentJumpCount, so zero also clears the airborne counter and a
            // positive value restarts the collision throttle.
            spc.SetCurrentJumpCount(value);
        }
    }
    [FunctionInfo(Name="当前跳跃次数", Text="·的最大跳跃次数", Type="R")]
    public static int TGetCurrentJumpCount(Unit unit)
    {
        SK_PlayerControl spc = (SK_PlayerControl)unit.GetSkill(typeof(SK_PlayerControl));
        if (spc != null)
        {
            return spc.GetCurrentJumpCount();
        }
        return 0;
    }
    [FunctionInfo(Name="设置可否跳跃", Text="设置·的跳跃激活状态为·")]
    public static void TSetJumpActive(Unit unit, bool be)
    {
        SK_PlayerControl spc = (SK_PlayerControl)unit.GetSkill(typeof(SK_PlayerControl));
        if (spc != null)
        {
            spc.jumpActive = be;
        }
    }
    [FunctionInfo(Name="可跳跃", Text="·为可跳跃的", Type="R")]
    public static bool TGetJumpActive(Unit unit)
    {
        SK_PlayerControl spc = (SK_PlayerControl)unit.GetSkill(typeof(SK_PlayerControl));
        if (spc != null)
        {
            return spc.jumpActive;
        }
        return false;
    }
    [FunctionInfo(Name="设置可否移动", Text="设置·的移动激活状态为·")]
    public static void TSetMoveActive(Unit unit, bool be)
    {
        SK_PlayerControl spc = (SK_PlayerControl)unit.GetSkill(typeof(SK_PlayerControl));
        if (spc != null)
        {
            spc.moveActive = be;
        }
    }
    [FunctionInfo(Name="可移动", Text="·为可移动的", Type="R")]
    public static bool TGetMoveActive(Unit unit)
    {
        SK_PlayerControl spc = (SK_PlayerControl)unit.GetSkill(typeof(SK_PlayerControl));
        if (spc != null)
        {
            return spc.moveActive;
        }
        return false;
    }
    [FunctionInfo(Name="处于攀爬状态", Text="·处于攀爬状态", Type="R")]
    public static bool TIsClimb(Unit unit)
    {
        SK_PlayerControl spc = (SK_PlayerControl)unit.GetSkill(typeof(SK_PlayerControl));
        if (spc != null)
        {
            return spc.isClimb;
        }
        return false;
    }
    [FunctionInfo(Name="处于跳跃状态", Text="·处于跳跃状态", Type="R")]
    public static bool TIsJump(Unit unit)
    {
        SK_PlayerControl spc = (SK_PlayerControl)unit.GetSkill(typeof(SK_PlayerControl));
        if (spc != null)
        {
            return spc.isJump;
        }
        return false;
    }
    [FunctionInfo(Name="设置重力缩放", Text="设置·的重力缩放为·")]
    public static void TSetGravityScale(Unit unit, float scale)
    {
        SK_PlayerControl spc = (SK_PlayerControl)unit.GetSkill(typeof(SK_PlayerControl));
        // Acts on the rigidbody, not the gravityScale field, so ReAllSpeed later puts
        // defGravityScale back.
        if (spc != null && spc.r2d != null)
        {
            spc.r2d.gravityScale = scale;
        }
    }
    [FunctionInfo(Name="重力缩放", Text="·的重力缩放", Type="R")]
    public static float TGetGravityScale(Unit unit)
    {
        SK_PlayerControl spc = (SK_PlayerControl)unit.GetSkill(typeof(SK_PlayerControl));
        if (spc != null && spc.r2d != null)
        {
            return spc.r2d.gravityScale;
        }
        return 0;
    }
    #endregion

    #region 攀爬控制
    /// <summary>
    /// 设置攀爬状态
    /// </summary>
    /// <param name="be"></param>
    public void SetClimbingState(bool be)
    {
        if (r2d)
        {
            if (be)
            {
                // Gravity is off while climbing. Leaving sets the scale to 1, whatever the
                // gravityScale field holds.
                r2d.gravityScale = 0;
            }
            else
            {
                r2d.gravityScale = 1;
            }
        }
        // Entering or leaving the state refills jumps, and a count of zero also clears the
        // airborne counter.
        SetCurrentJumpCount(0);
        // This flag makes RunMoveBehavior move freely on both axes and makes OnLateFixedUpdate
        // zero the velocity.
        isClimb2 = be;
    }
    /// <summary>
    /// 获取攀爬状态
    /// </summary>
    /// <returns></returns>
    public bool GetClimbingState()
    {
        return isClimb2;
    }
    #endregion

    public override void OnRevive()
    {
        base.OnRevive();
        // Reviving refills jumps, including the airborne counter.
        SetCurrentJumpCount(0);
        if (cu)
        {
            cu.ReMoveValueToPlayerAxis();
        }
    }

    #region 移动
    [FunctionInfo(Name="设置移动轴", Text="设置·的移动轴为·")]
    public override void AxisMotion(Vector2 axis)
    {
        moveValue = axis;
        if (cu)
        {
            cu.SetMoveValue(moveValue);
        }
        // Holding jump while pushing away from an useIWM surface fires the wall jump, e.g. a
        // contact on the Left with x > 0.
        if (climbInfo_IW != null && isPressJumpKey)
        {
            if (climbInfo_IW.cd == CollisionInfo.CollisionDirection.Left && moveValue.x > 0
                || climbInfo_IW.cd == CollisionInfo.CollisionDirection.Right && moveValue.x < 0)
            {
                JumpStart();
            }
        }
    }
    protected override void RunMoveBehavior()
    {
        base.RunMoveBehavior();

        // A zero axis leaves horizontal speed to drag and friction alone.
        if (moveValue == Vector2.zero || !moveActive)
        {
            return;
        }
        moveValue_ = moveValue;
        moveValue_.x = Mathf.Clamp(moveValue_.x, -1f, 1f);
        moveValue_.y = Mathf.Clamp(moveValue_.y, -1f, 1f);

        // Climbing moves the position on both axes, e.g. moveSpeed 3, axis (0,1), fixedDeltaTime
        // 0.02 gives 0.06 units up per step.
        if (isClimb2)
        {
            unit.SetPos(unit.GetPos() + moveValue_ * moveSpeed * Time.fixedDeltaTime);
            return;
        }
        // Outside climbing, the vertical input is dropped so pressing up cannot lift the unit.
        moveValue_.y = 0;   //防止移动时向上移动
        if (moveValue_.x == 0)
        {
            return;
        }
       
        // The ice branch runs only when vertical velocity is exactly 0. Below moveSpeed it eases
        // 10% toward the target, then adds the push and clamps. For example, vx 0, x 1 and
        // moveSpeed 3 lerp to 0.3, then add 0.2 to give 0.5.
        if (isSlid && r2d.velocity.y == 0)
        {
            if (Mathf.Abs(r2d.velocity.x) <= moveSpeed)
            {
                r2d.velocity = new Vector2(Mathf.Lerp(r2d.velocity.x, moveSpeed * moveValue_.x, 0.1f), r2d.velocity.y);
            }
            r2d.velocity += moveValue_ * slidSpeed;
            if (r2d.velocity.x > maxSlidSpeed)
            {
                r2d.velocity = new Vector2(maxSlidSpeed, r2d.velocity.y);
            }
            else if (r2d.velocity.x < -maxSlidSpeed)
            {
                r2d.velocity = new Vector2(-maxSlidSpeed, r2d.velocity.y);
            }
            return;
        }

        // Pushing into a wall on the input side produces no movement at all.
        if ((moveValue_.x > 0 && uc.IsCollisionRight)   //如果两个轴相同并且都为1则停止移动
              || (moveValue_.x < 0 && uc.IsCollisionLeft))
        {
            return;
        }

        // At rest the position is shifted instead of the velocity, so running leaves no physics
        // speed for drag to decay.
        if (r2d.velocity.x == 0)
        {
            unit.SetPos(unit.GetPos() + moveValue_ * moveSpeed * Time.fixedDeltaTime);
        }
        else
        {
            // Input against the current velocity brakes it by 10% of moveSpeed*|x| per step, e.g.
            // 0.3 per step at moveSpeed 3 with full input.
            if ((r2d.velocity.x < 0 && moveValue_.x > 0)    //速度为负，输入为正，向左移动
                || (r2d.velocity.x > 0 && moveValue_.x < 0)) //速度为正，输入为负，向右移动
            {
                r2d.velocity = new Vector2(Mathf.MoveTowards(r2d.velocity.x, 0, Mathf.Abs(moveValue_.x * moveSpeed * 0.1f)), r2d.velocity.y);
            }
            // The shift covers only the gap between moveSpeed and the current speed, e.g. vx 2 and
            // moveSpeed 3 add 1 unit/s. Speeds above moveSpeed get no extra shift.
            if (Mathf.Abs(r2d.velocity.x) <= moveSpeed)
            {
                unit.SetPos(unit.GetPos()
                    + new Vector2((moveSpeed - Mathf.Abs(r2d.velocity.x)) * Time.fixedDeltaTime * moveValue_.x, 0));
            }
        }
    }
    #endregion

    #region 跳跃
    /// <summary>
    /// A negative value disables the airborne limit in JumpStart; zero forbids any jump started
    /// while not grounded.
    /// </summary>
    [FunctionInfo(Name="空中最大跳跃次数", Text="设置·的空中最大跳跃次数为·")]
    public void SetMaxJumpCount_Sky(int value)
    {
        maxJumpCount_Sky = value;
    }
    [FunctionInfo(Name="空中最大跳跃次数", Text="·的空中最大跳跃次数", Type="R")]
    public int GetMaxJumpCount_Sky()
    {
        return maxJumpCount_Sky;
    }

    protected override void SetControlKey()
    {
        base.SetControlKey();
        
        AddControlKey(jumpCK);
        
        // The small-jump key is registered only when game data allows it; otherwise KeyInputStart
        // only counts presses of it.
        if (GameData.GetInstance().Gatd.canUseMJump)
        {
            UI_InfoPanel.AddInfo("=====允许使用极限小跳=====\n按下 [N] 键使用极限小跳\n");
            AddControlKey(mJumpCK);
        }
    }
    public void SetJumpActive(bool be)
    {
        jumpActive = be;
    }
    /// <summary>
    /// Jumps started while not grounded; it is cleared whenever the current count is set to 0.
    /// </summary>
    int JumpCount_Sky;
    public void SetJumpCount_Sky(int number)
    {
        JumpCount_Sky = number;
    }
    public int GetJumpCount_Sky()
    {
        return JumpCount_Sky;
    }
    public void SetCurrentJumpCount(int number)
    {
        maxJumpCount_ = number;
        // A positive count restarts the collision throttle so the contact being left is not
        // processed again right away.
        if (maxJumpCount_ > 0)
        {
            updateCollisionInfoMinTime_ = updateCollisionInfoMinTime;
        }
        if (number == 0)
        {
            SetJumpCount_Sky(0);
        }
    }
    public int GetCurrentJumpCount()
    {
        return maxJumpCount_;
    }
    public CollisionInfo GetGround()
    {
        return ground;
    }
    bool isPressJumpKey;
    /// <summary>
    /// 在地面上
    /// </summary>
    [FunctionInfo(Name="在地面上", Text="·在地面上", Type="R")]
    public bool IsCollisionGround()
    {
        // Grounded means either a live ground unit or any remaining downward contact.
        return ((ground != null && ground.unit != null) || groundList.Count > 0);
    }
    float openMJumpTime;
    float jumpKeyInputTime;
    public override void OnLateFixedUpdate()
    {
        #region 攀爬
        isClimb = false;
        if (climbInfo != null)
        {
            // Pressing toward a normal climbable wall slows the fall to at most 0.5 per second.
            if (moveValue.x > 0 && climbInfo.cd == CollisionInfo.CollisionDirection.Right ||
                moveValue.x < 0 && climbInfo.cd == CollisionInfo.CollisionDirection.Left)
            {
                if (r2d.velocity.y < -0.5f)
                {
                    r2d.velocity = new Vector2(r2d.velocity.x, -0.5f);
                }
                isClimb = true;
            }
        }
        // An useIWM surface holds the unit whatever the input is, with a looser cap of -1.5.
        if (climbInfo_IW != null)
        {
            if (r2d.velocity.y < -1.5f)
            {
                r2d.velocity = new Vector2(r2d.velocity.x, -1.5f);
            }
            isClimb = true;
        }
        #endregion

        #region 动画
        if (isClimb)
        {
            // OnInit removes the skill when unit.ua is null, and these unchecked calls rely on
            // that.
            unit.ua.AddPlay("Climb");
        }
        else
        {
            if (unit.ua != null && unit.ua.currentAnimation != null && unit.ua.currentAnimation.name == "Climb")
            {
                unit.ua.EndPlay();
            }
            // The airborne animation follows the sign of vertical velocity; exactly 0 leaves the
            // current animation.
            if (ground == null)
            {
                if (r2d.velocity.y > 0)
                {
                    unit.ua.AddPlay("JumpUp");
                }
                else if (r2d.velocity.y < 0)
                {
                    unit.ua.AddPlay("JumpFall");
                }
            }
        }
        #endregion

        // Drag always applies, but friction applies only when vertical velocity is exactly 0. For
        // example, xDrag 6 and xFriction 4 at 0.02 per step remove 0.2 horizontal speed per
        // grounded step.
        if (isSlid)
        {
            if (xDrag_Slid > 0)
            {
                r2d.velocity = new Vector2(Mathf.MoveTowards(r2d.velocity.x, 0, xDrag_Slid * Time.fixedDeltaTime), r2d.velocity.y);
            }
            if (xFriction_Slid > 0)
            {
                if (r2d.velocity.y == 0)
                {
                    r2d.velocity = new Vector2(Mathf.MoveTowards(r2d.velocity.x, 0, xFriction_Slid * Time.fixedDeltaTime), r2d.velocity.y);
                }
            }
        }
        else
        {
            if (xDrag > 0)
            {
                r2d.velocity = new Vector2(Mathf.MoveTowards(r2d.velocity.x, 0, xDrag * Time.fixedDeltaTime), r2d.velocity.y);
            }
            if (xFriction > 0)
            {
                if (r2d.velocity.y == 0)
                {
                    r2d.velocity = new Vector2(Mathf.MoveTowards(r2d.velocity.x, 0, xFriction * Time.fixedDeltaTime), r2d.velocity.y);
                }
            }
        }
        // The climbing state overrides everything above by stopping the body each step.
        if (isClimb2)
        {
            r2d.velocity = Vector2.zero;
        }

        // While this timer runs, KeyInputStart refuses a repeated wall jump in the same direction.
        if (climbJumpMinTime_ > 0)
        {
            climbJumpMinTime_ -= Time.fixedDeltaTime;
        }

        // Runs after the velocity changes so the platform offset is added on top of them.
        FollowMove();

        if (isPressJumpKey)
        {
            jumpKeyInputTime += Time.fixedDeltaTime;
        }

        #region 限制下落速度
        // The sign is fixed in place, so a positive setting becomes negative permanently after the
        // first step.
        if (maxFallSpeed != 0)
        {
            if (maxFallSpeed > 0)
            {
                maxFallSpeed = -maxFallSpeed;
            }
            if (r2d.velocity.y <= maxFallSpeed)
            {
                r2d.velocity = new Vector2(r2d.velocity.x, maxFallSpeed);
            }
        }
        #endregion
    }
    public override void OnDeath()
    {
        base.OnDeath();
        SetCurrentJumpCount(0);
    }
    public override void OnUpdate()
    {
        base.OnUpdate();

        if (updateCollisionInfoMinTime_ > 0)
        {
            updateCollisionInfoMinTime_ -= Time.deltaTime;
        }
        // openMJumpTime is set to 3 on each small-jump press. If 3 seconds pass without another
        // press, the countdown of remaining presses returns to 10.
        if (openMJumpTime > 0)
        {
            openMJumpTime -= Time.deltaTime;
            if (openMJumpTime <= 0)
            {
                openMJumpRC = 10;
            }
        }
        // Checking every frame resets the counter even when no collision callback fires.
        if (IsCollisionGround())
        {
            OnFallToTheGround();
        }
    }
    public override void OnEnter_CollisionInfo(CollisionInfo ci)
    {
        base.OnEnter_CollisionInfo(ci);
        // Any new contact stops slow horizontal drift below 2, which avoids creeping against
        // surfaces.
        if (Mathf.Abs(r2d.velocity.x) < 2f)
        {
            r2d.velocity = new Vector2(0f, r2d.velocity.y);
        }
        updateCollisionInfoMinTime_ = 0;
        // The throttle is cleared first, so the new contact is processed immediately as a stay.
        OnStay_CollisionInfo(ci);
    }
    public override void OnStay_CollisionInfo(CollisionInfo ci)
    {
        base.OnStay_CollisionInfo(ci);
        // Only one contact is processed per 0.1 s window; other stays in that window are ignored.
        if (updateCollisionInfoMinTime_ > 0)
        {
            return;
        }
        updateCollisionInfoMinTime_ = updateCollisionInfoMinTime;
        #region 地把
        if (ci.cd == CollisionInfo.CollisionDirection.Down)
        {
            // The latest downward contact replaces ground, and groundLastPos is re-read so
            // FollowMove measures from now.
            ground = ci;
            if (!groundList.Contains(ci))
            {
                groundList.Add(ci);
            }
            groundLastPos = ground.unit.GetPos();
            OnFallToTheGround();
        }
        #endregion

        #region 攀爬
        if (ci.cd == CollisionInfo.CollisionDirection.Left || ci.cd == CollisionInfo.CollisionDirection.Right)
        {
            cc = (SK_CanClimb)ci.unit.GetSkill(typeof(SK_CanClimb));
            if (cc)
            {
                isClimb_ = true;
                // The velocity and the saved count are set only on the first processing of a given
                // useIWM contact, not on later stays.
                if (cc.useIWM)
                {
                    if (climbInfo_IW != ci)
                    {
                        climbInfo_IW = ci;
                        r2d.velocity = new Vector2(r2d.velocity.x, -0.5f);
                        lastJumpCount = GetCurrentJumpCount();
                    }
                }
                else
                {
                    climbInfo = ci;
                }
                // Each processed climbable side contact refills jumps and cancels the wall-jump
                // lockout.
                SetCurrentJumpCount(0); //每次碰到攀爬状态都会重置跳跃次数
                climbJumpMinTime_ = 0;
            }
        }
        #endregion

        #region 冰面控制
        // Only downward contacts change sliding; landing on a non-ice unit ends it.
        if (ci.cd == CollisionInfo.CollisionDirection.Down)
        {
            ice = (SK_Ice)ci.unit.GetSkill(typeof(SK_Ice));
            if (ice)
            {
                slidInfo = ci;
                isSlid = true;
            }
            else if (isSlid) //滑倒了冰面上取消
            {
                slidInfo = null;
                isSlid = false;
            }
        }
        #endregion
    }

    public override void OnExit_CollisionInfo(CollisionInfo ci)
    {
        base.OnExit_CollisionInfo(ci);

        if (climbInfo == ci)
        {
            climbInfo = null;
            isClimb_ = false;
        }
        if (climbInfo_IW == ci)
        {
            climbInfo_IW = null;
            isClimb_ = false;
            // Leaving an useIWM surface puts back the count saved on contact, so touching it
            // grants no extra jumps.
            SetCurrentJumpCount(lastJumpCount);
        }

        // Removing a contact that is not in the list leaves the list unchanged.
        groundList.Remove(ci);

        if (ground == ci)
        {
            ground = null;
        }
    }
    /// <summary>
    /// 当落在地上
    /// </summary>
    void OnFallToTheGround()
    {
        if (jumpActive)
        {
            // Landing counts only while not rising, so the ground just left during a jump does not
            // refill it.
            if (r2d.velocity.y <= 0)
            {
                if (GetCurrentJumpCount() > 0)
                {
                    SetCurrentJumpCount(0);
                }
                unit.ua.EndPlayTag("Jump");
                isJump = false;
            }
        }
    }
    protected override void OnInit()
    {
        // Without a rigidbody, the collision component or the animator, the skill removes itself
        // from the unit.
        if (r2d == null || uc == null || unit.ua == null)
        {
            unit.RemoveSkill(this);
            return;
        }
        // Built-in drag is zeroed because horizontal drag is applied by hand in OnLateFixedUpdate.
        r2d.drag = 0;
        r2d.sharedMaterial = PhysicsMaterial2DManager.GetInstance().roleUnit;
        canSetEnabled = false;
    }
    protected override void OnStart()
    {
        base.OnStart();
        // Units that are not the local player remove this skill.
        if (!player || !player.IsLocalPlayer)
        {
            unit.RemoveSkill(this);
        }

        useIWP = GameData.GetInstance().Gatd.useIWP;
        if (useIWP)
        {
            Physics2D.gravity = new Vector2(0, -20f);
            jumpSpeed = 8.5f;
            jumpSpeed2 = 7;
            maxFallSpeed = -9;
        }

        // Defaults are captured after the useIWP override, so ReAllSpeed restores the overridden
        // values.
        defMaxFallSpeed = maxFallSpeed;
        defMoveSpeed = moveSpeed;
        defJumpSpeed = jumpSpeed;
        defJumpSpeed2 = jumpSpeed2;
        defGravityScale = gravityScale;
        if (r2d) r2d.gravityScale = gravityScale;

        jumpAC_ = GameData.GetInstance().auda.GetAudioClip(jumpAC);
        jump2AC_ = GameData.GetInstance().auda.GetAudioClip(jump2AC);
    }
    /// <summary>
    /// 重置所有速度
    /// </summary>
    public void ReAllSpeed()
    {
        maxFallSpeed = defMaxFallSpeed;
        moveSpeed = defMoveSpeed;
        jumpSpeed = defJumpSpeed;
        jumpSpeed2 = defJumpSpeed2;
        if (r2d) r2d.gravityScale = defGravityScale;
    }
    public override void KeyInputStart()
    {
        isPressJumpKey = true;
        jumpKeyInputTime = 0;

        if (uc)
        {
            // Touched units with these skills get OnJump before the count check, so they can
            // change the counter first.
            Unit[] cus = uc.GetAllCollisionUnit();
            for (int i = 0; i < cus.Length; i++)
            {
                //当碰到重置跳跃次数的时候重置跳跃次数
                SK_ResetJumpTimes srjt = (SK_ResetJumpTimes)cus[i].GetSkill(typeof(SK_ResetJumpTimes));
                if (srjt != null)
                {
                    srjt.OnJump(this);
                }
                //跳跃区域
                SK_JumpRegion sjr = (SK_JumpRegion)(cus[i].GetSkill(typeof(SK_JumpRegion)));
                if (sjr != null)
                {
                    sjr.OnJump(this);
                }
            }
        }
        // A jump needs a spare count or a climbable side contact, and never starts here while on
        // an useIWM surface.
        if ((maxJumpCount_ < maxJumpCount || isClimb_) && climbInfo_IW == null)
        {
            // Wall-jump lockout: while the timer runs, after at least one jump, pressing again
            // with the same x as the saved direction is ignored.
            if(climbJumpMinTime_ > 0 && maxJumpCount_ >= 1 && moveValue.x == climbJumpMinDir.x)
            {
                return;
            }

            // The small jump calls KeyInputEnd at once, which cuts the rise to 45%, e.g. 7.2
            // becomes 3.24.
            if(Unit.lastInputControlKey == ControlKey.MJump)
            {
                if (Game.isUseCoder || GameData.GetInstance().Gatd.canUseMJump)
                {
                    JumpStart();
                    KeyInputEnd();
                }
                else
                {
                    // Without permission each press lowers the counter; reaching 0 switches the
                    // setting on through Game.SetUseCode.
                    openMJumpTime = 3;
                    openMJumpRC--;
                    if (openMJumpRC <= 0)
                    {
                        Game.SetUseCode(true);
                        UI_InfoPanel.AddInfo("<color=yellow>已开启极限小跳功能(视为作弊)</color>");
                    }
                    else
                    {
                        UI_InfoPanel.AddInfo("连续按下该按键<color=yellow> " + openMJumpRC + " </color>次开启极限小跳功能\n<color=red> - 注意：开启后将视为作弊者</color>");
                    }
                }
            }
            else
            {
                JumpStart();
            }
        }
    }
    void JumpStart()
    {
        // A ceiling contact blocks every jump, and jumpActive is bypassed only while touching a
        // climbable side.
        if (uc.IsCollisionUp || (!jumpActive && !isClimb_))
        {
            return;
        }

        //检查落脚点是否不存在，存在移除
        for (int i = 0; i < groundList.Count; i++)
        {
            // Entries whose collider vanished or became a trigger are dropped, stepping i back so
            // no entry is skipped.
            CollisionInfo ci = groundList[i];
            if (ci == null || ci.unit == null || ci.C2d == null || ci.C2d.collider == null || ci.C2d.collider.isTrigger)
            {
                if (ci == ground)
                {
                    ground = null;
                }
                groundList.RemoveAt(i);
                i--;
            }
        }

        #region 地把检测
        if (!IsCollisionGround()) //在空中跳
        {
            // When the air limit is reached, the count is set to the maximum so KeyInputStart
            // refuses further jumps until a reset.
            if (maxJumpCount_Sky >= 0 && JumpCount_Sky >= maxJumpCount_Sky)
            {
                SetCurrentJumpCount(maxJumpCount);
                return ;
            }
            JumpCount_Sky++;
        }
        SetCurrentJumpCount(GetCurrentJumpCount() + 1);
        // The first jump or a climb jump goes up at jumpSpeed; later jumps use jumpSpeed2.
        if (maxJumpCount_ <= 1 || isClimb_)//竖向跳跃
        {
            GameObject jumpPrefab = null;
            if (IsCollisionGround())
            {
                jumpPrefab = PrefabManager.CreatePrefab("SE_Jump", (Vector3)unit.GetPos_Pivot(new Vector2(0, -1)), 3f);
            }
            if (climbInfo_IW != null)
            {
                // The useIWM wall jump goes straight up, with both counters rebuilt from the saved
                // count rather than the refill given by the contact.
                r2d.velocity = new Vector2(r2d.velocity.x, jumpSpeed);
                SetJumpCount_Sky(lastJumpCount - 1);
                SetCurrentJumpCount(lastJumpCount);
            }
            else if (isClimb || (isClimb_ && jumpPrefab == null))
            {
                SetCurrentJumpCount(1);
                SetJumpCount_Sky(0);
                // Normal wall jump: an impulse of jumpSpeed along the direction Tool.AngleToVector
                // gives for 30 times the negated facing x, then the same-direction lockout starts.
                r2d.AddForce(Tool.AngleToVector(30 * -unit.GetDirection().x) * jumpSpeed, ForceMode2D.Impulse);
                climbJumpMinTime_ = climbJumpMinTime;
                climbJumpMinDir = unit.GetDirection();
            }
            else
            {
                r2d.velocity = new Vector2(r2d.velocity.x, jumpSpeed);
            }
        }
        else //二段跳跃
        {
            r2d.velocity = new Vector2(r2d.velocity.x, jumpSpeed2);
        }
        // Grounded state comes from contacts, not velocity, so a jump from the ground still plays
        // jumpAC_.
        if (IsCollisionGround())
        {
            if (jumpAC_ != null)
            {
                MusicManager.CreateSound(jumpAC_, false);
            }
        }
        else
        {
            if (jump2AC_ != null)
            {
                MusicManager.CreateSound(jump2AC_, false);
            }
        }
        #endregion
        // Re-enables the release cut that OnClearForce turns off.
        canDownSpeed = true;
        isJump = true;
        // The static trigger fields are set before Game.OnPlayerJump so its handlers can read
        // them.
        Player.triggerPlayer = player;
        Unit.triggerUnit = unit;
        Game.OnPlayerJump();
        if (isClimb2)
        {
            SetClimbingState(false);
        }
    }

    bool canDownSpeed = true;

    public void OnClearForce()
    {
        canDownSpeed = false;
    }

    public override void KeyInputEnd()
    {
        // Releasing jump while rising keeps 45% of the upward speed; this is skipped after
        // OnClearForce.
        if (r2d.velocity.y > 0 && canDownSpeed)
        {
            r2d.velocity = new Vector2(r2d.velocity.x, r2d.velocity.y * 0.45f);
        }
        isPressJumpKey = false;
        jumpKeyInputTime = 0;
    }
    #endregion

    Vector2 groundLastPos = Vector2.zero;
    Vector2 groundOffset = Vector2.zero;

    /// <summary>
    /// 跟随移动
    /// </summary>
    public void FollowMove()
    {
        if (ground != null && ground.unit != null)
        {
            // The unit moves by the platform's displacement since the last step, e.g. a platform
            // moving from (2,0) to (2.1,0) shifts the unit by 0.1.
            groundOffset = ground.unit.GetPos() - groundLastPos;

            if (groundOffset != Vector2.zero)
            {
                unit.SetPosOffset(groundOffset);
            }
            groundLastPos = ground.unit.GetPos();
        }
    }
}
