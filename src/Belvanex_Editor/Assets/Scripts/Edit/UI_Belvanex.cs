/// <summary>
/// 编辑器助手（贝尔凡克斯）：旧编辑器代码使用的名字，提示气泡与艾克斯是同一个
/// </summary>
public static class UI_Belvanex
{
    public static UI_Aikesi Instance
    {
        // Each read forwards to UI_Aikesi.Instance, so both names give the same instance.
        get { return UI_Aikesi.Instance; }
    }
}
