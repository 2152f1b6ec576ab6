/*
 * Bundles a game's icon sprite, its three data records and its folder path, split into a parent
 * directory and a folder name. The Create overloads fill it from a GameData, from records already
 * loaded, or by reading each record from the game folder with GameEditor.GameFileToData. IsError
 * reports whether any record is missing. Create_Server builds nothing locally: it sends the id to
 * ClientControl and the reply goes to the callback.
 */
using UnityEngine;
using System.IO;

public class GameInfo
{
    public Sprite icon;
    public GameInfoData gid;
    public ExtendedGameInfoData egid;
    public GameAttributeData gad;
    public string filePath;
    public string fileName;
    public void SetPathInfo(string gamePath)
    {
        // For "games/AG_5", filePath becomes the full path of "games" and fileName becomes "AG_5".
        DirectoryInfo di = new DirectoryInfo(gamePath);
        this.filePath = di.Parent.FullName;
        this.fileName = di.Name;
    }
    public bool IsError()
    {
        if (gid == null || egid == null || gad == null)
        {
            return true;
        }
        return false;
    }
    public static void Create_Server(string id, ClientControl.D_Callback_JTI callback)
    {
        JsonTI jti = new JsonTI();
        jti.content = id;
        ClientControl.Send(jti, callback);
    }
    public static GameInfo Create(GameData gd)
    {
        GameInfo gi = new GameInfo();
        gi.SetPathInfo(gd.gid.GetFileFullPath());
        gi.gid = gd.gid;
        gi.egid = gd.egid;
        gi.gad = gd.gatd;
        gi.icon = gd.egid.GetIconSprite();
        return gi;
    }
    public static GameInfo Create(GameInfoData gid, ExtendedGameInfoData egid, GameAttributeData gatd = null)
    {
        // Both records are required, so the result is null rather than a partial object; gatd is
        // optional and may stay null.
        if (gid == null || egid == null)
        {
            return null;
        }
        GameInfo gi = new GameInfo();
        // Path sources are tried in order: local, then server, then file. If all are null,
        // filePath and fileName stay null.
        if (gid.LocalPath != null)
        {
            gi.SetPathInfo(gid.LocalPath);
        }
        else if (gid.GetServerFullPath() != null)
        {
            gi.SetPathInfo(gid.GetServerFullPath());
        }
        else if (gid.GetFileFullPath() != null)
        {
            gi.SetPathInfo(gid.GetFileFullPath());
        }
        gi.gid = gid;
        gi.egid = egid;
        gi.gad = gatd;
        gi.icon = egid.GetIconSprite();
        return gi;
    }
    public static GameInfo Create(string gamePath)
    {
        GameInfo gi = new GameInfo();
        gi.SetPathInfo(gamePath);
        gi.gid = GameEditor.GameFileToData<GameInfoData>(gamePath);
        if (gi.gid != null)
        {
            // Stamps the loaded record with the folder it was read from.
            gi.gid.SetFileFullPath_New(gamePath);
        }
        gi.egid = GameEditor.GameFileToData<ExtendedGameInfoData>(gamePath);
        gi.gad = GameEditor.GameFileToData<GameAttributeData>(gamePath);
        if (gi.egid != null)
        {
            gi.icon = gi.egid.GetIconSprite();
        }
        return gi;
    }
}
