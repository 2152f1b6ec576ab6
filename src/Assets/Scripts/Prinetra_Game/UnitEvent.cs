/// <summary>
/// 单位事件(Unit.RunUnitEvnet发出，Unit.AddUnitEventCallback监听)
/// </summary>
public enum UnitEvent
{
    /// <summary>
    /// Each member's Info attribute holds its display label; declaration order fixes the underlying
    /// integer values, so inserting a member shifts every later value.
    /// </summary>
    [Info(Name = "死亡")]
    Death,
    [Info(Name = "重生")]
    Revive,
    [Info(Name = "碰撞开始")]
    CollisionStart,
    [Info(Name = "碰撞中")]
    CollisionStay,
    [Info(Name = "碰撞结束")]
    CollisionEnd,
    [Info(Name = "交互")]
    Interaction,
    [Info(Name = "移动结束")]
    MoveEnd,
    [Info(Name = "运行移动行为")]
    RunMoveBehavior,
    [Info(Name = "获得物品")]
    AddItem,
    [Info(Name = "累加物品")]
    AccItem,
    [Info(Name = "获得或累加物品")]
    AddOrAccItem,
    [Info(Name = "选择物品")]
    SelectItem,
    [Info(Name = "使用物品")]
    UseItem,
}
