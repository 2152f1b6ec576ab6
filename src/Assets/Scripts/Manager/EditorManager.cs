/*
 * Holds the editor's unlock state in a lazily created static EditorData and decides which unit or
 * skill IDs are available. Available IDs for a type name are built from GameData's canUse lists
 * and cached, and every scene load clears that cache. UnlockAvailableData keeps only incoming IDs
 * that are not yet available, appends them to availableDataDic, saves through InternalData under
 * editorDataKey, and lists each new unit or skill in an unlock panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

//编辑器管理
public class EditorManager
{
	public enum EditorMode//编辑器模式
	{
		Common,//普通模式，主页编辑器
		World,//世界模式，关于控制世界的一些数据
	}

	public class AvailableDataArray
	{
		public string id;
		public Type type;
		public AvailableData[] ads;
		public AvailableDataArray(string id,Type type,AvailableData[] ads){
			this.id=id;
			this.type=type;
			this.ads=ads;
		}
	}

	//可用数据类
	public class AvailableData
	{
		public string id;
		public AvailableData(){}
		public AvailableData(string id){
			this.id=id;
		}
	}

	/// <summary>
	/// Scratch list reused by GetDifferentAvailableData; results leave it through ToArray as a new
	/// array, so a later call that clears it does not change earlier results.
	/// </summary>
	static List<AvailableData> differentAvailableDataList=new List<AvailableData>();

	//编辑器数据
	public class EditorData
	{
		public bool UnlockObjectAttributeEditor;//解锁物体属性编辑器
		public bool UnlockObjectEditor;//解锁添加物体
		public bool UnlockTrigger;//解锁触发器

		//可用数据字典，包含单位数据字段可用ID、技能数据可用ID、战场数据可用ID、天气可用ID、玩家可用ID、教程可用ID
		public Dictionary<string,AvailableData[]> availableDataDic=new Dictionary<string, AvailableData[]>();
		//可用数据字典缓存
		Dictionary<string,AvailableData[]> availableDataDic_=new Dictionary<string, AvailableData[]>();

		/// <summary>
		/// ED subscribes this to SceneManager.sceneLoaded, so the cache is rebuilt lazily in each
		/// scene.
		/// </summary>
		public void OnLoadScene(UnityEngine.SceneManagement.Scene scene,LoadSceneMode lsm){
			ClearAvailableDataArray();
		}

		//清空可用数据数组缓存
		public void ClearAvailableDataArray(){
			availableDataDic_.Clear();
		}

		//获取可用数据数组
		public AvailableData[] GetAvailableDataArray(string type){
			if(availableDataDic_.ContainsKey(type)){//缓存中存在
				return availableDataDic_[type];
			}else{
				AvailableData[] ads=null;
				string[] canUseStringArray=null;
				if(type==typeof(UnitData).ToString()){
					canUseStringArray=GameData.GetInstance().Gatd.ead.canUseUnitData;
				}else if(type==typeof(SkillData).ToString()){
					canUseStringArray=GameData.GetInstance().Gatd.ead.canUseSkillData;
				}
				// Type names other than UnitData and SkillData get a fresh empty array that is not
				// cached, so they are looked up again on every call.
				if(canUseStringArray!=null){
					ads=new AvailableData[canUseStringArray.Length];
					for(int i=0;i<canUseStringArray.Length;i++){
						// An entry such as "a:3" yields the ID "a"; the test is > 0, so a string
						// that starts with ':' is kept whole.
						if(canUseStringArray[i].IndexOf(':')>0){
							ads[i]=new AvailableData(canUseStringArray[i].Split(':')[0]);
						}else{
							ads[i]=new AvailableData(canUseStringArray[i]);
						}
					}
					availableDataDic_.Add(type,ads);
				}else{
					ads=new AvailableData[0];
				}
				return ads;
			}
		}

		//获取可用数据
		public AvailableData GetAvailableData(string type,string id){
			AvailableData[] ads = GetAvailableDataArray(type);
			// Linear search where the first match wins; null means the ID is not available.
			for(int i=0;i<ads.Length;i++){
				if(ads[i].id==id){
					return ads[i];
				}
			}
			return null;
		}
	}
	
	public const string editorDataKey="[EditorData]";//编辑器数据键

	public static EditorData editorData;//编辑器数据

	//获得编辑器模式
	static public EditorMode GetEditorMode(){
		// World mode is chosen whenever the current GameData level is an editor level.
		if(GameData.GetInstance().Gatd.IsEditorLevel()){
			return EditorMode.World;
		}
		return EditorMode.Common;
	}

	//访问编辑器数据
	public static EditorData ED{
		get{
			// The scene-load handler is attached only when the instance is created, so it is added
			// once per EditorData.
			if(editorData==null){
				editorData = new EditorData();
				SceneManager.sceneLoaded+=editorData.OnLoadScene;
			}
			return editorData;
		}
	}

	//清除编辑器数据
	public static void ClearEditorData(){
		InternalData.Clear(editorDataKey);
	}

	//保存编辑器数据
	public static void SaveEditorData(){
		InternalData.Save(editorDataKey,ED);
	}

	//解锁可用数据
	public static void UnlockAvailableData(Type type,AvailableData[] ads){
		ads=GetDifferentAvailableData(type,ads);//获得不同的数据
		// Returns before saving or creating a panel when every ID is already available.
		if(ads.Length<=0){//没有不同的数据
			return;
		}
		AddAvailableData(type,ads);//添加可用数据到数据库
		UI_UnlockPanel up = UI_UnlockPanel.Create();//创建解锁面板
		//类型为单位数据
		if(type==typeof(UnitData)){
			for(int i=0;i<ads.Length;i++){
				UnitData singleUd = GameData.GetInstance().uda.GetUnitData(ads[i].id);
				// Each new ID is looked up in the unit or skill tables for its sprite and name;
				// other types create the panel but add nothing.
				up.Add(singleUd.GetSprite(),singleUd.name,0);
			}
		}else if(type==typeof(SkillData)){
			for(int i=0;i<ads.Length;i++){
				SkillData singleSd = GameData.GetInstance().sda.GetSkillData(ads[i].id);
				up.Add(singleSd.GetSprite(),singleSd.name,0);
			}
		}
	}

	//获得不同的可用数据
	public static AvailableData[] GetDifferentAvailableData(Type type,AvailableData[] ads){
		differentAvailableDataList.Clear();
		AvailableData[] singleDifs = ED.GetAvailableDataArray(type.ToString());
		// IDs repeated within ads are all kept, because the check compares only against data that
		// is already available.
		for(int i=0;i<ads.Length;i++){
			AvailableData singleAd=ED.GetAvailableData(type.ToString(),ads[i].id);
			if(singleAd==null){
				differentAvailableDataList.Add(ads[i]);
			}
		}
		return differentAvailableDataList.ToArray();
	}

	//添加可用数据
	private static void AddAvailableData(Type type,AvailableData[] ads){
		AvailableData[] availableDatas = ED.GetAvailableDataArray(type.ToString());
		// The result is the old IDs followed by the new ones, so 3 existing plus 2 unlocked gives
		// 5; it is stored in availableDataDic and saved at once.
		AvailableData[] newDatas = new AvailableData[availableDatas.Length+ads.Length];
		availableDatas.CopyTo(newDatas,0);
		ads.CopyTo(newDatas,availableDatas.Length);
		ED.availableDataDic[type.ToString()]=newDatas;
		SaveEditorData();
	}

	//是可用数据
	public static bool IsAvailableData(Type type,ObjectData od){
		// Matches the object's id against the available IDs for the type name.
		AvailableData ad = ED.GetAvailableData(type.ToString(),od.id);
		if(ad!=null){
			return true;
		}else{
			return false;
		}
	}
}
