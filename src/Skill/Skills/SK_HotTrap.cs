/*
 * Terrain skill that heats while units are in contact, dealing 1 damage to each of them every
 * burningTime seconds and cooling at the same rate when empty. The unit's color follows the heat.
 */
using UnityEngine;

/// <summary>
/// 炙热陷阱
/// </summary>
[SkillInfo(Name = "炙热陷阱")]
public class SK_HotTrap : TerrainSkill 
{
	[Info(Name = "烧灼时间")]
	public float burningTime = 1;

	float burningTime_;

	public Color c = Color.red;

	

	Color initColor;
	protected override void OnInit ()
	{
		base.OnInit ();
		initColor = unit.GetColor();
	}

	public override void OnUpdate ()
	{
		base.OnUpdate ();
		if(burningTime<=0)
		{
			return;
		}
		if(list.Count>0)
		{
			// burningTime_ is progress toward a hit: with burningTime 2 it gains 0.5 per second.
			burningTime_ += Time.deltaTime/burningTime;
			if(burningTime_>=1)
			{
				burningTime_ = 0;
				for(int i = 0;i<list.Count;i++)
				{
					list[i].unit.Damage(1);
				}
			}
		}else{
			if(burningTime_>0)
			{
				burningTime_ -= Time.deltaTime/burningTime;;
			}
		}
		unit.SetColor(Color.Lerp(initColor,c,burningTime_));
	}
}
