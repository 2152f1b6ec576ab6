/*
 * Replays a recorded unit as a sprite, with one Run call per physics step. Recorded actions are
 * applied in order: each waits out its own time, then sets a new target position, rotation, scale
 * and hidden state, and the sprite moves toward the target over waitFrame steps. A live unit can
 * be attached so it is carried along invisibly, switching the active level along with the
 * recording. When the actions run out, the object deletes itself unless autoDelete is off.
 */
using System;
using UnityEngine;

public class UnitPlayback : MonoBehaviour
{
	public UnitRECInfo uri;

	private UnitRECAction[] uraArray;

	public bool autoDelete = true;

	private string levelID;

	private string ani;

	private Vector2 targetPos;

	private Vector2 pos;

	private UI_FloatingText ft;

	private UnitAnimation ua;

	private bool isHide;

	private SpriteRenderer sr;

	/// <summary>
	/// Seconds spent with no action left; counted only when autoDelete is off.
	/// </summary>
	public float noUraWaitTime;

	public bool syncLevel;

	private Level level;

	private Color defColor;

	private int playbackIndex;

	private UnitRECAction ura;

	private int waitFrame;

	/// <summary>
	/// Countdown of interpolation steps left toward targetPos; reset to waitFrame each time the
	/// target is reached.
	/// </summary>
	private int waitFrame_;

	private bool isPause;

	private Unit assUnit;

	private bool isEnd;

	/// <summary>
	/// Recorded scales are multiplied by this before being applied.
	/// </summary>
	private float defScale = 1.75f;

	public bool AnimationNameComparison(string name)
	{
		return this.ani != null && this.ani.Equals(name);
	}

	public Level GetLevel()
	{
		return this.level;
	}

	public void SetLevel(Level level)
	{
		if (level == null)
		{
			return;
		}
		this.level = level;
		base.transform.SetParent(level.transform);
		if (this.ft != null)
		{
			this.ft.SetLevel(level);
		}
	}

