/*
 * One row of a ranking panel. Set(ClearanceInfo) fills in the rank, name and a time with three
 * decimals, and SetText turns the row into a plain blue summary line. Clicks work in one of three
 * ways: a disabled row ignores them, a row wired with De_OnSelect toggles its highlight and
 * reports it, and any other row opens a menu to view the user or delete the entry. Deleting asks
 * for confirmation, sends a "<DRLI>" request with the entry and the game ID, and then shows the
 * result in an info box.
 */
using UnityEngine;
using UnityEngine.UI;


public class UI_RankingListInfo : MonoBehaviour
{

    public Text rankingText;
    public Text nameText;
    public Text timeText;

    Image bottomImage;
    Button button;

    UI_RankingList rl;

    void Awake()
    {
        // The Image and Button come from this row's own GameObject. A row without a Button never
        // reacts to clicks.
        bottomImage = GetComponent<Image>();

        button = GetComponent<Button>();

        if (button != null)
        {
            button.onClick.AddListener(OnClick);
        }
    }

    public delegate void D_OnSelect(UI_RankingListInfo rli);

    /// <summary>
    /// Set by UI_RankingList in select mode. Whether it is null decides how OnClick and Set behave.
    /// </summary>
    public D_OnSelect De_OnSelect;

    public bool isSelect = false;

    void OnClick()
    {
        // Rows greyed out by SetButtonActive ignore every click.
        if (closeClick)
        {
            return;
        }

        if (De_OnSelect != null)
        {
            // The highlight changes to a translucent blue or back to white before the owner is
            // told, so the owner sees the new isSelect value.
            isSelect = !isSelect;

            if (isSelect)
            {
                bottomImage.color = new Color(0, 0.4f, 1, 0.5f);
            }
            else
            {
                bottomImage.color = Color.white;
            }

            De_OnSelect(this);
        }
        else
        {
            if (ci != null)
            {
                // The menu is offered only when the entry has a non-empty user ID.
                if (ci.u != null && ci.u.Length > 0)
                {
                    UI_SelectBoxPanel sbp = UI_SelectBoxPanel.Create("用户信息");

                    sbp.Add("查看信息");

                    if (ci != null && rl != null)
                    {
                        // Delete is offered to users whose CanDeleteRL returns true, or to the
                        // user named as the game's owner in gid.user.
                        if (User.GetUserInfo() != null && User.GetUserInfo().CanDeleteRL())
                        {
                            sbp.Add("删除");
                            Debug.Log(ci.u);
                        }
                        else if (rl.GetRankingList() != null &&
                            rl.GetRankingList().gid != null &&
                            rl.GetRankingList().gid.user == User.GetUserID())
                        {
                            sbp.Add("删除");
                            Debug.Log(ci.u);
                        }
                    }

                    sbp.AddCanacel();

                    sbp.E_OnSelect += OnSelectBoxEnd;
                }
            }
        }
    }

    void OnSelectBoxEnd(UI_SelectBox sb)
    {
        // The choice is found by comparing the button text, so these strings must match the labels
        // added in OnClick.
        if (sb.GetText() == "删除")
        {
            UI_Confirmed.Create("确定这么做吗", "你确定要删除这个排名吗", OnDeleteRankingListInfo);
        }
        else if (sb.GetText() == "查看信息")
        {
            UI_UserPanel_New.Creator(ci.u);
        }
    }

    void OnDeleteRankingListInfo()
    {
        // Nothing is sent unless the entry, its panel, the panel's result and that result's gid
        // are all present.
        if (ci == null || rl == null || rl.GetRankingList() == null || rl.GetRankingList().gid == null)
        {
            return;
        }

        ClientControl.Send(new JsonTI() { type = "<DRLI>", ci = ci, content = rl.GetRankingList().gid.id }, OnDeleteRankingListInfoEnd);
    }

    void OnDeleteRankingListInfoEnd(JsonTI jti)
    {
        //删除失败
        if (jti.IsError())
        {
            UI_InfoBox.Create("删除失败", "删除失败\n\n" + jti.GetErrorText());
        }
        else
        {
            // The row itself is left in place after a successful delete.
            UI_InfoBox.Create("删除成功", "删除成功\n重新载入后刷新");
        }
    }

    /// <summary>
    /// 创建排名条目
    /// </summary>
    /// <returns></returns>
    public static UI_RankingListInfo Create(Transform parent)
    {

        return OBJ.CreateUI("UI/Game/UI_RankingListInfo", parent).GetComponent<UI_RankingListInfo>();
    }

    public void Set(UI_RankingList rl)
    {
        this.rl = rl;
    }

    /// <summary>
    /// 排名信息
    /// </summary>
    ClearanceInfo ci;

    /// <summary>
    /// 设置信息
    /// </summary>
    /// <param name="ci"></param>
    public void Set(ClearanceInfo ci)
    {
        this.ci = ci;

        if (ci != null)
        {
            // Medal colours apply only to plain rows: gold for rank 1, silver for rank 2 and a
            // bronze tone for rank 3.
            if (De_OnSelect == null && closeClick == false)
            {
                if (ci.r == 1)
                {
                    bottomImage.color = new Color(255 / 255f, 215 / 255f, 0 / 255f);
                }
                else if (ci.r == 2)
                {
                    bottomImage.color = new Color(192 / 255.0f, 192 / 255.0f, 192 / 255.0f);
                }
                else if (ci.r == 3)
                {
                    bottomImage.color = new Color(191 / 255f, 171 / 255f, 111 / 255f);
                }
            }

            SetNameText(ci.n);
            SetRankingText(ci.r.ToString());
            // "f3" keeps three decimals, so 12.3456 is shown as "12.346".
            SetTimeText(ci.t.ToString("f3"));
        }



    }

    public void SetText(string text)
    {
        // A summary row has empty rank and time cells, and its name cell holds left-aligned blue
        // text that may run past its bounds.
        SetRankingText(string.Empty);
        SetTimeText(string.Empty);
        SetNameText(text);

        nameText.alignment = TextAnchor.MiddleLeft;
        nameText.horizontalOverflow = HorizontalWrapMode.Overflow;
        nameText.color = Color.blue;
    }

    /// <summary>
    /// 设置排名，如1
    /// </summary>
    /// <param name="text"></param>
    public void SetRankingText(string text)
    {
        rankingText.text = text;
    }

    /// <summary>
    /// 设置名字
    /// </summary>
    /// <param name="text"></param>
    public void SetNameText(string text)
    {
        nameText.text = text;
    }

    /// <summary>
    /// 设置时间
    /// </summary>
    /// <param name="text"></param>
    public void SetTimeText(string text)
    {
        timeText.text = text;
    }

    /// <summary>
    /// 获取条目的用户ID
    /// </summary>
    /// <returns></returns>
    public string GetUserID()
    {
        if (ci != null)
        {
            // Returns null when the row holds no entry, for example a summary row.
            return ci.u;
        }
        return null;
    }

    private bool closeClick = false;

    public void SetButtonActive(bool be)
    {
        // The row background becomes a faint grey and all text becomes translucent black.
        Color c = new Color(0.25f, 0.25f, 0.25f, 0.1f);
        Color a = new Color(0f, 0f, 0f, 0.25f);

        bottomImage.color = c;
        nameText.color = a;
        rankingText.color = a;
        timeText.color = a;

        closeClick = true;
    }
}
