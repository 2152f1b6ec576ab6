/*
 * Lists sprite data, turning each sliced sprite into an expandable node with one locked child per
 * slice. Init keeps the data array but replaces the default menu with import, refresh and help
 * entries. After an import opens the sprite folder, autoUpdate counts application focus changes
 * and reloads the sprite array once the count reaches 2.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_ObjectSelectPanel_SpriteData : UI_ObjectSelectPanel_Root
{
    public const string ADD = "导入图片";
    public const string ADDHELP = "关于导入";
    public const string SLICE = "分割图片";
    public const string CANCEL_SLICE = "取消分割";
    public const string REMOVE = "删除图片";
    public const string UPDATE = "刷新图片";
    public const string SETATTRIBUTE = "额外设置";

    UI_ButtonNode externalNode;

    /// <summary>
    /// Counter for the automatic refresh: OnAdd sets it to 0, each focus change adds 1, and 2
    /// triggers OnUpdate, which resets it to -1. Typically, leaving for the folder window makes it
    /// 1 and returning makes it 2. Starting from -1, three focus changes also reach 2.
    /// </summary>
    float autoUpdate = -1;

    protected override void AddData(object data)
    {
        base.AddData(data);
        AddSpriteData((SpriteData)data);
    }

    protected override void UpdateData(UI_ButtonNode bn, object data)
    {
        base.UpdateData(bn, data);
        UpdateSpriteData(bn, (SpriteData)data);
    }

    private void AddSpriteData(SpriteData sd)
    {
        UI_ButtonNode bn = rootNode.Add(sd.name, sd);
        UpdateSpriteData(bn, sd);
    }

    /// <summary>
    /// Children are cleared first so repeated updates do not duplicate slices. A node that is no
    /// longer an array loses its array flag, and rootNode.updateNode is set.
    /// </summary>
    private void UpdateSpriteData(UI_ButtonNode bn, SpriteData sd)
    {
        bn.SetSprite(sd.GetSprite());
        bn.ClearArray(false);
        if (sd.IsArray())
        {
            Sprite[] sps = sd.GetSprites();
            for (int i = 0; i < sps.Length; i++)
            {

                UI_ButtonNode cbn = bn.Add(sps[i].name, sps[i]);
                cbn.SetSprite(sps[i]);
                cbn.canRevise = false;
            }
        }
        else
        {
            if (bn.IsArray)
            {
                bn.IsArray = false;//使数组符号消失
                rootNode.updateNode = true;
            }

        }


        UpdateObjectData(bn, sd);
    }

    private void OnSlice()
    {
        UI_GameEditor.GetInstance().oe.se.OpenSpriteSplit();
    }

    private bool SliceCondition()
    {
        if (rightClickValue is SpriteData && (!((SpriteData)rightClickValue).IsInternalData))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    private void OnCancelSlice()
    {
        if (rightClickValue is SpriteData)
        {
            ((SpriteData)rightClickValue).CancelSlice();
        }
    }

    /// <summary>
    /// True only for sprite data that currently has slices.
    /// </summary>
    private bool CancelSliceCondition()
    {
        if (rightClickValue is SpriteData && ((SpriteData)rightClickValue).IsArray())
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    private bool CloneCondition()
    {
        if (rightClickValue is SpriteData && (!((SpriteData)rightClickValue).IsInternalData))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public override void UpdateData()
    {

        base.UpdateData();

        // Uses GetAllDataArray instead of the Available variant, and every returned entry is added
        // with no filter.
        SpriteData[] sds = GameData.GetInstance().spda.GetAllDataArray<SpriteData>();
        for (int i = 0; i < sds.Length; i++)
        {
            AddSpriteData(sds[i]);

        }
    }

    public static UI_ObjectSelectPanel_SpriteData Create(UI_ButtonNode rootNode)
    {
        UI_ObjectSelectPanel_SpriteData osr = rootNode.gameObject.AddComponent<UI_ObjectSelectPanel_SpriteData>();
        osr.rootNode = rootNode;
        osr.AddDataType(typeof(SpriteData));
        // Set before Start runs, so the double-click rename handler is never attached.
        osr.canDoubleClickModifyDataName = false;

        return osr;
    }


    protected override void Init()
    {
        base.Init();
        SetDataArray(GameData.GetInstance().spda);

        //添加一些spriteData个性的右键选项
        ClearRightClickBox();
        AddRightClickBox(ADD, OnAdd);
        AddRightClickBox(UPDATE, OnUpdate);
        AddRightClickBox(ADDHELP, AddHelp);
    }

    private void OnAdd()
    {
        //添加路径未保存是提示添加请先用先保存游戏
        if (GameData.GetInstance().gid.GetSpriteFilePath(true) == null)
        {
            UI_Aikesi.Instance.AddHelpTextContent("保存游戏后才能导入图片", 5f);
            return;
        }
        Tool.OpenFolder(GameData.GetInstance().gid.GetSpriteFilePath(true));
        autoUpdate = 0;
    }


    //刷新按钮
    private void OnUpdate()
    {
        autoUpdate = -1;
        // Subscribes before LoadData so the completion event is caught; OnUpdateEnd rebuilds the
        // tree and then unsubscribes.
        GameData.GetInstance().spda.E_OnLoadDataEnd += OnUpdateEnd;
        GameData.GetInstance().spda.LoadData();
    }

    private void OnUpdateEnd(DataArray da)
    {
        LoadAllData();
        GameData.GetInstance().spda.E_OnLoadDataEnd -= OnUpdateEnd;

    }

    //导入结束后自动刷新，防止刷新失败的尴尬
    private void OnApplicationFocus()
    {
        autoUpdate++;
        if (autoUpdate >= 2)
        {
            OnUpdate();
        }
    }

    private void AddHelp()
    {
        UI_InfoBox.Create("关于导入图片", "<b>你可以将外部的图片资源导入到游戏中\n具体操作如下：</b>\n\n - 将你需要的图片放入到游戏文件中的 [Sprite] 文件夹\n - 你可以使用 [导入图片] 打开这个文件夹\n - 如果导入完成后图片还没显示的话请使用 [刷新图片]\n\n - <b>支持格式</b>\n - png\n - jpg");
    }



    /// <summary>
    /// Reruns this panel's UpdateData override for the right-clicked sprite node.
    /// </summary>
    private void OnSetAttributeEnd()
    {
        if (rightClickNode && rightClickNode.value is SpriteData)
        {
            //强行刷新
            UpdateData(rightClickNode, rightClickNode.value);
        }
    }
}
