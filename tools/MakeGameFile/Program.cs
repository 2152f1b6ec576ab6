// Makes the official games' zip that the main menu installs (StreamingAssets/GameFile.zip): starts the program through the
// host, opens the editor as the menu's editor button does, names each new game as the editor's game info does, saves it
// with the game's own save (GameEditor.SaveGame) into the folder the menu reads, and zips those folders.
//   dotnet run --project tools/MakeGameFile -- host/StreamingAssets/GameFile.zip
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

public static class MakeGameFile
{
    public static int Main(string[] args)
    {
        string data = Path.Combine(Path.GetTempPath(), "make-gamefile-" + Guid.NewGuid().ToString("N"));
        string root = Path.Combine(data, "GameFileZip");
        Host.Start(data, "127.0.0.1:1");
        Save(root + "/官方/世界关卡", "AG_World", "世界", "官方世界关卡");
        Save(root + "/官方/新世界", "AG_NewWorld", "新世界", "官方新世界关卡");
        Save(root + "/自定义挑战", "AG_CP", "自定义挑战", "官方自定义挑战");
        string zip = Path.GetFullPath(args.Length > 0 ? args[0] : "GameFile.zip");
        Directory.CreateDirectory(Path.GetDirectoryName(zip));
        new FastZip().CreateZip(zip, root, true, null);
        Directory.Delete(data, true);
        Console.WriteLine("wrote " + zip);
        return 0;
    }

    static void Save(string path, string fileName, string name, string describe)
    {
        Scene.LoadScene(Scene.GAMEEDITOR, 0.01f);
        Host.Run("step 60");
        GameData gd = GameData.GetInstance();
        gd.gid.name = name;
        gd.gid.author = "官方";
        gd.egid.describe = describe;
        GameEditor.SaveGame(fileName, path);
        Host.Run("step 30");
        if (!File.Exists(path + "/" + fileName + "/GameInfoData.gid")) throw new Exception("not saved: " + path + "/" + fileName);
    }
}
