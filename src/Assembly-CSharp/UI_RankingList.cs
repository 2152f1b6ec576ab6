/*
 * RankingList carries a ranking query and its result. GetRankingList sends it as a "[GRL]" JsonTI,
 * which requests loadCount entries (17 by default) for a game ID. UI_RankingList shows a result as
 * one row per ClearanceInfo, followed by summary rows for average deaths, average time and the
 * player's rank. In select mode, rows whose entries have urec can be toggled into a list that the
 * select button passes to E_OnSelect before the panel closes. Create calls OpenSelect before Set
 * so that rows built during Set already know about select mode.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class RankingList
{
    public int startIndex;
    public int length;
    /// <summary>
    /// Result entries, one per row in UI_RankingList.
    /// </summary>
    public ClearanceInfo[] cis;
    public int count;
    /// <summary>
    /// A value of zero or less means the player has no rank. The panel then shows only the total
    /// count.
    /// </summary>
    public int playerRanking;
    public int deathAVG;
    public float timeAVG;
    public GameInfoData gid;

    /// <summary>
    /// 获取排名
    /// </summary>
    /// <param name="id"></param>
    /// <param name="callback"></param>
    /// <param name="loadCount"></param>
    public static void GetRankingList(string id, ClientControl.D_Callback_JTI callback, int loadCount = 17)
    {
        JsonTI jti = new JsonTI();

        jti.type = "[GRL]";
        jti.rl = new RankingList();
        jti.rl.length = loadCount;
        jti.content = id;
        jti.userInfo = User.GetUserInfo();

        ClientControl.Send(jti, callback);
    }

    public static void GetRankingList(GameInfo gi, ClientControl.D_Callback_JTI callback, int loadCount = 17)
    {
        // If any part is missing, nothing is sent and the callback is never called.
        if (gi == null || gi.gid == null || gi.gad == null)
        {
            return;
        }

        GameInfoData gid = gi.gid;

        if (gid == null)
        {
            return;
        }

        JsonTI jti = new JsonTI();

        jti.type = "[GRL]";
        jti.rl = new RankingList();
        jti.rl.length = loadCount;
        jti.content = gid.id;
        jti.gid = gid;

        // When gad.rr is set, the label "R" is added to the request.
        if (gi.gad.rr)
        {
            jti.label = "R";
        }

        jti.userInfo = User.GetUserInfo();

        ClientControl.Send(jti, callback);
    }
}

public class UI_RankingList : MonoBehaviour
{
    public Text labelText;//标题
    public RectTransform gridRt;
    public Button closeButton;
    public Button selectButton;

    public event Data.D_Void E_OnClose;

    public delegate void D_OnSelect(List<UI_RankingListInfo> list);

    public event D_OnSelect E_OnSelect;

    bool isOpenSelect;

    public UI_RankingListInfo Add(ClearanceInfo ci)
    {
        UI_RankingListInfo rli = UI_RankingListInfo.Create(gridRt);

        // In select mode, rows with urec are wired to the selection handler. All other rows are
        // greyed and ignore clicks.
        if(isOpenSelect)
        {
            if(ci.urec)
            {
                rli.De_OnSelect += OnSelectRankingListInfo;
            }
            else
            {
                rli.SetButtonActive(false);
            }
        }

        // The row is wired before Set(ci), so a selectable row already has De_OnSelect and is not
        // given a medal colour.
        rli.Set(ci);

        rli.Set(this);

        return rli;
    }

    List<UI_RankingListInfo> selectRLIList;
    /// <summary>
    /// The list is created on first use, so OnSelect can pass an empty list when nothing was
    /// picked.
    /// </summary>
    List<UI_RankingListInfo> SelectRLIList
    {
        get
        {
            if (selectRLIList == null)
            {
                selectRLIList = new List<UI_RankingListInfo>();
            }
            return selectRLIList;
        }
    }

    /// <summary>
    /// The list follows each row's toggle: a row is added when selected and removed when
    /// deselected.
    /// </summary>
    void OnSelectRankingListInfo(UI_RankingListInfo rli)
    {
        if (rli.isSelect)
        {
            SelectRLIList.Add(rli);
        }
        else
        {
            SelectRLIList.Remove(rli);
        }
    }

    public UI_RankingListInfo Add(string text)
    {
        UI_RankingListInfo rli = UI_RankingListInfo.Create(gridRt);

        rli.SetText(text);

        return rli;
    }

    void Start()
    {
        // Plays a scale tween over 0.5 and adds a common background panel.
        XTween.CreateUIScale(gameObject, 0.5f);
        UI_Panel.Create(transform, UI_Panel.PanelMode.Common);
        closeButton.onClick.AddListener(OnClose);
        selectButton.onClick.AddListener(OnSelect);
    }

    public void Close()
    {
        OnClose();
    }

    void OnClose()
    {
        // Unity destroys the object at the end of the frame, so E_OnClose handlers still run while
        // the panel exists.
        Destroy(gameObject);

        if (E_OnClose != null)
        {
            E_OnClose();
        }
    }

    void OnSelect()
    {
        // Listeners get the selected rows first. The panel then closes.
        if (E_OnSelect != null)
        {
            E_OnSelect(SelectRLIList);
        }

        OnClose();
    }

    void Callback(JsonTI jti)
    {
        Set(jti.rl);
    }

    RankingList rl;

    public RankingList GetRankingList()
    {
        return rl;
    }

    /// <summary>
    /// A null result leaves the panel empty and keeps the previous rl.
    /// </summary>
    void Set(RankingList rl)
    {
        if (rl == null)
        {
            return;
        }

        this.rl = rl;

        if (rl.cis != null && rl.cis.Length > 0)
        {
            // With 1 to 7 entries, the grid is centred and the panel narrowed to a width of 250.
            if (rl.cis.Length <= 7)
            {
                gridRt.GetComponent<GridLayoutGroup>().childAlignment = TextAnchor.UpperCenter;
                GetComponent<RectTransform>().sizeDelta = new Vector2(250f, GetComponent<RectTransform>().sizeDelta.y);
            }

            for (int i = 0; i < rl.cis.Length; i++)
            {
                Add(rl.cis[i]);
            }
        }

        // The summary rows are added even when there are no entries.
        Add("平均死亡 - " + rl.deathAVG);

        Add("平均时间 - " + rl.timeAVG);

        // For example, a rank of 5 among 120 entries shows "你的排名 - 5/120".
        if (rl.playerRanking > 0)
        {
            Add("你的排名 - " + rl.playerRanking + "/" + rl.count);
        }
        else
        {
            Add("排行人数 - " + rl.count);
        }

        // The title changes only when gid is present and is not default info.
        if(rl.gid != null && rl.gid.IsDefInfo() == false)
        {
            labelText.text = rl.gid.name + " - " + rl.gid.author;
        }
    }

    public static UI_RankingList Create(Transform parent, RankingList rl, bool isOpenSelect = false)
    {
        UI_RankingList gsm = OBJ.CreateUI("UI/Game/UI_RankingList", parent).GetComponent<UI_RankingList>();

        if(isOpenSelect)
        {
            gsm.OpenSelect();
        }

        gsm.Set(rl);
        return gsm;
    }

    /// <summary>
    /// Moves the select button 40 to the left and the close button 40 to the right, then relabels
    /// them. A second call moves them again.
    /// </summary>
    public void OpenSelect(int count = -1)
    {
        selectButton.GetComponent<RectTransform>().anchoredPosition += new Vector2(-40, 0);
        selectButton.gameObject.SetActive(true);
        selectButton.GetComponentInChildren<Text>().text = "选择";
        closeButton.GetComponent<RectTransform>().anchoredPosition += new Vector2(40, 0);
        closeButton.GetComponentInChildren<Text>().text = "取消";
        isOpenSelect = true;
    }

    public void CloseSelect()
    {

    }
}
