/// <summary>
/// 游戏模式
/// </summary>
public enum GameMode
{
    None,//常规模式
    World,//世界模式
    Competitive,//竞速模式
    Playback,//录像回放
}
