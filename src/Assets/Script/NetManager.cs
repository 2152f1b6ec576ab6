/*
 * Runs TCP networking as a scene-persistent singleton in either a server or a client role.
 * OpenServer and ConnectServer do their blocking work on their own threads. The server accepts
 * clients in a loop and gives each socket its own Read thread; a client reads its one connection
 * the same way. Read passes raw bytes to SocketReceive, whose end-of-message event reaches
 * OnReadEnd, which turns the content into a NetCallbackInfo. Worker threads never invoke the
 * public delegates directly: they queue events under a lock, and Update runs the queued callbacks
 * on the main thread. Outgoing messages are serialized to JSON and framed by
 * SocketReceive.GetSendBytes.
 */
using System.Collections.Generic;
using UnityEngine;

using System;
using System.Text;
using System.Net.Sockets;
using System.Net;
using System.Threading;using UnityEngine.EventSystems;



/// 服务器向客户端发送信息用的socket
/// 客户端向服务的发送信息用的socket


public class NetManager : MonoBehaviour
{
	private int port = 6000;
	[SerializeField]
	public string host = "0.0.0.0";

	/// <summary>
	/// Per-socket read state: a 1 MB receive buffer, a builder for accumulating text, and the text
	/// length still expected.
	/// </summary>
	public class SocketInfo
	{
		public Socket sk;
		public int readLength;
		public StringBuilder sb = new StringBuilder();
		public byte[] readByteArray = new byte[1024 * 1024];
	}

	/// <summary>
	/// Client sockets the server has accepted; it is locked when modified or iterated, because
	/// accept threads and the main thread both touch it.
	/// </summary>
	List<Socket> skList = new List<Socket>();
	Dictionary<Socket, string> skidDic = new Dictionary<Socket, string>();

	/// <summary>
	/// Queue of pending events; worker threads add to it and the main thread drains it, both under
	/// its lock.
	/// </summary>
	List<NetCallbackInfo> nciList = new List<NetCallbackInfo>();

    public void AddSocketID(Socket sk, string id)
    {
        if (skidDic.ContainsKey(sk))
            skidDic[sk] = id;
        else
            skidDic.Add(sk, id);
    }
    public string GetSocketID(Socket sk)
    {
        if (skidDic.ContainsKey(sk))
            return skidDic[sk];
        return null;
    }

    bool isServer;
	bool isClient;
	public bool IsServer { get { return isServer; } }
	public bool IsClient { get { return isClient; } }
	Dictionary<Socket, SocketInfo> skiDic = new Dictionary<Socket, SocketInfo>();
	public bool isOnline;

	bool isClose;//防止关闭后继续执行, 因为Close有时候停止不了读取

	NetMessage nm;

    public bool IsConnect()
    {
		if (isOnline)
			return false;
		if (sk == null)
			return false;
		return true;
    }
	static int readCount = 0;
	public static bool IsConnect_New()
	{
		if (readCount > 0)
			return true;
		return false;
	}

	SocketReceive sr;

	/// <summary>
	/// Each delegate's current value is copied into a NetCallbackInfo when the event is created. A
	/// handler added after that point is not invoked for that event.
	/// </summary>
	public D_NetCallbackInfo De_OpenServer;
	public D_NetCallbackInfo De_ClientConnection;
	public D_NetCallbackInfo De_Disconnect;
	public D_NetCallbackInfo De_ConnectionServer;
	public D_NetCallbackInfo De_Read;

	void OnDestroy()
	{
		Close();
	}

	void Update()
    {
        UpdateCallback();

		// On phone builds, the last worker-thread error is logged from the main thread and then
		// cleared.
		if (Data.GamePlatform == GamePlatform.Phone && errorInfo != null)
		{
			Debug.Log(errorInfo);
			errorInfo = null;
		}			
	}
	/// <summary>
	/// Runs and removes entries from the front of the queue and stops after the sixth. For example,
	/// with 10 queued events, 6 run this frame and 4 run on the next.
	/// </summary>
	void UpdateCallback()
    {
		int count = 0;

		lock (nciList)
        for (int i=0; i < nciList.Count; i++)
		{
			if (nciList[i] != null)
				nciList[i].RunCallback();
			nciList.RemoveAt(i);
			i--;

			count++;

			if (count > 5)
				break;
        }
    }

	void AddCallback(NetCallbackInfo nci)
    {
		if (nci == null)
			return;
		lock (nciList) nciList.Add(nci);
    }

