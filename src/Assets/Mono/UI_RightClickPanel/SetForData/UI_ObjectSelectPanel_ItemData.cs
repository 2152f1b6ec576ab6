/*
 * Lists item entries from the game data's item array as buttons under rootNode, each with the
 * item's sprite and name. Create attaches the component and registers ItemData, and Init binds it
 * to the item array. UpdateData rebuilds the list from the available items. The single-entry
 * overrides run the base handling before adding or refreshing one node.
 */
using UnityEngine;

public class UI_ObjectSelectPanel_ItemData : UI_ObjectSelectPanel_Root
{

    protected override void AddData(object data)
    {
        base.AddData(data);
        AddItemData((ItemData)data);
    }

    protected override void UpdateData(UI_ButtonNode bn, object data)
    {
        base.UpdateData(bn, data);
        UpdateItemData(bn, (ItemData)data);
    }

    void AddItemData(ItemData id)
    {
        UI_ButtonNode bn = rootNode.Add(id.name, id);
        UpdateItemData(bn, id);
    }

    void UpdateItemData(UI_ButtonNode bn, ItemData id)
    {
        bn.SetSprite(id.GetSprite());
        bn.SetText(id.name);
        UpdateObjectData(bn, id);
    }

    public override void UpdateData()
    {
        base.UpdateData();
        ItemData[] idList = GameData.GetInstance().ida.GetAllAvailableDataArray<ItemData>();
        // Logs how many available items were returned before the list is rebuilt.
        Debug.Log(idList.Length + "_____");
        for (int i = 0; i < idList.Length; i++)
        {
            ItemData id = idList[i];
            AddItemData(id);
        }
    }

    public static UI_ObjectSelectPanel_ItemData Create(UI_ButtonNode rootNode)
    {
        UI_ObjectSelectPanel_ItemData self = rootNode.gameObject.AddComponent<UI_ObjectSelectPanel_ItemData>();
        self.rootNode = rootNode;
        self.AddDataType(typeof(ItemData));
        return self;
    }

    protected override void Init()
    {
        base.Init();
        SetDataArray(GameData.GetInstance().ida);
    }
}
