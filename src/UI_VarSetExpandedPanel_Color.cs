/*
 * Edits a colour through four 0–255 input fields, a preview image and a colour picker. Finishing
 * an edit in any field, or choosing a colour in the picker, rebuilds the one ColorData made in
 * Start from all four fields. That ColorData is then reported through SetEnd, unconfirmed.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_VarSetExpandedPanel_Color:UI_VarSetExpandedPanel
{
    public InputField rIF;
    public InputField gIF;
    public InputField bIF;
    public InputField aIF;
    public Image colorImage;

    ColorData cd;

    public override void Init()
    {
        base.Init();
        labelName = "颜色";
    }

    void Start()
    {
        cd = new ColorData(255, 255, 255, 255);

        rIF.onEndEdit.AddListener(OnValueChanged);
        gIF.onEndEdit.AddListener(OnValueChanged);
        bIF.onEndEdit.AddListener(OnValueChanged);
        aIF.onEndEdit.AddListener(OnValueChanged);
    }

    public override void SetVarInitValue (object value)
    {
        base.SetVarInitValue (value);

        // A null or unrecognised value leaves the default Color with all components zero, so every
        // field shows 0.
        Color color = new Color();

        if (value != null)
        {
            if (value.GetType() == typeof(ColorData))
            {
                color = ((ColorData)value).ToColor();
            }
            else if (value.GetType() == typeof(Color))
            {
                color = (Color)value;
            }
        }

        SetColor(color);
    }

    public void OnClickColorSelect()
    {
        UI_ColorPicker cp = UI_ColorPicker.Create(OnSelectColor);
    }

    void OnSelectColor(Color c)
    {
        SetColor(c);
        // The argument is ignored, because OnValueChanged reads the fields that SetColor has just
        // written.
        OnValueChanged(string.Empty);
    }

    void SetColor(Color c)
    {
        // Scales each 0–1 component to 0–255 and truncates, so 0.5 becomes 127.
        rIF.text = ((int)(c.r * 255)).ToString();
        gIF.text = ((int)(c.g * 255)).ToString();
        bIF.text = ((int)(c.b * 255)).ToString();
        aIF.text = ((int)(c.a * 255)).ToString();

        colorImage.color = c;
    }

    void OnValueChanged(string value)
    {
        // An empty field counts as 255, so a cleared red field turns back into full red.
        if (rIF.text == string.Empty)
        {
            rIF.text = "255";
        }
        
        if (gIF.text == string.Empty)
        {
            gIF.text = "255";
        }
        
        if (bIF.text == string.Empty)
        {
            bIF.text = "255";
        }
        
        if (aIF.text == string.Empty)
        {
            aIF.text = "255";
        }
        
        cd.r = int.Parse(rIF.text);
        cd.g = int.Parse(gIF.text);
        cd.b = int.Parse(bIF.text);
        cd.a = int.Parse(aIF.text);
        
        colorImage.color = cd.ToColor();
        
        SetEnd(cd);
    }
}
