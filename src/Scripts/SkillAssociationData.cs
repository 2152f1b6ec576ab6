/// <summary>
/// Links to a skill by id, with optional attribute overrides in oada, and can be created from a
/// SkillData or from an id string. Both Create methods return null for missing input. SD looks the
/// SkillData up in GameData on first use and again whenever the cached skill's id no longer matches
/// id.
/// </summary>
public class SkillAssociationData
{
    public string id;
    public ObjectAttributesDataArray oada;

    public static SkillAssociationData Create(SkillData sd)
    {
        if (sd == null)
            return null;
        return new SkillAssociationData()
        {
            id = sd.id,
            sd = sd,
        };
    }

    public static SkillAssociationData Create(string id)
    {
        // Both null and empty ids give null, so a relatedSkills array can hold a null entry.
        if (id == null || id == string.Empty)
            return null;

        return new SkillAssociationData()
        {
            id = id,
        };
    }

    SkillData sd;

    [Newtonsoft.Json.JsonIgnoreAttribute]
    public ObjectAttributesDataArray Oada
    {
        get
        {
            if (oada == null)
                oada = new ObjectAttributesDataArray();
            return oada;
        }
    }

    [Newtonsoft.Json.JsonIgnoreAttribute]
    public SkillData SD
    {
        get
        {
            if (sd == null || sd.id != id)//重新赋值
                sd = GameData.GetInstance().sda.GetSkillData(id);

            return sd;
        }
    }
}
