/*
 * Manages a custom challenge hub. Shortly after start it restores the challenge saved in the game
 * archive, or asks the game server for one. It lays out one GameLoader unit per level in a chain
 * to the right of this unit. Interacting opens the server's challenge list, with options to pick,
 * restart or replace a level. Saved resources are swapped when the challenge changes. Death and
 * time limits lock every loader when reached, and clearing the last level uploads a result and
 * shows a ranking board.
 */
using UnityEngine;
using System;

public class SK_CustomPassing : InteractiveSkill {

	[Info (Name = "默认路径")]
	public string defPath = "自定义挑战";

	[Info (Name = "游戏加载器")] 
	public Unit[] lgs_u;

	SK_LoadGame[] lgs;

	[Info (Name = "通行检测单位")] 
	public Unit piUnit;
	SK_PassInspection piSK;

	/// <summary>
	/// The first reveal of the player runs LoadStart; later reveals after a rebuild only reactivate
	/// the player.
	/// </summary>
	bool isInitLoad = true;

	/// <summary>
	/// When set, LoadStart fetches the challenge list, and the entry with this text is clicked
	/// automatically.
	/// </summary>
	public static string autoSelectType;

	Vector2 defLevelSize;

	float loadStartTime;

	Unit playerUnit;

	CustomPassingData cpd_Check;

	bool isOver;


	public SK_CustomPassing ()
	{}

	protected override void OnInit ()
	{
		base.OnInit ();

		// Captured once so each rebuild grows the level from this base size, not from an already
		// enlarged one.
		defLevelSize = LevelManager.CurrentLevel.GetLevelDataSize ();
	}

	private bool IsReady ()
	{
		if (lgs != null && lgs.Length > 0)
			return true;

		return false;
	}

	/// <summary>
	/// key and label read the archive's challenge type and name and return null when no archive
	/// exists; their setters create the archive first.
	/// </summary>
	public string key {
		get{
			if (GameData.GetInstance ().Gad.cpad == null)
				return null;
			
			return GameData.GetInstance ().Gad.cpad.type;
		}
		set{
			if (GameData.GetInstance ().Gad.cpad == null)
				GameData.GetInstance ().Gad.cpad = new CustomPassingArchiveData ();

			GameData.GetInstance ().Gad.cpad.type = value;
		}
	}

	public string label {
		get{
			if (GameData.GetInstance ().Gad.cpad == null)
				return null;

			return GameData.GetInstance ().Gad.cpad.name;
		}
		set{
			if (GameData.GetInstance ().Gad.cpad == null)
				GameData.GetInstance ().Gad.cpad = new CustomPassingArchiveData ();

			GameData.GetInstance ().Gad.cpad.name = value;
		}
	}

	protected override void OnStart ()
	{
		base.OnStart ();

		HidePlayer ();
	}

	void HidePlayer ()
	{
		playerUnit = Unit.GetPlayerUnit ();
		if (playerUnit != null) {
			playerUnit.SetActive (false);
			// ShowPlayer runs when OnUpdate counts this 0.25 seconds down to zero.
			loadStartTime = 0.25f;
		}

	}

	void ShowPlayer ()
	{
		if (playerUnit != null) {
			if (isInitLoad) {
				LoadStart ();
				isInitLoad = false;
			}
			playerUnit.SetActive (true);
		}
	}

	public override void OnUpdate ()
	{
		base.OnUpdate ();

		if (loadStartTime > 0) {
			loadStartTime -= Time.deltaTime;
			if (loadStartTime <= 0) {
				ShowPlayer ();
			}
		}
	}

	void LoadStart ()
	{
		Load (true);
		// cpd_Check is the archive entry Load just looked up. A "Y" reply from the server to this
		// check offers to load a new challenge.
		ServerCheck (cpd_Check);

		if (autoSelectType != null) {
			Debug.Log (autoSelectType);

			ServerLoadList ();

			return;
		}
	}

