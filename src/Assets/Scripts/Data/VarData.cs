/*
 * Holds one editable variable for a function/trigger editor: a name, a type name string, and a
 * value kept either as plain text in `value` or as one of several structured payloads (fd, fda,
 * var, vars, sads, obj) saved under short JSON keys. Set(object) turns a runtime object into that
 * stored form, choosing a payload or an ID or comma-separated string by the object's runtime type.
 * GetValue goes the other way: it dispatches on the type name to parse numbers and vectors or look
 * up units, skills, items and triggers, and fills valueText for display as it goes. Get caches the
 * result in valueObject, drops it when the declared type changes or a scene has loaded since, and
 * runs a stored FunctionData in game scenes. The parameterless Set opens an editor panel whose
 * result returns through SetEnd, which clears the cache and fires both registered callbacks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// 变量数据
/// </summary>
public class VarData
{
    
    /// <summary>
    /// 名字
    /// </summary>
    [JsonProperty(PropertyName = "n")]
    public string name;
    /// <summary>
    /// 变量类型
    /// </summary>
    [JsonProperty(PropertyName = "t")]
    public string type;
    /// <summary>
    /// 变量类型
    /// </summary>
    private Type type_;
    /// <summary>
    /// 具体变量值,用逗号分隔
    /// </summary>
    [JsonProperty(PropertyName = "v")]
    public string value;
    /// <summary>
    /// 具体变量值2,用逗号分隔
    /// </summary>
    private string value_;
    /// <summary>
    /// 返回值为变量的函数
    /// </summary>
    [JsonProperty(PropertyName = "f")]
    public FunctionData fd;
    /// <summary>
    /// 返回值为变量的函数组
    /// </summary>
    [JsonProperty(PropertyName = "fs")]
    public FunctionDataArray fda;
    /// <summary>
    /// 变量
    /// </summary>
    [JsonProperty(PropertyName = "var")]
    public VarData var;
    /// <summary>
    /// 变量组
    /// </summary>
    public VarData[] vars;
    /// <summary>
    /// 技能关联数组
    /// </summary>
    public SkillAssociationData[] sads;
    /// <summary>
    /// 对象
    /// </summary>
    [JsonIgnore]
    private object obj_;
    /// <summary>
    /// 是否为常量
    /// </summary>
    [JsonIgnore]
    public bool isConst;
    /// <summary>
    /// 设置的类型
    /// </summary>
    [JsonIgnore]
    public Type setType;
    /// <summary>
    /// 使用设置的类型
    /// </summary>
    private bool useSetType;
    /// <summary>
    /// 回调函数
    /// </summary>
    private Data.D_Void Callback;
    /// <summary>
    /// 回调函数，带有变量数据
    /// </summary>
    private D_VarData Callback_VarData;
    /// <summary>
    /// 为调用方法
    /// </summary>
    private bool isRunFunction;
    /// <summary>
    /// 加载场景次数
    /// </summary>
    private int loadSceneCount;
    /// <summary>
    /// 默认值字典
    /// </summary>
    private static Dictionary<Type, object> defaultValueDic;

    /// <summary>
    /// 获取或者设置具体变量值
    /// </summary>
    [JsonIgnore]
    public string Value
    {
        // When the plain `value` field is null, the text is rebuilt as JSON from the first
        // non-null payload in the order fd, fda, var, vars, sads, obj. If `value` and every
        // payload are null, value_ is left as it was and that earlier text is returned.
        get
        {
            if (value == null)
            {
                if (fd != null)
                {
                    value_ = XJson.ToJson(fd);
                }
                else if (fda != null)
                {
                    value_ = XJson.ToJson(fda);
                }
                else if (var != null)
                {
                    value_ = XJson.ToJson(var);
                }
                else if (vars != null)
                {
                    value_ = XJson.ToJson(vars);
                }
                else if (sads != null)
                {
                    value_ = XJson.ToJson(sads);
                }
                else if (obj != null)
                {
                    value_ = XJson.ToJson(obj);
                }
            }
            else
            {
                // Mirrors the plain string into value_, so getter and setter share one backing
                // store.
                value_ = value;
            }
            return value_;
        }
        // The plain string is written to the serialized `value` field only when no payload exists.
        // With a payload present, `value` is nulled so that only the payload is saved. Example:
        // OnSetFunctionArrayEnd assigns fda and then Value = JSON, which leaves `value` null, so
        // the data is saved only under "fs". The getter regenerates the same JSON on read.
        set
        {
            value_ = value;
            if (fd == null && fda == null && var == null & vars == null && sads == null && obj == null)
            {
                this.value = value_;
            }
            else
            {
                this.value = null;
            }
            // Any text change drops the cached object, so the next Get runs GetValue on the new
            // text.
            this.valueObject = null;
        }
    }

    


    /// <summary>
    /// 保存的对象
    /// </summary>
    public object obj
    {
        get { return obj_; }
        set {
            // JSON deserialization of an object-typed member yields a JObject. It is converted
            // into the CLR type resolved by GetType(), with Color read as ColorData. This relies
            // on `type` already holding the right name when this setter runs.
            if (value is Newtonsoft.Json.Linq.JObject)
            {
                Type newType = GetType();
                if (newType == typeof(Color))
                {
                    newType = typeof(ColorData);
                }
                obj_ = XJson.ToObject(newType, value.ToString());
            }
            else
            {
                obj_ = value;
            }
        }
    }


    /// <summary>
    /// 设置回调函数
    /// </summary>
    /// <param name="Callback"></param>
    public void SetCallback(Data.D_Void Callback)
    {
        // Invoked last by SetEnd(), after the VarData callback.
        this.Callback = Callback;
    }

    /// <summary>
    /// 设置回调函数，带有变量数据
    /// </summary>
    /// <param name="Callback"></param>

    public void SetCallback_VarData(D_VarData Callback)
    {
        // Receives this instance and runs before the plain callback in SetEnd().
        this.Callback_VarData = Callback;
    }
    


    /// <summary>
    /// 设置值对象
    /// </summary>
    /// <param name="obj"></param>
    public void SetValueObject(object obj)
    {
        // Writes straight into the cache. Get keeps the object only while its runtime type equals
        // GetType() and no scene has loaded since the cache was filled.
        valueObject = obj;
    }

    /// <summary>
    /// 获取值对象
    /// </summary>
    /// <returns></returns>
    public object GetValueObject()
    {
        return valueObject;
    }
    /// <summary>
    /// 获取名字文本
    /// </summary>
    /// <returns></returns>
    public string GetNameText()
    {
        // Name and type are language keys translated through Language.Get.
        return Language.Get(name);
    }
    /// <summary>
    /// 获取类型文本
    /// </summary>
    /// <returns></returns>
    public string GetTypeText()
    {
        return Language.Get(type);
    }
    /// <summary>
    /// 获取值文本
    /// </summary>
    /// <returns></returns>
    public string GetValueText(bool useSetType = false)
    {
        // Keeps the text from before Get, which may set valueText through GetValue. If the text
        // did not change and the result is an ObjectData, that object's name is shown. Fallback
        // order is valueText, then the raw Value, then the literal "Null".
        string valueText2 = valueText;
        object obj = Get(useSetType);
        if (valueText2 == valueText && obj is ObjectData)
        {
            valueText = ((ObjectData)obj).name;
        }
        if (valueText != null)
        {
            return valueText;
        }
        else if (Value != null)
        {
            return Value;
        }
        return "Null";
    }
    /// <summary>
    /// 获取文本
    /// </summary>
    /// <returns></returns>
    public string GetText(bool useName = true)
    {
        if (useName)
        {
            // Example: a name text "Speed" and a value text "5" give "[Speed] - 5", and without
            // the name " 5 ".
            return "[" + GetNameText() + "] - " + GetValueText();
        }
        return " " + GetValueText() + " ";
    }
    /// <summary>
    /// 是否为空数据
    /// </summary>
    /// <returns></returns>
    public bool IsNullValue()
    {
        // Reads through the Value getter, so a variable holding only a payload is not empty,
        // because its JSON is produced.
        if (Value == null || Value == string.Empty)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// 是函数
    /// </summary>
    /// <returns></returns>
    public bool IsFunction()
    {
        // Matches FunctionDataArray and its direct subclasses only, because just one BaseType
        // level is checked.
        if (GetType() == typeof(FunctionDataArray) || GetType().BaseType == typeof(FunctionDataArray))
        {
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// 获取类型
    /// </summary>
    /// <returns></returns>
    public Type GetType()
    {
        // This method hides object.GetType(), so unqualified calls inside the class return the
        // variable's declared type, not VarData. Resolution order: setType when useSetType was
        // turned on by Get(true) or Set(); then the cached type_ if it still matches the type
        // string by full or short name; otherwise a fresh lookup through Tool.GetTypeByString,
        // which is cached.
        if (useSetType&&setType!=null)
        {
            return setType;
        }
        if (type_ != null)
        {
            // Rechecking against the string catches changes made by SetType or by deserialization
            // since type_ was cached.
            if (type_.ToString() == type||type_.Name==type)
            {
                return type_;
            }
        }
        type_ = Tool.GetTypeByString(type);
        return type_;
    }
    /// <summary>
    /// 对象转换为值
    /// </summary>
    /// <returns></returns>
    public void ObjectToValue(object obj)
    {
        // Null is ignored. Only the listed primitive-like types and PlaceUnit are converted; any
        // other object leaves Value unchanged.
        if(obj == null)
        {
            return;
        }
        if (obj.GetType() == typeof(int) || obj.GetType() == typeof(float) || obj.GetType() == typeof(double) || obj.GetType() == typeof(bool)
        || obj.GetType() == typeof(string) || obj.GetType() == typeof(KeyCode))
        {
            Value = obj.ToString();
        }
        else if (obj.GetType() == typeof(PlaceUnit))
        {
            // A placed unit is stored by its placed-unit ID, the same form Set(object) writes.
            Value = ((PlaceUnit)obj).pud.ID;
        }
    }
    /// <summary>
    /// 设置默认值
    /// </summary>
    public void SetDefaultValue()
    {
        // Lookup order is the default table, then EnumValue subclasses, then zero vectors. Other
        // types keep their current text. Example: a float variable gets "0" from the boxed int 0
        // in the table, and a bool gets "True", which bool.Parse accepts later.
        if (GetType() == null)
        {
            return;
        }
        if (defaultValueDic.ContainsKey(GetType()))
        {
            ObjectToValue(defaultValueDic[GetType()]);
        }
        else if (GetType().BaseType == typeof(EnumValue))
        {
            // For EnumValue subclasses the default is whatever a freshly constructed instance
            // carries in its value field.
            ObjectToValue(((EnumValue)Activator.CreateInstance(GetType())).value);
        }
        else if (GetType() == typeof(Vector2) || GetType() == typeof(Vector3))
        {
            if (GetType() == typeof(Vector2))
            {
                // Vectors are kept as comma-separated components, matching the Split(',') in
                // GetValue.
                Value = "0,0";
            }
            else
            {
                Value = "0,0,0";
            }
        }
    }
    
    /// <summary>
    /// 设置为空值
    /// </summary>
    public void SetToNull()
    {
        // Assigning Value while payloads still exist leaves `value` null and clears valueObject
        // through the setter. Then each payload is dropped. The type string and the callbacks are
        // kept.
        Value = null;
        valueText = null;
        fd = null;
        fda = null;
        var = null;
        vars = null;
        sads = null;
        obj = null;
    }
    /// <summary>
    /// 数值比较
    /// </summary>
    /// <returns></returns>
    public bool ValueComparison(VarData vd)
    {
        // Stops at the first match: equal Value text, then fd compared with ==, then fda compared
        // with ==. Payload contents are not compared field by field.
        if (Value == vd.Value)
        {
            return true;
        }
        else if (fd == vd.fd)
        {
            return true;
        }
        else if (fda == vd.fda)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// 复制
    /// </summary>
    /// <param name="var"></param>
    public void Copy(VarData var)
    {
        // Clears this instance, takes the source's resolved type, and then copies only the first
        // non-null payload in priority order. The copy round-trips the source's Value JSON through
        // XJson, so the two instances do not share payload objects.
        SetToNull();

        // SetType records a PlaceUnit type as Unit. GetType on the source returns its setType if
        // that source last ran with useSetType on.
        SetType(var.GetType());
        if (var.fd != null)
        {
            fd = XJson.ToObject<FunctionData>(var.Value);
        }
        else if(var.fda != null)
        {
            fda = XJson.ToObject<FunctionDataArray>(var.Value);
        }
        else if (var.var != null)
        {
            this.var = XJson.ToObject<VarData>(var.Value);
        }
        else if (var.vars != null)
        {
            vars = XJson.ToObject<VarData[]>(var.Value);
        }
        else if (var.sads != null)
        {
            sads = XJson.ToObject<SkillAssociationData[]>(var.Value);
        }
        else if(var.obj != null)
        {
            obj = XJson.ToObject(var.GetType(), var.Value);
        }
        // With a payload copied, the setter keeps `value` null; otherwise this copies the plain
        // text.
        Value = var.Value;
    }
    /// <summary>
    /// 设置
    /// </summary>
    public void Set(string name, Type type, object value)
    {
        this.name = name;
        // The full type name is stored. Because `type` is now set, Set(object) will not replace it
        // with the value's runtime type.
        this.type = type.ToString();
        Set(value);
    }

    /// <summary>
    /// 获取值
    /// </summary>
    /// <returns></returns>
    public object GetValue(Type t = null)
    {
        // Resolution order: a stored function first, then the vars array, then obj, and only then
        // parsing of the text by type name. Most branches also set valueText, which GetValueText
        // reads. Any exception is logged and yields null. Parameter t overrides the type name only
        // for the name-compared branches; branches that call GetType() still use the resolved
        // type.
        try
        {
            FunctionData ifd = GetFunctionData();
            if (ifd != null)
            {
                // Returns the FunctionData itself. isRunFunction tells Get to execute it instead
                // of handing it out.
                valueText = ifd.GetValueText(false, true);

                isRunFunction = true;
                return ifd;
            }
            else if(vars!=null&&GetType().IsArray)
            {
                // Each element is given the array's element type for its own Get and then reset to
                // null, as OnSetArrayEnd stores it. Example: an Int32[] variable with element
                // texts "3" and "4" yields int[]{3,4} and the valueText "[3] , [4]".
                Array objs = Array.CreateInstance(GetType().GetElementType(), vars.Length);
                valueText = string.Empty;
                for (int i = 0; i < vars.Length; i++)
                {
                    vars[i].SetType(GetType().GetElementType());
                    objs.SetValue(vars[i].Get(),i);
                    valueText += "[" + vars[i].GetValueText() + "]";
                    vars[i].SetType(null);
                    if(i<vars.Length-1)
                    {
                        valueText += " , ";
                    }
                }
                return objs;
            }
            else if (obj != null)
            {
                if(obj is GameResourceData)
                {
                    GameResourceData gameResourceData = (GameResourceData)obj;
                    valueText = gameResourceData.name;
                    if (valueText == null)
                    {
                        valueText = "Null";
                    }
                }
                else if(obj is ColorData)
                {
                    ColorData cd = (ColorData)obj;
                    // A ColorData is shown as "r , g , b , a". It is converted to a UnityEngine
                    // Color only when the declared type is Color; otherwise the ColorData itself
                    // is returned.
                    valueText = cd.r + " , " + cd.g + " , " + cd.b + " , " + cd.a;
                    if(GetType() == typeof(Color))
                    {
                        return cd.ToColor();
                    }
                }
                else
                {
                    valueText = obj.ToString();
                }
                return obj;
            }
            // This local shadows the field. Comparisons use Type.ToString full names such as
            // "System.Int32".
            string type = this.type;
            if (t != null)
            {
                type = t.ToString();
            }
            valueText = Value;
            // For numbers and bools, null text returns a default. Malformed text makes Parse
            // throw, and the catch turns that into a logged null.
            if (type == typeof(Int32).ToString())
            {
                if (Value == null)
                {
                    return 0;
                }
                return Int32.Parse(Value);
            }
            else if (type == typeof(Double).ToString())
            {
                if (Value == null)
                {
                    return 0;
                }
                return float.Parse(Value);
            }
            else if (type == typeof(float).ToString())
            {
                if (Value == null)
                {
                    return 0;
                }
                return float.Parse(Value);
            }
            else if (type == typeof(String).ToString())
            {
                if (Value == null)
                {
                    return string.Empty;
                }
                return Value;
            }
            else if (type == typeof(Boolean).ToString())
            {
                if (Value == null)
                {
                    return false;
                }
                return bool.Parse(Value);
            }
            else if (type == typeof(Vector2).ToString())
            {
                // Empty text gives zero. Set always writes three components, so Vector2(1.5, 2) is
                // stored as "1.5,2,0" and read back from the first two parts only.
                if (IsNullValue())
                {
                    valueText = "(x:" + 0 + ", y:" + 0 +")";
                    return Vector2.zero;
                }
                string[] ss = Value.Split(',');
                valueText = "(x:" + ss[0] + ", y:" + ss[1] + ")";
                return new Vector2(float.Parse(ss[0], CultureInfo.InvariantCulture), float.Parse(ss[1], CultureInfo.InvariantCulture));
            }
            else if (type == typeof(Vector3).ToString())
            {
                if (IsNullValue())
                {
                    valueText = "(x:" + 0 + ", y:" + 0 + ", z:" + 0 +")";
                    return Vector3.zero;
                }
                string[] ss = Value.Split(',');
                valueText = "(x:" + ss[0] + ", y:" + ss[1] + ", z:" + ss[2] + ")";
                return new Vector3(float.Parse(ss[0], CultureInfo.InvariantCulture), float.Parse(ss[1], CultureInfo.InvariantCulture), float.Parse(ss[2], CultureInfo.InvariantCulture));
            }
            else if (type == typeof(VectorData).ToString())
            {
                if (IsNullValue())
                {
                    valueText = "(x:" + 0 + ", y:" + 0 + ", z:" + 0 + ")";
                    return new VectorData(0, 0, 0);
                }
                string[] ss = Value.Split(',');
                // Three or more parts build a 3D VectorData, and two parts use the two-argument
                // constructor. With fewer than two parts, the index throws and the catch returns
                // null.
                if(ss.Length >2)
                {
                    valueText = "(x:" + ss[0] + ", y:" + ss[1] + ", z:" + ss[2] + ")";
                    return new VectorData(float.Parse(ss[0], CultureInfo.InvariantCulture), float.Parse(ss[1], CultureInfo.InvariantCulture), float.Parse(ss[2], CultureInfo.InvariantCulture));
                }
                else
                {
                    valueText = "(x:" + ss[0] + ", y:" + ss[1] + ")";
                    return new VectorData(float.Parse(ss[0], CultureInfo.InvariantCulture), float.Parse(ss[1], CultureInfo.InvariantCulture));
                }
            }
            else if (type == typeof(Sprite).ToString())
            {
                // The text is a sprite path, the same form SpriteManager.GetPath produces in
                // Set(object).
                return SpriteManager.GetSprite(Value);
            }
            else if (type == typeof(AudioClip).ToString())
            {
                // Uses the serialized `value` field for the ID. When no audio data matches,
                // control falls through to the final null.
                AudioData ad = GameData.GetInstance().auda.GetData<AudioData>(value);
                if (ad != null)
                {
                    valueText = ad.name;
                    return ad.GetAudioClip();
                }
            }
            else if (type == typeof(PlaceUnit).ToString())
            {
                // This local shadows the field. The display text is "unit name[ID]", and an ID
                // that no longer resolves is marked with the data-lost text.
                PlaceUnit value = null;
                if (Value == null)
                {
                    valueText = "Null";
                }
                else
                {
                    value = PlaceUnitManager.GetPlaceUnit(Value);
                    if (value == null)
                    {
                        valueText = "Null(数据丢失)";
                    }
                    else
                    {
                        valueText = value.UD.name + "[" + value.pud.ID + "]";
                    }
                }
                return value;
            }
            else if (type == typeof(Unit).ToString() || typeof(Skill).IsAssignableFrom(GetType()))
            {
                if (Scene.IsEditorScene)
                {
                    PlaceUnit pu = null;
                    if (Value == null)
                    {
                        valueText = "Null";
                    }
                    else
                    {
                        pu = PlaceUnitManager.GetPlaceUnit(Value);
                        if (pu == null)
                        {
                            valueText = "Null(数据丢失)";
                        }
                        else
                        {
                            valueText = pu.UD.name + "[" + pu.pud.ID + "]";
                        }
                    }
                    if (pu != null)
                    {
                        return pu.GetUnit();
                    }
                    return null;
                }
                else
                {
                    if (Value == null)
                    {
                        return null;
                    }
                    // If the unit is missing for a skill type, neither return runs and control
                    // reaches the final null.
                    Unit unit = UnitManager.GetInstance().GetUnit(Value);
                    if (type == typeof(Unit).ToString())
                    {
                        return unit;
                    }
                    else if (unit != null)
                    {
                        return unit.GetSkill(GetType());
                    }
                }
            }
            else if (type == typeof(SkillData[]).ToString())
            {
                if (Value == null || Value == string.Empty)
                {
                    return null;
                }
                // Each ID from Tool.StringToStringArray is resolved separately, and their names
                // are joined with commas into valueText.
                string[] ss = Tool.StringToStringArray(Value);
                SkillData[] sds = new SkillData[ss.Length];
                for (int i = 0; i < ss.Length; i++)
                {
                    sds[i] = GameData.GetInstance().sda.GetSkillData(ss[i]);
                    if (i == 0)
                    {
                        valueText = sds[i].name;
                    }
                    else
                    {
                        valueText += "," + sds[i].name;
                    }
                }

                return sds;
            }
            else if (type == typeof(UnitData).ToString())
            {
                if (Value == null)
                {
                    return null;
                }
                UnitData ud = GameData.GetInstance().uda.GetUnitData(Value);
                if (ud == null)
                {
                    valueText = "Null";
                }
                else
                {
                    valueText = ud.name;
                }

                return ud;
            }
            else if (type == typeof(GameBackgroundData).ToString())
            {
                if (Value == null)
                {
                    return null;
                }
                GameBackgroundData gbd = GameData.GetInstance().gbda.GetGameBackgroundData(Value);
                if (gbd == null)
                {
                    valueText = "Null";
                }
                else
                {
                    valueText = gbd.name;
                }

                return gbd;
            }
            else if (type == typeof(Skill).ToString())
            {
                if (Value == null)
                {
                    return null;
                }
                if (Scene.IsGameScene)
                {
                    Debug.Log("该功能不可用");
                    return SkillManager.CreateSkillAndObjectAttributesDataArray(value);
                }
                else
                {
                    SkillData sd = GameData.GetInstance().sda.GetSkillData(value);
                    valueText = sd.name;
                }

                return null;
            }
            else if (type == typeof(SkillData).ToString())
            {
                if (Value == null)
                {
                    return null;
                }
                SkillData sd = GameData.GetInstance().sda.GetSkillData(value);
                if (sd != null)
                {
                    valueText = sd.name;
                }
                else
                {
                    valueText = "Null(数据丢失)";
                }
                return sd;
            }

            else if (type == typeof(AnimationData).ToString())
            {
                if (Value == null)
                {
                    return null;
                }
                AnimationData ad = GameData.GetInstance().ada.GetAnimationData(value);
                if (ad != null)
                {
                    valueText = ad.name;
                }
                else
                {
                    valueText = "Null(数据丢失)";
                }
                return ad;
            }

            else if (type == typeof(ItemData).ToString())
            {
                if (Value == null)
                {
                    return null;
                }
                ItemData id = GameData.GetInstance().ida.GetItemData(value);
                if (id != null)
                {
                    valueText = id.name;
                }
                else
                {
                    valueText = "Null(数据丢失)";
                }
                return id;
            }
            else if (type == typeof(Level).ToString())
            {
                if (Value == null)
                {
                    return null;
                }
                Level id = LevelManager.GetLevel(value);
                if (id)
                {
                    valueText = id.ld.name;
                }
                else
                {
                    valueText = "Null(数据丢失)";
                }
                return id;
            }
            else if (type == typeof(SkillAssociationData[]).ToString())
            {
                if (sads == null)
                {
                    return null;
                }
                valueText = string.Empty;

                for (int i = 0; i < sads.Length; i++)
                {
                    // Entries without SD are skipped. Entries with oada set are wrapped in a red
                    // rich-text color tag.
                    if (sads[i].SD != null)
                    {
                        string text;
                        if (i == 0)
                        {
                            text = sads[i].SD.name;
                        }
                        else
                        {
                            text = "," + sads[i].SD.name;
                        }
                        if (sads[i].oada != null)
                        {
                            text = "<color=red>" + text + "</color>";
                        }
                        valueText += text;
                    }
                }
                return sads;
            }

            else if (type == typeof(FunctionData).ToString())
            {
                Debug.LogError("使用了废弃的代码段");
            }
            else if (GetType() == typeof(FunctionDataArray)|| GetType().BaseType == typeof(FunctionDataArray)|| GetType() == typeof(TriggerData))
            {
                if (fda == null && Value != null)
                {
                    TriggerData td = GameData.GetInstance().tda.GetData<TriggerData>(Value);
                    if (td != null)
                    {
                        valueText = td.name;
                        if (GetType() == typeof(TriggerData))
                        {
                            return td;
                        }
                        else if (GetType() == typeof(EventDataArray))
                        {
                            return td.eventData;
                        }
                        else if (GetType() == typeof(ConditionDataArray))
                        {
                            return td.conditionData;
                        }
                        else if (GetType() == typeof(ActionDataArray))
                        {
                            return td.actionData;
                        }
                        return td.actionData;
                    }
                }
                // A TriggerData variable whose ID did not resolve returns null here instead of
                // using fda.
                if(GetType() == typeof(TriggerData))
                {
                    return null;
                }
                if (fda != null)
                    valueText = fda.name;

                if (GetType() == typeof(EventDataArray))
                {
                    if (fda == null)
                    {
                        return null;
                    }
                    return fda.ToEventDataArray();
                }
                else if (GetType() == typeof(ConditionDataArray))
                {
                    if (fda == null)
                    {
                        return null;
                    }
                    return fda.ToConditionDataArray();
                }
                else if (GetType() == typeof(ActionDataArray))
                {
                    if (fda == null)
                    {
                        return null;
                    }
                    return fda.ToActionDataArray();
                }

                if (fda == null)
                {
                    return null;
                }
                return fda;
            }
            
            else if (GetType()!=null&&GetType().BaseType == typeof(EnumValue))
            {
                // A new EnumValue instance carries the raw text unchecked.
                EnumValue ev = (EnumValue)Activator.CreateInstance(GetType());
                ev.value = Value;
                return ev;
            }
            else if (GetType().BaseType == typeof(Enum))
            {

                object obj = null;
                // An unknown name makes Enum.Parse throw, which ends in a logged null.
                if (Value != null && Value != string.Empty)
                {
                    obj = Enum.Parse(GetType(), Value);
                }
                else
                {
                    // Empty text becomes the member with underlying value 0, written back into
                    // Value. That write also clears the cache.
                    obj = Enum.ToObject(GetType(), 0);
                    Value = obj.ToString();
                }
                if (obj != null)
                {
                    // The display text comes from the member's InfoAttribute when it has one.
                    InfoAttribute ia = Tool.GetInfoAttribute(obj, obj.ToString());
                    if (ia != null)
                    {
                        valueText = ia.Name;
                    }
                }
                return obj;
            }
            else if (type == typeof(VariableName).ToString())
            {
                return new VariableName() { value = Value };
            }
            else if (type == typeof(VarData).ToString())
            {
                if (var == null)
                {
                    return null;
                }
                valueText = var.GetValueText();
                return var;
            }
            else if (type == typeof(KeyCode).ToString())
            {
                valueText = Value;
                // "Any" maps to AnyKey. Otherwise KeyCode names are scanned in order, and an
                // unmatched name gives None.
                if (Value == "Any")
                {
                    return KeyCode.AnyKey;
                }
                foreach (KeyCode kc in Enum.GetValues(typeof(KeyCode)))
                {
                    if (Value == kc.ToString())
                    {
                        return kc;
                    }
                }
                return KeyCode.None;
            }
        }
        catch (Exception e)
        {
            Debug.LogError("获得变量数据失败！\n类型：" + type + "\n值：" + Value + "\n错误：" + e);
            return null;
        }
        // Reached by branches that return nothing, such as a missing audio clip, and by type names
        // that match no branch.
        return null;
    }

    /// <summary>
    /// 返回函数数据
    /// </summary>
    /// <returns></returns>
    public FunctionData GetFunctionData()
    {
        return fd;
    }
    /// <summary>
    /// 值对象
    /// </summary>
    private object valueObject;
    /// <summary>
    /// 值文本
    /// </summary>
    private string valueText;

    /// <summary>
    /// 获取值
    /// </summary>
    /// <returns></returns>
    public object Get(Type type)
    {
        // A cached object is dropped when its runtime type differs from the declared type. A
        // stored FunctionData always differs, so GetValue runs again on every call and sets
        // isRunFunction again.
        if (valueObject != null)
        {
            if (valueObject.GetType() != GetType())
            {
                valueObject = null;
            }
        }
        // The cache is refreshed when it is empty, when it prints as "null", or when a scene has
        // loaded since it was filled. loadSceneCount is updated only for non-null results, so a
        // null result is looked up again on each call.
        if (valueObject == null || valueObject.ToString() == "null" || Scene.LoadSceneCount != loadSceneCount)
        {
            valueObject = GetValue(type);
            if (valueObject != null)
            {
                loadSceneCount = Scene.LoadSceneCount;
            }
        }
        // A stored function runs on every Get, but only in game scenes; elsewhere the result is
        // null. When it returns a Unit and the declared type is a Skill type, that unit's matching
        // skill is returned.
        if (valueObject != null && valueObject.GetType() == typeof(FunctionData) && isRunFunction)
        {
            if (Scene.IsGameScene)
            {
                object value = ((FunctionData)valueObject).Run();

                if (value is Unit && typeof(Skill).IsAssignableFrom(GetType()))
                {
                    return ((Unit)value).GetSkill(GetType());
                }
                else
                {
                    return value;
                }
            }
            return null;
        }

        return valueObject;
    }

    /// <summary>
    /// 获取值
    /// </summary>
    /// <returns></returns>
    public object Get(bool useSetType = false)
    {
        // The flag stays on this instance and changes later GetType calls until the next Get(bool)
        // or Set().
        this.useSetType = useSetType;
        return Get(GetType());
    }
    /// <summary>
    /// 设置函数数据结束
    /// </summary>
    private void OnSetFunctionEnd(FunctionData fd)
    {
        // fd is assigned before SetEnd so the Value setter sees a payload and keeps `value` null;
        // the data is saved only under "f".
        valueText = fd.name;
        this.fd = fd;
        SetEnd(XJson.ToJson(fd));
    }
    /// <summary>
    /// 设置组
    /// </summary>
    /// <returns></returns>
    public void OnSetArrayEnd(Array a)
    {
        // Each element is wrapped in its own VarData with its type cleared. GetValue supplies the
        // element type again at read time.
        VarData[] vds = new VarData[a.Length];
        for (int i = 0; i < a.Length; i++)
        {
            VarData vd = new VarData();
            vd.Set(a.GetValue(i));
            vd.SetType(null);
            vds[i] = vd;
        }
        OnSetArrayEnd(vds);
    }
    /// <summary>
    /// 设置组
    /// </summary>
    /// <returns></returns>
    public void OnSetArrayEnd(VarData[] vds)
    {
        for (int i = 0; i < vds.Length; i++)
        {
            // Element type strings are removed so stored elements carry no "t" of their own.
            vds[i].type = null;
        }
        vars = vds;
        // vars is assigned before Value, so the setter nulls the plain field and the array is
        // saved under vars.
        Value = XJson.ToJson(vds);
    }
    /// <summary>
    /// 设置技能关联数组结束
    /// </summary>
    /// <param name="sads"></param>
    public void OnSetSkillAssociationDataArrayEnd(SkillAssociationData[] sads)
    {
        this.sads = sads;
        Value = XJson.ToJson(sads);
    }

    /// <summary>
    /// 设置函数组结束
    /// </summary>
    /// <param name="fdArray"></param>
    public void OnSetFunctionArrayEnd(FunctionDataArray fdArray)
    {
        fda = fdArray;
        Value = XJson.ToJson(fdArray);
    }
    /// <summary>
    /// 设置对象结束
    /// </summary>
    /// <param name="obj"></param>
    public void OnSetObjectEnd(object obj)
    {
        this.obj = obj;
        Value = XJson.ToJson(obj);
    }

    /// <summary>
    /// 设置关键帧变量数据完成
    /// </summary>
    /// <param name="vd"></param>
    public void OnSetVarDataEnd(VarData vd)
    {
        Debug.Log("SetVarEnd");
        // Used as the callback of the nested VarData editor opened in Set().
        var = vd;
        SetEnd(XJson.ToJson(vd));
    }
    /// <summary>
    /// 选择放置的单位结束
    /// </summary>
    /// <param name="pu"></param>
    private void OnSelectPlaceUnit(PlaceUnit pu)
    {
        Debug.Log(pu);
        // The chosen unit is only logged. The stored text is "&" followed by the JSON of a
        // FunctionData that wraps FunctionManager.GetPlayerUnit.
        SetEnd("&" + XJson.ToJson(new FunctionData(typeof(FunctionManager).GetMethod("GetPlayerUnit"))));
    }
    /// <summary>
    /// 设置 结束
    /// </summary>
    public void SetEnd(object value)
    {
        // This is the completion target given to UI_VarSetPanel. It clears every payload, converts
        // the value through Set(object), and then notifies. Inside this class a string argument
        // binds to the private SetEnd(string) overload instead, which assigns Value directly.
        Debug.Log("SetEnd - " + value);
        SetToNull();
        Set(value);
        SetEnd();
    }
    /// <summary>
    /// 设置结束
    /// </summary>
    /// <param name="value"></param>
    private void SetEnd(string value)
    {
        Debug.Log("-----------");
        Value = value;
        SetEnd();
    }
    /// <summary>
    /// 设置结束
    /// </summary>
    private void SetEnd()
    {
        // Clearing the cache and the run flag makes the next Get re-evaluate. The VarData callback
        // fires before the plain callback.
        valueObject = null;
        isRunFunction = false;
        if (Callback_VarData != null)
        {
            Callback_VarData(this);
        }
        if (Callback != null)
        {
            Callback();
        }
    }
    /// <summary>
    /// 设置
    /// </summary>
    public void SetType(Type type)
    {
        // Null clears both the type string and the cached type. Setting a non-null type leaves
        // type_ in place; GetType revalidates it by name.
        if (type == null)
        {
            this.type = null;
            this.type_ = null;
            return;
        }
        if (type == typeof(PlaceUnit))
        {
            // Placed units are recorded as Unit-typed, matching the ID that Set(object) stores for
            // a PlaceUnit.
            type = typeof(Unit);
        }
        this.type = type.ToString();
    }
    /// <summary>
    /// 设置数据
    /// </summary>
    /// <param name="value"></param>
    public void Set(object value)
    {
        // Null only clears the text through Value; payloads are untouched. The type is inferred
        // from the value only when no type name is set.
        if (value == null)
        {
            Value = null;
            return;
        }
        if (type == null || type == string.Empty)
        {
            SetType(value.GetType());
        }

        // The first matching branch wins. VarData[] is tested before the general Array case so it
        // is stored as is and not wrapped again.
        if (value is FunctionDataArray)
        {
            OnSetFunctionArrayEnd((FunctionDataArray)value);
        }
        else if (value is FunctionData)
        {
            OnSetFunctionEnd((FunctionData)value);
        }
        
        else if (value is SkillAssociationData[])
        {
            OnSetSkillAssociationDataArrayEnd((SkillAssociationData[])value);
        }
        else if (value is Vector2 || value is Vector3 || value is VectorData)
        {
            Vector3 v3;
            if (value is Vector2)
            {
                v3 = (Vector2)value;
            }
            else if (value is Vector3)
            {
                v3 = (Vector3)value;
            }
            else
            {
                v3 = ((VectorData)value).ToVector3();
            }
            // Always three components in invariant culture. Example: Vector3(1, 2.5, -3) becomes
            // "1,2.5,-3".
            Value = v3.x.ToString(CultureInfo.InvariantCulture) + "," + v3.y.ToString(CultureInfo.InvariantCulture) + "," + v3.z.ToString(CultureInfo.InvariantCulture);
        }
        else if (value is PlaceUnit)
        {
            // Scene objects and data records are stored by their ID, which GetValue uses again for
            // lookup.
            Value = ((PlaceUnit)value).pud.ID;
        }
        else if (value is Unit)
        {
            Value = ((Unit)value).ID;
        }
        else if (value is Level)
        {
            Value = ((Level)value).ld.id;
        }
        else if (value is ObjectData)
        {
            Value = ((ObjectData)value).id;
        }
        else if (value is Sprite)
        {
            Value = SpriteManager.GetPath((Sprite)value);
        }
        else if (value is VarData[])
        {
            OnSetArrayEnd((VarData[])value);

        }
        else if (value is Array)
        {
            OnSetArrayEnd((Array)value);
        }
        else if (value is GameResourceData||value is Color || value is ColorData)
        {
            OnSetObjectEnd(value);
        }
        else
        {
            // Anything else is stored as its ToString text, which is how numbers, bools, strings
            // and enums are kept.
            Value = value.ToString();
        }
    }
    /// <summary>
    /// 设置
    /// </summary>
    public void Set()
    {
        // Opens editing UI with useSetType turned on, so setType decides which editor is used.
        useSetType = true;
        string type = this.type;
        if (setType != null)
        {
            type = setType.ToString();
        }
        if (type == typeof(VarData).ToString())
        {
            // A VarData-typed variable is edited through a nested VarData. It is typed from the
            // function editor's chosen variable type, filled from the current inner var, edited
            // recursively, and its result comes back through OnSetVarDataEnd.
            VarData nvd = new VarData();
            if (VariableType.variableTypeDic.ContainsKey(UI_FunctionEditor.useVariableType))
            {
                nvd.SetType(VariableType.variableTypeDic[UI_FunctionEditor.useVariableType]);
            }

            if (var != null)
            {
                // Get(false) turns useSetType back off on this instance and returns the inner var
                // for a VarData type.
                nvd.Copy((VarData)Get(false));
            }
            nvd.Set();
            nvd.SetCallback_VarData(OnSetVarDataEnd);
        }
        else if (type == typeof(FunctionData).ToString())
        {
            // The function editor starts from the current fd, which may be null, and returns
            // through OnSetFunctionEnd.
            UI_FunctionEditor.Create(OnSetFunctionEnd, GetFunctionData());
        }
        else
        {

            FunctionData fd = GetFunctionData();
            Type newType = GetType();
            UI_VarSetPanel vsp;
            // The panel starts from the stored function if there is one; otherwise from the
            // trigger ID text or the fda, the sads array, or the current resolved value.
            if (fd != null)
            {
                vsp = UI_VarSetPanel.Create(SetEnd, newType, fd);
            }
            else if (GetType() == typeof(FunctionDataArray) || GetType().BaseType == typeof(FunctionDataArray))
            {
                Debug.Log(fda);
                if(fda == null && Value != null)
                {
                    vsp = UI_VarSetPanel.Create(SetEnd, newType, Value);
                }
                else
                {
                    vsp = UI_VarSetPanel.Create(SetEnd, newType, fda);
                }
            }
            else if (GetType() == typeof(SkillAssociationData[]))
            {
                vsp = UI_VarSetPanel.Create(SetEnd, newType, sads);
            }
            else
            {
                vsp = UI_VarSetPanel.Create(SetEnd, newType, Get(true));
            }
            vsp.fe.isReturnFunction = true;
            // For constants the panel's selection panel is closed right after creation.
            if (isConst)
            {
                vsp.CloseSelectPanel();
            }
        }
    }

    /// <summary>
    /// 设置
    /// </summary>
    public void Set(UI_VarSetPanel vsp)
    {
    }

    static VarData()
    {
        // Numeric defaults are boxed ints, so float and double variables also get "0". Operator,
        // name and key types hold their default as text, written through the string path of
        // ObjectToValue.
        Dictionary<Type, object> dic = new Dictionary<Type, object>();
        dic.Add(typeof(int), 0);
        dic.Add(typeof(float), 0);
        dic.Add(typeof(double), 0);
        dic.Add(typeof(bool), true);
        dic.Add(typeof(ComparisonOperator), "==");
        dic.Add(typeof(ComparisonOperator2), "==");
        dic.Add(typeof(ArithmeticOperator), "+");
        dic.Add(typeof(VariableType), "整数");
        dic.Add(typeof(VariableName), "var");
        dic.Add(typeof(KeyArray), "A");
        defaultValueDic = dic;
    }

    /// <summary>
    /// Signature of the callback that receives the finished VarData in SetEnd().
    /// </summary>
    public delegate void D_VarData(VarData vd);
}