	public void InitCallback()
    {
		De_ClientConnection = null;
		De_ConnectionServer = null;
		De_Disconnect = null;
		De_OpenServer = null;
		De_Read = null;
    }

	/// <summary>
	/// Resets the role flags and drops every delegate subscriber.
	/// </summary>
	public void Init()
	{
		isServer = false;
		isClient = false;
		InitCallback();
	}

	

	public static NetManager Create()
	{
		NetManager nm = new GameObject("NetManager").AddComponent<NetManager>();
		nm.sr = new SocketReceive();
		// Bytes that Read hands to sr come back through this event as whole messages.
		nm.sr.E_OnReceiveEnd += nm.OnReadEnd;
		nm.isClose = false;
		return nm;
	}

	static NetManager instance;

	public static NetManager GetInstance()
	{
		if (GameManager.IsQuit)
		{
			return null;
		}
		if (instance == null)
        {
			instance = Create();
			// The instance survives scene loads until Close clears it.
			DontDestroyOnLoad(instance.gameObject);
		}
			
		return instance;
	}

	public void OpenServer(string host = null, int port = 6000)
	{
		if (host == null)
			this.host = "0.0.0.0";
		else
			this.host = host;

		this.port = port;
		Thread thread = new Thread(new ThreadStart(OpenServer_Main));
		thread.Start();

		Debug.Log("开启Net！");
	}

	Socket sk;
	string netID;
	static string lastNetID;
	public Socket GetSocket()
    {
		return sk;
    }
	public string GetNetID()
	{
		if (netID == null)
			netID = Tool.GetGuid();
		return netID;
	}

	void OpenServer_Main()
	{
		NetCallbackInfo nci = new NetCallbackInfo();
		nci.callback = De_OpenServer;

		try
		{
			sk = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			sk.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			IPAddress ip = IPAddress.Parse(host);//获取服务器端的IP地址  
			sk.Bind(new IPEndPoint(ip, port));//绑定端口号
			// Allows up to 20 pending connection requests.
			sk.Listen(20);//设定最多20个排队连接请求  
			Thread myThread = new Thread(ListeningConnections);
			myThread.Start();
			Debug.Log("开启Net成功：" + sk.LocalEndPoint);
			isServer = true;

			nci.be = true;
		}
		catch (Exception e)
		{
			Debug.Log("开启Net失败:" + e.ToString());
			nci.be = false;
			nci.error = e.Message;
		}

		AddCallback(nci);
	}
	/// <summary>
	/// Accepts clients until isClose is set or Accept throws, as it does once Close has closed sk.
	/// Each accepted socket is recorded, announced through De_ClientConnection and given a Read
	/// thread.
	/// </summary>
	private void ListeningConnections()
	{
		while (true)
		{
			if (isClose)
				return;
			try
			{
				connection = sk.Accept();
				sk.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			}
			catch (Exception e)
			{
				Debug.Log("客户端连接失败：" + e.Message);
				break;
			}

			IPAddress ip = (connection.RemoteEndPoint as IPEndPoint).Address;
			int point = (connection.RemoteEndPoint as IPEndPoint).Port;
			string strRemoteEP = connection.RemoteEndPoint.ToString(); //输出客户端节点  
			Debug.Log("成功与" + strRemoteEP + "客户端建立连接！\t\n");

			// Copied to a local so the lambda keeps this socket even after the next Accept
			// overwrites connection.
			Socket client = connection;
			AddClientConnection(client);

			Thread receiveThread = new Thread(() => Read(client));
			receiveThread.Start();
		}
	}

	/// <summary>
	/// Gets or creates the read state for a socket under the dictionary lock.
	/// </summary>
	private SocketInfo GetSocketInfo(Socket sk)
    {
        lock (skiDic)
        if (skiDic.ContainsKey(sk))
        {
            return skiDic[sk];
        }
        else
        {
			SocketInfo si = new SocketInfo();
			si.sk = sk;
            skiDic.Add(sk, si);
            return si;
        }
    }

