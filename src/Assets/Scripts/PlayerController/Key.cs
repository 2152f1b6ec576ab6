/*
 * Keeps key bindings as KeyCode arrays, converts them to and from '&'-joined strings, and stores
 * them in PlayerPrefs. A KeyCodeArray groups the keys for one action and polls XInput for their
 * state. Key holds one KeyCodeArray per action slot. Save writes KeyToString under SAVE_PREFIX
 * plus Name, and Load reads that string back through StringToKey and StringToKeyCodeArray.
 */
using UnityEngine;

public class KeyCodeArray
{
    public KeyCodeArray()
    {
    }

    public KeyCodeArray(params KeyCode[] keyCode)
    {
        this.keyCode = keyCode;
    }

    /// <summary>
    /// Each '&amp;'-separated token is matched by a linear scan against the names of all KeyCode
    /// values. A token with no match stays KeyCode.None, including the empty token an empty string
    /// produces, so "Space&amp;Foo" gives [Space, None].
    /// </summary>
    public static KeyCodeArray StringToKeyCodeArray(string keyCodeString)
    {
        string[] keyCodes = keyCodeString.Split('&');
        KeyCode[] arrayKeyCode = new KeyCode[keyCodes.Length];
        for (int i = 0; i < keyCodes.Length; i++)
        {
            arrayKeyCode[i] = KeyCode.None;
            foreach (KeyCode key in System.Enum.GetValues(typeof(KeyCode)))
            {
                if (key.ToString() == keyCodes[i])
                {
                    arrayKeyCode[i] = key;
                    break;
                }
            }
        }
        return new KeyCodeArray(arrayKeyCode);
    }

    public string KeyCodeArrayToString()
    {
        return KeyCodeArrayToString(this);
    }

    /// <summary>
    /// Joins the key names with '&amp;' and no trailing separator, so [A, Space] becomes
    /// "A&amp;Space". An empty array gives an empty string.
    /// </summary>
    public static string KeyCodeArrayToString(KeyCodeArray keyCodeArray)
    {
        string keyCodeString = string.Empty;
        for (int i = 0; i < keyCodeArray.keyCode.Length; i++)
        {
            if (i == keyCodeArray.keyCode.Length - 1)
            {
                keyCodeString += keyCodeArray.keyCode[i].ToString();
            }
            else
            {
                keyCodeString += keyCodeArray.keyCode[i].ToString() + "&";
            }
        }
        return keyCodeString;
    }

    public KeyCode[] keyCode;

    /// <summary>
    /// Keys are tried in order, and each key is checked with state 2, then 0, then 1. The first hit
    /// returns that state, so an earlier key wins over later ones. Returns -1 when the array is
    /// null or nothing matched.
    /// </summary>
    public int InputState_IC()
    {
        if (keyCode == null)
        {
            return -1;
        }
        for (int i = 0; i < keyCode.Length; i++)
        {
            if (XInput.IsPressKey(keyCode[i], 2))
            {
                return 2;
            }
            if (XInput.IsPressKey(keyCode[i], 0))
            {
                return 0;
            }
            if (XInput.IsPressKey(keyCode[i], 1))
            {
                return 1;
            }
        }
        return -1;
    }

    /// <summary>
    /// Same search as InputState_IC, but it goes through XInput.IsPressKey_Control.
    /// </summary>
    public int InputState()
    {
        if (keyCode == null)
        {
            return -1;
        }
        for (int i = 0; i < keyCode.Length; i++)
        {
            if (XInput.IsPressKey_Control(keyCode[i], 2))
            {
                return 2;
            }
            if (XInput.IsPressKey_Control(keyCode[i], 0))
            {
                return 0;
            }
            if (XInput.IsPressKey_Control(keyCode[i], 1))
            {
                return 1;
            }
        }
        return -1;
    }
}

public class Key
{
    public const string SAVE_PREFIX = "[Key]";

    /// <summary>
    /// 按键类型：
    /// 0:移动检测
    /// 1:跳跃检测
    /// 2:射击检测
    /// ......
    /// </summary>
    public KeyCodeArray[] kcaArray;

    /// <summary>
    /// A null argument yields eight slots, each a KeyCodeArray holding one default KeyCode (None).
    /// Otherwise the given array is used as is.
    /// </summary>
    public Key(KeyCodeArray[] KeyCodeArray)
    {
        if (KeyCodeArray == null)
        {
            kcaArray = new KeyCodeArray[] { new KeyCodeArray(new KeyCode[1]), new KeyCodeArray(new KeyCode[1]), new KeyCodeArray(new KeyCode[1]), new KeyCodeArray(new KeyCode[1]), new KeyCodeArray(new KeyCode[1]), new KeyCodeArray(new KeyCode[1]), new KeyCodeArray(new KeyCode[1]), new KeyCodeArray(new KeyCode[1]) };
        }
        else
        {
            kcaArray = KeyCodeArray;
        }
    }

    private string name = "Key";

    public string Name
    {
        get { return name; }
        set { name = value; }
    }

    public ControlKey GetControlKey(int index)
    {
        return (ControlKey)index;
    }

    /// <summary>
    /// The index is clamped into range instead of failing: with eight slots, 10 reads slot 7 and -3
    /// reads slot 0. Only the first key of the slot is named, and an empty Key or empty slot gives
    /// "Null".
    /// </summary>
    public string GetKeyCodeName(int index)
    {
        if (kcaArray.Length <= 0)
        {
            return "Null";
        }
        if (index >= kcaArray.Length)
        {
            index = kcaArray.Length - 1;
        }
        if (index < 0)
        {
            index = 0;
        }
        KeyCodeArray keyCodeArray = kcaArray[index];
        if (keyCodeArray != null && keyCodeArray.keyCode.Length > 0)
        {
            return keyCodeArray.keyCode[0].ToString();
        }
        return "Null";
    }

    public string KeyToString()
    {
        string keyString = string.Empty;
        for (int i = 0; i < kcaArray.Length; i++)
        {
            if (i == kcaArray.Length - 1)
            {
                keyString += kcaArray[i].KeyCodeArrayToString();
            }
            else
            {
                keyString += kcaArray[i].KeyCodeArrayToString() + "&";
            }
        }
        return keyString;
    }

    /// <summary>
    /// Splits on '&amp;', which KeyToString places between slots and each slot places between its
    /// own keys. Every token therefore becomes its own single-key KeyCodeArray, so "A&amp;Space"
    /// gives two slots.
    /// </summary>
    public static Key StringToKey(string str)
    {
        string[] keyStrings = str.Split('&');
        KeyCodeArray[] kcaArray = new KeyCodeArray[keyStrings.Length];
        for (int i = 0; i < keyStrings.Length; i++)
        {
            kcaArray[i] = KeyCodeArray.StringToKeyCodeArray(keyStrings[i]);
        }
        return new Key(kcaArray);
    }

    public void Save()
    {
        string name = SAVE_PREFIX + Name;
        PlayerPrefs.SetString(name, KeyToString());
    }

    /// <summary>
    /// Returns null and logs an error when nothing was saved under this name. The loaded Key keeps
    /// the default Name "Key".
    /// </summary>
    public static Key Load(string name)
    {
        string name_ = SAVE_PREFIX + name;
        if (PlayerPrefs.HasKey(name_))
        {
            return StringToKey(PlayerPrefs.GetString(name_));
        }
        else
        {
            Debug.LogError("一个空的Key");
            return null;
        }
    }
}
