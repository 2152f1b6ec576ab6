/*
 * The sprite starts fully transparent. A target unit entering makes it opaque, and it can fade out
 * again once no colliding units remain. A positive fadeTime sets how long that fade takes; the
 * default of -1 keeps the sprite shown for good.
 */
using UnityEngine;

/// <summary>
/// 碰撞显示
/// </summary>
[SkillInfo(Name = "碰撞显示", AffectTargetType = "Player")]
public class SK_CollisionShow : Skill
{

	/// <summary>
	/// 重新隐藏所需时间
	/// </summary>
	[Info(Name = "重新隐藏所需时间")]
	public float fadeTime = -1f;
	private float fadeTime_;

	private SpriteRenderer sr;
	
	protected override void OnInit ()
	{
		sr = unit.us.sr;
		if (sr) {
			Color color = sr.color;
			color.a = 0f;
			sr.color = color;
		}
	}
	
	public override void OnEnter_Unit (Unit targetUnit)
	{
		base.OnEnter_Unit (targetUnit);
		if (TargetDetection(targetUnit) && sr) {
			Color color = sr.color;
			// The appear sound plays only when the sprite was not already fully opaque, so staying
			// inside or re-entering while visible is silent.
			if (color.a != 1f) {
				MusicManager.PlaySound(MusicManager.Get("IW_Appear"));
			}
			color.a = 1f;
			sr.color = color;
			fadeTime_ = 0f;
			IsReLoadSkill = true;
		}
	}

	public override void OnExit_Unit (Unit targetUnit)
	{
		base.OnExit_Unit (targetUnit);
		if (uc != null && uc.GetCollisionUnitCount() <= 0) {
			// The fade starts only when uc reports no colliding units left.
			fadeTime_ = 1f;
		}
	}

	public override void OnUpdate ()
	{
		if (fadeTime_ > 0f && fadeTime > 0f) {
			// With fadeTime 2, each second takes 0.5 off the progress, so alpha goes from 1 to 0
			// in 2 s.
			fadeTime_ -= Time.deltaTime / fadeTime;
			if (sr) {
				Color color = sr.color;
				color.a = Mathf.Lerp (0f, 1f, fadeTime_);
				sr.color = color;
			}
		}
	}
}
