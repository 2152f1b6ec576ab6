/*
 * Lists skill data in the object tree. Create attaches the panel to the root node's GameObject and
 * registers SkillData, and Init binds it to GameData's sda array. On rebuild, internal skills are
 * listed only when sia or ia is set, and each node takes the skill's sprite and name before
 * UpdateObjectData applies colour and classify placement.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_ObjectSelectPanel_SkillData : UI_ObjectSelectPanel_Root
{
    public const string ADD = "添加技能";
    public const string CLONE = "克隆技能";
    public const string REMOVE = "删除技能";

    UI_ButtonNode iNode;//内部技能节点
    UI_ButtonNode eNode;//外部技能节点
    protected override void AddData(object data)
    {
        base.AddData(data);
        AddSkillData((SkillData)data);
    }

    protected override void UpdateData(UI_ButtonNode bn, object data)
    {
        base.UpdateData(bn, data);
        UpdateSkillData(bn, (SkillData)data);
    }

    /// <summary>
    /// New nodes start under the root; UpdateObjectData may then move them under their classify
    /// node.
    /// </summary>
    private void AddSkillData(SkillData sd)
    {
        UI_ButtonNode bn = rootNode.Add(sd.name, sd);
        UpdateSkillData(bn, sd);
    }

    private void AddSkillData(UI_ButtonNode node, SkillData sd)
    {
        UI_ButtonNode bn = node.Add(sd.name, sd);
        UpdateSkillData(bn, sd);
    }

    private void UpdateSkillData(UI_ButtonNode bn, SkillData sd)
    {
        bn.SetSprite(sd.GetSprite());
        bn.SetText(sd.name);
        UpdateObjectData(bn, sd);
    }

    public override void UpdateData()
    {

        base.UpdateData();
        SkillData[] sds = GameData.GetInstance().sda.GetAllAvailableDataArray<SkillData>();
        for (int i = 0; i < sds.Length; i++)
        {
            //筛选掉临时数据
            if (!sds[i].IsInternalData || sds[i].sia != null || sds[i].ia != null)
            {
                AddSkillData(sds[i]);
            }
        }
    }

    public static UI_ObjectSelectPanel_SkillData Create(UI_ButtonNode rootNode)
    {
        // The component is added to the root node's own GameObject. Start, and therefore Init,
        // runs later, so the type registered here is already in place.
        UI_ObjectSelectPanel_SkillData osr = rootNode.gameObject.AddComponent<UI_ObjectSelectPanel_SkillData>();
        osr.rootNode = rootNode;
        osr.AddDataType(typeof(SkillData));

        return osr;
    }


    protected override void Init()
    {
        base.Init();
        SetDataArray(GameData.GetInstance().sda);

    }
}
