/*
 * Text entry widget that reports its result through InputEnd. Create builds a pop-up version
 * marked isBox, with a Common UI_Panel backdrop, and maps a node-manager close to cancel. Confirm
 * passes the typed text and destroys pop-ups; cancel always destroys the box and passes null.
 * Instances not made by Create keep isBox false, so Start hides their cancel button.
 */
using UnityEngine;
using UnityEngine.UI;

// 文本输入框：输入结束时回调输入的内容(取消时回调null)
public class UI_TextInputBox : MonoBehaviour
{
    public delegate void D_InputEnd(string text);
    public event D_InputEnd InputEnd;

    public Text labelText;
    public InputField inputField;
    public Button confirmButton;
    public Button cancelButton;

    // 是否是弹出的输入框(输入结束后关闭)
    private bool isBox;

    void Awake()
    {
        confirmButton.onClick.AddListener(OnClickConfirmButton);
        cancelButton.onClick.AddListener(OnClickCancelButton);
    }

    void Start()
    {
        // Start runs after Create has finished, so pop-ups already have isBox set and keep their
        // cancel button.
        if (!isBox)
        {
            cancelButton.gameObject.SetActive(false);
        }
    }

    public static UI_TextInputBox Create(D_InputEnd callback, string label, string text = "", InputField.ContentType type = InputField.ContentType.Standard)
    {
        UI_TextInputBox tib = OBJ.CreateUI("UI/UI_TextInputBox", null).GetComponent<UI_TextInputBox>();
        tib.isBox = true;
        tib.labelText.text = label;
        tib.SetInputType(type);
        tib.inputField.text = text;
        tib.InputEnd += callback;
        UI_Panel.Create(tib.transform, UI_Panel.PanelMode.Common);
        UI_NodeManager nm = tib.GetComponent<UI_NodeManager>();
        if (nm)
        {
            nm.E_OnClose += tib.OnClickCancelButton;
        }
        return tib;
    }

    public void SetInputType(InputField.ContentType type)
    {
        inputField.contentType = type;
    }

    // 不能取消(必须输入)
    public void CloseCancel()
    {
        cancelButton.gameObject.SetActive(false);
        UI_NodeManager nm = GetComponent<UI_NodeManager>();
        if (nm)
        {
            // After this, closing through the node manager no longer sends a null result.
            nm.E_OnClose -= OnClickCancelButton;
        }
    }

    private void OnClickConfirmButton()
    {
        if (isBox)
        {
            // Destroy is deferred to the end of the frame, so inputField.text is still readable
            // for the callback.
            Destroy(gameObject);
        }
        if (InputEnd != null)
        {
            InputEnd(inputField.text);
        }
    }

    private void OnClickCancelButton()
    {
        Destroy(gameObject);
        if (InputEnd != null)
        {
            InputEnd(null);
        }
    }
}
