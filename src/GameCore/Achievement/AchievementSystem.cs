/*
 * Tracks achievement progress. A fixed table of 17 local achievements is built on first use and
 * overlaid with saved progress from AchievementData. Game events (clearance stars, cleared game
 * IDs, resource totals) raise that progress, and each change is persisted and checked against
 * maxValue to unlock the achievement with a UI notice. Separately, the server region requests
 * achievement arrays for the current user, collects the replies in aiaList and runs pending
 * callbacks when a reply arrives. The component is a lazily created singleton that survives scene
 * loads.
 */
using UnityEngine;
using static GlobalArchive;
using System.Collections.Generic;
using Newtonsoft.Json;

public class AchievementSystem : MonoBehaviour {

	static AchievementSystem instance = null;
	/// <summary>
	/// Local achievement table, built once by GetLocalAchievement and reused on every later lookup.
	/// </summary>
	AchievementInfoArray aia;
	/// <summary>
	/// The first call creates the component on its own GameObject, and DontDestroyOnLoad keeps it
	/// across scene changes.
	/// </summary>
	static public AchievementSystem GetInstance()
	{
		if(instance == null)
		{
			instance = (new GameObject("AchievementSystem")).AddComponent<AchievementSystem>();
			DontDestroyOnLoad(instance);
		}
		return instance;
	}

	/// <summary>
	/// Unknown ids are ignored. Each call stores the entry in AchievementData before testing it for
	/// unlock.
	/// </summary>
	public void AddValue(string id,int value)
	{
		AchievementInfo ai = GetAchievementInfo(id);
		if(ai!=null)
		{
			ai.value += value;
			AchievementData.GetInstance().SetAchievementInfo(ai);
			Unlock(ai);
		}
	}
	public void SetValue(string id,int value)
	{
		AchievementInfo ai = GetAchievementInfo(id);
		if(ai!=null)
		{
			// Progress only rises: SetValue with 5 after 8 keeps 8, so callers can report running
			// totals repeatedly.
			if(ai.value<value)
			{
				ai.value = value;
			}
			AchievementData.GetInstance().SetAchievementInfo(ai);
			Unlock(ai);
		}
	}

	void Unlock(AchievementInfo ai)
	{
		// Unlocks at most once. Entries built without maxValue keep 0, so setting 1 on them, as
		// SetClearanceData does, unlocks them at once, while Strong needs 18.
		if(ai.value >= ai.maxValue && !ai.isUnlock)
		{
			ai.isUnlock = true;
			UI_UnlockPanel_New.Add("[解锁成就]",ai.name);
			// The archive is saved here only on a fresh unlock; plain progress updates go through
			// SetAchievementInfo alone.
			AchievementData.GetInstance().Save();
		}
	}
	/// <summary>
	/// Registers the entry as exhibited and creates its widget; RemoveExhibit undoes both, keyed by
	/// the entry id.
	/// </summary>
	public void AddExhibit(AchievementInfo ai)
	{
		AchievementData.AddExhibit(ai);
		UI_Widget w = UI_WidgetManager.CreatorAchievementWidget(ai);
	}

	public void RemoveExhibit(AchievementInfo ai)
	{
		AchievementData.RemoveExhibit(ai);
		UI_WidgetManager.RemoveWidget(ai.id);
	}

	public void SetWorldLevel(GameArchiveData gad)
	{
		if(gad == null)
			return;
		// sc counts clearances with 6 or more stars and zc those with 7 or more, so one 7-star
		// clearance counts for both: stars 5, 6 and 7 give sc 2 and zc 1.
		int sc = 0;
		int zc = 0;
		Dictionary<string, GameArchiveData.ClearanceData> d = gad.ClearanceDataDic;
		if(d!=null)
		{
			foreach(GameArchiveData.ClearanceData cd in d.Values)
			{
				if(cd.star >= 6)
				{
					sc ++;
				}
				if(cd.star >= 7)
				{
					zc ++;
				}
			}
		}
		// Both counts pass through SetValue, so a smaller recount never lowers stored progress.
		SetValue("Strong",sc);
		SetValue("Z",zc);
	}


