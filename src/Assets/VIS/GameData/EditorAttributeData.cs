/// <summary>
/// Editor-level settings shown under their Info names: whether a level is an editor level, its
/// tutorial, and which place modes, units, skills and object editing are allowed.
/// </summary>
public class EditorAttributeData
{
    [Info(Name = "作为编辑器关卡")]
    public bool isEditorLevel;
    [Info(Name = "使用编辑器教程")]
    public string editorTutorial;

    [Info(Name = "允许放置模式")]
    public string[] canUsePlaceMode;
    [Info(Name = "允许放置单位类型")]
    public string[] canUseUnitData;
    [Info(Name = "允许使用技能类型")]
    public string[] canUseSkillData;

    [Info(Name = "可设置对象技能")]
    public bool canSetObjectSkill;
    [Info(Name = "可设置对象属性")]
    public bool canSetObjectAttribute;
    [Info(Name = "可使用物体编辑器")]
    public bool canUseObjectEditor;
}
