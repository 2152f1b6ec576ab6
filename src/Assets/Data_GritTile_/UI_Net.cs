/*
 * Runs the LAN search on a background thread and hands the results to the main thread. Search
 * starts the thread, which sends "host:" plus the local IP and collects unique replies into
 * foundList under its lock. Update drains that list into the select panel and reports the result
 * once isSearchEnd is set. Hosting and joining go through NetManager callbacks; on success the
 * panel closes and the main menu's game hall opens.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

// 局域网联机面板：创建游戏(作为主机)，或查找/输入主机IP加入游戏
// 查找：向 UDP 6000 端口广播 "host:本机IP"，主机(UI_GameHall.ReceiveBroadcast)把 GameHallInfo 发回本机的 UDP 6001 端口
public class UI_Net : MonoBehaviour
{
    public Button hostButton;
    public Button searchButton;
    public Button joinButton;
    public Button closeButton;
    public InputField ipInput;
    public UI_SelectPanel sp;
    public Text infoText;

    private const int HostPort = 6000;
    private const int ReplyPort = 6001;
    /// <summary>
    /// This is a receive timeout in milliseconds, applied to each wait. The search ends once 2 s
    /// pass without a reply.
    /// </summary>
    private const int SearchTime = 2000;
    private const string SearchingText = "查找游戏中...";

    /// <summary>
    /// foundList, foundIPs and isSearchEnd are shared with the search thread and are only touched
    /// inside lock(foundList).
    /// </summary>
    private List<UI_GameHall.GameHallInfo> foundList = new List<UI_GameHall.GameHallInfo>();
    private HashSet<string> foundIPs = new HashSet<string>();
    private bool isSearchEnd;

    void Awake()
    {
        hostButton.onClick.AddListener(OnClickHostButton);
        searchButton.onClick.AddListener(Search);
        joinButton.onClick.AddListener(OnClickJoinButton);
        closeButton.onClick.AddListener(Close);
        sp.E_OnSelect += OnSelectGame;
        UI_NodeManager nm = GetComponent<UI_NodeManager>();
        if (nm)
        {
            nm.E_OnClose += Close;
        }
    }

    public void Open()
    {
        gameObject.SetActive(true);
        infoText.text = string.Empty;
        // Opening the panel always starts a fresh search.
        Search();
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    void Update()
    {
        // The select panel and the text are changed only here, on the main thread.
        lock (foundList)
        {
            for (int i = 0; i < foundList.Count; i++)
            {
                sp.Add(foundList[i].name + " - " + foundList[i].ip, foundList[i]);
            }
            foundList.Clear();
            if (isSearchEnd)
            {
                isSearchEnd = false;
                // If hosting or joining has started, the text has already changed, so the search
                // result does not overwrite it.
                if (infoText.text == SearchingText)// 没有开始创建或加入游戏时显示查找结果
                    infoText.text = foundIPs.Count > 0 ? "找到 " + foundIPs.Count + " 个游戏" : "没有找到游戏！";
            }
        }
    }

    // 创建游戏
    private void OnClickHostButton()
    {
        NetManager net = NetManager.GetInstance();
        // NetManager is initialised again before every host or join attempt.
        net.Init();
        net.De_OpenServer = OnOpenServer;
        net.OpenServer();
        infoText.text = "创建游戏中...";
    }

    private void OnOpenServer(NetCallbackInfo nci)
    {
        if (!nci.be)
        {
            infoText.text = "<color=red>创建游戏失败：</color>" + nci.error;
            return;
        }
        Close();
        UI_MainMenu.GetMainMenu().gh.Open_Net();
    }

    // 查找局域网内的游戏
    private void Search()
    {
        // Results are cleared under the lock, because a search thread may still be writing to
        // them.
        sp.Clear();
        lock (foundList)
        {
            foundList.Clear();
            foundIPs.Clear();
        }
        infoText.text = SearchingText;
        Thread t = new Thread(Search_Thread);
        t.IsBackground = true;
        t.Start();
    }

    private void Search_Thread()
    {
        try
        {
            // The reply socket is bound before any broadcast is sent, so early replies are already
            // being listened for.
            using (UdpClient receive = new UdpClient(ReplyPort))
            using (UdpClient send = new UdpClient())
            {
                send.EnableBroadcast = true;
                byte[] message = Encoding.UTF8.GetBytes("host:" + UI_GameHall.GetLocalIP());
                send.Send(message, message.Length, new IPEndPoint(IPAddress.Broadcast, HostPort));
                // The same message also goes to loopback, so a host on this machine is found too.
                send.Send(message, message.Length, new IPEndPoint(IPAddress.Loopback, HostPort));

                receive.Client.ReceiveTimeout = SearchTime;
                IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                while (true)
                {
                    // When the timeout expires, Receive throws SocketException, which ends the
                    // loop through the catch below.
                    byte[] data = receive.Receive(ref from);
                    UI_GameHall.GameHallInfo ghi = XJson.ToObject<UI_GameHall.GameHallInfo>(Encoding.UTF8.GetString(data));
                    // Replies that parse to null or carry no ip are skipped.
                    if (ghi == null || ghi.ip == null)
                    {
                        continue;
                    }
                    lock (foundList)
                    {
                        // HashSet.Add returns false for an ip already seen, so each host is listed
                        // once per search.
                        if (foundIPs.Add(ghi.ip))
                        {
                            foundList.Add(ghi);
                        }
                    }
                }
            }
        }
        catch (SocketException)
        {
            // 查找时间结束
        }
        lock (foundList)
        {
            // This flag is set however the loop ended, so Update always reports a result.
            isSearchEnd = true;
        }
    }

    private void OnSelectGame(UI_SelectFrame sf)
    {
        if (sf != null && sf.obj is UI_GameHall.GameHallInfo)
        {
            Join(((UI_GameHall.GameHallInfo)sf.obj).ip);
        }
    }

    private void OnClickJoinButton()
    {
        Join(ipInput.text);
    }

    // 加入游戏
    private void Join(string ip)
    {
        IPAddress address;
        // Empty or malformed input fails TryParse, and no connection is attempted.
        if (!IPAddress.TryParse(ip, out address))
        {
            infoText.text = "<color=red>IP地址错误！</color>";
            return;
        }
        NetManager net = NetManager.GetInstance();
        net.Init();
        net.De_ConnectionServer = OnConnectionServer;
        net.ConnectServer(ip);
        infoText.text = "加入游戏中...";
    }

    private void OnConnectionServer(NetCallbackInfo nci)
    {
        if (!nci.be)
        {
            infoText.text = "<color=red>加入游戏失败：</color>" + nci.error;
            return;
        }
        Close();
        UI_MainMenu.GetMainMenu().gh.Join_Net();
    }
}