	/// <summary>
	/// Prefers the archive's type over key_C and, with useLabel, its name over label_C. A saved
	/// entry is applied directly if its name differs from the current label or this is the initial
	/// load. Otherwise the server is asked, except on an initial load with no archive at all.
	/// </summary>
	void Load (bool isInit = false, bool useLabel = false)
	{
		string target_key;
		if (key != null)
			target_key = key;
		else
			target_key = key_C;


		string target_label = null;

		if (useLabel) {
			if (label != null)
				target_label = label;
			else
				target_label = label_C;
		}


		if (GameData.GetInstance ().Gad.cpad != null) {
			CustomPassingData cpd = GameData.GetInstance ().Gad.cpad.GetCustomPassingData (target_key);

			cpd_Check = cpd;

			if (cpd != null && (cpd.name != label || isInit)) {
				Set (cpd);
				return;
			}
		} else if (isInit) {
			return;
		}


		ServerLoad (target_key, target_label);
	}

	bool isReLevel;


	void ServerCheck (CustomPassingData cpd)
	{
		if (cpd == null)
			return;

		// Entries with arrayCount zero or below are never checked.
		if (cpd.arrayCount <= 0)
			return;


		JsonTI jti = new JsonTI ();
		jti.type = "[CP_C]";
		jti.content = cpd.type;
		jti.label = cpd.name;
		jti.userID = User.GetUserID ();
		jti.count = cpd.arrayCount;

		ClientControl.Send (jti, ServerCheckEnd);
	}

	void ServerCheckEnd (JsonTI jti)
	{
		if (jti.content == "Y") {
			UI_Confirmed.Create ("新挑战", "发现了新的挑战，是否需要开始新的挑战？", ServerCheckEnd_NC);
		}
	}

	void ServerCheckEnd_NC ()
	{
		ServerLoad (key, "N");
	}

	CustomPassingData cpd;

	void ServerLoad (string key, string label = null)
	{
		// Empty strings count as missing; with neither type nor label set, the challenge list is
		// fetched instead.
		if (key != null && key.Length <= 0)
			key = null;

		if (label != null && label.Length <= 0)
			label = null;

		if (key == null && label == null) {
			ServerLoadList ();
			return;
		}



		JsonTI jti = new JsonTI ();
		jti.type = "[CP]";
		jti.content = key;
		jti.label = label;
		jti.userID = User.GetUserID ();

		ClientControl.Send (jti, ServerLoadEnd);

		ib = UI_InfoBox.Create ("生成挑战中", "正在生成挑战，请稍后...");
		ib.SetMinShowTime (10);
	}

	UI_InfoBox ib;

	bool isErrorReStart;

	/// <summary>
	/// Handles the [CP] reply, which is either an error, a list of names to choose from, or a
	/// challenge to store and apply.
	/// </summary>
	void ServerLoadEnd (JsonTI jti)
	{
		if (ib != null)
			ib.Close ();

		
		if (jti.IsError ()) {
			// On a first error the saved entry is dropped and requested again through ReStart. A
			// second error in a row only clears the flag, so retries never loop.
			if (!isErrorReStart) {
				isErrorReStart = true;
				ReStart ();
			} else {
				isErrorReStart = false;
			}
			return;
		}

		isErrorReStart = false;

		if (jti.contents != null) {
			UI_SelectBoxPanel usbp = UI_SelectBoxPanel.Create ("你想玩什么挑战");
			for (int i = 0; i < jti.contents.Length; i++) {
				// Names starting with "&" are shown in blue without that character, so the text
				// later read by ServerLoadEnd_T never includes it.
				if (jti.contents [i].StartsWith ("&")) {
					UI_SelectBox usb = usbp.Add (jti.contents [i].Substring (1, jti.contents [i].Length - 1));
					usb.SetTextColor (new Color (0, 0, 1, 1));
				} else {
					usbp.Add (jti.contents [i]);
				}
			}

			usbp.AddCanacel ();
			usbp.E_OnSelect += ServerLoadEnd_T;
			return;
		}

		if (GameData.GetInstance ().Gad.cpad == null)
			GameData.GetInstance ().Gad.cpad = new CustomPassingArchiveData ();


		// Replacing a level spends one of the current challenge's replacements instead of storing
		// a new archive entry.
		if (isReLevel) {
			cpd.reLevelCount--;
		} else {
			// key here is the archive type property, and Add overwrites any entry already stored
			// under it.
			GameData.GetInstance ().Gad.cpad.Add (key, jti.cpd);
		}

		playerUnit = Unit.GetPlayerUnit ();
		if (playerUnit != null)
			playerUnit.SetPos (unit.GetPos (0), 0);


		if (isReLevel) {
			// Walks loaders from last to first and replaces the level of the first unlocked one
			// whose index exists in both info arrays. If no loader qualifies, nothing is applied.
			for (int i = lgs.Length - 1; i >= 0; i--) {
				if (!lgs [i].GetLockStatus ()) {
					if (i < jti.cpd.gids.Length && i < cpd.gids.Length) {

						cpd.gids [i] = jti.cpd.gids [i];

						Set (cpd);

						break;
					}
				}
			}
		} else {
			Set (jti.cpd);
		}

		isReLevel = false;
	}

