/*
 * Runs the chat input box that the confirm key opens and closes. Update toggles it through Open
 * and Close, but only while UI_NodeManager.NMCount is zero or less. Open clears and focuses the
 * field, blocks control input and, when playing offline with at most one player, shows a help
 * entry for the player-message commands. Close passes the text to Coder first, then checks it
 * against fixed commands, a message prefix or plain chat, and always hides the field, restores
 * control input and removes the help entry. AddPM checks a message and sends it to the server, and
 * AddPMCallBack places it in the level once the server accepts it. The static inputInfo is written
 * just before each static event is raised, so listeners read it inside their handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[FunctionClassInfo(Name = "聊天输入")]
public class UI_InfoInputBox : MonoBehaviour
{
    /// <summary>
    /// Whether this field's GameObject is active is the only open/closed state that Update checks.
    /// </summary>
    public InputField inputField;

               /// <summary>
               /// Assigned only when the matching event has at least one subscriber, right before
               /// it is raised. With no listeners it keeps its last value.
               /// </summary>
               [FunctionInfoAttribute(Name ="输入的聊天信息", Type ="R")]
    public static string inputInfo;

    #region 聊天开始事件

    /// <summary>
    /// 聊天开始时
    /// </summary>
    [FunctionInfoAttribute(Name = "当聊天信息输入开始", Type = "E")]
    public static event Data.D_Void E_OnInfoInputStart;

    /// <summary>
    /// 聊天输入时
    /// </summary>
    [FunctionInfoAttribute(Name = "当聊天信息输入中", Type = "E")]
    public static event Data.D_Void E_OnInfoInput;

    /// <summary>
    /// 聊天结束时
    /// </summary>
    [FunctionInfoAttribute(Name = "当聊天信息输入结束", Type = "E")]
    public static event Data.D_Void E_OnInfoInputEnd;

    #endregion

    /// <summary>
    /// Help entry that Open adds to the info panel. Close removes it. It stays null until Open has
    /// run while offline.
    /// </summary>
    private UI_InfoPanel.UI_TextInfo pmti;

	void Awake ()
    {
        // Every edit, including text set from code, goes to OnInput.
        inputField.onValueChanged.AddListener(OnInput);

        // On phones the box is pinned 300 units from the left edge and 240 from the right, placed
        // at y 55 and set to a height of 30.
        if(Data.GamePlatform == GamePlatform.Phone)
        {
            GetComponent<RectTransform>().offsetMin = new Vector2(300, GetComponent<RectTransform>().offsetMin.y);
            GetComponent<RectTransform>().offsetMax = new Vector2(-240f, GetComponent<RectTransform>().offsetMax.y);
            GetComponent<RectTransform>().anchoredPosition = new Vector2(GetComponent<RectTransform>().anchoredPosition.x, 55);
            GetComponent<RectTransform>().sizeDelta = new Vector2(GetComponent<RectTransform>().sizeDelta.x, 30f);
        }
    }

    void Update()
    {
        // One confirm press flips the state: an active field is submitted through Close, and a
        // hidden one is shown through Open.
        if(XInput.IsPressConfirmKey() && UI_NodeManager.NMCount <= 0)
        {
            if (inputField.gameObject.activeSelf)
            {
                Close();
            }
            else
            {
                Open();
            }
        }
    }

    void Open()
    {
        // The help entry appears only for a lone, unconnected player, because the message commands
        // in AddPM refuse to work while connected.
        if (PlayerManager.GetPlayerCount() <= 1 && !NetManager.IsConnect_New())
        {
            string text;

            // If a player message is currently selected, the help lists the like and report
            // commands. The delete command is added only for that message's author, the owner
            // named in gid.user, or a user whose CanDeletePM returns true.
            if (PlayerMessage.cPM != null)
            {
                text = "\n输入 [dz] 来点赞当前留言\n输入 [jb] 来举报当前留言";

                if (User.GetUserInfo() != null && (User.GetUserInfo().id == PlayerMessage.cPM.pmInfo.userID ||
                    User.GetUserInfo().id == GameData.GetInstance().gid.user || User.GetUserInfo().CanDeletePM()))
                {
                    text += "\n输入 [dpm] 来删除当前留言\n\n";
                }
                else
                {
                    text += "\n\n";
                }
            }
            else
            {
                // With no message selected, the help lists the post, close and open commands and
                // shows the current openPM state in green or red.
                text = "输入 [ly + 空格 + 内容] 对其他玩家留言\n输入 [gbly] 来关闭玩家留言\n输入 [kqly] 来开启玩家留言";

                if (PlayerMessage.openPM)
                {
                    text += "\n当前状态<color=green> [开启] </color>";
                }
                else
                {
                    text += "\n当前状态<color=red> [关闭] </color>";
                }

                text += "\n\n[请文明留言]\n如果你的留言被多次举报\n则会对你的账号造成影响\n\n";
            }

            // ClearAndAddInfo replaces the panel's contents. The entry it returns is kept so that
            // Close can remove exactly this entry.
            pmti = UI_InfoPanel.ClearAndAddInfo(text, 0f);
        }

        // The field is cleared before it is shown, so text from the last session never reappears.
        inputField.text = string.Empty;
        inputField.gameObject.SetActive(true);

        // If the field is already selected, selection is first moved to this box so that the next
        // call really changes it and the field takes focus again.
        if (EventSystem.current.currentSelectedGameObject == inputField.gameObject)
        {
            EventSystem.current.SetSelectedGameObject(gameObject);
        }

        EventSystem.current.SetSelectedGameObject(inputField.gameObject);

        // The text was just cleared, so start listeners always see an empty inputInfo.
        if (E_OnInfoInputStart != null)
        {
            inputInfo = inputField.text;
            E_OnInfoInputStart();
        }

        // Game controls stay blocked while typing. Close turns them back on.
        XInput.CloseControlInput();
    }

    /// <summary>
    /// 输入时
    /// </summary>
    /// <param name="str"></param>
    void OnInput(string str)
    {
        // The current string is copied to inputInfo only when someone is subscribed.
        if(E_OnInfoInput != null)
        {
            inputInfo = str;
            E_OnInfoInput();
        }
    }

    /// <summary>
    /// Last command Coder ran. Typing "=" runs it again.
    /// </summary>
    string lastInputedCoder;

    void Coder()
    {
        // Only administrators get past this check. For everyone else the text is left unchanged.
        if (User.GetUserInfo() == null || !User.GetUserInfo().isAdministrator)
        {
            return;
        }

        string input = inputField.text;

        // "=" is swapped for the stored command, and that command is then stored again.
        if (inputField.text.Equals("="))
        {
            input = lastInputedCoder;
        }

        lastInputedCoder = input;

        // Form "gei name count". For example, "gei gold 500" adds 500 of gold, while any count
        // above 1000000, such as 2000000, sets the resource to 0 instead. If the count cannot be
        // parsed, the exception is caught and the field text is left unchanged.
        if (input.Contains("gei "))
        {
            string[] s = input.Split(' ');

            if (s.Length >= 3)
            {
                try
                {
                    string n = s[1];
                    Debug.Log(s[1]);
                    int c = int.Parse(s[2]);

                    if (c <= 1000000)
                    {
                        GameResourceManager.AddResource(n, c);
                    }
                    else
                    {
                        GameResourceManager.SetResource(GameResourceManager.GetResourceData(n), 0);
                    }

                    // Replacing the field text matters: Close checks inputField.text after Coder
                    // returns, so this notice no longer matches a command and is posted as an
                    // ordinary chat line.
                    inputField.text = "启用秘籍！";
                }
                catch
                {

                }
            }
        }
        else if (input.Equals("zeinan"))
        {
            inputField.text = "启用秘籍！";
            // Only this branch skips marking code use, and only when the level was loaded in Test
            // mode. Win is called in every case.
            if(Game.gli.loadMode != GameLoadInfo.GameLoadMode.Test)
            Game.SetUseCode(true);
            Game.Win();
        }
        else if (input.Equals("zeijiandan"))
        {
            inputField.text = "启用秘籍！";
            Game.SetUseCode(true);
            Game.Over();
        }
        else if (input.Equals("ylsf") || input.Equals("baoxuebaba"))
        {
            // The message reflects the state before the toggle, so it says enabled when
            // invincibility is about to turn on.
            if(!Game.isInvincible)
            {
                inputField.text = "启用秘籍！";
            }
            else
            {
                inputField.text = "取消秘籍！";
            }

            Game.SetUseCode(true);
            Game.isInvincible = !Game.isInvincible;
        }
        else if (input.Equals("kncc"))
        {
            inputField.text = "启用秘籍！";
            Game.SetUseCode(true);

            // Every player whose unit at index 0 exists gets the current level and that unit's
            // position as its spawn level and spawn point.
            PlayerGroup pg = PlayerGroup.GetAllPlayer();

            for (int i = 0; i < pg.list.Count; i++)
            {
                Unit u = pg.list[i].uc.GetUnit(0);

                if (u)
                {
                    pg.list[i].SetSpawnLevel(LevelManager.CurrentLevel);
                    pg.list[i].SetSpawnPoint(u.GetPos(0));
                }
            }
        }

        // This is a separate if chain, not part of the one above, so it runs after any earlier
        // branch. It only changes the field text.
        if (input.Contains("greedisgood "))
        {
            string[] s = input.Split(' ');

            if (s.Length >= 2)
            {
                try
                {
                   
                    inputField.text = "启用秘籍！(才怪嘞)";
                }
                catch
                {

                }
            }
        }
        else if (input.Equals("nwcredpill") || input.Equals("whosyourdaddy"))
        {
            inputField.text = "启用秘籍！(才怪嘞)";
        }
    }

    void Close()
    {
        bool IsAddPM = false;

        // An empty field skips all command handling and just closes.
        if(inputField.text != string.Empty)
        {
            Coder();

            // "hd" goes back to the last save point. This is refused when Game.IsUnHD() is true or
            // when no level ID or position has been stored. On success the archive data and the
            // local player are both reset through ReSPD.
            if (inputField.text.Equals("hd"))
            {
                if (Game.IsUnHD())
                {
                    UI_InfoPanel.AddInfo("<color=red>[回档失败]</color> - 该关卡禁止回档");
                }
                else
                {
                    GameArchiveData gad = GameData.GetInstance().Gad;

                    if (gad.lastSPD.levelID == null || gad.lastSPD.pos == null)
                    {
                        UI_InfoPanel.AddInfo("<color=red>[回档失败]</color> - 没有上一个存档点");
                    }
                    else
                    {
                        UI_InfoPanel.AddInfo("<color=yellow>[回档成功]</color> - 已返回上一个存档点");
                        GameData.GetInstance().Gad.ReSPD();

                        Player.GetLocalPlayer().ReSPD();
                    }
                }
            }
            else if (inputField.text.Equals("col") || inputField.text.Equals("COL"))
            {
                // Both online toggles have no effect and show no message when Game_Online.gol is
                // null.
                if (Game_Online.gol != null)
                {
                    Game_Online.gol.SetState(false);
                }
            }
            else if (inputField.text.Equals("ol") || inputField.text.Equals("OL"))
            {
                if (Game_Online.gol != null)
                {
                    Game_Online.gol.SetState(true);
                }
            }
            else if (inputField.text.Equals("CI") || inputField.text.Equals("ci"))
            {
                if (Game_Online.gol != null)
                {
                    UI_InfoPanel.AddInfo("已关闭多人聊天");
                    Game_Online.gol.SetInfoState(false);
                }
            }
            else if (inputField.text.Equals("OI") || inputField.text.Equals("oi"))
            {
                if (Game_Online.gol != null)
                {
                    UI_InfoPanel.AddInfo("已开启多人聊天");
                    Game_Online.gol.SetInfoState(true);
                }
            }
            else if (inputField.text == "gbly")
            {
                PlayerMessage.SetState(false);
                UI_InfoPanel.AddInfo("已关闭留言功能");
            }
            else if (inputField.text == "kqly")
            {
                PlayerMessage.SetState(true);
                UI_InfoPanel.AddInfo("已开启留言功能");
            }
            else if (inputField.text == "dz")
            {
                PlayerMessage.DZPM();
            }
            else if (inputField.text == "jb")
            {
                PlayerMessage.JBPM();
            }
            else if (inputField.text == "dpm")
            {
                PlayerMessage.DPM();
            }
            else
            {
                // A message needs the "ly " or "留言 " prefix, or a leading space. Everything after
                // the first space is posted, so "ly hello there" sends "hello there".
                if ((inputField.text.StartsWith("ly ") || inputField.text.StartsWith("留言 ") ||
                    inputField.text.StartsWith(" ")) && inputField.text.Split(' ').Length > 1)
                {
                    // At most 3 messages are allowed. playerPMTime is a countdown whose whole
                    // seconds are shown, for example 12.7 shows as 12.
                    if (PlayerMessage.playerPMCount >= 3)
                    {
                        UI_InfoPanel.AddInfo("超过可留言次数");
                    }
                    else if (PlayerMessage.playerPMTime > 0)
                    {
                        UI_InfoPanel.AddInfo("需要等待 " + (int)PlayerMessage.playerPMTime + " 秒后才可以继续留言");
                    }
                    else
                    {
                        // The panel is cleared before AddPM, so any error that AddPM reports is
                        // the only line shown.
                        UI_InfoPanel.ClearInfo();
                        AddPM(inputField.text.Substring(inputField.text.IndexOf(' ') + 1));
                        IsAddPM = true;
                    }
                }
                else
                {
                    // Anything else is posted as "[name]: text". It goes over the network when
                    // connected and to the local panel otherwise. Only this branch raises
                    // E_OnInfoInputEnd.
                    string text = "[" + Player.GetLocalPlayer().GetPlayerName() + "]: "+ inputField.text;

                    if (NetManager.GetInstance().IsConnect())
                    {
                        UI_InfoPanel.AddInfo_Net(text);
                    }
                    else
                    {
                        UI_InfoPanel.AddInfo(text);
                    }

                    if (E_OnInfoInputEnd != null)
                    {
                        inputInfo = inputField.text;
                        E_OnInfoInputEnd();
                    }
                }
            }
        }

        // These steps run for every close, whatever command matched, including an empty submit.
        inputField.gameObject.SetActive(false);

        XInput.OpenControlInput();

        if(pmti != null)
        {
            pmti.Remove(true);
        }
    }

    /// <summary>
    /// 添加玩家留言
    /// </summary>
    /// <param name="content"></param>
    void AddPM(string content)
    {
        // AddPM runs its checks in order, and the first one that fails prints a reason and stops.
        // Only "" or a single space counts as empty.
        if(content == string.Empty || content == " ")
        {
            UI_InfoPanel.AddInfo("留言不能为空！");
            return;
        }

        if(Game.gli.gameMode == GameMode.Playback)
        {
            UI_InfoPanel.AddInfo("录像回放不能添加留言！");
            return;
        }

        if (GameData.GetInstance().Gatd.unPM)
        {
            UI_InfoPanel.AddInfo("该关卡禁止留言！");
            return;
        }

        if (NetManager.GetInstance().IsConnect())
        {
            UI_InfoPanel.AddInfo("联机状态下不能添加留言！");
            return;
        }

        if(User.GetUserInfo() == null)
        {
            UI_InfoPanel.AddInfo("使用留言功能需要登录账号！");
            return;
        }

        if (!PlayerMessage.openPM)
        {
            UI_InfoPanel.AddInfo("请先打开玩家留言功能");
            return;
        }

        Unit u = Unit.GetPlayerUnit();

        if (u == null)
        {
            UI_InfoPanel.AddInfo("玩家角色不存在！");
            return;
        }

        if (u.IsDeath())
        {
            UI_InfoPanel.AddInfo("无法在死亡状态下留言！");
            return;
        }

        // The ground check applies only when the unit has an SK_PlayerControl skill. Units without
        // it skip the check.
        SK_PlayerControl spc = (SK_PlayerControl)u.GetSkill(typeof(SK_PlayerControl));

        if (spc != null && !spc.IsCollisionGround())
        {
            UI_InfoPanel.AddInfo("无法在空中留言！");
            return;
        }

        // Posting is blocked by any colliding unit that is visible (alpha above 0), active, has
        // skills, is a trigger and is not of target type "Special".
        Unit[] us = u.uc.GetAllCollisionUnit();
        int aa = 0;

        for (int i = 0; i < us.Length; i++)
        {
            if (us[i] && us[i].gameObject && us[i].GetAlpha() > 0 && us[i].GetActive() && us[i].GetSkillCount() > 0 
                && !TargetTypeManager.Detection(us[i].GetTargetType(), "Special") && us[i].IsTrigger())
            {
                aa++;
            }
        }

        if (aa >= 1)
        {
            UI_InfoPanel.AddInfo("请到空旷的地方尝试");
            return;
        }

        // Kept in a field so the callback can give it the ID from the server. A second send before
        // the reply overwrites it.
        pmi = new PlayerMessage.PMInfo();

        pmi.content = content;

        if (User.GetUserInfo() != null)
        {
            pmi.userName = User.GetUserInfo().name;
            pmi.userID = User.GetUserInfo().id;
        }

        pmi.x = Unit.GetPlayerUnit().GetPos().x;
        pmi.y = Unit.GetPlayerUnit().GetPos().y;
        pmi.ver = GameData.GetInstance().gid.ver;
        pmi.gVer = GameData.GetInstance().gid.gVer;

        // The payload is the egid ID, the current level ID and the message as JSON, joined by "&".
        ClientControl.Send("<PM>", GameData.GetInstance().egid.id + "&" + LevelManager.CurrentLevel.ld.id + "&" + XJson.ToJson(pmi), AddPMCallBack);
    }

    PlayerMessage.PMInfo pmi;

    /// <summary>
    /// 添加玩家留言返回
    /// </summary>
    /// <param name="jti"></param>
    void AddPMCallBack(JsonTI jti)
    {
        // Only the reply content "Y" is handled. Any other reply is ignored without a message.
        if (jti.content == "Y")
        {
            UI_InfoPanel.AddInfo("<color=green>添加留言成功！</color>");

            if (pmi != null)
            {
                // The server's ID comes from jti.label. The message is created in the current
                // level, and a 60-second cooldown starts that Close checks.
                pmi.id = jti.label;
                PlayerMessage.CreatePlayerMessage(pmi, LevelManager.CurrentLevel);
            }

            PlayerMessage.playerPMTime = 60;
        }
    }
}
