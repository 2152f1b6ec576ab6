/*
 * Builds JsonTI requests about level tags and hands them to ClientControl.Send, where the type
 * string picks the server operation and the level id goes in content. The string overload of
 * SetLevelTag sends nothing itself: it opens the LevelTag picker. LevelTag stores the id and shows
 * a multi-select panel of the default tags plus a custom entry. Both choosing boxes and typing
 * custom text end in the array overload of SetLevelTag, which attaches the current user's info and
 * sends with no reply callback.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

/// <summary>
/// 服务器数据
/// </summary>
public class ServerData
{
    public ServerData() { }

    /// <summary>
    /// 设置关卡标签
    /// </summary>
    public static void SetLevelTag(string id, string defInput = null) {
        // Only opens the picker; the request is sent later from LevelTag's callbacks through the
        // array overload.
        LevelTag lt = new LevelTag();
        lt.SetTag(id, defInput);
    }

    /// <summary>
    /// 设置关卡标签
    /// </summary>
    public static void SetLevelTag(string id,string[] tags) {
        JsonTI jsonTI = new JsonTI();
        jsonTI.type = "<TAG>";
        jsonTI.content = id;
        jsonTI.userInfo = User.GetUserInfo();
        jsonTI.contents = tags;
        // No callback is passed, so nothing here handles the server's reply.
        ClientControl.Send(jsonTI);
    }

    /// <summary>
    /// 获取关卡标签
    /// </summary>
    public static void GetLevelTag(string id, ClientControl.D_Callback_JTI callback) {
        JsonTI jsonTI = new JsonTI();
        jsonTI.type = "[LT]";
        jsonTI.content = id;
        ClientControl.Send(jsonTI, callback);
    }

    /// <summary>
    /// 添加关卡标签
    /// </summary>
    public static void AddLevelTag(string id, string[] tags, ClientControl.D_Callback_JTI callback) {
        JsonTI jsonTI = new JsonTI();
        jsonTI.type = "<ALT>";
        jsonTI.contents = tags;
        jsonTI.content = id;
        jsonTI.userInfo = User.GetUserInfo();
        ClientControl.Send(jsonTI, callback);
    }

    /// <summary>
    /// 删除关卡标签
    /// </summary>
    public static void RemoveLevelTag(string id, string[] tags, ClientControl.D_Callback_JTI callback) {
        JsonTI jsonTI = new JsonTI();
        jsonTI.type = "<DLT>";
        jsonTI.contents = tags;
        jsonTI.content = id;
        jsonTI.userInfo = User.GetUserInfo();
        ClientControl.Send(jsonTI, callback);
    }

    /// <summary>
    /// 设置标签
    /// </summary>
    public class LevelTag {
        private string id;
        private UI_SelectBoxPanel sbp = null;

        /// <summary>
        /// Text prefilled in the custom input box; SetTag replaces it when given a non-null
        /// argument.
        /// </summary>
        private string defInput = "X真帅,X好棒,X好强哇";

        /// <summary>
        /// 默认关卡标签
        /// </summary>
        [JsonIgnore]
        public static string[] defLevelTags = new string[] {
            "跳刺",
            "坑向",
            "Boss战",
            "追逐战",
            "耐久",
            "特殊玩法",
            "长流程"
        };

        public LevelTag() { }

        //自定义输入
        private void OnSelectCustom() {
            // The selection panel is closed first so only the text input box stays open.
            if (sbp != null)
                sbp.Close();
            UI_TextInputBox.Create(OnIpuntTagsEnd, "输入标签", defInput, InputField.ContentType.Standard);
        }

        private void OnIpuntTagsEnd(string str) {
            if (str == null)
                return;
            // Full-width commas and spaces both become separators, e.g. "a，b c" turns into "a,b,c"
            // and splits into three tags; repeated separators leave empty entries.
            str = str.Replace("，", ",");
            str = str.Replace(" ", ",");
            string[] strs = str.Split(new char[] {','});
            if (strs == null || strs.Length <= 0) {
                strs = new string[] {str };
            }
            SetLevelTag(id, strs);
        }

        //选择
        private void OnSelectTags(UI_SelectBox[] sb) {
            // Nothing is sent when no box was selected.
            if (sb == null || sb.Length <= 0)
                return;
            string[] strs = new string[sb.Length];
            for (int i = 0; i < sb.Length; i++) {
                // Each tag is the display text of a selected box, so default tags are sent exactly
                // as listed in defLevelTags.
                strs[i] = sb[i].GetText();
            }
            SetLevelTag(id, strs);
        }

        public void SetTag(string id,string defInput) {
            this.id = id;
            if (defInput != null)
                this.defInput = defInput;
            sbp = UI_SelectBoxPanel.Create("设置标签");
            sbp.AddArray(defLevelTags);
            // Multi-selection results arrive in OnSelectTags, while the custom entry added next
            // has its own callback that switches to text input.
            sbp.E_OnSelect_Array += OnSelectTags;
            UI_SelectBox sb = sbp.Add("自定义");
            sb.SetCallback(OnSelectCustom);
            sbp.OpenMultiple();
            sbp.AddCanacel();
        }
    }
}