	void ServerLoadEnd_T (UI_SelectBox sb)
	{
		label_C = sb.GetText ();

		// Confirmation is asked only when the chosen type is already in play with saved data,
		// since loading would replace it.
		if (key_C == key && GameData.GetInstance ().Gad.cpad != null && GameData.GetInstance ().Gad.cpad.GetCustomPassingData (key) != null)
			UI_Confirmed.Create ("确定这么做吗", "重新挑战会清除当前数据！", RunServerLoad);
		else
			RunServerLoad ();
	}

	void RunServerLoad ()
	{
		ServerLoad (key, label_C);
	}


	void Set (CustomPassingData cpd)
	{


		// Loaders are rebuilt only on a full load; a level replacement keeps the existing ones.
		if (cpd != null && cpd.gids != null && isReLevel == false) {

			if (lgs_u != null) {
				for (int i = 0; i < lgs_u.Length; i++) {
					lgs_u [i].Delete ();
				}
			}

			lgs_u = new Unit[cpd.gids.Length];

			lgs = new SK_LoadGame[cpd.gids.Length];

			Vector2 levelSize_new = Vector2.zero;

			for (int i = 0; i < cpd.gids.Length; i++) {
				// Loader i sits (i + 1) * 3 grid cells right of this unit. With 3 levels the
				// offsets are 3, 6 and 9 cells, and the last, (9, 0), is added to the default
				// level size.
				levelSize_new = new Vector2 ((i + 1) * 3, 0);
				Unit u = Unit.Create ("GameLoader", unit.GetPos (0) + new Vector2 (levelSize_new.x * GridData.InitGridSize.x, levelSize_new.y * GridData.InitGridSize.y), null);
				lgs_u [i] = u;
				lgs [i] = (SK_LoadGame)u.GetSkill (typeof(SK_LoadGame));
			}




			// Links neighbours both ways, so lgs[0] gets no leadLevelSK and the last loader gets
			// no nextLevelSK.
			for (int i = lgs.Length - 1; i >= 0; i--) {
				if (i - 1 >= 0) {
					lgs [i].leadLevelSK = lgs [i - 1];
				}
				if (i + 1 <= lgs.Length - 1) {
					lgs [i].nextLevelSK = lgs [i + 1];
				}
			}


			// Hides the player so it reappears after the short countdown, once the new loaders
			// exist.
			HidePlayer ();
			LevelManager.CurrentLevel.SetLevelSize_Vector (defLevelSize + levelSize_new);

		}


		if (lgs != null && cpd != null && cpd.gids != null) {
			piSK = piUnit != null ? (SK_PassInspection)piUnit.GetSkill (typeof(SK_PassInspection)) : null;
			int loopCount;
			// Only loaders and level infos that both exist are paired; for example, 4 infos with 3
			// loaders uses 3.
			if (cpd.gids.Length > lgs.Length)
				loopCount = lgs.Length;
			else
				loopCount = cpd.gids.Length;


			GameData.GetInstance ().Gad.ClearanceDataDic = cpd.clearanceDataDic;


			for (int i = 0; i < loopCount; i++) {
				lgs [i].SetServerGameInfoData (cpd.gids [i]);


				// Only the last paired loader becomes a target of the pass-inspection skill.
				if (i == loopCount - 1 && piSK != null)
					piSK.AddTargetUnit (lgs [i].unit);
			}


			if (lgs != null) {
				for (int i = 0; i < lgs.Length; i++) {
					// Builds a per-challenge folder: type "A" and name "B" give defPath + "/A/B",
					// and empty parts are skipped.
					string def_key = string.Empty;
					if (cpd.type != null && cpd.type.Length > 0)
						def_key = def_key + "/" + cpd.type;

					if (cpd.name != null && cpd.name.Length > 0)
						def_key = def_key + "/" + cpd.name;
					
					lgs [i].defPath = Data.GameFilePath + "/" + defPath + def_key;
				}
			}



			// Writing key and label stores the applied challenge's type and name in the archive,
			// falling back to the last choices.
			if (cpd.type != null && cpd.type.Length > 0)
				key = cpd.type;
			else
				key = key_C;

			if (cpd.name != null && cpd.name.Length > 0)
				label = cpd.name;
			else
				label = label_C;


			// When switching from a loaded challenge, its current saveable resources are copied
			// into it before the new challenge's resources are applied. On the first Set nothing
			// is saved or restored.
			if (this.cpd != null) {
				this.cpd.grds = (GameResourceData[])Tool.CopyOjbect (GameResourceManager.GetAllSaveResourceData ());
				SetResource (cpd.grds);
			}


			SetOver (cpd);


			this.cpd = cpd;

			// isOver, set by OnOver, stops further result uploads once a limit has been hit.
			if (!isOver) {
				
				WinCheck ();
			}


			string ft_str = "[ " + key + " ]";
			if (cpd.name != null && cpd.name.Length > 0)
				ft_str = ft_str + "\n" + cpd.name;


			if (keyFT == null) {
				keyFT = UI_FloatingTextManager.CreateFloatingText (ft_str, unit);
				keyFT.SetFontSize (20);
				keyFT.SetOffset (new Vector2 (0, unit.GetSize (true).y));
				keyFT.SetColor (Color.cyan);
			} else {
				keyFT.SetText (ft_str);
			}

			LoadRL ();
		}
	}




