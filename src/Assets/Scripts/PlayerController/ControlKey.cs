/// <summary>
/// 控制按键，数值与Key.kcaArray的索引一一对应(Key.GetControlKey)
/// </summary>
public enum ControlKey
{
    /// <summary>
    /// The ten members line up with the ten default key codes KeyManager creates, so adding or
    /// reordering members needs a matching change there.
    /// </summary>
    [Info(Name = "上")]
    Up,
    [Info(Name = "下")]
    Down,
    [Info(Name = "左")]
    Left,
    [Info(Name = "右")]
    Right,
    [Info(Name = "跳跃")]
    Jump,
    [Info(Name = "复活")]
    Revive,
    [Info(Name = "交互")]
    Interaction,
    [Info(Name = "切换物品")]
    Item,
    [Info(Name = "使用物品")]
    UseItem,
    [Info(Name = "极限小跳")]
    MJump,
}
