/*
 * Shows the game's audio entries as buttons under rootNode and adds right-click entries for
 * importing, refreshing and import help. Importing opens the saved game's audio folder with
 * Tool.OpenFolder. A refresh reloads the audio data array and rebuilds the list once that array's
 * load-end event fires. Create turns off double-click renaming for this panel.
 */
using UnityEngine;

public class UI_ObjectSelectPanel_AudioData : UI_ObjectSelectPanel_Root
{

    public const string ADD = "导入音乐";
    public const string UPDATE = "刷新音乐";
    public const string ADDHELP = "关于导入";
    /// <summary>
    /// Focus counter for auto refresh: -1 means idle, OnAdd sets it to 0, and each
    /// OnApplicationFocus call adds 1. Reaching 2 runs OnUpdate, which resets it to -1.
    /// </summary>
    float autoUpdate = -1;

    public override void UpdateData()
    {
        base.UpdateData();
        AudioData[] adList = GameData.GetInstance().auda.GetAllDataArray<AudioData>();
        for (int i = 0; i < adList.Length; i++)
        {
            AudioData ad = adList[i];
            AddAudioData(ad);
        }
    }

    protected override void AddData(object data)
    {
        base.AddData(data);
        AddAudioData((AudioData)data);
    }

    public void AddAudioData(AudioData ad)
    {
        UI_ButtonNode bn = rootNode.Add(ad.name, ad);
       
        UpdateAudioData(bn, ad);

    }

    protected override void UpdateData(UI_ButtonNode bn, object data)
    {
        base.UpdateData(bn,data);
        UpdateAudioData(bn, (AudioData)data);
    }

    void UpdateAudioData( UI_ButtonNode bn, AudioData ad)
    {
        bn.SetText(ad.name);
        UpdateObjectData(bn, ad);

        // When this node was the last one clicked, the root's and then the node's click handlers
        // run again after its data changes.
        if (rootNode.LastClickNode == bn)
        {
            rootNode.OnClick();
            bn.OnClick();
        }
    }	 

    public static UI_ObjectSelectPanel_AudioData Create(UI_ButtonNode rootNode)
    {
        UI_ObjectSelectPanel_AudioData self = rootNode.gameObject.AddComponent<UI_ObjectSelectPanel_AudioData>();
        self.rootNode = rootNode;
        self.AddDataType(typeof(AudioData));
        self.canDoubleClickModifyDataName = false;
        return self;
    }



    protected override void Init()
    {
        base.Init();
        SetDataArray(GameData.GetInstance().auda);
        ClearRightClickBox();
        AddRightClickBox(ADD, OnAdd);
        AddRightClickBox(UPDATE, OnUpdate);
        AddRightClickBox(ADDHELP, AddHelp);
    }


    void OnAdd()
    {
        // A null path means the game has not been saved yet, so a hint is shown for 5 and nothing
        // is opened.
        if (GameData.GetInstance().gid.GetAudioFilePath(true) == null)
        {
            UI_Aikesi.Instance.AddHelpTextContent("保存游戏后才能导入音乐", 5);
            return;
        }

        Tool.OpenFolder(GameData.GetInstance().gid.GetAudioFilePath(true));
        // From 0, two OnApplicationFocus calls bring the counter to 2 (0 → 1 → 2), which triggers
        // a refresh.
        autoUpdate = 0;
    }

    void OnUpdate() {
        autoUpdate = -1;
        // The handler is subscribed before LoadData, so a load that ends during the call still
        // reaches it. OnUpdateEnd removes it again, so each refresh rebuilds the list once.
        GameData.GetInstance().auda.E_OnLoadDataEnd += OnUpdateEnd;
        GameData.GetInstance().auda.LoadData();
      
    }

    void OnUpdateEnd(DataArray da)
    {
        LoadAllData();
        GameData.GetInstance().auda.E_OnLoadDataEnd -= OnUpdateEnd;
    }

    void OnApplicationFocus()
    {
        autoUpdate += 1;
        if (autoUpdate >= 2) {
            OnUpdate();
        }
    }
    void AddHelp()
    {
        UI_InfoBox.Create("关于导入音乐", "<b>你可以将外部的音乐资源导入到游戏中\n具体操作如下：</b>\n\n - 将你需要的音乐放入到游戏文件中的 [Audio] 文件夹\n - 你可以使用 [导入音乐] 打开这个文件夹\n - 如果导入完成后音乐还没显示的话请使用 [刷新音乐]\n\n - <b>支持格式</b>\n - ogg\n - wav\n<color=red> - 不支持mp3</color>");
    }
}
