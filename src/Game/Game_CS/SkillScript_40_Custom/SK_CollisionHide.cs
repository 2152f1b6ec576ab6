/*
 * A target unit touching this block from an enabled side starts a fade-out. When the fade ends,
 * Hide disables c2d, sets the sprite alpha to 0 and starts the resetTime countdown. If canReset is
 * true, the countdown's end calls Show, which re-enables c2d and fades the sprite back in.
 * fadeTime_ is the fade progress and runs from 1 down to 0; isHide picks the fade's direction. If
 * adID resolves to animation data, that animation plays during the fade, and the default sprite is
 * restored afterwards. The first-player-revive event can bring a hidden block back at once.
 */
using UnityEngine;

/// <summary>
/// 碰撞隐藏
/// </summary>
[SkillInfo(Name = "碰撞隐藏", AffectTargetType = "Player", TargetType = SkillData.TargetType.PlayerUnit)]
public class SK_CollisionHide : Skill
{
	/// <summary>
	/// 渐变所需时间
	/// </summary>
	[Info(Name = "渐变所需时间")]
	public float fadeTime = 0.75f;
	/// <summary>
	/// Normalized fade progress, where 1 means the fade has just started and 0 or less means no
	/// fade is running.
	/// </summary>
	private float fadeTime_;

	/// <summary>
	/// 可否恢复
	/// </summary>
	[Info(Name = "可否恢复")]
	public bool canReset = true;

	/// <summary>
	/// 恢复所需时间
	/// </summary>
	[Info(Name = "恢复所需时间")]
	public float resetTime = 2f;
	/// <summary>
	/// Seconds left before Show; only counted down while it is positive and canReset is true.
	/// </summary>
	private float resetTime_;

	/// <summary>
	/// 玩家死亡立即恢复
	/// </summary>
	[Info(Name = "玩家死亡立即恢复")]
	public bool playerDeathReset = true;

	/// <summary>
	/// 使用动画
	/// </summary>
	[Info(Name="使用动画",SetType=typeof(AnimationData))]
	public string adID = "Brick_Danger";
	private AnimationData ad;

	/// <summary>
	/// 隐藏
	/// </summary>
	private bool isHide;
	/// <summary>
	/// Set to the inverse of canReset, so the floating text in Hide only appears for blocks that
	/// never come back.
	/// </summary>
	private bool useFT;

	/// <summary>
	/// Sprite captured at init and put back whenever the fade animation is cleared in Hide or Show.
	/// </summary>
	private Sprite defSp;
	private SpriteRenderer sr;

	/// <summary>
	/// 碰撞上方允许运行
	/// </summary>
	[Info(Name="碰撞上方运行")]
	public bool collisionUpRun = true;

	/// <summary>
	/// 碰撞下方允许运行
	/// </summary>
	[Info(Name="碰撞下方运行")]
	public bool collisionDownRun = true;

	/// <summary>
	/// 碰撞左方允许运行
	/// </summary>
	[Info(Name="碰撞左方运行")]
	public bool collisionLeftRun = true;

	/// <summary>
	/// 碰撞右方允许运行
	/// </summary>
	[Info(Name="碰撞右方运行")]
	public bool collisionRightRun = true;
		
	protected override void OnInit()
	{
		sr = unit.us.sr;
		ad = GameData.GetInstance().ada.GetAnimationData (adID);
		if (ad != null) {
			// ad is replaced by the object Tool.CopyOjbect returns; the Idle playTime written on
			// collision goes to that object.
			ad = (AnimationData)Tool.CopyOjbect (ad);
		}
		defSp = sr.sprite;
		useFT = !canReset;
	}

	protected override void AddEvent ()
	{
		base.AddEvent ();
		Game.E_FirstPlayerRevive += OnFirstPlayerRevive;
	}

	protected override void RemoveEvent ()
	{
		base.RemoveEvent ();
		Game.E_FirstPlayerRevive -= OnFirstPlayerRevive;
	}

