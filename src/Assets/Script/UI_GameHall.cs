/*
 * A game hall panel where the player picks a game file and a mode, then loads the game scene,
 * either alone or in a LAN session. The host runs a UDP responder thread on port 6000 that replies
 * to port 6001 with its hall name and IP. It then relays the player list, the chosen file name and
 * the mode through NetManager using the bracketed message tags, while clients mirror what arrives
 * and report back whether they own the same file. Static fields keep the last game, mode, player
 * array and close/start flags between openings, so Awake and OnEnable can restore them. Starting
 * may first detour through a server download, a playback-user pick or an archive picker before
 * StartGame_ loads the scene.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public class UI_GameHall : MonoBehaviour
{
    public UI_PlayerInfoPanel pip;//获取玩家信息
    public UI_GameInfo_External gie;//游戏的信息
    public Button startGameButton;
    public Button selectGameButton;//选择游戏的按钮
    public Dropdown gameModeDD;//选择游戏模式
    private GameInfo gi = null;//本地玩家选中的属性
    /// <summary>
    /// Caption text of the mode dropdown, recorded in StartGame and matched back to an option in
    /// Awake.
    /// </summary>
    private static string lastSelectGameMode = null;
    /// <summary>
    /// Snapshot of the players taken in StartGame; OnEnable refills the player panel from it, and
    /// networked sessions clear it.
    /// </summary>
    private static PlayerInfo[] pis = null;//玩家信息
    private UI_GameFielSelectPanel gfsp = null;//游戏存档选择面板
    /// <summary>
    /// When "gdp", SelectGameFile opens the display panel directly and resets this; Close also
    /// resets it.
    /// </summary>
    public static string defOpenValue;

    /// <summary>
    /// Modes are identified purely by these texts: StartGame_ compares the dropdown caption against
    /// them to choose GameMode, and the host sends the caption text to clients.
    /// </summary>
    public const string GAMEMODE_N = "暂无";
    public const string GAMEMODE_D = "常规模式";
    public const string GAMEMODE_C = "竞速模式";
    public const string GAMEMODE_P = "录像回放";

    /// <summary>
    /// User IDs picked from the ranking list for playback; StartGame requests them while this is
    /// null and the mode is playback.
    /// </summary>
    private string[] uRecArray;
    /// <summary>
    /// Serialized to JSON and sent as the reply to each broadcast probe.
    /// </summary>
    public class GameHallInfo
    {
        public string name;//玩家创建游戏名字
        public string ip;//主机的IP
    }

    /// <summary>
    /// Set when a game starts; Awake reapplies it so the hall reopens with the same game selected.
    /// </summary>
    private static GameInfo lastSelectGameInfo = null;
    private bool isLoadGameScene = false;//是否加载过游戏场景
    private GameData gd = null;//游戏流程数据
    private bool isHost;//是否是主机
    private bool isNet;
    private Socket receiveSocekt;//接收广播的套接字
    /// <summary>
    /// Polled by the broadcast thread between datagrams; OnEnable clears it and OnDisable sets it.
    /// </summary>
    private static bool isClose = false;
    /// <summary>
    /// Tells OnDisable whether to keep the network connection for the game (only reset callbacks)
    /// or close NetManager entirely.
    /// </summary>
    private static bool isStartGame = false;
    private GameHallInfo ghi;
    //玩家信息传输内容
    public const string SETPLAYERINFOARRAY = "[SetPlayerInfoArray]";//设置玩家信息
    public const string SETGAMEMODE = "[SetGameMode]";//设置游戏模式
    public const string REJOIN = "[ReJoin]";
    public const string OKJOIN = "[OKJoin]";
    public const string SETGAMEFILE = "[SetGameFile]";
    public const string ADDPLAYERINFO = "[AddPlayerInfo]";
    public const string UPDATEPLAYERINFO = "[UpdatePlayerInfo]";//更新玩家信息
    public const string STARTGAME = "[StartGame_GameHall]";
    public const string GETPLAYERINFO = "[GetPlayerInfo]";
    public const string RemovePLAYERINFO = "[RemovePlayerInfo]";

    /// <summary>
    /// File name received from the host with SETGAMEFILE; CheckError looks for a local game with
    /// the same name.
    /// </summary>
    private string hostFileName;
    private void Awake()
    {
        // Hidden until SelectGameFileEnd receives a non-null game.
        startGameButton.gameObject.SetActive(false);//游戏开始按钮
        gameModeDD.onValueChanged.AddListener(OnSelectGameMode);
        // isNet is still false here, so the dropdown is filled with the single "none" option.
        SetGameModeDD(null);
        // Restore the previous selection and move UI focus to the select button.
        if (lastSelectGameInfo != null)
        {
            SelectGameFileEnd(lastSelectGameInfo);
            UI_NodeManager nodeManager = gie.GetComponent<UI_NodeManager>();
            if (nodeManager != null)
            {
                nodeManager.SetCurrentNode(selectGameButton.GetComponentInParent<UI_Node>(), false);
            }
        }
        if (lastSelectGameMode != null)
        {
            // No break, so the last option with matching text wins; an unmatched name leaves the
            // value unchanged.
            for (int i = 0; i < gameModeDD.options.Count; i++)
            {
                if (gameModeDD.options[i].text == lastSelectGameMode)
                {
                    gameModeDD.value = i;
                    gameModeDD.captionText.text = lastSelectGameMode;
                }
            }
        }
        // Closing through the node manager hides the whole hall.
        GetComponentInChildren<UI_NodeManager>().E_OnClose += Close;
    }
    /// <summary>
    /// 选择游戏文件
    /// </summary>
    public void SelectGameFile()
    {
        if (defOpenValue == "gdp")
        {
            //直接创建
            UI_GameDisplayPanel gdp = UI_GameDisplayPanel.Create();
            // Uses the display panel's own select panel so the cancel handler below can be
            // attached to it.
            gfsp = gdp.gfsp;
            defOpenValue = null;
        }
        else if (UI_GameFielSelectPanel.lastGffi != null)
        {
            //尝试找到上次选中的游戏，作为打开的目标对象
            gfsp = UI_GameFielSelectPanel.CreateFind(UI_GameFielSelectPanel.lastGffi, new UI_GameFielSelectPanel.D_OnClickSelectButton(SelectGameFileEnd_Callback));
        }
        else
        {
            //如果没有找到则越过寻找对象 直接打开
            gfsp = UI_GameFielSelectPanel.Create(new UI_GameFielSelectPanel.D_OnClickSelectButton(SelectGameFileEnd_Callback));
        }
        // Every branch assigns gfsp, so the cancel handler is attached whichever panel was opened.
        gfsp.E_OnClickCancelButton += OnCanacelSelectGameFile;
    }
    /// <summary>
    /// 取消选择游戏存档
    /// </summary>
    private void OnCanacelSelectGameFile()
    {
        // A host that cancels keeps its current game, a client re-syncs to the host's file, and
        // offline play closes the hall.
        if (isNet)
        {
            //如果是联机状态并且不是主机//返回正确的内容
            if (!isHost)
            {
                CheckError();
            }
        }
        else
        {
            //不是联机状态，直接退出
            Close();
        }
    }

    /// <summary>
    /// 选择游戏文件成功
    /// </summary>
    /// <param name="gi"></param>
    public void SelectGameFileEnd_Callback(GameInfo gi)
    {

        // Clients cannot choose; CheckError restores the host's file before the message is shown.
        if (isNet && !isHost)
        {
            CheckError();
            UI_InfoBox.Create("无法选择游戏！", "只有主机才能选择游戏！");
            return;
        }
        SelectGameFileEnd(gi);
        // After a valid pick, focus moves to the start button.
        UI_NodeManager nodeManager = gie.GetComponent<UI_NodeManager>();
        if (nodeManager != null)
        {
            nodeManager.SetCurrentNode(startGameButton.GetComponent<UI_Node>(), false);
        }
    }
    /// <summary>
    /// 选择游戏文件成功
    /// </summary>
    /// <param name="gi"></param>
    public void SelectGameFileEnd(GameInfo gi)
    {
        // Called from Awake, the picker callback and CheckError; gfsp is null when it comes from
        // Awake.
        this.gi = gi;//记录游戏文件信息
        if (gfsp != null)
        {
            gfsp.Close();//关闭选择游戏保存界面
        }
        //设置游戏信息（在GameInfo界面显示游戏信息）
        if (gi == null)
        {
            startGameButton.gameObject.SetActive(false);//游戏开始按钮
            gie.Set(null);
            SetGameModeDD(null);//选择游戏模式
        }
        else
        {
            startGameButton.gameObject.SetActive(true);//游戏开始按钮
            SetGameModeDD(gi);//选择游戏模式
            gie.Set(gi);
            // SendSetGameFileMessage also sends the current mode, so clients receive both.
            if (isHost)
            {
                //发送游戏文件给别的玩家
                SendSetGameFileMessage();
            }
        }
    }
    /// <summary>
    /// 设置游戏模式下拉列表
    /// </summary>
    /// <param name="gi"></param>
    private void SetGameModeDD(GameInfo gi)
    {
        //如果是网络模式并且不是主机
        if (isNet && !isHost)
        {
            // Clients never rebuild options; their dropdown text is overwritten by SETGAMEMODE
            // messages instead.
            return;
        }
        gameModeDD.ClearOptions();
        if (gi == null)
        {
            Dropdown.OptionData od = new Dropdown.OptionData();
            od.text = GAMEMODE_N;
            gameModeDD.options.Add(od);
        }
        else if (gi.gad != null)
        {
            gameModeDD.gameObject.SetActive(true);
            Dropdown.OptionData od = new Dropdown.OptionData();
            od.text = GAMEMODE_D;
            gameModeDD.options.Add(od);
            od = new Dropdown.OptionData();
            od.text = GAMEMODE_C;
            gameModeDD.options.Add(od);
            od = new Dropdown.OptionData();
            od.text = GAMEMODE_P;
            gameModeDD.options.Add(od);
        }
        if (gameModeDD.options.Count > 0)
        {
            // Clamp a stale index: value 2 from the three-mode list becomes 0 when only the "none"
            // option remains. Assigning value raises onValueChanged, which on a host broadcasts
            // the mode.
            if (gameModeDD.value >= gameModeDD.options.Count)
            {
                gameModeDD.value = 0;
            }
            // The caption is set by hand because the options list was edited directly.
            gameModeDD.captionText.text = gameModeDD.options[gameModeDD.value].text;
        }
    }
    /// <summary>
    /// 选择游戏模式
    /// </summary>
    /// <param name="value"></param>
    private void OnSelectGameMode(int value)
    {
        // The index is ignored; SendSetGameModeMessage sends the caption text.
        if (isHost)
        {
            //发送游戏模式给别的玩家
            SendSetGameModeMessage();
        }
    }
    /// <summary>
    /// Download finished; StartGame runs again and now finds a matching cached copy.
    /// </summary>
    private void DownGameEnd(UI_ServerDownPanel sdp)
    {
        StartGame();
    }

    public void SelectUREC()
    {
        // Results arrive asynchronously in GetRLEnd.
        RankingList.GetRankingList(gi, GetRLEnd,17);
    }
    private void GetRLEnd(JsonTI jti)
    {
        UI_RankingList urlp = UI_RankingList.Create(null,jti.rl,true);
        // The chosen entries come back through OnSelectURECEnd.
        urlp.E_OnSelect += OnSelectURECEnd;
    }
    private void OnSelectURECEnd(System.Collections.Generic.List<UI_RankingListInfo> list)
    {
        Debug.Log(list == null ? 0 : list.Count);
        // A null list leaves uRecArray as it was.
        if(list!=null)
        {
            uRecArray = new string[list.Count];
            for (int i = 0; i < list.Count;i++)
            {
                uRecArray[i] = list[i].GetUserID();
            }
        }
        // Re-enter StartGame now that playback IDs may be set.
        StartGame();
    }

    /// <summary>
    /// 开始游戏
    /// </summary>
    public void StartGame()
    {
        // Read first, so the mode is remembered even if the start is aborted below.
        lastSelectGameMode = gameModeDD.captionText.text;
        // Playback needs recordings; this detours through the ranking list and returns via
        // OnSelectURECEnd.
        if (uRecArray == null && lastSelectGameMode == GAMEMODE_P)
        {
            SelectUREC();
            return;
        }
        // Guards against missing game data and a second scene load.
        if (gi == null || gi.gid == null || isLoadGameScene)
        {
            return;
        }
        // A game only on the server uses a cached copy in a fixed folder. Cached ver 3 against
        // server ver 4, or a different id, forces a fresh download; cached ver 4 against server
        // ver 4 reuses the cache.
        if (gi.gid.LocalPath == null && gi.gid.GetServerFullPath() != null)
        {
            string downPath = Data.ServerDownloadPath + "/缓存游戏";
            downPath += "/AG_缓存游戏";
            GameInfoData lastGid = GameEditor.GameFileToData<GameInfoData>(downPath, null);
            if (lastGid == null || lastGid.id != gi.gid.id || lastGid.ver < gi.gid.ver)
            {
                // The folder is emptied so stale files from an older download cannot mix with the
                // new one.
                if (!Directory.Exists(downPath))
                {
                    Directory.CreateDirectory(downPath);
                }
                else
                {
                    Directory.Delete(downPath, true);
                    Directory.CreateDirectory(downPath);
                }
                // The panel closes itself and calls DownGameEnd, which restarts this method.
                UI_ServerDownPanel sdp = UI_ServerDownPanel.Create(gi.gid.GetServerFullPath(), gi.gid.id, downPath, DownGameEnd);
                sdp.autoClose = true;
                return;
            }
            else
            {
                // Swap in the cached data and point it at the download folder, so the new-style
                // full path is used below.
                gi.gid = lastGid;
                gi.gid.SetFileFullPath_New(downPath);
            }
        }
        // The snapshot becomes both the static roster and PlayerManager's game player array.
        pis = pip.GetAllPlayerInfo();//获取本地玩家信息
        PlayerManager.gamePlayerInfoArray = pis;//设置游戏玩家的数组
        if (isNet && isHost)
        {
            // The host refuses to start while any player has an error set (reported by clients
            // through CheckError), and tells clients to start only after every player is clear.
            for (int i = 0; i < pis.Length; i++)
            {
                if (pis[i].error != null)//如果玩家出错
                {
                    UI_InfoBox.Create("无法开始游戏！", pis[i].name + " " + pis[i].error);//就显示错误
                    return;
                }
            }
            //发送游戏启动信息
            SendStartGameMessage();
        }
        // Remembered so Awake can restore it next time the hall opens.
        lastSelectGameInfo = gi;
        PlayerInfoManager.GetInstance().SavePlayerInfo();
        // Prefer the new-style full path (set for cached downloads); otherwise load by path and
        // file name.
        if (gi.gid.GetFileFullPath_New() != null)
        {
            gd = GameData.Create(gi.gid.GetFileFullPath_New());
        }
        else
        {
            gd = GameData.Create(gi.gid.GetFilePath(), gi.gid.GetFileName());
        }
        // A load failure aborts quietly; isStartGame stays false, so OnDisable would still close
        // the network.
        if(gd==null)
        {
            return;
        }
        // From here on OnDisable keeps the network connection for the game.
        isStartGame = true;
        gd.gid.IsLocatedOnTheServer = gi.gid.IsLocatedOnTheServer;
        // Offline: playback skips archives, archive-using games open a picker whose callback
        // passes the slot, and other games use slot 0 with a loaded or newly created archive
        // array.
        if (!isNet)//不是网络的时候直接开始游戏
        {
            if (lastSelectGameMode == GAMEMODE_P)
            {
                StartGame_();
            }
            else if (gd.Gatd.useGameArchive)//需要选择游戏存档
            {
                UI_GameArchive gas = UI_GameArchive.Create(gd, StartGame_Callback);
                gd.gameArchiveDataArray = gas.gaad;
            }
            else
            {
                GameArchiveArrayData gaad = GameArchiveArray.Load(GameData.GetInstance());
                if(gaad==null)
                {
                    gaad = GameArchiveArrayData.Create();
                }
                gd.gameArchiveDataArray = gaad;
                StartGame_Callback(0);
            }
        }
        else//是网络的时候
        {
            // Networked games go straight to the scene without archive selection.
            StartGame_();
        }
    }

    private void StartGame_()
    {
        if (gi != null && gi.gid != null && !isLoadGameScene)
        {

            // Set before loading so later calls from StartGame or callbacks do nothing.
            isLoadGameScene = true;
            Scene.LoadGameScene(gi.gid.GetFileName());//加载相应的游戏场景
            if (isNet)
            {
                Game.gli.loadMode = GameLoadInfo.GameLoadMode.Custom_Net;
            }
            else
            {
                Game.gli.loadMode = GameLoadInfo.GameLoadMode.Custom;
            }
            // The caption text picks GameMode; any other text, such as the "none" option, leaves
            // gameMode unchanged.
            if (lastSelectGameMode == GAMEMODE_D)
            {
                Game.gli.gameMode = GameMode.None;
            }
            else if (lastSelectGameMode == GAMEMODE_C)
            {
                Game.gli.gameMode = GameMode.Competitive;
            }
            else if (lastSelectGameMode == GAMEMODE_P)
            {
                Game.gli.gameMode = GameMode.Playback;
            }
            Game.gli.uRecArray = uRecArray;
        }
    }

    /// <summary>
    /// Slot index from the archive picker, or 0 when the game uses no archive picker.
    /// </summary>
    private void StartGame_Callback(int gameArchiveIndex)
    {
        gd.gameArchiveIndex = gameArchiveIndex;
        StartGame_();
    }

    public void Open()
    {
        gameObject.SetActive(true);
        // Refreshes player 0's name from the logged-in user.
        SetDefPlayerInfo();
    }
    public void Close()
    {
        gameObject.SetActive(false);
        defOpenValue = null;
    }

    /// <summary>
    /// Clients cannot change the mode or start; OnDisable makes both controls interactable again.
    /// </summary>
    private void SetNet(bool isHost)
    {
        isNet = true;
        this.isHost = isHost;
        if(!isHost)
        {
            gameModeDD.interactable = false;
            startGameButton.interactable = false;
        }
    }

    /// <summary>
    /// 打开联机界面 作为服务器
    /// </summary>
    public void Open_Net()
    {
        // The host starts from an empty roster and names the hall after its own player with the "
        // 的游戏" suffix.
        PlayerInfoManager.GetInstance().Clear();
        pis = null;
        PlayerInfo pi = GetNetPlayerInfo();
        ghi = new GameHallInfo();
        ghi.name = pi.name + " 的游戏";
        ghi.ip = GetLocalIP();
        // GetLocalIP returns an empty string on failure, so hosting is abandoned before switching
        // to net mode.
        if (ghi.ip == null || ghi.ip.Length <= 0)
        {
            UI_InfoBox.Create("无法创建游戏！", "解析IP地址失败！");
            return;
        }
        pi.isHost = true;
        SetNet(true);
        pip.SetNet(true);
        pip.SetIP(ghi.ip);
        Open();
        // Handlers are assigned after InitCallback resets them.
        NetManager.GetInstance().InitCallback();
        NetManager.GetInstance().De_ClientConnection = OnClientConnection;
        NetManager.GetInstance().De_Disconnect = OnClientDisconnect;
        NetManager.GetInstance().De_Read = OnRead;
        //看见广播后做出响应
        Thread t = new Thread(ReceiveBroadcast);
        t.Start();
    }

    /// <summary>
    /// 打开联机界面 玩家加入
    /// </summary>
    public void Join_Net()
    {
        // The client announces itself; the host's ADDPLAYERINFO handling replies with the full
        // roster, then the file and mode.
        PlayerInfo pi = GetNetPlayerInfo();
        SetNet(false);
        pip.SetNet(false);
        Open();
        NetManager.GetInstance().InitCallback();
        NetManager.GetInstance().De_Disconnect = OnServerDisconnect;
        NetManager.GetInstance().De_Read = OnRead;
        NetMessage nm = NetMessage.Create(ADDPLAYERINFO, pi);
        NetManager.GetInstance().SendToServer(nm);
    }

    private PlayerInfo SetDefPlayerInfo()
    {
        // Index 0 is always the local player.
        PlayerInfo pi = PlayerInfoManager.GetInstance().Get(0);//首个玩家永远是自己
        if (User.GetUserInfo() != null)
        {
            pi.name = User.GetUserInfo().name;
        }
        return pi;
    }

    private PlayerInfo GetNetPlayerInfo()
    {
        PlayerInfo pi = SetDefPlayerInfo();
        pi.isNet = true;
        // Sent with the player so the host can associate the connection with this player through
        // AddSocketID.
        pi.soketID = NetManager.GetInstance().GetNetID();
        return pi;
    }

    private void OnEnable()
    {
        // Moves the hall late in sibling order so it draws above its siblings.
        transform.SetSiblingIndex(100);
        isClose = false;
        isStartGame = false;
        // Coming back from a game, the panel is refilled from the static snapshot.
        if (pis != null)
        {
            pip.Clear();
            for (int i = 0; i < pis.Length; i++)
            {
                pip.Add(pis[i]);
            }
        }
    }
    private void OnDisable()
    {
        if (receiveSocekt != null)
        {
            // Closing the socket makes a ReceiveFrom blocked on the listener thread throw, which
            // ends that thread through its catch.
            receiveSocekt.Close();
        }
        isClose = true;
        if (isStartGame)
        {
            NetManager.GetInstance().InitCallback();
        }
        else
        {
            NetManager.GetInstance().Close();
        }

        // Networked rosters are discarded; a local roster survives for the next opening.
        if (isNet)
        {
            PlayerInfoManager.GetInstance().Clear();
            pis = null;
        }
        isNet = false;
        isHost = false;
        hostFileName = null;
        gameModeDD.interactable = true;
        startGameButton.interactable = true;
        gd = null;
    }

    /// <summary>
    /// Listens for datagrams of the form "host:&lt;ip&gt;" and answers the sender at that ip on
    /// port 6001 with the hall info as JSON.
    /// </summary>
    public void ReceiveBroadcast()
    {
        try
        {
            receiveSocekt = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            IPEndPoint iPEndPoint = new IPEndPoint(IPAddress.Any, 6000);
            EndPoint endPoint = iPEndPoint;
            receiveSocekt.Bind(iPEndPoint);
            // Datagrams longer than 1024 bytes are truncated to the buffer.
            byte[] buffer = new byte[1024];
            while (true)
            {
                // Only checked between datagrams; while blocked, the thread ends when the socket
                // is closed instead.
                if (isClose)
                {
                    receiveSocekt.Close();
                    return;
                }
                int length = receiveSocekt.ReceiveFrom(buffer, ref endPoint);
                string message = Encoding.UTF8.GetString(buffer, 0, length);
                if (message.IndexOf("host:") == 0)
                {
                    string[] split = message.Split(':');
                    if (split.Length > 1 && split[1] != null && split[1].Length > 0)
                    {
                        // A malformed address throws, and the catch below ends the listener.
                        IPAddress ip = IPAddress.Parse(split[1]);
                        iPEndPoint = new IPEndPoint(ip, 6001);
                        string json = XJson.ToJson(ghi, false);
                        receiveSocekt.SendTo(Encoding.UTF8.GetBytes(json), iPEndPoint);
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.Log("接收广播失败：" + e);
            if (receiveSocekt != null)
            {
                receiveSocekt.Close();
            }
        }
    }
    /// <summary>
    /// 获取本机ip地址
    /// </summary>
    /// <returns></returns>
    public static string GetLocalIP()
    {
        try
        {
            string HostName = Dns.GetHostName(); //得到主机名
            IPHostEntry IpEntry = Dns.GetHostEntry(HostName);
            // Returns the first IPv4 address, or an empty string if none is found or the lookup
            // throws.
            for (int i = 0; i < IpEntry.AddressList.Length; i++)
            {
                //从IP地址列表中筛选出IPv4类型的IP地址
                //AddressFamily.InterNetwork表示此IP为IPv4,
                //AddressFamily.InterNetworkV6表示此地址为IPv6类型
                if (IpEntry.AddressList[i].AddressFamily == AddressFamily.InterNetwork)
                {
                    return IpEntry.AddressList[i].ToString();
                }

            }
            return string.Empty;
        }
        catch (System.Exception e)
        {
            Debug.Log("获取本机IP出错:" + e.Message);
            return string.Empty;
        }
    }

    private void OnClientConnection(NetCallbackInfo nci)
    {
    }
    /// <summary>
    /// 断开连接
    /// </summary>
    /// <param name="nci"></param>
    private void OnClientDisconnect(NetCallbackInfo nci)
    {
        // A removed player is dropped from the roster, the panel refreshes and every client gets
        // the new list.
        if(nci.sk==null)
        {
            return;
        }
        PlayerInfoManager.GetInstance().Remove(nci.sk);
        pip.Set(PlayerInfoManager.GetInstance().GetPlayerInfoArray());
        NetManager.GetInstance().SendAll(NetMessage.Create(SETPLAYERINFOARRAY, PlayerInfoManager.GetInstance().GetPlayerInfoArray()), null);
    }

    private void OnServerDisconnect(NetCallbackInfo nci)
    {
        // The client leaves the hall when the host connection is lost.
        Close();
        UI_InfoBox.Create("连接中断！", "与主机玩家连接中断！");
    }
    /// <summary>
    /// 告诉所有玩家开始游戏
    /// </summary>
    private void SendStartGameMessage()
    {
        NetManager.GetInstance().SendAll(NetMessage.Create(STARTGAME, null), null);
    }
    /// <summary>
    /// 告诉所有玩家游戏模式
    /// </summary>
    private void SendSetGameModeMessage()
    {
        // Sends the text, not the index; clients write it into their current option and caption.
        NetManager.GetInstance().SendAll(NetMessage.Create(SETGAMEMODE, gameModeDD.captionText.text), null);
    }
    /// <summary>
    /// 告诉所有玩家要开始的游戏文件名
    /// </summary>
    private void SendSetGameFileMessage()
    {
        if (gi != null && gi.gid != null)
        {
            // Only the local file name is sent; clients search for a game with the same name.
            NetManager.GetInstance().SendAll(NetMessage.Create(SETGAMEFILE, gi.gid.GetLocalFileName()), null);
        }
        // The mode is sent even when no file is selected.
        SendSetGameModeMessage();
    }
    /// <summary>
    /// 发送要加入游戏的消息
    /// </summary>
    public void SendJoinMessage()
    {
        NetManager.GetInstance().SendToServer(NetMessage.Create(REJOIN, null));
    }
    /// <summary>
    /// 如果有错误返回错误
    /// 没有错误返回正确
    /// </summary>
    private void CheckError()
    {
        // Three outcomes: no local file, damaged file, or valid file. Each updates the local
        // player's error and sends it to the host, which blocks start while any error is set.
        string filePath = IO.GetSameGameFilePath(hostFileName, null);
        if (filePath == null)//没有相关的游戏存档
        {
            PlayerInfo pi = PlayerInfoManager.GetInstance().Get_Net();
            if (pi != null)//获取本机pi
            {
                pi.error = "没有这个游戏！";
                NetManager.GetInstance().SendToServer(NetMessage.Create(UPDATEPLAYERINFO, pi));//发送本机的数据(错误)
            }
            SelectGameFileEnd(null);
        }
        else
        {
            GameInfo newGi = GameInfo.Create(filePath);
            if (newGi.IsError())//文件有错误或缺损
            {
                PlayerInfo pi = PlayerInfoManager.GetInstance().Get_Net();
                if (pi != null)
                {
                    pi.error = "游戏文件不完善！";
                    NetManager.GetInstance().SendToServer(NetMessage.Create(UPDATEPLAYERINFO, pi));
                }
                SelectGameFileEnd(null);
            }
            else//文件正常
            {
                // Selected before reporting, so the display already shows the host's game when the
                // host receives the cleared error.
                SelectGameFileEnd(newGi);
                PlayerInfo pi = PlayerInfoManager.GetInstance().Get_Net();
                if (pi != null)
                {
                    pi.error = null;
                    NetManager.GetInstance().SendToServer(NetMessage.Create(UPDATEPLAYERINFO, pi));//发送没有错误
                }
            }
        }
    }

    private void OnRead(NetCallbackInfo nci)
    {
        // Received by clients, and by the host from itself; replaces the whole roster.
        if (nci.type == SETPLAYERINFOARRAY)//设置全部玩家信息
        {
            PlayerInfo[] pis = nci.GetData<PlayerInfo[]>();
            if (pis != null)
            {
                //接收的信息是整个游戏内全部玩家的信息
                PlayerInfoManager.GetInstance().SetPlayerInfoArray(pis);
                pip.Set(PlayerInfoManager.GetInstance().GetPlayerInfoArray());
            }
        }
        else if (nci.type == SETGAMEMODE)
        {
            string value = nci.GetString();
            // Guards against an empty options list before writing the text.
            if(gameModeDD.options.Count> gameModeDD.value)
            {
                gameModeDD.options[gameModeDD.value].text = value;
            }
            gameModeDD.captionText.text = value;
        }
        else if (nci.type == SETGAMEFILE)//设置游戏文件
        {
            hostFileName = nci.GetString();
            CheckError();
        }
        else if (nci.type == STARTGAME)//开始游戏
        {
            StartGame();
        }
        else if (nci.type == ADDPLAYERINFO)//增添玩家信息
        {
            PlayerInfo newPlayerInfo = nci.GetData<PlayerInfo>();
            if (newPlayerInfo != null)
            {
                // Links the incoming connection to the player's socket ID before adding the player
                // and broadcasting the roster.
                NetManager.GetInstance().AddSocketID(nci.sk, newPlayerInfo.soketID);
                PlayerInfoManager.GetInstance().Add(newPlayerInfo);
                pip.Set(PlayerInfoManager.GetInstance().GetPlayerInfoArray());
                nci.SendAll(NetMessage.Create(SETPLAYERINFOARRAY, PlayerInfoManager.GetInstance().GetPlayerInfoArray()));
            }

            // Sent even when the data was null, so the joining player still receives the current
            // file and mode.
            SendSetGameFileMessage();
        }

        else if (nci.type == UPDATEPLAYERINFO)//更新玩家信息
        {
            PlayerInfo newPlayerInfo = nci.GetData<PlayerInfo>();
            if (newPlayerInfo != null)
            {
                // Typically a client's error report from CheckError; it is rebroadcast so everyone
                // sees it.
                PlayerInfoManager.GetInstance().Replace(newPlayerInfo);
                pip.Set(PlayerInfoManager.GetInstance().GetPlayerInfoArray());
                nci.SendAll(NetMessage.Create(SETPLAYERINFOARRAY, PlayerInfoManager.GetInstance().GetPlayerInfoArray()));
            }
        }
        else if (nci.type == REJOIN)//请求加入游戏
        {
            // Answers a join request with OKJOIN.
            nci.Send(NetMessage.Create(OKJOIN,null));
        }
    }
}