	public void SetClearanceData(GameArchiveData.ClearanceData cd)
	{
		if(cd == null || cd.gameID == null)
			return;
		// Each known game ID completes one achievement by setting its value to 1; any other ID
		// changes nothing.
		if(cd.gameID.Equals("deb1af88-1f9e-47d0-815e-f188f0ddf61d"))
		{
			SetValue("Primary",1);
		}
		else if(cd.gameID.Equals("10e76f1444bd4b04a97444d2d3843a42"))
		{
			SetValue("NewWorld",1);
		}
		else if(cd.gameID.Equals("571a91418e054439afc6f42247d601b8"))
		{
			SetValue("IWPrimary",1);
		}
		else if(cd.gameID.Equals("96e7ab1a30fb4ec09dcff27a967cb18e"))
		{
			SetValue("GuGuGu",1);
		}
		else if(cd.gameID.Equals("e3fc355c520e4b28a0c8b58213fca275"))
		{
			SetValue("Reversal",1);
		}
		else if(cd.gameID.Equals("2f1f9b16-99f0-4078-89ee-8ca846615834"))
		{
			SetValue("End",1);
		}
		else if(cd.gameID.Equals("fa5a825e562d44e48a064a78973ad70f"))
		{
			SetValue("IHateThisIWanna",1);
		}
		else if(cd.gameID.Equals("54de57527794424d8ed85a1d5c28e667"))
		{
			SetValue("Persecution",1);
		}
		else if(cd.gameID.Equals("b8c613f831bc4ede90f9a8e94ff9953d"))
		{
			SetValue("CrossingRoom",1);
		}
		else if(cd.gameID.Equals("c460e5b0893d461f85b531e4818a64c6"))
		{
			SetValue("IPickedUp",1);
		}
		else if(cd.gameID.Equals("0819c8d54e8145cfb8216e4e47ca411a"))
		{
			SetValue("MengBi",1);
		}
		else if(cd.gameID.Equals("4c3e373dfb2e465a85614ded2b719947"))
		{
			SetValue("ZiBiZhiLu",1);
		}
	}

	public void SetGameResourceData(GameResourceData grd)
	{
		// The achievement depends on the loaded game: Gold counts only in one game and Star only
		// in another, each passed as the current total.
		string id = GameData.GetInstance().gid.id;
		if(id==null)
			return;
		if(grd.name!=null && grd.name.Equals("Gold") && id.Equals("deb1af88-1f9e-47d0-815e-f188f0ddf61d"))
		{
			SetValue("Money",(int)grd.value);
		}else
		if(grd.name!=null && grd.name.Equals("Star") && id.Equals("10e76f1444bd4b04a97444d2d3843a42"))
		{
			SetValue("AllCollected",(int)grd.value);
		}
	}

	AchievementInfo GetAchievementInfo(string id)
	{
		AchievementInfoArray aia = GetLocalAchievement();
		return aia.GetAchievementInfo(id);
	}

	public AchievementInfoArray GetLocalAchievement()
	{
		if(aia!=null)
			return aia;
		aia = new AchievementInfoArray();
		// These ids are the keys that SetValue and AddValue look up; an id missing from this table
		// makes those calls do nothing.
		aia.ais = new AchievementInfo[17];
		AchievementInfo ai = aia.ais[0] = new AchievementInfo();
		ai.id = "Hide";
		ai.name = "看我发现了什么";
		ai.cText = "在 [官方关卡] 中发现一个隐藏物体";
		ai = aia.ais[1] = new AchievementInfo();
		ai.id = "Death";
		ai.name = "初见杀";
		ai.cText = "在 [官方关卡] 中第一次死亡";
		ai = aia.ais[2] = new AchievementInfo();
		ai.id = "Z";
		ai.name = "隐藏评分";
		ai.maxValue = 1;
		ai.cText = "在 [世界关卡] 中获得一个 [Z] 评分";
		ai = aia.ais[3] = new AchievementInfo();
		ai.id = "Money";
		ai.name = "有钱人";
		ai.maxValue = 10000;
		ai.cText = "在 [世界关卡] 中获得10000个 [金币]";
		ai = aia.ais[4] = new AchievementInfo();
		ai.id = "Strong";
		ai.name = "我好强哇";
		ai.maxValue = 18;
		ai.cText = "在 [世界关卡] 中获得18个 [S] 评价";
		ai = aia.ais[5] = new AchievementInfo();
		ai.id = "End";
		ai.name = "End";
		ai.cText = "在 [世界关卡] 中通关 [最终挑战]";
		ai = aia.ais[6] = new AchievementInfo();
		ai.id = "AllCollected";
		ai.name = "一个不差";
		ai.maxValue = 15;
		ai.cText = "在 [新世界] 中获得15颗 [星星]";
		ai = aia.ais[7] = new AchievementInfo();
		ai.id = "DaLao";
		ai.name = "大佬";
		ai.cText = "在 [新世界] 获得 [大佬证明]";
		ai = aia.ais[8] = new AchievementInfo();
		ai.id = "IHateThisIWanna";
		ai.name = "沙雕";
		ai.cText = "通关 [I hate this i wanna]";
		ai = aia.ais[9] = new AchievementInfo();
		ai.id = "Persecution";
		ai.name = "惨遭迫害";
		ai.cText = "通关 [I Wanna 迫害X]";
		ai = aia.ais[10] = new AchievementInfo();
		ai.id = "IWPrimary";
		ai.name = "IW入门";
		ai.cText = "通关 [简单的跳刺图]";
		ai = aia.ais[11] = new AchievementInfo();
		ai.id = "GuGuGu";
		ai.name = "咕咕咕";
		ai.cText = "通关 [I Wanna Be The Dove Needle]";
		ai = aia.ais[12] = new AchievementInfo();
		ai.id = "Reversal";
		ai.name = "反转大师";
		ai.cText = "通关 [相位空间]";
		ai = aia.ais[13] = new AchievementInfo();
		ai.id = "CrossingRoom";
		ai.name = "一路到底";
		ai.cText = "通关 [Crossing Room]";
		ai = aia.ais[14] = new AchievementInfo();
		ai.id = "MengBi";
		ai.name = "全程懵逼";
		ai.cText = "通关 [懵逼旅途]";
		ai = aia.ais[15] = new AchievementInfo();
		ai.id = "ZiBiZhiLu";
		ai.name = "我自闭了";
		ai.cText = "通关 [自闭之路Zero]";
		ai = aia.ais[16] = new AchievementInfo();
		ai.id = "Shameless";
		ai.name = "臭不要脸";
		ai.cText = "试图关注自己";
		// Only the saved value and unlock flag are overlaid; name, text and maxValue always come
		// from this table.
		LoadAchievementInfoArchive();
		
		return aia;
	}

