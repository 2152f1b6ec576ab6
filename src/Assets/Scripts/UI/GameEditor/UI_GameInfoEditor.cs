/*
 * Edits the loaded game's descriptive info (name, author, description, max players, type,
 * difficulty, icon and star frames) directly in the GameData singleton. Start fills the type and
 * difficulty dropdowns from enum names, using an info attribute's Name where one exists, then
 * hooks listeners and calls Load. Load also runs after every game load through GameEditor's event.
 * A dropdown index equals the position in Enum.GetNames, and the name None is stored as null.
 * Field edits are written back immediately, while star frames are rebuilt on load and copied back
 * only when SaveStarData is called.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_GameInfoEditor : MonoBehaviour
{
    public Image iconImage;
    public RawImage miniMapImage;
    public InputField gameNameIF;
    public InputField authorNameIF;
    public InputField gameDescribeIF;
    public InputField maxPlayerNumberIF;
    public Dropdown gameTypeDropdown;
    public Dropdown gameDifficultyDropdown;

    public Transform starGrid;
    public Button useDefIconButton;
    public Button otherSettingsButton;

    public List<UI_StarFrame> sdList = new List<UI_StarFrame>();

    private void Awake()
    {

    }

    private void OnEnable()
    {
        GameEditor.E_OnLoadGameEnd += Load;
    }
    private void OnDisable()
    {
        GameEditor.E_OnLoadGameEnd -= Load;
    }

    /// <summary>
    /// Options are appended in Enum.GetNames order, so the dropdown index and the enum name
    /// position stay identical, which Load and the OnSetDropdown methods rely on. The caption is
    /// set to the first option because the dropdown text is not refreshed by adding options.
    /// </summary>
    private void Start()
    {
        string[] names = System.Enum.GetNames(typeof(GameFileFindInfo.GameType));
        for (int i = 0; i < names.Length; i++)
        {
            var ia = Tool.GetInfoAttribute(typeof(GameFileFindInfo.GameType), names[i]);
            Dropdown.OptionData od = null;
            if (ia != null)
            {
                od = new Dropdown.OptionData(ia.Name);
            }
            else
            {
                od = new Dropdown.OptionData(names[i]);
            }
            gameTypeDropdown.options.Add(od);
            if (i == 0)
            {
                gameTypeDropdown.captionText.text = gameTypeDropdown.options[i].text;
            }
        }

        names = System.Enum.GetNames(typeof(GameFileFindInfo.GameDifficulty));
        for (int i = 0; i < names.Length; i++)
        {
            var ia = Tool.GetInfoAttribute(typeof(GameFileFindInfo.GameDifficulty), names[i]);
            Dropdown.OptionData od = null;
            if (ia != null)
            {
                od = new Dropdown.OptionData(ia.Name);
            }
            else
            {
                od = new Dropdown.OptionData(names[i]);
            }
            gameDifficultyDropdown.options.Add(od);
            if (i == 0)
            {
                gameDifficultyDropdown.captionText.text = gameDifficultyDropdown.options[i].text;
            }
        }

        // The listeners are added before Load runs. When Load sets a dropdown value, the matching
        // name is written back to gid, with None again becoming null.
        gameTypeDropdown.onValueChanged.AddListener(OnSetDropdown_GT);
        gameDifficultyDropdown.onValueChanged.AddListener(OnSetDropdown_GD);

        useDefIconButton.onClick.AddListener(OnClickUseDefIconButton);
        otherSettingsButton.onClick.AddListener(OnClickOtherSettingsButton);

        Load();
    }

    /// <summary>
    /// The mini-map is shown in place of the icon whenever the icon is the null sprite, meaning no
    /// custom icon is chosen.
    /// </summary>
    private void UpdateIconImage()
    {
        if (iconImage.sprite == SpriteManager.GetNullSprite())
        {
            miniMapImage.gameObject.SetActive(true);
        }
        else
        {
            miniMapImage.gameObject.SetActive(false);
        }
    }

    private void Load()
    {
        gameNameIF.text = GameData.GetInstance().gid.name;
        authorNameIF.text = GameData.GetInstance().gid.author;
        gameDescribeIF.text = GameData.GetInstance().egid.describe;
        maxPlayerNumberIF.text = GameData.GetInstance().egid.maxPlayerNumber.ToString();
        iconImage.sprite = SpriteManager.GetSprite(GameData.GetInstance().egid.iconPath, false);
        UpdateIconImage();

        // A null type or difficulty, or a name no longer in the enum, leaves the dropdown at its
        // current selection.
        if (GameData.GetInstance().gid.gt != null)
        {
            string[] names = System.Enum.GetNames(typeof(GameFileFindInfo.GameType));
            for (int i = 0; i < names.Length; i++)
            {
                if (names[i] == GameData.GetInstance().gid.gt)
                {
                    gameTypeDropdown.value = i;
                    break;
                }
            }
        }

        if (GameData.GetInstance().gid.gd != null)
        {
            string[] names = System.Enum.GetNames(typeof(GameFileFindInfo.GameDifficulty));
            for (int i = 0; i < names.Length; i++)
            {
                if (names[i] == GameData.GetInstance().gid.gd)
                {
                    gameDifficultyDropdown.value = i;
                    break;
                }
            }
        }

        LoadStarData();
    }

    /// <summary>
    /// Old frames are destroyed before new ones are created, so repeated loads do not pile up
    /// duplicate frames in starGrid.
    /// </summary>
    private void LoadStarData()
    {
        for (int i = 0; i < sdList.Count; i++)
        {
            Destroy(sdList[i].gameObject);
        }
        sdList.Clear();
        for (int i = 0; i < GameData.GetInstance().egid.sdArray.Length; i++)
        {
            sdList.Add(UI_StarFrame.Create(GameData.GetInstance().egid.sdArray[i], starGrid));
        }
    }

    /// <summary>
    /// The array is rebuilt from each frame's sd in list order. With no frames, the method returns
    /// without touching egid.sdArray.
    /// </summary>
    public void SaveStarData()
    {
        if (sdList.Count <= 0)
        {
            return;
        }

        StarData[] sdArray = new StarData[sdList.Count];
        for (int i = 0; i < sdList.Count; i++)
        {
            sdArray[i] = sdList[i].sd;
        }
        GameData.GetInstance().egid.sdArray = sdArray;
    }

    /// <summary>
    /// The InputField is matched by reference against the four fields. Any other field is ignored.
    /// </summary>
    public void OnInputEnd(InputField IF)
    {
        if (IF == gameNameIF)
        {
            GameData.GetInstance().gid.name = IF.text;
        }
        else if (IF == authorNameIF)
        {
            GameData.GetInstance().gid.author = IF.text;
        }
        else if (IF == gameDescribeIF)
        {
            GameData.GetInstance().egid.describe = IF.text;
        }
        else if (IF == maxPlayerNumberIF)
        {
            GameData.GetInstance().egid.maxPlayerNumber = int.Parse(IF.text);
        }
    }

    /// <summary>
    /// For example, choosing the enum entry named None stores null, so Load later skips restoring
    /// the difficulty. An index outside the name list leaves gid.gd unchanged.
    /// </summary>
    private void OnSetDropdown_GD(int value)
    {
        var names = System.Enum.GetNames(typeof(GameFileFindInfo.GameDifficulty));
        if (gameDifficultyDropdown.value < names.Length)
        {
            GameData.GetInstance().gid.gd = names[gameDifficultyDropdown.value];
        }
        if (GameData.GetInstance().gid.gd == "None")
        {
            GameData.GetInstance().gid.gd = null;
        }
    }
    private void OnSetDropdown_GT(int value)
    {
        var names = System.Enum.GetNames(typeof(GameFileFindInfo.GameType));
        if (gameTypeDropdown.value < names.Length)
        {
            GameData.GetInstance().gid.gt = names[gameTypeDropdown.value];
        }
        if (GameData.GetInstance().gid.gt == "None")
        {
            GameData.GetInstance().gid.gt = null;
        }
    }

    public void OnClickIconImage()
    {
        UI_SpritePanel.Create(OnSelectSprite);
    }

    private void OnClickOtherSettingsButton()
    {
        UI_ObjectAttributesEditor.Create(null).Add(GameData.GetInstance().gid, null);
    }

    /// <summary>
    /// This clears both the icon path and the stored sprite and turns on useMiniMap, so the
    /// mini-map is shown again.
    /// </summary>
    private void OnClickUseDefIconButton()
    {
        iconImage.sprite = SpriteManager.GetNullSprite();
        GameData.GetInstance().egid.iconPath = null;
        GameData.GetInstance().egid.useMiniMap = true;
        GameData.GetInstance().egid.icon = null;
        UpdateIconImage();
    }

    private void OnSelectSprite(SpriteData sd)
    {
        GameData.GetInstance().egid.useMiniMap = false;
        iconImage.sprite = sd.GetSprite();
        GameData.GetInstance().egid.iconPath = sd.id;
        Debug.Log(GameData.GetInstance().egid.iconPath);
        Debug.Log(sd.IsInternalData);
        // Only non-internal sprites are copied into egid.icon so the image travels with the game.
        // Internal sprites are kept by id through iconPath alone.
        if (!sd.IsInternalData)
        {
            if (GameData.GetInstance().egid.icon == null)
            {
                GameData.GetInstance().egid.icon = new SpriteData();
            }
            GameData.GetInstance().egid.icon.SaveSprtie(sd.GetSprite(), 0, 0, null);
        }
        UpdateIconImage();
    }
}
