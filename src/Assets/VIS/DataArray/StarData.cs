/// <summary>
/// 星级评价条件(大于0时生效)
/// </summary>
public class StarData
{
    public float time;//通关时间
    public float death;//死亡次数

    /// <summary>
    /// 当前游戏是否达成条件
    /// </summary>
    public bool CheckingCondition()
    {
        // A limit of zero or less is ignored. For example, time 60 fails once the game time passes
        // 60. A missing Death resource passes the death check.
        if (time > 0 && Game.GetInstance().gameTime.GetTime() > time)
            return false;
        if (death > 0)
        {
            GameResourceData grd = GameResourceManager.GetResourceData("Death");
            if (grd != null && grd.value > death)
                return false;
        }
        return true;
    }
}
