/*
 * Holds the static state for entering the game world: loading or reusing the world's GameData,
 * installing it as the current game data, loading the game scene and marking the load info as
 * world mode. After the scene loads, a one-shot handler on Game.E_GameStart schedules a step that
 * raises E_OnLevelReturnInfo when levelReturnInfo is set. SaveClearanceData merges a finished
 * level's results into the world archive, adding cumulative resources, new stars and improved
 * extra resources, then saves the world. A table maps ids to lists of available unit data.
 */
using System.Collections.Generic;
using UnityEngine;

[FunctionClassInfo(Name = "游戏(世界)")]
public class GameWorld : MonoBehaviour
{
    [FunctionInfo(Name = "关卡返回的信息")]
    public static string levelReturnInfo = null;
    
    public delegate void D_OnLevelReturnInfo();
    [FunctionInfo(Name = "当关卡返回信息")]
    public static event D_OnLevelReturnInfo E_OnLevelReturnInfo;

    public static string worldName = "AG_World";//世界(内部)文件名称

    public static string playerWorldName = "AG_PlayerWorld";//世界(外部)文件名称

    public static GameData gameWorldData;//世界数据

    /// <summary>
    /// Set only while ToGameWorld(path, name, gld) runs, so the GameWorldData getter loads from
    /// file only then.
    /// </summary>
    private static string gameWorldPath = null;//游戏世界的路径

    private static string gameWorldName = null;//游戏世界的名字

    private static bool isToGameWorld = false;//正在安全加载世界

    /// <summary>
    /// Load mode that the parameterless ToGameWorld copies into Game.gli.loadMode; it keeps the
    /// last value passed in.
    /// </summary>
    private static GameLoadInfo.GameLoadMode gld = GameLoadInfo.GameLoadMode.Game;

    public static string lastGameName = null;//返回的游戏名字

    public static bool IsWorldMode
    {
        get
        {
            return (Game.gli.gameMode == GameMode.World);
        }
    }

    public static bool IsGameWorld
    {
        get
        {
            if (Game.gli.gameMode == GameMode.World)
                return true;
            return false;
        }
    }

    public static bool IsGameWorldLevel
    { 
        get
        {
            if (Game.gli.loadMode == GameLoadInfo.GameLoadMode.World)
                return true;
         return false;
        }
    }

    /// <summary>
    /// 获取游戏世界数据
    /// </summary>
    public static GameData GameWorldData
    {
        get
        {
            // Loads from file only when nothing is cached and a path and name are pending;
            // otherwise it returns the cache, which may be null.
            if (gameWorldData == null && gameWorldPath != null && gameWorldName != null)
                gameWorldData = GameEditor.GameFileToGameData(gameWorldPath, gameWorldName);
            return gameWorldData;
        }

        set
        {
            gameWorldData = value;
        }
    }

    ///<summary>
    ///获取游戏世界ID
    ///</summary>
    public static string GetGameWorldID()
    {
        if (gameWorldData == null || gameWorldData.gid == null)
            return null;
        return gameWorldData.gid.id;
    }

    /// <summary>
    /// 进入游戏世界
    /// </summary>
    /// <param name="path">游戏世界的路径</param>
    /// <param name="name">游戏世界的名字</param>
    public static void ToGameWorld(string path, string name, GameLoadInfo.GameLoadMode gld)
    {
        // Re-entrant calls are ignored while a load is in progress.
        if (isToGameWorld)
            return;

        isToGameWorld = true;
        gameWorldPath = path;
        gameWorldName = name;
        GameWorld.gld = gld;
        // Dropping the cache forces the getter to reload from the given file; with a null path or
        // name, the cached world is reused.
        if (path != null && name != null)
            gameWorldData = null;

        ToGameWorld();

        // Pending path and name are cleared after the load call, so later getter reads do not
        // reload from file.
        gameWorldPath = null;
        gameWorldName = null;
        isToGameWorld = false;
    } 

