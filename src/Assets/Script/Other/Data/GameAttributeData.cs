/*
 * Holds per-game settings that are serialized with Json.NET and shown through Info attributes. It
 * also holds the background definitions and the array of built-in backgrounds. GameAttributeData
 * groups flags, limits, the nested score and editor data, and string keys naming the player unit,
 * the background and the music. Its baseTime, baseDeath and baseSave properties forward to the
 * score data, so those values are stored in one place. GameBackgroundData stores sprite keys and
 * resolves them through SpriteManager on demand. GameBackgroundDataArray seeds six internal
 * entries, BG1 to BG6, and the first of these matches the defBG default.
 */
using UnityEngine;
using Newtonsoft.Json;

public class GameAttributeData
{
    [Info(Name = "使用游戏存档")]
    public bool useGameArchive = false;

    /// <summary>
    /// JsonIgnore keeps gravity out of the game file, so it always starts from the class
    /// initialiser after a load.
    /// </summary>
    [JsonIgnore]
    public float gravity_ = -20;
    [JsonIgnore]
    public float gravity
    {
        get
        {
            gravity_ = -14.5f;
            return gravity_;
        }
        set
        {
            gravity_ = value;
        }
    }

    public bool isWorldMode = false;

    public bool autoUpdate;
    [Info(Name = "还原IW跳跃参数")]
    public bool useIWP = false;
    [Info(Name = "使用IW死亡效果")]
    public bool useIWDeath;
    [Info(Name = "使用十字按键(支持上下键)")]
    public bool useDK = false;

    [Info(Name = "局部加载物体(测试)")]
    public bool useSLG=false;

    [Info(Name = "死亡重置物体(测试)")]
    public bool deathReUnit = false;

    [Info(Name = "死亡重新载入")]
    public bool deathReload = false;
   [Info(Name = "游戏开始时清除缓存游戏存档")]
    public bool startClearCGAD;

    public bool unMJump = false;
    [Info(Name = "允许使用极限小跳")]
    public bool canUseMJump = false;

    [Info(Name = "禁止使用道具")]
    public bool unUseItem = false;
    [Info(Name = "禁止获得道具")]
    public bool unGetItem = false;
    [Info(Name = "禁止回档")]
    public bool unHD = false;
    [Info(Name = "禁止玩家留言")]
    public bool unPM = false;
    [Info(Name = "禁止录像功能")]
    public bool unUnitREC = false;
    [Info(Name = "禁止回放录像")]
    public bool unUnitPlayback = false;
    [Info(Name = "禁止自定义皮肤")]
    public bool unSkin = false;
    public bool canAddPlayersInTheGame = false;
    public bool noEncryption=false;    

    [Info(Name = "时间限制")]
    public float timeLimit;    
    [Info(Name = "最大死亡次数")]
    public float maxDeath;
    [Info(Name = "最大保存次数")]
    public float maxSave;

    [Info(Name = "关闭报错文本")]
    public bool closeErrorLog;

    [Info(Name = "另存为(单次有效)")]
    public bool saveAs;

    [Info(Name = "排行榜倒序")]
    public bool rr;

    [Info(Name = "分数属性数据")]
    public ScoreAttributeData sad = new ScoreAttributeData();   
    /// <summary>
    /// Created with the object so that baseTime, baseDeath and baseSave have a target even on a
    /// freshly constructed instance.
    /// </summary>
    public EditorAttributeData ead = new EditorAttributeData();

    [Info(Name = "玩家编辑器权限", OAE = true)]
    public PlayerEditorPermission pep = PlayerEditorPermission.None;
    [Info(Name = "编辑器密码", OAE = true)]
    public string ep;

    /// <summary>
    /// SetType marks this string as a key into UnitData entries rather than free text.
    /// </summary>
    [Info(Name = "玩家角色", SetType = typeof(UnitData))]
    public string playerRole = "Player";

    /// <summary>
    /// Defaults to BG1, the first background that GameBackgroundDataArray.LoadInternalData seeds,
    /// so a new game resolves to a built-in entry.
    /// </summary>
    [Info(Name = "默认背景", SetType = typeof(GameBackgroundData))]
    public string defBG = "BG1";
    [Info(Name = "默认音乐", SetType = typeof(AudioClip))]
    public string defBGM = "GameWorld";

