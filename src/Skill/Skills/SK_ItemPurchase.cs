/*
 * Trade skill that sells an item. On start it shows the item's sprite and makes the collider a
 * trigger. Entering units that pass the target check see the item's effect text. A successful
 * trade gives the item to the buyer's SK_ItemControl and, unless repurchase is allowed, deletes
 * this unit.
 */
using UnityEngine;

/// <summary>
/// 物品购买
/// </summary>
[SkillInfo(Name = "物品购买",TargetType = SkillData.TargetType.PlayerUnit)]
public class SK_ItemPurchase : TradeSkill {

	[Info(Name = "物品数据",SetType = typeof(ItemData))]
	public string itemID;
	[Info(Name = "可重复购买")]
	public bool canRePurchase = false;
	ItemData itemData;
	Unit targetUnit;
	protected override void OnStart ()
	{
		base.OnStart ();
		itemData = GameData.GetInstance().ida.GetItemData(itemID);
		if(itemData!=null)
		{
			unit.SetSprite(itemData.GetSprite(),true);
			if(c2d)
			{
				c2d.isTrigger = true;
			}
		}
	}

	public override void OnSuccessTrade (GameResourceData grd)
	{
		base.OnSuccessTrade (grd);
		if(!canRePurchase)
		{
			if(GameWorld.IsWorldMode)
			{
				// In world mode the deletion is permanent; otherwise a plain Delete is used.
				unit.PermanentlyDelete();
			}else{
				unit.Delete();
			}
		}
		// targetUnit is the last unit that entered and passed TargetDetection, not a parameter of
		// the trade.
		SK_ItemControl ik = (SK_ItemControl)targetUnit.GetSkill(typeof(SK_ItemControl));
		if(ik!=null)
		{
			ik.Add(itemData);
		}
	}

	public override string GetPromptText ()
	{
		return "购买 <color=yellow>["+itemData.name+"]</color>\n"+base.GetPromptText();
	}

	public override void OnEnter_Unit (Unit targetUnit)
	{
		// Without item data, the base enter handling is skipped as well.
		if(itemData==null)
			return;
		base.OnEnter_Unit (targetUnit);
		if(TargetDetection(targetUnit))
		{
			UI_InfoPanel.ClearInfo();
			UI_InfoPanel.AddInfo("<color=yellow>[物品效果]</color>\n"+itemData.text,0);
			this.targetUnit = targetUnit;
		}
	}

	public override void OnExit_Unit (Unit targetUnit)
	{
		base.OnExit_Unit (targetUnit);
		if(this.targetUnit == targetUnit)
		{
			UI_InfoPanel.ClearInfo();
		}
	}
}
