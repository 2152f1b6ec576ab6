/*
 * Keeps a single on-screen panel that stacks UI_TextInfo lines. Each line can count down, fade out
 * and destroy itself, and can carry a click callback and an attached value. The static AddInfo and
 * ClearAndAddInfo calls create the panel on demand through GetInstance and record each line in
 * list. A line removes itself from that list when it is destroyed. The _Net variants also send the
 * text under ADDINFO or CLEARANDADDINFO; the host relays what it receives to everyone, and every
 * receiver shows it with the default time.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// 信息面板：在游戏画面上显示一条条文本信息，可以定时消失，可以点击
public class UI_InfoPanel : MonoBehaviour
{
    // 联机时同步的信息
    public const string ADDINFO = "[AddInfo]";
    public const string CLEARANDADDINFO = "[ClearAndAddInfo]";

    // 默认显示时间
    public const float DefTime = 5f;

    public Transform grid;

    private List<UI_TextInfo> list = new List<UI_TextInfo>();

    /// <summary>
    /// Set both by GetInstance and by Awake, and cleared in OnDestroy only if it still points at
    /// this panel.
    /// </summary>
    private static UI_InfoPanel instance;
    /// <summary>
    /// Stops OnRead from being added to De_Read twice, and tells OnDestroy whether to unsubscribe.
    /// </summary>
    private bool isListenNet;

    public static UI_InfoPanel GetInstance()
    {
        if (instance == null)
        {
            instance = OBJ.CreateUI("UI/Game/UI_InfoPanel").GetComponent<UI_InfoPanel>();
        }
        return instance;
    }

    void Awake()
    {
        instance = this;
        // Listens here only when a connection already exists; otherwise SendNet starts listening
        // on the first networked message.
        if (NetManager.IsConnect_New())
        {
            ListenNet();
        }
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
        if (isListenNet && NetManager.GetInstance() != null)
        {
            NetManager.GetInstance().De_Read -= OnRead;
        }
    }

    private void ListenNet()
    {
        if (isListenNet || NetManager.GetInstance() == null)
        {
            return;
        }
        isListenNet = true;
        NetManager.GetInstance().De_Read += OnRead;
    }

    // 收到其他玩家发来的信息
    private void OnRead(NetCallbackInfo nci)
    {
        // Messages of any other type return early, so they are neither shown nor relayed.
        if (nci.type == ADDINFO)
        {
            AddInfo(nci.GetString());
        }
        else if (nci.type == CLEARANDADDINFO)
        {
            ClearAndAddInfo(nci.GetString());
        }
        else
        {
            return;
        }
        // 主机转发给其他玩家
        if (NetManager.GetInstance().IsServer)
        {
            // Only the host relays, so a client that receives the relayed copy shows it once and
            // does not send it back out.
            NetManager.GetInstance().SendAll(NetMessage.Create(nci.type, nci.data), nci.sk);
        }
    }

    private static void SendNet(string type, string content)
    {
        // Sending also makes sure the panel exists and listens, so messages from other players are
        // shown from then on.
        GetInstance().ListenNet();
        NetManager net = NetManager.GetInstance();
        if (net == null)
        {
            return;
        }
        // The host sends to all players directly. A client sends to the host, which relays the
        // message through OnRead.
        if (net.IsServer)
        {
            net.SendAll(NetMessage.Create(type, content));
        }
        else if (net.IsClient)
        {
            net.SendToServer(NetMessage.Create(type, content));
        }
    }

    // 添加一条信息. time <= 0 时一直显示
    public static UI_TextInfo AddInfo(string content, float time = DefTime)
    {
        UI_InfoPanel ip = GetInstance();
        UI_TextInfo ti = UI_TextInfo.Create(ip.grid);
        // Setting ip lets the line remove itself from list when it is destroyed.
        ti.ip = ip;
        ti.Set(content, time);
        ip.list.Add(ti);
        return ti;
    }

    public static UI_TextInfo ClearAndAddInfo(string content, float time = DefTime)
    {
        // Clearing happens before adding, so the new line is the only one left.
        ClearInfo();
        return AddInfo(content, time);
    }

    // 添加信息并发送给联机的其他玩家
    public static UI_TextInfo AddInfo_Net(string content)
    {
        // The local copy uses DefTime, and receivers also get the default because OnRead calls
        // AddInfo without a time.
        SendNet(ADDINFO, content);
        return AddInfo(content);
    }

    public static UI_TextInfo ClearAndAddInfo_Net(string content)
    {
        SendNet(CLEARANDADDINFO, content);
        return ClearAndAddInfo(content);
    }

    public static void ClearInfo()
    {
        if (instance == null)
        {
            return;
        }
        // Destroy takes effect only after the current update loop. Each line's OnDestroy removal
        // from list therefore runs after this loop and Clear, which keeps the indices stable while
        // iterating.
        for (int i = 0; i < instance.list.Count; i++)
        {
            // Entries that are already destroyed compare equal to null in Unity and are skipped.
            if (instance.list[i] != null)
            {
                Destroy(instance.list[i].gameObject);
            }
        }
        instance.list.Clear();
    }

    // 一条文本信息
    [FunctionClassInfo(Name = "文本信息")]
    public class UI_TextInfo : MonoBehaviour
    {
        public delegate void D_OnClick(UI_TextInfo ti);

        public Text textComponent;
        public Button button;

        /// <summary>
        /// Updated by every Create, and cleared when that same line is destroyed.
        /// </summary>
        [FunctionInfoAttribute(Name = "最后创建的文本信息", Type = "R")]
        public static UI_TextInfo lastCreatedTextInfo;

        public UI_InfoPanel ip;

        private D_OnClick callback;
        private object value;
        /// <summary>
        /// Seconds left before the line starts fading; zero or less means there is no countdown.
        /// </summary>
        private float time;
        /// <summary>
        /// Seconds left in the fade; zero or less means the line is not fading.
        /// </summary>
        private float fadeTime;
        private const float FadeOutTime = 0.5f;

        public string text
        {
            get { return textComponent.text; }
            set { textComponent.text = value; }
        }

        public Color color
        {
            get { return textComponent.color; }
            set { textComponent.color = value; }
        }

        void Awake()
        {
            button.onClick.AddListener(OnClick);
        }

        void OnDestroy()
        {
            if (ip != null)
            {
                ip.list.Remove(this);
            }
            if (lastCreatedTextInfo == this)
            {
                lastCreatedTextInfo = null;
            }
        }

        public static UI_TextInfo Create(Transform parent)
        {
            UI_TextInfo ti = OBJ.CreateUI("UI/Game/UI_TextInfo", parent).GetComponent<UI_TextInfo>();
            lastCreatedTextInfo = ti;
            return ti;
        }

        void Update()
        {
            if (time > 0)
            {
                // Unscaled time keeps lines counting down and fading even while Time.timeScale is
                // zero. For example, with time 5, Remove starts a 0.5 s fade after five seconds.
                time -= Time.unscaledDeltaTime;
                if (time <= 0)
                {
                    Remove();
                }
            }
            if (fadeTime > 0)
            {
                fadeTime -= Time.unscaledDeltaTime;
                Color c = color;
                // Alpha follows the remaining fraction of the fade: at fadeTime 0.25 it is 0.25 /
                // 0.5 = 0.5, and it is clamped to 0 on the last frame.
                c.a = Mathf.Clamp01(fadeTime / FadeOutTime);
                color = c;
                if (fadeTime <= 0)
                {
                    Destroy(gameObject);
                }
            }
        }

        private void OnClick()
        {
            if (callback != null)
            {
                callback(this);
            }
        }

        // 设置内容和显示时间(time <= 0 时一直显示)
        public void Set(string content, float time)
        {
            SetText(content);
            // Resetting fadeTime and alpha revives a line that was fading, so a line can be reused
            // through Set.
            this.time = time;
            fadeTime = 0;
            Color c = color;
            c.a = 1;
            color = c;
        }

        [FunctionInfoAttribute(Name = "设置内容", Text = "设置·的内容为·")]
        public void SetText(string content)
        {
            text = TextData.GetText(content);
        }

        public void SetCallback(D_OnClick callback)
        {
            this.callback = callback;
            // The button reacts only when a callback is set; passing null disables it.
            button.interactable = callback != null;
        }

        public void SetValue(object value)
        {
            this.value = value;
        }

        public T GetValue<T>()
        {
            // A null value, or a value of another type, yields default(T), for example 0 for int.
            if (value is T)
            {
                return (T)value;
            }
            return default(T);
        }

        // 移除信息(immediately为false时渐渐消失)
        [FunctionInfoAttribute(Name = "移除", Text = "移除·")]
        public void Remove(bool immediately = false)
        {
            // Clearing time stops the countdown, so Update does not call Remove again.
            time = 0;
            if (immediately)
            {
                Destroy(gameObject);
            }
            else if (fadeTime <= 0)
            {
                // A fade that is already running is not restarted by repeated calls.
                fadeTime = FadeOutTime;
            }
        }
    }
}
