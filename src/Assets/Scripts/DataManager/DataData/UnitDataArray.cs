/// <summary>
/// Registers the built-in unit kinds and looks units up by id. The static Create helper fills the
/// common fields and stores the skill params array as given. LoadInternalData calls the base loader
/// first and then adds each entry. Before each AddInternalData it adjusts extras such as trigger
/// colliders, hidden flags and place limits. Player is hidden with a place limit of 0, and Origin
/// is limited to one. Button_Destroy_P, PlayerBullet and Bullet are the default units used by
/// skills, as the inline note says. GetUnitData finds entries by these ids, so renaming one changes
/// the key callers must use.
/// </summary>
public class UnitDataArray : DataArray
{
    public UnitDataArray()
    {
        SetType<UnitData>();
        da = new UnitData[0];
    }

    static UnitData Create(string id, string name, string classify, string unitType, string icon, string animation, float width, float height, string targetType, params string[] skill)
    {
        UnitData ud = new UnitData();
        ud.id = id;
        ud.name = name;
        ud.classify = classify;
        ud.unitType = unitType;
        ud.iconPath = icon;
        ud.animationPath = animation;
        ud.width = width;
        ud.height = height;
        ud.targetType = targetType;
        ud.skill = skill;
        return ud;
    }

    /// <summary>
    /// 内置单位(代码中按ID使用的单位)
    /// </summary>
    public override void LoadInternalData()
    {
        base.LoadInternalData();

        UnitData ud;
        ud = Create("Player", "玩家", "角色", "CU", string.Empty, "Player", 40, 60, Data.TT_PLAYER,
            "SK_PlayerControl", "SK_PlayerRevive", "SK_Interaction", "SK_ItemControl");
        ud.layer = "Player";
        ud.hide = true;
        ud.maxPlaceNumber = 0;
        AddInternalData(ud);

        ud = Create("Origin", "起点", "系统", "Unit", "Origin", null, 64, 64, null);
        ud.colliderData.collisionMode = ColliderData.CollisionMode.Trigger;
        ud.maxPlaceNumber = 1;
        AddInternalData(ud);

        ud = Create("Brick", "砖块", "地形", "Unit", "Brick", null, 64, 64, Data.TT_OBSTACLE);
        AddInternalData(ud);

        ud = Create("Brick_Danger", "危险砖块", "地形", "MU", string.Empty, "Brick_Danger", 64, 64, Data.TT_OBSTACLE, "SK_CollisionFall");
        AddInternalData(ud);

        ud = Create("Brick_Hide", "隐藏砖块", "地形", "Unit", "Brick", null, 64, 64, Data.TT_OBSTACLE, "SK_CollisionShow");
        AddInternalData(ud);

        ud = Create("Spikes", "尖刺", "陷阱", "Unit", "Spikes", null, 64, 64, Data.TT_OBSTACLE, "SK_CollisionDamage");
        AddInternalData(ud);

        ud = Create("Spring", "弹簧", "机关", "Unit", "Spring", null, 64, 64, Data.TT_OBSTACLE, "SK_Spring");
        AddInternalData(ud);

        ud = Create("Slime", "史莱姆", "怪物", "PU", "Slime", null, 64, 48, Data.TT_MONSTER, "SK_CollisionDamage_Monster");
        AddInternalData(ud);

        ud = Create("GrasslandPlatform", "草地平台", "地形", "Unit", "GrasslandPlatform", null, 128, 32, Data.TT_OBSTACLE, "SK_Platform");
        AddInternalData(ud);

        ud = Create("Sign", "告示牌", "装饰", "Unit", "Sign", null, 64, 64, null, "SK_DialogBox");
        ud.colliderData.collisionMode = ColliderData.CollisionMode.Trigger;
        AddInternalData(ud);

        ud = Create("GameLoader", "游戏入口", "机关", "Unit", "GameLoader", null, 64, 64, null, "SK_LoadGame");
        ud.colliderData.collisionMode = ColliderData.CollisionMode.Trigger;
        AddInternalData(ud);

        ud = Create("Exit", "出口", "机关", "Unit", "Exit", null, 64, 64, null, "SK_Win");
        ud.colliderData.collisionMode = ColliderData.CollisionMode.Trigger;
        AddInternalData(ud);

        ud = Create("Laser_", "激光", "陷阱", "Unit", "White", null, 64, 16, Data.TT_SPECIAL, "SK_CollisionDamage");
        ud.colliderData.collisionMode = ColliderData.CollisionMode.Trigger;
        ud.hide = true;
        AddInternalData(ud);

        //技能默认使用的单位(SK_Button触发后替换类型、SK_BulletLaunch与SK_LaunchUnit发射的子弹)
        ud = Create("Button_Destroy_P", "按下的按钮", "机关", "Unit", "White", null, 64, 64, Data.TT_OBSTACLE);
        AddInternalData(ud);

        ud = Create("PlayerBullet", "玩家子弹", "陷阱", "Unit", "White", null, 16, 16, null);
        ud.colliderData.collisionMode = ColliderData.CollisionMode.Trigger;
        AddInternalData(ud);

        ud = Create("Bullet", "子弹", "陷阱", "Unit", "White", null, 16, 16, null);
        ud.colliderData.collisionMode = ColliderData.CollisionMode.Trigger;
        AddInternalData(ud);
    }

    public UnitData GetUnitData(string id)
    {
        return GetData<UnitData>(id);
    }
}
