/// <summary>
/// 函数信息文本片段（用于FunctionInfo的Text中，表示参数所在的位置）
/// </summary>
public class fi
{
    /// <summary>
    /// 第一个参数
    /// </summary>
    public const string same0 = "·";
    /// <summary>
    /// 第二个参数
    /// </summary>
    public const string same1 = "·";
}
