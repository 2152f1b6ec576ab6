/*
 * Shows content as text for target units standing in this trigger. With useFT, a floating text is
 * made once at init and both enter and exit return early. Otherwise, entering shows a barrage
 * entry, floating text or both, depending on the extended-settings pmMode and whether pmInfo is
 * set. Exiting marks the floating text for deletion. The static lastUnit and lastFT are shared by
 * all dialog boxes. Interacting opens a UI_DialogBox for this unit, or calls Next when one is
 * already open.
 */
using UnityEngine;

/// <summary>
/// 对话框
/// </summary>
[SkillInfo(Name = "对话框", AffectTargetType = "Player")]
public class SK_DialogBox : Skill
{
	/// <summary>
	/// 内容
	/// </summary>
	[Info(Name="内容")]
	public string content = "上面什么也没写！";

	/// <summary>
	/// 文字大小
	/// </summary>
	[Info(Name="文字大小")]
	public int fontSize = 14;

	/// <summary>
	/// 颜色
	/// </summary>
	[Info(Name="颜色")]
	public ColorData color = new ColorData (255, 255, 255, 255);

	/// <summary>
	/// 坐标偏移
	/// </summary>
	[Info(Name = "坐标偏移")]
	public Vector2 posOffset = new Vector2(0f,0.5f);

	/// <summary>
	/// 显示速度
	/// </summary>
	public float showSpeed = 0f;

	/// <summary>
	/// 显示时间
	/// </summary>
	public float showTime = 0f;

	/// <summary>
	/// 使用漂浮文字
	/// </summary>
	[Info(Name="使用漂浮文字")]
	public bool useFT = false;

	/// <summary>
	/// 使用漂浮文字模式
	/// </summary>
	private bool useFTMode = true;

	/// <summary>
	/// 弹幕信息
	/// </summary>
	public PlayerMessage.PMInfo pmInfo = null;
	private Unit interactionUnit;
	private UI_FloatingText ft;
	/// <summary>
	/// Shared by all instances. It records the last unit that got a floating text and that text, so
	/// the text is dropped when the unit moves on to another box.
	/// </summary>
	static Unit lastUnit;
	static UI_FloatingText lastFT;
	private UI_Barrage b;
	private bool useBarrageMode;

	protected override void OnInit ()
	{
        if (c2d)
        {
			c2d.isTrigger = true;
		}
		// 设置坐标.稍微前移一点
		transform.position += new Vector3(0f,0f,0.01f);
        if (useFT) {
			CreateFT();
		}
    }

	public override void OnEnter_Unit (Unit targetUnit)
	{
		if (useFT) {
			return;
		}
		base.OnEnter_Unit (targetUnit);
		// All enables both barrage and floating text, Roll enables only the barrage, and any other
		// mode enables only floating text.
		if (ExtendedSetInfoData.GetInstance().pmMode == ExtendedSetInfoData.PMMode.All) {
			useBarrageMode = true;
			useFTMode = true;
		} else if (ExtendedSetInfoData.GetInstance().pmMode == ExtendedSetInfoData.PMMode.Roll) {
			useBarrageMode = true;
			useFTMode = false;
		} else {
			useBarrageMode = false;
			useFTMode = true;
		}
		// Without pmInfo there is no barrage content, so this overrides pmMode and always falls
		// back to floating text only.
		if (pmInfo == null) {
			useBarrageMode = false;
			useFTMode = true;
		}
		// Only the first target is served; others entering while interactionUnit is set are
		// ignored until it exits.
		if (TargetDetection (targetUnit) && interactionUnit == null) {
			interactionUnit = targetUnit;
			if (useBarrageMode) {
				b = UI_BarragePanel.GetBarrage(this);
				// This box's existing barrage is reused unless its schedule is 0.75 or more. For
				// example, at 0.8 it is detached and a new one is added.
				if (b != null && b.GetSchedule() >= 0.75f) {
					b.obj = null;
					b = null;
				}
				if (b == null) {
					b = UI_BarragePanel.AddBarrage(pmInfo.content);
					b.obj = this;
				}
				b.SetColor(Color.yellow);
			}
			if (useFTMode) {
				// When the same unit reaches this box while another box's text is still
				// registered, that other text is marked for deletion, so the unit sees one text at
				// a time.
				if (lastUnit == targetUnit && lastFT != ft && lastFT != null) {
					lastFT.isDelete = true;
				}
				// An existing text is revived by clearing isDelete instead of being rebuilt.
				if (ft != null) {
					ft.isDelete = false;
				} else {
					CreateFT();
				}
				lastUnit = targetUnit;
				lastFT = ft;
			}
			if (pmInfo != null) {
				// PlayerMessage.cPM points at the box currently occupied; OnExit_Unit clears it
				// only if it still points here.
				PlayerMessage.cPM = this;
			}
        }
	}
	
	private UI_FloatingText CreateFT()
	{
		ft = UI_FloatingTextManager.CreateFloatingText (content, transform);
		ft.SetFontSize (fontSize);
		ft.SetOffset (posOffset);
		ft.SetColor (color.ToColor ());
		return ft;
	}

	public override void OnExit_Unit (Unit targetUnit)
	{
		if (useFT) {
			return;
		}
		base.OnExit_Unit (targetUnit);
		if (targetUnit == interactionUnit) {
			interactionUnit = null;
			if (b) {
				b.SetColor(Color.white);
			}
			// The statics are cleared only if they still hold this box's text, so they keep a
			// newer box's entry.
			if (lastUnit == targetUnit && lastFT == ft) {
				lastUnit = null;
				lastFT = null;
			}
			if (ft != null) {
				ft.isDelete = true;
			}
			if (PlayerMessage.cPM == this) {
				PlayerMessage.cPM = null;
			}
		}
	}

	public override void OnUnitInteraction (Unit target)
    {
        base.OnUnitInteraction(target);
        if (!UI_DialogBox.IsOpen())
        {
            interactionUnit = target;
            // A new box starts from content and takes showTime and showSpeed; both are 0 unless
            // set elsewhere.
            UI_DialogBox db = UI_DialogBox.Create_Unit(unit, content);
			db.SetShowTime(showTime);
			db.SetShowSpeed(showSpeed);
        }
        else
        {
            UI_DialogBox.Next();
        }
    }
}
