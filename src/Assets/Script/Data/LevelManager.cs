/*
 * Keeps every level of the scene as a hidden child object and switches which one is current.
 * SelectLevel is the central path: it hides the previous level, shows the new one, moves the four
 * boundary walls around it, sets the background, plays its music, sends exit and enter events, and
 * loads player messages. CreateLevel builds levels from level data. Lookups by id, name, data or
 * index are linear searches that return the first match, and Delete removes one level or all of
 * them. Every static member goes through GetInstance, which creates the manager object on first
 * use.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 关卡管理器：创建、选择、删除场景中的关卡，并设置关卡的边界墙
/// </summary>
public class LevelManager : MonoBehaviour
{
    private const float WALL_THICKNESS = 1f;//边界墙的厚度

    private List<Level> levelList = new List<Level>();
    private Level currentLevel;
    private BoxCollider2D[] wall;//0:右 1:左 2:上 3:下

    private static LevelManager instance;

    public static LevelManager GetInstance()
    {
        // Unity's overloaded bool test also treats a destroyed manager as absent, so a new one is
        // created in that case.
        if (!instance)
        {
            instance = new GameObject("LevelManager").AddComponent<LevelManager>();
        }
        return instance;
    }

    void Awake()
    {
        string[] names = new string[] { "Wall_R", "Wall_L", "Wall_U", "Wall_D" };
        wall = new BoxCollider2D[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            GameObject obj = new GameObject(names[i]);
            obj.tag = Data.TT_WALL;
            obj.transform.SetParent(transform);
            wall[i] = obj.AddComponent<BoxCollider2D>();
            //边界墙是单位(与关卡中的其他障碍一样)：图片、碰撞器与Unit在同一物体上，透明
            obj.AddComponent<UnitSprite>();
            UnitCollider uc = obj.AddComponent<UnitCollider>();
            uc.unit = obj.AddComponent<Unit>();
            uc.unit.SetUnitData(new UnitData() { id = names[i], name = names[i], targetType = Data.TT_OBSTACLE + "," + Data.TT_WALL, colorData = new ColorData(255, 255, 255, 0) });
        }
    }

    /// <summary>
    /// 当前关卡的边界墙 0:右 1:左 2:上 3:下
    /// </summary>
    public static BoxCollider2D[] Wall
    {
        get { return GetInstance().wall; }
    }

    /// <summary>
    /// 当前选中的关卡
    /// </summary>
    public static Level CurrentLevel
    {
        get { return GetInstance().currentLevel; }
    }

    /// <summary>
    /// 用关卡数据创建关卡（未激活，选择时激活）
    /// </summary>
    public static Level CreateLevel(LevelData ld)
    {
        // A level without an id gets a fresh one here, so lookups by id also work for new data.
        if (ld.id == null)
        {
            ld.id = Tool.GetID(typeof(LevelData));
        }
        GameObject obj = new GameObject(ld.name);
        obj.transform.SetParent(GetInstance().transform);
        Level level = obj.AddComponent<Level>();
        level.ld = ld;
        // Levels start hidden. Only SelectLevel shows one.
        obj.SetActive(false);
        GetInstance().levelList.Add(level);
        return level;
    }

    public static Level[] GetAllLevel()
    {
        return GetInstance().levelList.ToArray();
    }

    /// <summary>
    /// 通过关卡ID获取关卡
    /// </summary>
    public static Level GetLevel(string id)
    {
        if (id == null)
        {
            return null;
        }
        List<Level> list = GetInstance().levelList;
        for (int i = 0; i < list.Count; i++)
        {
            // The null checks skip entries that are null or already destroyed.
            if (list[i] != null && list[i].ld.id == id)
            {
                return list[i];
            }
        }
        return null;
    }

    /// <summary>
    /// 通过关卡名字获取关卡
    /// </summary>
    public static Level GetLevel_Name(string name)
    {
        List<Level> list = GetInstance().levelList;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] != null && list[i].ld.name == name)
            {
                return list[i];
            }
        }
        return null;
    }

    /// <summary>
    /// 初始关卡，没有设置时为第一个关卡
    /// </summary>
    public static Level GetInitLevel()
    {
        List<Level> list = GetInstance().levelList;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] != null && list[i].ld.isInit)
            {
                return list[i];
            }
        }
        // With no level marked isInit, the first one is used. An empty list gives null.
        if (list.Count > 0)
        {
            return list[0];
        }
        return null;
    }

    /// <summary>
    /// 选择关卡：关闭上一个关卡，激活这个关卡，设置边界墙
    /// </summary>
    public static Level SelectLevel(Level level)
    {
        if (level == null)
        {
            return null;
        }
        LevelManager lm = GetInstance();
        Level last = lm.currentLevel;
        lm.currentLevel = level;
        // The exit event is sent only when the level actually changes, and only after the old
        // level is hidden.
        if (last != level && last != null)
        {
            last.SetActive(false);
            last.SendExitLevelEvent();
        }
        // Walls, background, the select event and player messages are refreshed even when the same
        // level is selected again. Music and the enter event are not.
        level.SetActive(true);
        lm.SetWall(level);
        GameBackground.Set(level);
        if (last != level)
        {
            PlayLevelMusic(level);
            level.SendEnterLevelEvent();
        }
        EventManager.OnSelectLevel(level);
        SetPlayerMessage();
        return level;
    }

    public static Level SelectLevel_LevelData(LevelData ld)
    {
        List<Level> list = GetInstance().levelList;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] != null && list[i].ld == ld)
            {
                return SelectLevel(list[i]);
            }
        }
        return null;
    }

    public static Level SelectLevel_Index(int index)
    {
        List<Level> list = GetInstance().levelList;
        if (index < 0 || index >= list.Count)
        {
            return null;
        }
        return SelectLevel(list[index]);
    }

    /// <summary>
    /// 删除所有关卡
    /// </summary>
    public static void Delete()
    {
        LevelManager lm = GetInstance();
        for (int i = 0; i < lm.levelList.Count; i++)
        {
            if (lm.levelList[i] != null)
            {
                lm.levelList[i].Delete();
            }
        }
        // Each level's own Delete runs first, and the list and current level are cleared
        // afterwards. No exit event is sent.
        lm.levelList.Clear();
        lm.currentLevel = null;
    }

    /// <summary>
    /// 删除关卡
    /// </summary>
    public static void Delete(Level level)
    {
        if (level == null)
        {
            return;
        }
        LevelManager lm = GetInstance();
        lm.levelList.Remove(level);
        if (lm.currentLevel == level)
        {
            lm.currentLevel = null;
        }
        // The level is removed from the list before deletion, so lookups no longer find it. No
        // exit event is sent here either.
        level.Delete();
    }

    /// <summary>
    /// 删除关卡数据对应的关卡
    /// </summary>
    public static void Delete(LevelData ld)
    {
        List<Level> list = GetInstance().levelList;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] != null && list[i].ld == ld)
            {
                Delete(list[i]);
                return;
            }
        }
    }

    /// <summary>
    /// 在游戏中为当前关卡加载玩家留言（每个关卡一次）
    /// </summary>
    public static void SetPlayerMessage()
    {
        Level level = CurrentLevel;
        // Runs only in the game scene with player messages enabled, and only once per level
        // because of the createPMEnd flag.
        if (level == null || level.createPMEnd || !Scene.IsGameScene || !PlayerMessage.openPM)
        {
            return;
        }
        level.createPMEnd = true;
        PlayerMessage.LoadPlayerMessage(GameData.GetInstance().egid.id);
    }

    /// <summary>
    /// 游戏中播放关卡的背景音乐，关卡没有设置时为游戏的默认音乐
    /// </summary>
    private static void PlayLevelMusic(Level level)
    {
        GameData gd = GameData.GetInstance();
        if (!Scene.IsGameScene || gd == null || gd.auda == null)
        {
            return;
        }
        // The level's audio id takes priority, and an empty one falls back to the game's default
        // music. Without matching audio data, nothing is started.
        string id = string.IsNullOrEmpty(level.ld.adID) ? gd.Gatd.defBGM : level.ld.adID;
        AudioData ad = string.IsNullOrEmpty(id) ? null : gd.auda.GetData<AudioData>(id);
        if (ad != null)
        {
            MusicManager.AddBGMusic(ad.GetAudioClip(), true);
        }
    }

    /// <summary>
    /// 把边界墙放到关卡的四周
    /// </summary>
    private void SetWall(Level level)
    {
        Vector2 c = level.GetCenter();
        Vector2 s = level.GetSize();
        float t = WALL_THICKNESS;
        // Each wall sits just outside one edge and is lengthened by twice the thickness so the
        // corners overlap. With centre (0,0), size 20 x 10 and thickness 1, the right wall is at
        // (10.5, 0) sized 1 x 12, and the top wall is at (0, 5.5) sized 22 x 1.
        SetWall(wall[0], new Vector2(c.x + (s.x + t) * 0.5f, c.y), new Vector2(t, s.y + t * 2));
        SetWall(wall[1], new Vector2(c.x - (s.x + t) * 0.5f, c.y), new Vector2(t, s.y + t * 2));
        SetWall(wall[2], new Vector2(c.x, c.y + (s.y + t) * 0.5f), new Vector2(s.x + t * 2, t));
        SetWall(wall[3], new Vector2(c.x, c.y - (s.y + t) * 0.5f), new Vector2(s.x + t * 2, t));
    }

    private void SetWall(BoxCollider2D bc, Vector2 pos, Vector2 size)
    {
        // Only x and y change. The wall keeps its z.
        bc.transform.position = new Vector3(pos.x, pos.y, bc.transform.position.z);
        bc.GetComponent<UnitSprite>().SetSpriteWorldSize(size);//碰撞器跟随图片大小
    }
}
