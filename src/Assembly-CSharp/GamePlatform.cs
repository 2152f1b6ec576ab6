/// <summary>
/// 游戏平台
/// </summary>
public enum GamePlatform
{
    PC,
    Phone,
    Pc = PC,
}
