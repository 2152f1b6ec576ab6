/*
 * Fills a game card from local GameInfo data or from server replies, and raises E_OnSelect when
 * its button is clicked. Set(GameInfoData) clears the extended data and the attribute data and
 * shows the loading text. Later Set calls and the server callbacks (from LoadServerInfo and
 * LoadServerGameFileInfo) must therefore come after it. The three private data fields are what the
 * select button packs into a new GameInfo when autoCreateGameInfo is on.
 */
using UnityEngine;
using UnityEngine.UI;

// 游戏信息盒：显示一个游戏的图标、名字、作者、描述和服务器上的信息，点击开始游戏
public class UI_GameInfoBox : MonoBehaviour
{
    public delegate void D_OnSelect(UI_GameInfoBox gib);
    public event D_OnSelect E_OnSelect;

    public Image iconImage;
    public Text nameText;
    public Text authorText;
    public Text describeText;
    public Text serverInfoText;
    public Button selectButton;

    public GameInfo gi;
    // 选择时用当前显示的数据创建游戏信息
    public bool autoCreateGameInfo;

    private GameInfoData gid;
    private ExtendedGameInfoData egid;
    private GameAttributeData gad;

    void Awake()
    {
        selectButton.onClick.AddListener(OnClickSelectButton);
    }

    public static UI_GameInfoBox Create(Transform parent)
    {
        return OBJ.CreateUI("UI/UI_GameInfoBox", parent).GetComponent<UI_GameInfoBox>();
    }

    public void Set(GameInfo gi)
    {
        this.gi = gi;
        Set(gi.gid);
        Set(gi.egid);
        // Set(gid) wipes egid and gad, so gad is assigned only after both Set calls. The icon from
        // gi.icon then overrides the one taken from the extended data, but only when it is not
        // null.
        gad = gi.gad;
        if (gi.icon != null)
        {
            iconImage.sprite = gi.icon;
        }
    }

    public void Set(GameInfoData gid)
    {
        this.gid = gid;
        // A null gid blanks the name and author instead of failing.
        nameText.text = gid != null ? gid.name : string.Empty;
        authorText.text = gid != null ? gid.author : string.Empty;
        // 换了游戏，之前的详细信息作废
        egid = null;
        gad = null;
        describeText.text = "获取信息中...";
    }

    public void Set(ExtendedGameInfoData egid)
    {
        this.egid = egid;
        // With null extended data the loading text is replaced by an empty description, and the
        // icon stays as it was.
        if (egid == null)
        {
            describeText.text = string.Empty;
            return;
        }
        describeText.text = egid.describe;
        iconImage.sprite = egid.GetIconSprite();
    }

    public void Set(ServerGameInfo sgi)
    {
        if (sgi == null)
        {
            serverInfoText.text = string.Empty;
            return;
        }
        serverInfoText.text = "下载次数：" + sgi.downloadTimes
            + "\n通关次数：" + sgi.clearanceTimes
            + "\n点赞：" + sgi.GetLike()
            + "\n通关率：" + sgi.GetCRText();
    }

    // 从服务器获取游戏的下载、通关等信息
    public void LoadServerInfo(string id)
    {
        JsonTI jti = new JsonTI() { type = "[SGI]", content = id };
        if (User.GetUserInfo() != null)
        {
            jti.userID = User.GetUserInfo().id;
        }
        ClientControl.Send(jti, OnLoadServerInfoEnd);
    }

    private void OnLoadServerInfoEnd(JsonTI jti)
    {
        // Unity treats a destroyed component as equal to null, so a reply that arrives after the
        // box was destroyed is dropped.
        if (this == null)
        {
            return;
        }
        Set(jti.sgi);
    }

    // 从服务器获取游戏档案(描述、属性)
    public void LoadServerGameFileInfo(string path)
    {
        ClientControl.Send("[GGF]", path, OnLoadServerGameFileInfoEnd);
    }

    private void OnLoadServerGameFileInfoEnd(JsonTI jti)
    {
        if (this == null)
        {
            return;
        }
        if (jti == null || jti.gfi == null)
        {
            describeText.text = "无法从服务器上获取关卡文件";
            return;
        }
        // Set(egid) updates the description and icon. gad is stored without being shown, and the
        // server stats go to serverInfoText.
        Set(jti.gfi.GetData<ExtendedGameInfoData>(jti.gfi.egidJson));
        gad = jti.gfi.GetData<GameAttributeData>(jti.gfi.gadJson);
        Set(jti.gfi.sgi);
    }

    private void OnClickSelectButton()
    {
        // Each click rebuilds gi from the currently shown data, replacing any GameInfo passed to
        // Set(GameInfo).
        if (autoCreateGameInfo)
        {
            gi = GameInfo.Create(gid, egid, gad);
        }
        // The event fires only when there is a GameInfo and at least one subscriber.
        if (gi != null && E_OnSelect != null)
        {
            E_OnSelect(this);
        }
    }
}
