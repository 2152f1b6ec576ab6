/*
 * Carries one network event from NetManager's worker threads to the main thread: a success flag,
 * an error text, the socket involved, the message type and its payload. RunCallback invokes the
 * delegate that was captured when the event was queued. GetData parses the payload's ToString as
 * JSON, and GetInt parses it as an integer. On null data or a failed conversion, these return
 * default, 0 or null rather than throwing. Send replies on sk only when sk is set.
 */
using UnityEngine;
using Newtonsoft.Json;
using System.Net.Sockets;
using System;

public class NetCallbackInfo
{
	public NetManager.D_NetCallbackInfo callback;

	public bool be;//是否成功
	public string error;

	/// <summary>
	/// 用于发送信息的socket，当Disconnect的时候不为空
	/// </summary>
	public Socket sk;

	public Socket mySK{ get { return NetManager.GetInstance().GetSocket(); } }

	//类型
	public string type;

	//数据
	public object data;

	public T GetData<T>()
	{
		if (data == null)
			return default(T);
		try
		{
			return JsonConvert.DeserializeObject<T>(data.ToString());
		}
		catch (Exception e)
		{
			Debug.LogError("[NCI]转换Json错误 - " + e.Message);
			return default(T);
		}
	}
	public int GetInt()
	{
		if (data == null)
			return 0;
		try
		{
			return int.Parse(data.ToString());
		}
		catch (Exception)
		{
			Debug.Log("NetCallbackInfo：转化Int失败！\n" + data);
			return 0;
		}
	}
	public string GetString()
	{
		if (data == null)
			return null;
		return data.ToString();
	}

	public void Send(NetMessage nm)
	{
		Debug.Log(sk);
		if (sk != null)
			NetManager.GetInstance().Send(sk, nm);
	}
	public void SendAll(NetMessage nm)
	{
		NetManager.GetInstance().SendAll(nm);
	}

	public void RunCallback() 
	{
		if (callback != null)
			callback(this);
	}
}
