/*
 * Builds the built-in skill list by reflection after the base load. Each concrete subclass of
 * Skill in Skill's assembly becomes a SkillData whose id and type are the full type name. Its
 * display name comes from SkillInfoAttribute, else InfoAttribute, else the short type name.
 * GetSkillData looks entries up by that id.
 */
using System;

/// <summary>
/// 技能数据数组，内置数据为程序中所有的技能类
/// </summary>
public class SkillDataArray : DataArray
{
    public SkillDataArray()
    {
        SetType<SkillData>();
        da = new SkillData[0];
    }

    public override void LoadInternalData()
    {
        base.LoadInternalData();
        Type[] types = typeof(Skill).Assembly.GetTypes();
        for (int i = 0; i < types.Length; i++)
        {
            Type type = types[i];
            // IsSubclassOf leaves out Skill itself, and abstract bases are skipped.
            if (type.IsAbstract || !type.IsSubclassOf(typeof(Skill)))
            {
                continue;
            }
            SkillData sd = new SkillData();
            sd.id = type.ToString();
            sd.type = type.ToString();
            // With inherit set to false, attributes declared only on base classes are not found.
            sd.sia = (SkillInfoAttribute)Attribute.GetCustomAttribute(type, typeof(SkillInfoAttribute), false);
            sd.ia = (InfoAttribute)Attribute.GetCustomAttribute(type, typeof(InfoAttribute), false);
            if (sd.sia != null)
            {
                sd.affectTargetType = sd.sia.AffectTargetType;
            }
            if (sd.sia != null && sd.sia.Name != null)
            {
                sd.name = sd.sia.Name;
            }
            else if (sd.ia != null && sd.ia.Name != null)
            {
                sd.name = sd.ia.Name;
            }
            else
            {
                sd.name = type.Name;
            }
            AddInternalData(sd);
        }
    }

    public SkillData GetSkillData(string id)
    {
        return GetData<SkillData>(id);
    }
}
