/// <summary>
/// 游戏平台(旧名)，值同 GamePlatform
/// </summary>
public static class EnumGamePlatform
{
    public const GamePlatform phone = GamePlatform.Phone;
}
