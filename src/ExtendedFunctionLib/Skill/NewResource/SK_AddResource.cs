using UnityEngine;

[Info(Name = "添加资源")]
[SkillInfo(AffectTargetType = "Player")]
public class SK_AddResource : Skill
{
    [Info(Name = "资源数量")]
    public int number = 1;
    [Info(Name = "资源类型", Explain = "Gold = 金币\nDeath = 死亡次数")]
    public string resourceName = "Gold";
    [Info(Name = "添加到基础数量")]
    public bool addToBase = true;

    private bool addEnd;

    protected override void OnInit()
    {
        base.OnInit();

        bool isA = unit.GetArchiveData<bool>(typeof(SK_AddResource).Name);
        if (isA)
        {
            unit.SetColor(new Color(0.5f, 0.5f, 0.5f, 0.5f));
            addEnd = isA;
        }

        GameResourceData data = GameResourceManager.GetResourceData(resourceName);
        if (data != null && GameWorld.IsWorldMode == false && addToBase && unit.isReCreateUnit == false)
        {
            if (data.baseValue < 0)
            {
                GameResourceManager.SetResourceBase(data, number);
            }
            else
            {
                GameResourceManager.SetResourceBase(data, data.baseValue + number);
            }
        }
    }

    public override void OnRun()
    {
        base.OnRun();

        if (relatedItemData != null)
        {
            GameResourceManager.AddResource(relatedItemData.relatedValue, number);
        }
        else
        {
            GameResourceManager.AddResource(resourceName, number);
        }
    }

    public override void OnEnter_Unit(Unit targetUnit)
    {
        base.OnEnter_Unit(targetUnit);

        if (TargetDetection(targetUnit))
        {
            if (!addEnd)
            {
                Player.triggerPlayer = targetUnit.GetPlayer();
                OnRun();
                Player.triggerPlayer = null;

                unit.AddArchiveData(typeof(SK_AddResource).Name, true);
            }

            PrefabManager.CreatePrefab("SE_Gold", unit.GetPos(), 2);
            MusicManager.CreateSound(MusicManager.Get("Reward"));
            unit.Delete();
        }
    }
}