	void SetOver (CustomPassingData cpd)
	{
		// SetResource cleared this handler just before, so restored values were applied with none
		// registered.
		Game.GetInstance ().De_OnGameResourceReachMax = OnOver;

		if (cpd != null) {

			// Limits above zero are applied; any other value sets the maximum to -1.
			if (cpd.maxDeath > 0)
				GameResourceManager.TSetResourceMax ("Death", cpd.maxDeath);
			else
				GameResourceManager.TSetResourceMax ("Death", -1);


			if (cpd.maxTime > 0) {
				GameResourceManager.TSetResourceMax ("Time", cpd.maxTime);
			} else {
				GameResourceManager.TSetResourceMax ("Time", -1);
			}


		}
	}

	void OnOver (GameResourceData grd)
	{
		isOver = true;

		UI_InfoBox.Create ("游戏失败", "超过 [最大时间限制] 或者 [最大死亡次数限制] ").E_OnClose += OnOverEnd;
	}

	void OnOverEnd ()
	{
		if (lgs != null) {
			for (int i = 0; i < lgs.Length; i++) {
				lgs [i].initLock = true;

				lgs [i].SetLockStatus (true);
			}
		}
	}

	private void SetResource (GameResourceData[] grds)
	{
		Game.GetInstance ().De_OnGameResourceReachMax = null;

		if (grds != null) {
			for (int i = 0; i < grds.Length; i++)
				GameResourceManager.TSetResource (grds [i].name, grds [i].value);
					
		} else {
			// A challenge with no saved resources starts from zero time, with all resources and
			// their maxima reset.
			Game.SetGameTime (0);


			GameResourceManager.ReAllResourceDataMax ();
			GameResourceManager.ReAllResourceData ();
		}
	}





