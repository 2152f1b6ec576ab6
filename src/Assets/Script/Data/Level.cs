/*
 * Level is a MonoBehaviour that binds a LevelData record to the scene and exposes static and
 * instance functions tagged with FunctionInfo attributes. Unit creation walks ld.puda.pudArray and
 * marks each PlaceUnitData with isCreateEnd once built. The Fixed, Rect and All passes share the
 * createRect, isCreateFixedUnit and isCreateEnd flags. CreateUnit() reads those flags to pick its
 * pass. SetActive schedules the first pass on a delayed timer. ReCreateUnit queues placement data,
 * and LateUpdate rebuilds the queued units later.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

[Serializable]
[FunctionClassInfo(Name = "关卡")]
public class Level : MonoBehaviour
{
    /// <summary>
    /// Place units owned by this level, kept in step by the static PlaceUnitManager create and
    /// delete events subscribed in Awake.
    /// </summary>
    public List<PlaceUnit> puList = new List<PlaceUnit>();

    public LevelData ld;

    public bool createPMEnd;

    [FunctionInfo(Name = "当进入关卡")]
    public static event Data.D_Void E_OnEnterLevel;

    /// <summary>
    /// triggerLevel holds this level only while the handlers run, so a handler can read which level
    /// raised the event; it is null again afterwards.
    /// </summary>
    public void SendEnterLevelEvent()
    {
        if (E_OnEnterLevel != null)
        {
            triggerLevel = this;
            E_OnEnterLevel.Invoke();
            triggerLevel = null;
        }
    }

    [FunctionInfo(Name = "当离开关卡")]
    public static event Data.D_Void E_OnExitLevel;

    public void SendExitLevelEvent()
    {
        if (E_OnExitLevel != null)
        {
            triggerLevel = this;
            E_OnExitLevel.Invoke();
            triggerLevel = null;
        }
    }

    [FunctionInfo(Name = "触发的关卡")]
    public static Level triggerLevel;

    [FunctionInfo(Name = "关卡比较", Text = "···", Type = "R")]
    public static bool LevelComparison(Level level, ComparisonOperator2 co, Level level2)
    {
        return co.Get(level == level2);
    }

    [FunctionInfo(Name = "选择关卡", Text = "选择·")]
    public void SelectLevel()
    {
        LevelManager.SelectLevel(this);
    }

    [FunctionInfo(Name = "当前关卡", Type = "R")]
    public static Level GetCurrentLevel()
    {
        return LevelManager.CurrentLevel;
    }

    [FunctionInfo(Name = "最后创建的关卡", Type = "R")]
    public static Level LastCreatedLevel;

    [FunctionInfo(Name = "设置关卡名字", Text = "设置·的关卡名字为·")]
    public void SetLevelName(string name)
    {
        ld.name = name;
    }

    [FunctionInfo(Name = "关卡名字", Text = "·的名字")]
    public string GetLevelName()
    {
        return ld.name;
    }

    [FunctionInfo(Name = "通过名字获取关卡", Text = "获取名字为·的关卡", Type = "R")]
    public static Level GetLevel(string name)
    {
        return LevelManager.GetLevel_Name(name);
    }

    [FunctionInfo(Name = "设置关卡大小", Text = "设置·的左大小为·，右大小为·，上大小为·，下大小为·")]
    public void SetLevelSize(int leftSize, int rightSize, int upSize, int downSize)
    {
        ld.leftOffset_Game = leftSize;
        ld.rightOffset_Game = rightSize;
        ld.upOffset_Game = upSize;
        ld.downOffset_Game = downSize;
        SelectLevel();
    }

    [FunctionInfo(Name = "设置关卡大小(向量)", Text = "设置·的大小为·")]
    public void SetLevelSize_Vector(Vector2 v)
    {
        // The sign picks the side: x = -4, y = 3 sets leftOffset_Game to -4 and upOffset_Game to 3
        // and leaves right and down unchanged; a zero component changes neither of its sides.
        if (v.x < 0)
            ld.leftOffset_Game = (int)v.x;
        else if (v.x > 0)
            ld.rightOffset_Game = (int)v.x;

        if (v.y > 0)
            ld.upOffset_Game = (int)v.y;
        else if (v.y < 0)
            ld.downOffset_Game = (int)v.y;
        SelectLevel();
    }

    [FunctionInfo(Name = "设置关卡大小(左)", Text = "设置·的左大小为·")]
    public void SetLevelLeftSize(int size)
    {
        ld.leftOffset_Game = size;
        SelectLevel();
    }

    [FunctionInfo(Name = "设置关卡大小(右)", Text = "设置·的右大小为·")]
    public void SetLevelRightSize(int size)
    {
        ld.rightOffset_Game = size;
        SelectLevel();
    }

    [FunctionInfo(Name = "设置关卡大小(上)", Text = "设置·的上大小为·")]
    public void SetLevelUpSize(int size)
    {
        ld.upOffset_Game = size;
        SelectLevel();
    }

    [FunctionInfo(Name = "设置关卡大小(下)", Text = "设置·的下大小为·")]
    public void SetLevelDownSize(int size)
    {
        ld.downOffset_Game = size;
        SelectLevel();
    }

    [FunctionInfo(Name = "关卡大小(左)", Text = "·的左大小", Type = "R")]
    public int GetLevelLeftSize()
    {
        return ld.leftOffset_Game;
    }

    [FunctionInfo(Name = "关卡大小(右)", Text = "·的左大小", Type = "R")]
    public int GetLevelRightSize()
    {
        return ld.rightOffset_Game;
    }

    [FunctionInfo(Name = "关卡大小(上)", Text = "·的左大小", Type = "R")]
    public int GetLevelUpSize()
    {
        return ld.upOffset_Game;
    }

    [FunctionInfo(Name = "关卡大小(下)", Text = "·的左大小", Type = "R")]
    public int GetLevelDownSize()
    {
        return ld.downOffset_Game;
    }

    [FunctionInfo(Name = "关卡大小", Text = "·的大小", Type = "R")]
    public Vector2 GetLevelSize()
    {
        return GetSize();
    }

    [FunctionInfo(Name = "关卡中心", Text = "·的中心", Type = "R")]
    public Vector2 GetLevelCenter()
    {
        return GetCenter();
    }

    [FunctionInfo(Name = "设置关卡偏移", Text = "设置·的左偏移·，右偏移·，上偏移·，下偏移·")]
    public void SetLevelOffset(int leftOffset, int rightOffset, int upOffset, int downOffset)
    {
        ld.leftOffset_Game += leftOffset;
        ld.rightOffset_Game += rightOffset;
        ld.upOffset_Game += upOffset;
        ld.downOffset_Game += downOffset;
        SelectLevel();
    }

    [FunctionInfo(Name = "设置关卡偏移(左)", Text = "设置·的左偏移·")]
    public void SetLevelLeftOffset(int offset)
    {
        ld.leftOffset_Game += offset;
        SelectLevel();
    }

    [FunctionInfo(Name = "设置关卡偏移(右)", Text = "设置·的右偏移·")]
    public void SetLevelRightOffset(int offset)
    {
        ld.rightOffset_Game += offset;
        SelectLevel();
    }

    [FunctionInfo(Name = "设置关卡偏移(上)", Text = "设置·的上偏移·")]
    public void SetLevelUpOffset(int offset)
    {
        ld.upOffset_Game += offset;
        SelectLevel();
    }

    [FunctionInfo(Name = "设置关卡偏移(下)", Text = "设置·的下偏移·")]
    public void SetLevelDownOffset(int offset)
    {
        ld.downOffset_Game += offset;
        SelectLevel();
    }

    [FunctionInfo(Name = "边界墙(左)", Type = "R")]
    public static Unit GetLevelWall_L()
    {
        // LevelManager.Wall is indexed right 0, left 1, up 2, down 3, so left reads index 1 and
        // right reads index 0.
        return LevelManager.Wall[1].GetComponent<Unit>();
    }
    [FunctionInfo(Name = "边界墙(右)", Type = "R")]
    public static Unit GetLevelWall_R()
    {
        return LevelManager.Wall[0].GetComponent<Unit>();
    }
    [FunctionInfo(Name = "边界墙(上)", Type = "R")]
    public static Unit GetLevelWall_U()
    {
        return LevelManager.Wall[2].GetComponent<Unit>();
    }
    [FunctionInfo(Name = "边界墙(下)", Type = "R")]
    public static Unit GetLevelWall_D()
    {
        return LevelManager.Wall[3].GetComponent<Unit>();
    }

    [FunctionInfo(Name = "创建关卡", Text = "创建一个名字为·的关卡")]
    public static void CreateLevel(string name)
    {
        // The new level is stored in LastCreatedLevel so a later function can refer to it without
        // a name lookup.
        LastCreatedLevel = LevelManager.CreateLevel(new LevelData() { name = name });
    }
    [FunctionInfo(Name = "复制关卡(慎用)", Text = "复制·，命名为·")]
    public void CopyLevel(string name)
    {
        // The local ld shadows the field; the copy is renamed before LevelManager.CreateLevel
        // receives it.
        LevelData ld = (LevelData)Tool.CopyOjbect(this.ld);
        ld.name = name;
        LastCreatedLevel = LevelManager.CreateLevel(ld);
    }

    [FunctionInfo(Name = "删除关卡(慎用)", Text = "删除·")]
    public void DeleteLevel()
    {
        LevelManager.Delete(this);
    }

    /// <summary>
    /// Set only by a CreateUnit pass in All mode or when there is no placement data; while true,
    /// CreateUnit returns at once and Load may run.
    /// </summary>
    bool isCreateEnd = false;

    public bool IsCreateEnd
    {
        get { return isCreateEnd; }
    }

    /// <summary>
    /// Timer for the deferred All pass, created once and restarted with ReTimer on later calls.
    /// </summary>
    Timer caut;

    /// <summary>
    /// CreateUnit_All runs only while this public counter is zero or below; it is not changed in
    /// this class.
    /// </summary>
    public int createUnitRectCount = 0;

    /// <summary>
    /// With this overload GetComponentsInChildren returns only Unit components on active objects
    /// under this level.
    /// </summary>
    public Unit[] GetAllUnit()
    {
        return gameObject.GetComponentsInChildren<Unit>();
    }

    /// <summary>
    /// Rects already passed to CreateUnit_Rect with useList, so the same rect is not processed
    /// twice.
    /// </summary>
    List<Rect> rectCreateList;

    void Start()
    {
    }

    /// <summary>
    /// Reloading works only after a full pass. Player units are first reassigned to this level,
    /// other units are deleted, and the flag is reset so CreateUnit runs the whole placement list
    /// again.
    /// </summary>
    public void Load()
    {
        if (!isCreateEnd)
            return;
        Unit[] units = unitList.ToArray();
        for (int i = 0; i < units.Length; i++)
        {
            if (units[i].IsPlayerUnit)
            {
                units[i].SetLevel(this);
            }
        }
        for (int i = 0; i < units.Length; i++)
        {
            if (!units[i].IsPlayerUnit)
            {
                units[i].Delete();
            }
        }
        unitList.Clear();
        isCreateEnd = false;
        CreateUnit();
    }

    /// <summary>
    /// Returns an existing unit with that ID first, then builds one from the first placement entry
    /// with that ID that is not yet marked created; returns null if neither exists.
    /// </summary>
    public Unit CreateUnit(string id)
    {
        for (int i = 0; i < unitList.Count; i++)
        {
            if (unitList[i].ID == id)
            {
                return unitList[i];
            }
        }
        for (int i = 0; i < ld.puda.pudArray.Length; i++)
        {
            if (ld.puda.pudArray[i].ID == id && !ld.puda.pudArray[i].isCreateEnd)
            {
                return CreateUnit(ld.puda.pudArray[i]);
            }
        }
        return null;
    }

    /// <summary>
    /// An existing place unit of that type takes priority; otherwise one is created from the first
    /// placement entry with that type, or null is returned when no placement data exists.
    /// </summary>
    public PlaceUnit CreatePlaceUnit_Type(string type)
    {
        for (int i = 0; i < puList.Count; i++)
        {
            if (puList[i].pud.type == type)
            {
                return puList[i];
            }
        }
        if (ld == null || ld.puda == null || ld.puda.pudArray == null)
            return null;
        for (int i = 0; i < ld.puda.pudArray.Length; i++)
        {
            if (ld.puda.pudArray[i].type == type)
            {
                return PlaceUnitManager.CreatePlaceUnit(ld.puda.pudArray[i], this);
            }
        }
        return null;
    }

    /// <summary>
    /// Same lookup as CreatePlaceUnit_Type but keyed by ID, and without the null checks on ld.puda.
    /// </summary>
    public PlaceUnit CreatePlaceUnit(string id)
    {
        for (int i = 0; i < puList.Count; i++)
        {
            if (puList[i].pud.ID == id)
            {
                return puList[i];
            }
        }
        for (int i = 0; i < ld.puda.pudArray.Length; i++)
        {
            if (ld.puda.pudArray[i].ID == id)
            {
                return PlaceUnitManager.CreatePlaceUnit(ld.puda.pudArray[i], this);
            }
        }
        return null;
    }

    /// <summary>
    /// In the game scene this builds a runtime Unit; in other scenes it only creates a PlaceUnit
    /// and always returns null.
    /// </summary>
    public Unit CreateUnit(PlaceUnitData pud)
    {
        if (Scene.IsGameScene)
        {
            for (int i = 0; i < unitList.Count; i++)
            {
                if (unitList[i].ID == pud.ID)
                {
                    return unitList[i];
                }
            }
            // Entries whose type is the string "Null" are skipped, and so are units whose archive
            // record is marked deleted.
            if (!pud.type.Equals("Null"))
            {
                GameArchiveData.UnitArchiveData uad = GameData.GetInstance().Gad.GetUnitArchiveData(pud.ID);
                if (uad == null || (uad != null && !uad.isDelete))
                {
                    UnitData ud = GameData.GetInstance().uda.GetUnitData(pud.type);
                    ud = (UnitData)Tool.CopyOjbect(ud);
                    // Per-placement attribute overrides are applied to this unit's UnitData only.
                    if (pud.oada != null)
                        pud.oada.SetObjectAttributes(ud);
                    Unit.CreateParameter cp = new Unit.CreateParameter();
                    cp.Level = this;
                    // The UnitData was already copied above, so Unit.Create is told not to copy it
                    // again; skills are set up later by InitSkill, after the unit is registered.
                    cp.copyUnitData = false;
                    cp.createSkill = false;
                    cp.pud = pud;
                    Unit u = Unit.Create(ud, pud.pos.ToVector3(), cp);
                    u.UpdatePivot(false);
                    u.UD.AddTargetType("InitUnit");
                    unitList.Add(u);
                    // Marking the entry created makes the later CreateUnit passes and
                    // CreateUnit(string) skip it.
                    pud.isCreateEnd = true;
                    // isReCreateUnit is true only while ReCreateUnit_Create runs, so this flags
                    // units rebuilt there.
                    if (isReCreateUnit)
                        u.isReCreateUnit = true;
                    // The placement entry keeps disUnitRe, which ReCreateUnit_Create checks before
                    // rebuilding it.
                    pud.disUnitRe = ud.disUnitRe;
                    u.InitSkill();
                    SetPointing(u);
                    return u;
                }
            }
        }
        else
        {
            // Outside the game scene a second PlaceUnit for the same ID is not created.
            for (int i = 0; i < puList.Count; i++)
            {
                if (puList[i].pud.ID == pud.ID)
                {
                    return null;
                }
            }
            PlaceUnitManager.CreatePlaceUnit(pud, this);
        }
        return null;
    }

    bool isCreateFixedUnit;

    bool isCreateFixedUnitEnd;

    int fixedUnitCount;

    /// <summary>
    /// Runs once per level. The Fixed pass builds only entries that carry SK_CreateUnitArea and
    /// counts them in fixedUnitCount. If any were built, or useSLG is set, the All pass is delayed
    /// two frames; otherwise it runs at once.
    /// </summary>
    public void CreateUnit_Fixed()
    {
        if (isCreateFixedUnitEnd == false)
        {
            fixedUnitCount = 0;
            // CreateUnit picks Fixed mode from this flag, so it must be set before the call and
            // cleared after it.
            isCreateFixedUnit = true;
            CreateUnit();
            isCreateFixedUnit = false;
            isCreateFixedUnitEnd = true;
            if (fixedUnitCount > 0 || GameData.GetInstance().Gatd.useSLG == true)
            {
                CreateUnit_All_Timer();
            }
            else
                CreateUnit_All();
        }
    }

    /// <summary>
    /// Repeated calls restart the same timer instead of stacking new ones.
    /// </summary>
    void CreateUnit_All_Timer(int delayFrame = 2)
    {
        if (caut == null)
        {
            caut = Timer.Create_DelayFrame(CreateUnit_All, delayFrame);
        }
        else
        {
            caut.ReTimer();
        }
    }

    void OnDisable()
    {
        if (caut != null)
            caut.Delete();
    }

    /// <summary>
    /// The full pass is skipped while a rect is set, so after CreateUnit_Rect it needs
    /// CreateAllUnit_Timer to clear createRect first.
    /// </summary>
    void CreateUnit_All()
    {
        if (createUnitRectCount <= 0)
        {
            if (createRect == default(Rect))
                CreateUnit();
        }
    }

    public void CreateAllUnit_Timer()
    {
        createRect = default(Rect);
        CreateUnit_All_Timer();
    }

    class ReCreateUnitInfo
    {
        public List<PlaceUnitData> reCreatePUDList;

        public Rect reRect;
    }

    /// <summary>
    /// Rects are deduplicated by value when useList is true. A non-default rect grows by one unit
    /// each way before the Rect pass: (0,0,10,5) becomes (0,0,11,6). createRect stays set after the
    /// call.
    /// </summary>
    public void CreateUnit_Rect(Rect r, bool useList = true)
    {
        if (useList)
        {
            if (rectCreateList == null)
            {
                rectCreateList = new List<Rect>();
            }
            if (rectCreateList.Contains(r) == true)
            {
                return;
            }
            rectCreateList.Add(r);
        }
        createRect = r;
        if (r != default(Rect))
            createRect.size += new Vector2(1, 1);
        CreateUnit();
    }

    List<PlaceUnitData> reCreatePUDList;

    /// <summary>
    /// Units owned by this level are deleted and their placement data queued when reAll is true or
    /// ReUnitDetection finds a change, unless their UnitData has disUnitRe. A null reList means
    /// every unit UnitManager lists for this level. The units are built again in LateUpdate.
    /// </summary>
    public void ReCreateUnit(List<Unit> reList, bool reAll = false, Rect reRect = default(Rect))
    {
        if (reCreatePUDList == null)
        {
            reCreatePUDList = new List<PlaceUnitData>();
        }
        if (reList == null)
        {
            reList = UnitManager.GetInstance().GetUnitList_Level(this);
        }
        if (reList != null)
        {
            for (int idx = 0; idx < reList.Count; idx++)
            {
                Unit unit = reList[idx];
                if (unitList.Contains(unit))
                {
                    PlaceUnitData pud = unit.pud;
                    if (pud != null && unit.UD.disUnitRe == false)
                    {
                        if (reAll || ReUnitDetection(unit, pud) == true)
                        {
                            unitList.Remove(unit);
                            if (!reCreatePUDList.Contains(unit.pud))
                                reCreatePUDList.Add(unit.pud);
                            unit.Delete_Re();
                        }
                    }
                }
                else if (unit.isTriggerCreator)
                {
                    unit.Delete_Re();
                }
            }
        }
        // Also queues placement entries that have no live unit, limited to reRect when one is
        // given.
        ReCreateUnit_Add(reCreatePUDList, reRect);
    }

    /// <summary>
    /// Deferring the rebuild here means all Delete_Re calls of ReCreateUnit happen before any unit
    /// is built again.
    /// </summary>
    void LateUpdate()
    {
        if (reCreatePUDList != null && reCreatePUDList.Count > 0)
        {
            ReCreateUnit_Create(reCreatePUDList);
            reCreatePUDList.Clear();
        }
    }

    /// <summary>
    /// True if the unit uses useUnitRe, or if any tracked state differs from its placement data or
    /// UnitData: active flag, a Death state, reload skills, position, rotation, sprite size or a
    /// pointer.
    /// </summary>
    bool ReUnitDetection(Unit unit, PlaceUnitData pud)
    {
        return unit.UD.useUnitRe ||
            unit.GetActive() != unit.GetUnitData().active ||
            unit.GetState(UnitStateType.Death) != null ||
            unit.GetReLoadSkillCount() > 0 ||
            pud.pos.ToVector2() != unit.GetPos(0) ||
            pud.rotate.ToVector3() != unit.GetRotate_EulerAngles() ||
            pud.size.ToVector2() != unit.us.spriteSize ||
            pud.pointer != null;
    }

    /// <summary>
    /// True only while ReCreateUnit_Create runs; exposed through CanFind.
    /// </summary>
    bool canFind;

    bool isReCreateUnit;

    public bool CanFind
    {
        get
        {
            return canFind;
        }
    }

    /// <summary>
    /// While scanning, entries of unitList that compare equal to null, such as destroyed units, are
    /// removed, and j is stepped back so the shifted entry is not skipped.
    /// </summary>
    void ReCreateUnit_Add(List<PlaceUnitData> reCreatePUDList, Rect reRect = default(Rect))
    {
        PlaceUnitData[] plu = ld.puda.pudArray;
        for (int i = 0; i < plu.Length; i++)
        {
            bool isCreateEnd = false;
            for (int j = 0; j < unitList.Count; j++)
            {
                if (unitList[j] == null)
                {
                    unitList.RemoveAt(j);
                    j--;
                    continue;
                }
                if (plu[i].ID == unitList[j].ID)
                {
                    isCreateEnd = true;
                    break;
                }
            }
            if (isCreateEnd == false && reCreatePUDList.Contains(plu[i]) == false)
            {
                if (reRect != default(Rect))
                {
                    if (plu[i].RectContains(reRect))
                    {
                        reCreatePUDList.Add(plu[i]);
                    }
                }
                else
                    reCreatePUDList.Add(plu[i]);
            }
        }
        // Resetting isCreateEnd lets CreateUnit(PlaceUnitData) build these entries again.
        for (int i = 0; i < reCreatePUDList.Count; i++)
        {
            reCreatePUDList[i].isCreateEnd = false;
            UnitManager.GetInstance().RemoveIDInExternalLevelUnitIDList(reCreatePUDList[i].ID);
        }
    }

    void ReCreateUnit_Create(List<PlaceUnitData> reCreatePUDList)
    {
        canFind = true;
        isReCreateUnit = true;
        // Entries built by another path since being queued, or marked disUnitRe, are skipped.
        for (int i = 0; i < reCreatePUDList.Count; i++)
        {
            if (reCreatePUDList[i].isCreateEnd == false && reCreatePUDList[i].disUnitRe == false)
                CreateUnit(reCreatePUDList[i]);
        }
        isReCreateUnit = false;
        canFind = false;
    }

    public enum CreateUnitMode
    {
        All,
        Rect,
        Fixed,
    }

    /// <summary>
    /// Chooses the pass with Fixed first, then Rect when createRect is set, then All. Clearing
    /// createUnitTimer lets SetActive schedule another pass later.
    /// </summary>
    public void CreateUnit()
    {
        createUnitTimer = null;
        CreateUnitMode cum;
        if (isCreateFixedUnit == true)
            cum = CreateUnitMode.Fixed;
        else if (createRect != default(Rect))
            cum = CreateUnitMode.Rect;
        else
            cum = CreateUnitMode.All;

        if (isCreateEnd)
            return;
        if (cum == CreateUnitMode.Fixed)
            Debug.Log("LevelCreateUnit_Fixed");
        else if (cum == CreateUnitMode.Rect)
            Debug.Log("LevelCreateUnit_Rect");
        else if (cum == CreateUnitMode.All)
            Debug.Log("LevelCreateUnit_All");
        if (ld.puda == null || ld.puda.pudArray == null)
        {
            isCreateEnd = true;
            return;
        }
        PlaceUnitData[] plu = ld.puda.pudArray;
        // Entries already created are skipped, so Fixed and Rect passes can run many times and
        // each builds only what remains.
        for (int i = 0; i < plu.Length; i++)
        {
            if (plu[i].isCreateEnd)
                continue;
            Unit u = null;
            if (cum == CreateUnitMode.Fixed)
            {
                if (plu[i].ContainsSkill(typeof(SK_CreateUnitArea)) == true)
                {
                    u = CreateUnit(plu[i]);
                    fixedUnitCount++;
                }
            }
            else if (cum == CreateUnitMode.Rect)
            {
                if (plu[i].RectContains(createRect))
                {
                    u = CreateUnit(plu[i]);
                }
            }
            else
            {
                u = CreateUnit(plu[i]);
            }
        }
        // Only the All pass closes creation; Fixed and Rect leave isCreateEnd false so a later
        // full pass still runs.
        if (cum == CreateUnitMode.All)
            isCreateEnd = true;
    }

    /// <summary>
    /// When the unit's pointer is a live Unit, the first skill implementing IPointing receives it;
    /// if no skill does, the unit is parented to that Unit. A Vector2 pointer causes no action.
    /// </summary>
    void SetPointing(Unit unit)
    {
        if (unit.pointer != null)
        {
            if (unit.Pointer is Unit)
            {
                Unit punit = (Unit)unit.Pointer;
                if (punit)
                {
                    Skill[] skl = unit.GetAllSkill();
                    IPointing ipoi = null;
                    for (int idx = 0; idx < skl.Length; idx++)
                    {
                        if (typeof(IPointing).IsAssignableFrom(skl[idx].GetType()) == true)
                        {
                            ipoi = (IPointing)(object)skl[idx];
                            ipoi.OnPointing(punit);
                            break;
                        }
                    }
                    if (ipoi == null)
                    {
                        unit.SetParent(punit);
                    }
                }
            }
            else if (unit.Pointer is Vector2)
            {
            }
        }
    }

    /// <summary>
    /// Applies SetPointing to every unit UnitManager holds, not only those of this level.
    /// </summary>
    void SetPointing()
    {
        List<Unit> unitList = UnitManager.GetInstance().UnitList;
        for (int i = 0; i < unitList.Count; i++)
        {
            SetPointing(unitList[i]);
        }
    }

    /// <summary>
    /// Each place unit is reported to PlaceUnitManager before the list is cleared and the
    /// GameObject destroyed.
    /// </summary>
    public void Delete()
    {
        for (int i = 0; i < puList.Count; i++)
        {
            PlaceUnitManager.OnDeletePlaceUnit(puList[i]);
        }
        puList.Clear();
        Destroy(gameObject);
    }

    public Vector2 GetLevelDataSize()
    {
        return ld.GetSize();
    }

    /// <summary>
    /// Converts the LevelData size from grid cells to world units: 10 by 6 cells with InitGridSize
    /// (0.5, 0.5) gives (5, 3).
    /// </summary>
    public Vector2 GetSize()
    {
        return new Vector2(ld.GetSize().x * GridData.InitGridSize.x, ld.GetSize().y * GridData.InitGridSize.y);
    }

    /// <summary>
    /// The scaled center is shifted back by half a cell: center (4, 2) with InitGridSize (1, 1)
    /// gives (3.5, 1.5).
    /// </summary>
    public Vector2 GetCenter()
    {
        return new Vector2(ld.GetCenter().x * GridData.InitGridSize.x, ld.GetCenter().y * GridData.InitGridSize.y) - GridData.InitGridSize * 0.5f;
    }

    Rect r;

    public Rect GetRect()
    {
        r.size = GetSize();
        r.position = GetCenter();
        r.center = new Vector2(0f, 0f);
        return r;
    }
    /// <summary>
    /// The PlaceUnitManager events are static, so the handlers are added here and removed in
    /// OnDestroy to stop a destroyed level from receiving them.
    /// </summary>
    void Awake()
    {
        PlaceUnitManager.E_OnCreatePlaceUnit += OnCreatePlaceUnit;
        PlaceUnitManager.E_OnDeletePlaceUnit += OnDeletePlaceUnit;
    }

    void OnDestroy()
    {
        PlaceUnitManager.E_OnCreatePlaceUnit -= OnCreatePlaceUnit;
        PlaceUnitManager.E_OnDeletePlaceUnit -= OnDeletePlaceUnit;
        unitList.Clear();
        unitList = null;
    }

    /// <summary>
    /// Only place units whose level is this one are tracked in puList.
    /// </summary>
    void OnCreatePlaceUnit(PlaceUnit pu)
    {
        if (pu.GetLevel() == this)
        {
            puList.Add(pu);
        }
    }

    void OnDeletePlaceUnit(PlaceUnit pu)
    {
        if (pu.GetLevel() == this)
        {
            puList.Remove(pu);
        }
    }

    List<Unit> unitList = new List<Unit>();

    List<Unit> initSkillUnitList = new List<Unit>();

    /// <summary>
    /// The requested active state; CloseLevel reads it after a frame delay.
    /// </summary>
    bool activeSelf;

    public void SetName(string name)
    {
        this.name = name;
        ld.name = name;
        // Both the GameObject name and the LevelData name change before EventManager is notified
        // with ld.
        EventManager.OnUpdateData(ld);
    }

    /// <summary>
    /// Matched by UnitData reference; the first match is returned.
    /// </summary>
    public PlaceUnit GetPlaceUnit(UnitData ud)
    {
        for (int i = 0; i < puList.Count; i++)
        {
            if (puList[i].UD == ud)
            {
                return puList[i];
            }
        }
        return null;
    }

    public PlaceUnit GetPlaceUnit(string type)
    {
        for (int i = 0; i < puList.Count; i++)
        {
            if (puList[i].pud != null && puList[i].pud.type == type)
            {
                return puList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// A default Rect means no rect limit; CreateUnit_Rect sets it and CreateAllUnit_Timer clears
    /// it.
    /// </summary>
    Rect createRect = new Rect();

    Timer closeLevelTimer;

    Timer createUnitTimer;

    /// <summary>
    /// Hiding is delayed through CloseLevel, and a SetActive(true) before the timer fires cancels
    /// it. Showing activates the GameObject at once and, if creation is not finished, schedules one
    /// delayed pass: the Fixed path in the game scene, a plain CreateUnit elsewhere.
    /// </summary>
    public void SetActive(bool be)
    {
        if (be == false)
        {
            activeSelf = false;
            // The null check keeps repeated hide calls from stacking timers.
            if (closeLevelTimer == null)
                closeLevelTimer = Timer.Create_DelayFrame(CloseLevel);
        }
        else
        {
            activeSelf = true;
            gameObject.SetActive(be);
            if (isCreateEnd == false && createUnitTimer == null)
            {
                if (Scene.IsGameScene)
                    createUnitTimer = Timer.Create_DelayFrame(CreateUnit_Fixed);
                else
                    createUnitTimer = Timer.Create_DelayFrame(CreateUnit);
            }
        }
    }

    /// <summary>
    /// Clearing the timer lets the next hide schedule a new one.
    /// </summary>
    void CloseLevel()
    {
        closeLevelTimer = null;
        if (activeSelf == false)
            gameObject.SetActive(false);
    }
}
