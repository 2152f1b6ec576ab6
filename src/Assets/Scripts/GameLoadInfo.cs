/// <summary>
/// 游戏的加载信息
/// </summary>
public class GameLoadInfo
{
    /// <summary>
    /// 游戏的加载方式
    /// </summary>
    public enum GameLoadMode
    {
        Game,//内置游戏
        Test,//编辑器测试
        Custom,//自定义游戏
        Custom_Net,//联机的自定义游戏
        World,//世界中的关卡
    }

    public GameLoadMode loadMode;//加载方式
    public GameMode gameMode;//游戏模式
    public bool isRestart;//是否为重新开始
    public bool clearGameArchiveData;//是否清除缓存的存档
    public bool unUseWroldItem;//不使用世界的物品
    public string[] uRecArray;//要回放的录像(用户ID)
}
