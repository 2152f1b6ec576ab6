using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Skills at play: a level made as the editor makes it (custom units with skills, placed units with skill attributes),
// run in the game scene built by the host; the player walks into, stands on or interacts with the units.
public class SkillTests
{
    // A new game as the editor makes it (player created by the "游戏初始化" trigger), one level holding the given units.
    static GameData NewGame(float spawnX = 2, float spawnY = 1)
    {
        EngineLoop.Reset();
        HostProcess.StartInProcess(HostProcess.NewDataFolder());
        GameData gd = PlayTests.NewGameData();
        gd.od = new OriginData { originPos = VectorData.Create(new Vector3(spawnX, spawnY, 0)) };
        return gd;
    }

    static LevelData AddLevel(GameData gd, params PlaceUnitData[] puds)
    {
        LevelData ld = new LevelData { isInit = gd.lda.ldArray.Length == 0, name = "Level - " + (gd.lda.ldArray.Length + 1), puda = new PlaceUnitDataArray() };
        ld.puda.pudArray = puds;
        gd.lda.AddData(ld);
        return ld;
    }

    static PlaceUnitData Place(string type, float x, float y, params (Type t, string name, object value)[] attributes)
    {
        PlaceUnitData pud = new PlaceUnitData { type = type, ID = Guid.NewGuid().ToString(), pos = VectorData.Create(new Vector3(x, y, 0)), rotate = VectorData.Create(Vector3.zero) };
        foreach (var at in attributes) pud.Oada.Add(at.t, at.name, at.value);
        return pud;
    }

    static Unit Start(GameData gd)
    {
        Scene.LoadGameScene();
        EngineLoop.Run(5, Host.FrameTime);
        return Unit.GetPlayerUnit();
    }

    static UnitData Custom(GameData gd, string id, string unitType, ColliderData.CollisionMode cm, params string[] skills)
    {
        UnitData ud = new UnitData { id = id, name = id, unitType = unitType, iconPath = "Brick", skill = skills, targetType = Data.TT_OBSTACLE };
        ud.colliderData.collisionMode = cm;
        gd.uda.AddData(ud);
        return ud;
    }

    static void Run(float seconds, KeyCode hold = KeyCode.None)
    {
        if (hold != KeyCode.None) Input.SetKey(hold, true);
        EngineLoop.Run((int)(seconds * 60), Host.FrameTime);
        if (hold != KeyCode.None) Input.SetKey(hold, false);
        EngineLoop.Run(1, Host.FrameTime);
    }

    static void Press(KeyCode key)
    {
        Input.SetKey(key, true); EngineLoop.Run(2, Host.FrameTime);
        Input.SetKey(key, false); EngineLoop.Run(2, Host.FrameTime);
    }

    static Unit Find(string name)
    {
        foreach (Unit u in UnityEngine.Object.FindObjectsOfType<Unit>()) if (u.UD.name == name) return u;
        return null;
    }

    static (Type, string, object) A<T>(string name, object value) => (typeof(T), name, value);

    const ColliderData.CollisionMode Solid = ColliderData.CollisionMode.Entity, Trigger = ColliderData.CollisionMode.Trigger;

    // An empty level: the player stands on the level's bottom wall and jumps from it; held against the left wall it
    // jumps and jumps again in the air (the walls are units: the jump asks each touched unit for its skills).
    [Fact]
    public void LevelWalls_ThePlayerJumpsFromTheFloor_AndTwiceAgainstTheSide()
    {
        GameData gd = NewGame(1, 1);
        AddLevel(gd);
        Unit player = Start(gd);
        Run(0.5f);
        float floor = player.GetPos().y;
        Assert.Contains(Level.GetLevelWall_D(), player.uc.GetAllCollisionUnit());
        Run(0.2f, KeyCode.Space);
        Assert.True(player.GetPos().y > floor + 0.5f, "rose: " + player.GetPos().y);
        Input.SetKey(KeyCode.LeftArrow, true);
        Run(1.5f);
        Assert.Contains(Level.GetLevelWall_L(), player.uc.GetAllCollisionUnit());
        Run(0.2f, KeyCode.Space);
        float first = player.GetPos().y;
        Run(0.1f, KeyCode.Space);
        Input.SetKey(KeyCode.LeftArrow, false);
        Assert.True(first > floor + 0.5f && player.GetPos().y > first + 0.3f, first + " then " + player.GetPos().y);
    }