	private void InitReadInfo(SocketInfo si, int length, string str)
	{
		si.readLength = length;
		si.sb.Remove(0, si.sb.Length);
		AddReadInfo(si, str);
	}
	private void AddReadInfo(SocketInfo si, string str)
	{
		si.sb.Append(str);
		// Parses only once the accumulated text reaches the expected length; shorter text waits
		// for more data.
		if (si.sb.Length >= si.readLength)
		{
			try
			{
				NetMessage nm = XJson.ToObject<NetMessage>(si.sb.ToString());

				NetCallbackInfo nci = new NetCallbackInfo();
				nci.sk = si.sk;
				nci.type = nm.type;
				nci.data = nm.data;
				nci.callback = De_Read;
				AddCallback(nci);
			}
			catch (Exception e)
			{
				Debug.LogError(si.sk.RemoteEndPoint + "___" + si.sb.ToString() + "___转化Json失败！" + e.ToString());
			}
		}
	}


	/// <summary>
	/// Wraps a complete message as a De_Read event and queues it, so handlers run on the main
	/// thread; a parse failure is logged and the message is dropped.
	/// </summary>
	private void OnReadEnd(SocketReceive.SocketReceiveInfo sri)
	{
		try
		{
			NetMessage nm = XJson.ToObject<NetMessage>(sri.GetContont());
			NetCallbackInfo nci = new NetCallbackInfo();
			nci.sk = sri.sk;
			nci.type = nm.type;
			nci.data = nm.data;
			nci.callback = De_Read;
			AddCallback(nci);
		}
		catch (Exception e)
		{
			Debug.Log("NET读取信息结束发生错误" + e);
		}
	}
	string errorInfo;
	/// <summary>
	/// The client's thread entry; it reads the connection socket set in ConnectServer_Main.
	/// </summary>
	private void Read()
	{
		Read(connection);
	}
	private void Read(Socket tsk)
	{
		Debug.Log("读取数据开始");

		if (tsk == null)
			return;

		Debug.Log("读取数据");
		SocketInfo si = GetSocketInfo(tsk);
		readCount++;

		for (;;)
		{
			if (isClose) //不关闭就一直停不了
				return;
			try
			{
				int len = tsk.Receive(si.readByteArray);
				// A zero-length Receive means the peer closed the connection, so it is handled
				// like an error.
				if (len <= 0)
					throw new Exception("接收到长度为0的数据");
				if (tsk == null || !tsk.Connected)
					throw new Exception("Socket是空的或者没有连接");

				//防止主线程和子线程修改数据混在一起，子线程接受到数据后一定要把数据复制到主线程
				try
				{
					// Only the first len bytes are valid, and the shared buffer is refilled by the
					// next Receive, so they are copied first.
					byte[] bytes = new byte[len];
					Buffer.BlockCopy(si.readByteArray, 0, bytes, 0, bytes.Length);
					lock (sr) sr.Add(tsk, bytes);
				}
				catch (Exception e)
				{
					errorInfo = "Net读取信息发生错误！" + e;
					Debug.LogError(errorInfo);
				}
			}
			catch (Exception e)
			{
				// Any receive failure queues De_Disconnect for this socket and ends the thread.
				DisconnectConnection(tsk);
				errorInfo = ("接收数据错误" + tsk.RemoteEndPoint + "已经中断连接\r\n" + e.Message + "\r\n" + e.StackTrace + "\r\n");
				Debug.LogError(errorInfo);
				break;
			}
		}
		readCount--;
	}

	/// <summary>
	/// Returns false without throwing when the socket is null or not connected, or when sending
	/// fails; the reason is stored in errorInfo.
	/// </summary>
	bool Send(Socket sk, byte[] bytes, IPEndPoint ipe = null)
	{
		if (sk == null || !sk.Connected)
		{
			errorInfo = "发送失败！Socket是空的或者没有连接";
			Debug.LogError(errorInfo);
			return false;
		}
		try
		{
			if (ipe == null)
				sk.Send(bytes);
			else
				sk.SendTo(bytes, ipe);
			return true;
		}
		catch (Exception e)
		{
			errorInfo = ("发送失败！" + e.Message);
			Debug.LogError(errorInfo);
			return false;
		}
	}

	const string SYMBOL = "[*S]";
	const string LENGTH = "[*L]";
	/// <summary>
	/// Example: JSON text of 7 characters becomes "[*S]7[*L]" followed by that text; the length
	/// counts characters, not bytes.
	/// </summary>
	private string GetSendStr(NetMessage nm)
	{
		string str = nm.ToJson();
		return SYMBOL + str.Length + LENGTH + str;
	}
	private byte[] GetSendBytes(NetMessage nm)
	{
		return SocketReceive.GetSendBytes(nm.ToJson());
	}

