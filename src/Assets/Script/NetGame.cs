/*
 * Keeps a networked match in step over the NetManager singleton. SetGame must run first: it hooks
 * OnRead and a role-specific disconnect handler. Before the game starts, clients resend LOADEND
 * every 0.2 s. The server marks each player as loaded and broadcasts STARTGAME once every player
 * has loaded. After the start, LateUpdate sends the local player's input and unit-0 snapshot as
 * ADDPLAYERINFO every frame: the server sends it to all clients, and a client sends it to the
 * server, which relays it to the other clients. Received snapshots queue in spiList, and
 * FixedUpdate applies them to remote players' units.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class NetGame : MonoBehaviour
{
	/// <summary>
	/// Reused for every message this class builds itself; type and data are overwritten before each
	/// send.
	/// </summary>
	NetMessage nm = new NetMessage();
	public Game game;
	static NetGame instance;

	float syncPlayerInfoTime = 0.1f;
	float syncPlayerInfoTime_ = 0;

	float startGameDetectionTime = 0.2f;
	float startGameDetectionTime_ = 0;

	float updateGameCameraTime = 1f;
	float updateGameCameraTime_ = 0f;

	/// <summary>
	/// Message type tags; OnRead matches nci.type against them by string equality.
	/// </summary>
	public const string SETPLAYERINFO = "[SPI]";
	public const string ADDPLAYERINFO = "[API]";

	public const string RECEIVEPLAYERINFO = "[RPI]";

	public const string LOADEND = "[LoadEnd]";

	public const string STARTGAME = "[StartGame]";

	public const string CLIENTDISCONNECT = "[ClientDisconnect]";

	public const string REGAME = "[ReGame]";

	public const string QUITGAME = "[QuitGame]";
	public const string RESTARTGAME = "[RestartGame]";

	public const string PLAYERDEATH = "[PlayerDeath]";
	public const string PLAYEREVIVE = "[PlayerRevive]";

	public const string WIN = "[Win]";

	public const string OVER = "[Over]";

	/// <summary>
	/// Snapshots received in OnRead, held until the next FixedUpdate applies and clears them.
	/// </summary>
	List<SYNCPlayerInfo> spiList = new List<SYNCPlayerInfo>();
	List<SYNCPlayerInfo[]> spisList = new List<SYNCPlayerInfo[]>();

	SYNCPlayerInfo[] spis;

	/// <summary>
	/// Outgoing snapshot of the local player: index is fixed in SetGame, while ii and ura are
	/// refreshed every LateUpdate.
	/// </summary>
	SYNCPlayerInfo spi = new SYNCPlayerInfo();

	bool canSendSPI = true;

	/// <summary>
	/// 是否输入死亡或者重生按键（防止直接SYNCUnit将状态改变了）
	/// </summary>
	bool isInputDeathOrReviveKey = false; 

	//返回一个NetGame实例。如果没有就新建一个。
	public static NetGame GetInstance()
	{
		// Returns null while the game is quitting, so callers must check; otherwise it lazily
		// creates a GameObject carrying this component.
		if (GameManager.IsQuit)
		{
			return null;
		}
        if (instance == null)
        {
			instance = new GameObject("NetGame").AddComponent<NetGame>();
			Debug.LogError("NetGame");
        }
		return instance;
	}

	public void SetGame(Game game)
	{
        Debug.Log("[NetGame]SetGame");
		this.game = game;
		spi.ura = new UnitRECAction();
		spi.index = Player.GetLocalPlayer().GetPlayerID();

		// The host counts itself as loaded straight away, since only clients report loading
		// through LOADEND.
		if (NetManager.GetInstance().IsServer)
		{
			StartGameDetection(spi);
		}

		NetManager.GetInstance().De_Read += OnRead;

		if (NetManager.GetInstance().IsServer)
			NetManager.GetInstance().De_Disconnect += OnClientDisconnect;
		else
			NetManager.GetInstance().De_Disconnect += OnServerDisconnect;
	}

	private void LateUpdate()
	{
		if (game == null)
			return;

		// Clients keep repeating LOADEND until STARTGAME arrives; repeats are harmless because
		// StartGameDetection returns early for a player already marked loaded. For example, at 60
		// fps this sends about every 12 frames.
		if (game.IsStart == false)
		{
            if (NetManager.GetInstance().IsClient)
            {
				startGameDetectionTime_ += Time.deltaTime;
				if (startGameDetectionTime_ >= startGameDetectionTime)
				{
					startGameDetectionTime_ = 0;
					nm.type = LOADEND;
					nm.data = spi;
					NetManager.GetInstance().SendToServer(nm);
				}
			}
			return;
		}

		if (Player.GetLocalPlayer() != null && Player.GetLocalPlayer().GetPlayerInput() != null)
		{
			spi.ii = Player.GetLocalPlayer().GetPlayerInput().GetInputInfo();

			// Axis flags and vd are cleared on the outgoing input info before it is sent.
			if (spi.ii != null)
			{
				spi.ii.isInputAxis = false;
				spi.ii.isInputAxisIC = false;
				spi.ii.vd = null;
			}

			// Only unit 0 of the local player is snapshotted into ura.
			spi.ura.Set(Player.GetLocalPlayer().uc.GetUnit(0));

			SendSYNCPlayerInfo();
		}
	}

	void SendSYNCPlayerInfo()
    {
		if (NetManager.GetInstance().IsServer)
		{
			nm.type = NetGame.ADDPLAYERINFO;
			nm.data = spi;
			NetManager.GetInstance().SendAll(nm);
		}
		else if (NetManager.GetInstance().IsClient)
		{
			nm.type = NetGame.ADDPLAYERINFO;
			nm.data = spi;
			NetManager.GetInstance().SendToServer(nm);
		}
	}

	/// <summary>
	/// Applies queued snapshots on the main physics step, not in the network callback that received
	/// them.
	/// </summary>
	private void FixedUpdate()
	{
		if (game == null)
			return;

		if (spiList.Count > 0)
			UpdateSYNCPlayerInfo_List();
	}

	//客户端断开
	private void OnClientDisconnect(NetCallbackInfo nci)
	{
		// Only a socket that maps to a known player triggers the broadcast; the broadcast carries
		// the player ID so clients remove the same player.
		Player player = PlayerManager.GetPlayer_Net(nci.sk);

		if (player != null)
		{
			NetManager.GetInstance().SendAll(NetMessage.Create(CLIENTDISCONNECT, player.GetPlayerID()));

			OnClientDisconnect_(player);
		}
	}
	/// <summary>
	/// Removes the player from PlayerManager, rebuilds its info array, then removes the player's
	/// unit from the game.
	/// </summary>
	void OnClientDisconnect_(Player player)
	{
		if (player != null)
		{
			PlayerManager.Remove(player);
			PlayerManager.SetGamePlayerInfoArray();
			game.RemovePlayerUnit(player);
		}
	}

	void OnServerDisconnect(NetCallbackInfo nci)
	{
		NetManager.GetInstance().Close();
		// Game.Quit runs only once the user closes the info box.
		UI_InfoBox.Create("连接中断！", "与主机玩家连接中断！").E_OnClose += OnServerDisconnect_;
	}
	void OnServerDisconnect_()
    {
		Game.Quit();
	}

	//设置信息
	public void SetSYNCPlayerInfo(SYNCPlayerInfo spi)
	{
		if (spi == null)
			return;

		spiList.Add(spi);
	}

	//开始检测
	void StartGameDetection(SYNCPlayerInfo spi)
    {
		if (spi == null)
			return;

		Player player = spi.GetPlayer();

		if (player == null)
			return;
		// Guard that makes repeated LOADEND messages from the same player a no-op.
		if (player.isLoadEnd)
			return;
		player.isLoadEnd = true;

		//显示信息
		string str = string.Empty;
		int count = 0;
		for(int i=0;i<PlayerManager.GetInstance().list.Count;i++)
        {
			if (PlayerManager.GetInstance().list[i].isLoadEnd)
			{
				str += "\n" + PlayerManager.GetInstance().list[i].GetPlayerName() + "：<color=green>加载完成！</color>";
				count++;
			}
			else
				str += "\n" + PlayerManager.GetInstance().list[i].GetPlayerName() + "：等待加载！";
		}
		// Example: with three players of whom two have loaded, count is 2, which is less than 3,
		// so the status panel updates and the game waits for the next LOADEND.
		if (count >= PlayerManager.GetInstance().list.Count)
		{
			nm.type = STARTGAME;
			nm.data = null;
			NetManager.GetInstance().SendAll(nm);

			game.GameStart_();
		}
		else
        {
			UI_InfoPanel.ClearAndAddInfo_Net(str);
		}
	}

	/// <summary>
	/// Runs on the main thread from NetManager.UpdateCallback and dispatches on the message type.
	/// </summary>
	void OnRead(NetCallbackInfo nci)
	{
		if (nci.type == ADDPLAYERINFO)
		{
			SYNCPlayerInfo spi = nci.GetData<SYNCPlayerInfo>();
			if (spi != null)
				SetSYNCPlayerInfo(spi);

			if (NetManager.GetInstance().IsServer)
			{
				// The server forwards the snapshot to every client except the sender, nci.sk.
				NetManager.GetInstance().SendAll(NetMessage.Create(nci.type, nci.data), nci.sk);
			}
		}
		else if (nci.type == LOADEND)
		{
			SYNCPlayerInfo spi = nci.GetData<SYNCPlayerInfo>();
			if (spi != null)
				StartGameDetection(spi);
		}
		else if (nci.type == RECEIVEPLAYERINFO)
		{
			canSendSPI = true;
		}
		else if (nci.type == STARTGAME)
		{
			game.GameStart_();
		}
		else if (nci.type == CLIENTDISCONNECT)
		{
			// The payload is the player ID; if it is unknown, GetPlayer_ID's result passes to
			// OnClientDisconnect_, which ignores null.
			OnClientDisconnect_(PlayerManager.GetPlayer_ID(nci.GetInt()));
		}
		else if (nci.type == REGAME)
		{
			// For REGAME, RESTARTGAME and WIN, the server calls the networked Game entry point and
			// a client calls the matching _Run variant.
			if (NetManager.GetInstance().IsServer)
			{
				Game.ReGame();
			}
			else if (NetManager.GetInstance().IsClient)
			{
				Game.ReGame_Run();
			}
		}
		else if (nci.type == RESTARTGAME)
		{
			if (NetManager.GetInstance().IsServer)
			{
				Game.Restart();
			}
			else if (NetManager.GetInstance().IsClient)
			{
				Game.Restart_Run();
			}
		}
		else if (nci.type == QUITGAME)
		{
			if (NetManager.GetInstance().IsServer)
			{
				Game.Quit();
			}
			else
            {
				// isServerQuit is true only for the duration of this Game.Quit call.
				Game.isServerQuit = true;
				Game.Quit();
				Game.isServerQuit = false;
			}
		}
		else if (nci.type == WIN)
		{
			Game.winPlayer = PlayerManager.GetPlayer_ID(nci.GetInt());

			if (NetManager.GetInstance().IsServer)
			{
				Game.Win_Net(Game.winPlayer);
            }
            else if (NetManager.GetInstance().IsClient)
            {
				Game.Win_Run();
            }
        }
	}

	/// <summary>
	/// Applies every queued snapshot in arrival order, then empties the queue.
	/// </summary>
	void UpdateSYNCPlayerInfo_List()
	{
		for (int i = 0; i < spiList.Count; i++)
		{
			Player player = spiList[i].GetPlayer();
			UpdateSYNCPlayerInfo_(player, spiList[i]);
		}

		spiList.Clear();
	}
	void UpdateSYNCPlayerInfo_Array()
    {
		for(int i=0;i<spisList.Count;i++)
        {
			spis = spisList[i];

			if (spis != null)
			{
				for (int j = 0; j < spis.Length; j++)
				{
					Player player = spis[j].GetPlayer();
					UpdateSYNCPlayerInfo_(player, spis[j]);
				}
			}
		}

		spisList.Clear();
	}
	void UpdateSYNCPlayerInfo_(Player player, SYNCPlayerInfo spi)
	{
		if (spi == null)
			return;
		if (player != null)
		{
			// The local player's state is never overwritten from the network.
			if (player.IsLocalPlayer)
				return;

			Unit unit = player.uc.GetUnit(0);

            if (unit != null)
            {
                // A received Revive key sets the flag that makes SYNCUnitRECAction skip death and
                // revive syncing for this snapshot.
                if (spi.ii != null && spi.ii.ck == ControlKey.Revive)
                    isInputDeathOrReviveKey = true;
                else
                    isInputDeathOrReviveKey = false;

                SYNCUnitRECAction(unit, spi.ura);
            }

            if (spi.ii != null)
			{        
				player.GetPlayerInput().SetInput(spi.ii);
			}
		}
	}
	/// <summary>
	/// Applies each non-null field of the snapshot to the unit. Death state is synced only when the
	/// flag is off: it kills a live unit whose snapshot says dead, and revives a dead unit whose
	/// snapshot says alive.
	/// </summary>
	void SYNCUnitRECAction(Unit unit, UnitRECAction ura)
	{
		if (unit == null || ura == null)
			return;
		if (ura.pos != null)
			unit.SetPos(ura.pos.ToVector2(), 0);
		if (ura.scale != null)
			unit.SetScale(ura.scale.ToVector2());
		if (ura.rotate != null)
			unit.SetRotate_EulerAngles(ura.rotate.ToVector2());
		if (ura.ani != null && unit.ua != null)
			unit.ua.Play(ura.ani, false);
		if (ura.levelID != null)
			unit.SetLevel(LevelManager.GetLevel(ura.levelID));
		
		if (!isInputDeathOrReviveKey)
        {
            if (ura.isDeath)
            {
                if (!unit.IsDeath())
                    unit.Kill();
            }
            else
            {
                if (unit.IsDeath())
                    unit.Revive();
            }
        }			
	}

	/// <summary>
	/// Sets only the outgoing flag; the next LateUpdate send carries it to the peers.
	/// </summary>
	public void OnPlayerDeath()
	{
		spi.ura.isDeath = true;
	}
	public void OnPlayerRevive()
	{
		spi.ura.isDeath = false;
	}

	/// <summary>
	/// Wire form of one player's state; index is the player ID that GetPlayer resolves.
	/// </summary>
	public class SYNCPlayerInfo
	{
		public int index;
		public PlayerInput.InputInfo ii;
		public UnitRECAction ura;

		public Player GetPlayer()
		{
			return Player.GetPlayer_ID(index);
		}
	}
}