    [Fact]
    public void Hazards_DamageLowersHpAndKillsAtZero_MonsterIsStomped()
    {
        GameData gd = NewGame(2.5f, 1);
        UnitData role = (UnitData)Tool.CopyOjbect(gd.uda.GetUnitData("Player"));
        role.skill = new List<string>(role.skill) { "SK_UnitAttribute" }.ToArray();
        gd.uda.AddData(role);
        gd.Gatd.playerRole = role.id;
        AddLevel(gd, Place(Custom(gd, "Hot", "Unit", Solid, "SK_HotTrap").id, 2, 0.32f, A<SK_HotTrap>("burningTime", 0.25f)),
            Place(Custom(gd, "Thorn", "Unit", Solid, "SK_CollisionDamage").id, 3, 0.32f, A<SK_CollisionDamage>("damage", 3f)));
        Unit player = Start(gd);
        SK_UnitAttribute hp = (SK_UnitAttribute)player.GetSkill(typeof(SK_UnitAttribute));
        Run(0.5f);
        Assert.InRange(hp.GetHP(), 1f, 7f);
        Assert.False(player.IsDeath());
        Run(2f);
        Assert.True(player.IsDeath());

        gd = NewGame();
        AddLevel(gd, Place("Slime", 2, 0.24f), Place(Custom(gd, "Saw", "Unit", Solid, "SK_CollisionDeath").id, 4, 0.32f, A<SK_CollisionDeath>("targetType", "Player")));
        player = Start(gd);
        Unit slime = Find("史莱姆"), saw = Find("Saw");
        Run(0.5f);
        Assert.True(slime.IsDeath());
        Assert.False(player.IsDeath());
        Run(1f, KeyCode.RightArrow);
        Assert.True(saw.IsDeath());
    }

    [Fact]
    public void ShootersAndSensors_DropOnThePlayerBelow_LaunchBullets()
    {
        GameData gd = NewGame();
        UnitData bullet = Custom(gd, "Bullet", "Unit", Trigger, "SK_CollisionDamage");
        AddLevel(gd, Place(Custom(gd, "Rock", "Unit", Solid, "SK_InductiveDrop").id, 2, 4f, A<SK_InductiveDrop>("angle", 180f), A<SK_InductiveDrop>("closeRe", true)),
            Place(Custom(gd, "Cannon", "Unit", Solid, "SK_LaunchUnit").id, 8, 0.32f, A<SK_LaunchUnit>("unitData", bullet.id), A<SK_LaunchUnit>("launchInterval", 0.5f)));
        Unit player = Start(gd);
        Unit rock = Find("Rock"), cannon = Find("Cannon");
        Run(1f);
        Assert.True(rock.GetPos().y < 2f);
        Unit shot = Find("Bullet");
        Assert.NotNull(shot);
        Assert.True(Vector2.Distance(shot.GetPos(), cannon.GetPos()) > 0.3f);
    }

    [Fact]
    public void PlatformsAndMotion_DangerBrickFallsUnderThePlayer_DropFalls_LadderClimbs_BeltCarries_SpringThrowsUp()
    {
        GameData gd = NewGame(2, 3);
        AddLevel(gd, Place("Brick_Danger", 2, 2f));
        Unit player = Start(gd);
        Unit fall = Find("危险砖块");
        Run(0.5f);
        Assert.True(fall.GetPos().y < 1.5f);

        // 下落 (SK_Drop) falls once its start time is up; 可攀爬 (SK_CanClimb2), taken with E, lets the player climb while Up is held.
        gd = NewGame(2, 1);
        AddLevel(gd, Place(Custom(gd, "Drop", "Unit", Solid, "SK_Drop").id, 6, 4f, A<SK_Drop>("dropStartTime", 0.1f)),
            Place(Custom(gd, "Ladder", "Unit", Trigger, "SK_CanClimb2").id, 2, 0.32f));
        player = Start(gd);
        Run(0.3f);
        Press(KeyCode.E);
        float y = player.GetPos().y;
        Run(0.5f, KeyCode.UpArrow);
        Assert.True(Find("Drop").GetPos().y < 4f);
        Assert.True(player.GetPos().y > y + 0.5f);

        gd = NewGame(2, 1);
        AddLevel(gd, Place(Custom(gd, "Belt", "Unit", Solid, "SK_ConveyerBelt").id, 2, 0.32f, A<SK_ConveyerBelt>("moveSpeed", 3f)),
            Place(Custom(gd, "Spring", "Unit", Solid, "SK_Spring").id, 5f, 0.32f));
        player = Start(gd);
        Run(1f);
        Assert.True(player.GetPos().x > 2.3f);
        float top = 0;
        for (int i = 0; i < 60; i++) { Run(1 / 30f, KeyCode.RightArrow); top = Math.Max(top, player.GetPos().y); }
        Assert.True(top > 2f);
    }

