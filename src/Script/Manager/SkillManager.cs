/*
 * Builds Skill components from skill ids. Each path looks up the SkillData for the id and uses its
 * type string, or the id itself when no data exists, as a type name resolved by reflection. It
 * then adds that type as a component to the given GameObject, or to a new one, and applies object
 * attribute data. GetInstance reuses a scene object named SkillManager or creates one.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
public class SkillManager : MonoBehaviour {
	static SkillManager instance;
	public static SkillManager GetInstance()
	{
		if(!instance)
		{
			if(GameObject.Find("SkillManager"))
			{
				instance = GameObject.Find("SkillManager").GetComponent<SkillManager>();
			}
			if(!instance)
			{
				instance = new GameObject("SkillManager").AddComponent<SkillManager>();
			}
		}
		return instance;
	}


	/// <summary>
	/// Looks up attribute data for the id's SkillData and delegates to the string overload with it.
	/// </summary>
	public static Skill CreateSkillAndObjectAttributesDataArray(string id,GameObject obj = null)
	{
		return CreateSkill(obj,id,GameData.GetInstance().aada.GetObjectAttributeDataArray(GameData.GetInstance().sda.GetSkillData(id)));
	}

	/**
	 * 
	 * id以及基础属性
	 * 
	 * **/
	public static Skill CreateSkill(GameObject obj,SkillAssociationData sad)
	{
		ProfilerSample.BeginSample("CreateSkill");
		if(obj == null)
			obj = new GameObject("Skill");
		Skill skill = null;
		string id;
		SkillData skillData = GameData.GetInstance().sda.GetSkillData(sad.id);
		if(skillData == null)
		{
			id = sad.id;
		}else{
			id = skillData.type;
		}
		// If the name does not resolve, this overload logs an error and returns null.
		Type skillType = System.Type.GetType(id);
		if(skillType!=null)
		{
			skill = (Skill)obj.AddComponent(skillType);
			skill.SetSkillData(skillData);
			// Attribute data carried on sad takes precedence over data looked up for the
			// SkillData.
			if(sad.oada!=null)
			{
				sad.oada.SetObjectAttributes(skill);
			}else{
				ObjectAttributesDataArray oad = GameData.GetInstance().aada.GetObjectAttributeDataArray(skillData);
				if(oad!=null)
					oad.SetObjectAttributes(skill);
			}
		}else{
			Debug.LogError("一个空的技能:"+id);
		}
		ProfilerSample.EndSample ();
		return skill;
	}

	public static Skill CreateSkill(GameObject obj,string id,ObjectAttributesDataArray oadArray = null)
	{
		if(obj == null)
			obj = new GameObject("Skill");
		Skill skill = null;
		string type = id;
		SkillData skillData = GameData.GetInstance().sda.GetSkillData(id);
		if(skillData!=null)
			type = skillData.type;
		Type skillType = System.Type.GetType(type);
		if(skillType!=null)
		{
			skill = (Skill)obj.AddComponent(skillType);
			skill.SetSkillData(skillData);
		}else{
			// Unlike the other overload, an unresolved type falls back to Skill.Create instead of
			// returning null.
			skill = Skill.Create(skillData);
		}
		if(oadArray!=null)
		{
			oadArray.SetObjectAttributes(skill);
		}
		return skill;
	}
}
