/*
 * Keeps one TCP connection to a game server and runs a request/reply queue over it from a Unity
 * component that survives scene loads. Callers queue JSON requests through the public Send
 * overloads. Update writes the first unsent request, and Read threads push received bytes into the
 * receiver object, whose finished messages are matched to the head of sendList and passed to its
 * callback. Connecting starts with ConnectMainServer, which asks a main server for a game server
 * address; Run then starts a thread that calls BeginConnect with timed retries. State lives in
 * static fields shared by the main thread, the connect thread, read threads and socket callbacks,
 * and Close resets the queues and flags.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine.SceneManagement;
using ICSharpCode.SharpZipLib;
using UnityEngine.UI;

//客户端
public class ClientControl : MonoBehaviour
{
    /// <summary>
    /// Callback shapes for a reply: raw text, parsed JsonTI, ReadContent progress, or a receive
    /// record that is still in progress; ServerCallback holds one of each.
    /// </summary>
    public delegate void D_Callback(string content);
    public delegate void D_Callback_JTI(JsonTI jti);
    public delegate void D_Callback_RC(ReadContent rc);
    public delegate void D_Callback_SRI(SocketReceive.SocketReceiveInfo sri);

    //接收buffer
    private static byte[] readByteArray = new byte[65536];
    //客户端Socket
    private static Socket clientSocket;
    //服务器IP
    public static string serverIP;
    //服务器端口
    public static int serverPort = 0;
    //主服务器IP
    public static string mainServerIp = "203.0.113.10";
    //主服务器端口
    public static int mainServerPort = 8888;

    private SocketReceive sr;
    private static ClientControl instance;
    /// <summary>
    /// Creates the singleton on first use on a new GameObject, hooks the receiver's completion
    /// event to OnReadUpdate and keeps the object across scene loads. Run calls this on the
    /// caller's thread before starting the connect thread, so the instance exists before Read uses
    /// it.
    /// </summary>
    public static ClientControl GetInstance()
    {
        if (instance == null)
        {
            instance = new GameObject("ClientControl").AddComponent<ClientControl>();
            instance.sr = new SocketReceive();
            // OnReadUpdate only queues the record into sriList; ReadUpdate_New handles it later
            // during Update.
            instance.sr.E_OnReceiveUpdate += new SocketReceive.D_Callback(instance.OnReadUpdate);
            // Because the object survives scene changes, the connection and its queues persist;
            // OnDestroy closes the connection.
            DontDestroyOnLoad(instance);
        }
        return instance;
    }

    //是否正处于连接服务器状态
    private static bool isConnectState = false;
    //最后一次连接的服务器端口
    private static int lastConnectServerPort;
    //是否连接主服务器
    private static bool isConnectMainServer = false;
    //是否出现过连接主服务器的错误
    private static bool isConnectMainServerError = false;
    //是否出现过连接服务器的错误
    private static bool isConnectServerError = false;
    //重新自动连接时间
    private static float defReConnectTime = 3000;
    //默认重新自动连接次数
    private static int defReConnectCount = 2;
    //连接主服务器时的，自动重新连接时间 为0时停止连接
    private static float reConnectMainServerTime;
    //自动重新连接时间
    private static float reConnectTime;
    //自动重新连接次数
    private static int reConnectCount;
    //接收时间
    private static float readTime_;
    /// <summary>
    /// A counter that SendUpdate raises for each request written and ReadUpdate_New lowers for each
    /// complete message received. Close treats a positive value as a reason to tear the socket
    /// down, and resets it to zero.
    /// </summary>
    private static int RRJC;
    private float cdTime_;
    private float cdTime = 30f;
    //无信息的情况下最大等待时间
    private static float readTime = 120f;
    //临时变量
    private static string readContent;
    /// <summary>
    /// Messages consumed in order by ReadUpdate; GetReadContent exposes the head entry without
    /// removing it.
    /// </summary>
    private static List<ReadContent> readContentList = new List<ReadContent>();
    //开始标志符号
    private static string StartSymbol = "*Start*";
    //新开始标志符号
    private static string StartSymbol_New = "[T]";
    //结束标志符号
    private static string EndSymbol = "*End*";
    /// <summary>
    /// Builds one incoming message from chunks until its text ends with EndSymbol, and can track
    /// byte progress through a Transinformation.
    /// </summary>
    public class ReadContent
    {
        private StringBuilder sb;
        public string type;
        public Transinformation ti;
        public bool isEnd;
        //内容
        public string Content
        {
            get
            {
                // Stays null until the first AddContent creates the builder.
                if (this.sb == null) return null;
                return this.sb.ToString();
            }
        }
        /// <summary>
        /// Resets the progress counters and empties the text, but leaves isEnd unchanged, so a
        /// finished entry still rejects new chunks.
        /// </summary>
        public void Clear()
        {
            if (ti != null)
            {
                ti.lastLength = 0;
                ti.currentLength = 0;
            }
            if (sb == null) return;
            if (sb.Length <= 0) return;
            sb.Remove(0, sb.Length);
        }
        /// <summary>
        /// Does nothing when no Transinformation is attached.
        /// </summary>
        public void AddCurrentLength(int length)
        {
            if (ti != null)
            {
                ti.currentLength += length;
            }
        }
        public float GetSchedule()
        {
            // Returns -1 when the total length is unknown (no ti, or length 0), so callers can
            // tell unknown from 0%. For example, 300 of 1200 bytes gives 0.25, and 1500 of 1200 is
            // clamped to 1.
            if (ti == null || ti.length == 0) return -1f;
            if (ti != null)
            {
                float f = (float)ti.currentLength / (float)ti.length;
                if (f >= 1) f = 1;
                return f;
            }
            return -1f;
        }
        //获取是否需要更新
        public bool IsUpdate()
        {
            // Returns true once for each change in currentLength and records it in lastLength, so
            // repeated polls report progress only after more bytes arrive. Zero progress never
            // counts as an update.
            if (ti == null)
            {
                return false;
            }
            if (ti.currentLength == 0)
            {
                return false;
            }
            if (ti.lastLength != ti.currentLength)
            {
                ti.lastLength = ti.currentLength;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Appends a chunk, and when the whole text ends with EndSymbol it strips the marker and
        /// sets isEnd. Any later chunk is logged as an error and dropped.
        /// </summary>
        public void AddContent(string content)
        {
            if (isEnd)
            {
                Debug.LogError("isEnd");
                return;
            }
            if (sb == null) sb = new StringBuilder();
            sb.Append(content);
            content = this.Content;
            if (content == null) return;
            // Checks the end of the whole accumulated text, so a marker split across chunks is
            // still found. For example, "abc*En" followed by "d*" gives "abc*End*", which is
            // trimmed to "abc". Text no longer than the marker itself never ends the message.
            if (content.Length > ClientControl.EndSymbol.Length)
            {
                // Compares the last character first, so the substring is built only when the last
                // characters might match.
                if (content[content.Length - 1] == ClientControl.EndSymbol[EndSymbol.Length - 1])
                {
                    string s = this.Content.Substring(content.Length - ClientControl.EndSymbol.Length, ClientControl.EndSymbol.Length);
                    if (s == ClientControl.EndSymbol)
                    {
                        // Rewrites the builder with the trimmed text, so Content no longer
                        // includes the marker.
                        content = content.Substring(0, content.Length - ClientControl.EndSymbol.Length);
                        sb.Remove(0, sb.Length);
                        sb.Append(content);
                        this.isEnd = true;
                    }
                }
            }
        }
    }
    /// <summary>
    /// The handlers for one request. ReadUpdate_New uses callback_JTI in preference to callback for
    /// a finished reply, and callback_SRI for a receive still in progress; CallbackUpdate uses the
    /// content and jti fields.
    /// </summary>
    public class ServerCallback
    {
        public JsonTI jti;
        public string content;
        public D_Callback callback;
        public D_Callback_JTI callback_JTI;
        public D_Callback_RC callback_RC;
        public D_Callback_SRI callback_SRI;
    }
    /// <summary>
    /// The queue entry for one request. isSend is set once the request is written, and SendUpdate
    /// drops the entry from sendList once IsSendEnd turns true.
    /// </summary>
    public class SendInfo
    {
        public bool isSend;
        public bool isSendSuccess;
        public bool isSendFailure;
        public ServerCallback sc;
        public delegate void D_ErrorCallback(Exception ex);
        public D_ErrorCallback De_errorCallback;
        public JsonTI jt;
        public bool IsSendEnd
        {
            get
            {
                // A reply of either kind ends the entry, whether it succeeded or failed.
                return this.isSendSuccess || this.isSendFailure;
            }
        }
    }
    /// <summary>
    /// Raised and lowered by each Read thread, and used only in the stop log.
    /// </summary>
    private static int readThreadCount = 0;
    /// <summary>
    /// Receive records queued by OnReadUpdate and emptied once per frame by ReadUpdate_New; Read
    /// and Close also clear the list.
    /// </summary>
    private static List<SocketReceive.SocketReceiveInfo> sriList = new List<SocketReceive.SocketReceiveInfo>();
    /// <summary>
    /// Entries fire once their content or jti is set, and are then removed in CallbackUpdate.
    /// </summary>
    private static List<ServerCallback> callbackList = new List<ServerCallback>();
    //发送信息列表
    private static List<SendInfo> sendList = new List<SendInfo>();
    //ClientControl是否正在运行
    private static bool isRun = false;
    /// <summary>
    /// Set by Run_ when connecting throws. On the next frame, Update passes errorInfo to the error
    /// callbacks of queued requests and then closes.
    /// </summary>
    private static bool isRunError = false;
    //是否成功运行
    private static bool isRunSuccessfully = false;
    /// <summary>
    /// The last exception recorded. While it is set, Close always tears the socket down, and Close
    /// also clears it.
    /// </summary>
    private static Exception errorInfo = null;
    //日志信息
    private static string logInfo = null;
    //连接至主服务器
    public static void ConnectMainServer()
    {
        // Closes any current connection so that Run starts a new connect, and sets
        // isConnectMainServer so Run_ dials the main server endpoint. Clearing serverIP and
        // serverPort means a game server connect must wait for the address in
        // OnConnectMainServerEnd.
        Close(true);
        JsonTI j = new JsonTI();
        j.type = "[C]";
        ClientControl.isConnectMainServer = true;
        ClientControl.serverIP = null;
        ClientControl.serverPort = 0;
        j.userInfo = User.GetUserInfo();
        Debug.Log("连接至主服务器");
        // Send starts Run because Close has just cleared isRun, and the reply is sent to
        // OnConnectMainServerEnd.
        ClientControl.Send(j, OnConnectMainServerEnd);
    }

    /// <summary>
    /// Handles the main server reply. It copies jti.si.ip and jti.si.port into serverIP and
    /// serverPort and shows an optional notice. When jti.value is above the local game version, it
    /// adds the newer version, and an update link if one is given, to the main menu version text.
    /// It then closes, so the next Send connects again to the stored address.
    /// </summary>
    private static void OnConnectMainServerEnd(JsonTI jti)
    {
        if (jti.si != null)
        {
            ClientControl.serverIP = jti.si.ip;
            ClientControl.serverPort = jti.si.port;
            if (jti.label != null)
            {
                UI_InfoBox.Create(jti.label, jti.content);
            }
        }
        if (jti.value > Data.GetGameVer())
        {
            GameObject obj = GameObject.FindGameObjectWithTag("UI_MainMenu");
            if (obj != null)
            {
                UI_MainMenu mm = obj.GetComponent<UI_MainMenu>();
                if (mm != null)
                {
                    Text t = mm.verText;
                    t.text = t.text + "\n最新版本：" + jti.value.ToString();

                    if (jti.url != null)
                    {
                        mm.SetUpdateUrl(jti.url);
                        mm.verText.text += " (点击更新)";
                    }
                }
            }
        }
        Close(true);
    }

    //启动服务器
    public static void Run()
    {
        // When a connected socket exists, every branch returns, so a connect thread starts only
        // when there is no socket or it is disconnected.
        if (clientSocket == null || !clientSocket.Connected)
        {
            Debug.Log("服务器未连接！");
        }
        else
        {
            if (isRun) return;
            if (isConnectState) return;
            if (clientSocket != null)
            {
                if (clientSocket.Connected == true)
                {
                    return;
                }
            }
        }
        // Makes sure the component exists, created on the calling thread, before the worker
        // threads reach it through GetInstance.
        ClientControl.GetInstance();

        // isRun is set before the thread starts. The Run_ loop and ConnectCallback treat a false
        // value, which Close sets, as a cancel.
        isRun = true;
        Thread t = new Thread(Run_);
        t.Start();
    }
    /// <summary>
    /// Runs on its own thread. It picks the endpoint, starts an asynchronous connect, then checks
    /// every 100 ms and starts a new connect on a fresh socket each time reConnectTime runs out
    /// while not connected. With the defaults of 3000 ms and 2, attempts go out at 0, 3 and 6
    /// seconds, and at 6 seconds the loop also stops and flags an error that Update handles.
    /// </summary>
    private static void Run_()
    {
        try
        {
            //连接至主服务器
            if (!ClientControl.isConnectMainServer)
            {
                // Without a main server lookup, a game server address must already be stored;
                // otherwise the exception goes to the catch block, which sets isRunError.
                if (ClientControl.serverIP == null || ClientControl.serverPort == 0)
                    throw new Exception("未从主服务器上获取IP以及端口(账号未登录)");
            }
            isConnectState = true;
            //启动客户端
            if (reConnectTime <= 0)
            {
                // A nonzero reConnectTime means a connect loop is already running. A second Run_
                // at that point only refills the timer and count, as the else branch shows, which
                // extends the loop already running.
                Debug.Log("连接服务器开始！");
                reConnectTime = defReConnectTime;
                reConnectCount = defReConnectCount;
                IPAddress server;
                IPEndPoint point;

                if (ClientControl.isConnectMainServer)
                {
                    //连接至主服务器
                    server = IPAddress.Parse(ClientControl.mainServerIp);
                    point = new IPEndPoint(server, ClientControl.mainServerPort);
                }
                else
                {
                    server = IPAddress.Parse(ClientControl.serverIP);
                    point = new IPEndPoint(server, ClientControl.serverPort);
                }

                // Recording the port lets the retry limit and ConnectCallback tell the main server
                // from a game server. The test compares port numbers only, so a game server on the
                // main server's port counts as the main server.
                ClientControl.lastConnectServerPort = point.Port;
                clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                // The socket is passed as the async state, so the callback knows which attempt
                // finished.
                clientSocket.BeginConnect(point, ConnectCallback, clientSocket);
                while (true)
                {
                    Thread.Sleep(100);
                    reConnectTime -= 100;
                    // Close clears isRun, which ends this polling loop.
                    if (!isRun)
                    {
                        break;
                    }
                    else
                    {
                        if (reConnectTime <= 0)
                        {
                            if (clientSocket != null)
                            {
                                if (!clientSocket.Connected)
                                {
                                    Debug.Log("重新连接！");
                                    // Each retry replaces clientSocket, so ConnectCallback for an
                                    // earlier attempt sees a socket that is no longer the current
                                    // one.
                                    clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                                    clientSocket.BeginConnect(point, ConnectCallback, clientSocket);
                                }
                                else
                                {
                                    break;
                                }
                            }
                            else
                            {
                                break;
                            }
                            reConnectCount--;
                            if (reConnectCount <= 0)
                            {
                                Debug.Log("超过重新连接次数！");
                                // A main server failure leads to an info box in Update. A game
                                // server failure makes Update go back to the main server for a new
                                // address.
                                if (ClientControl.mainServerPort == ClientControl.lastConnectServerPort)
                                {
                                    ClientControl.isConnectMainServerError = true;
                                }
                                else
                                {
                                    ClientControl.isConnectServerError = true;
                                }
                                break;
                            }
                            reConnectTime = defReConnectTime;
                        }
                    }
                }
                // Clearing reConnectTime marks the loop as finished, so the next Run_ starts a new
                // one instead of only refilling the timer.
                isConnectState = false;

                reConnectTime = 0;
            }
            else
            {
                Debug.Log("重置连接时间");
                reConnectTime = defReConnectTime;
                reConnectCount = defReConnectCount;
            }
        }
        catch (Exception ee)
        {
            // The failure is reported through static fields that Update reads on the main thread.
            logInfo = "连接服务器失败:" + ee.ToString();
            isRunError = true;
            errorInfo = ee;
            isConnectState = false;
        }
        // Cleared whatever the outcome, so the next Run_ dials serverIP unless ConnectMainServer
        // or a UI-type Send sets the flag again.
        isConnectMainServer = false;
    }

    /// <summary>
    /// Finishes one connect attempt so that only one socket goes on to read. A late attempt is shut
    /// down if another socket has already connected. A failed attempt is closed, and a failed game
    /// server attempt schedules a return to the main server after 5 seconds.
    /// </summary>
    private static void ConnectCallback(IAsyncResult ar)//异步连接回调函数
    {
        Socket socket = (Socket)ar.AsyncState;
        // When isRun is false, Close ran while this attempt was pending, so its socket is
        // discarded.
        if (!isRun) {
            socket.Close();
            return;
        }
        if (socket != clientSocket)
        {
            if (clientSocket != null)
            {
                if (clientSocket.Connected == true)
                {
                    Debug.Log("服务器已连接！");
                    socket.Shutdown(SocketShutdown.Both);
                    socket.Close();
                    reConnectMainServerTime = 0;
                    return;
                }
            }
        }
        //条件: 创建的socket t.Connected==false 当前的clientSocket与当前传过来的socket不相等  如果当前的clientSocket!=NULL &&clientSocket.Connected==true;便关闭这个socket
        //逻辑是:有且只有一个socket进行下一步的操作
        if (!socket.Connected)
        {
            Debug.Log("连接服务器失败！");
            if (ClientControl.lastConnectServerPort != ClientControl.mainServerPort)
            {
                // Counted down in unscaled seconds by Update, which then calls ConnectMainServer.
                ClientControl.reConnectMainServerTime = 5f;
            }
            socket.Close();

            return;
        }
        if (clientSocket != socket)
        {//这一步是重置clientSocket令它等于最新的t，为下一步消息的发送和接受做准备
            clientSocket = socket;
        }
        Debug.Log("连接服务器成功");
        // This flag lets Update start the idle timeout and process the receive and send queues.
        isRunSuccessfully = true;
        isConnectState = false;
        // Disables Nagle's algorithm, so small request messages are sent at once instead of being
        // held for batching.
        clientSocket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.NoDelay, true);
        // One read thread per connected socket; it stops once clientSocket no longer refers to its
        // socket.
        Thread t = new Thread(Read);
        t.Start(clientSocket);
        // With reConnectTime at zero, the Run_ loop sees the connected socket on its next 100 ms
        // check and exits.
        reConnectTime = 0;
        reConnectMainServerTime = 0;
    }

    public static ReadContent GetReadContent()
    {
        if (readContentList.Count > 0)
            return readContentList[0];
        return null;
    }

    void Start()
    {

    }
    /// <summary>
    /// Reads on a background thread until the socket disconnects, stops being clientSocket, returns
    /// 0 bytes or throws. Each chunk is handed to the receiver, and each one resets the idle timer.
    /// </summary>
    private static void Read(object readSocketOBJ)
    {
        //接收服务器的消息
        //收到消息后，receivedDataNum存储的是收到的字节数
        if (readSocketOBJ == null)
        {
            return;
        }
        if (!(readSocketOBJ is Socket))
        {
            return;
        }
        Socket readSocket = (Socket)readSocketOBJ;
        readThreadCount++;
        while (true)
        {
            try
            {
                if (readSocket == null)
                {
                    break;
                }
                if (!readSocket.Connected)
                {
                    break;
                }
                // Close sets clientSocket to null before shutting down, so this check also stops a
                // reader whose connection was closed or replaced.
                if (readSocket != clientSocket)
                {
                    break;
                }
                int receivedDataNum = readSocket.Receive(readByteArray);
                // A return of 0 means the server closed its side of the connection.
                if (receivedDataNum <= 0)
                {
                    if (readSocket == clientSocket) Close(true);
                    break;
                }
                readTime_ = 0;
                try
                {
                    // Copies the bytes because the next Receive overwrites the shared 64 KiB
                    // buffer.
                    byte[] _byte = new byte[receivedDataNum];
                    Buffer.BlockCopy(readByteArray, 0, _byte, 0, _byte.Length);
                    GetInstance().sr.Add(readSocket, _byte);
                }
                catch (Exception ee)
                {
                    errorInfo = ee;
                    Debug.LogError(ee.Message);
                }
            }
            catch (Exception)
            {
                break;
            }
        }
        readThreadCount--;
        sriList.Clear();
        Debug.Log("停止接收信息！" + readThreadCount);
        // Closes only if this thread's socket is still the current one, so a reader from an older
        // socket leaves a newer connection alone.
        if (isRunSuccessfully && readSocket == clientSocket)
        {
            ClientControl.Close(true);
        }
    }

    private void OnDestroy()
    {
        Close(true);
    }

    private void OnReadUpdate(SocketReceive.SocketReceiveInfo sri)
    {
        sriList.Add(sri);
    }

    //接收逻辑
    private void ReadUpdate_New()
    {
        // Each finished message is matched to sendList[0], so replies must arrive in the order the
        // requests were sent. A reply of "X" marks the request as failed; any other text marks it
        // as successful and fires callback_JTI if set, otherwise callback. SendUpdate then removes
        // the finished entry and sends the next one.
        for (int i = 0; i < sriList.Count; i++)
        {
            if (sriList[i].IsReceiveEnd)
            {
                string s = sriList[i].GetContont();
                sriList[i].Clear();
                if (s != null && s.Length > 0)
                {
                    ClientControl.Print("接收到服务器消息：" + s);
                    RRJC--;

                    JsonTI jti = null;
                    // Only text that starts with '{' is parsed. Otherwise jti stays null, and
                    // callback_JTI receives null.
                    if (s.Length > 0 && s[0] == '{')
                    {
                        try
                        {
                            jti = XJson.ToObject<JsonTI>(s);
                        }
                        catch (Exception ee)
                        {
                            Debug.LogError("转换JsonTI失败！" + ee.Message + "\n" + s);
                        }
                    }

                    if (sendList.Count > 0)
                    {
                        if (s == "X")
                        {
                            sendList[0].isSendFailure = true;
                        }
                        else
                        {
                            sendList[0].isSendSuccess = true;
                            if (sendList[0].sc != null)
                            {
                                if (sendList[0].sc.callback_JTI != null)
                                {
                                    sendList[0].sc.callback_JTI(jti);
                                }
                                else if (sendList[0].sc.callback != null)
                                {
                                    sendList[0].sc.callback(s);
                                }
                            }
                            // After the last pending request, the idle timer jumps to readTime
                            // minus 10: with 120 that gives 110, so the connection closes about 10
                            // seconds later unless more data arrives.
                            if (sendList.Count <= 1)
                                readTime_ = ClientControl.readTime - 10;
                        }
                    }
                }
            }
            else
            {
                // An unfinished receive goes to the head request's progress callback.
                if (sendList.Count > 0)
                {
                    if (sendList[0].sc != null)
                    {
                        if (sendList[0].sc.callback_SRI != null)
                        {
                            sendList[0].sc.callback_SRI(sriList[i]);
                        }
                    }
                }
            }
        }
        // Every record is dropped each frame; finished ones were already cleared above.
        sriList.Clear();
    }
    /// <summary>
    /// Receives through readContentList instead. It fires callback_RC when an entry's progress
    /// changes and stops at the first unfinished entry to keep the order. A finished entry is
    /// removed and delivered to sendList[0], and isSendFailure is set so SendUpdate drops that
    /// entry.
    /// </summary>
    private void ReadUpdate()
    {
        for (int i = 0; i < ClientControl.readContentList.Count; i++)
        {
            if (ClientControl.readContentList[i].IsUpdate())
            {
                if (sendList.Count > 0)
                {
                    if (sendList[0].sc != null)
                    {
                        if (sendList[0].sc.callback_RC != null)
                        {
                            sendList[0].sc.callback_RC(ClientControl.readContentList[i]);
                        }
                    }
                }
            }
            if (!ClientControl.readContentList[i].isEnd)
            {
                break;
            }
            string s = ClientControl.readContentList[i].Content;
            if (s != null)
            {
                JsonTI jti = null;
                if (s.Length > 0 && s[0] == '{')
                {
                    try
                    {
                        jti = XJson.ToObject<JsonTI>(s);
                    }
                    catch (Exception ee)
                    {
                        Debug.LogError("转换JsonTI失败！" + ee.Message + "\n" + s);
                    }
                }

                ClientControl.readContentList.RemoveAt(i);
                i--;
                if (sendList.Count > 0)
                {
                    sendList[0].isSendFailure = true;
                    if (sendList[0].sc != null)
                    {
                        if (sendList[0].sc.callback_JTI != null)
                        {
                            sendList[0].sc.callback_JTI(jti);
                        }
                        else if (sendList[0].sc.callback != null)
                        {
                            sendList[0].sc.callback(s);
                        }
                    }
                    if (ClientControl.sendList.Count <= 1)
                        ClientControl.readTime_ = ClientControl.readTime - 10;
                }
            }
            else
            {
                break;
            }
        }
    }

    private void SendUpdate_Error()
    {
        // Passes errorInfo to every queued request that has an error callback; Update then closes,
        // which empties the queue.
        for (int i = 0; i < sendList.Count; i++)
        {
            SendInfo si = sendList[i];
            if (si.De_errorCallback != null)
            {
                if (errorInfo != null)
                {
                    si.De_errorCallback(errorInfo);
                }
            }
        }
    }

    //发送逻辑
    private void SendUpdate()
    {
        // Removes finished entries from the front, writes the first unsent one, and stops at the
        // first entry still waiting for a reply. As a result, only one request is in flight at a
        // time and at most one is written per frame.
        SendInfo si = null;
        try
        {
            for (int i = 0; i < sendList.Count; i++)
            {
                si = sendList[i];
                if (!si.isSend)
                {
                    RRJC++;
                    si.isSend = true;
                    // The private Send adds the length header and framing before writing.
                    ClientControl.Send(XJson.ToJson(si.jt, true), true);
                }
                if (si.IsSendEnd)
                {
                    sendList.RemoveAt(i);
                    i--;
                }
                else
                {
                    break;
                }
            }
        }
        catch (Exception ee)
        {
            Debug.Log("向服务器发送信息失败！\n" + ee.Message);
            if (si != null)
            {
                if (si.De_errorCallback != null)
                {
                    if (ee != null)
                    {
                        si.De_errorCallback(ee);
                    }
                }
            }
            // A send failure drops the whole queue through Close, and remaining requests get no
            // callback.
            ClientControl.Close(true);
        }
    }

    //发送信息回调
    private void CallbackUpdate()
    {
        // An entry with neither content nor jti stays in the list until one is set.
        for (int i = 0; i < callbackList.Count; i++)
        {
            if (callbackList[i].content != null)
            {
                if (callbackList[i].callback != null)
                {
                    callbackList[i].callback(callbackList[i].content);
                }
                callbackList.RemoveAt(i);
                i--;
            }
            else if (callbackList[i].jti != null)
            {
                if (callbackList[i].callback_JTI != null)
                {
                    callbackList[i].callback_JTI(callbackList[i].jti);
                }
                callbackList.RemoveAt(i);
                i--;
            }
        }
    }


    /// <summary>
    /// Runs once per frame on the main thread. It turns connect error flags into an info box or a
    /// reconnect, writes pending logs, applies the idle timeout, and then handles receives before
    /// sends.
    /// </summary>
    void Update()
    {
        //连接操作
        if (ClientControl.isConnectMainServerError)
        {
            UI_InfoBox.Create("连接服务器失败！", "服务器可能处于维护状态或者炸了,请稍后再试...");
            ClientControl.isConnectMainServerError = false;
        }
        if (ClientControl.isConnectServerError)
        {
            // After a game server failure, the client returns to the main server almost at once
            // (0.01 s) to get an address again.
            ClientControl.reConnectMainServerTime = 0.01f;
            ClientControl.isConnectServerError = false;
        }
        //重新连接至主服务器的处理
        if (ClientControl.reConnectMainServerTime > 0)
        {
            // Unscaled time keeps the countdown running even when the game's time scale is 0.
            ClientControl.reConnectMainServerTime -= UnityEngine.Time.unscaledDeltaTime;

            if (ClientControl.reConnectMainServerTime <= 0)
            {
                ClientControl.ConnectMainServer();
            }
        }
        //其他处理
        #region
        if (ClientControl.logInfo != null)
        {
            Debug.Log(logInfo);
            ClientControl.logInfo = null;
        }
        if (ClientControl.readContent != null)
        {
            Print("接收服务器消息：" + readContent);

            readContent = null;
        }
        #endregion
        //信息接收时间处理
        #region
        if (isRunSuccessfully)
        {
            // Read and Send reset readTime_. If 120 seconds pass with neither, the connection is
            // closed.
            readTime_ += UnityEngine.Time.unscaledDeltaTime;
            if (readTime_ >= readTime)
            {
                Debug.Log("长时间未收到消息！");
                Close(true);
                return;
            }
        }
        #endregion
        //核心处理逻辑
        #region
        if (isRunError)
        {
            SendUpdate_Error();
            Close(true);
            return;
        }
        if (isRunSuccessfully)
        {
            ReadUpdate_New();
            // Checked again because a reply callback in ReadUpdate_New may have closed the
            // connection.
            if (isRunSuccessfully)
            {
                SendUpdate();
            }
        }
        #endregion

    }

    //向服务器发送消息(包含消息信息)
    private static void Send(string content, bool useTransinformation = true)
    {
        // Frames one outgoing message. With useTransinformation, the body's UTF-8 byte length goes
        // into a JSON header, and the text becomes [T], then the header, then [T], then the body.
        // SocketReceive.GetSendBytes then wraps the bytes before BeginSend.
        readTime_ = 0;
        byte[] byteArray = Encoding.UTF8.GetBytes(content);
        if (useTransinformation)
        {
            Transinformation ti = new Transinformation();
            // The length counts bytes, not characters. For example, "你好" is 2 characters but 6
            // bytes.
            ti.length = byteArray.Length;
            content = StartSymbol_New + XJson.ToJson(ti, false) + StartSymbol_New + content;

            byteArray = Encoding.UTF8.GetBytes(content);
        }
        try
        {
            byteArray = SocketReceive.GetSendBytes(byteArray);
            // SendTimeout is in milliseconds, so it equals the byte count; a 2000-byte message
            // gets 2 seconds.
            clientSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendTimeout, byteArray.Length);
            if (!useTransinformation)
            {
                // Unframed sends are logged through logInfo, which Update writes out on the main
                // thread.
                logInfo = ("向服务器发送信息[" + byteArray.Length + "]：" + content);
            }
            else
            {
                Print("向服务器发送信息[" + byteArray.Length + "]：" + content);
            }
            clientSocket.BeginSend(byteArray, 0, byteArray.Length, SocketFlags.None, SendCallback, clientSocket);
        }
        catch (Exception ee)
        {
            errorInfo = ee;
            if (!useTransinformation)
            {
                logInfo = ("向服务器发送信息发生错误！" + ee.Message);
            }
            else
            {
                Print("向服务器发送信息发生错误！" + ee.Message);
            }
            ClientControl.Close(true);
        }
    }
    //向服务器发送消息回调函数
    private static void SendCallback(IAsyncResult ar)
    {
    }
    //发送协议
    public static SendInfo Send(JsonTI jt)
    {
        // Queues a request and returns its SendInfo so callers can attach callbacks. A UI-type
        // request first closes the connection and targets the main server, with
        // OnConnectMainServerEnd chained as a reply handler.
        SendInfo si = new SendInfo();
        if (jt.type == "[UI]" || jt.type == "<UI>")
        {
            Close(true);
            ClientControl.isConnectMainServer = true;
            if (si.sc == null)
            {
                si.sc = new ServerCallback();
            }
            si.sc.callback_JTI += OnConnectMainServerEnd;
        }
        // The request waits in sendList until the connection succeeds and Update sends it.
        if (!isRun) ClientControl.Run();
        // The id is the queue position when the request is queued, so numbering restarts at 0
        // after Close empties the queue.
        jt.id = sendList.Count;
        jt.gp = Data.GamePlatform;
        jt.ver = Data.GetGameVer();
        si.jt = jt;
        sendList.Add(si);
        return si;
    }
    //发送协议
    public static SendInfo Send(string type, string content)
    {
        JsonTI jti = new JsonTI();
        jti.type = type;
        jti.id = sendList.Count;
        jti.content = content;
        return Send(jti);
    }

    //发送协议
    public static SendInfo Send(string type, string content, D_Callback callback)
    {
        SendInfo si = Send(type, content);
        // Assigns a new ServerCallback, replacing one that Send(JsonTI) may have set for a UI-type
        // request; the JsonTI callback overloads add to it instead.
        si.sc = new ServerCallback();
        si.sc.callback = callback;
        return si;
    }
    //发送协议
    public static SendInfo Send(string type, string content, D_Callback_JTI callback)
    {
        SendInfo si = Send(type, content);
        if (si.sc == null)
        {
            si.sc = new ServerCallback();
            si.sc.callback_JTI = callback;
        }
        else
        {
            // Combines this handler with OnConnectMainServerEnd, so both run for a UI-type
            // request.
            si.sc.callback_JTI += callback;
        }
        return si;
    }
    //发送协议
    public static SendInfo Send(JsonTI jti, D_Callback_JTI callback)
    {
        SendInfo si = Send(jti);
        if (si.sc == null)
        {
            si.sc = new ServerCallback();
            si.sc.callback_JTI = callback;
        }
        else
        {
            si.sc.callback_JTI += callback;
        }
        return si;
    }
    //向日志添加自定义日志
    public static void AddLogInfo(string info)
    {
        // Replaces any pending text, so only the last one set before the next Update is logged.
        logInfo = info;
    }
    //关闭与服务器的连接
    public static void Close(bool be = false)
    {
        // With be set, the connection is torn down whatever its state. Otherwise the socket is
        // kept only while it is connected, has no error and has no requests awaiting replies.
        // Either way, the queues, pending callbacks and error state are cleared, and queued
        // requests are dropped without any callback.
        if (clientSocket == null || !clientSocket.Connected || be || errorInfo != null || isRunError || ClientControl.RRJC > 0)
        {
            if (clientSocket != null)
            {
                Socket closing = clientSocket;
                clientSocket = null;//先置空: 读取线程据此判断是否为当前连接
                if (closing.Connected)
                {
                    // The receiver's record for this socket is removed before shutdown, so no
                    // partial data from it is delivered.
                    GetInstance().sr.DeleteSocketReceiveInfo(closing);
                    closing.Shutdown(SocketShutdown.Both);
                    closing.Close();
                }
            }
            isRun = false;
            isRunSuccessfully = false;
            Debug.Log("关闭服务器连接！");
        }
        else
        {
            Debug.Log("调整服务器连接！");
        }
        ClientControl.RRJC = 0;
        sriList.Clear();
        sendList.Clear();
        callbackList.Clear();
        ClientControl.isRunError = false;
        ClientControl.errorInfo = null;
        readTime_ = 0;
    }

    //核心线程内部写日志
    public static void Print(string content)
    {

        if (Application.isEditor)
        {
            // Logs only in the editor and cuts text to 500 characters.
            if (content.Length > 500)
            {
                Debug.Log(content.Substring(0, 500));
            }
            else
            {
                Debug.Log(content);
            }
        }
    }
}
