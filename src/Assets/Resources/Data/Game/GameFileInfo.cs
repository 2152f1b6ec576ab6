using System;
using UnityEngine;

/// <summary>
/// 游戏档案信息
/// </summary>
public class GameFileInfo
{
    /// <summary>
    /// 路径
    /// </summary>
    public string path;
    /// <summary>
    /// 更新时间
    /// </summary>
    public string updateTime;
    /// <summary>
    /// 创建时间
    /// </summary>
    public string createTime;
    /// <summary>
    /// 自定义名称
    /// </summary>
    public string label;
    /// <summary>
    /// true 代表这判断是一个过关数据
    /// </summary>
    public bool isCl;
    /// <summary>
    /// 服务器数据档案
    /// </summary>
    public ServerGameInfo sgi;
    /// <summary>
    /// 游戏信息本地Json
    /// </summary>
    public string gidJson;
    /// <summary>
    /// 游戏扩展信息本地Json
    /// </summary>
    public string egidJson;
    /// <summary>
    /// 游戏配置信息本地Json
    /// </summary>
    public string gadJson;

    /// <summary>
    /// Returns default(T) when the input is null, fails to parse, or is stored under another type
    /// name. Errors are logged, never thrown.
    /// </summary>
    public T GetData<T>(string jsonData)
    {
        T data = default(T);
        try
        {
            if (jsonData == null)
            {
                return data;
            }
            JsonData jd = XJson.ToObject<JsonData>(jsonData);
            if (jd != null)
            {
                // The stored type must equal typeof(T).Name, which is the simple name without
                // namespace.
                if (jd.type == typeof(T).Name)
                {
                    data = GameEditor.JsonToData<T>(jd.json);
                }
                return data;
            }
            return data;
        }
        catch (Exception e)
        {
            Debug.Log("获取JsonData发生错误！" + e.Message);
            return data;
        }
    }
}
/// <summary>
/// 游戏文件信息数组
/// </summary>
public class GameFileInfoArray
{
    /// <summary>
    /// 游戏档案列表
    /// </summary>
    public GameFileInfo[] gfis;
    /// <summary>
    /// 最大数量
    /// </summary>
    public int maxCount;
    /// <summary>
    /// 结束的索引位置
    /// </summary>
    public int endIndex;
    /// <summary>
    /// 游戏档案文件
    /// </summary>
    public string[] RLA;
}
/// <summary>
/// 游戏文件夹信息
/// </summary>
public class GameDirectoryInfo
{
    public string fullPath;
    /// <summary>
    /// Backslashes are turned into slashes first so that Windows paths split too. The extension is
    /// dropped, so "a\b\c.d" gives "c". A null path gives null.
    /// </summary>
    public string GetName(){
        if(fullPath != null){
            return System.IO.Path.GetFileNameWithoutExtension(fullPath.Replace("\\", "/"));
        }
        return null;
    }
}
/// <summary>
/// 游戏文件夹信息数组
/// </summary>
public class GameDirectoryInfoArray
{
    /// <summary>
    /// 档案分组信息
    /// </summary>
    public GameDirectoryInfo[] gdis;
}
/// <summary>
/// 全球记录信息
/// </summary>
public class WorldRecordInfo
{
    /// <summary>
    /// ID
    /// </summary>
    public string worldRecordID;
    /// <summary>
    /// 用户名获得全球记录
    /// </summary>
    public string worldRecordName;
    public float worldRecordTime;
}
/// <summary>
/// 服务器游戏信息
/// </summary>
public class ServerGameInfo{
    public bool autoUpdate;
    /// <summary>
    /// 游戏引擎版本
    /// </summary>
    public int ver;
    /// <summary>
    /// 下载次数
    /// </summary>
    public int downloadTimes;
    /// <summary>
    /// 通关次数
    /// </summary>
    public int clearanceTimes;
    /// <summary>
    /// 档案大小
    /// </summary>
    public long fileSize;
    /// <summary>
    /// 全球记录
    /// </summary>
    public WorldRecordInfo wri;
    /// <summary>
    /// 平均通关时间
    /// </summary>
    public float timeAVG;
    /// <summary>
    /// 平均死亡次数
    /// </summary>
    public int deathAVG;
    /// <summary>
    /// 个人通关信息
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public ClearanceInfo ci;
    /// <summary>
    /// 服务器信息
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public ServerInfo si;
    /// <summary>
    /// 喜欢
    /// </summary>
    public int like;
    /// <summary>
    /// 不喜欢
    /// </summary>
    public int disLike;
    /// <summary>
    /// 粉丝数量
    /// </summary>
    public int fansCount;
    /// <summary>
    /// 收藏夹列表（只有极少的数据files，app，music可用）
    /// </summary>
    public string[] favorites;
    /// <summary>
    /// 标签
    /// </summary>
    public string tag;
    /// <summary>
    /// 是否喜欢
    /// </summary>
    public bool isLike;
    /// <summary>
    /// 是否不喜欢
    /// </summary>
    public bool isDisLike;
    /// <summary>
    /// 是否喜欢用户
    /// </summary>
    public bool isLikeUser;
    /// <summary>
    /// 是否通过过本游戏
    /// </summary>
    public bool isClearance;

