/*
 * Shows one attribute as type, name and value texts, preferring via.Name over the variable name.
 * Clicking opens the value's setter. Its callback redisplays the value and passes it to the
 * attached attribute editor, which saves it when autoSave is on.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_ObjectAttributesFrame : MonoBehaviour
{
	public ObjectAttributesData oad;
	public ObjectAttributesData initOad;
	public UI_ObjectAttributesEditor oae;

	public Text typeText;
	public Text nameText;
	public Text valueText;
	public Button valueButton;
	public bool isRevise = false;

	public static UI_ObjectAttributesFrame Create(ObjectAttributesData oad, Transform parent)
	{
		// Only instantiates the prefab; the caller fills it through SetObjectAttributesData.
		UI_ObjectAttributesFrame oaf = OBJ.CreateUI ("UI/GameEditor/ObjectAttributesFrame", parent).GetComponent<UI_ObjectAttributesFrame> ();
		return oaf;
	}

	public void SetObjectAttributesData(ObjectAttributesData oad, bool isInit = false)
	{
        this.oad = oad;

		typeText.text = oad.varType.ToString ();

        if (oad.via != null) {
            nameText.text = oad.via.Name;
        } else {
            nameText.text = oad.varName;
        }

        valueText.text = oad.varValue;

		if (isInit) {
            // With isInit, the shown value is also copied into initOad as its default, so initOad
            // must be assigned first.
            initOad.varValue = oad.varValue;
		}

		SetReviseState ();

		if (oae) {
			oae.OnSetObjectAttributesData (oad);
		}
	}

	public void OnClick()
	{
		// The callback is registered right after the setter opens and redisplays this frame when
		// editing ends.
		oad.vd.Set ();
        oad.vd.SetCallback(OnSetObjectAttributesDataValueEnd);
	}

	void OnSetObjectAttributesDataValueEnd()
	{
		SetObjectAttributesData (oad);
	}



	void SetReviseState()
	{
	}
}
