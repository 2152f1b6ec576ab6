using System.Collections.Generic;

public class GameSearchInfo
{
    /// <summary>
    /// 搜索规则
    /// </summary>
    public List<SearchRules> srList;
    /// <summary>
    /// 搜索方式
    /// </summary>
    public string label;
    /// <summary>
    /// 剩余观看时间
    /// </summary>
    public int td;
    /// <summary>
    /// 排序方式
    /// </summary>
    public string ss;
    /// <summary>
    /// 第几页
    /// </summary>
    public int index;
    /// <summary>
    /// 返回的结果数
    /// </summary>
    public int count;
    /// <summary>
    /// 是否逆序
    /// </summary>
    public bool useReverse = true;
    /// <summary>
    /// 查询的用户ID
    /// </summary>
    public string userID;


    /// <summary>
    /// Rules of type "ss" and "useReverse" set fields instead of joining srList. useReverse becomes
    /// true only for the exact string "True", so "true" gives false.
    /// </summary>
    public void AddSearchRules ( SearchRules sr )
    {
        if (sr == null)
        {
            return;
        }
        if( sr.type == "ss" )
        {
            ss = sr.value;
            return;
        }
        if (sr.type == "useReverse")
        {
            useReverse = sr.value == "True";
            return;
        }
        // srList stays null until the first list rule is added.
        if (srList == null)
        {
            srList = new List<SearchRules>();
        }
        srList.Add(sr);
    }
}
