/// <summary>
/// Baseline clear time, death and save counts for scoring, plus a default-system switch.
/// </summary>
public class ScoreAttributeData
{
    [Info(Name = "基础通关时间")]
    public float baseTime;
    [Info(Name = "基础死亡次数")]
    public float baseDeath;
    [Info(Name = "基础保存次数")]
    public float baseSave;

    [Info(Name = "使用默认系统")]
    public bool useDefault = true;
}
