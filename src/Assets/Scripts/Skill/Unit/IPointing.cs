/// <summary>
/// 指向：放置单位指向了另一个单位时，关卡创建单位后调用其技能的OnPointing
/// </summary>
public interface IPointing
{
    void OnPointing(Unit target);
}