    /// <summary>
    /// These three properties hold no state of their own: reads and writes go straight to sad, so
    /// changing one here is the same as changing it on sad.
    /// </summary>
    public float baseTime { get { return sad.baseTime; } set { sad.baseTime = value; } }
    public float baseDeath { get { return sad.baseDeath; } set { sad.baseDeath = value; } }
    public float baseSave { get { return sad.baseSave; } set { sad.baseSave = value; } }

    /// <summary>
    /// True only when both the global game-world-level check and the editor data's own flag hold.
    /// An editor level loaded outside a game world level therefore reads as false.
    /// </summary>
    public bool IsEditorLevel()
    {
         return GameWorld.IsGameWorldLevel && ead.isEditorLevel;
    }

    /// <summary>
    /// The Info names give the label shown for each permission level. The order runs from no access
    /// through view and edit to copy.
    /// </summary>
    public enum PlayerEditorPermission
    {
        [Info(Name = "不开放")]
        None,
        [Info(Name = "允许查看")]
        View,
        [Info(Name = "允许编辑")]
        Edit,
         [Info(Name = "允许复刻")]
        Copy
    }
}

 public class GameBackgroundData : ObjectData
{
    [Info(Name = "只使用纯色背景")]
    public bool useSolidColorBG = false;
    [Info(Name = "背景锁定摄像机")]
    public bool lockCamera = false;
    [Info(Name = "使用浮动精灵(存色背景下)")]
    public bool solidColorBGOpenFO = false;

    [Info(Name = "背景颜色(使用纯色时)")]
    public ColorData  cameraBGColor = new ColorData(49,77,121,5);

    [Info(Name = "使用背景图片")]
    public bool useBG = true;
    [Info(Name = "使用浮动精灵")]
    public bool useFo = true;
    [Info(Name = "使用底部图片")]
    public bool useBottom = true;
    [Info(Name = "使用底部装饰")]
    public bool useOrnament = true;

    /// <summary>
    /// The key is resolved by GetBGSprite through SpriteManager; the Sprite itself is never stored
    /// on this object.
    /// </summary>
    [Info(Name = "背景图片", SetType = typeof(Sprite))]
    public string bgSprite;
    [Info(Name = "背景图片颜色")]
    public ColorData bgColor;
     [Info(Name = "背景模式")]
    public GameBackground.BGMode bgMode;

    [Info(Name = "底部图片", SetType = typeof(Sprite))]
    public string bottomSprite;
    [Info(Name = "底部图片颜色")]
    public ColorData bottomColor;
    [Info(Name = "底部装饰", SetType = typeof(Sprite[]))]
    public string[] oSprtie;
     [Info(Name = "底部装饰颜色")]
    public ColorData oColor;
     [Info(Name = "底部装饰数量")]
     public int ornamentCreateCount=3;

     [Info(Name = "浮动精灵", SetType = typeof(Sprite[]))]
    public string[] foSprite;
    [Info(Name = "浮动精灵颜色")]
    public ColorData foColor;
     [Info(Name = "浮动模式")]
    public GameBackground.FOMode foMode;

     [Info(Name = "浮动精灵数量")]
    public int foCreateCount = 8;
     [Info(Name = "浮动精灵最大移动速度")]
    public float foMaxMoveSpeed = 0.5F;
     [Info(Name = "浮动精灵最小移动速度")]
    public float foMinMoveSpeed = 0.25F;
     [Info(Name = "浮动精灵最小大小")]
    public float foMinSize = 1F;
     [Info(Name = "浮动精灵最大大小")]
    public float foMaxSize = 1.0F;
     [Info(Name = "浮动精灵最小高度")]
    public float foMinHeight = 7;
     [Info(Name = "数量基数")]
    public VectorData countBaseSize = new VectorData(20 , 12);



	/// <summary>
	/// Each getter resolves its key on every call instead of caching a Sprite, so a change to the
	/// key takes effect on the next call.
	/// </summary>
	public Sprite GetBGSprite()
	{
		return SpriteManager.GetSprite(bgSprite,false);
	}
	public Sprite GetBottomSprite()
	{
		return SpriteManager.GetSprite(bottomSprite,false);
	}
	public Sprite[] GetFOSprite()
	{
		return SpriteManager.GetSprites(foSprite,false);
	}
	public Sprite[] GetOSprite()
	{
		return SpriteManager.GetSprites(oSprtie,false);
	}
}
public class GameBackgroundDataArray : DataArray
{
    /// <summary>
    /// SetType registers the element type before da is set to an empty array, so the array starts
    /// with no entries until internal data or a load adds some.
    /// </summary>
    public GameBackgroundDataArray()
    {
        SetType<GameBackgroundData>();
        da = new GameBackgroundData[0];
    }

