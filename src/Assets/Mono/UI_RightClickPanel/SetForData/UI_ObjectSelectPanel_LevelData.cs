/*
 * Lists the game's levels as buttons under rootNode and calls LevelManager on each add and remove.
 * The level marked isInit is drawn in magenta and its node is remembered, so moving the initial
 * level can recolour both the old and the new node. Right-click entries let the user edit default
 * level settings on the root, mark a level as initial and open the level size panel. Cloning is
 * removed, and deleting the last remaining level is refused.
 */
using UnityEngine;

public class UI_ObjectSelectPanel_LevelData : UI_ObjectSelectPanel_Root
{
    /// <summary>
    /// Node of the level drawn as initial; reassigned whenever UpdateLevelData meets an isInit
    /// level.
    /// </summary>
    UI_ButtonNode initLevelDataNode;
    /// <summary>
    /// True only during the UpdateData loop. AddData skips applying default bounds while it is set.
    /// </summary>
    bool isUpdateLevelData;

    public override void UpdateData()
    {
        base.UpdateData();

        isUpdateLevelData = true;
        LevelData[] ldList = GameData.GetInstance().lda.ldArray;

        for (int i = 0; i < ldList.Length; i++)
        {
            LevelData ld = ldList[i];
            AddLevelData(ld);
        }
        isUpdateLevelData = false;

    }

    protected override void AddData(object data)
    {
        LevelData l = (LevelData)data;
        // Outside that loop a level gets the array's default bounds: the lower-left corner gives
        // left and down, and the upper-right gives right and up. Each is truncated to int, e.g.
        // 12.8 becomes 12.
        if(!isUpdateLevelData)
        {
            LevelDataArray lda = GameData.GetInstance().lda;
            if (lda != null) {
                l.leftOffset  = (int)lda.levelDefSize_LD.x;
                l.downOffset = (int)lda.levelDefSize_LD.y;
                l.rightOffset  = (int)lda.levelDefSize_RU.x;
                l.upOffset = (int)lda.levelDefSize_RU.y;
            }
           
        }

        // The level is created in LevelManager before its node is added and drawn.
        LevelManager.CreateLevel(l);

        AddLevelData(l);
    }

    protected override void RemoveData(object data)
    {
        base.RemoveData(data);
        LevelManager.Delete((LevelData)data);   
        

        // Removing the initial level lets SetInitLevelData(null) pick a replacement, whose node is
        // then redrawn as initial.
        if (((LevelData)data).isInit)
        {
            LevelData newLD  =GameData.GetInstance().lda.SetInitLevelData(null);
            UpdateLevelData(rootNode.Find(newLD), newLD);
        }
    }
    protected override void RemoveDataEnd(object data)
    {
        base.RemoveDataEnd(data);
        // After removal, the last clicked node's level is selected if that node holds a level;
        // otherwise the level at index 0 is selected.
        if (rootNode.LastClickNode && rootNode.LastClickNode.value is LevelData)
        {
            LevelManager.SelectLevel_LevelData((LevelData)rootNode.LastClickNode.value);
        }
        else {
            LevelManager.SelectLevel_Index(0);
        }
    }

    protected override void UpdateData(UI_ButtonNode bn, object data)
    {
        UpdateLevelData(bn, (LevelData)data);
    }

    void AddLevelData(LevelData ld)
    {
        UI_ButtonNode bn = rootNode.Add(ld.name, ld);
        UpdateLevelData(bn, ld);    
    }

    void UpdateLevelData(UI_ButtonNode bn, LevelData ld)
    {
        if (ld.isInit)
        {
            bn.SetTextInitColor(Color.magenta);
            initLevelDataNode = bn;
        }
        else {
            bn.SetTextInitColor(Color.black);
        }
        bn.SetText(ld.name);
        UpdateObjectData(bn, ld);
    }

    protected override bool Detection_RemoveData(object data)
    {
        Debug.Log(LevelManager.GetAllLevel().Length);
        // Refuses removal when one level or none remains, so at least one level always stays.
        if (LevelManager.GetAllLevel().Length <= 1)
        {
            return false;
        }
        return true;
    }

    public void LevelDefSet()
    {
        // Acts only when the right-clicked node is the root, opening an attributes editor on the
        // whole level array.
        if (rightClickNode == rootNode)
        {
            UI_ObjectAttributesEditor uoae = UI_ObjectAttributesEditor.Create(null);
            uoae.Add(GameData.GetInstance().lda);

        }
    }

    public bool  LevelDefSetCondition()
    {
        if (rightClickNode == rootNode)
        { return true; }
        return false;
    }

     

  public static UI_ObjectSelectPanel_LevelData Create(UI_ButtonNode rootNode)
    {
        UI_ObjectSelectPanel_LevelData self = rootNode.gameObject.AddComponent<UI_ObjectSelectPanel_LevelData>();
        self.rootNode = rootNode;
        self.AddDataType(typeof(LevelData));

        self.AddRightClickBox("默认设置", self.LevelDefSet,self.LevelDefSetCondition);

        self.rootNode.E_OnDoubleClick += self.OnDoubleClick;
        return self;
    }
     void OnDoubleClick(UI_ButtonNode bn)
    {
        // Double-clicking a classify node toggles it through its shrink button; level nodes are
        // left alone here.
        if (bn.IsClassify())
        {
            bn.OnClickShrinkButton();
        }       
    }


    bool SetInitLevelDataCondition()
    {
        if (rightClickNode.value is LevelData && !((LevelData)rightClickNode.value).isInit)
        {
            return true;
        }
        return false;
    }

    void SetInitLevelData()
    {
        if (rightClickValue is LevelData)
        {
           LevelData ld=  GameData.GetInstance().lda.SetInitLevelData((LevelData)rightClickValue);          
            // The old initial node is redrawn first, now black because it lost isInit, and then
            // the new one, which turns magenta and becomes initLevelDataNode. In the reverse
            // order, initLevelDataNode would already point at the new node and the old one would
            // stay magenta.
            if (initLevelDataNode) {
                UpdateLevelData(initLevelDataNode, (LevelData)initLevelDataNode.value);
            }           
            UpdateLevelData(rightClickNode, (LevelData)rightClickValue);
        }
    }

    protected override void Init()
    {
        base.Init();
        SetDataArray(GameData.GetInstance().lda);
        RemoveRightClickBox(RCB_CLONE);
        AddRightClickBox("设为初始关卡", SetInitLevelData, SetInitLevelDataCondition);
        AddRightClickBox("设置关卡", SetLevelSize, SetLevelSizeCondition);
    }
    bool SetLevelSizeCondition()
    {
        if (rightClickNode.value is LevelData)
        {           
            return true;
        }
        return false;
    }
    void SetLevelSize()
    {
        // Shows the editor's level panel and then hands it the right-clicked level.
        UI_GameEditor.GetInstance().lap.gameObject.SetActive(true);
        UI_GameEditor.GetInstance().lap.SetLevelData((LevelData)rightClickValue);
    }
}
