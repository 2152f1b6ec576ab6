using System.Collections.Generic;

/// <summary>
/// 变量管理（触发器运行时的全局变量）
/// </summary>
public class VarManager
{
    public static Dictionary<string, object> varDataDic = new Dictionary<string, object>();
}
