// Makes the official games' zip that the main menu installs (StreamingAssets/GameFile.zip): starts the program through the
// host, opens the editor as the menu's editor button does, places each game's units as the editor places them, names the
// game as the editor's game info does, saves it with the game's own save (GameEditor.SaveGame) into the folder the menu
// reads, and zips those folders.
//   dotnet run --project tools/MakeGameFile -- host/StreamingAssets/GameFile.zip
// The games: each world (官方/世界关卡/AG_World, 官方/新世界/AG_NewWorld) is a floor with two 游戏入口 (GameLoader, SK_LoadGame)
// whose 游戏名字 names the level game beside it (AG_WL_n, AG_NW_n), the second led by the first (前置关卡); each level is a
// floor, spikes on the way and an exit; 自定义挑战/AG_CP is a hall whose 自定义挑战 unit (SK_CustomPassing) has two game
// loaders and a 通行检测 gate (SK_PassInspection).
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;

public static class MakeGameFile
{
    public static int Main(string[] args)
    {
        string data = Path.Combine(Path.GetTempPath(), "make-gamefile-" + Guid.NewGuid().ToString("N"));
        string root = Path.Combine(data, "GameFileZip");
        Host.Start(data, "127.0.0.1:1");
        foreach (var (folder, prefix, world) in new[] { ("世界关卡", "WL", "世界"), ("新世界", "NW", "新世界") })
        {
            string path = root + "/官方/" + folder;
            Save(path, prefix == "WL" ? "AG_World" : "AG_NewWorld", world, "官方" + world + "关卡", () => World(prefix));
            for (int n = 1; n <= 2; n++)
                Save(path, "AG_" + prefix + "_" + n, world + " " + n, world + "的第" + n + "关", Level);
        }
        Save(root + "/自定义挑战", "AG_CP", "自定义挑战", "官方自定义挑战", Hall);
        string zip = Path.GetFullPath(args.Length > 0 ? args[0] : "GameFile.zip");
        Directory.CreateDirectory(Path.GetDirectoryName(zip));
        new FastZip().CreateZip(zip, root, true, null);
        Directory.Delete(data, true);
        Console.WriteLine("wrote " + zip);
        return 0;
    }

    static void Save(string path, string fileName, string name, string describe, Action build)
    {
        Scene.LoadScene(Scene.GAMEEDITOR, 0.01f);
        Host.Run("step 60");
        GameData gd = GameData.GetInstance();
        gd.gid.name = name;
        gd.gid.author = "官方";
        gd.egid.describe = describe;
        build();
        GameEditor.SaveGame(fileName, path);
        Host.Run("step 30");
        if (!File.Exists(path + "/" + fileName + "/GameInfoData.gid")) throw new Exception("not saved: " + path + "/" + fileName);
    }

    // The start (Origin) at (1.28, 1.28) over a row of bricks from x 0 to 8.96.
    static void Floor()
    {
        PlaceUnitManager.GetPlaceUnit_Type("Origin").transform.localPosition = new Vector3(1.28f, 1.28f, 0);
        for (int i = 0; i < 15; i++) Place("Brick", i * 0.64f, 0.64f);
    }

    static PlaceUnit Place(string type, float x, float y)
    {
        return PlaceUnitManager.CreatePlaceUnit(type, new Vector3(x, y, 0));
    }

    // A level: spikes on the way (jumped over) and the exit (SK_Win) at the end.
    static void Level()
    {
        Floor();
        Place("Spikes", 3.84f, 1.28f);
        Place("Exit", 7.68f, 1.28f);
    }

    // A world: two level entrances, the second led by the first.
    static void World(string prefix)
    {
        Floor();
        PlaceUnit first = Place("GameLoader", 3.2f, 1.28f), second = Place("GameLoader", 5.12f, 1.28f);
        first.pud.Oada.Add(typeof(SK_LoadGame), "gameName", prefix + "_1");
        second.pud.Oada.Add(typeof(SK_LoadGame), "gameName", prefix + "_2");
        second.pud.Oada.Add(typeof(SK_LoadGame), "leadLevel", first.pud.ID);
    }

    // The 自定义挑战 hall: two game loaders, the 通行检测 gate and the 自定义挑战 unit that holds them; the two unit types
    // are added to the object library as its 克隆单位 adds them (a copy with its own id).
    static void Hall()
    {
        Floor();
        UnitDataArray uda = GameData.GetInstance().uda;
        UnitData hall = (UnitData)Tool.CopyOjbect(uda.GetUnitData("GameLoader")), gate = (UnitData)Tool.CopyOjbect(uda.GetUnitData("Brick"));
        hall.name = "自定义挑战";
        hall.iconPath = "Sign";
        hall.skill = new[] { "SK_CustomPassing" };
        gate.name = "通行检测";
        gate.skill = new[] { "SK_PassInspection" };
        uda.AddData(hall);
        uda.AddData(gate);
        for (int i = 15; i < 19; i++) Place("Brick", i * 0.64f, 0.64f);// the gate stands past the third loader SK_CustomPassing makes (x 8.32)
        PlaceUnit a = Place("GameLoader", 3.84f, 1.28f), b = Place("GameLoader", 5.76f, 1.28f), g = Place(gate.id, 10.24f, 1.28f);
        PlaceUnit h = Place(hall.id, 2.56f, 1.28f);
        h.pud.Oada.Add(typeof(SK_CustomPassing), "lgs_u", new[] { a.pud.ID, b.pud.ID });
        h.pud.Oada.Add(typeof(SK_CustomPassing), "piUnit", g.pud.ID);
    }
}
