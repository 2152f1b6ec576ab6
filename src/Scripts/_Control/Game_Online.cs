/*
 * Runs the optional online mode for a level. RunNet opens a NetManager connection, and
 * OnConnectionServerEnd introduces the client with a "[CI]" message. OnRead then dispatches server
 * messages by type tag to sync settings, chat lines and other players' recorded actions. Update
 * counts down cooldowns, schedules reconnects and uploads the local player's actions through
 * UpUnitRec when the frame, idle or timer thresholds from "[SI]" are met, while FixedUpdate plays
 * back and expires the remote players held in upList. A single NetMessage, nm, is reused for every
 * send by changing its type and data; it is created in OnConnectionServerEnd, so sending relies on
 * a successful connection first.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Game_Online : MonoBehaviour
{
    /// <summary>
    /// GameOnlineInfo，在多个地方使用的信息包
    /// </summary>
    public class GameOnlineInfo
    {
        /// <summary>
        /// Filled and reused by UpUnitRec as the "[OL_U]" payload, with the current game, level,
        /// player position and the action batch.
        /// </summary>
        public string levelID;
        public string gameID;
        public VectorData pos;
        public UnitRECInfo uri;
    }

    /// <summary>
    /// SyncInfo，从服务器获取到的同步信息（用于控制同步细节）
    /// </summary>
    class SyncInfo
    {
        /// <summary>
        /// Deserialized from a "[SI]" message and copied into the same-named Game_Online fields,
        /// where a numeric value of zero or less turns that upload, expiry or length rule off.
        /// </summary>
        public float waitUpdateTime; //等待上传时间
        public float updateTime; //上传时间(获得)

        public int updateFrame; //(获得)

        public bool openServerRECInfoSync;

        public float maxRECWaitTime;
        public float RECWaitTime;

        public int maxInfoLength;

        public bool isAdministrator;
    }

    /// <summary>
    /// ClientInfo, 请求OL服务时携带的信息
    /// </summary>
    class ClientInfo
    {
        /// <summary>
        /// Sent once as the "[CI]" payload right after the connection opens. It identifies the
        /// player, game, level, platform and game version.
        /// </summary>
        public string playerName;
        public string playerID;
        public string gameID;
        public string levelID;
        public float ver;
        public GamePlatform gp;
    }

    /// <summary>
    /// OnlineInfo, 发送聊天信息时携带的信息包
    /// </summary>
    class OnlineInfo
    {
        /// <summary>
        /// Payload for outgoing "[OI]" chat and incoming "[I]" chat. content already carries the
        /// "[name]: " prefix, and a non-null gid turns the line into a join-game link for
        /// receivers.
        /// </summary>
        public string playerName;
        public string playerID;
        public string content;
        public GameInfoData gid;
    }

    /// <summary>
    /// AOControl
    /// </summary>
    class AOControl
    {
        /// <summary>
        /// Administrator action built in OnClickSBP and sent as "[AOC]". type is "[AO_I]", "[AO_W]"
        /// or "[AO_B]", and info is filled only for the message action.
        /// </summary>
        public string id;
        public string name;

        public string targetID;
        public string targetName;
        public string targetInfo;

        public string type;
        public string info;
    }

    GameData gd;

    /// <summary>
    /// Each cooldown's base value is copied into its underscored remainder after a send, and Update
    /// counts that remainder down; a send is refused while it is above zero. Example: a chat is
    /// sent, and 1.2 s later a second try reports 1.8 s left.
    /// </summary>
    float minSendInputInfoTime = 3;
    float minSendInputInfoTime_; //发送聊天的限制时间(剩余时间) -秒
    float minSendGameInfoTime = 60;
    float minSendGameInfoTime_; //发送关卡链接的限制时间(剩余时间) -秒

    /// <summary>
    /// updateTime_ accumulates frame time only while new actions are pending, and UpUnitRec resets
    /// it to 0.
    /// </summary>
    float updateTime; //自动上传主角信息间隔 - 秒
    float updateTime_;

    float waitUpdateTime; //等待上传的时间，若超过这个时间则立即上传 - 秒

    int updateFrame; //自动上传主角间隔 - 帧 （若间隔x帧、则上传）

    bool openOnline; //是否开启多人游戏 

    /// <summary>
    /// OnDisable clears this only if it still points at this instance, so disabling an older
    /// instance does not unset a newer one.
    /// </summary>
    public static Game_Online gol; //当前使用(不能为null)

    UnitREC ur; //主角录制器

    NetManager netManager; //net管理器

    NetMessage nm; //网络消息

    GameOnlineInfo goi; //备用信息（减少内存消耗)

    ServerInfo si; //服务器信息

    float openOLTextTime; //显示 | [已开启|已关闭]多人游戏 文本 - 时间

    float maxRECWaitTime; //最大的同步等待时间 - 秒
    float RECWaitTime; //同步动作等待时间 - 秒

    /// <summary>
    /// Counts RunNet calls that got past the replay check. When it is 1, the first successful
    /// connection keeps the existing panel text instead of clearing it.
    /// </summary>
    int connectionCount; //联机数量记录

    int maxInfoLength; //消息的长度(最大值）

    /// <summary>
    /// Incremented on each disconnect and reset to 0 by RunNet when it starts connecting. A value
    /// up to 3 sets reOpenOLTime for an automatic retry.
    /// </summary>
    int disconnectCount; //断开连接的记录
    float reOpenOLTime; //重新连接的时间

    bool isAdministrator; //是否是管理员

    /// <summary>
    /// While server action sync is on, Update holds uploads until isRECInfoUpEnd is true. "[SE]"
    /// sets it and each UpUnitRec clears it, so at most one upload waits for a reply.
    /// </summary>
    bool openServerRECInfoSync; //是否打开服务器的动作记录同步
    bool isRECInfoUpEnd; //与服务器同步完动作记录


    AOControl aoc; //对文本发送管理

    /// <summary>
    /// Stores the server info for later reconnects, even when it is null. It stops on replay loads
    /// or when online mode is off, and autoOpen forces the mode on first. Otherwise it creates a
    /// NetManager, hooks the connect, disconnect and read handlers and starts connecting.
    /// openOnline is set later, in OnConnectionServerEnd.
    /// </summary>
    public void RunNet(ServerInfo si)
    {
        this.si = si;
        if (si == null)
        {
            return;
        }

        gd = GameData.GetInstance();


        if (gd.IsDeathReLoad()) //为重播流程 不开启多人模式
        {
            UI_InfoPanel.AddInfo("\n——非多人关卡——\n无法进入多人游戏模式\n", -1);
            gd = null;
            return;
        }

        connectionCount++;


        if (si.autoOpen)
        {
            ExtendedSetInfoData.GetInstance().openOL = true;
        }

        if (!ExtendedSetInfoData.GetInstance().openOL)
        {
            // Update shows the on/off toggle text half a second later, without clearing the panel.
            openOLTextTime = 0.5f;
            return;
        }

        Debug.Log("[OL]RunNet");

        netManager = NetManager.Create();

        // Each RunNet creates a new NetManager. De_Read is assigned rather than added, so OnRead
        // is its only reader.
        netManager.De_ConnectionServer += OnConnectionServerEnd; //事件
        netManager.De_Disconnect += OnDisconnect;

        netManager.De_Read = OnRead; //直接委托即可

        netManager.ConnectServer(si.ip, si.port);

        disconnectCount = 0;

        reOpenOLTime = 0;
    }

    /// <summary>
    /// Shows a clickable line that retries at once; when reOpenOLTime is set, Update also retries
    /// after one second. Remote playbacks and the socket are then torn down.
    /// </summary>
    void OnDisconnect(NetCallbackInfo nci)
    {
        disconnectCount++;
        if (disconnectCount <= 3)
        {
            reOpenOLTime = 1;

            UI_InfoPanel.AddInfo("\n<color=red>与OL服务断开连接</color>\n - 正在尝试重新连接(" + disconnectCount + ")\n", -1)
           .SetCallback(ReOpenOL);

        }
        else
        {
            UI_InfoPanel.AddInfo("\n<color=red>与OL服务断开连接</color>\n - 点击重试\n", -1)
         .SetCallback(ReOpenOL);
        }

        CloseConnect();

    }

    void ReOpenOL(UI_InfoPanel.UI_TextInfo ti)
    {
        ReOpenOL_();
    }

    /// <summary>
    /// Clears the panel and reruns RunNet with the stored server info, which builds a fresh
    /// NetManager.
    /// </summary>
    void ReOpenOL_()
    {
        UI_InfoPanel.ClearInfo();

        RunNet(si);
    }


    /// <summary>
    /// Deletes every remote playback and marks the mode offline, which stops chat, playback and
    /// uploads. The manager is closed only if one was created.
    /// </summary>
    void CloseConnect()
    {
        ClearUnitPlayback();

        openOnline = false;

        if (netManager != null)
        {
            netManager.Close();
        }
    }



    #region life

    void OnEnable()
    {
        UI_InfoInputBox.E_OnInfoInputEnd += OnInputInfo;

        gol = this;
    }

    void OnDisable()
    {
        if (netManager != null)
        {
            netManager.Close();
        }

        UI_InfoInputBox.E_OnInfoInputEnd -= OnInputInfo;

        if (gol == this)
        {
            gol = null;
        }
    }

    void SetInfoState_Auto(UI_InfoPanel.UI_TextInfo ti)
    {
        SetInfoState(!ExtendedSetInfoData.GetInstance().openOLI);
    }

    public void SetInfoState(bool be)
    {
        ExtendedSetInfoData.GetInstance().openOLI = be;

        SetOLText();
    }

    void SetState_Auto(UI_InfoPanel.UI_TextInfo ti)
    {
        SetState(!ExtendedSetInfoData.GetInstance().openOL);
    }

    /// <summary>
    /// Persists the toggle, then connects or disconnects only when the current connection state
    /// differs from the requested one, and redraws the toggle text.
    /// </summary>
    public void SetState(bool be)
    {
        ExtendedSetInfoData.GetInstance().openOL = be;
        ExtendedSetInfoData.Save();

        if (!be)
        {
            if (openOnline)
            {
                CloseConnect();
            }
        }
        else
        {
            if (!openOnline)
            {
                RunNet(si);
            }
        }



        SetOLText();
    }
    #endregion

    #region input

    /// <summary>
    /// Replaces the most recently created panel line with the error text.
    /// </summary>
    void AddErrorInfo(string errorInfo)
    {

        UI_InfoPanel.UI_TextInfo ti = UI_InfoPanel.UI_TextInfo.lastCreatedTextInfo;
        if (ti != null)
        {
            ti.Remove();
        }

        UI_InfoPanel.AddInfo(errorInfo, -1);
    }

    /// <summary>
    /// Handles the chat input event. It refuses when chat is off or the cooldown runs, trims long
    /// text, turns "tt" or "TT" into a level share with its own cooldown, rewrites the last panel
    /// line and sends "[OI]".
    /// </summary>
    void OnInputInfo()
    {
        if (!openOnline)
        {
            return;
        }

        string errorInfo = null;

        if (!ExtendedSetInfoData.GetInstance().openOLI)
        {
            errorInfo = ("<color=red>发送信息失败：</color>未开启多人游戏聊天");
        }
        else if (minSendInputInfoTime_ > 0)
        {
            errorInfo = ("<color=red>发送信息失败：</color>还需要等待<color=yellow> " + minSendInputInfoTime_.ToString("f1") + " </color>秒才能继续发送");
        }


        if (errorInfo != null)
        {
            AddErrorInfo(errorInfo);
            return;
        }

        if (openOnline && User.GetUserInfo() != null)
        {
            string content = UI_InfoInputBox.inputInfo;

            if (content != null && content.Length > 0)
            {
                nm.type = "[OI]";

                // Example: with maxInfoLength 10, a 15-character message becomes its first 10
                // characters followed by "...".
                if (maxInfoLength > 0 && content.Length > maxInfoLength)
                {
                    content = content.Substring(0, maxInfoLength) + "...";
                }

                OnlineInfo oi = new OnlineInfo();
                oi.playerID = User.GetUserID();
                oi.playerName = User.GetUserName();


                //关卡消息
                if (content.Equals("tt") || content.Equals("TT"))
                {
                    if (minSendGameInfoTime_ <= 0)
                    {

                        GameInfoData gid = GameData.GetInstance().gid;

                        content = "我正在游玩 <color=yellow> " + gid.author + " </color> 创作的 <color=yellow>" + gid.name + "</color>";

                        if (!gid.IsBelvanexPath)
                        {
                            oi.gid = gid;
                        }

                        minSendGameInfoTime_ = minSendGameInfoTime;

                    }
                    else
                    {
                        errorInfo = ("<color=red>推图失败：</color>还需要等待<color=yellow> " + minSendGameInfoTime_.ToString("f1") + " </color>秒才能继续发送");
                        AddErrorInfo(errorInfo);
                        return;
                    }
                }

                oi.content = "[" + oi.playerName + "]: " + content;

                // Overwrites the latest panel line with the formatted text instead of adding a new
                // one.
                UI_InfoPanel.UI_TextInfo ti = UI_InfoPanel.UI_TextInfo.lastCreatedTextInfo;
                if (ti != null)
                {
                    ti.Set(oi.content, -1);
                }

                nm.data = oi;
                netManager.SendToServer(nm);

                minSendInputInfoTime_ = minSendInputInfoTime;
            }
        }


    }

    #endregion



    #region connection

    /// <summary>
    /// On success it marks the mode online and creates the recorder for the player unit once; the
    /// recorder survives reconnects. It then allocates the shared nm and goi and sends "[CI]". On
    /// failure it shows the error and closes the manager.
    /// </summary>
    void OnConnectionServerEnd(NetCallbackInfo nci)
    {
        if (nci.be)
        {
            openOnline = true;



            if (ur == null)
            {
                ur = UnitREC.Create(Unit.GetPlayerUnit(), gd.gid.id, false);
                // Recording is not capped by time; UpUnitRec instead clears the recorder after
                // 1000 actions.
                ur.useMaxRecTime = false;
            }

            nm = new NetMessage();
            goi = new GameOnlineInfo();



            nm.type = "[CI]";

            ClientInfo ci = new ClientInfo();
            ci.gameID = gd.gid.id;
            ci.levelID = LevelManager.CurrentLevel.ld.id;
            ci.playerID = User.GetUserID();
            ci.playerName = User.GetUserName();
            ci.gp = Data.GamePlatform;
            ci.ver = Data.GetGameVer();

            nm.data = ci;

            netManager.SendToServer(nm);

            SetOLText(connectionCount != 1);
        }
        else
        {

            UI_InfoPanel.AddInfo("\n<color=red>连接多人模式失败\n" + nci.error + "</color>", -1);
            netManager.Close();
        }
    }

    #endregion

    #region Control

    /// <summary>
    /// Draws the online toggle and, when online mode is on, the chat toggle. Clicking a line flips
    /// the matching stored setting through SetState_Auto or SetInfoState_Auto.
    /// </summary>
    void SetOLText(bool clear = true)
    {
        if (clear)
        {
            UI_InfoPanel.ClearInfo();
        }


        if (!ExtendedSetInfoData.GetInstance().openOL)
        {
            UI_InfoPanel.AddInfo("\n已<color=red>关闭</color>多人游戏模式\n<color=grey> - 点击此处开启</color>", 5)
             .SetCallback(SetState_Auto);
        }
        else
        {
            UI_InfoPanel.AddInfo("\n已<color=yellow>开启</color>多人游戏模式\n<color=grey> - 点击此处关闭</color>", 5)
            .SetCallback(SetState_Auto);


            if (ExtendedSetInfoData.GetInstance().openOLI)
            {
                UI_InfoPanel.AddInfo("\n已<color=yellow>开启</color>聊天\n<color=grey> - 点击此处关闭</color>\n", 5)
                .SetCallback(SetInfoState_Auto);
            }
            else
            {
                UI_InfoPanel.AddInfo("\n已<color=red>关闭</color>聊天\n<color=grey> - 点击此处开启</color>\n", 5)
            .SetCallback(SetInfoState_Auto);
            }

        }


    }



    #endregion

    #region net

    /// <summary>
    /// Dispatches by tag: "[S]" carries a remote action batch, "[SE]" ends an upload round, "[SI]"
    /// delivers sync settings, and "[I]" is chat, shown only when chat is on. Other tags are
    /// ignored.
    /// </summary>
    void OnRead(NetCallbackInfo nci)
    {
        if (nci.type.Equals("[S]"))
        {
            OnSyncInfoEnd(nci.GetData<UnitRECInfo>());
        }
        else if (nci.type.Equals("[SE]"))
        {
            OnSyncInfoEnd();
        }
        else if (nci.type.Equals("[SI]"))
        {
            // This local si hides the server-info field; only sync settings are read here.
            SyncInfo si = nci.GetData<SyncInfo>();

            updateFrame = si.updateFrame;
            updateTime = si.updateTime;

            waitUpdateTime = si.waitUpdateTime;

            RECWaitTime = si.RECWaitTime;
            maxRECWaitTime = si.maxRECWaitTime;

            maxInfoLength = si.maxInfoLength;
            isAdministrator = si.isAdministrator; //是管理员
            // The user counts as an administrator if the server says so or the local user info
            // reports it.
            if (!isAdministrator)
            {
                if (User.GetUserInfo() != null && User.GetUserInfo().IsOLAdm())
                {
                    isAdministrator = true;
                }
            }

            SetServerRECInfoSync(si.openServerRECInfoSync);
        }
        else if (nci.type.Equals("[I]"))
        {
            if (ExtendedSetInfoData.GetInstance().openOLI)
            {
                OnSyncInputInfo(nci);
            }
        }
    }
    /// <summary>
    /// Adds the chat line and stores the OnlineInfo on it for click handlers. Shared levels get a
    /// join callback; for administrators, other lines not from "System" open the admin menu.
    /// </summary>
    void OnSyncInputInfo(NetCallbackInfo nci)
    {
        OnlineInfo oi = nci.GetData<OnlineInfo>();
        if (oi != null)
        {


            UI_InfoPanel.UI_TextInfo ti = UI_InfoPanel.AddInfo(oi.content, -1);
            ti.SetValue(oi);

            if (oi.gid != null)
            {
                ti.Set(oi.content + " - (<color=red>点击加入游戏</color>)", -1);
                ti.SetCallback(JoinGame);
            }
            else if (isAdministrator && oi.playerID != "System")
            {
                ti.SetCallback(OnClickInputInfo);
            }
        }
    }

    void JoinGame(UI_InfoPanel.UI_TextInfo ti)
    {
        OnlineInfo oi = ti.GetValue<OnlineInfo>();
        if (oi != null && oi.gid != null)
        {
            Game.LoadGame(oi.gid.id);
        }
    }

    /// <summary>
    /// 设置多人游戏管理员状态
    /// </summary>
    /// <param name="ti"></param>
    void OnClickInputInfo(UI_InfoPanel.UI_TextInfo ti)
    {

        // OnClickSBP maps menu index 0 to message, 1 to warn and 2 to ban, so the order of these
        // entries matters.
        UI_SelectBoxPanel usbp = UI_SelectBoxPanel.Create("管理员操作 - " + ti.text);

        usbp.Add("发送消息").SetValue(ti);

        usbp.Add("警告一次").SetValue(ti);
        usbp.Add("账号封禁").SetValue(ti);



        usbp.AddCanacel();

        usbp.E_OnSelect += OnClickSBP;
    }

    /// <summary>
    /// 玩家点击管理面板
    /// </summary>
    /// <param name="sb"></param>
    void OnClickSBP(UI_SelectBox sb)
    {
        // Rebuilds aoc from the clicked line's OnlineInfo. The send happens later from the input
        // box or confirm dialog, which read the aoc field, so opening another menu first changes
        // what gets sent.
        if (sb.GetValue() == null || !(sb.GetValue() is UI_InfoPanel.UI_TextInfo))
        {
            return;
        }

        UI_InfoPanel.UI_TextInfo ti = (UI_InfoPanel.UI_TextInfo)sb.GetValue();

        OnlineInfo oi = ti.GetValue<OnlineInfo>();
        if (oi == null)
        {
            return;
        }

        aoc = new AOControl();
        aoc.id = User.GetUserID();
        aoc.name = User.GetUserName();

        aoc.targetID = oi.playerID;
        aoc.targetName = oi.playerName;
        aoc.targetInfo = oi.content;



        if (sb.index == 0)
        {
            aoc.type = "[AO_I]";


            UI_TextInputBox.Create(SendAOControl_Info, "向 [" + aoc.targetName + "] 发送系统信息");
        }
        else if (sb.index == 1) //警告一次
        {
            aoc.type = "[AO_W]";


            UI_Confirmed.Create("你确定要警告 [" + aoc.targetName + "] 吗", "请确定以下内容是否有违规\n [" + aoc.targetInfo + "]", SendAOControl);
        }
        else if (sb.index == 2)
        {
            aoc.type = "[AO_B]";

            UI_Confirmed.Create("你确定要封禁 [" + aoc.targetName + "] 吗", "请确定以下内容是否有违规\n [" + aoc.targetInfo + "]", SendAOControl);
        }

    }

    /// <summary>
    /// 发送系统消息(从输入框返回)
    /// </summary>
    /// <param name="info"></param>
    void SendAOControl_Info(string info)
    {
        if (aoc != null)
        {
            aoc.info = info;

            SendAOControl();
        }
    }

    /// <summary>
    /// 发送管理员操作消息
    /// </summary>
    void SendAOControl()
    {
        if (netManager == null)
        {
            return;
        }

        nm.type = "[AOC]";

        nm.data = aoc;
        if (aoc != null)
        {
            netManager.SendToServer(nm);
        }
    }


    /// <summary>
    /// 与服务器的同步结束
    /// </summary>
    void OnSyncInfoEnd()
    {
        isRECInfoUpEnd = true;
    }

    /// <summary>
    /// Setting isRECInfoUpEnd to the same value lets the first upload go out at once when sync is
    /// turned on.
    /// </summary>
    void SetServerRECInfoSync(bool be)
    {
        openServerRECInfoSync = be;
        isRECInfoUpEnd = be;
    }


    #endregion

    /// <summary>
    /// 连接服务(获取地址)
    /// </summary>
    public void ConnectToServer()
    {
        gd = GameData.GetInstance();
        if (gd == null)
        {
            return;
        }

        ClientControl.Send(new JsonTI() { type = "[OL_C]", gid = gd.gid }, OnConnectToServerEnd); //获取地址
    }

    void OnConnectToServerEnd(JsonTI jti)
    {
        if (jti.content == "Y")
        {
            ServerInfo si = new ServerInfo();


            si.ip = "203.0.113.10";

            si.port = 6000;

            RunNet(si);
        }

    }



    /// <summary>
    /// 游戏人物操作
    /// </summary>
    /// <param name="uris"></param>
    void Add(UnitRECInfo[] uris)
    {
        for (int i = 0; i < uris.Length; i++)
        {
            Add(uris[i]);
        }
    }

    /// <summary>
    /// 游戏人物操作
    /// </summary>
    /// <param name="uri"></param>
    void Add(UnitRECInfo uri)
    {
        UnitPlayback up = GetUnitPlayback(uri.playerID);

        if (up == null)
        {
            AddUnitPlayback(uri);
        }
        else
        {
            up.AddUnitRECAction(uri.uras);
            up.uri.id = uri.id;


            if (up.GetLevel() != LevelManager.CurrentLevel)
            {
                up.SetLevel(LevelManager.CurrentLevel);
            }

            up.noUraWaitTime = 0;
        }

        if (up != null && ExtendedSetInfoData.GetInstance().playerOLAlpha > 0)
        {
            Debug.Log(ExtendedSetInfoData.GetInstance().playerOLAlpha);
            up.SetAlpha(ExtendedSetInfoData.GetInstance().playerOLAlpha);
        }

    }

    /// <summary>
    /// 获得一个UnitPlayback
    /// </summary>
    /// <param name="playerID"></param>
    /// <returns></returns>
    UnitPlayback GetUnitPlayback(string playerID)
    {
        foreach (UnitPlayback up in upList)
        {
            if (playerID.Equals(up.uri.playerID))
            {
                return up;
            }
        }

        return null;
    }

    /// <summary>
    /// 移除单个UnitPlayback
    /// </summary>
    /// <param name="up"></param>
    void RemoveUnitPlayback(UnitPlayback up)
    {
        upList.Remove(up);
        up.Delete();
    }

    /// <summary>
    /// 清空所有的UnitPlayback
    /// </summary>
    void ClearUnitPlayback()
    {
        if (upList == null)
        {
            return;
        }

        // The paired i++, i-- keeps i at 0, so each pass deletes and removes the first entry until
        // the list is empty.
        for (int i = 0; i < upList.Count; i++, i--)
        {
            upList[i].Delete();
            upList.RemoveAt(i);
        }
    }

    List<UnitPlayback> upList; //主角列表
    /// <summary>
    /// 增加一个UnitPlayback
    /// </summary>
    /// <param name="uri"></param>
    void AddUnitPlayback(UnitRECInfo uri)
    {
        UnitPlayback up = UnitPlayback.Create(uri);
        up.uri = uri;
        upList.Add(up);

        // autoDelete is turned off; these playbacks are removed by FixedUpdate's timeouts or by
        // ClearUnitPlayback.
        up.autoDelete = false;
    }


    /// <summary>
    /// 自动更新用户信息
    /// </summary>
    void UpUnitRec()
    {





        goi.uri = UnitRECInfo.Create(User.GetUserInfo(), ur.GetURAS(lastSyncIndex_));
        goi.uri.SetAni(ur.GetUnit());
        goi.uri.id = ur.GetURAListCount();

        goi.gameID = gd.gid.id;
        goi.levelID = LevelManager.CurrentLevel.ld.id;

        Unit u = ur.GetUnit();
        if (u != null)
        {
            goi.pos = VectorData.Create(u.GetPos()); //添加推图点信息




            if (goi.uri != null && goi.uri.uras != null && goi.uri.uras.Length > 0)
            {
                UnitRECAction ura = goi.uri.uras[0];
                if (u.ua != null && ura.ani == null)
                {
                    ura.ani = u.ua.GetCurrentAnimationName();
                }

                if (ura.scale == null)
                {
                    ura.scale = VectorData.Create(u.GetScale());
                }

                if (ura.levelID == null)
                {
                    ura.levelID = goi.levelID;
                }
            }
        }





        lastSyncIndex_ = goi.uri.id;

        updateTime_ = 0;

        // Blocks further uploads until "[SE]" arrives, when server sync is on.
        isRECInfoUpEnd = false;

        // Caps the recorder at 1000 actions; the index restarts at 0 so Update compares against
        // the emptied list.
        if (ur.GetURAListCount() > 1000)
        {
            ur.ClearURA();

            lastSyncIndex_ = 0;
        }

        nm.type = "[OL_U]"; //监听UnitRECInfo

        nm.data = goi;

        netManager.SendToServer(nm);
    }


    /// <summary>
    /// 与服务器的同步结束
    /// </summary>
    /// <param name="uris"></param>
    void OnSyncInfoEnd(UnitRECInfo[] uris)
    {
        if (uris != null)
        {
            if (upList == null)
            {
                upList = new List<UnitPlayback>();
            }



            Add(uris);
        }
    }

    /// <summary>
    /// Handles "[S]" and creates upList on first use so that GetUnitPlayback and FixedUpdate have a
    /// list.
    /// </summary>
    void OnSyncInfoEnd(UnitRECInfo uri)
    {
        if (uri != null)
        {
            if (upList == null)
            {
                upList = new List<UnitPlayback>();
            }

            Add(uri);
        }
    }

    int lastSyncIndex_;
    /// <summary>
    /// Advances each remote playback and removes one that has waited past maxRECWaitTime, or past
    /// RECWaitTime while not playing "Idle". Example: with RECWaitTime 2 and maxRECWaitTime 10, a
    /// silent walking player goes after 2, and an idle one after 10.
    /// </summary>
    void FixedUpdate()
    {
        if (!openOnline)
        {
            return;
        }



        if (upList != null)
        {
            for (int i = 0; i < upList.Count; i++)
            {
                UnitPlayback up = upList[i];
                up.Run(false);

                if ((maxRECWaitTime > 0 && up.noUraWaitTime > maxRECWaitTime) //超时等待上限
                    ||
                    (RECWaitTime > 0 && up.noUraWaitTime > RECWaitTime && (!up.AnimationNameComparison("Idle")))
                    )
                {
                    RemoveUnitPlayback(up);
                    // Steps back so the element that moved into the removed slot is not skipped.
                    i--;
                }
            }
        }
    }

    void Update()
    {
        #region Min时间记录
        if (minSendInputInfoTime_ > 0)
        {
            minSendInputInfoTime_ -= Time.deltaTime;
        }

        if (minSendGameInfoTime_ > 0)
        {
            minSendGameInfoTime_ -= Time.deltaTime;
        }


        // Delayed reconnect requested by OnDisconnect; it fires once when the timer crosses zero.
        if (reOpenOLTime > 0)
        {
            reOpenOLTime -= Time.deltaTime;

            if (reOpenOLTime <= 0)
            {
                ReOpenOL_();
            }
        }

        #endregion

        if (openOLTextTime > 0)
        {
            openOLTextTime -= Time.deltaTime;

            if (openOLTextTime <= 0)
            {
                SetOLText(false);
            }
        }


        if (openOnline)
        {


            if (ur == null || (openServerRECInfoSync && (!isRECInfoUpEnd)))
            {
                return;
            }




            // Uploads only when new actions exist, using the first rule that applies: updateFrame
            // new actions, idle past waitUpdateTime, or updateTime accumulated. Example: with
            // updateFrame 10, 12 new actions upload at once, while 4 leave it to the time rules.
            if (lastSyncIndex_ != ur.GetURAListCount())
            {
                if (updateFrame > 0 && ur.GetURAListCount() - lastSyncIndex_ >= updateFrame) //x帧自动上传
                {
                    UpUnitRec();
                }
                else if (waitUpdateTime > 0 && ur.GetWaitTime() > waitUpdateTime) //x秒没动作、自动上传
                {
                    UpUnitRec();
                }
                else if (updateTime > 0 && updateTime_ < updateTime) //x秒自动上传
                {
                    updateTime_ += Time.deltaTime;
                    if (updateTime_ >= updateTime)
                    {
                        UpUnitRec();
                    }
                }
            }
        }
    }
}