    [Fact]
    public void Visibility_HiddenBrickShowsWhenTouched()
    {
        GameData gd = NewGame();
        AddLevel(gd, Place("Brick_Hide", 3, 0.32f));
        Start(gd);
        Unit brick = Find("隐藏砖块");
        Assert.Equal(0f, brick.GetAlpha());
        Run(1f, KeyCode.RightArrow);
        Assert.Equal(1f, brick.GetAlpha());
    }

    // SK_Laser shoots its beam (the built-in 激光) to the left along the floor; once charged (0.5 s) it kills the player in it.
    [Fact]
    public void Laser_BeamKillsThePlayerStandingInIt()
    {
        GameData gd = NewGame();
        AddLevel(gd, Place(Custom(gd, "Laser", "Unit", Solid, "SK_Laser").id, 4, 0.32f, A<SK_Laser>("cd", 1f), A<SK_Laser>("laserDamageTime", 0.5f)));
        Unit player = Start(gd);
        Run(1.2f);
        Assert.NotNull(Find("激光"));
        Assert.False(player.IsDeath());
        Run(0.6f);
        Assert.True(player.IsDeath());
    }

    // The built-in items given to the player and chosen in turn: each icon is found (no "游戏文件缺失"), the pistol shoots.
    [Fact]
    public void BuiltInItems_GivenAndChosen_PlayOn_ThePistolShoots()
    {
        GameData gd = NewGame();
        AddLevel(gd);
        SK_ItemControl items = (SK_ItemControl)Start(gd).GetSkill(typeof(SK_ItemControl));
        foreach (string id in new[] { "SaveBanner", "Detector", "SkipSavepoint", "Gold_Flash", "LevelPortal", "Pistol" })
            items.Select(items.Add(gd.ida.GetItemData(id)));
        Press(KeyCode.F);
        Run(0.2f);
        Assert.NotNull(Find("玩家子弹"));
        Assert.DoesNotContain("游戏文件缺失", Host.Show());

        // A game that forbids getting items (禁止获得道具) still gives the player the items its archive holds.
        gd = NewGame();
        AddLevel(gd);
        gd.Gatd.unGetItem = true;
        gd.Gad.ids = new[] { gd.ida.GetItemData("Pistol") };
        items = (SK_ItemControl)Start(gd).GetSkill(typeof(SK_ItemControl));
        Assert.Equal(new[] { "Pistol" }, items.list.Select(i => i.id));
    }

    [Fact]
    public void Pickups_CoinAddsGoldAndGoes()
    {
        GameData gd = NewGame();
        AddLevel(gd, Place(Custom(gd, "Coin", "Unit", Trigger, "SK_AddResource").id, 3, 0.32f, A<SK_AddResource>("number", 5)));
        Start(gd);
        float gold = GameResourceManager.GetResourceData("Gold").value;
        Run(1f, KeyCode.RightArrow);
        Assert.Equal(gold + 5, GameResourceManager.GetResourceData("Gold").value);
        Assert.Null(Find("Coin"));
    }

    [Fact]
    public void LevelFlow_CheckpointBecomesSpawnPoint_PortalMovesThePlayer()
    {
        GameData gd = NewGame();
        AddLevel(gd, Place(Custom(gd, "Portal", "Unit", Solid, "SK_Portal").id, 2, 0.32f, A<SK_Portal>("targetPos", new Vector2(12, 1))),
            Place(Custom(gd, "Save", "Unit", Trigger, "SK_SaveSpawnPoint").id, 13, 0.32f));
        Unit player = Start(gd);
        Assert.Equal(12f, player.GetPos().x, 1);
        Run(0.4f, KeyCode.RightArrow);
        Press(KeyCode.E);
        Assert.Equal(13f, gd.Gad.SpawnPoint.x, 1);
    }