    //加载游戏世界
    public static void ToGameWorld()
    {
        // A missing world logs an error, shows a message box and leaves the current game data and
        // scene untouched.
        if (GameWorldData == null)
        {
            Debug.LogError("寻找不到游戏世界");
            UI_InfoBox.Create("无法加载游戏！", "游戏文件丢失或损坏！");
            return;
        }

        GameData.SetInstance(GameWorldData);

        GameData.GetInstance().Gatd.isWorldMode = true;

        // OnLoadGameWorld runs when the scene finishes loading and hooks the game-start step.
        Scene.LoadGameScene((Scene.D_OnLoadSceneEnd)OnLoadGameWorld);

        // Uses the load mode stored by the last ToGameWorld(path, name, gld) call, or Game by
        // default.
        Game.gli.gameMode = GameMode.World;
        Game.gli.loadMode = gld;
        Game.gli.clearGameArchiveData = false;
    }

    /// <summary>
    /// Lookup table for GetAvailableDataArray, in which each id maps to a UnitData array of named
    /// entries.
    /// </summary>
    private static List<EditorManager.AvailableDataArray> adaList = new List<EditorManager.AvailableDataArray>()
    {
        new EditorManager.AvailableDataArray("WL_1",typeof(UnitData),new EditorManager.AvailableData[] 
        { 
            new EditorManager.AvailableData("Brick_Danger"), 
            new EditorManager.AvailableData("Brick_Hide") 
        }),
        new EditorManager.AvailableDataArray("WL_2",typeof(UnitData),new EditorManager.AvailableData[] 
        { 
            new EditorManager.AvailableData("Spikes"), 
            new EditorManager.AvailableData("Spring") 
        }),
        new EditorManager.AvailableDataArray("WL_3",typeof(UnitData),new EditorManager.AvailableData[] 
        { 
            new EditorManager.AvailableData("Slime") 
        }),
        new EditorManager.AvailableDataArray("WL_4",typeof(UnitData),new EditorManager.AvailableData[] 
        { 
            new EditorManager.AvailableData("GrasslandPlatform") 
        })
    };

    /// <summary>
    /// 获取游戏世界的可用数据数组
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public static EditorManager.AvailableDataArray GetAvailableDataArray(string id)
    {
        // Linear search that returns the first id match, or null.
        for (int i = 0; i < adaList.Count; i++)
        {
            if (adaList[i].id == id)
                return adaList[i];
        }
        return null;
    }

    public static float starTime = 0;
    public static int starDeath = 0;

