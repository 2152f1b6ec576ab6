/*
 * End-of-level panel offering return, retry, next level and rating. It forces a game pause while
 * enabled and resumes the game on disable. SetMinShowTime can lock all four buttons for a while,
 * and Update counts that time down. The next level is resolved through GameData and downloaded
 * first when its file is missing and a game ID is known. It is then loaded as a world level.
 * Return picks the editor, the game world or quitting according to how the game was loaded.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_WinPanel : MonoBehaviour
{
    public Text labelText;
    public Text contentText;
    public GridLayoutGroup grid;
    public Button returnButton;
    public Button nextButton;
    public Button evaluateButton;
    public Button reButton;

    /// <summary>
    /// Seconds left before the buttons become usable; zero or less means unlocked.
    /// </summary>
    private float minShowTime = 0;

    private bool isLike;
    private bool isDisLike;
    private GameData.NextGameInfo ngi;
    private UI_ServerDownPanel sdp;

    private void Start()
    {
        returnButton.onClick.AddListener(Return);
        nextButton.onClick.AddListener(NextLevel);
        reButton.onClick.AddListener(ReLevel);
        evaluateButton.onClick.AddListener(OnClickEvaluateButton);

        SetEvaluateButton();

        // Next is hidden when there is no next game or when level return info is set; otherwise it
        // also takes navigation focus.
        if (GameData.GetInstance().GetNextGameInfo(false) == null || GameWorld.levelReturnInfo != null)
        {
            nextButton.gameObject.SetActive(false);
        }
        else
        {
            nextButton.gameObject.SetActive(true);

            UI_NodeManager nm = GetComponent<UI_NodeManager>();
            if (nm)
            {
                nm.SetCurrentNode(nextButton.GetComponent<UI_Node>());
            }
        }
    }

    private void Update()
    {
        if (minShowTime > 0)
        {
            // Unscaled time is used so the countdown does not depend on Time.timeScale.
            minShowTime -= Time.unscaledDeltaTime;
            if (minShowTime <= 0)
            {
                SetMinShowTime(0);
            }
        }
    }

    public void SetMinShowTime(float time)
    {
        minShowTime = time;
        if (minShowTime <= 0)
        {
            returnButton.interactable = true;
            reButton.interactable = true;
            evaluateButton.interactable = true;
            nextButton.interactable = true;
        }
        else
        {
            returnButton.interactable = false;
            reButton.interactable = false;
            evaluateButton.interactable = false;
            nextButton.interactable = false;
        }
    }

    void OnEnable()
    {
        Game.Pause_Force();

        // 动画
        XTween.CreateUIScale(gameObject, 0.5f);
    }

    void OnDisable()
    {
        Game.Recovery();
    }

    public static UI_WinPanel Create()
    {
        return OBJ.CreateUI("UI/Game/UI_WinPanel").GetComponent<UI_WinPanel>();
    }

    private void SetEvaluateButton()
    {
        evaluateButton.gameObject.SetActive(false);
        // Rating is offered only to a logged-in user, for a game that is not a Belvanex path and
        // has server info. That server info's like and dislike state seeds the colours in the
        // rating dialog.
        if (GameData.GetInstance().gid.IsBelvanexPath == false && User.GetUserInfo() != null)
        {
            ServerGameInfo sgi = GameData.GetInstance().GetServerGameInfo();
            if (sgi != null)
            {
                evaluateButton.gameObject.SetActive(true);
                isLike = sgi.isLike;
                isDisLike = sgi.isDisLike;
            }
        }        
    }

    private void OnClickEvaluateButton()
    {
        UI_SelectBoxPanel sbp = UI_SelectBoxPanel.Create("评价关卡");
        sbp.E_OnSelect += OnClickEvaluateButtonEnd;
        // Like is added first and dislike second, so their indices 0 and 1 are what
        // OnClickEvaluateButtonEnd checks.
        UI_SelectBox sb = sbp.Add("赞");
        if (isLike)
        {
            sb.SetTextColor(Color.blue);
        }
        else
        {
            sb.SetTextColor(Color.black);
        }

        sb = sbp.Add("踩");
        if (isDisLike)
        {
            sb.SetTextColor(Color.red);
        }
        else
        {
            sb.SetTextColor(Color.black);
        }

        // Cancel closes the select panel without calling OnClickEvaluateButtonEnd, so nothing is
        // sent.
        sbp.AddCanacel();
    }

    private void OnClickEvaluateButtonEnd(UI_SelectBox sb)
    {
        JsonTI jt = new JsonTI();
        if (sb.index == 0)
        {
            jt.type = "<Like>";
            // The local flag is toggled so that reopening the dialog colours the choice to match.
            isLike = !isLike;
        }
        else if (sb.index == 1)
        {
            jt.type = "<DisLike>";
            isDisLike = !isDisLike;
        }
        jt.label = GameData.GetInstance().gid.id;
        jt.content = User.GetUserInfo().id;

        ClientControl.Send(jt);
    }

    public void SetContent(string content)
    {

    }

    public UI_WinInfoFrame AddInfo(string content)
    {
        UI_WinInfoFrame wif = UI_WinInfoFrame.Create(grid.transform);
        wif.SetContent(content);
        return wif;
    }

    public void ReLevel()
    {
        UI_Confirmed.Create("再次挑战？", "确定要再次挑战吗？", ReLevel_);
    }

    private void ReLevel_()
    {
        Game.Restart();
    }

    public void NextLevel()
    {
        // Fetched on the first click and then reused, including when NextLevel runs again after a
        // download.
        if (ngi == null)
        {
            ngi = GameData.GetInstance().GetNextGameInfo(true);
        }
        
        if (ngi != null)
        {
            Debug.Log(ngi.gamePath);
            GameData gd = GameEditor.GameFileToGameData(ngi.gamePath);

            if (gd == null && ngi.gameID != null)
            {
                string gameName = ngi.gameID;
                // The ID is cleared before downloading, so the call from OnDownEnd takes the load
                // path instead of downloading again.
                ngi.gameID = null;
                sdp = UI_ServerDownPanel.Create(gameName, ngi.gamePath, OnDownEnd);
            }
            else
            {
                GameWorld.SaveClearanceData(GameData.GetInstance(), ngi);

                GameData.SetInstance_NextGame(gd);
                // The flag is read before the scene load and written back after it, together with
                // the World load mode, so the value from before the load is the one kept.
                bool unUseWroldItem = Game.gli.unUseWroldItem;
                Debug.LogError(unUseWroldItem);
                Scene.LoadGameScene();
                Game.gli.loadMode = GameLoadInfo.GameLoadMode.World;
                Game.gli.unUseWroldItem = unUseWroldItem;
            }
        }
    }

    private void OnDownEnd(UI_ServerDownPanel sdp_)
    {
        // The download panel is closed before retrying, and NextLevel then reads the downloaded
        // file.
        if (sdp != null)
        {
            sdp.Close();
        }
        NextLevel();
    }

    public void Return()
    {
        if (Game.gli.loadMode == GameLoadInfo.GameLoadMode.Test)
        {
            // A level under test returns to the editor at the current level and camera position.
            GameEditor.useLevelId = LevelManager.CurrentLevel.ld.id;
            GameEditor.usePos = Camera.main.transform.position;
            Scene.LoadScene("GameEditor_");
        }
        else if (GameWorld.gameWorldData != null && GameWorld.gameWorldData != GameData.GetInstance())
        {
            GameWorld.SaveClearanceData(GameData.GetInstance(), ngi);
            GameWorld.ToGameWorld();
        }
        else
        {
            Game.Quit();
        }
    }
}
