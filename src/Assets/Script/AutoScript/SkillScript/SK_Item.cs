/*
 * Turns the unit into an item pickup or shop entry. OnStart loads the item data, shows its sprite,
 * makes a free item cost nothing and restores saved stock. Check, the prompt texts and
 * OnSuccessTrade adapt the trade to needBuy and stock. When a unit of the available type enters,
 * the item's info panel appears and that unit is remembered; it then receives the item when a
 * trade succeeds, and leaving clears the panel.
 */
using UnityEngine;

//物品技能
[SkillInfo(Name = "物品")]
public class SK_Item : TradeSkill
{
    [Info(Name = "物品数据", SetType = typeof(ItemData))]
    public string itemID;
    [Info(Name = "需要购买")]
    public bool needBuy;

    [Info(Name = "显示物品信息")]
    public bool showItemInfo = true;
    [Info(Name = "显示物品名字")]
    public bool showItemName = true;
    [Info(Name = "显示物品描述")]
    public bool showItemText = true;
    [Info(Name = "显示物品库存")]
    public bool showItemStock = true;
    [Info(Name = "使用物品特效")]
    public bool useItemEffect = true;


    /// <summary>
    /// A positive stock counts down per trade, zero means none left, and a negative value means
    /// unlimited, as StockText shows.
    /// </summary>
    [Info(Name = "库存")]
    public int stock = 1;
    public string StockText
    {
        get
        {
            if (stock > 0) return stock.ToString();
            else if (stock == 0) return "无";
            else return "无限";
        }
    }

    ItemData item;
    [Info(Name = "可获得目标类型")]
    public string availableTargetType = "HostPlayer";
    Unit targetUnit;
    UI_InfoPanel.UI_TextInfo itemTI;

    protected override void OnStart()
    {
        base.OnStart();
        interactiveUnitTargetType = availableTargetType;
        item = GameData.GetInstance().ida.GetItemData(itemID);
        if (item != null)
        {
            promptTextOffset = new Vector2(0, 0.5f);
            unit.SetSize(new Vector2(0.64f, 0.64f));
            unit.SetSprite(item.GetSprite(), true);
            unit.SetScale(new Vector2(0.6f, 0.6f));
            if (!needBuy)
                needResourceCount = 0;
            if (c2d)
            {
                c2d.isTrigger = true;
            }

            if (useItemEffect)
                PrefabManager.CreatePrefab("SE_Item", this.transform);
        }
        // Stock saved under this type's name overrides the configured value, so a bought-out item
        // stays bought out.
        if (unit.ContainsArchiveData(this.GetType().Name))
        {
            stock = unit.GetArchiveData<int>(this.GetType().Name);
        }
    }

    public override bool Check(GameResourceData grd)
    {
        if (needBuy)
            return base.Check(grd);
        else
        {
            // A free item can be taken as long as stock is not zero, so negative stock allows
            // unlimited pickups.
            if (stock == 0)
                return false;
            else
                return true;
        }
    }

    public override void OnSuccessTrade(GameResourceData grd)
    {
        base.OnSuccessTrade(grd);
        // For example, stock 1 drops to 0, the unit is permanently deleted and 0 is saved.
        // Negative stock is never changed or saved.
        if (stock > 0)
        {
            if (stock > 0)
                stock--;
            if (stock == 0)
            {
                unit.PermanentlyDelete();
            }
            unit.AddArchiveData(this.GetType().Name, stock);
        }
        // The receiver is the unit last recorded by OnEnter_Unit.
        SK_ItemControl sk = (SK_ItemControl)targetUnit.GetSkill(typeof(SK_ItemControl));
        if (sk != null)
        {
            sk.Add(item);
        }
        UpdateItemTextInfo();
    }

    public override string GetPromptText()
    {
        if (needBuy)
        {
            return "购买 <color=yellow>[" + item.name + "]</color>\n" + base.GetPromptText();
        }
        else
            return "@<InteractionItem>";
    }

    public override string GetSuccessTradeText()
    {
        if (needBuy)
        {
            return base.GetSuccessTradeText();
        }
        else
            return "获取物品";
    }

    public override string GetFailureTradeText()
    {
        if (stock == 0)
            return "库存不足！";
        else
            return base.GetFailureTradeText();
    }

    public override void OnEnter_Unit(Unit targetUnit)
    {
        // Without loaded item data the unit reacts to no entering unit at all, not even through
        // the base handling.
        if (item == null)
            return;
        base.OnEnter_Unit(targetUnit);
        if (TargetDetection(targetUnit, InteractiveUnitTargetType))
        {
            UI_InfoPanel.ClearInfo();
            itemTI = UI_InfoPanel.AddInfo(string.Empty);
            UpdateItemTextInfo();
            this.targetUnit = targetUnit;
        }
    }

    void UpdateItemTextInfo()
    {
        if (itemTI)
        {
            // str stays null when showItemInfo is off, so the panel text is left unchanged.
            string str = null;
            if (showItemInfo)
            {
                str = string.Empty;
                if (showItemName && item.name != null && item.name != string.Empty)
                {
                    str += "<color=yellow>[" + item.name + "]</color>";
                }
                if (showItemText && item.text != null && item.text != string.Empty)
                {
                    // Without a name line, the text gets an item-effect heading instead.
                    if (str == string.Empty)
                    {
                        str += "<color=yellow>[物品效果] </color>\n" + item.text;
                    }
                    else
                        str += "\n" + item.text;
                }
                if (showItemStock)
                {
                    str += "\n\n库存 : " + StockText;
                }
            }
            if (str != null)
            {
                itemTI.SetText(str);
            }
        }
    }

    public override void OnExit_Unit(Unit targetUnit)
    {
        base.OnExit_Unit(targetUnit);
        // Only the recorded unit clears the panel when it leaves.
        if (this.targetUnit == targetUnit)
        {
            UI_InfoPanel.ClearInfo();
            itemTI = null;
        }
    }
}
