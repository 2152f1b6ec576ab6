/*
 * Lets the user pick one of a placed unit's skills and then one attribute of that skill, and
 * routes edits of that attribute to asf. Skill options come from the UnitData's skill names,
 * looked up through GameData. Attribute options are the keys of each public Dictionary field of
 * the chosen skill whose value type is string, int, double or bool, found by reflection. On first
 * selection an attribute's value is copied into the matching dictionary of esd under the key
 * skill$attribute, and asf edits that copy, so the skill data itself is not changed. Delete
 * removes that key from all four esd dictionaries and raises E_OnDelete.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.UI;

public class UI_AttributeReviseFrame : MonoBehaviour
{
    public Dropdown skillDropDown, AttributeDropDown;
    public Button deleteButton;

    public UI_AttributeSetFrame asf;
    object dataObj;
    ExtendedSkillData esd;

    /// <summary>
    /// Maps option text to its skill object; option texts must be unique, or Dictionary.Add throws.
    /// </summary>
    public Dictionary<string, object> skillDropDownDic = new Dictionary<string, object>();
    /// <summary>
    /// Maps attribute option text to the field whose dictionary holds that key; a key that appears
    /// in two of the skill's dictionaries makes Add throw.
    /// </summary>
    public Dictionary<string, FieldInfo> AttributeDropDownDic = new Dictionary<string, FieldInfo>();


    /// <summary>
    /// Skill currently shown in the attribute list; selecting the same object again does not
    /// rebuild the list.
    /// </summary>
    object currentSkillObj;
    FieldInfo currentSkillFieldInfo;


    /// <summary>
    /// Option index of the attribute last loaded into asf, or -1 before any has been loaded.
    /// </summary>
    int currentSkillAttributeIndex = -1;

    /// <summary>
    /// Both are cleared while code rebuilds a list, so dropdown changes made by that code are
    /// ignored by the selection handlers.
    /// </summary>
    public bool canSelectSkill = true, canSelectAttribute = true;//是否允许选择技能//是否允许选择属性

    public delegate void D_OnDelete(UI_AttributeReviseFrame arf);
    /// <summary>
    /// Raised by Delete after esd has been cleaned, so the owner can remove this frame.
    /// </summary>
    public event D_OnDelete E_OnDelete;

    void Awake()
    {
        deleteButton.onClick.AddListener(Delete);
    }

    void Delete()
    {
        if (esd != null)
        {
            // The value may sit in any of the four typed dictionaries, so each is checked for the
            // key.
            string key = GetEsdKey();
            if (esd.dicB.ContainsKey(key))
            {
                esd.dicB.Remove(key);
            }
            if (esd.dicD.ContainsKey(key))
            {
                esd.dicD.Remove(key);
            }
            if (esd.dicI.ContainsKey(key))
            {
                esd.dicI.Remove(key);
            }
            if (esd.dicS.ContainsKey(key))
            {
                esd.dicS.Remove(key);
            }
            Debug.Log(key);
        }
        if (E_OnDelete != null)
        {
            E_OnDelete(this);
        }
    }

    /// <summary>
    /// The option text is also the lookup key into skillDropDownDic.
    /// </summary>
    void AddOptionData(string text, object obj)
    {
        Dropdown.OptionData od = new Dropdown.OptionData();
        od.text = text;
        skillDropDown.options.Add(od);
        skillDropDownDic.Add(text, obj);
    }

    /// <summary>
    /// Adds an attribute option together with the FieldInfo of the dictionary that holds the key.
    /// </summary>
    void AddOptionData(string text, FieldInfo fi)
    {
        Dropdown.OptionData od = new Dropdown.OptionData();
        od.text = text;
        AttributeDropDown.options.Add(od);
        AttributeDropDownDic.Add(text, fi);
    }

    /// <summary>
    /// Selects the option whose text matches; if several match the last one wins, and if none match
    /// the selection stays.
    /// </summary>
    public void SetSkill(string type)
    {
        for (int i = 0; i < skillDropDown.options.Count; i++)
        {
            if (skillDropDown.options[i].text == type)
            {
                skillDropDown.value = i;
            }
        }
    }

    public void SetAttribute(string name)
    {
        // Same matching rule as SetSkill, applied to the attribute dropdown.
        for (int i = 0; i < AttributeDropDown.options.Count; i++)
        {
            if (AttributeDropDown.options[i].text == name)
            {
                AttributeDropDown.value = i;
            }
        }
    }

    public static UI_AttributeReviseFrame Create(PlaceUnit pu, Transform parent)
    {
        // Instantiates the prefab under parent and loads the unit's skills.
        UI_AttributeReviseFrame arf = OBJ.CreateUI("UI/GameEditor/AttributeReviseFrame", parent).GetComponent<UI_AttributeReviseFrame>();
        arf.SetPlaceUnit(pu);
        return arf;
    }

    /// <summary>
    /// 设置UnitData数据
    /// </summary>
    /// <param name="pu"></param>
    /// <param name="autoSelectSkill">是否自动选择技能</param>
    public void SetPlaceUnit(PlaceUnit pu,bool autoSelectSkill = false)
    {
        dataObj = pu.pud;
        UnitData ud = pu.UD;

        skillDropDown.ClearOptions();
        skillDropDownDic.Clear();
        // A blank first option is a placeholder. With skills A and B the options are blank, A, B:
        // value 1 (A) is set while the handler is blocked, the blank is removed so index 1 is B,
        // and setting 0 is then a real change to A that the handler sees.
        Dropdown.OptionData od = new Dropdown.OptionData();
        skillDropDown.options.Add(od);

        for (int i = 0; i < ud.skill.Length; i++)
        {
            AddOptionData(ud.skill[i], (object)GameData.GetInstance().sda.GetSkillData(ud.skill[i]));
        }
        // A count of one means only the placeholder exists, so no skills were found and one option
        // mapped to null is added.
        if (skillDropDown.options.Count <= 1)
        {
            AddOptionData("[无可修改技能]", (object)null);
        }

        canSelectSkill = false;
        skillDropDown.value = 1;
        skillDropDown.options.RemoveAt(0);
        canSelectSkill = true;
        skillDropDown.value = 0;
    }

    public void OnSelectSkill()
    {
        if (!canSelectSkill)
        {
            return;
        }

        // Same skill object as before, so the attribute list is kept.
        if (currentSkillObj != null && currentSkillObj == skillDropDownDic[skillDropDown.options[skillDropDown.value].text])
        {
            return;
        }
        currentSkillObj = skillDropDownDic[skillDropDown.options[skillDropDown.value].text];
        AttributeDropDown.ClearOptions();
        AttributeDropDownDic.Clear();
        Dropdown.OptionData od = new Dropdown.OptionData();
        AttributeDropDown.options.Add(od);
        // No skill object, so the list shows only a no-attribute option mapped to null, set up
        // with the same placeholder sequence.
        if (currentSkillObj == null)
        {
            if (AttributeDropDown.options.Count <= 1)
            {
                AddOptionData("[无可修改属性]", (FieldInfo)null);
            }
            AttributeDropDown.value = 1;
            AttributeDropDown.options.RemoveAt(0);
            AttributeDropDown.value = 0;
            return;
        }
        // One option per key, in field order and then key order; fields of other types add
        // nothing.
        FieldInfo[] fia = currentSkillObj.GetType().GetFields();

        for (int i = 0; i < fia.Length; i++)
        {

            if (fia[i].FieldType == typeof(Dictionary<string, string>))
            {
                Dictionary<string, string> tmp = fia[i].GetValue(currentSkillObj) as Dictionary<string, string>;
                foreach (string key in tmp.Keys)
                {
                    AddOptionData(key, fia[i]);
                }
            }
            else if (fia[i].FieldType == typeof(Dictionary<string, int>))
            {
                Dictionary<string, int> tmp = fia[i].GetValue(currentSkillObj) as Dictionary<string, int>;
                foreach (string key in tmp.Keys)
                {
                    AddOptionData(key, fia[i]);
                }
            }
            else if (fia[i].FieldType == typeof(Dictionary<string, double>))
            {
                Dictionary<string, double> tmp = fia[i].GetValue(currentSkillObj) as Dictionary<string, double>;
                foreach (string key in tmp.Keys)
                {
                    AddOptionData(key, fia[i]);
                }
            }
            else if (fia[i].FieldType == typeof(Dictionary<string, bool>))
            {
                Dictionary<string, bool> tmp = fia[i].GetValue(currentSkillObj) as Dictionary<string, bool>;
                foreach (string key in tmp.Keys)
                {
                    AddOptionData(key, fia[i]);
                }
            }
        }


        // No usable keys were found, so one option mapped to null is added; selecting it clears
        // asf's input type.
        if (AttributeDropDown.options.Count <= 1)
        {
            AddOptionData("[无可修改属性]", (FieldInfo)null);
            Debug.Log(666);
        }

        canSelectAttribute = false;
        AttributeDropDown.value = 1;
        AttributeDropDown.options.RemoveAt(0);
        canSelectAttribute = true;
        AttributeDropDown.value = 0;
    }

    public void OnSelectAttribute()
    {
        if (!canSelectAttribute)
        {
            return;
        }

        // A null field means the no-attribute option, so asf is cleared and nothing is copied to
        // esd.
        FieldInfo tmpFI = AttributeDropDownDic[AttributeDropDown.options[AttributeDropDown.value].text];
        if (tmpFI == null)
        {
            asf.SetInputType(null);
            return;
        }
        // Same option index as the last load, so asf already shows this attribute.
        if (currentSkillAttributeIndex == AttributeDropDown.value)
        {
            return;
        }

        currentSkillAttributeIndex = AttributeDropDown.value;
        string type = skillDropDown.options[skillDropDown.value].text;
        string name = AttributeDropDown.options[AttributeDropDown.value].text;
        // E.g. skill Fire with attribute damage gives Fire$damage, the same key that GetEsdKey
        // builds.
        string key = type + "$" + name;

        if (tmpFI.FieldType == typeof(Dictionary<string, string>))
        {
            Dictionary<string, string> ds = tmpFI.GetValue(currentSkillObj) as Dictionary<string, string>;
            // The skill's own value is copied into esd only the first time; after that the stored
            // edit is kept, and asf works on esd's dictionary, not on the skill's. The int, double
            // and bool branches below follow the same pattern.
            if (!esd.dicS.ContainsKey(key))
            {
                esd.dicS.Add(key, ds[name]);
            }
            ds = esd.dicS;
            asf.Set(ds, key);
        }
        else if (tmpFI.FieldType == typeof(Dictionary<string, int>))
        {
            Dictionary<string, int> di = tmpFI.GetValue(currentSkillObj) as Dictionary<string, int>;
            if (!esd.dicI.ContainsKey(key))
            {
                esd.dicI.Add(key, di[name]);
            }
            di = esd.dicI;
            asf.Set(di, key);
        }
        else if (tmpFI.FieldType == typeof(Dictionary<string, double>))
        {
            Dictionary<string, double> dd = tmpFI.GetValue(currentSkillObj) as Dictionary<string, double>;
            if (!esd.dicD.ContainsKey(key))
            {
                esd.dicD.Add(key, dd[name]);
            }
            dd = esd.dicD;
            asf.Set(dd, key);
        }
        else if (tmpFI.FieldType == typeof(Dictionary<string, bool>))
        {
            Dictionary<string, bool> db = tmpFI.GetValue(currentSkillObj) as Dictionary<string, bool>;
            if (!esd.dicB.ContainsKey(key))
            {
                esd.dicB.Add(key, db[name]);
            }
            db = esd.dicB;
            asf.Set(db, key);
        }
    }

    public AttributeReviseValue GetValue()
    {
        // Returns the esd dictionary matching the selected attribute's type together with the
        // skill$attribute key; dic stays null for the no-attribute option.
        FieldInfo value = AttributeDropDownDic[AttributeDropDown.options[AttributeDropDown.value].text];
        AttributeReviseValue arv = new AttributeReviseValue();
        arv.dic = null;
        if (value != null)
        {
            if (value.FieldType == typeof(Dictionary<string, int>))
            {
                arv.dic = esd.dicI;

            }
            else if (value.FieldType == typeof(Dictionary<string, double>))
            {
                arv.dic = esd.dicD;
            }
            else if (value.FieldType == typeof(Dictionary<string, string>))
            {
                arv.dic = esd.dicS;
            }
            else if (value.FieldType == typeof(Dictionary<string, bool>))
            {
                arv.dic = esd.dicB;
            }
        }
        arv.key = GetEsdKey();
        return arv;
    }

    /// <summary>
    /// 获取esd的键值
    /// </summary>
    /// <returns></returns>
    string GetEsdKey()
    {
        string type = skillDropDown.options[skillDropDown.value].text;//技能
        string name = AttributeDropDown.options[AttributeDropDown.value].text;//属性
        string key = type + "$" + name;//技能名+属性名
        return key;
    }

    /// <summary>
    /// 属性修改值
    /// </summary>
    public class AttributeReviseValue
    {
        /// <summary>
        /// Any of esd's four dictionaries, so typed as object; null when no attribute is selected.
        /// </summary>
        public object dic;
        /// <summary>
        /// The skill$attribute key of the entry in dic.
        /// </summary>
        public string key;
    }
}
