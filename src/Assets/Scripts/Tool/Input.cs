/*
 * Tracks keyboard and virtual-key state for game code, and offers JSON helpers plus a reversible
 * character scramble. XInput is a lazily created component that persists across scenes. Update
 * records per-key states and raises the any-key events, and LateUpdate advances the states of
 * registered VirtualKey objects. The IsPressKey overloads combine virtual keys with Unity's Input.
 * IsPressKey_Control also honors a counter that CloseControlInput and OpenControlInput raise and
 * lower. XJson wraps Newtonsoft.Json with one shared settings object, which each call
 * reconfigures.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UnityEngine.UI;
using UnityEngine.EventSystems;
/// <summary>
/// 输入：按键事件等
/// </summary>
[FunctionClassInfo(Name = "按键")]
public class XInput : MonoBehaviour
{
	private static XInput instance;
	/// <summary>
	/// Per-key snapshot written by Update: state 0 on the press frame, 1 while held, 2 on the
	/// release frame, and -1 otherwise.
	/// </summary>
	public class KeyInfo
	{
		public KeyCode kc;
		public int state;
	}
	/// <summary>
	/// Filled in Start with one idle entry per KeyCode value, so it stays empty until the
	/// component's first frame.
	/// </summary>
	List<KeyInfo> kiList = new List<KeyInfo>();
    List<int> keyList = new List<int>();
	/// <summary>
	/// Caches key names already resolved by IsPressKey(string); names that match no KeyCode are
	/// never stored.
	/// </summary>
	Dictionary<string, KeyCode> kcDic = new Dictionary<string, KeyCode>();
    /// <summary>
    /// Maps a key code (as int) to the state last seen by IsPressKey_Control, or -1 when that query
    /// was false. CloseControlInput_ rewrites 0 and 1 to 3.
    /// </summary>
    Dictionary<int, int> controlKeyDic = new Dictionary<int, int>();
    /// <summary>
    /// 任意按键按下事件
    /// </summary>
    [FunctionInfo(Name = "任意按键按下")]
	public static event Data.D_Void E_AnyKeyDown;
	/// <summary>
	/// 任意按键弹起事件
	/// </summary>
	[FunctionInfo(Name = "任意按键弹起")]
	public static event Data.D_Void E_AnyKeyUp;

	/// <summary>
	/// Holds a key only while E_AnyKeyDown or E_AnyKeyUp handlers run, and is reset to KeyCode.None
	/// right after. The comparisons below are only meaningful inside those handlers.
	/// </summary>
	private static KeyCode triggerKey;
    /// <summary>
    /// 按键比较
    /// </summary>
    /// <param name="co"></param>
    /// <param name="name"></param>
    /// <returns></returns>
    [FunctionInfo(Name = "按键比较", Text = "触发的按键··", Type = "R")]
	public static bool KeyCompare(ComparisonOperator2 co, string name)
	{
		// co.Get receives whether the enum name equals name exactly, e.g. "Space" matches
		// KeyCode.Space but "space" does not.
		return co.Get(triggerKey.ToString() == name);
	}

	/// <summary>
	/// 按键比较
	/// </summary>
	/// <param name="co"></param>
	/// <param name="kc"></param>
	/// <returns></returns>
	[FunctionInfo(Name = "按键比较2", Text = "触发的按键··", Type = "R")]
	public static bool KeyCompare2(ComparisonOperator2 co, KeyCode kc)
	{
		return co.Get(triggerKey == kc);
	}

    /// <summary>
    /// 触发按键按下事件的按键名字
    /// </summary>
    /// <returns></returns>
    [FunctionInfo(Name = "触发的按键名字", Type = "R")]
    public static string TriggerKeyName(string name)
	{
		return triggerKey.ToString();
	}

    /// <summary>
    /// 添加虚拟按键对象
    /// </summary>
    /// <param name="vk"></param>
    public static void AddVirtualKey(VirtualKey vk)
	{
        // Creating the component here makes sure LateUpdate runs to advance registered virtual-key
        // states. Adding the same object twice has no effect.
        GetInstance();
		if (!vkList.Contains(vk))
		{
			vkList.Add(vk);
		}
	}
    /// <summary>
    /// 移除虚拟按键对象
    /// </summary>
    /// <param name="vk"></param>
    public static void RemoveVirtualKey(VirtualKey vk)
	{
        
        if (vkList.Contains(vk))
        {
            vkList.Remove(vk);
        }
	}

    /// <summary>
    /// 设置虚拟按键的优先级顺序
    /// </summary>
    /// <param name="vk"></param>
    /// <param name="index"></param>
    public static void SetVirtualKeyIndex(VirtualKey vk, int index)
	{
        // Unregistered keys are ignored. The index counts positions after removal: with three
        // keys, moving the first to index 2 puts it last. Any index above the remaining count
        // makes List.Insert throw.
        if (vkList.Contains(vk))
        {
            vkList.Remove(vk);
            vkList.Insert(index, vk);
        }
	}
    /// <summary>
    /// 虚拟按键列表
    /// </summary>
	static List<VirtualKey> vkList = new List<VirtualKey>();

	private void Awake()
	{
        // controlInputIndex counts outstanding closes. A new component starts with control open
        // and an empty virtual-key list.
        controlInputIndex = 0;
        vkList.Clear();
    }
	private void Start()
	{
		foreach (KeyCode keycode in Enum.GetValues(typeof(KeyCode)))
		{
			KeyInfo keyInfo = new KeyInfo();
			keyInfo.kc = keycode;
			keyInfo.state = -1;
			GetInstance().kiList.Add(keyInfo);
		}
        // Scene loads reset the control counter; OnDestroy unsubscribes so the static event stops
        // calling a destroyed component.
        Scene.ES_OnLoadSceneEnd += OnLoadSceneEnd;
    }
    private void OnDestroy()
    {
        Scene.ES_OnLoadSceneEnd -= OnLoadSceneEnd;
    }
    private void OnLoadSceneEnd()
    {
        controlInputIndex = 0;
    }

	public static XInput GetInstance()
	{
		if (instance == null)
		{
			instance = new GameObject("XInput").AddComponent<XInput>();
			DontDestroyOnLoad(instance.gameObject);
		}
		return instance;
	}

    /// <summary>
    /// 控制按键的层级
    /// </summary>
	public static int controlInputIndex = 0;
    /// <summary>
    /// 开启控制按键输入
    /// </summary>
    public static void OpenControlInput()
	{
        // During a scene load or while quitting, the decrement happens at once; otherwise it goes
        // through Timer.Create_DelayFrame, as CloseControlInput does.
        if (Scene.IsLoadScene || GameManager.IsQuit)
        {
            OpenControlInput_();
        }
        else
        {
            Timer.Create_DelayFrame(OpenControlInput_, 0);
        }
    }
	public static void OpenControlInput_()
	{
		// Each open undoes one close. For example, two closes and one open leave 1, and input
		// stays blocked. At zero or below, ReControlKey flags the frame.
		controlInputIndex -= 1;
        if (controlInputIndex <= 0)
		{
			ReControlKey();
		}
	}

	static List<int> KeyList
	{
		get
		{
			return GetInstance().keyList;
		}
	}
	/// <summary>
	/// 关闭控制按键输入
	/// </summary>
	public static void CloseControlInput()
	{
        Timer.Create_DelayFrame(CloseControlInput_, 0);
	}
    public static void CloseControlInput_() {
        // Keys last seen pressed (0) or held (1) are marked 3, so IsPressKey_Control can still
        // report their release while control is closed. They are copied to KeyList first because
        // setting dictionary values while enumerating Keys can throw.
        controlInputIndex += 1;
        if (controlInputIndex > 0)
        {
            KeyList.Clear();
            foreach (int key in ControlKeyDic.Keys)
            {
                if (ControlKeyDic[key] == 0 || ControlKeyDic[key] == 1)
                {
                    KeyList.Add(key);
                }
            }
            for (int i = 0; i < KeyList.Count; i++)
            {
                ControlKeyDic[KeyList[i]] = 3;
            }
        }
    }
    /// <summary>
    /// 获取按键状态
    /// </summary>
    /// <param name="name"></param>
    /// <param name="state"></param>
    /// <returns></returns>
    public static bool IsPressKey(string name, int state = 0)
    {
		// An unknown name leaves kc as KeyCode.None and is searched for again on every call.
		KeyCode kc = 0;
		if (GetInstance().kcDic.ContainsKey(name))
		{
			kc = GetInstance().kcDic[name];
		}
		else
		{
			foreach (KeyCode keycode in Enum.GetValues(typeof(KeyCode)))
			{
				if (keycode.ToString() == name)
				{
					kc = keycode;
					GetInstance().kcDic.Add(name, keycode);
					break;
				}
			}
		}

		return IsPressKey(kc, state);
	}
	/// <summary>
	/// 按键状态检测
	/// </summary>
	private void Update()
	{
		
		// GetKeyDown is tested before GetKey because both are true on the press frame, so state 1
		// begins only on the following frame.
		for (int i = 0; i < kiList.Count; i++)
		{
			if (UnityEngine.Input.GetKeyDown(kiList[i].kc))
			{
				kiList[i].state = 0;
				if (E_AnyKeyDown != null)
				{
					triggerKey = kiList[i].kc;
					E_AnyKeyDown();
					triggerKey = 0;
				}
               
            }
			else if (UnityEngine.Input.GetKey(kiList[i].kc))
			{
				kiList[i].state = 1;
			}
			else if (UnityEngine.Input.GetKeyUp(kiList[i].kc))
			{
				kiList[i].state = 2;
				if (E_AnyKeyUp != null)
				{
					triggerKey = kiList[i].kc;
					E_AnyKeyUp();
					triggerKey = 0;
				}
			}
			else
			{
				kiList[i].state = -1;
			}
		}
	}
    /// <summary>
    /// 更新虚拟按键状态
    /// </summary>
    private void LateUpdate()
    {
        for (int i = 0; i < vkList.Count; i++)
        {
            // Destroyed virtual keys compare equal to null and are removed; i-- keeps the next
            // entry from being skipped.
            if (vkList[i] == null)
            {
                vkList.RemoveAt(i);
                i--;
            }
            else if (vkList[i].state == 0)
            {
                // At end of frame a press (0) becomes held (1) and a release (2) becomes idle
                // (-1), so each edge state is visible to Update-time queries for one frame.
                vkList[i].state = 1;
            }
            else if (vkList[i].state == 2)
            {
                vkList[i].state = -1;
            }
        }
        // The flag set by ReControlKey lasts only until this point of the frame.
        if (isReControlKey)
        {
            isReControlKey = false;
        }
    }
    /// <summary>
    /// 检测虚拟按键状态
    /// </summary>
    public void UpdatePKState()
    {
        pkList.Clear();
        foreach (string key in pkDic.Keys) {
            pkList.Add(key);
        }
        for (int i = 0; i < pkList.Count; i++)
        {
            string s = pkList[i];
            int state = pkDic[s];
            if (state == 0)
            {
                pkDic[s] = 1;
            }
            else if (state == 2)
            {
                pkDic[s] = -1;
            }
        }
    }
    private List<string> pkList;
    private Dictionary<string, int> pkDic;

    private bool isReControlKey = false;
	/// <summary>
	/// 按键可以按下检测
	/// </summary>
	/// <param name="kc"></param>
	/// <param name="state">按键的状态，0：按下的状态，1：按着的状态，2：弹起状态</param>
	/// <returns></returns>
	[FunctionInfo(Name = "按键状态检测", Text = "按键·处于·状态", Type = "R", Explain = "状态0为按下开始，1为按下中，2为按下结束")]
	public static bool IsPressKey(KeyCode kc, int state = 0)
	{
        // Any registered virtual key with the same code and state answers true before Unity input
        // is checked. Null entries are skipped here and pruned in LateUpdate.
        for (int i = 0; i < vkList.Count; i++)
        {
            if (vkList[i] == null)
            {
                continue;
            }
			if (vkList[i].GetKeyCode() == kc && vkList[i].GetState() == state)
			{
				return true;
			}
		}
		// Only the Unity check that matches the requested state can succeed, so states other than
		// 0, 1 and 2 are true only through a virtual key.
		if (UnityEngine.Input.GetKeyUp(kc) && state == 2)
		{
			return true;
		}
		else if (UnityEngine.Input.GetKeyDown(kc) && state == 0)
		{
			return true;
		}
		else if (UnityEngine.Input.GetKey(kc) && state == 1)
		{
			return true;
		}
		return false;
    }
    /// <summary>
    /// 按键状态字典
    /// </summary>
    /// <value>The control key dic.</value>
    static Dictionary<int, int> ControlKeyDic
	{
		get
		{
			return GetInstance().controlKeyDic;
		}
	}
    /// <summary>
    /// 默认按键的相关操作
    /// </summary>
	public static void ReControlKey()
	{
		GetInstance().isReControlKey = true;
	}
	
    public static bool IsPressKey_Control(KeyCode kc, int state = 0){
		// The stored state is read before it is overwritten, so a 3 mark from CloseControlInput_
		// is still visible in this call.
		bool v = IsPressKey(kc, state);
		int kc_ = (int)kc;
        if (!ControlKeyDic.ContainsKey(kc_))
        {
			ControlKeyDic.Add(kc_, state);
        }
        int state_ = ControlKeyDic[kc_];
		if (v)
		{
			ControlKeyDic[kc_] = state;
		}
		else
		{
			ControlKeyDic[kc_] = -1;
		}
		// On a frame flagged by ReControlKey, a key that is still held counts as a fresh press.
		// The exception is a key equal to any player's input key code 6 (keyboard or handle),
		// which returns false.
		if (state == 0 && GetInstance().isReControlKey && IsPressKey(kc, 1))
		{
			List<Player> playerList = PlayerManager.GetAllPlayerList();
			for (int i = 0; i < playerList.Count; i++)
			{
				if (playerList[i] != null)
				{
					if (playerList[i].GetPlayerInput() != null)
					{
						if (playerList[i].GetPlayerInput().GetKeyCode(6) == kc || playerList[i].GetPlayerInput().GetKeyCode_Handle(6) == kc)
						{
							return false;
						}
					}
				}
			}
			return true;
		}
        // A key marked 3 reports its release even while control is closed. The mark is consumed by
        // the first query of that key, because every call overwrites the stored value with state
        // or -1.
        if (state_ == 3 && state == 2)
        {
			return true;
        }
        if (controlInputIndex <= 0)
		{
			return v;
		}
		return false;
	}

    public static bool IsPressInteractiveKey(int state = 0)
    {
        return IsPressKey(KeyCode.Space, 0);
    }

    public static bool IsPressConfirmKey(int state = 0)
    {
        return IsPressKey(KeyCode.Return, state) || IsPressKey(KeyCode.KeypadEnter, state);
    }

    public static bool IsPressAltlKey(int state = 0)
	{
		return IsPressKey(KeyCode.LeftAlt, state) || IsPressKey(KeyCode.RightAlt, state);
	}

	public static bool IsPressControlKey(int state = 0)
	{
		return IsPressKey(KeyCode.LeftControl, state) || IsPressKey(KeyCode.RightControl, state);
	}

    public static bool IsPressShiftKey(int state = 0)
    {
        return IsPressKey(KeyCode.LeftShift, state) || IsPressKey(KeyCode.RightShift, state);
    }

    public static bool IsPressEscKey(int state = 0)
    {
        // On phones, Escape is answered on release rather than press. JoystickButton7 is checked
        // alongside it.
        if (state == 0 && Data.GamePlatform == GamePlatform.Phone)
        {
            state = 2;
        }
        return IsPressKey(KeyCode.Escape, state) || IsPressKey(KeyCode.JoystickButton7, state);
    }

    public static bool IsPressReturnKey(int state = 0){
		return IsPressKey(KeyCode.Escape, state);
	}
}
/// <summary>
/// Json序列化类
/// </summary>
public class XJson
{
	private static XJson instance;
	/// <summary>
	/// A single settings object is shared by every call. NullValueHandling.Ignore is set when it is
	/// created and is never switched off.
	/// </summary>
	private Newtonsoft.Json.JsonSerializerSettings jss_ = new Newtonsoft.Json.JsonSerializerSettings();
	public static Newtonsoft.Json.JsonSerializerSettings jss
	{
		get
		{
			if (instance == null)
			{
				instance = new XJson();
				instance.jss_.NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore;
			}
			return instance.jss_;
		}
	}

	/// <summary>
	/// A one-shot resolver: ToJson applies it to that serialization and then clears it.
	/// </summary>
	public static LimitPropsContractResolver lpcr;
	public static string ToJson(object obj, bool ignore = false)
	{
		if (obj == null)
		{
			return null;
		}
		string jsonString;
		// LevelDataArray objects, or ignore=true, omit default-valued members; other calls include
		// them. Because the settings are shared, this is decided again on every call.
		if (obj.GetType() == typeof(LevelDataArray) || ignore)
		{
			jss.DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Ignore;
			jss.NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore;
		}
		else
		{
			jss.DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Include;
		}
		if (lpcr != null)
		{
			jss.ContractResolver = lpcr;
		}

		jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(obj, jss);

		jss.ContractResolver = null;
		lpcr = null;
		return jsonString;
	}

	public static T ToObject<T>(string json)
	{
        // Deserialization always uses Include, undoing any Ignore left behind by ToJson.
        jss.DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Include;
		return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json, jss);
	}
	public static object ToObject(Type type, string json)
	{
        jss.DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Include;
		return Newtonsoft.Json.JsonConvert.DeserializeObject(json, type, jss);
	}

	public static string XEncrypt(string str)
	{
		return XOperation(str, false);
	}
	/// <summary>
	/// New bool values are created as false, and reading returns the reader's raw token value.
	/// </summary>
	public class JsonCustomBoolConvert : Newtonsoft.Json.Converters.CustomCreationConverter<bool>
	{
		public override bool Create(Type objectType)
		{
			return false;
		}

		public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer)
		{
			if (value == null)
			{
				writer.WriteNull();
			}
			else
			{
				writer.WriteValue(value);
			}
		}

		public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
		{
			return reader.Value;
		}
	}
	/// <summary>
	/// Only bool is claimed. Reading returns the token value unchanged; writing emits the value or
	/// null.
	/// </summary>
	public class XJsonConverter : Newtonsoft.Json.JsonConverter
	{
		public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
		{
			if (reader == null)
			{
				return existingValue;
			}

			return reader.Value;
		}

		public override bool CanConvert(Type objectType)
		{
			if (objectType == typeof(bool))
			{
				return true;
			}

			return false;
		}

		public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer)
		{
			if (value == null)
			{
				writer.WriteNull();
			}
			else
			{
				writer.WriteValue(value);
			}
		}

		public override bool CanWrite
		{
			get
			{
				return base.CanWrite;
			}
		}

		public override bool CanRead
		{
			get
			{
				return base.CanRead;
			}
		}
	}
	public static string XDecrypt(string str)
	{
		return XOperation(str, true);
	}


	/// <summary>
	/// 字符串对换
	/// </summary>
	/// <param name="str"></param>
	/// <param name="reverse">是否反转</param>
	/// <returns></returns>
	private static string XOperation(string str, bool reverse = false)
	{
		// Null is returned unchanged. Before scrambling, surrogate code units are stripped, so
		// characters outside the Basic Multilingual Plane do not survive a round trip.
		if (str == null)
		{
			return str;
		}
		if (!reverse)
		{
			//防止非法字符导致进入bug
			str = System.Text.RegularExpressions.Regex.Replace(str, @"\p{Cs}", string.Empty);
		}
		char[] cs = str.ToArray();
		int len = cs.Length;
		int halfLen = len / 2;


		// Strings shorter than 3 chars come back unchanged.
		if (len < 3)
		{
			return str;
		}

		int ci;
		// Three passes each swap disjoint pairs, so each pass undoes itself. Pass 0 reverses the
		// string, pass 1 swaps the first and third char of each full triple, and pass 2 swaps each
		// odd index below halfLen with its mirror. Decrypt runs them as 2, 1, 0. Example: "abcdef"
		// becomes "fedcba", then "defabc", then "dbfaec".
		for (int csi = 0; csi < 3; csi++)
		{
			if (reverse)
			{
				ci = 2 - csi;
			}
			else
			{
				ci = csi;
			}
			if (ci == 0)
			{
				for (int i = 0; i < halfLen; i++)
				{
					char cs0 = cs[len - i - 1];
					cs[len - i - 1] = cs[i];
					cs[i] = cs0;
				}
			}
			else if (ci == 1)
			{
				for (int i = 0; i < len; i += 3)
				{
					if (i + 2 < len)
					{
						char cs0 = cs[i + 2];
						cs[i + 2] = cs[i];
						cs[i] = cs0;
					}
				}
			}
			else if (ci == 2)
			{
				for (int i = 1; i < halfLen; i += 2)
				{
					char cs0 = cs[len - i - 1];
					cs[len - i - 1] = cs[i];
					cs[i] = cs0;
				}
			}
		}
		return new string(cs);
	}

	/// <summary>
	/// 物件转到数据，泛型函数
	/// </summary>
	/// <typeparam name="T">转化的类型</typeparam>
	/// <param name="obj">JOject或者是JArray类型的数组</param>
	/// <returns>返回一个泛型的对象</returns>
	public static T JsonObjectToData<T>(object obj)
	{
		// Anything other than a JObject or JArray, including null, yields default(T).
		if (obj is Newtonsoft.Json.Linq.JObject)
		{
            return ((Newtonsoft.Json.Linq.JObject)obj).ToObject<T>();
		}
		else if (obj is Newtonsoft.Json.Linq.JArray)
		{
            return ((Newtonsoft.Json.Linq.JArray)obj).ToObject<T>();
		}
		return default(T);
	}
	/// <summary>
	/// With retain true, only members whose JSON names are in props are serialized; with retain
	/// false, exactly those members are dropped. For example, props {"id"} keeps only id, or
	/// removes only id.
	/// </summary>
	public class LimitPropsContractResolver : Newtonsoft.Json.Serialization.DefaultContractResolver
	{
		string[] props;
		bool retain;
		public LimitPropsContractResolver(string[] props, bool retain = true)
		{
			this.props = props;
			this.retain = retain;
		}

		protected override System.Collections.Generic.IList<Newtonsoft.Json.Serialization.JsonProperty> CreateProperties(Type type, Newtonsoft.Json.MemberSerialization memberSerialization)
		{
			System.Collections.Generic.IList<Newtonsoft.Json.Serialization.JsonProperty> list =

				base.CreateProperties(type, memberSerialization);

			return list.Where(p =>
			{
				if (retain)
				{
					return props.Contains(p.PropertyName);
				}
				return !props.Contains(p.PropertyName);
			}).ToList();
		}
	}
}
