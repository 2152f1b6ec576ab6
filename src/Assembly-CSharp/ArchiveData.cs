/*
 * GameArchiveData is a save record serialized to JSON; members marked JsonIgnore exist only at
 * runtime. It holds clearance results per game ID, the initial and spawn positions as level ID
 * plus VectorData, resources, items, per-unit entries whose values are stored as JSON text, and
 * two variable dictionaries. Properties turn stored IDs into live objects through LevelManager,
 * UnitManager and GameData, and fall back to the initial level or origin when an ID or point is
 * missing. The getters of InitPoint, SpawnPointLevel and CreateUnitAreaSK write back to fields, so
 * reading them can change what gets saved.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

////////////////////////////////////////////
/*
 * 游戏进度
 */
///////////////////////////////////////////
public class GameArchiveData
{
    [JsonIgnore]
    private string gid; //  游戏ID
    public bool isUseCoder; //是否使用过代码系统
    public bool isUseItem; //是否使用过道具
    public bool autoClear; //■是否设为自动一键通关样式
    [JsonIgnore]
    public bool isNewArchiveData; //是否为新存档 加载存档成功
    public Dictionary<string, ClearanceData> ClearanceDataDic; //通关数据

    /// <summary>
    /// Returns null when the dictionary has not been created, when id is null, or when no entry has
    /// that id.
    /// </summary>
    public ClearanceData GetClearanceData(string id)
    {
        if (ClearanceDataDic == null || id == null)
        {
            return null;
        }
        if (ClearanceDataDic.ContainsKey(id))
        {
            return ClearanceDataDic[id];
        }
        return null;
    }

    /// <summary>
    /// Entries are keyed by cd.gameID, and an entry with the same ID is replaced. A null gameID
    /// makes the dictionary throw.
    /// </summary>
    public void AddClearanceData(ClearanceData cd)
    {
        Debug.Log("Add: " + cd.gameID);
        string id = cd.gameID;
        if (ClearanceDataDic == null)
        {
            ClearanceDataDic = new Dictionary<string, ClearanceData>();

        }

        if (ClearanceDataDic.ContainsKey(id))
        {
            ClearanceDataDic[id] = cd;
        }
        else
        {
            ClearanceDataDic.Add(id, cd);
        }
    }


    public ClearanceData cd; //  与ClearanceDataDic对应
    public class ClearanceData
    {
        public string gameID;
        public float fastestTime;

        public UnitRECAction[] rea;

        public float useTime;

        public bool isUpDataToServerEnd;
        public int number;      //  世界等级
        public int star;        //  星星数量

        public GameResourceData[] grds;

        /// <summary>
        /// Fixed at 6, which is the threshold for S in GetGrade; GetGrade gives Z for 7 or more
        /// stars.
        /// </summary>
        public int GetStarMax()
        {
            return 6;
        }

        /// <summary>
        /// Grades by star count from the top: 7 or more gives Z (red), 6 gives S (yellow), then 5
        /// A, 4 B, 3 C, 2 D, 1 E, and 0 or negative gives X. Only Z and S change the default white
        /// color; for example star = 4 gives B in white.
        /// </summary>
        public GradeData GetGrade()
        {
            GradeData gradeData = new GradeData();

            if (star >= 7)
            {
                gradeData.grade = "Z";
                gradeData.color = Color.red;
            }
            else if (star >= 6)
            {
                gradeData.grade = "S";
                gradeData.color = Color.yellow;
            }
            else if (star >= 5)
            {
                gradeData.grade = "A";
            }
            else if (star >= 4)
            {
                gradeData.grade = "B";
            }
            else if (star >= 3)
            {
                gradeData.grade = "C";
            }
            else if (star >= 2)
            {
                gradeData.grade = "D";
            }
            else if (star >= 1)
            {
                gradeData.grade = "E";
            }
            else
            {
                gradeData.grade = "X";
            }
            return gradeData;
        }

        /// <summary>
        /// Linear search that returns the first resource whose name matches. Returns null when grds
        /// is unset or nothing matches.
        /// </summary>
        public GameResourceData GetGameResourceData(string name)
        {
            if (grds == null)
            {
                return null;
            }
            for (int i = 0; i < grds.Length; i++)
            {
                if (grds[i].name == name)
                {
                    return grds[i];
                }
            }
            return null;
        }
        public class GradeData
        {
            public string grade;
            public Color color = Color.white;
        }
    }
    public string initLevelID; //初始LevelID
    public VectorData initPoint; //初始位置
    public SpawnPointData[] aspd;
    public SpawnPointData lastSPD = new SpawnPointData();
    /// <summary>
    /// Copies the current spawn level ID and position into lastSPD so that ReSPD can put them back
    /// later.
    /// </summary>
    public void SetLastSPD()
    {
        lastSPD.levelID = spawnPointLevelID;
        lastSPD.pos = spawnPoint;
    }