	UI_FloatingText[] rlFT;
	void LoadRL ()
	{
		if (cpd != null) {
			// The board id "CP_" + type + "_" + name matches the id WinCheck uploads results
			// under.
			RankingList.GetRankingList ("CP_" + cpd.type + "_" + cpd.name, LoadRLEnd, 50);
		}
	}

	void LoadRLEnd (JsonTI jti)
	{
		if (rlFT != null) {
			for (int i = 0; i < rlFT.Length; i++) {
				rlFT [i].Delete ();
			}
		}

		if (jti.rl.cis != null && jti.rl.count > 0) {
			int countPer = 10;

			// Splits entries into columns of ten, rounding up: 23 entries make 3 columns of 10, 10
			// and 3, placed 4 units apart.
			int length = jti.rl.cis.Length / countPer;
			if (jti.rl.cis.Length % countPer > 0)
				length++;

			rlFT = new UI_FloatingText[length];


			int index = 0;
			for (int i = 0; i < rlFT.Length; i++) {
				string str = string.Empty;

				// index carries over between columns, so column i starts at entry i * 10.
				for (int j = index; j < (i + 1) * countPer; j++) {
					if (j < jti.rl.cis.Length) {
						ClearanceInfo ci = jti.rl.cis [j];

						string curStr = ci.r + " : " + ci.n + " - " + ci.t + " (死亡：" + ci.d + ")\n";

						if (jti.rl.playerRanking == ci.r)
							str = str + "<color=yellow>" + curStr + "</color>";
						else
							str += curStr;


						index++;
					}
				}



				rlFT [i] = UI_FloatingTextManager.CreateFloatingText (str, unit.GetPos (0));
				rlFT [i].SetAlignment (TextAnchor.UpperLeft);
				rlFT [i].SetPivot (new Vector2 (0.5f, 1));
				rlFT [i].SetOffset (new Vector2 (i * 4, -1));

			}


			UI_FloatingText ft = UI_FloatingTextManager.CreateFloatingText ("排\n行\n榜", unit.GetPos (0));
			ft.SetFontSize (20);
			ft.SetColor (Color.yellow);
			ft.SetAlignment (TextAnchor.UpperCenter);
			ft.SetPivot (new Vector2 (0.5f, 1));
			ft.SetOffset (new Vector2 (-3, -1));
		}
	}


	public UI_FloatingText keyFT;

	/// <summary>
	/// Uploads at most once per challenge, and only when the last loader is unlocked and has
	/// clearance data.
	/// </summary>
	void WinCheck ()
	{
		if (cpd != null && cpd.isWin == false) {
			if (lgs != null && lgs.Length > 0) {
				if (lgs [lgs.Length - 1].GetLockStatus () == false && lgs [lgs.Length - 1].cd != null) {

					for (int i = 0; i < lgs.Length; i++) {
						// Every loader needs at least one star and a clearance record for the same
						// game id the server assigned; otherwise nothing is uploaded.
						if (lgs [i].cd.star <= 0 || lgs [i].cd.gameID != lgs [i].sgid.id) {
							UI_InfoBox.Create ("作弊者", "不允许上传通关信息");
							return;
						}
					}



					JsonTI jti = new JsonTI ();
					jti.content = "CP_" + cpd.type + "_" + cpd.name;
					jti.type = "<SGI_C>";
					jti.userInfo = User.GetUserInfo ();

					jti.ci = new ClearanceInfo ();


					// Resets all resources and then sums each loader's recorded resources, so the
					// uploaded time and resources are totals over all levels.
					GameResourceManager.ReAllResourceData ();
					for (int i = 0; i < lgs.Length; i++) {
						if (lgs [i].cd != null && lgs [i].cd.grds != null) {
							for (int j = 0; j < lgs [i].cd.grds.Length; j++) {
								GameResourceManager.AddResource (lgs [i].cd.grds [j].name, lgs [i].cd.grds [j].value);
							}
						}
					}


					GameResourceData grd = GameResourceManager.GetResourceData ("Time");
					if (grd != null)
						jti.ci.time = grd.value;


					jti.ci.grds = GameResourceManager.GetAllSaveResourceData ();


					ClientControl.Send (jti, UploadClearanceInfoEnd);

					winIB = UI_InfoBox.Create ("上传通关信息", "上传通关信息中，请稍后...");
					winIB.SetMinShowTime (5);

				}
			}
		}
	}

