/*
 * Serializable record for one unit placed in a level. It holds a type key t used to find the
 * unit's UnitData in GameData, plus position, rotation, size, flip flags, layer, permission flags
 * with short JSON names, attribute arrays and a pointer to another object. Several properties
 * store only differences from the unit type. rotate and size fall back to null when they equal
 * zero rotation or the type's own width and height. Skill stays null when the list equals the
 * type's skills and falls back to those on read. The pointer is kept both as a live object and as
 * a VarData, so it can be restored after deserializing, and the UnitData lookup is cached in ud
 * once found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;

[Serializable]
public class PlaceUnitData
{
    /// <summary>
    /// Not serialized; Init sets it back to false.
    /// </summary>
    [JsonIgnore]
    public bool isCreateEnd = false;
    public string ID = string.Empty;

    /// <summary>
    /// 不会重置
    /// </summary>
    [JsonIgnore]
    public bool disUnitRe = false;

    /// <summary>
    /// 是否允许在世界模式下编辑该单位
    /// </summary>
    [JsonProperty(PropertyName = "wmce")]
    public bool worldModeCanEdit = false;

    /// <summary>
    /// 禁止移动
    /// </summary>
    [JsonProperty(PropertyName = "cnm")]
    public bool cannotMove;
    /// <summary>
    /// 禁止缩放
    /// </summary>
    [JsonProperty(PropertyName = "cns")]
    public bool cannotScale;
    /// <summary>
    /// 禁止旋转
    /// </summary>
    [JsonProperty(PropertyName = "cnr")]
    public bool cannotRotate;
    /// <summary>
    /// 禁止删除
    /// </summary>
    [JsonProperty(PropertyName = "cnd")]
    public bool cannotDelete;

    /// <summary>
    /// 世界模式锁
    /// </summary>
    [JsonProperty(PropertyName = "wml")]
    public bool worldModeLock;

    /// <summary>
    /// 是否可以移动(相反值)
    /// </summary>
    [JsonProperty(PropertyName = "cm")]
    [JsonIgnore]
    public bool canMove
    {
        // Only cannotMove is stored, so the two names always give opposite values.
        get { return !cannotMove; }
        set { cannotMove = !value; }
    }

    /// <summary>
    /// 是否可以缩放(相反值)
    /// </summary>
    [JsonProperty(PropertyName = "cs")]
    [JsonIgnore]
    public bool canScale
    {
        get { return !cannotScale; }
        set { cannotScale = !value; }
    }

    /// <summary>
    /// 是否可以旋转(相反值)
    /// </summary>
    [JsonProperty(PropertyName = "cr")]
    [JsonIgnore]
    public bool canRotate
    {
        get { return !cannotRotate; }
        set { cannotRotate = !value; }
    }

    /// <summary>
    /// 是否可以删除(相反值)
    /// </summary>
    [JsonProperty(PropertyName = "cd")]
    [JsonIgnore]
    public bool canDelete
    {
        get { return !cannotDelete; }
        set { cannotDelete = !value; }
    }

    /// <summary>
    /// The key passed to the unit data lookup in GetUnitData and GetPath.
    /// </summary>
    public string t = "Null";

    [JsonIgnore]
    public string type
    {
        get
        {
            return t;
        }
        set
        {
            t = value;
        }
    }
    public VectorData p;

    [JsonIgnore]
    public VectorData pos
    {
        get
        {
            return p;
        }
        set
        {
            p = value;
        }
    }
    public VectorData r;

    [JsonIgnore]
    public VectorData rotate
    {
        get
        {
            // A null r reads as a zero rotation, which is then cached in r.
            if (r == null)
                r = VectorData.Create(Vector3.zero);
            return r;
        }
        set
        {
            r = value;
            // An all-zero rotation is stored as null, the same as never set. The value assigned
            // must not be null, since its x is read.
            if (r.x == 0 && r.y == 0 && r.z == 0)
                r = null;
        }
    }

    public bool flipX;
    public bool flipY;

    [JsonProperty(PropertyName = "l")]
    public string layer;
    public VectorData wh;

    [JsonIgnore]
    public VectorData size
    {
        get
        {
            // With no stored size, the size is built from the unit type's GetSize with z set to 0
            // and cached in wh. This needs GetUnitData to be non-null.
            if (wh == null)
                wh = VectorData.Create(new Vector3((GetUnitData().GetSize()).x, (GetUnitData().GetSize()).y, 0));
            return wh;
        }
        set
        {
            wh = value;
            // A size equal to the type's width and height with z of 0 clears wh, so the next read
            // recomputes it from the unit type.
            if (wh.x == GetUnitData().width && wh.y == GetUnitData().height && wh.z == 0)
                wh = null;
        }
    }

    public Vector2 GetWorldSize()
    {
        // Scales by 0.01; a size of 100 by 50 gives 1 by 0.5.
        return size.ToVector2() * 0.01f;
    }

    public SpriteDrawMode sdm;

    [JsonIgnore]
    public string[] skill;

    [JsonIgnore]
    public string[] Skill
    {
        get
        {
            // Null means the unit uses its type's skill list.
            if (skill == null)
                return GetUnitData().skill;
            return skill;
        }
        set
        {
            bool isSame = true;//是否跟原有数据一样

            // Compared element by element and in order. With a type list of ["A", "B"], assigning
            // ["A", "B"] stores null, while ["B", "A"] is stored as given.
            if (value.Length != GetUnitData().skill.Length)
                isSame = false;
            else
            {
                for (int i = 0; i < value.Length; i++)
                {
                    if (value[i] != GetUnitData().skill[i])
                    {
                        isSame = false;
                        break;
                    }
                }
            }

            if (isSame)
            {
                skill = null;
            }
            else
            {
                skill = value;
            }
        }
    }

    public bool ContainsSkill(Type skillType)
    {
        // A type with no UnitData has no skills.
        if (GetUnitData() == null)
            return false;

        return GetUnitData().ContainsSkill(skillType);
    }

    /// <summary>
    /// True when the unit's box, centered on pos and sized by GetWorldSize, overlaps r at all,
    /// edges included. For example, a unit at (0, 0) with size (1, 1) spans -0.5 to 0.5, so a rect
    /// whose xMin is 0.5 still counts.
    /// </summary>
    public bool RectContains(Rect r)
    {
        Vector2 pos = this.pos.ToVector2();
        Vector2 size = GetWorldSize();

        float up = pos.y + size.y * 0.5f;
        float down = pos.y - size.y * 0.5f;
        float left = pos.x - size.x * 0.5f;
        float right = pos.x + size.x * 0.5f;

        if (up < r.yMin || down > r.yMax || left > r.xMax || right < r.xMin)
            return false;

        return true;
    }

    [JsonIgnore]
    public ObjectAttributesDataArray Oada
    {
        get
        {
            // Created on first read, so callers get an array even when oada was null.
            if (oada == null)
                oada = new ObjectAttributesDataArray();
            return oada;
        }
    }

    /// <summary>
    /// 保存时的事件
    /// </summary>
    public void OnSave()
    {
    }
    public delegate void D_OnSetPointer(object obj);
    public event D_OnSetPointer E_OnSetPointer;

    [JsonProperty(PropertyName = "po")]
    public VarData pointer;

    private object pointerObj;

    public void SetPointer(object obj)
    {
        // pointerObj is set even to null. A null clears the VarData and does not raise
        // E_OnSetPointer.
        pointerObj = obj;
        if (obj == null)
        {
            pointer = null;
        }
        else
        {
            if (pointer == null)
                pointer = new VarData();
            // The type is set before the value.
            pointer.SetType(obj.GetType());
            pointer.Set(obj);

            if (E_OnSetPointer != null)
                E_OnSetPointer(obj);
        }
    }

    public object GetPointer()
    {
        if (pointerObj == null || pointerObj.ToString() == "null")//反序列化后得到的一般都是字符串null
        {
            // The object is rebuilt from the VarData as a PlaceUnit and cached for later calls.
            if (pointer != null)
                pointerObj = pointer.Get(typeof(PlaceUnit));
        }
        return pointerObj;
    }

    public bool PointerComparison(object obj)
    {
        // Reference comparison against the resolved pointer.
        if (GetPointer() == obj)
            return true;
        return false;
    }

    public string GetPath()
    {
        // Falls back to "Sprite" when uda is missing or has no entry for this type.
        if (GameData.GetInstance().uda != null)
            if (GameData.GetInstance().uda.GetUnitData(type) != null)
                return GameData.GetInstance().uda.GetUnitData(type).path;

        return "Sprite";
    }

    [JsonIgnore]
    public ObjectAttributesDataArray sa;

    /// <summary>
    /// 作为单位使用的时候，属性的数据
    /// </summary>
    [JsonIgnore]
    public ObjectAttributesDataArray sadArray
    {
        get
        {
            // Created on first read, like Oada.
            if (sa == null)
                sa = new ObjectAttributesDataArray();
            return sa;
        }
    }
    [HideInInspector]
    public ObjectAttributesDataArray oada;

    public bool IsUseObjectAttributesDataArray()
    {
        // False when oada is null or holds no entries.
        if (oada == null || oada.oadArray.Length <= 0)
            return false;

        return true;
    }

    private UnitData ud;
    /// <summary>
    /// 获得数据
    /// </summary>
    public UnitData GetUnitData()
    {
        // A found UnitData is cached, and a null result is looked up again on the next call. A
        // later change to type does not refresh an entry already cached.
        if (ud == null)
            ud = GameData.GetInstance().uda.GetUnitData(type);

        return ud;
    }

    /// <summary>
    /// 获得所有的技能数组数据
    /// </summary>
    /// <returns></returns>
    public SkillData[] GetAllSkill()
    {
        List<SkillData> list = new List<SkillData>();

        // Uses the unit's own skills or, if none are stored, the type's. Ids missing from sda are
        // skipped, so the result can be shorter than Skill.
        for (int i = 0; i < Skill.Length; i++)
        {
            SkillData skillData = GameData.GetInstance().sda.GetSkillData(Skill[i]);
            if (skillData != null)
                list.Add(skillData);
        }

        return list.ToArray();
    }

    public void Init()
    {
        // Only isCreateEnd is reset.
        isCreateEnd = false;
    }
}
