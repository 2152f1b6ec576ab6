/*
 * Keeps a registry of the scene's units and drives their physics-step updates. Each added unit
 * goes into one list and receives every registered event; player units also receive the
 * player-only events. Events registered later are pushed to units already present, so the order of
 * registering and adding doesn't matter. Units in the active list get their fixed update, then,
 * once all have run, their late fixed update, followed by the static event. All lists are emptied
 * when a scene finishes loading.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnitManager : MonoBehaviour
{
	/// <summary>
	/// Raised once per physics step, after every active unit's late fixed update.
	/// </summary>
	public static event Data.D_Void E_UMLateFixedUpdate;

	private static UnitManager instance;
	private List<Unit.RegisteredUnitEventInfo> registeredUnitEventInfoList = new List<Unit.RegisteredUnitEventInfo>();
	private List<Unit.RegisteredUnitEventInfo> registeredPlayerUnitEventInfoList = new List<Unit.RegisteredUnitEventInfo>();
	private List<Unit> unitList = new List<Unit>();
	private List<Unit> levelUnitList = new List<Unit>();
	private List<Unit> activeUnitList = new List<Unit>();
	/// <summary>
	/// IDs that GetUnit has already tried to create from the levels; each is tried only once until
	/// it is removed again.
	/// </summary>
	private List<string> externalLevelUnitIDList = new List<string>();

	public List<Unit> UnitList
	{
		get
		{
			return this.unitList;
		}
	}

	/// <summary>
	/// Returns one shared list that is refilled on each call, so a second call overwrites the
	/// result of the first.
	/// </summary>
	public List<Unit> GetUnitList_Level(Level level)
	{
		this.levelUnitList.Clear();
		for (int i = 0; i < this.unitList.Count; i++)
		{
			Unit unit = this.unitList[i];
			if (unit.Level == level)
			{
				this.levelUnitList.Add(unit);
			}
		}
		return this.levelUnitList;
	}

	public List<Unit> ActiveUnitList
	{
		get
		{
			return this.activeUnitList;
		}
	}

	private void OnEnable()
	{
		Scene.ES_OnLoadSceneEnd += new Scene.D_OnLoadSceneEnd(this.Init);
	}

	private void OnDisable()
	{
		Scene.ES_OnLoadSceneEnd -= new Scene.D_OnLoadSceneEnd(this.Init);
	}

	private void Init()
	{
		this.registeredPlayerUnitEventInfoList.Clear();
		this.registeredUnitEventInfoList.Clear();
		this.unitList.Clear();
		this.activeUnitList.Clear();
		this.externalLevelUnitIDList.Clear();
	}

	/// <summary>
	/// Applies the event to every unit already in the list and stores it so AddUnit applies it to
	/// later units; an entry the list already contains is ignored, so no unit receives it twice.
	/// </summary>
	public void AddRegisteredUnitEventInfo(Unit.RegisteredUnitEventInfo ruei)
	{
		if (!this.registeredUnitEventInfoList.Contains(ruei))
		{
			for (int i = 0; i < this.unitList.Count; i++)
			{
				this.unitList[i].RegisteredUnitEvent(ruei.td, ruei.ue);
			}
			this.registeredUnitEventInfoList.Add(ruei);
		}
	}

	public void AddRegisteredPlayerUnitEventInfo(Unit.RegisteredUnitEventInfo ruei)
	{
		if (!this.registeredPlayerUnitEventInfoList.Contains(ruei))
		{
			for (int i = 0; i < this.unitList.Count; i++)
			{
				if (this.unitList[i].IsPlayerUnit)
				{
					this.unitList[i].RegisteredUnitEvent(ruei.td, ruei.ue);
				}
			}
			this.registeredPlayerUnitEventInfoList.Add(ruei);
		}
	}

	public void AddUnit(Unit unit)
	{
		this.unitList.Add(unit);
		for (int i = 0; i < this.registeredUnitEventInfoList.Count; i++)
		{
			unit.RegisteredUnitEvent(this.registeredUnitEventInfoList[i].td, this.registeredUnitEventInfoList[i].ue);
		}
		if (unit.IsPlayerUnit)
		{
			for (int j = 0; j < this.registeredPlayerUnitEventInfoList.Count; j++)
			{
				unit.RegisteredUnitEvent(this.registeredPlayerUnitEventInfoList[j].td, this.registeredPlayerUnitEventInfoList[j].ue);
			}
		}
	}

	public void RemoveUnit(Unit unit)
	{
		this.unitList.Remove(unit);
	}

	public void AddActiveUnit(Unit unit)
	{
		this.activeUnitList.Add(unit);
	}

	public void RemoveActiveUnit(Unit unit)
	{
		this.activeUnitList.Remove(unit);
	}

	/// <summary>
	/// Searches existing units by ID first. If none matches, asks each level that is still creating
	/// or is searchable to create the unit, and returns the first one produced. After that one
	/// attempt the ID stays in the external list, so later lookups for an unmatched ID return null
	/// until RemoveIDInExternalLevelUnitIDList is called.
	/// </summary>
	public Unit GetUnit(string ID)
	{
		if (ID == null)
		{
			return null;
		}
		for (int i = 0; i < this.unitList.Count; i++)
		{
			if (this.unitList[i].ID != null && this.unitList[i].ID.Equals(ID))
			{
				return this.unitList[i];
			}
		}
		if (!this.externalLevelUnitIDList.Contains(ID))
		{
			this.externalLevelUnitIDList.Add(ID);
			Level[] allLevel = LevelManager.GetAllLevel();
			for (int j = 0; j < allLevel.Length; j++)
			{
				if (!allLevel[j].IsCreateEnd || allLevel[j].CanFind)
				{
					Unit unit = allLevel[j].CreateUnit(ID);
					if (unit != null)
					{
						return unit;
					}
				}
			}
		}
		return null;
	}

	public void RemoveIDInExternalLevelUnitIDList(string id)
	{
		if (this.externalLevelUnitIDList.Contains(id))
		{
			this.externalLevelUnitIDList.Remove(id);
		}
	}

	public static UnitManager GetInstance()
	{
		// Unity's object test is also false for a destroyed manager, so a new one is created; it
		// is kept across scene loads.
		if (!UnitManager.instance)
		{
			UnitManager.instance = new GameObject("UnitManager").AddComponent<UnitManager>();
			UnityEngine.Object.DontDestroyOnLoad(UnitManager.instance.gameObject);
		}
		return UnitManager.instance;
	}

	private void FixedUpdate()
	{
		for (int i = 0; i < this.ActiveUnitList.Count; i++)
		{
			// Destroyed units compare equal to null; they are dropped, and i steps back so the
			// next entry isn't skipped.
			if (this.ActiveUnitList[i] == null)
			{
				this.ActiveUnitList.RemoveAt(i);
				i--;
			}
			else
			{
				this.ActiveUnitList[i].UMFixedUpdate();
			}
		}
		// Runs only after every unit's fixed update, so late updates see the results of the whole
		// step.
		for (int j = 0; j < this.ActiveUnitList.Count; j++)
		{
			this.ActiveUnitList[j].UMLateFixedUpdate();
		}
		if (UnitManager.E_UMLateFixedUpdate != null)
		{
			UnitManager.E_UMLateFixedUpdate();
		}
	}
}
