/*
 * Records a key combination. Each frame it polls every KeyCode and appends newly pressed keys in
 * press order, without duplicates, then shows them joined with " + ". Confirm destroys the panel
 * and passes the recorded keys to the callback; cancel destroys it without a call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// 按键映射面板：按下要使用的按键，点击确定返回按下的按键
public class UI_KeyMapping : MonoBehaviour
{
    public delegate void D_OnEnd(KeyCode[] kc);

    public Text keyText;
    public Button confirmButton;
    public Button cancelButton;

    private D_OnEnd callback;
    private List<KeyCode> keys = new List<KeyCode>();
    /// <summary>
    /// The enum values are read once and shared by all panels.
    /// </summary>
    private static readonly KeyCode[] allKeys = (KeyCode[])Enum.GetValues(typeof(KeyCode));

    void Awake()
    {
        confirmButton.onClick.AddListener(OnClickConfirmButton);
        cancelButton.onClick.AddListener(Close);
        keyText.text = "请按下按键...";
    }

    public static UI_KeyMapping Create(D_OnEnd callback)
    {
        UI_KeyMapping km = OBJ.CreateUI("UI/GameEditor/UI_KeyMapping", null).GetComponent<UI_KeyMapping>();
        km.callback = callback;
        UI_Panel.Create(km.transform, UI_Panel.PanelMode.Common);
        return km;
    }

    void Update()
    {
        for (int i = 0; i < allKeys.Length; i++)
        {
            KeyCode kc = allKeys[i];
            // 鼠标按键用来点击面板，AnyKey不是具体的按键，不记录
            if (kc == KeyCode.None || kc == KeyCode.AnyKey || (kc >= KeyCode.Mouse0 && kc <= KeyCode.Mouse6))
            {
                continue;
            }
            // Example: pressing LeftControl and then A shows "LeftControl + A". Keys are never
            // removed, so a wrong press stays in the list.
            if (Input.GetKeyDown(kc) && !keys.Contains(kc))
            {
                keys.Add(kc);
                keyText.text = string.Join(" + ", keys);
            }
        }
    }

    private void OnClickConfirmButton()
    {
        // Unity defers Destroy to the end of the frame, so the callback below still runs with the
        // recorded keys.
        Close();
        if (callback != null)
        {
            callback(keys.ToArray());
        }
    }

    private void Close()
    {
        Destroy(gameObject);
    }
}
