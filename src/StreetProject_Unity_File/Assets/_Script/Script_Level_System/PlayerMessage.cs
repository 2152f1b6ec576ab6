/*
 * Shows player messages as semi-transparent "Sign" units in a level and sends like, report and
 * delete requests for them. LoadPlayerMessage rebuilds units from a level's cached pmiList, or
 * asks the server and lets the callback queue parsed PMInfo on the singleton; Update then creates
 * one unit per frame. CreatePlayerMessage rejects messages too close to existing ones, colors the
 * unit by owner and rating, and records the message in the level's list. DZPM, JBPM and DPM act on
 * cPM and keep it in dPM for their reply callbacks. Static state shared across calls:
 * playerPMCount, the level being loaded and cPM/dPM.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// 玩家留言
/// </summary>
public class PlayerMessage : MonoBehaviour
{
    /// <summary>
    /// 玩家留言倒计时
    /// </summary>
    public static float playerPMTime = 0;
    /// <summary>
    /// 玩家留言计数
    /// </summary>
    public static float playerPMCount = 0;

    /// <summary>
    /// Every unit ever created, across levels; SetState filters it by the current level.
    /// </summary>
    private List<Unit> unitList = new List<Unit>();

    private static PlayerMessage instance = null;
    /// <summary>
    /// 留言的最小间隔
    /// </summary>
    private const float MINDIS = 0.08f;

    /// <summary>
    /// Level a server request was made for; the callback drops the reply if the current level has
    /// changed since.
    /// </summary>
    private static Level loadPlayerMessageLevel = null;

    /// <summary>
    /// 玩家留言信息
    /// </summary>
    public class PMInfo {
        public float x;//位置，X
        public float y;//位置，Y
        public string content;//内容
        public string userName;//用户昵称
        public string userID;//用户ID
        public int ver;//游戏版本
        public float gVer;//游戏编辑器版本
        public string id;//PMID
        public float value;//0无态度，大于0表示顶，小于0，表示踩

        /// <summary>
        /// Level the message belongs to, set by the load callback so Update can place the message
        /// there.
        /// </summary>
        [JsonIgnore]
        public Level level;

        /// <summary>
        /// 获取格子位置
        /// </summary>
        public Vector2 GetGridPos() {
            // Snapped to the grid, so the spacing check in CreatePlayerMessage compares grid
            // positions.
            return Tool.WorldPosToGridWorldPos(new Vector2(x, y));
        }
    }

    /// <summary>
    /// Lazily creates a host GameObject; OnDestroy clears the reference so the next call makes a
    /// new one.
    /// </summary>
    public static PlayerMessage GetInstance() {
        if (instance == null)
            instance = new GameObject("PlayerMessage").AddComponent<PlayerMessage>();
        return instance;
    }

    void OnDestroy() {
        instance = null;
    }

    /// <summary>
    /// 开启玩家留言
    /// </summary>
    public static bool openPM {
        get {
            // Stored in ExtendedSetInfoData; every assignment also saves the settings.
            return ExtendedSetInfoData.GetInstance().openPM;
        }
        set {
            ExtendedSetInfoData.GetInstance().openPM = value;
            ExtendedSetInfoData.Save();
        }
    }

    /// <summary>
    /// 创建玩家留言
    /// </summary>
    public static Unit CreatePlayerMessage(PMInfo pmi, Level level) {
        // Spacing check runs only when a level with a list is given; e.g. two messages on the same
        // grid cell are 0 apart, which is within MINDIS, so null is returned.
        if (level != null && level.ld != null && level.ld.pmiList != null) { 
            Vector2 temp = pmi.GetGridPos();
            for (int i = 0; i < level.ld.pmiList.Count; i++) {
                Vector2 temp2 = level.ld.pmiList[i].GetGridPos();
                if (Vector2.Distance(temp, temp2) <= MINDIS) {//限制
                    return null;
                }
            }
        }

        // Returns null when no "Sign" unit data exists.
        UnitData ud = GameData.GetInstance().uda.GetUnitData("Sign");
        if (ud == null)
            return null;
        Unit unit = Unit.Create(ud);
        unit.SetPos(pmi.GetGridPos());
        unit.SetAlpha(0.5f);
        GetInstance().unitList.Add(unit);
        SK_DialogBox sk = (SK_DialogBox)unit.GetSkill(typeof(SK_DialogBox));
        if (sk != null) {
            sk.content = "[玩家留言]\n" + pmi.content;
            sk.color.Set(new Color(0.3f, 1f, 0.3f));
            sk.pmInfo = pmi;
            // Counts the current user's own messages as they are created.
            if (User.GetUserInfo() != null && pmi.userID == User.GetUserInfo().id) {
                playerPMCount += 1;
            }
            float alpha = unit.GetAlpha();
            if (User.GetUserInfo() != null && User.GetUserInfo().id == pmi.userID) {
                unit.SetColor(new Color(0.75f,0.75f,1f,alpha));
            } else {
                // Color.Lerp clamps t to 0..1; e.g. value 0.5 gives (0.5, 1, 0.5) and value -0.5
                // gives (0.5, 0.5, 0.5), keeping the 0.5 alpha.
                float v = pmi.value;
                if (v < 0) 
                    unit.SetColor(Color.Lerp(new Color(1f, 1f, 1f, alpha), new Color(0f, 0f, 0f, alpha), Mathf.Abs(v)));
                else if (v > 0)
                    unit.SetColor(Color.Lerp(new Color(1f, 1f, 1f, alpha), new Color(0f, 1f, 0f, alpha), v));
                else
                    unit.SetColor(new Color(1f, 1f, 1f, alpha));
            }
        }
        // Adding to the level's list makes later LoadPlayerMessage calls for this level use the
        // cache instead of the server.
        if (level != null) {
            unit.SetLevel(level);
            if (level.ld.pmiList == null) {
                level.ld.pmiList = new List<PlayerMessage.PMInfo>();
            }
            level.ld.pmiList.Add(pmi);
        }
        return unit;
    }

    /// <summary>
    /// 加载玩家留言
    /// </summary>
    /// <param name="gameID">游戏ID</param>
    /// <param name="maxCount">最大加载数量</param>
    public static void LoadPlayerMessage(string gameID, int maxCount = 50) {
        // Does nothing while NetManager reports a connection.
        if (NetManager.GetInstance().IsConnect())
            return;
        if (gameID == null || LevelManager.CurrentLevel == null) { //参数错误
            return;
        }
        playerPMCount = 0;
        loadPlayerMessageLevel = LevelManager.CurrentLevel;
        // A list that exists, even empty, counts as cached; null is passed as the level so nothing
        // is re-checked or appended to the same list.
        if (loadPlayerMessageLevel.ld.pmiList != null) {
            for (int i = 0; i < loadPlayerMessageLevel.ld.pmiList.Count; i++) {
                if (loadPlayerMessageLevel.ld.pmiList[i] != null)
                    CreatePlayerMessage(loadPlayerMessageLevel.ld.pmiList[i], null);
            }
            return;
        }
        JsonTI jsonTI = new JsonTI();
        // The label carries the level id so the reply can be matched to its level.
        jsonTI.label = loadPlayerMessageLevel.ld.id;
        jsonTI.type = "[PM]";
        jsonTI.content = gameID + "/" + loadPlayerMessageLevel.ld.id;
        ClientControl.Send(jsonTI, LoadPlayerMessageCallback_New);
    }

    private static void LoadPlayerMessageCallback_New(JsonTI jti) {
        // Stale reply: the player moved to another level after the request.
        if (loadPlayerMessageLevel != LevelManager.CurrentLevel || loadPlayerMessageLevel == null) {
            return;
        }
        string[] strs = jti.contents;
        if (strs == null || strs.Length <= 0)
            return;
        if (jti.label != null && jti.label != LevelManager.CurrentLevel.ld.id) {
            loadPlayerMessageLevel = LevelManager.GetLevel(jti.label);
        }
        // Emptied now and refilled as Update creates each queued message with its level.
        if (loadPlayerMessageLevel.ld.pmiList != null)
            loadPlayerMessageLevel.ld.pmiList.Clear();
        // maxPM of 0 or less means no limit; e.g. max 20 with 50 strings queues only the first 20.
        int max = ExtendedSetInfoData.Load().maxPM;
        if (max <= 0)
            max = strs.Length;
        for (int i = 0; i < strs.Length; i++) {
            if (i >= max)
                return;
            PMInfo pMInfo = XJson.ToObject<PMInfo>(strs[i]);
            if (pMInfo != null) {
                pMInfo.level = loadPlayerMessageLevel;
                // Queued instead of created here; Update creates one per frame.
                GetInstance().pmiList.Add(pMInfo);
            }
        }
    }

    /// <summary>
    /// 设置状态
    /// </summary>
    public static void SetState(bool be) {
        openPM = be;
        for (int i = 0; i < GetInstance().unitList.Count; i++) {
            // Only units in the current level are toggled; units from other levels keep their
            // state.
            if (GetInstance().unitList[i] != null && GetInstance().unitList[i].Level == LevelManager.CurrentLevel) {
                GetInstance().unitList[i].SetActive(be);
            }
        }
        if (be)
            LevelManager.SetPlayerMessage();
    }

    /// <summary>
    /// 玩家留言
    /// </summary>
    private List<PMInfo> pmiList = new List<PMInfo>();

    void Update() {
        if (playerPMTime > 0)
            playerPMTime -= Time.unscaledDeltaTime;
        // Creating one unit per frame spreads a large batch over several frames.
        if (pmiList.Count > 0) {
            CreatePlayerMessage(pmiList[0], pmiList[0].level);
            pmiList.RemoveAt(0);
        }
    }

    /// <summary>
    /// DZPM, JBPM and DPM act on cPM and copy it into dPM, so each reply callback works on the
    /// dialog that was current when the request went out.
    /// </summary>
    public static SK_DialogBox cPM = null;
    private static SK_DialogBox dPM = null;

    public static void DZPM() {
        if (cPM == null || cPM.pmInfo == null)
            return;
        if (User.GetUserInfo() == null) {
            UI_InfoPanel.ClearAndAddInfo("点赞玩家留言需要登录账号！");
            return;
        }
        JsonTI jsonInfo = new JsonTI();
        jsonInfo.type = "[DZPM]";
        // Order sent: game id, level id, message id, user id.
        jsonInfo.contents = new string[]{GameData.GetInstance().gid.id,cPM.level.ld.id,cPM.pmInfo.id,User.GetUserInfo().id };
        dPM = cPM;
        ClientControl.Send(jsonInfo,DZOrJBEnd);
    }

    public static void JBPM() {
        if (cPM == null)
            return;
        if (User.GetUserInfo() == null) {
            UI_InfoPanel.ClearAndAddInfo("举报玩家留言需要登录账号！");
            return;
        }
        JsonTI jsonInfo = new JsonTI();
        jsonInfo.type = "[JBPM]";
        jsonInfo.contents = new string[] { GameData.GetInstance().gid.id, cPM.level.ld.id, cPM.pmInfo.id, User.GetUserInfo().id };
        dPM = cPM;
        ClientControl.Send(jsonInfo, DZOrJBEnd);
    }

    public static void DPM() {
        if (cPM == null)
            return;
        if (User.GetUserInfo() == null) {
            UI_InfoPanel.ClearAndAddInfo("删除玩家留言需要登录账号！");
            return;
        }
        // Others' messages can be deleted only in the editor, with the CanDeletePM right, or by
        // the user matching the game's gid.user.
        if (User.GetUserInfo().id != cPM.pmInfo.userID) {
            if (!Application.isEditor && !User.GetUserInfo().CanDeletePM() && User.GetUserInfo().id != GameData.GetInstance().gid.user) {
                UI_InfoPanel.ClearAndAddInfo("只能删除自己的留言！");
                return;
            }
        }
        // The count drops before the server answers; DeletePM adds it back when the reply is an
        // error.
        if (User.GetUserInfo().id == cPM.pmInfo.userID) {
            playerPMCount -= 1;
        }
        JsonTI jsonInfo = new JsonTI();
        jsonInfo.type = "[DPM]";
        jsonInfo.contents = new string[] { GameData.GetInstance().gid.id, cPM.level.ld.id, cPM.pmInfo.id };
        dPM = cPM;
        ClientControl.Send(jsonInfo, DeletePM);
    }

    private static void DeletePM(JsonTI jti) {
        if (jti.IsError()) {
            // Restores the count only if the failed delete was the current user's own message.
            if (dPM && dPM.pmInfo != null && User.GetUserInfo() != null && User.GetUserInfo().id == dPM.pmInfo.userID)
                playerPMCount += 1;
            UI_InfoPanel.ClearAndAddInfo("删除玩家留言失败！");
            return;
        }
        UI_InfoPanel.ClearAndAddInfo("<color=green>删除留言成功！</color>");
        if (dPM) {
            dPM.unit.Delete();
        }
    }

    private static void DZOrJBEnd(JsonTI jti) {
        if (jti.IsError()) {
            UI_InfoPanel.ClearAndAddInfo("[点赞] 或 [举报] 玩家留言失败！");
        } else {
            UI_InfoPanel.ClearAndAddInfo("<color=blue>已完成 [点赞] 或 [举报] 玩家留言</color>");
            if (dPM) {
                // A value of -1 or less removes the unit; otherwise it is recolored on the same
                // scale CreatePlayerMessage uses.
                if (jti.value <= -1) {
                    dPM.unit.Delete();
                } else {
                    float alpha = dPM.unit.GetAlpha();
                    Debug.Log(jti.value);
                    if (jti.value < 0)
                        dPM.unit.SetColor(Color.Lerp(new Color(1f, 1f, 1f, alpha), new Color(0f, 0f, 0f, alpha), Mathf.Abs(jti.value)));
                    else if (jti.value > 0)
                        dPM.unit.SetColor(Color.Lerp(new Color(1f, 1f, 1f, alpha), new Color(0f, 1f, 0f, alpha), jti.value));
                    else
                        dPM.unit.SetColor(new Color(1f, 1f, 1f, alpha));
                }
            }
        }
    }
}
