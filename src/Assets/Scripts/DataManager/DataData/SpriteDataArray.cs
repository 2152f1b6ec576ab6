/*
 * Collects sprite entries from built-in assets and from image files in the game's sprite folder,
 * and resolves an id to a Sprite. LoadInternalData adds built-in and background sprites keyed by
 * their asset names, and a shared set skips repeated names. LoadExternalData walks the folder and
 * the directories found under it, and reads optional .slice grid sizes. For each file it takes a
 * cached sprite when one exists, and otherwise queues a FileLoader load whose callback fills the
 * entry. GetSprite tries an exact id, then a sliced id of the form id_index, then the base lookup.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// 图片数据数组
/// </summary>
public class SpriteDataArray : DataArray
{
    public SpriteDataArray()
    {
        SetType<SpriteData>();
        da = new SpriteData[0];
    }

    public override void LoadInternalData()
    {
        base.LoadInternalData();
        // One set spans both calls, so a background sprite whose name matches a built-in one is
        // dropped and the built-in entry with its classify is kept.
        HashSet<string> ids = new HashSet<string>();
        AddInternalSprites(SpriteManager.GetInternalSprites(), "内置", ids);
        AddInternalSprites(SpriteManager.GetAllSprite(), "背景", ids);
    }

    void AddInternalSprites(Sprite[] sps, string classify, HashSet<string> ids)
    {
        for (int i = 0; i < sps.Length; i++)
        {
            // ids.Add returns false for a name already seen, so one call both records a new name
            // and skips a repeated one.
            if (sps[i] == null || string.IsNullOrEmpty(sps[i].name) || !ids.Add(sps[i].name))
                continue;
            SpriteData sd = new SpriteData();
            sd.name = sps[i].name;
            sd.id = sps[i].name;
            sd.classify = classify;
            sd.SetSprite(sps[i]);
            AddInternalData(sd, false, false);
        }
    }

    /// <summary>
    /// 加载游戏文件夹中 Sprite 目录下的图片
    /// </summary>
    public override void LoadExternalData()
    {
        GameData gd = GameData.GetInstance();
        if (gd != null && gd.gid != null && gd.gid.GetSpriteFilePath(true) != null)
        {
            FileLoader fl = FileLoader.Create();
            fl.De_OnAllLoadEnd = OnLoadExternalDataEnd;
            string path = gd.gid.GetSpriteFilePath(true);
            // Files directly in the root get no classify, while each directory returned by
            // GameFile.GetAllDirectory is loaded with its own name as the classify.
            LoadExternalData(fl, path);
            DirectoryInfo[] dis = GameFile.GetAllDirectory(path);
            for (int i = 0; i < dis.Length; i++)
            {
                LoadExternalData(fl, dis[i].FullName, dis[i].Name);
            }
            fl.LoadEndDetection();
        }
        else
        {
            base.LoadExternalData();
        }
    }

    void LoadExternalData(FileLoader fl, string path, string classify = null)
    {
        FileInfo[] fis = GameFile.GetAllFile(path, new string[] { "png", "jpg", "jpeg" });
        for (int i = 0; i < fis.Length; i++)
        {
            string n = Path.GetFileNameWithoutExtension(fis[i].Name);
            SpriteData sd = new SpriteData();
            if (classify != null)
            {
                sd.classify = classify;
            }
            sd.name = n;
            // Example: Tree.png in folder Forest gives id ES_Forest/Tree, and in the root it gives
            // ES_Tree, so same-named files in different folders keep distinct ids.
            sd.id = "ES_" + (classify != null ? classify + "/" : string.Empty) + n;
            sd.slicePath = fis[i].FullName + ".slice";
            if (File.Exists(sd.slicePath))
            {
                // The .slice text is column,row, so 4,2 sets column 4 and row 2. A single value
                // sets only column, and a part that fails to parse sets the field to 0, because
                // TryParse writes 0 on failure.
                string[] cr = File.ReadAllText(sd.slicePath).Split(',');
                int.TryParse(cr[0], out sd.column);
                if (cr.Length > 1)
                    int.TryParse(cr[1], out sd.row);
            }
            Sprite sp = ResourceDataManager.GetInstance().Get<Sprite>(fis[i]);
            if (sp)
            {
                sd.SetSprite(sp);
            }
            else
            {
                // SetSprite is passed as the callback, so the sprite is set when FileLoader
                // delivers it and not here. The entry is still added below straight away.
                fl.LoadSprite(fis[i], sd.SetSprite);
            }
            AddInternalData(sd, false, true);
        }
    }

    /// <summary>
    /// 通过ID获取图片(也可以是分割后的图片名 id_序号)
    /// </summary>
    public Sprite GetSprite(string id)
    {
        if (id == null || id == string.Empty)
        {
            return null;
        }
        // First pass is a linear scan for an exact id match.
        for (int i = 0; i < ada.Length; i++)
        {
            SpriteData sd = ada[i] as SpriteData;
            if (sd != null && sd.id == id)
            {
                return sd.GetSprite();
            }
        }
        // Runs only when no exact id matched. Example: id Tree_3 against a sliced entry with id
        // Tree returns the fourth sprite of GetSprites, while a non-numeric or out-of-range suffix
        // falls through.
        for (int i = 0; i < ada.Length; i++)
        {
            SpriteData sd = ada[i] as SpriteData;
            if (sd != null && sd.IsArray() && sd.id != null && id.StartsWith(sd.id + "_"))
            {
                int index;
                Sprite[] sps = sd.GetSprites();
                if (sps != null && int.TryParse(id.Substring(sd.id.Length + 1), out index) && index >= 0 && index < sps.Length)
                {
                    return sps[index];
                }
            }
        }
        // Falls back to the base class lookup when neither scan matched.
        SpriteData nsd = GetData<SpriteData>(id);
        return nsd != null ? nsd.GetSprite() : null;
    }

    public SpriteData[] GetAllSpriteData()
    {
        return GetAllDataArray<SpriteData>();
    }
}
