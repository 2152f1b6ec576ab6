/*
 * Lists the game background entries as buttons under rootNode, each showing the entry's background
 * sprite and name. Create attaches the component and registers GameBackgroundData, and Init binds
 * the panel to the background data array. UpdateData rebuilds the list from that array's available
 * entries. AddData and the two-argument UpdateData run the base handling before adding or
 * refreshing a single node.
 */
using UnityEngine;

public class UI_ObjectSelectPanel_GameBackgroundData : UI_ObjectSelectPanel_Root
{


    protected override void AddData(object data)
    {
        base.AddData(data);
        AddGameBackgroundData((GameBackgroundData)data);
    }

    protected override void UpdateData(UI_ButtonNode bn, object data)
    {
        base.UpdateData(bn, data);
        UpdateGameBackgroundData(bn, (GameBackgroundData)data);
    }

    void AddGameBackgroundData(GameBackgroundData gbd)
    {
        UI_ButtonNode bn = rootNode.Add(gbd.name, gbd);
        UpdateGameBackgroundData(bn, gbd);
    }

    void UpdateGameBackgroundData(UI_ButtonNode bn, GameBackgroundData gbd)
    {
        bn.SetSprite(gbd.GetBGSprite());
        bn.SetText(gbd.name);
        UpdateObjectData(bn, gbd);
    }

    public override void UpdateData()
    {
        base.UpdateData();
        // Only entries the array returns as available are listed. Each one goes through the same
        // add path that AddData uses for a new entry.
        GameBackgroundData[] gbdList = GameData.GetInstance().gbda.GetAllAvailableDataArray<GameBackgroundData>();


        for (int i = 0; i < gbdList.Length; i++)
        {
            GameBackgroundData gbd = gbdList[i];
            AddGameBackgroundData(gbd);
        }

    }

    public static UI_ObjectSelectPanel_GameBackgroundData Create(UI_ButtonNode rootNode)
    {
        UI_ObjectSelectPanel_GameBackgroundData self = rootNode.gameObject.AddComponent<UI_ObjectSelectPanel_GameBackgroundData>();
        self.rootNode = rootNode;
        self.AddDataType(typeof(GameBackgroundData));
        return self;
    }

    protected override void Init()
    {
        base.Init();
        SetDataArray(GameData.GetInstance().gbda);
    }
}
