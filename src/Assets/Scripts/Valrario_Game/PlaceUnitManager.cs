/*
 * Keeps the registry of placed units in the editor. CreatePlaceUnit, CopyPlaceUnit and the
 * PlaceUnitData overload build units, enforce per-type placement limits through a count dictionary
 * and announce each unit, while DeletePlaceUnit hides and unregisters units. Creations and
 * deletions made in one frame are batched, and Update hands each batch to the End events and files
 * that frame's edit as one undoable FrameOperation. Undo and Redo, on F1 and F2, replay an
 * operation in reverse by toggling units active and adjusting the list and counts, then flip its
 * mode so the next replay reverses it again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 放置物品管理类
/// </summary>
public class PlaceUnitManager : MonoBehaviour
{
    /// <summary>
    /// The single shared instance, found or created lazily by GetInstance.
    /// </summary>
    private static PlaceUnitManager instance;

    public delegate void D_OnCDPlaceUnit(PlaceUnit pu);
    public static event D_OnCDPlaceUnit E_OnCreatePlaceUnit;
    public static event D_OnCDPlaceUnit E_OnUseEditorCreatePlaceUnit;
    public static event D_OnCDPlaceUnit E_OnDeletePlaceUnit;

    public delegate void D_OnCDPlaceUnitEnd(PlaceUnit[] puArray);
    /// <summary>
    /// These instance events are reached through the static wrappers below, so subscribing to a
    /// wrapper creates the manager if none exists.
    /// </summary>
    public event D_OnCDPlaceUnitEnd E_OnCreatePlaceUnitEnd_;



    public event D_OnCDPlaceUnitEnd E_OnDeletePlaceUnitEnd_;

    public static event D_OnCDPlaceUnitEnd E_OnCreatePlaceUnitEnd
    {
        add { GetInstance().E_OnCreatePlaceUnitEnd_ += value; }
        remove { GetInstance().E_OnCreatePlaceUnitEnd_ -= value; }
    }
    public static event D_OnCDPlaceUnitEnd E_OnDeletePlaceUnitEnd
    {
        add { GetInstance().E_OnDeletePlaceUnitEnd_ += value; }
        remove { GetInstance().E_OnDeletePlaceUnitEnd_ -= value; }
    }

    string currentID = "0";
    
    /// <summary>
    /// 放置物品列表
    /// </summary>
    List<PlaceUnit> placeUnitList = new List<PlaceUnit>();
    /// <summary>
    /// 放置物品计数字典
    /// </summary>
    Dictionary<string, int> placeUnitCountDic = new Dictionary<string, int>();


    /// <summary>
    /// When true, creation refuses types at their limit; each unit keeps the value it was created
    /// with, and that value decides whether its deletion or undo adjusts the counts.
    /// </summary>
    bool judgePlaceUnitCount = true;
    public bool JudgePlaceUnitCount
    {
        get { return judgePlaceUnitCount; }
        set { judgePlaceUnitCount = value; }
    }

    /// <summary>
    /// 创建时间表
    /// </summary>
    List<float> createTimeList = new List<float>();

    /// <summary>
    /// 单帧创建物品列表
    /// </summary>
    List<PlaceUnit> aFrameCreatePlaceUnitList = new List<PlaceUnit>();
    /// <summary>
    /// 单帧删除物品列表
    /// </summary>
    List<PlaceUnit> aFrameDeletePlaceUnitList = new List<PlaceUnit>();


    /// <summary>
    /// 外部关卡放置物品种类列表
    /// </summary>
    List<string> externalLevelPlaceUnitTypeList = new List<string>();
    /// <summary>
    /// 外部关卡放置物品ID列表
    /// </summary>
    List<string> externalLevelPlaceUnitIDList = new List<string>();



    /// <summary>
    /// 每帧做出操作的列表
    /// </summary>
    List<FrameOperation> FrameOperationList = new List<FrameOperation>();
    /// <summary>
    /// 当前帧操作
    /// </summary>
    FrameOperation currentFrameOperation = null;
    /// <summary>
    /// 当前帧操作索引
    /// </summary>
    int currentFrameOperationIndex = 0;


    /// <summary>
    /// One undo step holds the units created or deleted in a single frame and which of the two
    /// happened.
    /// </summary>
    public class FrameOperation
    {
        public enum Mode
        {
            Create, Delete
        }
        public Mode mode;
        public List<PlaceUnit> puList = new List<PlaceUnit>();
    }

    #region 实例化函数
    /// <summary>
    /// Uses an existing object named "PlaceUnitManager" and adds a new one only if none carries the
    /// component.
    /// </summary>
    public static PlaceUnitManager GetInstance()
    {
        if (!instance)
        {
            if (GameObject.Find("PlaceUnitManager"))
            {
                instance = GameObject.Find("PlaceUnitManager").GetComponent<PlaceUnitManager>();
            }
            if (!instance)
            {
                instance = new GameObject("PlaceUnitManager").AddComponent<PlaceUnitManager>();
            }
        }
        return instance;
    }
    #endregion


    /// <summary>
    /// Subscriptions follow the enabled state, so a disabled manager ignores data removal and depth
    /// or layer changes.
    /// </summary>
    void OnEnable()
    {
        EventManager.E_RemoveData += OnDeleteData;
        EventManager.E_OnSetDepth += SetShowDepth;
        EventManager.E_OnSetLayer += SetShowLayer;
    }
    void OnDisable()
    {
        EventManager.E_RemoveData -= OnDeleteData;
        EventManager.E_OnSetDepth -= SetShowDepth;
        EventManager.E_OnSetLayer -= SetShowLayer;
    }

    void Awake()
    {

    }
    void Start()
    {
        GameEditor.GetInstance().E_OnLoadGameStart += OnLoadGameStart;
    }

    void OnLoadGameStart()
    {
        // Only the list and the counts are cleared; undo history and pending batches remain.
        placeUnitList.Clear();
        placeUnitCountDic.Clear();
    }



    void Update()
    {
        if (XInput.IsPressKey(KeyCode.F1))
        {
            Undo();
        }
        if (XInput.IsPressKey(KeyCode.F2))
        {
            Redo();
        }

        // A pending operation means edits happened since the last Update, and it becomes the
        // newest undo step.
        if (currentFrameOperation != null)
        {
            // i stays fixed because i++ and i-- cancel, so entries at that index are removed until
            // the list ends there, dropping redo steps past the current one. With 5 steps and
            // index 2, steps 3 and 4 go, the new step becomes 3 and the index 3.
            for (int i = currentFrameOperationIndex + 1; i < FrameOperationList.Count; i++, i--)
            {
                FrameOperationList.RemoveAt(i);
            }
            FrameOperationList.Add(currentFrameOperation);
            currentFrameOperationIndex = FrameOperationList.Count - 1;
            currentFrameOperation = null;
        }

        // Each End event gets one array of everything created or deleted this frame, and then the
        // batch starts over.
        if (aFrameCreatePlaceUnitList.Count > 0)
        {
            if (E_OnCreatePlaceUnitEnd_ != null)
            {
                E_OnCreatePlaceUnitEnd_(aFrameCreatePlaceUnitList.ToArray());
            }
            aFrameCreatePlaceUnitList.Clear();
        }
        if (aFrameDeletePlaceUnitList.Count > 0)
        {
            if (E_OnDeletePlaceUnitEnd_ != null)
            {
                E_OnDeletePlaceUnitEnd_(aFrameDeletePlaceUnitList.ToArray());
            }
            aFrameDeletePlaceUnitList.Clear();
        }
    }


    /// <summary>
    /// 更新放置物品
    /// </summary>
    /// <param name="ud"></param>
    public static void UpdatePlaceUnit(UnitData ud)
    {
        // Refreshes every unit built from ud, not only the first.
        for (int i = 0; i < GetInstance().placeUnitList.Count; i++)
        {
            if (GetInstance().placeUnitList[i].UD == ud)
            {
                GetInstance().placeUnitList[i].UpdatePlaceUnit();  
            }
        }
    }


    public static void OnDeleteData(object data)
    {
        // Only UnitData removals delete units.
        if (data is UnitData)
        {
            DeletePlaceUnit((UnitData)data);
        }
    }

    /// <summary>
    /// 移除物品
    /// </summary>
    /// <param name="ud"></param>
    public static void DeletePlaceUnit(UnitData ud)
    {
        for (int i = 0; i < GetInstance().placeUnitList.Count; i++)
        {
            if (GetInstance().placeUnitList[i].UD == ud)
            {
                int count = GetInstance().placeUnitList.Count;
                DeletePlaceUnit(GetInstance().placeUnitList[i]);
                // Steps back only when the deletion shrank the list; a unit that cannot be edited
                // stays in place and is passed over.
                if (GetInstance().placeUnitList.Count < count)
                {
                    i--;
                }
            }
        }
    }
    /// <summary>
    /// 获得放置物品
    /// </summary>
    /// <param name="ud"></param>
    /// <returns></returns>
    public static PlaceUnit GetPlaceUnit(UnitData ud)
    {
        // Returns the first match only.
        for (int i = 0; i < GetInstance().placeUnitList.Count; i++)
        {
            if (GetInstance().placeUnitList[i].UD == ud)
            {
                return GetInstance().placeUnitList[i];
            }
        }
        return null;
    }
    /// <summary>
    /// 获得放置物品
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static PlaceUnit GetPlaceUnit_Type(string type)
    {
        for (int i = 0; i < GetInstance().placeUnitList.Count; i++)
        {
            if (GetInstance().placeUnitList[i].pud.type == type)
            {
                return GetInstance().placeUnitList[i];
            }
        }


        //从外部关卡中寻找放置物品
        if (!GetInstance().externalLevelPlaceUnitTypeList.Contains(type))
        {
            GetInstance().externalLevelPlaceUnitTypeList.Add(type);

            Level[] levelArray = LevelManager.GetAllLevel();
            for (int i = 0; i < levelArray.Length; i++)
            {
                if (levelArray[i].IsCreateEnd)
                {
                    continue;
                }
                PlaceUnit pu = levelArray[i].CreatePlaceUnit_Type(type);
                if (pu != null)
                {
                    return pu;
                }
            }        
        }
        return null;
    }
    /// <summary>
    /// 获得ID的放置物品
    /// </summary>
    /// <param name="ID"></param> 
    /// <returns></returns>
    public static PlaceUnit GetPlaceUnit(string ID)
    {
        for (int i = 0; i < GetInstance().placeUnitList.Count; i++)
        {
            if (GetInstance().placeUnitList[i].pud.ID == ID)
            {
                return GetInstance().placeUnitList[i];
            }
        }

        //从外部关卡中寻找放置物品
        if (!GetInstance().externalLevelPlaceUnitIDList.Contains(ID))
        {
            GetInstance().externalLevelPlaceUnitIDList.Add(ID);
            Level[] levelArray = LevelManager.GetAllLevel();
            for (int i = 0; i < levelArray.Length; i++)
            {
                if (levelArray[i].IsCreateEnd)
                {
                    continue;
                }
                PlaceUnit pu = levelArray[i].CreatePlaceUnit(ID);
                if (pu != null)
                {
                    return pu;
                }
            }        
        }
        return null;
    }

    /// <summary>
    /// 获得放置物品个数
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static int GetPlaceUnitCount(string type)
    {
        // A type never counted reports 0.
        if (!GetInstance().placeUnitCountDic.ContainsKey(type))
        {
            return 0;
        }
        return GetInstance().placeUnitCountDic[type];
    }
    void AddPlaceUnitCount(string type)
    {
        // The first unit of a type starts its count at 1.
        if (!placeUnitCountDic.ContainsKey(type))
        {
            placeUnitCountDic.Add(type, 1);
        }
        else
        {
            placeUnitCountDic[type]++;
        }
    }
    public static int GetPlaceUnitCount(UnitData ud)
    {
        return GetPlaceUnitCount(ud.type);
    }
    public static int GetPlaceUnitCount(PlaceUnit pu)
    {
        return GetPlaceUnitCount(pu.pud.type);
    }
    public static int GetPlaceUnitCount()
    {
        return GetInstance().placeUnitList.Count;
    }

	/// <summary>
	/// 创建放置物品
	/// </summary>
	/// <param name="type"></param>
	/// <param name="pos"></param>
	/// <param name="level"></param>
	/// <returns></returns>
	public static PlaceUnit CreatePlaceUnit(string type, Vector3 pos, Level level = null, PlaceUnitSprite pus = null, bool copyPUS = false, bool createID = true)
	{
		//新建对象 
		if (GetInstance().JudgePlaceUnitCount)
		{
			UnitData ud = GameData.GetInstance().uda.GetUnitData(type);
			// A maximum of 0 forbids the type, and a negative maximum means no limit. Otherwise
			// creation fails once the count reaches the maximum, so a maximum of 3 with 3 placed
			// returns null.
			if ((ud.GetMaxPlaceNumber() == 0)
				|| (ud.GetMaxPlaceNumber() > -1 && GetInstance().placeUnitCountDic.ContainsKey(type) && GetInstance().placeUnitCountDic[type] >= ud.GetMaxPlaceNumber()))
			{
				return null;
			}            
		}

		// Loads the unit's prefab from its data path; if that yields nothing, an empty GameObject
		// named after the type is used.
		GameObject showobj = OBJ.Create(Data.UnitPath + "/" + GameData.GetInstance().uda.GetUnitData(type).path, null);
		if (showobj == null)
		{
			showobj = new GameObject(type);
		}

		PlaceUnit pu = showobj.AddComponent<PlaceUnit>();
		pu.pud.type = type;
		// Without a level, the unit goes to LevelManager.CurrentLevel and is placed under it at
		// pos in local space.
		if (level == null)
		{
			level = LevelManager.CurrentLevel;
		}
		pu.SetLevel(level);

		showobj.transform.SetParent(level.transform);
		showobj.transform.localPosition = pos;


		// Loading from saved data passes false so the stored ID is kept.
		if (createID)
		{
			pu.pud.ID = Tool.GetID(typeof(Unit));
		}

		GetInstance().placeUnitList.Add(pu);
		GetInstance().aFrameCreatePlaceUnitList.Add(pu);

		// createTimeList holds each distinct creation time once.
		if (!GetInstance().createTimeList.Contains(pu.CreateTime))
		{
			GetInstance().createTimeList.Add(pu.CreateTime);
		}


		// With no sprite given, a new one is made at 0.64 by 0.64. With copyPUS, a new one is
		// sized like the given sprite; otherwise the given sprite itself is moved under this unit.
		if (!pus)
		{
			pu.pus = new GameObject("Pus").AddComponent<PlaceUnitSprite>();
			pu.pus.Set(pu.UD, new Vector2(0.64f, 0.64f));
		}
		else
		{
			if (copyPUS)
			{
				pu.pus = new GameObject("Pus").AddComponent<PlaceUnitSprite>();
				pu.pus.Set(pu.UD, pus.GetSpriteWorldSize());
			}
			else
			{
				pu.pus = pus;
			}
		}
		pu.pus.transform.SetParent(showobj.transform);
		pu.pus.transform.localPosition = Vector3.zero;
		pu.pus.transform.localEulerAngles = Vector3.zero;
		pu.pus.SetCollider(pu.UD);
		// The collider is built from the unit data with collision detection switched off.
		pu.pus.SetCollisionDetection(false);


		// The count rises even when limits are not being judged.
		GetInstance().AddPlaceUnitCount(pu.pud.type);

        pu.JudgePlaceUnitCount = GetInstance().JudgePlaceUnitCount;
        // Init runs after the counts and sprite are set and before the create event.
        pu.Init();

        if (E_OnCreatePlaceUnit != null)
        {
            E_OnCreatePlaceUnit(pu);
        }

		return pu;
	}   
	public static PlaceUnit CopyPlaceUnit(PlaceUnit placeUnit)
	{
		//新建对象 
		if (GetInstance().JudgePlaceUnitCount)
		{
			// Same limit check as CreatePlaceUnit, using the source unit's type.
			UnitData ud = placeUnit.pud.GetUnitData();
			if ((ud.GetMaxPlaceNumber() == 0)
				|| (ud.GetMaxPlaceNumber() > -1 && GetInstance().placeUnitCountDic.ContainsKey(ud.type) && GetInstance().placeUnitCountDic[ud.type] >= ud.GetMaxPlaceNumber()))
			{
				return null;
			}       
		}

		// The clone gets a fresh ID but, unlike CreatePlaceUnit, has no Init call and no level or
		// sprite setup here.
		PlaceUnit pu = GameObject.Instantiate<PlaceUnit>(placeUnit).GetComponent<PlaceUnit>();

        pu.pud.ID = Tool.GetID(typeof(Unit));
        GetInstance().placeUnitList.Add(pu);
        GetInstance().aFrameCreatePlaceUnitList.Add(pu);

        GetInstance().AddPlaceUnitCount(pu.pud.type);
        pu.JudgePlaceUnitCount = GetInstance().JudgePlaceUnitCount;

        if (E_OnCreatePlaceUnit != null)
        {
            E_OnCreatePlaceUnit(pu);
        }

		return pu;
	}
    /// <summary>
    /// 创建放置物品
    /// </summary>
    /// <param name="pud"></param>
    /// <param name="level"></param>
    /// <returns></returns>
    public static PlaceUnit CreatePlaceUnit(PlaceUnitData pud, Level level = null)
    {
		// Passes createID as false, then replaces pud with the saved data and applies its size,
		// rotation, draw mode and flips; it returns null when the limit refuses.
		PlaceUnit pu = CreatePlaceUnit(pud.type, pud.pos.ToVector3(), level, null, false, false);
        if (!pu)
        {
            return null;
        }
        pu.pud = pud;
        pu.pus.SetSpriteSize(pud.size.ToVector2());
        pu.transform.eulerAngles = pud.rotate.ToVector3();
        pu.pud.ID = pud.ID;
		pu.pus.SetSpriteDrawMode(pud.sdm);
		pu.pus.sr.flipX = pud.flipX;
		pu.pus.sr.flipY = pud.flipY;
        return pu;
    }




    public void Undo()
    {
        // An index of -1 means everything is undone. With one step at index 0, Undo replays it and
        // moves to -1; Redo moves back to 0 and replays the same step, whose mode has since
        // flipped.
        if (currentFrameOperationIndex >= 0 && FrameOperationList.Count > 0)
        {
            RestoreFrameOperation(FrameOperationList[currentFrameOperationIndex]);
            currentFrameOperationIndex--;
        }
    }
    public void Redo()
    {
        if (currentFrameOperationIndex < FrameOperationList.Count - 1)
        {
            currentFrameOperationIndex++;
            RestoreFrameOperation(FrameOperationList[currentFrameOperationIndex]);
        }
    }
    /// <summary>
    /// 恢复帧操作
    /// </summary>
    /// <param name="fo"></param>
    void RestoreFrameOperation(FrameOperation fo)
    {
        // Replays leave the per-frame batches alone, so the End events do not report them; only
        // the per-unit events fire.
        if (fo.puList.Count > 0)
        {
            for (int i = 0; i < fo.puList.Count; i++)
            {
                if (fo.mode == FrameOperation.Mode.Create)
                {
                    // Units are hidden and kept rather than destroyed, so a redo can show them
                    // again.
                    fo.puList[i].gameObject.SetActive(false);

                    // The count drops only if the unit was still listed, its counts are judged and
                    // the key exists.
                    if (placeUnitList.Remove(fo.puList[i]) && fo.puList[i].JudgePlaceUnitCount && placeUnitCountDic.ContainsKey(fo.puList[i].pud.type))
                    {
                        placeUnitCountDic[fo.puList[i].pud.type]--;
                    }

                    if (E_OnDeletePlaceUnit != null)
                    {
                        E_OnDeletePlaceUnit(fo.puList[i]);
                    }
                }
                else if (fo.mode == FrameOperation.Mode.Delete)
                {
                    fo.puList[i].gameObject.SetActive(true);

                    // The Contains check prevents double entries and double counting.
                    if (!placeUnitList.Contains(fo.puList[i]))
                    {
                        placeUnitList.Add(fo.puList[i]);
                        if (fo.puList[i].JudgePlaceUnitCount)
                        {
                            AddPlaceUnitCount(fo.puList[i].pud.type);
                        }
                    }

                    if (E_OnCreatePlaceUnit != null)
                    {
                        E_OnCreatePlaceUnit(fo.puList[i]);
                    }
                }
            }

            if (fo.mode == FrameOperation.Mode.Create)
            {
                // Flipping the mode makes the same step reverse itself on the next replay.
                fo.mode = FrameOperation.Mode.Delete;            
            }
            else if (fo.mode == FrameOperation.Mode.Delete)
            {
                fo.mode = FrameOperation.Mode.Create;            
            }
        }
    }


    /// <summary>
    /// 使用编辑器创建
    /// </summary>
    /// <param name="pu"></param>
    public static void OnUseEditorCreate(PlaceUnit pu)
    {
        // Editor creations join the frame's pending operation, and mode takes the kind of the
        // latest call in that frame.
        if (GetInstance().currentFrameOperation == null)
        {
            GetInstance().currentFrameOperation = new FrameOperation();
        }
        GetInstance().currentFrameOperation.puList.Add(pu);
        GetInstance().currentFrameOperation.mode = FrameOperation.Mode.Create;


        pu.Init_EditorCreate();

        if (E_OnUseEditorCreatePlaceUnit != null)
        {
            E_OnUseEditorCreatePlaceUnit(pu);
        }
    }




    public static void OnDeletePlaceUnit(PlaceUnit pu)
    {
        // Unregisters the unit without changing counts, batches, events or undo history.
        if (GetInstance().placeUnitList.Contains(pu))
        {
            GetInstance().placeUnitList.Remove(pu);
        }
    }
    public static void DeletePlaceUnit(PlaceUnit pu)
    {
        // Units that cannot be edited are left untouched.
        if (!pu.CanEdit)
        {
            return;
        }
        if (GetInstance().placeUnitList.Contains(pu))
        {
            GetInstance().placeUnitList.Remove(pu);

            if (pu.JudgePlaceUnitCount)
            {
                // A missing key is added at 0 rather than decremented.
                if (!GetInstance().placeUnitCountDic.ContainsKey(pu.pud.type))
                {
                    GetInstance().placeUnitCountDic.Add(pu.pud.type, 0);
                }
                else
                {
                    GetInstance().placeUnitCountDic[pu.pud.type]--;
                }
            }
        }

        // The batch, event, hiding and undo record apply even if the unit was not listed.
        GetInstance().aFrameDeletePlaceUnitList.Add(pu);

        if (E_OnDeletePlaceUnit != null)
        {
            E_OnDeletePlaceUnit(pu);
        }

        // Hidden rather than destroyed, so undo can restore it.
        pu.gameObject.SetActive(false);

        if (GetInstance().currentFrameOperation == null)
        {
            GetInstance().currentFrameOperation = new FrameOperation();
        }
        GetInstance().currentFrameOperation.puList.Add(pu);
        GetInstance().currentFrameOperation.mode = FrameOperation.Mode.Delete;
    }
    public static void DeletePlaceUnit(int index)
    {
        // Out-of-range indices are ignored.
        if (index < 0 || index >= GetInstance().placeUnitList.Count)
        {
            return;
        }
        DeletePlaceUnit(GetInstance().placeUnitList[index]);
    }



    public void SetShowLayer(string layerName)
    {
        int layerIndex = LayerMask.NameToLayer(layerName);
        for (int i = 0; i < placeUnitList.Count; i++)
        {
            // "All" makes every unit opaque; otherwise units on other layers drop to 25% alpha.
            if (placeUnitList[i].GetLayer() == layerIndex || layerName == "All")
            {
                placeUnitList[i].SetColor(new Color(1, 1, 1, 1));
            }
            else
            {
                placeUnitList[i].SetColor(new Color(1, 1, 1, 0.25f));
            }
        }
        // Reapplies the depth display after a layer change.
        SetShowDepth(GameEditor.Depth);
    }

    public void SetShowDepth(float depth)
    {
        // Each unit recomputes its own color through UpdateColor.
        for (int i = 0; i < placeUnitList.Count; i++)
        {
            placeUnitList[i].UpdateColor();
        }
    }

}
