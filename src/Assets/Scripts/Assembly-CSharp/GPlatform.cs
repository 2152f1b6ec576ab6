/// <summary>
/// 游戏平台(旧名)，值同 GamePlatform
/// </summary>
public static class GPlatform
{
    public const GamePlatform PC = GamePlatform.PC;
}