    public void ReSPD()
    {
        spawnPointLevelID = lastSPD.levelID;
        spawnPoint = lastSPD.pos;
    }

    public class SpawnPointData
    {
        public string levelID;  // 出生点场景ID
        public VectorData pos;  // 出生点位置

    }

    public string spawnPointID; // 出生点ID
    public string spawnPointLevelID; //出生点场景ID
    public VectorData spawnPoint; //  出生点位置
    /// <summary>
    /// Fills aspd only when it is null, with one entry made from the initial level ID and point. An
    /// existing array is left as it is.
    /// </summary>
    public void SetAllSpawnPointData()
    {
        if (aspd == null)
        {
            aspd = new SpawnPointData[1];
            aspd[0] = new SpawnPointData();
            aspd[0].levelID = initLevelID;
            aspd[0].pos = initPoint;
        }
    }
    public GameResourceData[] grds; //资源数据（数组）
    [JsonIgnore]
    public List<GameResourceData> grdList;

    public string currentItemID; //当前使用道具注册ID
    public ItemData[] ids; //道具对象（数组）
    public string createUnitAreaID;
    [JsonIgnore]
    private SK_CreateUnitArea createUnitAreaSK;
    public float time; //时间
    public int cc;
    public float ct;

    public UnitRECInfo uri;

    /*
     * 属性
     */
    [JsonIgnore]
    public ClearanceData CD
    {
        get
        {
            if (cd == null)
            {
                return new ClearanceData();
            }

            return cd;
        }
        set
        {
            cd = value;
        }
    }
    [JsonIgnore]
    public Level InitLevel
    {
        // If initLevelID is null, or the lookup gives no live level (Unity's bool test is false
        // for missing or destroyed objects), the getter falls back to LevelManager.GetInitLevel.
        // The setter stores only the level's ld.id.
        get
        {
            Level level = null;
            if (initLevelID != null)
            {
                level = LevelManager.GetLevel(initLevelID);
            }

            if (!level)
            {
                level = LevelManager.GetInitLevel();
            }

            return level;
        }
        set
        {
            initLevelID = value.ld.id;
        }
    }

    [JsonIgnore]
    public Vector2 InitPoint
    {
        // On first read a null initPoint is filled from spawnPoint, or else from the GameData
        // origin, and the value is kept, so the first read fixes the saved initial point. It
        // returns a zero vector only when all of these are null.
        get
        {
            if (initPoint == null)
            {
                initPoint = spawnPoint;
                if (initPoint == null)
                {
                    initPoint = GameData.GetInstance().od.originPos;
                }
            }
            if (initPoint != null)
            {
                return initPoint.ToVector2();
            }
            return new Vector2();
        }
        // The setter also stores the current create-unit area on Game.CacheGameArchiveData, which
        // may be a different object from this one.
        set
        {
            initPoint = VectorData.Create(value);
            if (SK_CreateUnitArea.CurrentCreateUnitArea != null)
            {
                Game.CacheGameArchiveData.CreateUnitAreaSK = SK_CreateUnitArea.CurrentCreateUnitArea;
            }
        }
    }
    [JsonIgnore]
    public Level SpawnPointLevel
    {
        get
        {
            // A missing spawn level ID is replaced by initLevelID and kept; the same level
            // fallback as InitLevel then applies.
            if (spawnPointLevelID == null)
            {
                spawnPointLevelID = initLevelID;
            }
            Level level = null;
            if (spawnPointLevelID != null)
            {
                level = LevelManager.GetLevel(spawnPointLevelID);
            }

            if (!level)
            {
                level = LevelManager.GetInitLevel();
            }

            return level;
        }
        set
        {
            spawnPointLevelID = value.ld.id;
        }
    }

    [JsonIgnore]
    public Vector2 SpawnPoint
    {
        // Without a stored spawn point this returns InitPoint, which may itself fill initPoint as
        // a side effect.
        get
        {
            if (spawnPoint != null)
            {
                return spawnPoint.ToVector2();
            }
            return InitPoint;
        }
        set
        {
            spawnPoint = VectorData.Create(value);
        }
    }

    public Dictionary<string, UnitArchiveData> unitArchiveDataDic = new Dictionary<string, UnitArchiveData>();

    /// <summary>
    /// An unknown id gives null, unless autoCreate is set; then an empty entry is added and
    /// returned. A null id makes the dictionary throw.
    /// </summary>
    public UnitArchiveData GetUnitArchiveData(string id, bool autoCreate = false)
    {
        if (!unitArchiveDataDic.ContainsKey(id))
        {
            if (autoCreate)
            {
                UnitArchiveData uad = new UnitArchiveData();
                unitArchiveDataDic.Add(id, uad);
                return uad;
            }
            return null;
        }
        return unitArchiveDataDic[id];
    }