    /// <summary>
    /// Net likes; the result is negative when dislikes outnumber likes.
    /// </summary>
    public int GetLike()
    {
        return like - disLike;
    }

    /// <summary>
    /// Share of downloads that ended in a clearance, for example 3 of 12 gives 0.25. It is zero
    /// when either count is zero, which also avoids dividing by zero.
    /// </summary>
    public float GetCR()
    {
        if (clearanceTimes == 0 || downloadTimes == 0)
        {
            return 0;
        }
        return (float)clearanceTimes / (float)downloadTimes;
    }

    /// <summary>
    /// The value is truncated, not rounded: 0.256 gives "25%".
    /// </summary>
    public string GetCRText()
    {
        return ((int)(GetCR() * 100)) + "%";
    }
}
/// <summary>
/// 通关信息
/// </summary>
public class ClearanceInfo
{
    /// <summary>
    /// 通关排名
    /// </summary>
    public int r;
    /// <summary>
    /// 玩家用户名
    /// </summary>
    public string n;
    /// <summary>
    /// 玩家用户ID
    /// </summary>
    public string u;
    /// <summary>
    /// 通关时间
    /// </summary>
    public float t;
    /// <summary>
    /// 死亡数量
    /// </summary>
    public int d;
    /// <summary>
    /// true 代表该用户有新的记录
    /// </summary>
    public bool urec;
    /// <summary>
    /// 游戏通过在服务器中的数量
    /// </summary>
    public int cc;
    /// <summary>
    /// 通关耗时
    /// </summary>
    public float ct;
    public int v;
    /// <summary>
    /// 全服首次通关时间
    /// </summary>
    public float time;
    /// <summary>
    /// 游戏档案
    /// </summary>
    public GameResourceData[] grds;
}
/// <summary>
/// 服务器信息
/// </summary>
public class ServerInfo{
    public bool autoOpen;
    public string ip;
    public int port;
}
/// <summary>
/// Json传输信息
/// </summary>
public class JsonTI
{
    /// <summary>
    /// 全球记录信息
    /// </summary>
    public WorldRecordInfo wri;
    /// <summary>
    /// 服务器游戏信息
    /// </summary>
    public ServerGameInfo sgi;
    /// <summary>
    /// 单元记录信息
    /// </summary>
    public UnitRECInfo uri;
    /// <summary>
    /// 单元记录列表
    /// </summary>
    public UnitRECInfo[] uris;
    /// <summary>
    /// 用户信息
    /// </summary>
    public UserInfo userInfo;
    /// <summary>
    /// 用户ID
    /// </summary>
    public string userID;
    /// <summary>
    /// 通关信息
    /// </summary>
    public ClearanceInfo ci;
    /// <summary>
    /// 游戏档案描述文件
    /// </summary>
    public GameFileFindInfo gffi;
    /// <summary>
    /// 游戏引擎版本
    /// </summary>
    public float ver;
    /// <summary>
    /// 游戏平台
    /// </summary>
    public GamePlatform gp;
    /// <summary>
    /// 回复ID
    /// </summary>
    public int id;
    /// <summary>
    /// 数量
    /// </summary>
    public int count;
    /// <summary>
    /// 类型
    /// </summary>
    public string type;
    public string url;
    /// <summary>
    /// 内容类型
    /// </summary>
    public string label;
    /// <summary>
    /// 内容
    /// </summary>
    public string content;
    /// <summary>
    /// 存储数值
    /// </summary>
    public float value;
    /// <summary>
    /// 内容列表
    /// </summary>
    public string[] contents;
    /// <summary>
    /// 游戏档案信息数组
    /// </summary>
    public GameFileInfoArray gfia;
    /// <summary>
    /// 游戏文件夹信息数组
    /// </summary>
    public GameDirectoryInfoArray gdia;
    /// <summary>
    /// 游戏档案信息
    /// </summary>
    public GameFileInfo gfi;
    /// <summary>
    /// 游戏信息
    /// </summary>
    public GameInfoData gid;
    public FileTransferInfo fti;
    /// <summary>
    /// 排行榜
    /// </summary>
    public RankingList rl;
    public CustomPassingData cpd;
    /// <summary>
    /// 服务器档案
    /// </summary>
    public GameArchive.ServerSaveData ssd;
    /// <summary>
    /// 服务器档案数组
    /// </summary>
    public GameArchive.ServerSaveDataArray ssda;
    /// <summary>
    /// 服务器信息
    /// </summary>
    public ServerInfo si;
    /// <summary>
    /// 消息内容
    /// </summary>
    public UI_InfoListPanel.InfoData infoData;
    /// <summary>
    /// 消息列表
    /// </summary>
    public UI_InfoListPanel.InfoData[] ids;
    /// <summary>
    /// 获得游戏档案选项
    /// </summary>
    public GetGameFileOptions ggfo;
    /// <summary>
    /// 档案分类信息列表
    /// </summary>
    public UI_GameFielSelectPanel.ServerClassificationInfo[] scis;
    /// <summary>
    /// 成就信息
    /// </summary>
    public AchievementSystem.AchievementInfoArray aia;
    /// <summary>
    /// 游戏档案搜索信息
    /// </summary>
    public GameSearchInfo gsi;
    /// <summary>
    /// 数据保存
    /// </summary>
    public object data;
    /// <summary>
    /// Converts the loosely typed data payload into T.
    /// </summary>
    public T GetData<T>()
    {
        return XJson.JsonObjectToData<T>(data);
    }
    /// <summary>
    /// Either a content of "X" or any error text marks a failed reply.
    /// </summary>
    public bool IsError()
    {
        return content == "X" || error != null;
    }
    /// <summary>
    /// Returns an empty string rather than null when there is no error.
    /// </summary>
    public string GetErrorText()
    {
        if (error!=null)
        {
            return error;
        }
        return string.Empty;
    }
    /// <summary>
    /// 错误信息
    /// </summary>
    public string error;
    /// <summary>
    /// 获得游戏档案选项
    /// </summary>
    public class GetGameFileOptions
    {
        public string path;
        public int index;
        public int count;
        public string sort;
    }
}
/// <summary>
/// 传输信息
/// </summary>
public class Transinformation
{
    /// <summary>
    /// 长度
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public long length;
    /// <summary>
    /// 当前传输的长度
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public long currentLength;
    /// <summary>
    /// 最后的长度
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public long lastLength;
}