	public void Send(Socket sk, NetMessage nm)
	{
		if (sk != null)
			Send(sk, GetSendBytes(nm));
		else
			Debug.Log("[Net]发送信息失败(socket是空的)");
	}
	/// <summary>
	/// Works only after a successful ConnectServer has set serverIEP; the message is sent on sk.
	/// </summary>
	public bool SendToServer(NetMessage nm)
	{
        if (serverIEP == null)
        {
            Debug.Log("[Net]发送信息到服务器失败(serverIEP是空的)");
            return false;
        }
		return Send(sk, GetSendBytes(nm), serverIEP);
	}
	/// <summary>
	/// 屏蔽该socket连接
	/// </summary>
	/// <param name="nm"></param>
	/// <param name="shield"></param>
	public void SendAll(NetMessage nm, Socket shield = null)
	{
		lock (skList)
		for (int i = 0; i < skList.Count; i++)
		{
			if (shield == null || shield != skList[i])
			{
				// Frames the message separately for each recipient.
				Send(skList[i], GetSendBytes(nm));
			}
		}
	}

	private void AddClientConnection(Socket sk)
	{
		lock (skList) skList.Add(sk);
		NetCallbackInfo nci = new NetCallbackInfo();
		nci.sk = sk;
		nci.callback = De_ClientConnection;
		AddCallback(nci);
	}

	private void DisconnectConnection(Socket sk)
	{
		errorInfo = "断开";
		NetCallbackInfo nci = new NetCallbackInfo();
		nci.callback = De_Disconnect;
		nci.sk = sk;
		// With no client sockets listed, the event is still queued so disconnect handlers run.
		if (skList.Count <= 0)
		{
			AddCallback(nci);
			return;
		}
		lock (skList) skList.Remove(sk);
		AddCallback(nci);
	}
	public void Close()
	{
		Debug.Log("[Net]关闭");
		// isClose makes the worker loops exit at their next check, while closing the sockets
		// unblocks Accept and Receive with exceptions.
		isClose = true;
		if (sk != null)
			sk.Close();
		lock (skList)
		for (int i = 0; i < skList.Count; i++)
		{
			skList[i].Close();
		}

		// Clearing the singleton makes the next GetInstance build a fresh manager.
		if (instance == this)
		{
			instance = null;
		}
		
		if (sr != null)
		{
			sr.Clear();
			sr = null;
		}		
		Destroy(this.gameObject);
	}
	bool startConnect;
	public void ConnectServer(string host, int port = 6000)
	{
		// A second call while a connection attempt is in progress only queues a
		// De_ConnectionServer event with be false and an error message.
		if (startConnect)
		{
			NetCallbackInfo nci = new NetCallbackInfo();
			nci.callback = De_ConnectionServer;
			nci.error = "当前连接还未完成，无法继续连接";
			AddCallback(nci);
			return;
		}
		
		Debug.Log("连接net - " + host);
		startConnect = true;
		this.host = host;
		this.port = port;
		Thread thread = new Thread(new ThreadStart(ConnectServer_Main));
		thread.Start();
	}
	void ConnectServer_Main()
	{
		NetCallbackInfo nci = new NetCallbackInfo();
		nci.callback = De_ConnectionServer;
		try
		{
			sk = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			IPAddress ip = IPAddress.Parse(host);
			serverIEP = new IPEndPoint(ip, port);
			sk.Connect(serverIEP); //配置服务器IP与端口  	
            sk.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			connection = sk;
			Thread receiveThread = new Thread(Read);
			receiveThread.Start();
			nci.be = true;
			isClient = true;
			Debug.Log("连接net成功");
		}
		catch (Exception e)
		{
			nci.be = false;
			nci.error = e.Message;
			// Clearing serverIEP makes SendToServer refuse to send after a failed connect.
			serverIEP = null;
			Debug.Log("连接net失败 - " + e.Message);
		}
        AddCallback(nci);
		// Reset after the result is queued, which allows a new attempt.
		startConnect = false;
	}

	/// <summary>
	/// The most recently accepted socket on the server, or the connected socket on a client.
	/// </summary>
	Socket connection;
	//字符串SYMBOL格式：[*S](数据长度)[*L](数据)

	public delegate void D_NetCallbackInfo(NetCallbackInfo nci);




	IPEndPoint serverIEP;

}
