/// <summary>
/// 扩展设置信息(保存在本机)
/// </summary>
public class ExtendedSetInfoData
{
    /// <summary>
    /// Both Load and Save use this key with InternalData.
    /// </summary>
    private const string SAVE_KEY = "[ExtendedSetInfoData]";

    /// <summary>
    /// 玩家留言显示模式
    /// </summary>
    public enum PMMode
    {
        All,    //弹幕与浮动文本
        Roll,   //只显示弹幕
        FT,     //只显示浮动文本
    }

    /// <summary>
    /// 摄像机锁定区域显示模式
    /// </summary>
    public enum RectShowMode
    {
        Full,   //铺满屏幕
        Frame,  //按区域加边框显示
    }

    public bool openPM = true;//开启玩家留言
    public int maxPM = 0;//最多显示的玩家留言数量,0为不限制
    public PMMode pmMode = PMMode.All;

    public bool openOL = false;//开启多人游戏
    public bool openOLI = true;//显示多人游戏信息
    public float playerOLAlpha = 0.5f;//其他玩家的透明度

    public RectShowMode rectShowMode = RectShowMode.Full;

    public float autoReviveTime = 0;//自动复活时间,0为不自动复活
    public float autoBackupTime = 300;//编辑器自动备份时间(秒),0为不备份

    public bool openPlayback = true;//开启单位回放
    public bool openREC = true;//开启单位录像

    private static ExtendedSetInfoData instance;

    public static ExtendedSetInfoData GetInstance()
    {
        // The first call here or to Load reads storage; later calls return that same object. Field
        // changes are kept on the device only after Save.
        return Load();
    }

    /// <summary>
    /// 载入设置(只从本机读取一次)
    /// </summary>
    public static ExtendedSetInfoData Load()
    {
        if (instance == null)
        {
            instance = InternalData.Load<ExtendedSetInfoData>(SAVE_KEY);
            // When nothing is stored, the field defaults apply, such as a backup every 300
            // seconds.
            if (instance == null)
                instance = new ExtendedSetInfoData();
        }
        return instance;
    }

    public static void Save()
    {
        // This writes the shared instance, loading it first if no call has done so yet.
        InternalData.Save(SAVE_KEY, GetInstance());
    }
}