    /// <summary>
    /// Calls the base first, then builds six backgrounds. Each starts from a new
    /// GameBackgroundData, so any field left unset keeps the class default. For example, BG5 keeps
    /// the default bgMode and a null bottomSprite, while foCreateCount is overridden to 7.
    /// </summary>
    public override void LoadInternalData()//初始化内置数据
    {
        base.LoadInternalData();
        GameBackgroundData gbd = new GameBackgroundData();
        gbd.id = "BG1";
        gbd.name = "背景1";
        gbd.bgSprite = "BG";
        gbd.bottomSprite = "Bottom";
        gbd.foSprite = new string[] { "FO" };
        gbd.oSprtie = new string[] { "Ornament1", "Ornament2", "Ornament3", "Ornament4" };
        AddInternalData(gbd, true, false);

        // gbd is reassigned to a new object rather than edited, so each AddInternalData call
        // receives its own instance.
        gbd = new GameBackgroundData();
        gbd.id = "BG2";
        gbd.name = "背景2";
        gbd.bgSprite = "BG2";
        gbd.bgMode = GameBackground.BGMode.Tiled;
        gbd.bottomSprite = "Bottom2";
        gbd.bottomColor = new ColorData(215, 175, 175, 255);
        gbd.foSprite = new string[] { "FO2" };
        gbd.foMinSize=0.5F;
        gbd.foMaxSize=0.5F;
        gbd.foCreateCount = 3;
        gbd.oColor = new ColorData(200, 200, 200, 255);
        gbd.oSprtie = new string[] { "O2-1", "O2-2", "O2-3", "O2-4" };
        AddInternalData(gbd, true, false);

        gbd = new GameBackgroundData();
        gbd.id = "BG3";
        gbd.name = "背景3";
        gbd.bgSprite = "BG3";
        gbd.bgMode = GameBackground.BGMode.Tiled;
        gbd.bottomSprite = "Bottom3";
        gbd.bottomColor = new ColorData(150,200,0, 255);
        gbd.foSprite = new string[] { "FO3" };
        gbd.foMode = GameBackground.FOMode.Translation;
        gbd.foCreateCount = 3;
        gbd.foMinSize = 0.25F;
        gbd.foMaxSize = 0.5F;
        gbd.oColor = new ColorData(150, 100, 100, 255);
        gbd.oSprtie = new string[] { "O3-1", "O3-2", "O3-3", "O3-4" };
        AddInternalData(gbd, true, false);

        gbd = new GameBackgroundData();
        gbd.id = "BG4";
        gbd.name = "背景4";
        gbd.bgSprite = "BG4";
        gbd.bottomSprite = "Bottom4";
        gbd.foSprite = new string[] { "FO4" };
        gbd.foMinSize = 0.5F;
        gbd.foMinSize = 0.75F;
        gbd.foCreateCount = 10;
        AddInternalData(gbd, true, false);


         gbd = new GameBackgroundData();
        gbd.id = "BG5";
        gbd.name = "背景5";
        gbd.bgSprite = "BG5";
        gbd.foSprite = new string[] { "FO5" };
        gbd.foCreateCount = 7;
        AddInternalData(gbd, true, false);

        // BG6 sets only a tiled background sprite. useFo and useBottom stay true, but it has no
        // foSprite or bottomSprite keys.
        gbd = new GameBackgroundData();
        gbd.id = "BG6";
        gbd.bgMode = GameBackground.BGMode.Tiled;
        gbd.name = "背景6";
        gbd.bgSprite = "BG6";
        AddInternalData(gbd, true, false);

    }

    /// <summary>
    /// Typed lookup by id through the base GetData. For example, "BG1" yields the first seeded
    /// entry once internal data is loaded.
    /// </summary>
    public GameBackgroundData GetGameBackgroundData(string id)
    {
        return GetData< GameBackgroundData>(id);
    }
}
