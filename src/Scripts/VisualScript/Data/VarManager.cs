using System.Collections.Generic;

/// <summary>
/// 变量管理（触发器运行时的全局变量）
/// </summary>
public class VarManager
{
    // 与EventManager的全局变量是同一个字典：循环变量也能用[从变量中获取]读到
    public static Dictionary<string, object> varDataDic = EventManager.varDataDic;
}
