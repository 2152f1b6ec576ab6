/*
 * Collects search conditions for game files from four text fields and three dropdowns, and passes
 * them to the callback given to Create. Awake fills each dropdown from its enum's names, or their
 * InfoAttribute names, and wires the buttons. Set shows earlier conditions. Confirming builds a
 * GameFileFindInfo in which empty text and dropdown option 0 become null, hides the panel, then
 * calls the callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

// 游戏档案查找面板：填写查找条件(名字、作者、ID、用户、类型、难度、流程)
public class UI_GameFileFindPanel : MonoBehaviour
{
    public delegate void D_OnConfirm(GameFileFindInfo gffi);

    public Image bg;
    public InputField nameIF;
    public InputField authorIF;
    public InputField idIF;
    public InputField userIF;
    public Dropdown gtDD;
    public Dropdown gdDD;
    public Dropdown gpDD;
    public Button confirmButton;
    public Button closeButton;

    // 面板隐藏时
    public Data.D_Void De_OnClose;

    /// <summary>
    /// Only Create sets this; a panel obtained any other way confirms without calling anything.
    /// </summary>
    private D_OnConfirm callback;

    void Awake()
    {
        SetOptions(gtDD, typeof(GameFileFindInfo.GameType));
        SetOptions(gdDD, typeof(GameFileFindInfo.GameDifficulty));
        SetOptions(gpDD, typeof(GameFileFindInfo.GameProcess));
        confirmButton.onClick.AddListener(OnClickConfirmButton);
        closeButton.onClick.AddListener(Hide);
    }

    private static void SetOptions(Dropdown dd, Type type)
    {
        dd.ClearOptions();
        // Option i is the i-th name of Enum.GetNames, and SetValue and GetValue rely on this same
        // order to map between names and indexes.
        string[] names = Enum.GetNames(type);
        for (int i = 0; i < names.Length; i++)
        {
            InfoAttribute ia = Tool.GetInfoAttribute(type, names[i]);
            dd.options.Add(new Dropdown.OptionData(ia != null ? ia.Name : names[i]));
        }
        dd.value = 0;
    }

    public static UI_GameFileFindPanel Create(D_OnConfirm callback, Transform parent)
    {
        UI_GameFileFindPanel gffp = OBJ.CreateUI("UI/UI_GameFileFindPanel", parent).GetComponent<UI_GameFileFindPanel>();
        gffp.callback = callback;
        return gffp;
    }

    // 显示上次的查找条件
    public void Set(GameFileFindInfo gffi)
    {
        nameIF.text = gffi.name ?? string.Empty;
        authorIF.text = gffi.author ?? string.Empty;
        idIF.text = gffi.id ?? string.Empty;
        userIF.text = gffi.user ?? string.Empty;
        SetValue(gtDD, typeof(GameFileFindInfo.GameType), gffi.gt);
        SetValue(gdDD, typeof(GameFileFindInfo.GameDifficulty), gffi.gd);
        SetValue(gpDD, typeof(GameFileFindInfo.GameProcess), gffi.gp);
    }

    private static void SetValue(Dropdown dd, Type type, string name)
    {
        // An unknown or null name selects option 0, which GetValue reads back as no condition; for
        // example, a null name gives index -1, then value 0.
        int index = name == null ? -1 : Array.IndexOf(Enum.GetNames(type), name);
        dd.value = index < 0 ? 0 : index;
    }

    // 第0项为"无"，不作为条件
    private static string GetValue(Dropdown dd, Type type)
    {
        if (dd.value <= 0)
        {
            return null;
        }
        return Enum.GetNames(type)[dd.value];
    }

    private static string GetText(InputField input)
    {
        // An unfilled field is stored as null, just like dropdown option 0.
        return input.text.Length > 0 ? input.text : null;
    }

    private void OnClickConfirmButton()
    {
        GameFileFindInfo gffi = new GameFileFindInfo();
        gffi.name = GetText(nameIF);
        gffi.author = GetText(authorIF);
        gffi.id = GetText(idIF);
        gffi.user = GetText(userIF);
        gffi.gt = GetValue(gtDD, typeof(GameFileFindInfo.GameType));
        gffi.gd = GetValue(gdDD, typeof(GameFileFindInfo.GameDifficulty));
        gffi.gp = GetValue(gpDD, typeof(GameFileFindInfo.GameProcess));
        // Hide runs before the callback, so De_OnClose fires first and the callback finds the
        // panel already inactive.
        Hide();
        if (callback != null)
        {
            callback(gffi);
        }
    }

    public void HideBG()
    {
        bg.enabled = false;
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    private void Hide()
    {
        gameObject.SetActive(false);
        if (De_OnClose != null)
        {
            De_OnClose();
        }
    }

    public void Close()
    {
        Destroy(gameObject);
    }
}
