/*
 * Holds the local players' key sets, loaded on the first GetInstance call from PlayerPrefs entries
 * named Player1, Player2 and so on. Loading stops at the first missing number, so a gap hides
 * every later set. When nothing is saved, it creates and saves one default set whose ten key codes
 * follow the ControlKey order.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 按键管理：每个本地玩家使用list中的一套按键(PlayerInfo.keyIndex)
/// </summary>
public class KeyManager
{
    public const string KEY_NAME = "Player";

    static KeyManager instance;

    public List<Key> list = new List<Key>();

    public static KeyManager GetInstance()
    {
        if (instance == null)
        {
            instance = new KeyManager();
            instance.Load();
        }
        return instance;
    }

    /// <summary>
    /// 读取保存的按键，没有时创建默认按键
    /// </summary>
    void Load()
    {
        // Example: with Player1 and Player2 saved and Player3 missing, two sets load, and a saved
        // Player4 is never read.
        for (int i = 1; PlayerPrefs.HasKey(Key.SAVE_PREFIX + KEY_NAME + i); i++)
        {
            Key k = Key.Load(KEY_NAME + i);
            k.Name = KEY_NAME + i;
            list.Add(k);
        }
        if (list.Count <= 0)
        {
            //每个按键只设置一个键值(Key.KeyToString保存时以&连接，多个键值无法还原)
            CreateKey(KEY_NAME + 1, new KeyCodeArray[]
            {
                new KeyCodeArray(KeyCode.UpArrow),
                new KeyCodeArray(KeyCode.DownArrow),
                new KeyCodeArray(KeyCode.LeftArrow),
                new KeyCodeArray(KeyCode.RightArrow),
                new KeyCodeArray(KeyCode.Space),
                new KeyCodeArray(KeyCode.R),
                new KeyCodeArray(KeyCode.E),
                new KeyCodeArray(KeyCode.Q),
                new KeyCodeArray(KeyCode.F),
                new KeyCodeArray(KeyCode.N),
            });
        }
    }

    /// <summary>
    /// 是否存在第index套按键
    /// </summary>
    public static bool keyExist(int index)
    {
        return index >= 0 && index < GetInstance().list.Count;
    }

    /// <summary>
    /// 创建按键，addToList为true时作为玩家按键加入列表并保存
    /// </summary>
    public static Key CreateKey(string name, KeyCodeArray[] kcaArray, bool addToList = true)
    {
        Key k = new Key(kcaArray);
        k.Name = name;
        if (addToList)
        {
            GetInstance().list.Add(k);
            // Saving right after adding means the default set created by Load is found in
            // PlayerPrefs on the next start.
            k.Save();
        }
        return k;
    }
}
