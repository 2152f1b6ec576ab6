/*
 * A chest that, on interaction, grants named resources and items to the target and lists each one
 * in an unlock panel. It then stores an archive flag keyed by the class name and shows the open
 * sprite with interaction turned off. OnInit reads the same flag, so a chest opened earlier starts
 * open.
 */
using UnityEngine;

[SkillInfo(Name = "宝箱")]
public class SK_TreasureBox : InteractiveSkill
{
	[Info(Name = "奖励物品")] public ItemData[] ids;  // 物品
	[Info(Name = "奖励物品数量")] public int[] idcs;  // 物品数量
	[Info(Name = "奖励资源名字")] public string[] rName;  // 资源名字
	[Info(Name = "奖励资源数量")] public int[] rCount;
	[Info(Name = "开启图标", SetType = typeof(Sprite))] public string openIcon = "TreasureBox_Open2";
	[Info(Name = "关闭图标", SetType = typeof(Sprite))] public string closeIcon = "TreasureBox";


	protected override void OnInit()
	{
		base.OnInit();

		if(unit.ContainsArchiveData(GetType().Name))
		{
			SetState(true);
		}
	}


	public override string GetPromptText()
	{
		return "@<InteractionTreasureBox>";
	}

	public override void OnInteraction(Unit target)
	{
		base.OnInteraction(target);

		UI_UnlockPanel up = UI_UnlockPanel.Create();

		if(rName != null)
		{
			for(int i = 0; i < rName.Length; i++)
			{
				// Counts pair with names by index. A name with no count adds 1 of the resource,
				// but the panel shows 0.
				if(rCount != null && rCount.Length > i)
				{
					GameResourceData drd = GameResourceManager.GetResourceData(rName[i]);
					if(drd != null)
					{
						up.Add(drd.icon, null, rCount[i]);
						GameResourceManager.AddResource(drd.name, rCount[i]);
					}
				}
				else
				{
					GameResourceData drd = GameResourceManager.GetResourceData(rName[i]);
					if(drd != null)
					{
						up.Add(drd.icon, null, 0);
						GameResourceManager.AddResource(drd.name, 1);
					}
				}
			}
		}

		// Items are granted only if the target has SK_ItemControl, while resources above are
		// granted regardless.
		SK_ItemControl ic = (SK_ItemControl)target.GetSkill(typeof(SK_ItemControl));

		if(ic != null && ids != null)
		{
			for(int i = 0; i < ids.Length; i++)
			{
				if(idcs != null && idcs.Length > i)
				{
					// Each copy is added singly, so a count of zero or less adds nothing but still
					// shows an entry.
					for(int j = 0; j < idcs[i]; j++)
					{
						ic.Add(ids[i]);
					}

					up.Add(ids[i].GetSprite(), null, idcs[i]);
				}
				else
				{
					ic.Add(ids[i]);
					up.Add(ids[i].GetSprite(), null, 0);
				}
			}
		}

		// 存档
		unit.AddArchiveData(GetType().Name, true);
		SetState(true);
	}

	private void SetState(bool be)
	{
		// CanInteractive is written only between clearing lockCanInteractiveState and setting it
		// again.
		lockCanInteractiveState = false;

		if(be)
		{
			unit.SetSprite(SpriteManager.GetSprite(openIcon), true);
			CanInteractive = false;
		}
		else
		{
			unit.SetSprite(SpriteManager.GetSprite(closeIcon), true);
			CanInteractive = true;
		}

		lockCanInteractiveState = true;
	}
}