	public void Delete()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}

	/// <summary>
	/// Keeps only the actions not yet played, appends the new ones and restarts at index 0. For
	/// example, 5 stored actions with playbackIndex 3, plus 2 new ones, give an array of 4.
	/// </summary>
	public void AddUnitRECAction(UnitRECAction[] uras)
	{
		if (uras == null)
		{
			return;
		}
		if (this.uraArray == null)
		{
			this.uraArray = new UnitRECAction[0];
		}
		int num = this.uraArray.Length - this.playbackIndex;
		UnitRECAction[] array = new UnitRECAction[num + uras.Length];
		if (num > 0)
		{
			Array.Copy(this.uraArray, this.playbackIndex, array, 0, num);
		}
		uras.CopyTo(array, num);
		// Only the new actions get their countdown reset; the kept ones continue from where they
		// were.
		for (int i = 0; i < uras.Length; i++)
		{
			uras[i].waitTime_ = uras[i].waitTime;
		}
		this.uraArray = array;
		this.playbackIndex = 0;
	}

	public static UnitPlayback Create(UnitRECInfo uri)
	{
		UnitPlayback unitPlayback = UnitPlayback.Create(uri.uras, uri.ani, uri.color);
		unitPlayback.waitFrame = uri.waitFrame;
		if (uri.playerName != null)
		{
			unitPlayback.ft = UI_FloatingTextManager.CreateFloatingText(uri.playerName, unitPlayback.transform);
			unitPlayback.ft.SetOffset(new Vector2(0f, 0.25f));
			unitPlayback.ft.SetColor(new Color(1f, 1f, 1f, unitPlayback.defColor.a));
		}
		return unitPlayback;
	}

	/// <summary>
	/// Without a recorded animation, "Player" is used; without a recorded color, the renderer's own
	/// color becomes the default.
	/// </summary>
	private static UnitPlayback Create(UnitRECAction[] uraArray, string ani, ColorData c)
	{
		if (ani == null)
		{
			ani = "Player";
		}
		UnitPlayback component = OBJ.Create("Tool/UnitPlayback", null).GetComponent<UnitPlayback>();
		component.sr = component.GetComponent<SpriteRenderer>();
		component.ua = component.GetComponent<UnitAnimation>();
		component.ua.SetAnimationData(GameData.GetInstance().ada.GetAnimationData(ani));
		if (c != null)
		{
			component.defColor = c.ToColor();
		}
		else
		{
			component.defColor = component.sr.color;
		}
		if (uraArray != null && uraArray.Length > 0)
		{
			for (int i = 0; i < uraArray.Length; i++)
			{
				// waitTime_ is the working countdown, so waitTime keeps the recorded value.
				uraArray[i].waitTime_ = uraArray[i].waitTime;
			}
		}
		component.uraArray = uraArray;
		return component;
	}

	public void SetAlpha(float a)
	{
		if (this.sr != null)
		{
			Color color = this.sr.color;
			color.a = a;
			this.sr.color = color;
			// Stored as the default so that later hide and unhide keep this alpha.
			this.defColor = this.sr.color;
		}
	}

	private UnitRECAction GetURA()
	{
		if (this.uraArray == null || this.uraArray.Length <= 0)
		{
			return null;
		}
		if (this.playbackIndex >= this.uraArray.Length)
		{
			return null;
		}
		return this.uraArray[this.playbackIndex];
	}

	/// <summary>
	/// Fast-forwards: every step but the last runs with visuals skipped while state still advances,
	/// and the last step applies position, color and animation. A frame of 0 or less does nothing.
	/// </summary>
	public void SetFrame(int frame)
	{
		if (frame > 0)
		{
			for (int i = 0; i < frame - 1; i++)
			{
				this.Run(true);
			}
			this.Run(false);
		}
	}

	public void SetPos(Vector2 v)
	{
		base.transform.position = new Vector3(v.x, v.y, -0.01f);
	}

	public void Pause()
	{
		this.isPause = true;
	}

	public void UnPause()
	{
		this.isPause = false;
	}

	public void SetAssUnit(Unit unit)
	{
		this.assUnit = unit;
		if (unit == null)
		{
			if (this.ft != null)
			{
				this.ft.SetColor(new Color(1f, 1f, 1f, this.defColor.a));
			}
		}
		else
		{
			// The unit is made invisible and weightless and is parented at the sprite's origin so
			// it moves with the playback. The view switches to the recording's level, and the
			// camera is reset one frame later.
			unit.SetAlpha(0f, false);
			unit.uc.Box.edgeRadius = 0.1f;
			unit.cu.r2d.gravityScale = 0f;
			unit.transform.SetParent(base.transform);
			unit.transform.localPosition = Vector2.zero;
			Level level = LevelManager.GetLevel(this.levelID);
			if (level != null && LevelManager.CurrentLevel != level)
			{
				LevelManager.SelectLevel(level);
				Timer.Create_DelayFrame(new Data.D_Void(this.SetGameCamera), 1);
			}
			if (this.ft != null)
			{
				this.ft.SetColor(new Color(1f, 1f, 0f, this.defColor.a));
			}
		}
	}

	public void Run(bool isSetFrame = false)
	{
		if (this.isEnd)
		{
			return;
		}
		// While paused, the sprite is moved to Data.NullVector2 and nothing advances.
		if (this.isPause)
		{
			this.SetPos(Data.NullVector2);
		}
		else if (this.waitFrame_ > 0)
		{
			this.waitFrame_--;
			if (!isSetFrame)
			{
				// Interpolates from pos to targetPos. With waitFrame 4, the counter goes 3, 2, 1,
				// 0, giving fractions 0.25, 0.5, 0.75 and 1. With waitFrame 0 this branch is never
				// taken and the sprite snaps to each target.
				this.SetPos(Vector2.Lerp(this.pos, this.targetPos, 1f - (float)this.waitFrame_ / (float)this.waitFrame));
			}
		}
		else
		{
			if (!isSetFrame)
			{
				this.SetPos(this.targetPos);
			}
			this.pos = this.targetPos;
			this.waitFrame_ = this.waitFrame;
			if (!isSetFrame)
			{
				if (this.assUnit != null)
				{
					this.assUnit.transform.localPosition = Vector2.zero;
				}
				// Hidden steps are shown red, with the animation paused.
				if (this.isHide)
				{
					this.sr.color = new Color(1f, 0f, 0f, this.defColor.a);
					this.ua.Pause();
				}
				else
				{
					this.sr.color = this.defColor;
					this.ua.UnPause();
				}
			}
			this.ura = this.GetURA();
			// With no actions left, an attached unit is handed back to the current level before
			// the playback deletes itself.
			if (this.ura == null)
			{
				if (this.assUnit != null)
				{
					this.assUnit.SetLevel(LevelManager.CurrentLevel);
				}
				if (this.autoDelete)
				{
					this.Delete();
					return;
				}
				this.noUraWaitTime += Time.fixedDeltaTime;
			}
			else
			{
				// Level and animation changes apply as soon as the action is reached, before its
				// wait time has run out.
				if (this.ura.levelID != null)
				{
					this.levelID = this.ura.levelID;
					Level level = LevelManager.GetLevel(this.levelID);
					if (level != null)
					{
						this.SetLevel(level);
						if (this.assUnit != null && LevelManager.CurrentLevel != level)
						{
							LevelManager.SelectLevel(level);
							Timer.Create_DelayFrame(new Data.D_Void(this.SetGameCamera), 1);
						}
					}
				}
				if (this.ura.ani != null && this.ura.ani != this.ani)
				{
					this.ani = this.ura.ani;
					this.ua.Play(this.ura.ani, false);
				}
				// At most one action completes per call; the return keeps the next action's
				// countdown from starting in the same step.
				if (this.ura.waitTime_ <= 0f)
				{
					if (this.ura.pos != null)
					{
						this.pos = base.transform.position;
						this.targetPos = this.ura.pos.ToVector2();
					}
					if (this.ura.rotate != null)
					{
						base.transform.eulerAngles = this.ura.rotate.ToVector3();
					}
					if (this.ura.scale != null)
					{
						base.transform.localScale = this.ura.scale.ToVector3() * this.defScale;
					}
					this.isHide = this.ura.isHide;
					this.playbackIndex++;
					return;
				}
				// Subtracts one physics step per call, so an action is applied on the first call
				// after its remaining time has reached zero or below.
				this.ura.waitTime_ -= Time.fixedDeltaTime;
			}
		}
	}

	private void SetGameCamera()
	{
		GameCamera.GetInstance().clt.Set(false);
	}
}