	void LoadAchievementInfoArchive()
	{
		for(int i = 0;i<aia.ais.Length;i++)
		{
			AchievementInfo ai = AchievementData.GetInstance().GetAchievementInfo(aia.ais[i].id);
			if(ai!=null)
			{
				aia.ais[i].value = ai.value;
				aia.ais[i].isUnlock = ai.isUnlock;
			}
		}
	}

	#region 服务器交互
	/// <summary>
	/// Static, so the loaded flag outlives this instance; ClearInitLoadAchievement resets it to
	/// force a new request.
	/// </summary>
	static bool isInitLoadAchievementEnd;
	public void ClearInitLoadAchievement()
	{
		 isInitLoadAchievementEnd = false;
	}
	public void InitLoadAchievement(Data.D_Void callback)
	{
		// After a successful first load, the callback runs at once without a new request.
		if(isInitLoadAchievementEnd)
		{
			if(callback!=null)
				callback();
		}else{
			// Only one init callback is held, so a second call before the reply replaces the
			// first.
			this.initCallback = callback;
			LoadAchievement(null);
		}
	}
	public void LoadAchievement(Data.D_Void callback)
	{
		// Earlier results are dropped when a new request starts.
		aiaList.Clear();
		// A null callback keeps any callback still waiting from an earlier call.
		if(callback!=null)
			this.callback = callback;
		// Without user info nothing is sent, and stored callbacks stay pending.
		if(User.GetUserInfo() == null)
			return;
		ClientControl.Send(new JsonTI(){type = "[AIA]",userInfo = User.GetUserInfo()},OnLoadAchievementEnd);
	}

	Data.D_Void callback;
	Data.D_Void initCallback;
	int level;
	public int loadAchievementCount = 0;

	public int GetLevel()
	{
		return level;
	}
	public  AchievementInfo GetAchievementInfo_Server(string id)
	{
		// Returns the first match across the received arrays, in arrival order.
		if(aiaList!=null)
		{
			for(int i = 0;i<aiaList.Count;i++)
			{
				AchievementInfo ai = aiaList[i].GetAchievementInfo(id);
				if(ai!=null)
				{
					return ai;
				}
			}
		}
		return null;
	}
	void OnLoadAchievementEnd(JsonTI jti)
	{
		// Callbacks run even when the reply has no array, but only a non-null array marks loading
		// done and increments loadAchievementCount.
		if(jti.aia!=null)
		{
			level = jti.aia.level;
			Add(jti.aia);
			isInitLoadAchievementEnd = true;
			loadAchievementCount ++;
		}
		if(initCallback != null)
			initCallback();
		initCallback = null;

		if(callback!=null)
			callback();
		callback = null;
	}

	void Add(AchievementInfoArray aia)
	{
		aiaList.Add(aia);
	}
	List<AchievementInfoArray> aiaList = new List<AchievementInfoArray>();

	public List<AchievementInfoArray> GetAchievementInfoArrayList()
	{
		return aiaList;
	}
	#endregion

	public class AchievementInfoArray
	{
		public int level;
		public float score;
		public float scoreMax;
		public string type;
		public AchievementInfo[] ais;

		public AchievementInfo GetAchievementInfo(string id)
		{
			if(ais == null)
				return null;
			for(int i = 0;i<ais.Length;i++)
			{
				// Entries with a null id are skipped, and the first entry whose id equals the
				// argument is returned.
				if(ais[i].id == null)
					continue;
				if(id.Equals(ais[i].id))
				{
					return ais[i];
				}
			}
			return null;
		}
	}

	public class AchievementInfo
	{
		public string iconPath;
		public string id;
		public string name;
		public string text;
		public string cText;
		public int score;
		public int getScore;
		public bool isUnlock;
		public int stage;
		public int maxStage;
		public int value;
		public int maxValue;
		public string[] lids;
		public string code;
		public string codeValue;

		/// <summary>
		/// Computed from AchievementData's exhibit list and excluded from Newtonsoft serialization.
		/// </summary>
		[JsonIgnore]
		public bool IsExhibit{
			get{
				return AchievementData.GetInstance().eaiList.Contains(id);
			}
		}

		public Sprite GetSprite()
		{
			return null;
		}
	}
}