	UI_InfoBox winIB;

	void UploadClearanceInfoEnd (JsonTI jti)
	{
		Debug.Log (winIB);
		// isWin is set only while the progress box exists; once set, WinCheck skips this
		// challenge.
		if (winIB != null) {
			winIB.SetMinShowTime (0);
			winIB.SetContent ("<color=green>上传完成！</color>");

			if (cpd != null)
				cpd.isWin = true;
		}
	}

	private string key_C;
	private string label_C;
	public override void OnInteraction (Unit target)
	{
		base.OnInteraction (target);

		ServerLoadList ();
	}


	void ServerLoadList ()
	{
		JsonTI jti = new JsonTI ();
		jti.type = "[CP_L]";
		jti.userID = User.GetUserID ();
		ClientControl.Send (jti, ServerLoadListEnd);

		ib = UI_InfoBox.Create ("获取挑战列表", "获取挑战列表中，请稍后...");
		ib.SetMinShowTime (5);
	}

	void ServerLoadListEnd (JsonTI jti)
	{
		if (ib != null)
			ib.Close ();

		if (jti.contents != null) {
			UI_SelectBoxPanel usbp = UI_SelectBoxPanel.Create ("你想玩什么");
			UI_SelectBox usbT = null;
			for (int i = 0; i < jti.contents.Length; i++) {
				UI_SelectBox usb = usbp.Add (jti.contents [i]);
				if (jti.contents [i] == key)
					usb.SetTextColor (Color.blue);

				// The matching entry is clicked after the panel is fully built. autoSelectType is
				// cleared so the auto-click happens once.
				if (autoSelectType != null && autoSelectType.Equals (jti.contents [i])) {
					usbT = usb;
					autoSelectType = null;
				}
			}


			// The replace option appears only while the current challenge has replacements left.
			if (cpd != null && cpd.reLevelCount > 0) {
				usbp.Add ("替换关卡(" + cpd.reLevelCount + ")");
			}

			usbp.Add ("重新开始");

			usbp.AddCanacel ();
			usbp.E_OnSelect += OnSelectBox;

			if (usbT != null)
				usbT.OnClick ();

			return;
		}


	}

	void OnSelectBox (UI_SelectBox sb)
	{
		key_C = sb.GetText ();

		if (sb.GetText () == "重新开始") {
			UI_Confirmed.Create ("确定这么做吗", "你确定要重新开始挑战吗？", ReStart);
		} else if (sb.GetText ().StartsWith ("替换关卡")) {
			UI_Confirmed.Create ("确定这么做吗", "你确定要替换掉当前关卡吗？", ReLevel);
		} else {
			// The chosen type becomes the archive type, so Load either applies its saved entry or
			// asks the server.
			key = key_C;

			Load ();
		}
	}

	void ReStart ()
	{
		if (GameData.GetInstance ().Gad.cpad != null) {
			// Dropping the saved entry forces Load to fetch the challenge from the server with the
			// current type and name.
			GameData.GetInstance ().Gad.cpad.RemoveCustomPassingData (key);

			Load (false, true);
		}
	}

	void ReLevel ()
	{
		if (GameData.GetInstance ().Gad.cpad != null) {

			// Load then usually finds the saved entry whose name equals the current label, so it
			// asks the server with that type and name, and ServerLoadEnd takes the replace path.
			isReLevel = true;

			Load (false, true);
		}
	}

	public override string GetPromptText ()
	{
		return "@按下 [<O>] 键设置自定义闯关";
	}






}
