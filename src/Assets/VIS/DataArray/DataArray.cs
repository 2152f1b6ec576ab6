/*
 * Keeps one type of game data in three pools and merges them into ada in this order: internal
 * items (ida), external items (eda), then items added at run time (da). It also tracks
 * classification records for that data. LoadData clears both completion flags and runs internal
 * loading, then external loading. Whichever half finishes last makes LoadEndCheck move the items
 * buffered by AddInternalData into ida and eda, rebuild ada and raise E_OnLoadDataEnd. An external
 * override that leaves its flag unset keeps the load open until OnLoadExternalDataEnd is called.
 * AddData and RemoveData change da and rebuild ada at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DataArray
{
    /// <summary>
    /// Signature shared by all three load events; the handler receives the DataArray that finished.
    /// </summary>
    public delegate void D_OnLoadDataEnd(DataArray da);

    /// <summary>
    /// 当此数据类型加载完毕时
    /// </summary>
    public event D_OnLoadDataEnd E_OnLoadDataEnd;

    /// <summary>
    /// 当此数据类型的内部数据加载完毕时
    /// </summary>
    public event D_OnLoadDataEnd E_OnLoadInternalDataEnd;

    /// <summary>
    /// 当此数据类型的外部数据加载完毕时
    /// </summary>
    public event D_OnLoadDataEnd E_OnLoadExternalDataEnd; 



    /// <summary>
    /// 数据的类型
    /// </summary>
    protected Type dataType;

    /// <summary>
    /// 数据数组
    /// </summary>
    public object[] da;

    /// <summary>
    /// Internal items. Starting empty lets Length checks and MergeData work before any load, and
    /// LoadInternalData_New treats an empty array as not yet loaded.
    /// </summary>
    protected object[] ida = new object[0];
    /// <summary>
    /// External items; emptied at the start of every external load.
    /// </summary>
    protected object[] eda = new object[0];
    /// <summary>
    /// Merged view built by MergeData as ida, then eda, then da; GetData and the GetAll getters
    /// read it.
    /// </summary>
    protected object[] ada = new object[0];

    /// <summary>
    /// Classifications added by AddClassifyData with generated ids; only these can be removed by
    /// RemoveClassifyData.
    /// </summary>
    public ClassifyData[] cda = new ClassifyData[0];
    /// <summary>
    /// Classifications created from items' classify values, where id equals name; GetClassifyData
    /// searches these before cda.
    /// </summary>
    private ClassifyData[] icda = new ClassifyData[0];
    /// <summary>
    /// True from LoadData until the load completes. It blocks a second LoadData meanwhile and is
    /// required by LoadEndCheck.
    /// </summary>
    private bool isLoadData;
    /// <summary>
    /// Both completion flags start true and LoadData clears them. A completion call made outside a
    /// load finishes nothing, because isLoadData is false.
    /// </summary>
    private bool isLoadExternalDataEnd = true;
    private bool isLoadInternalDataEnd = true;


    //是否加载外部数据文件
    [Newtonsoft.Json.JsonIgnoreAttribute]
    public bool isLoadExternalData = true;

    /// <summary>
    /// 加载数据
    /// </summary>
    public virtual void LoadData()
    {
        // A call while a load is in progress is ignored; isLoadData clears only after OnLoadEnd
        // has run.
        if (isLoadData)
        {
            return;
        }


        isLoadData = true;
        isLoadInternalDataEnd = false;
        // With external loading off, the external half counts as done, so finishing internal
        // loading alone completes the load.
        if (isLoadExternalData)
        {
            isLoadExternalDataEnd = false;
        }
        else
        {
            isLoadExternalDataEnd = true;
        }

        // Internal loading runs synchronously first; with external loading off, its completion
        // check already ends the whole load here.
        LoadInternalData_New();

        if (isLoadExternalData)
        {
            LoadExternalData_New();
        }
    }

    /// <summary>
    /// Runs once per load, from LoadEndCheck. The buffered lists become arrays and ada is rebuilt
    /// before E_OnLoadDataEnd fires, so handlers see merged data. da must be assigned by then,
    /// because MergeData reads its Length.
    /// </summary>
    protected void OnLoadEnd()
    {
        Debug.Log("LoadEnd - " + dataType);
        DataListToDataArray();
        MergeData();
        if (E_OnLoadDataEnd != null)
            E_OnLoadDataEnd(this);
    }

    /// <summary>
    /// 加载编辑器内数据
    /// </summary>
    public void LoadInternalData_New()
    {
        // LoadInternalData runs only while ida is empty, so internal items kept from an earlier
        // load are reused; completion is signalled in both cases.
        if (ida.Length <= 0) 
        {
            LoadInternalData();
        }
        OnLoadInternalDataEnd();
    }

    /// <summary>
    /// The base does nothing. Items an override adds through AddInternalData go to iList and become
    /// ida in OnLoadEnd.
    /// </summary>
    public virtual void LoadInternalData()
    {
       
    }
    /// <summary>
    /// Marks the internal half done, notifies E_OnLoadInternalDataEnd, then checks whether the
    /// whole load has finished.
    /// </summary>
    public void OnLoadInternalDataEnd()
    {
        isLoadInternalDataEnd = true;
        if (E_OnLoadInternalDataEnd != null)
            E_OnLoadInternalDataEnd(this);
        LoadEndCheck();
    }
    public void LoadExternalData_New()
    {
        // Cleared so that DataListToDataArray, which fills eda only when it is empty, takes the
        // freshly buffered external items.
        eda = new object[0];
        LoadExternalData();
        // Completion fires here only if LoadExternalData set the flag, as the base does; otherwise
        // it waits for a later OnLoadExternalDataEnd call.
        if (isLoadExternalDataEnd)
            OnLoadExternalDataEnd();
    }

    /// <summary>
    /// 加载外部数据
    /// </summary>
    public virtual void LoadExternalData()
    {
        // The base completes immediately, with no external items.
        isLoadExternalDataEnd = true;
    }
    /// <summary>
    /// Protected so overrides can report a late finish. It raises E_OnLoadExternalDataEnd before
    /// the completion check.
    /// </summary>
    protected void OnLoadExternalDataEnd()
    {
        isLoadExternalDataEnd = true;

        if (E_OnLoadExternalDataEnd != null)
            E_OnLoadExternalDataEnd(this);
        LoadEndCheck();
    }

    /// <summary>
    /// Completes only when a load is running and both halves are done. isLoadData is cleared after
    /// OnLoadEnd, so a LoadData call from an E_OnLoadDataEnd handler is ignored. A repeated
    /// completion call afterwards also does nothing.
    /// </summary>
    private void LoadEndCheck()
    {
        if (isLoadData && isLoadInternalDataEnd && isLoadExternalDataEnd)
        {
            OnLoadEnd();
            isLoadData = false;
        }
    }

    /// <summary>
    /// Uses exact type equality: an instance of a type derived from dataType is rejected, and with
    /// dataType unset every item is rejected.
    /// </summary>
    private bool TypeCheck(Type type)
    {
        if (dataType == type)
            return true;
        return false;
    }

    /// <summary>
    /// Example: 2 internal, 1 external and 3 added items give an ada of length 6, with the added
    /// items at indexes 3 to 5.
    /// </summary>
    public void MergeData()
    {
        ada = new object[ida.Length + eda.Length + da.Length];
        ida.CopyTo(ada, 0);
        eda.CopyTo(ada, ida.Length);
        da.CopyTo(ada, ida.Length + eda.Length);
    }

    /// <summary>
    /// 为内部数据添加分类数据
    /// </summary>
    /// <param name="name"></param>
    public void AddInternalClassifyData(string name)
    {
        // Internal classification whose id is its name. There is no duplicate check here;
        // AddInternalData looks the id up first.
        ClassifyData cd = new ClassifyData();
        cd.IsInternalData = true;
        cd.name = name;
        cd.id = name;

        ClassifyData[] _icda = new ClassifyData[icda.Length + 1];
        icda.CopyTo(_icda, 0);
        _icda[_icda.Length - 1] = cd;
        icda = _icda;
    }

    /// <summary>
    /// 添加分类数据
    /// </summary>
    /// <param name="name"></param>
    public ClassifyData AddClassifyData(string name)
    {
        // The id comes from Tool.GetID; the record is appended to cda and returned to the caller.
        ClassifyData cd = new ClassifyData();
        cd.IsInternalData = false;
        cd.name = name;
        cd.id = Tool.GetID(typeof(ClassifyData));

        ClassifyData[] _cda = new ClassifyData[cda.Length + 1];
        cda.CopyTo(_cda, 0);
        _cda[_cda.Length - 1] = cd;
        cda = _cda;
        return cd;
    }

    /// <summary>
    /// cd must appear exactly once in cda, since the copy is one slot shorter and skips cd by
    /// reference. Every da item of that classification is then removed as well; internal and
    /// external items are left in place.
    /// </summary>
    public void RemoveClassifyData(ClassifyData cd)
    {
        string cdID = cd.id;
        int tempIndex = 0;
        ClassifyData[] _cda = new ClassifyData[cda.Length - 1];
        for (int i = 0; i < cda.Length; i++)
        {
            if (cda[i] != cd)
            {
                _cda[tempIndex] = cda[i];
                tempIndex++;
            }
        }
        cda = _cda;

        for (int i = 0; i < da.Length; i++)
        {
            if (da[i] is ObjectData && ((ObjectData)da[i]).classify == cdID)
            {
                RemoveData(da[i]);
                // RemoveData shifts the next item into index i, so i steps back to examine it.
                i--;
            }
        }
    }

    /// <summary>
    /// Internal classifications are searched first, so they win on a shared id; returns null when
    /// nothing matches.
    /// </summary>
    public ClassifyData GetClassifyData(string id)
    {
        for (int i = 0; i < icda.Length; i++)
        {
            if (icda[i].id == id)
            {
                return icda[i];
            }
        }

        for (int i = 0; i < cda.Length; i++)
        {
            if (cda[i].id == id)
            {
                return cda[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Internal classifications come first, followed by user ones.
    /// </summary>
    public ClassifyData[] GetAllClassifyData()
    {
        ClassifyData[] result = new ClassifyData[cda.Length + icda.Length];
        int tempIndex = 0;
        for (int i = 0; i < icda.Length; i++)
        {
            result[tempIndex] = icda[i];
            tempIndex++;
        }
        for (int i = 0; i < cda.Length; i++)
        {
            result[tempIndex] = cda[i];
            tempIndex++;
        }
        return result;
    }

    /// <summary>
    /// Outside World editor mode every classification is returned. In World mode only
    /// classifications with at least one item in Aida are returned.
    /// </summary>
    public ClassifyData[] GetAllAvailableClassifyData()
    {
        if (EditorManager.GetEditorMode() != EditorManager.EditorMode.World)
        {
            return GetAllClassifyData();
        }
        else
        {
            ClassifyData[] r1 = GetAllClassifyData();
            for (int i = 0; i < r1.Length; i++)
            {
                for (int j = 0; j < Aida.Length; j++)
                {
                    if (Aida[j] is ObjectData && ((ObjectData)Aida[j]).classify == r1[i].id)
                    {
                        // availableDataList is a static scratch list shared by all instances; it
                        // is cleared before returning.
                        availableDataList.Add(r1[i]);
                        break;
                    }
                }
            }

            ClassifyData[] result = new ClassifyData[availableDataList.Count];

            for (int i = 0; i < result.Length; i++)
            {
                result[i] = (ClassifyData)availableDataList[i];
            }
            availableDataList.Clear();

            return result;
        }
    }

    #region 初始化可能改变的内部数据
    private static Dictionary<Type, object[]> internalDataDic = new Dictionary<Type, object[]>();
    /// <summary>
    /// Copies of items taken in the editor scene before attributes are applied, so
    /// GetInitInternalData returns their state as loaded.
    /// </summary>
    private List<object> initInternalDataList = new List<object>();

    /// <summary>
    /// Matches by ObjectData id and returns the first copy found; returns null for non-ObjectData
    /// input or when nothing matches.
    /// </summary>
    public object GetInitInternalData(object data)
    {
        if (!(data is ObjectData))
        {
            return null;
        }
        ObjectData od = (ObjectData)data;

        for (int i = 0; i < initInternalDataList.Count; i++)
        {
            if (initInternalDataList[i] is ObjectData &&
                od.id == ((ObjectData)initInternalDataList[i]).id)
            {
                return initInternalDataList[i];
            }
        }
        return null;
    }
    #endregion


    private enum DataType
    {
        Internal,
        External
    }
    /// <summary>
    /// Buffers filled by AddInternalData during a load and emptied by DataListToDataArray.
    /// </summary>
    private List<object> iList = new List<object>();
    private List<object> eList = new List<object>();
    private void AddDataToList(DataType dt, object obj)
    {
        if (dt == DataType.Internal)
        {
            iList.Add(obj);
        }
        else if (dt == DataType.External)
        {
            eList.Add(obj);
        }
    }
    /// <summary>
    /// A buffer replaces its array only when the array is empty and the buffer is not. Buffers are
    /// cleared either way, so items buffered while ida is non-empty are dropped.
    /// </summary>
    private void DataListToDataArray()
    {
        if (ida == null || ida.Length <= 0)
        {
            if (iList.Count > 0)
                ida = iList.ToArray();
        }
        if (eda == null || eda.Length <= 0)
        {
            if (eList.Count > 0)
                eda = eList.ToArray();
        }
        iList.Clear();
        eList.Clear();
    }


    #region 增删内部数据
    /// <summary>
    /// Only buffers the item; it reaches ida or eda when the load completes. If an ObjectData's
    /// classification is set and unknown, it is registered as an internal classification.
    /// </summary>
    public void AddInternalData(object data, bool setAttribute = true, bool isExternalData = false)
    {
        if (!TypeCheck(data.GetType()))
        {
            return;
        }

        if (data is ObjectData)
        {
            ((ObjectData)data).IsInternalData = !isExternalData;

            //如果不包含此分类则添加
            string cdID = ((ObjectData)data).classify;
            if (cdID != null && cdID != string.Empty)
            {
                ClassifyData cData = GetClassifyData(cdID);
                if (cData == null)
                {
                    AddInternalClassifyData(cdID);
                }
            }
        }

        

        if (setAttribute)
        {
            if (Scene.IsEditorScene)
            {
                // The copy is taken before attributes are applied from the attribute table.
                initInternalDataList.Add(Tool.CopyOjbect(data));
            }

            //从属性表中读取物体的属性
            ObjectAttributesDataArray oada = null;
            // Attributes come from GameData's attribute data. When nothing matches, the item is
            // kept as is and UseOADA stays unchanged.
            if (GameData.GetInstance() != null &&
                GameData.GetInstance().aada != null)
            {
                oada = GameData.GetInstance().aada.GetObjectAttributeDataArray(data, false);
            }
            if (oada != null)
            {
                oada.SetObjectAttributes(data);
                if (data is ObjectData)
                {
                    ((ObjectData)data).UseOADA = true;
                }
            }
        }

        if (isExternalData)
        {
            AddDataToList(DataType.External, data);
        }
        else
        {
            AddDataToList(DataType.Internal, data);
        }
    }

    /// <summary>
    /// The item gets a fresh id from Tool.GetID, replacing any id it had, and is appended to da.
    /// ada is rebuilt before OnAddData and EventManager are told.
    /// </summary>
    public void AddData(object data)
    {
        if (!TypeCheck(data.GetType()))
        {
            return;
        }

        if (data is ObjectData)
        {
            ((ObjectData)data).IsInternalData = false;
            ((ObjectData)data).id = Tool.GetID(data.GetType());
        }

        object[] _da = new object[da.Length + 1];
        da.CopyTo(_da, 0);
        _da[_da.Length - 1] = data;
        da = _da;

        MergeData();
        OnAddData(data);

        EventManager.OnAddData(data);
    }

    public void RemoveData(object data)
    {
        if (!TypeCheck(data.GetType()))
        {
            return;
        }

        // Items not in da, including internal and external ones, are left alone.
        if (Array.IndexOf(da, data) < 0)
            return;

        int temp = 0;
        object[] _da = new object[da.Length - 1];
        for (int i = 0; i < da.Length; i++)
        {
            if (da[i] != data)
            {
                _da[temp] = da[i];
                temp++;
            }
        }
        da = _da;

        MergeData();
        OnRemoveData(data);

        EventManager.OnRemoveData(data);
    }
    #endregion

    /// <summary>
    /// Called after ada is rebuilt and before EventManager is notified; the base does nothing.
    /// </summary>
    protected virtual void OnAddData(object data)
    {

    }
    protected virtual void OnRemoveData(object data)
    {

    }




    /// <summary>
    /// Keeps ObjectData items accepted by EditorManager.IsAvailableData, in array order. Result
    /// slot i matches list entry i, so entries that are not T stay default. Uses the shared static
    /// scratch list.
    /// </summary>
    private T[] GetAvailableDataArray_<T>(object[] array)
    {
        for (int i = 0; i < array.Length; i++)
        {
            if (array[i] is ObjectData && EditorManager.IsAvailableData(dataType, (ObjectData)array[i]))
            {
                availableDataList.Add(array[i]);
            }
        }

        T[] result = new T[availableDataList.Count];

        for (int i = 0; i < availableDataList.Count; i++)
        {
            if (availableDataList[i] is T)
            {
                result[i] = (T)availableDataList[i];
            }
        }
        availableDataList.Clear();

        return result;
    }
    private static List<object> availableDataList = new List<object>();

    /// <summary>
    /// The result has the input's length; entries that are not T are left default, for example null
    /// for reference types.
    /// </summary>
    private T[] GetDataArray_<T>(object[] array)
    {
        T[] result = new T[array.Length];
        for (int i = 0; i < array.Length; i++)
        {
            if (array[i] is T)
            {
                result[i] = (T)array[i];
            }
        }
        return result;
    }

    /// <summary>
    /// 设置类型
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public void SetType<T>()
    {
        // Must run before any item is added, since TypeCheck compares against this type.
        dataType = typeof(T);
    }

    /// <summary>
    /// 获得内部数据
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public T[] GetInternalDataArray<T>()
    {
        return GetDataArray_<T>(ida);
    }

    /// <summary>
    /// 获得数据数组
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public T[] GetDataArray<T>()
    {
        return GetDataArray_<T>(da);
    }

    /// <summary>
    /// Merges on demand when ada is still empty.
    /// </summary>
    public T[] GetAllDataArray<T>()
    {
        if (ada == null || ada.Length <= 0)
        {
            MergeData();
        }
         return GetDataArray_<T>(ada);
    }

    /// <summary>
    /// Filtered from ada on first access and kept afterwards; MergeData does not reset it.
    /// </summary>
    object[] Aida
    {
        get
        {
            if (aida == null)
            {
                aida = GetAvailableDataArray_<object>(ada);
            }

            return aida;
        }
    }
    object[] aida;

    /// <summary>
    /// Outside World editor mode this equals GetAllDataArray; in World mode it reads the cached
    /// Aida.
    /// </summary>
    public T[] GetAllAvailableDataArray<T>()
    {
        if (EditorManager.GetEditorMode() != EditorManager.EditorMode.World)
        {
            return GetAllDataArray<T>();
        }
        else
        {
        T[] result = new T[Aida.Length];
        for (int i = 0; i < result.Length; i++)
        {
            if (Aida[i] is T)
            {
                result[i] = (T)Aida[i];
            }
        }
        return result;
    }
    }

    /// <summary>
    /// 通过ID获得数据
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public T GetData<T>(string id)
    {
        // A null or empty id returns default without logging.
        if (id == null || id == string.Empty)
        {
            return default(T);
        }
        // An old id is mapped to its current one, one step only.
        if (idCompatibleDic != null && idCompatibleDic.ContainsKey(id))
        {
            id = idCompatibleDic[id];
        }
        for (int i = 0; i < ada.Length; i++)
        {
            // The scan stops at the first entry that is not a T, rather than skipping it, and then
            // falls through to the miss handling.
            if (!(ada[i] is T))
            {
                break;
            }
            if (ada[i] is ObjectData && ((ObjectData)ada[i]).id == id)
            {
                return (T)ada[i];
            }
        }

        // On a miss, sprite data in the game scene also calls Game.OnUseNullData before the error
        // is logged.
        if (dataType == typeof(SpriteData) && Scene.IsGameScene)
        {
            Game.OnUseNullData();
        }

        Debug.LogError("空数据:" + typeof(T).Name + " - " + id);

        return default(T);
    }

    /// <summary>
    /// Table GetData uses to redirect ids; it is protected, so subclasses can fill it.
    /// </summary>
    protected Dictionary<string, string> idCompatibleDic = new Dictionary<string, string>();
}
