/*
 * Caches Skill instances on one manager GameObject in two lists, matched by SkillData id. GetSkill
 * reuses or creates skills in list and reapplies any supplied attribute data to a cached one.
 * GetInitSkill keeps separate instances in initList that receive no attribute data. Both create
 * skills through SkillManager.CreateSkill.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillObjectManager : MonoBehaviour {

	static SkillObjectManager instance;
	private static SkillObjectManager GetInstance()
	{
		if(instance == null)
		{
			instance = new GameObject("SkillObjectManager").AddComponent<SkillObjectManager>();
		}
		return instance;
	}

	/**
	 * 
	 * 获取一个设置好初始状态的技能
	 * 
	 * **/
	public static Skill GetInitSkill(string skillName)
	{
		for(int i = 0;i<GetInstance().initList.Count;i++)
		{
			if(GetInstance().initList[i].sd.id == skillName)
			{
				return GetInstance().initList[i];
			}
		}
		// Created without attribute data and kept out of list, so GetSkill never returns or
		// modifies this instance.
		Skill t = AddSkill(skillName,null,false);
		GetInstance().initList.Add(t);
		return t;
	}

	public static Skill GetSkill(string skillName,ObjectAttributesDataArray oada = null)
	{
		for(int i = 0;i<GetInstance().list.Count;i++)
		{
			if(GetInstance().list[i].sd.id == skillName)
			{
				if(oada!=null)
				{
					oada.SetObjectAttributes(GetInstance().list[i]);
				}
				return GetInstance().list[i];
			}
		}
		return AddSkill(skillName,oada);
	}

	static Skill AddSkill(string skillName,ObjectAttributesDataArray oada = null,bool addToList = true)
	{
		Skill t = SkillManager.CreateSkill(GetInstance().gameObject,skillName,oada);
		if(addToList)
			GetInstance().list.Add(t);
		return t;
	}

	List<Skill> list = new List<Skill>();
	List<Skill> initList = new List<Skill>();
}
