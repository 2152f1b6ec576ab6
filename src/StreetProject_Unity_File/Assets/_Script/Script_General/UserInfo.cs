/*
 * Holds a user's profile, counters and an optional set of administrator rights for JSON
 * (de)serialization. Each permission check returns true when its own flag or the all flag is set,
 * and false when admInfo is null. isSteamUser is kept out of JSON.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Security.Cryptography;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;

/// <summary>
/// 用户信息
/// </summary>
public class UserInfo {
    public string id;//身份ID
    public string iconID;//图标
    public string name;//昵称
    public string AA;//测试
    public int collectGameCount;//收藏的游戏数量
    public int likeUserCount;//作者喜欢数量
    public int fansCount;//作者粉丝数量
    public string key = null;

    /// <summary>
    /// The all flag overrides every single flag in the checks below.
    /// </summary>
    public class AdministratorInfo {
        public bool all;//启动管理员
        public string name;//管理员名字
        public string[] lc;

        public bool dl;//删除关卡
        public bool sl;//设置关卡
        public bool el;//编辑关卡
        public bool isOLAdm;//在线关卡管理
        public bool drl;//删除推荐关卡
        public bool dpm;//删除玩家留言
        public bool setTag;//设置标签
    }
    public AdministratorInfo admInfo;
    #region 执行管理员方法
    /// <summary>
    /// Depends on all alone, so a user with only el set is not an administrator here yet
    /// CanEditLevel returns true.
    /// </summary>
    public bool isAdministrator {
        get {
            if (admInfo == null)
                return false;
            return admInfo.all;
        }
    }

    public bool CanEditLevel() {
        if (admInfo != null) {
            return admInfo.el || admInfo.all;
        }
        return false;
    }

    public bool CanDeletePM() {
        if (admInfo != null) {
            return admInfo.dpm || admInfo.all;
        }
        return false;
    }

    public bool CanDeleteRL() {
        if (admInfo != null) {
            return admInfo.drl || admInfo.all;
        }
        return false;
    }

    public bool CanSetLevel() {
        if (admInfo != null) {
            return admInfo.sl || admInfo.all;
        }
        return false;
    }

    public bool IsOLAdm() {
        if (admInfo != null) {
            return admInfo.isOLAdm || admInfo.all;
        }
        return false;
    }

    public bool CanSetTag() {
        if (admInfo != null) {
            return admInfo.setTag || admInfo.all;
        }
        return false;
    }

    /// <summary>
    /// Writes a default name into admInfo when it is missing, so later reads and serialization see
    /// it; null when there is no admInfo.
    /// </summary>
    public string AdministratorName() {
        if (admInfo != null) {
            if (admInfo.name == null)
                admInfo.name = "管理员";
            return admInfo.name;
        }
        return null;
    }
    #endregion

    /// <summary>
    /// Newtonsoft skips this field, so it never comes from or goes to the server JSON.
    /// </summary>
    [JsonIgnore]
    public bool isSteamUser;

}
