/*
 * Keeps the logged-in user in static state and talks to the server through ClientControl. A
 * per-device key in PlayerPrefs identifies the account. Login sends that key with the last saved
 * user info. On success it stores the reply as both current and last info and saves the last info
 * through InternalData. Save sends the current info under the same key; Clear only forgets the
 * user in memory.
 */
using UnityEngine;

/// <summary>
/// 当前登入的用户
/// </summary>
public class User
{
    public delegate void D_OnLoginEnd(UserInfo ui);

    //本机的用户Key(服务器通过它识别这台设备的账号)
    private const string USER_KEY = "[UserKey]";
    //最后一次登入的用户信息
    private const string LAST_USER_INFO = "[LastUserInfo]";

    private static UserInfo userInfo;
    private static UserInfo lastUserInfo;

    /// <summary>
    /// 获取当前登入的用户信息，未登入时为null
    /// </summary>
    public static UserInfo GetUserInfo()
    {
        return userInfo;
    }

    public static string GetUserID()
    {
        if (userInfo == null)
            return null;
        return userInfo.id;
    }

    public static string GetUserName()
    {
        if (userInfo == null)
            return null;
        return userInfo.name;
    }

    public static void SetUserInfo(UserInfo ui)
    {
        userInfo = ui;
    }

    /// <summary>
    /// 获取最后一次从服务器登入的用户信息
    /// </summary>
    public static UserInfo GetLastUserInfo()
    {
        // The value is cached after the first load and is null if nothing was ever saved.
        if (lastUserInfo == null)
            lastUserInfo = InternalData.Load<UserInfo>(LAST_USER_INFO);
        return lastUserInfo;
    }

    /// <summary>
    /// 本机是否已有用户Key
    /// </summary>
    public static bool IsHasUserKey()
    {
        // An empty stored string counts as no key, so GetUserKey would make a new one.
        return PlayerPrefs.HasKey(USER_KEY) && PlayerPrefs.GetString(USER_KEY).Length > 0;
    }

    //获取本机的用户Key，没有则生成一个
    private static string GetUserKey()
    {
        if (!IsHasUserKey())
            PlayerPrefs.SetString(USER_KEY, Tool.GetGuid(null));
        return PlayerPrefs.GetString(USER_KEY);
    }

    /// <summary>
    /// 登入
    /// </summary>
    /// <param name="callback">登入成功后的回调</param>
    /// <param name="showInfo">是否显示登入提示</param>
    public static void Login(D_OnLoginEnd callback, bool showInfo)
    {
        UI_InfoBox ib = null;
        if (showInfo)
        {
            ib = UI_InfoBox.Create("登入中...", "正在登入，请稍后...");
            ib.SetMinShowTime(5f);
        }
        JsonTI jti = new JsonTI();
        jti.type = "[UI]";
        jti.content = GetUserKey();
        jti.userInfo = GetLastUserInfo();
        ClientControl.SendInfo si = ClientControl.Send(jti, delegate (JsonTI r)
        {
            // On failure the callback is never called and the current user is unchanged; without a
            // box the failure shows nothing.
            if (r.IsError() || r.userInfo == null)
            {
                if (ib != null)
                {
                    ib.SetLabel("登入失败");
                    ib.SetContent(r.GetErrorText());
                    ib.SetMinShowTime(0f);
                }
                return;
            }
            if (ib != null)
                ib.Close();
            userInfo = r.userInfo;
            lastUserInfo = r.userInfo;
            InternalData.Save(LAST_USER_INFO, lastUserInfo);
            if (callback != null)
                callback(userInfo);
        });
        // Connection errors arrive here instead, and the login callback is not called.
        si.De_errorCallback = delegate (System.Exception e)
        {
            if (ib != null)
            {
                ib.SetLabel("登入失败");
                ib.SetContent("无法连接服务器：" + e.Message);
                ib.SetMinShowTime(0f);
            }
        };
    }

    /// <summary>
    /// 保存当前用户信息到服务器
    /// </summary>
    public static void Save(ClientControl.D_Callback_JTI callback)
    {
        // When no one is logged in, nothing is sent and the callback is not called.
        if (userInfo == null)
            return;
        JsonTI jti = new JsonTI();
        jti.type = "<UI>";
        jti.content = GetUserKey();
        jti.userInfo = userInfo;
        // The last info is updated and saved on the device before the server replies, whatever the
        // reply is.
        lastUserInfo = userInfo;
        InternalData.Save(LAST_USER_INFO, lastUserInfo);
        ClientControl.Send(jti, callback);
    }

    /// <summary>
    /// 退出登入
    /// </summary>
    public static void Clear()
    {
        userInfo = null;
    }
}
