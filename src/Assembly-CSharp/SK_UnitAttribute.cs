/*
 * Stores a unit's name, health, maximum health and invincibility, with getters and setters exposed
 * through FunctionInfo attributes. Health resets to maxHP at init and on revive.
 */
using UnityEngine;

[SkillInfo(Name = "单位属性")]
[FunctionClassInfo(Name = "技能_单位属性")]
public class SK_UnitAttribute : Skill {

	[Info(Name = "名字")]
	public string unitName;

	[Info(Name = "最大血量")]
	public float maxHP = 10;

	[Info (Name = "使用系统血条UI")] 
	public bool useHPUI;

	[Info (Name = "是否无敌")] 
	public bool isInvincible;

	public float hp;


	public SK_UnitAttribute ()
	{}

	public override void OnRevive ()
	{
		base.OnRevive ();
		hp = maxHP;
	}

	protected override void OnInit ()
	{
		base.OnInit ();
		hp = maxHP;
	}

	[FunctionInfo (Name = "设置血量", Text = "设置·的血量为·")] 
	public void SetHP (float value)
	{
		// The value is not clamped, so values above maxHP or below zero are stored as given.
		hp = value;
	}

	[FunctionInfo (Name = "血量", Text = "·的血量", Type = "R")] 
	public float GetHP ()
	{
		return hp;
	}

	[FunctionInfo (Name = "设置最大血量", Text = "设置·的最大血量为·")] 
	public void SetMaxHP (float value)
	{
		// Current hp is left as is; a new maximum only refills health at the next init or revive.
		maxHP = value;
	}

	[FunctionInfo (Name = "最大血量", Text = "·的最大血量", Type = "R")] 
	public float GetMaxHP ()
	{
		return maxHP;
	}

	[FunctionInfo (Name = "设置无敌状态", Text = "设置·的无敌状态为·")] 
	public void SetInvincible (bool be)
	{
		isInvincible = be;
	}

	[FunctionInfo (Name = "是无敌的", Text = "·是无敌的", Type = "R")] 
	public bool IsInvincible ()
	{
		return isInvincible;
	}

}