    [Fact]
    public void Messages_SignAndTextShowWhenTouched()
    {
        GameData gd = NewGame();
        AddLevel(gd, Place("Sign", 3, 0.32f, A<SK_DialogBox>("content", "小心前方")),
            Place(Custom(gd, "Note", "Unit", Trigger, "SK_Text").id, 5, 0.32f, A<SK_Text>("text", "终点在右边")));
        Start(gd);
        Run(0.35f, KeyCode.RightArrow);
        Assert.Contains("小心前方", Host.Show());
        Run(0.6f, KeyCode.RightArrow);
        Assert.Contains("终点在右边", Host.Show());
    }

    // A treasure box (E) shows what it gives in the unlock panel, adds its gold and items; OK closes the panel; Q opens
    // the item panel, which shows the items and selects the first, and → chooses the next.
    [Fact]
    public void TreasureBox_GivesGoldAndItems_ThenQOpensTheItemPanel_AndAnItemIsChosen_TouchOpensIt()
    {
        GameData gd = NewGame();
        ItemData key = new ItemData { name = "钥匙", text = "开门用" }, potion = new ItemData { name = "药水", text = "回复生命" };
        gd.ida.AddData(key);
        gd.ida.AddData(potion);
        AddLevel(gd, Place(Custom(gd, "Box", "Unit", Trigger, "SK_TreasureBox").id, 2.5f, 0.32f, A<SK_TreasureBox>("rName", new[] { "Gold" }),
            A<SK_TreasureBox>("rCount", new[] { 5 }), A<SK_TreasureBox>("ids", new[] { key, potion })));
        Unit player = Start(gd);
        Run(0.2f, KeyCode.RightArrow);
        Press(KeyCode.E);
        string screen = Host.Show();
        Assert.Contains("UI_UnlockPanel(Clone)/Grid/UI_GridBox(Clone)/Count: 5", screen);
        Assert.Equal(5f, GameResourceManager.GetResourceData("Gold").value);
        Host.Run("click UI_UnlockPanel(Clone)/OK");
        Run(1f);
        Assert.DoesNotContain("UI_UnlockPanel", Host.Show());

        Press(KeyCode.Q);
        screen = Host.Show();
        Assert.Equal(2, screen.Split("UI_ItemPanel(Clone)/Grid/UI_ItemFrame(Clone)").Length - 1);
        Assert.Contains("[钥匙]</color> / 开门用", screen);
        Press(KeyCode.RightArrow);
        Assert.Contains("[药水]</color> / 回复生命", Host.Show());
        Assert.Equal("药水", ((SK_ItemControl)player.GetSkill(typeof(SK_ItemControl))).GetCurrentItem().name);

        // 碰撞交互 (once) on a box opens it as the player walks in, also when a slime fell into it first.
        gd = NewGame();
        AddLevel(gd, Place(Custom(gd, "AutoBox", "Unit", Trigger, "SK_CollisionInteraction", "SK_TreasureBox").id, 4, 0.32f,
            A<SK_TreasureBox>("rName", new[] { "Gold" }), A<SK_TreasureBox>("rCount", new[] { 5 })), Place("Slime", 4.3f, 2f));
        Start(gd);
        Run(0.5f);
        Run(0.6f, KeyCode.RightArrow);
        Assert.Equal(5f, GameResourceManager.GetResourceData("Gold").value);
    }

    // A level portal (E) darkens the screen (the filter panel) and, half way, moves the player to its level and place.
    [Fact]
    public void LevelPortal_MovesThePlayerToTheOtherLevel()
    {
        GameData gd = NewGame();
        LevelData first = AddLevel(gd), second = AddLevel(gd, Place("Brick", 4, 0.32f));
        first.puda.pudArray = new[] { Place(Custom(gd, "Door", "Unit", Trigger, "SK_LevelPortal").id, 2.5f, 0.32f,
            A<SK_LevelPortal>("level", second.id), A<SK_LevelPortal>("pos", new Vector2(4, 1))) };
        Unit player = Start(gd);
        Run(0.2f, KeyCode.RightArrow);
        Press(KeyCode.E);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<UI_FilterPanel>());
        Run(1.5f);
        Assert.Equal(second.id, LevelManager.CurrentLevel.ld.id);
        Assert.Equal(second.id, player.Level.ld.id);
        Assert.Equal(4f, player.GetPos().x, 1);
    }
}
