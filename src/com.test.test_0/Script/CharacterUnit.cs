/*
 * Drives a character's movement state and animations from a move value set from outside. Each
 * fixed step, unless paused, it compares the move value with the one recorded when animations were
 * last chosen. A change adds the Move state and picks a directional animation. An unchanged zero
 * value removes the state, and leftover move animations are ended. While the Move state is held, a
 * unit event fires every step. On start, internal animation data is swapped for the current game
 * skin unless skins are turned off, and death zeroes the move value.
 */
using UnityEngine;

public class CharacterUnit : PhysicsUnit
{
    CharacterAttribute ca;
    Vector2 moveValue;
    /// <summary>
    /// Move value recorded when animations were last chosen; any difference from moveValue is what
    /// triggers the state and animation update.
    /// </summary>
    Vector2 lastMoveValue;
    [Info(Name = "触发的角色单位")]
    public static CharacterUnit triggetCU;

    /// <summary>
    /// Attributes are created on first read, so callers never get null.
    /// </summary>
    public CharacterAttribute CA
    {
        get
        {
            if(ca == null)
            {
                ca = new CharacterAttribute();
            }
            return ca;
        }
    }
    protected override void OnAwake()
    {
        base.OnAwake();

        // Continuous detection keeps a fast character from skipping past thin colliders between
        // physics steps.
        r2d.collisionDetectionMode = CollisionDetectionMode2D.Continuous;

        
    }
    public void SetSkin()
    {
        if (ua != null)
        {
            AnimationData ad = ua.GetAnimationData();
            // Only animation data flagged as internal is replaced, and only while the game data's
            // unSkin flag is false, so custom animation data stays.
            if (ad != null && ad.IsInternalData && (GameData.GetInstance().Gatd.unSkin == false))
            {
                GameSkinManager.GameSkin gs = GameSkinManager.GetInstance().GetCurrentGameSkin();
                if (gs != null)
                {
                    ua.SetAnimationData(gs.ad);
                }
            }
        }
    }
    protected override void OnStart()
    {
        base.OnStart();

        this.cu = this;
        this.SetSkin();
    }
    protected override void OnFixedUpdate()
    {
        base.OnFixedUpdate();

        // Paused units skip all move handling, so lastMoveValue is not updated while paused.
        if (!this.IsPause())
        {
            RunBehavior();
        }
    }
    private void RunBehavior()
    {
        RunMoveBehavior();
    }
    [FunctionInfo(Name = "设置移动值", Text = "设置@的移动值为#")]
    public void SetMoveValue(Vector2 moveValue)
    {
        this.moveValue = moveValue;
    }

    [FunctionInfo(Name = "移动值")]
    public Vector2 MoveValue
    {
        get { return moveValue; }
    }
    public void ReMoveValueToPlayerAxis()
    {
        // Returns without doing anything when there is no player or input.
        if (player == null || player.GetPlayerInput() == null) return;

        // Clearing the recorded value makes the next step see a change whenever moveValue is
        // non-zero, so the Move state and animation are applied again.
        lastMoveValue = Vector2.zero;

        this.OnPlayerInputAxis(player.GetPlayerInput().GetAxis());
    }
    private void RunMoveBehavior()
    {
        // The event fires before this step's comparison, so on the step where Move is first added
        // it only starts firing from the next step.
        if (this.ContainsState(UnitStateType.Move))
        {
            this.RunUnitEvnet(UnitEvent.RunMoveBehavior);
        }
        
        if (moveValue != lastMoveValue)
        {
            this.AddState(UnitStateType.Move);
            if (this.ua != null)
            {
                // Horizontal input wins over vertical: (0.3, 0.9) plays a horizontal animation,
                // (0.1, 0.9) plays MoveUp, and (0.2, 0.2) plays nothing.
                if (moveValue.x > 0.25f)
                {
                    if (this.ua.ContainsAnimation("MoveRight"))
                    {
                        this.ua.AddPlay("MoveRight");
                        this.SetFlipX(false);
                    }
                    else
                    {
                        // With no MoveRight animation, MoveLeft is played mirrored through flipX.
                        if (this.ua.ContainsAnimation("MoveLeft"))
                        {
                            this.ua.AddPlay("MoveLeft");
                            this.SetFlipX(true);
                        }
                    }
                }
                else
                {
                    if (moveValue.x < -0.25f)
                    {
                        if (this.ua.ContainsAnimation("MoveLeft"))
                        {
                            this.ua.AddPlay("MoveLeft");
                            this.SetFlipX(false);
                        }
                        else
                        {
                            if (this.ua.ContainsAnimation("MoveRight"))
                            {
                                this.ua.AddPlay("MoveRight");
                                this.SetFlipX(true);
                            }
                        }
                    }
                    else
                    {
                        // Vertical animations are played without a ContainsAnimation check and
                        // leave flipX unchanged.
                        if (moveValue.y > 0.25f)
                        {
                            this.ua.AddPlay("MoveUp");
                        }
                        else
                        {
                            if (moveValue.y < -0.25f)
                            {
                                this.ua.AddPlay("MoveDown");
                            }
                        }
                    }
                }
            }
            // Recorded even when no animation was chosen, so the same value is not handled twice.
            lastMoveValue = moveValue;
        }
        else
        {
            // Stopping takes two steps: a change from (1,0) to (0,0) first counts as a change and
            // adds Move, and the next unchanged zero step removes it.
            if (moveValue.x == 0 && moveValue.y == 0)
            {
                if (this.GetState(UnitStateType.Move) != null)
                {
                    this.RemoveState(UnitStateType.Move);
                }
            }
            // With x at zero, a Move-tagged animation ends unless the unit is still moving
            // vertically and MoveUp or MoveDown is playing, so a leftover MoveRight stops during
            // vertical movement.
            if (moveValue.x == 0 && this.ua != null && this.ua.currentAnimation != null && this.ua.currentAnimation.tag == "Move"
                && (moveValue.y == 0 || (this.ua.currentAnimation.name != "MoveUp" && this.ua.currentAnimation.name != "MoveDown")))
            {
                this.ua.EndPlayTag("Move");
            }
        }
    }
    protected override void OnDeath()
    {
        base.OnDeath();
        // The zeroed value makes the following unpaused steps take the stop path.
        this.SetMoveValue(Vector2.zero);
    }
}
