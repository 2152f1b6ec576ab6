/*
 * Opens a list window titled with the user's name and asks the server for that user's followed
 * users or fans. It fills the select panel with one entry for each returned InfoData. Choosing an
 * entry opens that entry's user panel, and an entry that carries game data also shows the game's
 * name.
 */
using UnityEngine;
using UnityEngine.UI;

// 信息列表面板：从服务器获取用户的关注列表或粉丝列表，点击打开该用户的面板
// 协议：[UIL](content=用户ID, label=LoadType名字)，回复 jti.ids
public class UI_InfoListPanel : MonoBehaviour
{
    public enum LoadType
    {
        LikeUser, // 关注的用户
        Fans      // 粉丝
    }

    // 一条消息(用户、分享的关卡)
    public class InfoData
    {
        public UserInfo userInfo;
        public GameInfoData gid;
    }

    public Text labelText;
    public UI_SelectPanel sp;
    public Button closeButton;

    void Awake()
    {
        closeButton.onClick.AddListener(Close);
        sp.E_OnSelect += OnSelect;
    }

    public static UI_InfoListPanel Create(LoadType type, UserInfo ui)
    {
        UI_InfoListPanel ilp = OBJ.CreateUI("UI/UI_InfoListPanel", null).GetComponent<UI_InfoListPanel>();
        ilp.labelText.text = (type == LoadType.LikeUser ? "关注 - " : "粉丝 - ") + ui.name;
        // The request is sent as soon as the panel exists, with the load type's enum name as the
        // label.
        ClientControl.Send(new JsonTI() { type = "[UIL]", content = ui.id, label = type.ToString() }, ilp.OnLoadEnd);
        return ilp;
    }

    private void OnLoadEnd(JsonTI jti)
    {
        // A panel destroyed before the reply compares equal to null in Unity, so the reply is
        // dropped.
        if (this == null)
        {
            return;
        }
        if (jti.IsError())
        {
            // Errors are appended to the title in red instead of being listed as entries.
            labelText.text += "\n<color=red>" + jti.GetErrorText() + "</color>";
            return;
        }
        if (jti.ids == null)
        {
            return;
        }
        for (int i = 0; i < jti.ids.Length; i++)
        {
            InfoData id = jti.ids[i];
            if (id == null)
            {
                continue;
            }
            // Example: user A with game data named G is listed as "A - [G]"; a null entry is
            // skipped.
            string name = id.userInfo != null ? id.userInfo.name : string.Empty;
            if (id.gid != null)
            {
                name += " - [" + id.gid.name + "]";
            }
            sp.Add(name, id);
        }
    }

    private void OnSelect(UI_SelectFrame sf)
    {
        // Entries whose object is not InfoData do nothing, and neither do entries without user
        // info.
        if (sf == null || !(sf.obj is InfoData))
        {
            return;
        }
        InfoData id = (InfoData)sf.obj;
        if (id.userInfo != null)
        {
            UI_UserPanel_New.Creator(id.userInfo);
        }
    }

    public void Close()
    {
        Destroy(gameObject);
    }
}