    /// <summary>
    /// 加载游戏世界
    /// </summary>
    private static void OnLoadGameWorld()
    {
        // OnLoadGameWorld_ removes itself from this event, so it runs once per world load.
        Game.E_GameStart += (Game.D_GameEvent)OnLoadGameWorld_;//进入游戏世界之后
    }
    public static void SaveClearanceData(GameData saveGD=null, GameData.NextGameInfo ngi = null)
    {
        // Nothing is saved for a missing level, for the world data itself, when no world is
        // loaded, or when the level has no clearance data.
        if (saveGD == null)
            return;
        if (saveGD == GameWorld.gameWorldData)
            return;
        if (saveGD != null && gameWorldData != null)
        {
            if (saveGD.Cd == null)
                return;

            //保存累加的资源
            saveGD.Gad.grds = GameResourceManager.GetAllSaveResourceData();
            // The level archive's resource array has just been replaced with the live resources
            // marked for saving. These are the live objects, so later writes through gwd change
            // the running values too.
            GameResourceData[] gwd = saveGD.Gad.grds;
            if (gwd != null)
            {
                for (int i = 0; i < gwd.Length; i++)
                {
                    // Cumulative resources add their full value to the world on every clearance;
                    // 30 gold from a run adds 30 each time.
                    if (gwd[i].wsm == GameResourceData.WorldSaveMode.Cumulative)
                    {
                        GameResourceManager.AddResource_GAD(GameWorld.gameWorldData.Gad, gwd[i].name, gwd[i].value);
                    }
                }
            }

            //保存闪光硬币
            Unit unit = Unit.GetPlayerUnit();
            if (unit != null)
            {
                SK_ItemControl skc = (SK_ItemControl)unit.GetSkill(typeof(SK_ItemControl));
                if (skc)
                {
                    // The player's Gold_Flash item count is added to the world's Gold.
                    ItemData itemData = skc.GetItem_ID("Gold_Flash");
                    if (itemData != null)
                    {
                        GameResourceManager.AddResource_GAD(GameWorld.gameWorldData.Gad, "Gold", itemData.canUseCount);
                    }
                }
            }

            //保存额外的资源
            GameArchiveData.ClearanceData cd = saveGD.Cd;
            int star = cd.star;

            // Previous clearance record for this level, looked up by the level's id.
            GameArchiveData.ClearanceData ncd = GameWorld.gameWorldData.Gad.GetClearanceData(saveGD.egid.id);
            if (ncd != null)
            {
                // Only an improvement pays stars: with a best of 1, a run with 3 adds 2, and a
                // worse run adds nothing.
                if (star > ncd.star)
                {
                    GameResourceManager.AddResource_GAD(GameWorld.gameWorldData.Gad, "Star", star - ncd.star); //存星星
                }
                GameResourceData[] grds = ncd.grds;
                if (gwd != null)
                {
                    for (int i = 0; i < gwd.Length; i++)
                    {
                        for (int j = 0; j < grds.Length; j++)
                        {
                            if (gwd[i].name == grds[j].name && gwd[i].wsm == GameResourceData.WorldSaveMode.Extra)
                            {
                                // Extra resources pay only the gain over the recorded best: with a
                                // best of 5, a run with 8 adds 3 and raises the record to 8, while
                                // a run with 4 adds nothing.
                                if (gwd[i].value > grds[j].value)
                                {
                                    GameResourceManager.AddResource_GAD(GameWorld.gameWorldData.Gad, gwd[i].name, gwd[i].value- grds[j].value);
                                    grds[j].value = gwd[i].value;
                                }
                                else
                                {
                                    // Raises the current value to the recorded best, writing into
                                    // the live resource object without SetResource events.
                                    gwd[i].value = grds[j].value;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
               // On a first clearance, all stars and all Extra resources are added in full.
               GameResourceManager.AddResource_GAD(GameWorld.gameWorldData.Gad, "Star", star); //存星星

                if (gwd != null)
                {
                    for (int i = 0; i < gwd.Length; i++)
                    {
                        if (gwd[i].wsm == GameResourceData.WorldSaveMode.Extra)
                        {
                            GameResourceManager.AddResource_GAD(GameWorld.gameWorldData.Gad, gwd[i].name, gwd[i].value);
                        }
                    }
                }
            }

            // The new clearance record is stored when it ties or beats the old star count.
            if (ncd == null || star >= ncd.star)
            {
                GameWorld.gameWorldData.Gad.AddClearanceData(saveGD.Cd);
            }

            // When next-game info is given, the world resumes at its return level and position.
            if (ngi != null)
            {
                GameWorld.gameWorldData.Gad.initLevelID = ngi.returnLevelID;
                GameWorld.gameWorldData.Gad.InitPoint = ngi.returnPos;
            }

            // Writes the world data to the archive after all the merges.
            GameArchive.Save(GameWorld.gameWorldData);
            Debug.Log("保存数据！！！！！");
        }
    }

    private static void OnLoadGameWorld_I()
    {
        SaveClearanceData();

        // Handlers read levelReturnInfo during the event, and it is cleared afterwards whether or
        // not anyone listened.
        if (levelReturnInfo != null)
        {
            if (E_OnLevelReturnInfo != null)
                E_OnLevelReturnInfo();
            levelReturnInfo = null;
        }
    }

    private static void OnLoadGameWorld_()
    {
        // Unsubscribes itself, so a later game start does not run it again.
        Game.E_GameStart -= (Game.D_GameEvent)OnLoadGameWorld_;//进入游戏世界之后

        // Defers the rest through a zero-delay Timer instead of running it inside the game-start
        // event.
        Timer.Create((Data.D_Void)OnLoadGameWorld_I, 0);
    }
}
