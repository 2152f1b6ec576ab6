// The Unity player's part: the "MainMenu" scene's builder (its root objects, components and wiring).
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Builds the main menu scene under the canvas from Common(), which starts inactive and is
    /// switched on only at the end. The menu, game hall, LAN panel, skin panel and user panel get
    /// their child objects and fields set first. Components added under an inactive parent do not
    /// run Awake until it is activated, so each Awake, such as UI_Net's, already finds its fields
    /// assigned.
    /// </summary>
    static void MainMenu()
    {
        Transform canvas = Common();
        UI_MainMenu mm = Add<UI_MainMenu>(canvas, "MainMenu");
        mm.gameObject.tag = "UI_MainMenu";
        mm.gameObject.AddComponent<UI_NodeManager>();
        Transform m = mm.transform;
        Btn(m, "StartGame", "开始游戏", mm.OnClickStartGameButton);
        Btn(m, "World", "世界", mm.ToGameWorld);
        Btn(m, "CP", "自定义挑战", mm.OnClickCPButton);
        Btn(m, "GameEditor", "游戏编辑器", mm.OnClickGameEditor);
        Btn(m, "OnlineHall", "在线大厅", mm.OnClickGDPButton);
        Btn(m, "Net", "局域网", mm.OnClickNetButton);
        Btn(m, "Set", "设置", mm.OnClickSetButton);
        Btn(m, "Quit", "退出", mm.OnClickQuitButton);
        mm.verText = Label(m, "VerText", "");
        // The version label gets a Button component so it can be clicked, but no listener is
        // attached to it here.
        mm.verText.gameObject.AddComponent<Button>();
        mm.maskPanel = Add<Image>(m, "MaskPanel").gameObject;
        mm.steamBuyPanel = Add<Image>(m, "SteamBuyPanel").gameObject;
        Btn(mm.steamBuyPanel.transform, "SteamBuyButton", "", mm.OnClickSteamButton);
        // The buy panel is hidden only after its button has been created inside it.
        mm.steamBuyPanel.SetActive(false);

        UI_GameHall gh = Add<UI_GameHall>(canvas, "GameHall");
        // The game hall starts hidden and is reached through mm.gh. UI_Net opens it after a
        // successful host or join.
        gh.gameObject.SetActive(false);
        mm.gh = gh;
        gh.pip = Add<UI_PlayerInfoPanel>(gh.transform, "PlayerInfoPanel");
        gh.pip.playerText = Label(gh.pip.transform, "PlayerText", "");
        gh.pip.ipText = Label(gh.pip.transform, "IPText", "");
        gh.gie = Add<UI_GameInfo_External>(gh.transform, "GameInfo");
        gh.gie.gameObject.AddComponent<UI_NodeManager>();
        gh.gie.iconImage = Add<Image>(gh.gie.transform, "Icon");
        gh.gie.nameText = Label(gh.gie.transform, "NameText", "");
        gh.gie.describeText = Label(gh.gie.transform, "DescribeText", "");
        gh.selectGameButton = Btn(gh.gie.transform, "SelectGame", "选择游戏", gh.SelectGameFile);
        // Only the select button gets a UI_Node, which makes it a navigation target for the
        // UI_NodeManager on its GameInfo parent.
        gh.selectGameButton.gameObject.AddComponent<UI_Node>();
        gh.startGameButton = Btn(gh.gie.transform, "StartGame", "开始", gh.StartGame);
        gh.gameModeDD = Add<Dropdown>(gh.gie.transform, "GameMode");
        // The caption label is created as a child of the dropdown and then assigned as its caption
        // text.
        gh.gameModeDD.captionText = Label(gh.gameModeDD.transform, "Label", "");

        UI_Net net = Add<UI_Net>(canvas, "Net");
        net.gameObject.SetActive(false);
        mm.net = net;
        // The LAN panel's buttons are built without listeners because UI_Net.Awake adds them once
        // the canvas becomes active.
        net.hostButton = Btn(net.transform, "Host", "创建主机");
        net.searchButton = Btn(net.transform, "Search", "搜索主机");
        net.joinButton = Btn(net.transform, "Join", "加入");
        net.closeButton = Btn(net.transform, "Close", "关闭");
        net.ipInput = Add<InputField>(net.transform, "IP");
        net.sp = Add<UI_SelectPanel>(net.transform, "HostList");
        net.sp.grid = Add<GridLayoutGroup>(net.sp.transform, "Grid");
        net.infoText = Label(net.transform, "InfoText", "");

        // 皮肤: the current skin's widget on the menu, and the skin panel it opens (the widget moves into the panel)
        UI_Widget sw = Add<UI_Widget>(m, "SkinWidget");
        sw.images = new[] { Add<Image>(sw.transform, "Image") };
        UI_SkinPanel skp = Add<UI_SkinPanel>(canvas, "SkinPanel");
        skp.gameObject.SetActive(false);
        // The widget is created under the menu and handed to the skin panel, which keeps a
        // reference to it.
        skp.widget = sw;
        skp.grid = Add<GridLayoutGroup>(skp.transform, "Grid");
        skp.leftButton = Btn(skp.transform, "Left", "<");
        skp.rightButton = Btn(skp.transform, "Right", ">");
        // The panel's close button and the menu's Skin button both call OpenOrClose, so the same
        // method both opens and closes the panel.
        Btn(skp.transform, "Close", "关闭", skp.OpenOrClose);
        Btn(m, "Skin", "皮肤", skp.OpenOrClose);

        // 用户: the login button with the user's icon and name (logs in at start); its old info panel stays closed
        UI_UserPanel up = Add<UI_UserPanel>(m, "User");
        up.gameHall = gh;
        up.userButton = Btn(up.transform, "UserButton", "");
        up.iconImage = Add<Image>(up.userButton.transform, "Icon");
        // Btn always creates a child label named "Text", and this line picks it up. It is renamed
        // right after, so a later Find("Text") on this button returns null.
        up.nameText = up.userButton.transform.Find("Text").GetComponent<Text>();
        up.nameText.gameObject.name = "NameText";
        up.genuineText = Label(up.transform, "GenuineText", "正版");
        GameObject info = Add<Image>(up.transform, "InfoPanel").gameObject;
        // The info panel is hidden before its children are added, so none of its controls show at
        // start.
        info.SetActive(false);
        up.infoPanel = info;
        up.iconImage_I = Add<Image>(info.transform, "Icon");
        // The icon image becomes clickable by adding a Button to the image's own object.
        up.iconButton_I = up.iconImage_I.gameObject.AddComponent<Button>();
        up.nameIF = Add<InputField>(info.transform, "NameInput");
        up.returnButton = Btn(info.transform, "Return", "返回");
        up.saveButton = Btn(info.transform, "Save", "保存");
        up.quitButton = Btn(info.transform, "Quit", "退出登入");
        up.gameSelectButton = Btn(info.transform, "SelectGame", "选择我的游戏");
        up.openGameButton = Btn(info.transform, "OpenGame", "打开");
        up.deleteGameButton = Btn(info.transform, "DeleteGame", "删除");
        up.reGameDataButton = Btn(info.transform, "ReGameData", "重置数据");
        up.editGameButton = Btn(info.transform, "EditGame", "编辑");
        up.gameIconImage = Add<Image>(info.transform, "GameIcon");
        up.gameNameText = Label(info.transform, "GameName", "");

        // Activating the canvas last makes Awake run on every component built above, with all
        // fields already set.
        canvas.gameObject.SetActive(true);
    }
}
