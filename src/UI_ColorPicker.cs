/*
 * A modal colour picker. Create spawns it under the editor's hideable transform, wraps it in a
 * common panel and stores the callback. Four sliders set the red, green, blue and alpha of a
 * preview image. Confirming by button or confirm key passes the current colour to the callback and
 * destroys the picker, while the cancel button or Esc destroys it without a call. Keys act only
 * while the picker is UIManager's current UI; it registers itself on enable and unregisters on
 * disable.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 颜色选择器：用红、绿、蓝、透明度滑条调出颜色，确定后回调
/// </summary>
public class UI_ColorPicker : MonoBehaviour
{
    public Slider rSlider;
    public Slider gSlider;
    public Slider bSlider;
    public Slider aSlider;
    public Image colorImage;
    public Button yesButton;
    public Button noButton;

    public delegate void D_OnSelectColor(Color color);
    public D_OnSelectColor De_OnSelectColor;

    public static UI_ColorPicker Create(D_OnSelectColor callback)
    {
        UI_ColorPicker cp = OBJ.CreateUI("UI/GameEditor/UI_ColorPicker", UI_GameEditor.CanHideTransfrom).GetComponent<UI_ColorPicker>();
        UI_Panel.Create(cp.transform, UI_Panel.PanelMode.Common);
        cp.De_OnSelectColor = callback;
        return cp;
    }

    void Awake()
    {
        rSlider.onValueChanged.AddListener(OnValueChanged);
        gSlider.onValueChanged.AddListener(OnValueChanged);
        bSlider.onValueChanged.AddListener(OnValueChanged);
        aSlider.onValueChanged.AddListener(OnValueChanged);
        yesButton.onClick.AddListener(OnClickYesButton);
        noButton.onClick.AddListener(Close);
        // This paints the preview once so it matches the initial slider values before any slider
        // moves.
        OnValueChanged(0);
    }

    void OnEnable()
    {
        UIManager.AddUI(gameObject);
    }

    void OnDisable()
    {
        UIManager.RemoveUI(gameObject);
    }

    void Update()
    {
        if (UIManager.CurrentUI != gameObject)
        {
            return;
        }
        if (XInput.IsPressConfirmKey())
        {
            OnClickYesButton();
        }
        else if (XInput.IsPressEscKey())
        {
            Close();
        }
    }

    public Color GetColor()
    {
        return new Color(rSlider.value, gSlider.value, bSlider.value, aSlider.value);
    }

    void OnValueChanged(float v)
    {
        colorImage.color = GetColor();
    }

    void OnClickYesButton()
    {
        if (De_OnSelectColor != null)
        {
            De_OnSelectColor(GetColor());
        }
        Close();
    }

    void Close()
    {
        Destroy(gameObject);
    }
}
