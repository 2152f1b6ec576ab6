/*
 * Holds everything loaded for one game: its info, its attributes, and the data arrays for units,
 * levels, sprites, skills, items, backgrounds, triggers, animations and audio. It also tracks
 * which GameData is current through static instances. Requests for recordings and for server game
 * info go through ClientControl with a reply handler. That handler stores the result, fires the
 * saved callback once and then clears it. LoadData starts every array loading and raises
 * E_OnLoadAllDataEnd once the sprite and audio arrays report that they are done. Archive and
 * internal data are created on first access, and Init re-enables reading the archive from storage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

public class GameData
{
    #region UnitREC
    [JsonIgnore]
    private UnitRECInfo[] uris;

    /// <summary>
    /// Holds the caller's callback between LoadUnitRECInfo sending a request and LoadUnitRECInfoEnd
    /// handling the reply. Only one is kept, so a second request made before the reply replaces the
    /// first callback.
    /// </summary>
    Data.D_Void De_UnitRECCallback;

    public UnitRECInfo[] GetUnitRECInfoArray()
    {
        return uris;
    }

    /// <summary>
    /// Has three outcomes. If recordings are cached and server game info has been received at least
    /// twice (lastSGI set), the callback runs at once. If nothing is cached and the game has an id,
    /// a [GFREC] request goes out with the user IDs and the callback waits for the reply. In any
    /// other case, for example cached recordings with only one SGI reply, or a game with no id, the
    /// callback runs immediately with no request.
    /// </summary>
    public void LoadUnitRECInfo(Data.D_Void callback,string[] userID)
    {
        Debug.Log("LoadUnitRECInfo");
        if (uris != null&&this.lastSGI!=null&&this.sgi!=null)
        {
            Debug.Log("无需重新载入单位录像");
            if (callback != null)
            {
                callback();
            }
            return;
        }
        if (uris == null && this.gid.id != null)
        {
            De_UnitRECCallback = callback;
            JsonTI jti = new JsonTI() { type = "[GFREC]", content = gid.id,contents=userID };
            ClientControl.Send(jti, LoadUnitRECInfoEnd);
        }
        else
        {
            if (callback != null)
            {
                callback();
            }
        }
    }

    /// <summary>
    /// Accepts either a list or a single recording, and wraps a single uri in a one-element array
    /// so uris is always an array. If the reply carries neither, nothing is stored and the pending
    /// callback is not called.
    /// </summary>
    void LoadUnitRECInfoEnd(JsonTI jti)
    {
        if (jti.uris != null || jti.uri != null)
        {
            if (jti.uris == null)
            {
                jti.uris = new UnitRECInfo[] { jti.uri };
            }
            uris = jti.uris;
            Debug.Log("加载单位录像结束！" + uris);
            if (De_UnitRECCallback != null)
            {
                De_UnitRECCallback();
                De_UnitRECCallback = null;
            }
        }
    }
    #endregion

    #region SeverGameInfo
    [JsonIgnore]
    private ServerGameInfo sgi;
    /// <summary>
    /// Keeps the sgi that the latest reply replaced, so it stays null until a second successful SGI
    /// reply arrives.
    /// </summary>
    private ServerGameInfo lastSGI;

    Data.D_Void De_ServerGameInfoCallback;

    public ServerGameInfo GetServerGameInfo()
    {
        return sgi;
    }

    /// <summary>
    /// Always sends an [SGI] request, adding the user id only when a user is logged in. The
    /// callback waits for LoadServerGameInfoEnd.
    /// </summary>
    public void LoadServerGameInfo(Data.D_Void callback)
    {
        De_ServerGameInfoCallback = callback;
        JsonTI jti = new JsonTI() { type = "[SGI]", content = gid.id };
        if (User.GetUserInfo() != null)
        {
            jti.userID = User.GetUserInfo().id;
        }
        ClientControl.Send(jti, LoadServerGameInfoEnd);
    }

    /// <summary>
    /// The old sgi moves to lastSGI before it is replaced. The si and ci from the reply overwrite
    /// those on the new sgi only when they are present. A reply with no sgi changes nothing and
    /// leaves the callback pending.
    /// </summary>
    void LoadServerGameInfoEnd(JsonTI jti)
    {
        if (jti.sgi != null)
        {
            lastSGI = sgi;
            sgi = jti.sgi;

            if (jti.si != null)
            {
                sgi.si=jti.si;
            }

            if (jti.ci != null)
            {
                sgi.ci = jti.ci;
            }

            if (De_ServerGameInfoCallback != null)
            {
                De_ServerGameInfoCallback();
                De_ServerGameInfoCallback = null;
            }
        }
    }
    #endregion

    public GameInfoData gid;
    public ExtendedGameInfoData egid;
    public IDData idd;
    public OriginData od;
    public GameAttributeData gatd;
    public AttributeAssociationDataArray aada;
    public UnitDataArray uda;
    public AnimationDataArray ada;
    public LevelDataArray lda;
    public SpriteDataArray spda;
    public SkillDataArray sda;
    public ItemDataArray ida;
    public GameBackgroundDataArray gbda;
    public TriggerDataArray tda;
    public AudioDataArray auda;

    /// <summary>
    /// Only gid, egid and lda are checked, so other arrays may still be null when this returns
    /// false.
    /// </summary>
    public bool IsNullData()
    {
        if ( gid == null || egid == null || lda == null)
        {
            return true;
        }
        return false;
    }

    [JsonIgnore]
    public GameAttributeData Gatd { get { if (gatd == null) { gatd = new GameAttributeData(); } return gatd; } }

    [JsonIgnore]
    public bool isClearance;//是否通关

    GameArchiveData.ClearanceData cd;

    [JsonIgnore]
    public GameArchiveData.ClearanceData Cd { get { return cd; } set { cd = value; } }

    /// <summary>
    /// 加载前执行
    /// </summary>
    public void Init()
    {
        // Re-allows GameArchive.Load, so the next Gad access made while gad is null reads storage
        // again.
        canLoadGameArchiveData = true;
        if (lda != null && lda.ldArray != null)
        {
            // Walks every level's pud array and calls Init on each entry. A null level or a
            // missing puda or pudArray is skipped.
            for (int i = 0; i < lda.ldArray.Length; i++)
            {
                if (lda.ldArray[i] != null && lda.ldArray[i].puda != null && lda.ldArray[i].puda.pudArray != null)
                {
                    for (int j = 0; j < lda.ldArray[i].puda.pudArray.Length; j++)
                    {
                        lda.ldArray[i].puda.pudArray[j].Init();                        
                    }
                }
            }
        }
    }


    GameLoadInfo gli;

    [JsonIgnore]
    public GameLoadInfo Gli { get { if (gli == null) { gli = new GameLoadInfo(); } return gli; } set { Gli.loadMode = value.loadMode;Gli.gameMode = value.gameMode; } }
    GameArchiveData gad;
    [JsonIgnore]
    public string GameArchiveKey { get { if (gameArchiveIndex < 0) { return null; } return gameArchiveIndex.ToString(); } }

    [JsonIgnore]
    public bool canLoadGameArchiveData = true;

    [JsonIgnore]
    public int gameArchiveIndex = -1;

    /// <summary>
    /// Loads on first access. It tries GameArchive.Load when allowed; if that is not allowed or
    /// returns null, it creates a new archive, which is marked autoClear outside the game world. A
    /// loaded archive is kept unless three things hold: it is outside the game world,
    /// useGameArchive is off, and the archive is autoClear with a time under 60. In that case a
    /// fresh autoClear archive replaces it. For example, time 45 is discarded and time 60 is kept.
    /// </summary>
    [JsonIgnore]
    public GameArchiveData Gad
    {
        get
        {
            if (gad == null)
            {
                if (canLoadGameArchiveData)
                {
                    gad = GameArchive.Load(this);
                }
                if (gad == null)
                {
                    gad = new GameArchiveData();
                    if (!GameWorld.IsGameWorld)
                    {
                        gad.autoClear = true;
                    }
                }
                else
                {
                    gad.isNewArchiveData = false;
                    if(!GameWorld.IsGameWorld &&!Gatd.useGameArchive && gad.autoClear && gad.time<60)
                    {
                        gad = new GameArchiveData();
                        gad.autoClear = true;
                    }
                }
            }
            return gad;
        }
        set { gad = value; }
    }

    /// <summary>
    /// Created up front, and the getter recreates it if it was set to null, so callers always get
    /// an object.
    /// </summary>
    GameInternalData gameInternalData=new GameInternalData();

    [JsonIgnore]
    public GameInternalData GameInternalData
    {
        get
        {
            if (gameInternalData == null)
            {
                gameInternalData = new GameInternalData();
            }
            return gameInternalData;
        }
        set
        {
            gameInternalData = value;
        }
    }

    [JsonIgnore]
    public GameArchiveArrayData gameArchiveDataArray;


    static GameData instance;
    static GameData instance_ED;
    static GameData lastGameData;
    public static GameData GetInstance()
    {
        // instance_ED takes precedence only while the main menu scene is active and it has been
        // set. Otherwise the current game instance is returned.
        if (Scene.IsMainMenuScene&& instance_ED!=null)
        {
            return instance_ED;
        }
        return instance;
    }

    List<NextGameInfo> nextGameInfoList;

    public static GameData GetLastGameData()
    {
        return lastGameData;
    }
    public static void SetInstance(GameData gd)
    {
        instance = gd;
    }

    public static void SetInstance_ED(GameData gd)
    {
        instance_ED = gd;
    }

    /// <summary>
    /// Moves the pending next-game chain from the current instance to gd before making gd current,
    /// so the return path survives the switch. instance must be non-null here.
    /// </summary>
    public static void SetInstance_NextGame(GameData gd)
    {
        Debug.Log(instance);
         Debug.Log(instance.nextGameInfoList);
         Debug.Log(gd.nextGameInfoList);
        gd.SetNextGameInfo(instance.nextGameInfoList);
        instance = gd;
    }

    public static GameData Create()
    {
        return new GameData();
    }

    public static GameData Create(string fileFullPath)
    {
        // Unlike the parameterless overload, loading from a file also makes the result the current
        // instance.
        instance = GameEditor.GameFileToGameData(fileFullPath, null);
        return instance;
    }

    public static GameData Create(string filePath, string fileName)
    {
        instance = GameEditor.GameFileToGameData(filePath, fileName);
        return instance;
    }

    /// <summary>
    /// Rebuilds the list by following nextLevelSK from lg for as long as lg converts to true. Each
    /// node records the game path, the server id when there is one, the level id and the unit
    /// position, in chain order.
    /// </summary>
    public void SetNextGameInfo(SK_LoadGame lg)
    {
        if (nextGameInfoList == null)
        {
            nextGameInfoList = new List<NextGameInfo>();
        }
        nextGameInfoList.Clear();
        while (lg)
        {
            NextGameInfo ngi = new NextGameInfo();
            ngi.gamePath = lg.GamePath;
            if (lg.sgid != null)
            {
                ngi.gameID = lg.sgid.id;
            }
            ngi.returnLevelID = lg.level.ld.id;
            ngi.returnPos = lg.unit.Pos2D;
            nextGameInfoList.Add(ngi);
            lg = lg.nextLevelSK;
        }
    }

    public void SetNextGameInfo(List<NextGameInfo> list)
    {
        nextGameInfoList = list;
    }

    /// <summary>
    /// Works like a queue: it returns the front entry and removes it unless removeNode is false,
    /// and returns null for a missing or empty list. For example, with [A, B], GetNextGameInfo()
    /// returns A and leaves [B]; GetNextGameInfo(false) then returns B and keeps it.
    /// </summary>
    public NextGameInfo GetNextGameInfo( bool removeNode=true)
    {
        if (nextGameInfoList == null || nextGameInfoList.Count <= 0)
        {
            return null;
        }
        NextGameInfo ngi = nextGameInfoList[0];
        if (removeNode)
        {
            nextGameInfoList.RemoveAt(0);
        }
        return ngi;
    }

    public class NextGameInfo
    {
        public string gamePath;
        public string gameID;
        public Vector2 returnPos;
        public string returnLevelID;
    }

    public event Data.D_Void E_OnLoadAllDataEnd;

    [JsonIgnore]
    public bool IsLoadDataEnd { get { return isLoadDataEnd; } }

    bool isLoadDataEnd;

    int loadDataEndCount;
    int loadDataCount;

    /// <summary>
    /// With reLoad false and data already loaded, it only raises E_OnLoadAllDataEnd. Otherwise it
    /// resets the counters and registers spda and auda, so loadDataCount becomes 2, before starting
    /// any load; a completion raised during a LoadData call is then still counted. It then loads
    /// all nine arrays. isLoadDataEnd is set once these calls return, even if the completion event
    /// comes later.
    /// </summary>
    public void LoadData(bool reLoad=true)
    {
        if (!reLoad&&isLoadDataEnd)
        {
            if (E_OnLoadAllDataEnd != null)
            {
                E_OnLoadAllDataEnd();
            }
            return;
        }

        loadDataEndCount = 0;
        loadDataCount = 0;
        RegisterLoadDataEvent(spda);
        RegisterLoadDataEvent(auda);
        spda.LoadData();
        sda.LoadData();
        uda.LoadData();
        tda.LoadData();
        lda.LoadData();
        ida.LoadData();
        gbda.LoadData();
        ada.LoadData();
        auda.LoadData();
        isLoadDataEnd = true;
    }

    void RegisterLoadDataEvent(DataArray da)
    {
        da.E_OnLoadDataEnd += LoadDataEnd;
        loadDataCount++;
    }

    /// <summary>
    /// Unsubscribes first so each array is counted once per LoadData. With two registered arrays,
    /// the event fires when the second one reports.
    /// </summary>
    void LoadDataEnd(DataArray da)
    {
        da.E_OnLoadDataEnd -= LoadDataEnd;
        loadDataEndCount++;
        if (loadDataEndCount >= loadDataCount)
        {

            if (E_OnLoadAllDataEnd != null)
            {
                E_OnLoadAllDataEnd();
            }
        }
    }

    /// <summary>
    /// Falls back to the game-wide deathReload when no level is current. A level with LoadMode.None
    /// defers to the game setting, DeathReload forces true, and any other mode gives false.
    /// </summary>
    public bool IsDeathReLoad()
    {

        Level level = Level.GetCurrentLevel();
        
        if (level == null || level.ld == null)
        {
            return Gatd.deathReload;
        }
        return  ( (Level.GetCurrentLevel().ld.lm == LevelData.LoadMode.None && Gatd.deathReload) || Level.GetCurrentLevel().ld.lm ==  LevelData.LoadMode.DeathReload);
    }
}