    public Dictionary<string, GameResourcesArchiveData> gameResourcesArchiveDataDic = new Dictionary<string, GameResourcesArchiveData>();

    /// <summary>
    /// Values are stored as JSON text through XJson, so Get&lt;T&gt; deserializes a new object on
    /// each call and returns default(T) for a missing key. Add replaces any value under the same
    /// key.
    /// </summary>
    public class UnitArchiveData
    {
        public bool isDelete;
        public Dictionary<string, string> dic = new Dictionary<string, string>();
        public void Add(string key, object obj)
        {
            string v = XJson.ToJson(obj, false);
            if (dic.ContainsKey(key))
            {
                dic[key] = v;
            }
            else
            {
                dic.Add(key, v);
            }
        }
        public T Get<T>(string key)
        {
            if (dic.ContainsKey(key))
            {
                return XJson.ToObject<T>(dic[key]);
            }
            return default(T);
        }
        public bool Contains(string key)
        {
            return dic.ContainsKey(key);
        }
    }
    /// <summary>
    /// Searches grds by name, not gameResourcesArchiveDataDic. With autoCreate, a miss returns a
    /// new GameResourceData that is not added to grds.
    /// </summary>
    public GameResourceData GetGameResourcesArchiveData(string id, bool autoCreate = false)
    {
        if (grds != null)
        {
            for (int i = 0; i < grds.Length; i++)
            {
                if (grds[i].name == id)
                {
                    return grds[i];
                }
            }
        }
        if (autoCreate)
        {
            return new GameResourceData();
        }
        return null;
    }
    public class GameResourcesArchiveData
    {
        public float number;
    }

    [JsonIgnore]
    public SK_CreateUnitArea CreateUnitAreaSK
    {
        // Returns the cached skill when there is one. Otherwise it resolves createUnitAreaID
        // through UnitManager and accepts the unit only if it is in InitLevel, contains InitPoint
        // and has the skill. Any failure goes through the setter with null, which clears both the
        // cache and the saved ID.
        get
        {
            if (createUnitAreaSK != null)
            {
                return createUnitAreaSK;
            }
            if (createUnitAreaSK == null && createUnitAreaID != null)
            {
                Unit u = UnitManager.GetInstance().GetUnit(createUnitAreaID);
                if (u && u.Level == InitLevel && u.ContainsVector(InitPoint))
                {
                    SK_CreateUnitArea sk = (SK_CreateUnitArea)(object)u.GetSkill(typeof(SK_CreateUnitArea));
                    if (sk != null)
                    {
                        createUnitAreaSK = sk;
                        return sk;
                    }
                }
            }
            CreateUnitAreaSK = null;
            return null;
        }
        // A non-null skill whose unit fails the same level and point checks is ignored, and the
        // previous cache and ID stay.
        set
        {
            if (value == null)
            {
                createUnitAreaSK = null;
                createUnitAreaID = null;
            }
            else
            {
                Unit u = value.unit;
                if (u && u.Level == InitLevel && u.ContainsVector(InitPoint))
                {
                    createUnitAreaSK = value;
                    createUnitAreaID = value.unit.ID;
                }
            }
        }
    }

    /// <summary>
    /// Returns false when gid is unset or gd is null; otherwise compares gd.gid.id with gid and
    /// logs both values as an error.
    /// </summary>
    public bool CompareGameData(GameData gd)
    {
        if (gid == null || gd == null)
        {
            return false;
        }
        Debug.LogError(gd.gid.id + "___" + gid);
        return gd.gid.id == gid;
    }

    public Dictionary<string, object> varDic;
    public void AddVar(string key, object value)
    {
        if (varDic == null)
        {
            varDic = new Dictionary<string, object>();
        }
        if (varDic.ContainsKey(key))
        {
            varDic[key] = value;
        }
        else
        {
            varDic.Add(key, value);
        }
    }

    public object GetVar(string key)
    {
        if (varDic == null)
        {
            return null;
        }
        if (varDic.ContainsKey(key))
        {
            return varDic[key];
        }
        return null;
    }

    /// <summary>
    /// Uses the same add-or-replace and null-on-missing pattern as varDic, but holds typed VarData
    /// values.
    /// </summary>
    public Dictionary<string, VarData> varDic_New;
    public void AddVar_New(string key, VarData value)
    {
        if (varDic_New == null)
        {
            varDic_New = new Dictionary<string, VarData>();
        }
        if (varDic_New.ContainsKey(key))
        {
            varDic_New[key] = value;
        }
        else
        {
            varDic_New.Add(key, value);
        }
    }

    public VarData GetVar_New(string key)
    {
        if (varDic_New == null)
        {
            return null;
        }
        if (varDic_New.ContainsKey(key))
        {
            return varDic_New[key];
        }
        return null;
    }
    /*
     * 自定义关卡
     */
    public CustomPassingArchiveData cpad;
}
