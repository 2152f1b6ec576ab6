/*
 * Turns every built-in animation whose name starts with "Player" into a selectable skin. It
 * restores each skin's saved color and the saved current skin from local storage, and writes the
 * current choice back when it changes. GetInstance creates the one shared manager and runs Load on
 * first use, so GSList and the current skin are filled before any caller reads them. Load_Server
 * only reports whether achievements have been loaded, and starts the load when they have not.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 玩家皮肤管理(皮肤为内置的玩家动画)
/// </summary>
public class GameSkinManager
{
    private const string CURRENT_KEY = "[GameSkin]";

    /// <summary>
    /// 皮肤
    /// </summary>
    public class GameSkin
    {
        public string name;
        public string text;
        public AnimationData ad;
        public Color color = Color.white;
        public bool useColor = true;//是否可以设置颜色
        public bool isHide;//隐藏皮肤，激活后才显示
        public bool isActivate;//是否已激活
        public int al;//需要的成就等级

        /// <summary>
        /// The color is kept on the skin in every case, but it reaches the animation only when one
        /// is attached and useColor is true.
        /// </summary>
        public void SetColor(Color c)
        {
            color = c;
            if (ad != null && useColor)
                ad.color = c;
        }
    }

    /// <summary>
    /// 皮肤的本机保存数据
    /// </summary>
    public class GameSkinData
    {
        public string name;
        public ColorData color;

        /// <summary>
        /// The saved color starts as opaque white and is then set from the skin's color.
        /// </summary>
        public static GameSkinData Create(GameSkin gs)
        {
            GameSkinData data = new GameSkinData();
            data.name = gs.name;
            data.color = new ColorData(255, 255, 255, 255);
            data.color.Set(gs.color);
            return data;
        }
    }

    private static GameSkinManager instance;
    /// <summary>
    /// Load runs only on the first call; later calls return the same list and current skin.
    /// </summary>
    public static GameSkinManager GetInstance()
    {
        if (instance == null)
        {
            instance = new GameSkinManager();
            instance.Load();
        }
        return instance;
    }

    //需要成就等级才能使用的内置皮肤(未列出的皮肤不需要等级)
    private static readonly Dictionary<string, int> skinLevelDic = new Dictionary<string, int>
    {
        { "Player_Kid", 1 },
        { "Player_LKid", 2 },
        { "Player_Robot", 3 },
    };

    private List<GameSkin> gsList = new List<GameSkin>();
    private GameSkin current;

    public List<GameSkin> GSList
    {
        get { return gsList; }
    }

    //从内置的玩家动画创建皮肤，并读取本机保存的颜色与当前皮肤
    private void Load()
    {
        AnimationDataArray ada = new AnimationDataArray();
        ada.isLoadExternalData = false;
        ada.LoadData();
        AnimationData[] ads = ada.GetInternalDataArray<AnimationData>();
        string currentName = InternalData.Load<string>(CURRENT_KEY);
        for (int i = 0; i < ads.Length; i++)
        {
            // Entries that are null, unnamed or not named with the "Player" prefix do not become
            // skins.
            if (ads[i] == null || ads[i].name == null || !ads[i].name.StartsWith("Player"))
                continue;
            GameSkin gs = new GameSkin();
            gs.name = ads[i].name;
            gs.text = string.Empty;
            gs.ad = ads[i];
            // A name missing from skinLevelDic leaves al at 0, so "Player_LKid" gets 2 and any
            // unlisted player animation gets 0.
            skinLevelDic.TryGetValue(gs.name, out gs.al);
            GameSkinData data = InternalData.Load<GameSkinData>("[GSD_" + gs.name + "]");
            // Without saved color data, the skin keeps its white default and the animation color
            // stays as loaded.
            if (data != null && data.color != null)
                gs.SetColor(data.color.ToColor());
            gsList.Add(gs);
            // If the saved name matches no loaded skin, current stays null.
            if (gs.name == currentName)
                current = gs;
        }
    }

    /// <summary>
    /// 获取当前使用的皮肤，未选择时为null
    /// </summary>
    public GameSkin GetCurrentGameSkin()
    {
        return current;
    }

    public void SetCurrentGameSkin(GameSkin gs)
    {
        current = gs;
        // Passing null deletes the key, so the next Load also finds no current skin.
        if (gs != null)
            InternalData.Save(CURRENT_KEY, gs.name);
        else
            InternalData.Delete(CURRENT_KEY);
    }

    /// <summary>
    /// 读取服务器数据(成就)，已读取时返回true，否则开始读取并返回false
    /// </summary>
    public bool Load_Server()
    {
        AchievementSystem asys = AchievementSystem.GetInstance();
        // A count of zero or less counts as not loaded. The load starts with no callback, so the
        // caller must call again later to get true.
        if (asys.loadAchievementCount <= 0)
        {
            asys.InitLoadAchievement(null);
            return false;
        }
        return true;
    }
}
