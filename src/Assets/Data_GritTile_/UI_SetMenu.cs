/*
 * Builds the settings menu from saved data and writes the edited values back when it closes. Awake
 * fills the resolution dropdown and hooks Close to both the close button and the node manager's
 * close event. Start then loads the stored resolution, the extended settings and player 1's key
 * bindings into the controls, cloning one key button per binding. Key changes are saved at once
 * through a key-mapping dialog. All other controls are saved only by Close, which then destroys
 * the menu.
 */
using UnityEngine;
using UnityEngine.UI;

// 游戏设置菜单：分辨率、全屏、录像、回放、玩家留言、多人模式、自动备份时间、玩家1的按键
public class UI_SetMenu : MonoBehaviour
{
    public Dropdown resolutionDD;
    public Toggle fullScreenToggle;
    public Toggle recToggle;
    public Toggle pmToggle;
    public Toggle olToggle;
    public Toggle playbackToggle;
    public InputField backupIF;
    public Transform keyGrid;
    public Button keyButton;//按键按钮模板：子对象Text为按键名，KeyText为键值
    public Button closeButton;

    /// <summary>
    /// Each row is width, height. The row index is also the dropdown option index, so Awake, Start
    /// and Close all rely on the same order.
    /// </summary>
    private static readonly int[,] resolutions = { { 1280, 720 }, { 1600, 900 }, { 1920, 1080 } };

    void Awake()
    {
        resolutionDD.ClearOptions();
        for (int i = 0; i < resolutions.GetLength(0); i++)
        {
            resolutionDD.options.Add(new Dropdown.OptionData(resolutions[i, 0] + " x " + resolutions[i, 1]));
        }
        closeButton.onClick.AddListener(Close);
        UI_NodeManager nm = GetComponent<UI_NodeManager>();
        if (nm)
        {
            nm.E_OnClose += Close;
        }
    }

    void Start()
    {
        Data.ResolutionData rd = Data.GetResolutionData();
        // If the stored size matches no row, the dropdown keeps its current value, and Close will
        // then save that row's size.
        for (int i = 0; i < resolutions.GetLength(0); i++)
        {
            if (resolutions[i, 0] == rd.width && resolutions[i, 1] == rd.height)
            {
                resolutionDD.value = i;
            }
        }
        fullScreenToggle.isOn = rd.isFull;
        ExtendedSetInfoData esid = ExtendedSetInfoData.GetInstance();
        recToggle.isOn = esid.openREC;
        pmToggle.isOn = esid.openPM;
        olToggle.isOn = esid.openOL;
        playbackToggle.isOn = esid.openPlayback;
        backupIF.text = esid.autoBackupTime.ToString();

        // Only the first entry of the key manager's list is shown here, which is player 1.
        Key k = KeyManager.GetInstance().list[0];
        for (int i = 0; i < k.kcaArray.Length; i++)
        {
            Button b = Instantiate(keyButton, keyGrid);
            b.name = k.GetControlKey(i).ToString();
            b.transform.Find("Text").GetComponent<Text>().text = Tool.GetInfoAttribute(typeof(ControlKey), b.name).Name;
            b.transform.Find("KeyText").GetComponent<Text>().text = k.GetKeyCodeName(i);
            b.gameObject.SetActive(true);
            // Copied on each pass so that each listener captures its own index rather than the
            // shared loop variable.
            int index = i;
            b.onClick.AddListener(() => OnClickKeyButton(k, index, b));
        }
    }

    // 按下新的按键后替换并保存
    private void OnClickKeyButton(Key k, int index, Button b)
    {
        UI_KeyMapping.Create(kc =>
        {
            // An empty result leaves the binding unchanged. Otherwise only the first key code is
            // kept.
            if (kc.Length <= 0)
                return;
            k.kcaArray[index] = new KeyCodeArray(kc[0]);
            k.Save();
            b.transform.Find("KeyText").GetComponent<Text>().text = k.GetKeyCodeName(index);
        });
    }

    public static UI_SetMenu Create()
    {
        UI_SetMenu sm = OBJ.CreateUI("UI/UI_SetMenu", null).GetComponent<UI_SetMenu>();
        UI_Panel.Create(sm.transform, UI_Panel.PanelMode.Common);
        return sm;
    }

    // 关闭时保存设置
    private void Close()
    {
        int i = resolutionDD.value;
        Data.SetResolutionData(resolutions[i, 0], resolutions[i, 1], fullScreenToggle.isOn);
        Data.SetResolution(Data.GetResolutionData());

        ExtendedSetInfoData esid = ExtendedSetInfoData.GetInstance();
        esid.openREC = recToggle.isOn;
        esid.openPM = pmToggle.isOn;
        esid.openOL = olToggle.isOn;
        esid.openPlayback = playbackToggle.isOn;
        float t;
        // Text that fails to parse keeps the previous backup time instead of overwriting it.
        if (float.TryParse(backupIF.text, out t))
            esid.autoBackupTime = t;
        ExtendedSetInfoData.Save();

        Destroy(gameObject);
    }
}
