/*
 * Edits a 2D or 3D vector in three input fields and reports it as "x,y,z" text. Values come from
 * SetVarInitValue, from manual edits, or from a scene click that UI_VarValueSelectPanel sends back
 * to OnSelectVector. Each of these paths ends in SetEnd with the joined field texts. The z field
 * is disabled unless the variable type is Vector3.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class UI_VarSetExpandedPanel_Vector : UI_VarSetExpandedPanel
{
    public InputField xIF;
    public InputField yIF;
    public InputField zIF;

    void Start()
    {
        // Finishing an edit in any field sends all three components again, not only the one that
        // was edited.
        xIF.onEndEdit.AddListener(OnValueChanged);
        yIF.onEndEdit.AddListener(OnValueChanged);
        zIF.onEndEdit.AddListener(OnValueChanged);
    }

    public override void Init()
    {
        base.Init();

        labelName = "向量";
    }

    override public void SetVarInitValue(object value)
    {
        base.SetVarInitValue(value);


        if (value.GetType() == typeof(Vector2))
        {
            // A Vector2 leaves the z text as it is and makes it non-editable.
            zIF.interactable = false;
            SetPos((Vector2)value);
        }
        else if (value.GetType() == typeof(Vector3))
        {
            SetPos((Vector3)value);
        }
        else if(value.GetType() == typeof(VectorData))
        {
            SetPos(((VectorData)value).ToVector3());
        }
    }

    override public void SetVarType(Type type)
    {
        base.SetVarType(type);

        if (type != typeof(Vector3))
        {
            zIF.interactable = false;
        }
    }

    public void OnClickSceneSelect()
    {
        if (!Scene.IsEditorScene)
        {
            return;
        }

        // Scene picking is offered only for Vector2 variables and only in the editor scene.
        if (varType == typeof(Vector2))
        {
            UI_VarValueSelectPanel vvsp = UI_VarValueSelectPanel.Create(typeof(Vector2));
            vvsp.De_OnSelectVector = OnSelectVector;
        }

    }

    #region 事件
    private void OnSelectVector(Vector2 v)
    {
        SetPos(v);

        SetEnd(xIF.text + "," + yIF.text + "," + zIF.text);
    }
    #endregion

    private void SetPos(Vector2 v)
    {
        // Invariant culture keeps '.' as the decimal mark, so the comma stays the only separator
        // in the joined text.
        xIF.text = v.x.ToString(CultureInfo.InvariantCulture);
        yIF.text = v.y.ToString(CultureInfo.InvariantCulture);
    }

    private void SetPos(Vector3 v)
    {
        xIF.text = v.x.ToString(CultureInfo.InvariantCulture);
        yIF.text = v.y.ToString(CultureInfo.InvariantCulture);
        zIF.text = v.z.ToString(CultureInfo.InvariantCulture);
    }

    private void OnValueChanged(string value)
    {
        // Empty fields become "0" so no part is empty. For example, x "3", y empty and z "1"
        // reports "3,0,1".
        if (xIF.text == string.Empty)
        {
            xIF.text = "0";
        }

        if (yIF.text == string.Empty)
        {
            yIF.text = "0";
        }

        if (zIF.text == string.Empty)
        {
            zIF.text = "0";
        }

        SetEnd(xIF.text + "," + yIF.text + "," + zIF.text, false);
    }

}
