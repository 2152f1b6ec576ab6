/*
 * Terrain skill that shifts every contacting unit along this unit's direction on each physics
 * step. It swaps between an idle and a running sprite as contacts are added and removed.
 */
using UnityEngine;

/// <summary>
/// 传送带
/// </summary>
[SkillInfo(Name = "传送带")]
public class SK_ConveyerBelt : TerrainSkill 
{
	[Info(Name = "反向运动")]
	public bool reverseMotion = false;
	
	[Info(Name = "图标", SetType = typeof(Sprite))]
	public string iconID = "ConveyerBelt";
	[Info(Name = "运行时图标", SetType = typeof(Sprite))]
	public string runIconID = "ConveyerBelt_Run";
	[Info(Name = "移动速度")]
	public float moveSpeed = 2;

	Vector2 dir;
	public override void OnAdd (UnitCollider.CollisionInfo ci)
	{
		base.OnAdd (ci);
		UpdateSprite();
	}

	public override void OnRemove (UnitCollider.CollisionInfo ci)
	{
		base.OnRemove (ci);
		UpdateSprite();
	}

	void UpdateSprite()
	{
		// list holds the current contacts from the base skill; any contact shows the running icon.
		if(list.Count>0)
		{
			unit.SetSprite(SpriteManager.GetSprite(runIconID),true);
		}else{
			unit.SetSprite(SpriteManager.GetSprite(iconID),true);
		}
	}

	public override void OnFixedUpdate ()
	{
		base.OnFixedUpdate ();
		dir = unit.GetDirection();
		if(reverseMotion)
		{
			dir *= -1;
		}
		for(int i = 0;i<list.Count;i++)
		{
			// The step is moveSpeed × dir × fixedDeltaTime; with speed 2, a direction of length 1
			// and 0.02 s, a unit moves 0.04 per step.
			list[i].unit.SetPos(list[i].unit.GetPos()+moveSpeed*dir*Time.fixedDeltaTime);
		}
	}

}
