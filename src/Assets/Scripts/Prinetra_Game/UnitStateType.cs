/// <summary>
/// 单位状态类型
/// </summary>
public enum UnitStateType
{
    /// <summary>
    /// Info's Name holds each state's display label; member order fixes the integer values.
    /// </summary>
    [Info(Name = "移动")]
    Move,
    [Info(Name = "暂停")]
    Pause,
    [Info(Name = "濒死")]
    Dying,
    [Info(Name = "死亡")]
    Death,
}
