/*
 * A selectable list row that shows three text columns and keeps a separate file name string.
 * Create instantiates the prefab and passes the name to the base Set. OnUpdate re-divides the
 * column widths only when the row's size changes. Using the key-select path acts like a click.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_GameFileSelectFrame : UI_SelectFrame
{
    public Text fileNameText;
    public Text gameNameText;
    public Text authorNameText;

    public GameFileInfo gfi = null;
    public float totalDays = 0f;

    private RectTransform rt;
    private Vector2 size;
    private string fileName;

    public static UI_GameFileSelectFrame Create( string name, Transform parent )
    {
        UI_GameFileSelectFrame uI_GameFileSelectFrame = OBJ.CreateUI("UI/Game/GameFileSelectFrame", parent).GetComponent<UI_GameFileSelectFrame>();
        uI_GameFileSelectFrame.Set(name);
        return uI_GameFileSelectFrame;
    }

    public override void OnAwake()
    {
        base.OnAwake();
        rt = GetComponent<RectTransform>();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        if (size != rt.sizeDelta)
        {
            size = rt.sizeDelta;
            // The widths are derived from the row width. For example, a width of 600, fileNameText
            // at x 10 and authorNameText at x 400 give 600 - 10 + 400 = 990, and each column gets
            // 990 × 0.33 ≈ 327.
            size.x = size.x - fileNameText.rectTransform.anchoredPosition.x + authorNameText.rectTransform.anchoredPosition.x;
            fileNameText.rectTransform.sizeDelta    = new Vector2(size.x * 0.33f, fileNameText.rectTransform.sizeDelta.y);
            gameNameText.rectTransform.sizeDelta    = new Vector2(size.x * 0.33f, gameNameText.rectTransform.sizeDelta.y);
            authorNameText.rectTransform.sizeDelta  = new Vector2(size.x * 0.33f, authorNameText.rectTransform.sizeDelta.y);
            // This restores the raw sizeDelta so the next frame's comparison matches. Keeping the
            // adjusted width instead would make the check differ and recompute on every frame.
            size = rt.sizeDelta;
        }
    }

    public string GetGameDifficulty()
    {
        // obj comes from the base frame. Any value that isn't a GameInfoData gives null.
        if (obj is GameInfoData)
        {
            GameInfoData gid = (GameInfoData)obj;
            return gid.gd;
        }
        return null;
    }

    /// <summary>
    /// The sort label is shown in the file-name column, replacing its text.
    /// </summary>
    public void SetSortText ( string text )
    {
        fileNameText.text = text;
    }

    public void SetFileName ( string value )
    {
        fileName = value;
    }

    public string GetFileName()
    {
        return fileName;
    }

    public string GetAuthorName()
    {
        return authorNameText.text;
    }

    public string GetGameName()
    {
        return gameNameText.text;
    }

    public override void OnUseKeySelectNode(UI_Node n)
    {
        OnClick();
    }
}