	/// <summary>
	/// 玩家第一次重生调用
	/// </summary>
	public void OnFirstPlayerRevive ()
	{
		// Only a hidden block that is allowed to reset is restored here; nothing happens while it
		// is visible.
		if (playerDeathReset && isHide && canReset) {
			Show ();
			// Show leaves a fade-in running; zeroing fadeTime_ right after cancels it, so the
			// sprite stays at alpha 1 and is visible immediately.
			fadeTime_ = 0f;
		}
	}

	public override void OnEnter_CollisionInfo (UnitCollider.CollisionInfo ci)
	{
		base.OnEnter_CollisionInfo (ci);
		//判断是否是玩家单位
		if (sr != null && TargetDetection(ci.unit)) {
			// Each of the four sides can be disabled on its own; a hit from a disabled side
			// returns before any state changes.
			if (ci.cd == UnitCollider.CollisionInfo.CollisionDirection.Left && !collisionLeftRun) {
				return;
			} else if (ci.cd == UnitCollider.CollisionInfo.CollisionDirection.Right && !collisionRightRun) {
				return;
			} else if (ci.cd == UnitCollider.CollisionInfo.CollisionDirection.Up && !collisionUpRun) {
				return;
			} else if (ci.cd == UnitCollider.CollisionInfo.CollisionDirection.Down && !collisionDownRun) {
				return;
			}
			// The animation is only set when the unit has none, so repeated touches do not restart
			// it.
			if (ad != null && unit.GetUnitAnimation() == null) {
				AnimationInfoData aid = ad.GetAnimationInfoData ("Idle");
				if (aid != null) {
					// Matching Idle's playTime to fadeTime makes the animation last as long as the
					// fade.
					aid.playTime = fadeTime;
				}
				unit.SetUnitAnimation (ad);
			}
			isHide = true;
			// A fade already in progress is not restarted by further touches.
			if (fadeTime_ <= 0f) {
				fadeTime_ = 1f;
			}
		}
	}

	public override void OnUpdate ()
	{
		if (resetTime_ > 0f && canReset) {
			resetTime_ -= Time.deltaTime;
			if (resetTime_ <= 0f) {
				Show();
			}
		}
		if (fadeTime_ > 0f) {
			// Progress drops by deltaTime/fadeTime each frame. For example, with fadeTime 0.75 and
			// a 0.015 s frame it drops 0.02 per frame, so the fade takes about 50 frames.
			// Mathf.Lerp clamps, so a negative value still gives the end alpha.
			fadeTime_ -= Time.deltaTime / fadeTime;
			if (isHide) {
				// While hiding, alpha follows fadeTime_ from 1 down to 0; otherwise it rises from
				// 0 to 1 as fadeTime_ falls.
				SetSpriteAlpha (Mathf.Lerp (0f, 1f, fadeTime_));
			} else {
				SetSpriteAlpha (Mathf.Lerp (1f, 0f, fadeTime_));
			}
			if (fadeTime_ <= 0f && isHide) {
				Hide ();
			}
		}
	}

	private void SetSpriteAlpha(float value)
	{
		if (sr) {
			Color color = sr.color;
			color.a = value;
			sr.color = color;
		}
	}

	private UI_FloatingText ft;
	private void Hide()
	{
		// The ft null check limits this to the first Hide of the skill's lifetime.
		if (useFT && ft == null) {
			ft = UI_FloatingTextManager.CreateFloatingText ("消失", unit.GetPos (0));
			ft.SetPivot (new Vector2 (0.5f,0.5f));
			ft.Delete_I(2f);
		}
		fadeTime_ = 0f;
		resetTime_ = resetTime;
		// Turning off c2d is what stops further collisions while the block is hidden.
		c2d.enabled = false;
		SetSpriteAlpha(0f);
		if (ad != null) {
			unit.SetUnitAnimation (null);
			unit.SetSprite (defSp);
		}
	}
	
	private void Show()
	{
		// Zeroing resetTime_ stops the countdown if Show came from the revive event.
		resetTime_ = 0f;
		c2d.enabled = true;
		SetSpriteAlpha(1f);
		fadeTime_ = 1f;
		isHide = false;
		if (ad != null) {
			unit.SetUnitAnimation (null);
			unit.SetSprite (defSp);
		}
	}
}
