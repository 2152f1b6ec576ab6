/// <summary>
/// Builds the table of built-in items. The constructor ties the base DataArray to ItemData and
/// starts it with an empty array. LoadInternalData runs the base loading first and then adds six
/// fixed items through AddInternalData. GetItemData looks an item up by its id string through the
/// base GetData. The single local variable id is given a new ItemData before each item is filled
/// in; reusing the old object would change an item that was already added.
/// </summary>
public class ItemDataArray : DataArray
{
    public ItemDataArray()
    {
        SetType<ItemData>();
        da = new ItemData[0];
    }

    public override void LoadInternalData()
    {
        // The base entries load before these, so any entries it adds come ahead of the six items
        // below.
        base.LoadInternalData();

        ItemData id;
        // Each block must begin with a new instance, because AddInternalData has already been
        // handed the previous object.
        id = new ItemData();
        id.iconPath = "Savepoint";
        id.name = "存档旗帜";
        id.id = "SaveBanner";
        id.canUseCount = 1;
        id.worldLevelSharing = true;
        id.text = "使用后可以在任意位置保存一次";
        // Here relatedSkills links the item to a skill by id only; SkillAssociationData.SD
        // resolves the SkillData later.
        id.relatedSkills = new SkillAssociationData[] { SkillAssociationData.Create("SK_SaveSpawnPoint") };
        id.useStorageTime = 1;
        AddInternalData(id);

        id = new ItemData();
        id.iconPath = "TrueGems";
        id.name = "真视宝石";
        id.id = "Detector";
        id.canUseCount = 1;
        id.worldLevelSharing = true;
        id.text = "使用后显示当前关卡中所有隐藏"; 
        id.relatedSkills = new SkillAssociationData[] { SkillAssociationData.Create("SK_Detector") };
        AddInternalData(id);

        id = new ItemData();
        id.iconPath = "Arrow";
        id.name = "跳转保存点";
        id.id = "SkipSavepoint";
        id.canUseCount = 1;
        id.worldLevelSharing = true;
        id.text = "使用后直接跳转到下一个存档点"; 
        id.relatedSkills = new SkillAssociationData[] { SkillAssociationData.Create("SK_SkipSavepoint") };
        AddInternalData(id);
        
        id = new ItemData();
        id.iconPath = "Star";
        id.name = "闪耀的星星";
        id.id = "Gold_Flash";
        id.canUseCount = 1;
        // Gold_Flash is the only item here that sets canUse to false, and it has no related skill.
        id.canUse = false;
        id.worldLevelSharing = true;
        id.text = "你每有一个 [闪耀的星星] 都能使你通过关卡后额外获得一个金币";
        AddInternalData(id);

        id = new ItemData();
        id.iconPath = "IW_Pistol";
        id.name = "手枪";
        id.id = "Pistol";
        id.relatedSkills = new SkillAssociationData[] { SkillAssociationData.Create("SK_BulletLaunch") };
        // The Pistol and LevelPortal items use -1 here, while the other four use 1.
        id.canUseCount = -1;
        id.canUse = true;
        id.worldLevelSharing = true;
        id.text = "使用后可以发出一颗子弹";
        // Only the Pistol sets canCU and a cdTime, here 0.25.
        id.canCU = true;
        id.cdTime = 0.25f;
        AddInternalData(id);

        id = new ItemData();
        id.iconPath = "LevelPortal";
        id.name = "关卡传送器";
        id.id = "LevelPortal";
        // LevelPortal names a relatedScript and has no relatedSkills entry.
        id.relatedScript = "LevelPortal";
        id.canUseCount = -1;
        id.canUse = true;
        id.worldLevelSharing = true;
        id.text = "使用后可以传送到之前去过的关卡";
        AddInternalData(id);
    }

    public ItemData GetItemData(string id)
    {
        // What happens for an unknown id is decided by the base GetData.
        return GetData<ItemData>(id);
    }
}
