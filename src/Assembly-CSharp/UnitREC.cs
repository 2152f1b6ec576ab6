/*
 * Records a unit's changes once per fixed step by hooking UnitManager.E_UMLateFixedUpdate until
 * Delete unhooks it. The ura field is reused each step as a scratch diff filled by Set. When
 * anything changed, a copy is appended together with the time waited since the previous entry;
 * otherwise the wait time grows. Recording pauses when the unit is gone and stops once recTime
 * reaches MAX_REC_TIME, if useMaxRecTime is set.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 单位录像：每个固定帧记录单位的变化(UnitRECAction)，无变化时累计等待时间
/// </summary>
public class UnitREC
{
    /// <summary>
    /// 最大录像时间(秒)
    /// </summary>
    public const float MAX_REC_TIME = 360f;

    public bool useMaxRecTime = true;

    private string id;
    private Unit unit;
    private bool isPause;
    private float recTime;
    private float waitTime;
    /// <summary>
    /// isHide is a bool rather than a nullable field, so a change is detected by comparing it with
    /// the last recorded value.
    /// </summary>
    private bool lastIsHide;
    private UnitRECAction ura = new UnitRECAction();
    private List<UnitRECAction> uraList = new List<UnitRECAction>();

    /// <summary>
    /// 创建录像，addToManager为true时以id加入UnitRECManager
    /// </summary>
    public static UnitREC Create(Unit unit, string id, bool addToManager = true)
    {
        UnitREC urec = new UnitREC();
        urec.id = id;
        urec.unit = unit;
        // The event subscription keeps this recorder running until Delete removes it.
        UnitManager.E_UMLateFixedUpdate += urec.OnFixedUpdate;
        if (addToManager)
        {
            // Adding under an id that already has a recorder deletes the old one (see
            // UnitRECManager.Add).
            UnitRECManager.Add(id, urec);
        }
        return urec;
    }

    private void OnFixedUpdate()
    {
        if (isPause)
        {
            return;
        }
        if (unit == null)
        {
            // A missing unit pauses recording. SetUnit followed by UnPause resumes it.
            isPause = true;
            return;
        }
        // Past the limit, every step returns early, so neither recTime nor waitTime moves any
        // further.
        if (useMaxRecTime && IsOvertime())
        {
            return;
        }
        recTime += Time.fixedDeltaTime;

        ura.Set(unit);
        if (ura.pos != null || ura.rotate != null || ura.scale != null || ura.levelID != null || ura.ani != null || ura.isHide != lastIsHide)
        {
            UnitRECAction a = new UnitRECAction();
            // The vectors are copied into new VectorData objects because ura is overwritten on the
            // next step.
            a.pos = ura.pos != null ? VectorData.Create(ura.pos.ToVector3()) : null;
            a.rotate = ura.rotate != null ? VectorData.Create(ura.rotate.ToVector3()) : null;
            a.scale = ura.scale != null ? VectorData.Create(ura.scale.ToVector3()) : null;
            a.levelID = ura.levelID;
            a.ani = ura.ani;
            a.isHide = ura.isHide;
            // This stores the idle time before this change. For example, three unchanged steps of
            // 0.02 s give 0.06.
            a.waitTime = waitTime;
            uraList.Add(a);
            lastIsHide = ura.isHide;
            waitTime = 0;
        }
        else
        {
            waitTime += Time.fixedDeltaTime;
        }
    }

    public Unit GetUnit()
    {
        return unit;
    }

    public void SetUnit(Unit unit)
    {
        this.unit = unit;
    }

    public void UnPause()
    {
        isPause = false;
    }

    /// <summary>
    /// 录像时间超过最大录像时间
    /// </summary>
    public bool IsOvertime()
    {
        return recTime >= MAX_REC_TIME;
    }

    public void SetRECTime(float time)
    {
        // Setting an earlier time lets a continued recording count toward the same MAX_REC_TIME
        // limit.
        recTime = time;
    }

    /// <summary>
    /// 使用已有的录像继续录制
    /// </summary>
    public void SetURAS(UnitRECAction[] uras)
    {
        // The existing entries are replaced, not merged. A null array leaves the list empty.
        uraList.Clear();
        if (uras != null)
        {
            uraList.AddRange(uras);
        }
    }

    /// <summary>
    /// 获得从index开始的录像，-1为全部
    /// </summary>
    public UnitRECAction[] GetURAS(int index)
    {
        // Zero, -1 or any negative index returns the whole list. For example, with 10 entries
        // index 4 returns the last 6, and index 10 or more returns an empty array.
        if (index <= 0)
        {
            return uraList.ToArray();
        }
        if (index >= uraList.Count)
        {
            return new UnitRECAction[0];
        }
        return uraList.GetRange(index, uraList.Count - index).ToArray();
    }

    public int GetURAListCount()
    {
        return uraList.Count;
    }

    public void ClearURA()
    {
        uraList.Clear();
    }

    /// <summary>
    /// 距离最后一次变化的时间
    /// </summary>
    public float GetWaitTime()
    {
        return waitTime;
    }

    public void Delete()
    {
        UnitManager.E_UMLateFixedUpdate -= OnFixedUpdate;
        // The manager entry is removed only if it still maps this id to this recorder.
        UnitRECManager.Remove(id, this);
        unit = null;
        isPause = true;
    }
}
