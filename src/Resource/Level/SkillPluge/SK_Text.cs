/*
 * Turns the unit's collider into a trigger and shows a description panel above the unit while one
 * matching unit overlaps it. The panel is destroyed when that same unit leaves.
 */
using UnityEngine;

public class SK_Text : Skill
{
	[Info(Name = "文本")]
	public string text;  // 文本
	public string labelText;  // 标题文本
	UI_Describe describe;
	Unit collideUnit;
	public int labelFontSize = 30;  // 标题文本字体大小
	public int textFontSize = 20;  // 内容文本字体大小


	protected override void OnInit()
	{
		if(unit.us.GetComponent<Collider2D>())
		{
			unit.us.GetComponent<Collider2D>().isTrigger = true;
		}
	}


	public override void OnEnter_Unit(Unit unit)
	{
		// Only one overlapping unit is tracked at a time, so later arrivals are ignored until it
		// exits.
		if(collideUnit) return;
		if(string.IsNullOrEmpty(text)) return;

		if(!describe)
		{
			describe = UI_Describe.Create(this.unit.UD.name, text);
		}

		describe.transform.position += new Vector3(0, 2.5f, 0);
		describe.SetSize(new Vector2(450, 250));
		describe.SetLabelFontSize(labelFontSize);
		describe.SetTextFontSize(textFontSize);
		// The label "@Name" keeps the panel's default title, which is the unit's name passed to
		// Create.
		if(labelText != null && !labelText.Equals("@Name")) describe.SetText(labelText, text);
		collideUnit = unit;
	}

	public override void OnExit_Unit(Unit unit)
	{
		if(collideUnit != unit) return;

		if(describe)
		{
			Object.Destroy(describe.gameObject);
		}

		collideUnit = null;
	}
}
