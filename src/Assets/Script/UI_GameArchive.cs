/*
 * Builds a panel listing the saved archive slots for the given game data, using an empty archive
 * list when none loads. Each visible button carries its slot index. Choosing one destroys the
 * panel and then passes the index to the callback, while closing destroys it without calling back.
 */
using UnityEngine;
using UnityEngine.UI;

// 游戏存档选择面板：选择一个存档位开始游戏
public class UI_GameArchive : MonoBehaviour
{
    public delegate void D_OnSelect(int gameArchiveIndex);

    // 每个存档位一个按钮(按钮下的Text显示存档时间)
    public Button[] archiveButtons;
    public Button closeButton;

    public GameArchiveArrayData gaad;

    private D_OnSelect callback;

    void Awake()
    {
        for (int i = 0; i < archiveButtons.Length; i++)
        {
            // Copying the loop variable gives each listener its own index; capturing i directly
            // would give every button the final value.
            int index = i;
            archiveButtons[i].onClick.AddListener(() => OnSelect(index));
        }
        closeButton.onClick.AddListener(Close);
        UI_NodeManager nm = GetComponent<UI_NodeManager>();
        if (nm)
        {
            nm.E_OnClose += Close;
        }
    }

    public static UI_GameArchive Create(GameData gd, D_OnSelect callback)
    {
        UI_GameArchive ga = OBJ.CreateUI("UI/UI_GameArchive", null).GetComponent<UI_GameArchive>();
        ga.callback = callback;
        ga.gaad = GameArchiveArray.Load(gd);
        if (ga.gaad == null)
        {
            ga.gaad = GameArchiveArrayData.Create();
        }
        for (int i = 0; i < ga.archiveButtons.Length; i++)
        {
            // Buttons beyond the number of keys are hidden, and keys beyond the number of buttons
            // are never shown.
            bool has = i < ga.gaad.keys.Length;
            ga.archiveButtons[i].gameObject.SetActive(has);
            if (has)
            {
                ga.archiveButtons[i].GetComponentInChildren<Text>().text = ga.gaad.keys[i];
            }
        }
        UI_Panel.Create(ga.transform, UI_Panel.PanelMode.Common);
        return ga;
    }

    private void OnSelect(int index)
    {
        // Destroy takes effect at the end of the frame, so the callback still runs on this object.
        Close();
        if (callback != null)
        {
            callback(index);
        }
    }

    private void Close()
    {
        Destroy(gameObject);
    }
}
