/*
 * Alternates a unit between shown and hidden, with collision enabled only when shown. In timed
 * mode it stays visible for hideTime, fades out, stays hidden for displayTime, then fades in. In
 * jump-induction mode each player jump toggles the state, and alpha fades between
 * jumpInductionMinAlpha and 1. With fadeTime 0 or less, the change is instant. Set starts each
 * change, Update runs the fade and timers, and KeyInputStart applies collision and alpha. If prr
 * is set, the first-player-revive event restores the starting state and timers.
 */
using UnityEngine;

/// <summary>
/// 闪烁
/// </summary>
[SkillInfo(Name = "闪烁")]
public class SK_Flash : Skill
{
    /// <summary>
    /// 初始隐藏
    /// </summary>
    [Info(Name="初始隐藏")]
    public bool initHide;

    /// <summary>
    /// 延迟时间
    /// </summary>
	[Info(Name = "延迟时间")]
	public float delay = 0;

	/// <summary>
	/// Holds the starting delay so the revive handler can restore it after Update has used it up.
	/// </summary>
	private float initDelay;

	/// <summary>
	/// 隐藏所需时间
	/// </summary>
	[Info(Name = "隐藏时间")]
	public float hideTime = 1.5f;
	private float hideTime_;

	/// <summary>
	/// 显示所需时间
	/// </summary>
	[Info(Name = "显示时间")]
	public float displayTime = 1.5f;
	private float displayTime_;

    /// <summary>
    /// 淡入淡出所需时间
    /// </summary>
    [Info(Name="透明度渐变时间")]
    public float fadeTime = 0.25f;
	private float fadeTime_;

	/// <summary>
	/// 使用跳跃感应模式
	/// </summary>
	[Info(Name="使用跳跃感应模式")]
	public bool useJumpInduction = false;

	/// <summary>
	/// 跳跃感应模式最小透明度
	/// </summary>
	[Info(Name="跳跃感应模式最小透明度")]
	public float jumpInductionMinAlpha = 0.25f;

    /// <summary>
    /// 切换
    /// </summary>
    private bool isFade;

	/// <summary>
	/// 隐藏
	/// </summary>
	private bool isHide;

	/// <summary>
	/// 玩家复活后重新初始化
	/// </summary>
	[Info(Name="玩家复活后初始化")]
	public bool prr = true; 

	protected override void OnInit ()
	{
		base.OnInit ();
		initDelay = delay;
		Set (initHide);
	}

	private void Set(bool isHide = false)
	{
		this.isHide = isHide;
		fadeTime_ = 0f;
		if (fadeTime > 0f) {
			isFade = true;
			// In jump mode, collision switches when the fade starts, so solidity follows the jump
			// at once and the fade is only visual.
			if (useJumpInduction) {
				KeyInputStart();
			}
		} else {
			// Without a fade, collision and alpha switch immediately.
			KeyInputStart();
		}
	}

	private void SetFade()
	{
		
	}

    public override void KeyInputStart()
    {
        base.KeyInputStart();
        if (unit.uc)
        {
            unit.SetCollisionEnabled(!isHide);
        }
		if (!useJumpInduction) {
			// In jump mode, alpha is left at the value the fade set.
			unit.SetAlpha(isHide ? 0 : 1);
		}
    }

    public void Update()
    {
		if (delay > 0) {
			delay -= Time.deltaTime;
			return;
		}
		if (isFade) {
			// With fadeTime 0.25 and a 0.02 s frame, progress rises by 0.08 per frame, so a fade
			// takes about 13 frames.
			fadeTime_ += Time.deltaTime / fadeTime;
			if (isHide) {
				if (useJumpInduction) {
					unit.SetAlpha (Mathf.Lerp (1f, jumpInductionMinAlpha, fadeTime_));
				} else {
					unit.SetAlpha (Mathf.Lerp (1f, 0f, fadeTime_));
				}
			} else {
				if (useJumpInduction) {
					unit.SetAlpha (Mathf.Lerp (jumpInductionMinAlpha, 1f, fadeTime_));
				} else {
					unit.SetAlpha (Mathf.Lerp (0f, 1f, fadeTime_));
				}
			}
			// At the end of the fade, KeyInputStart applies collision and, in timed mode, snaps
			// alpha to exactly 0 or 1.
			if (fadeTime_ >= 1f) {
				isFade = false;
				 KeyInputStart();
			}
		} else if (!useJumpInduction) {
			if (isHide) {
				// displayTime_ accumulates while hidden; reaching displayTime makes the unit
				// visible again.
				displayTime_ += Time.deltaTime;
				if (displayTime_ >= displayTime) {
					Set(false);
					displayTime_ = 0f;
				}
			} else {
				hideTime_ += Time.deltaTime;
				if (hideTime_ >= hideTime) {
					Set(true);
					hideTime_ = 0f;
				}
			}
		}
    }

	private void OnFirstPlayerRevive()
	{
		// When prr is false, revives leave the current cycle running.
		if (!prr) {
			return;
		}
		delay = initDelay;
		hideTime_ = 0f;
		displayTime_ = 0f;
		fadeTime_ = 0f;
        Set(initHide);
	}

	protected override void AddEvent ()
	{
		Game.E_PlayerJump += OnPlayerJump;
		Game.E_FirstPlayerRevive += OnFirstPlayerRevive;
	}

	protected override void RemoveEvent ()
	{
		Game.E_PlayerJump -= OnPlayerJump;
		Game.E_FirstPlayerRevive -= OnFirstPlayerRevive;
	}

	private void OnPlayerJump()
	{
		if (!useJumpInduction) {
			return;
		}
		// Each jump flips the state and starts a fresh fade from the current progress reset to 0.
		Set (!isHide);
	}
}
