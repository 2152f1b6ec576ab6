/*
 * One entry in the object selection list, showing the icon and name of a unit or skill. It can
 * belong to one tag at a time. Clicking opens the unit's first skill in the main attribute editor
 * before raising E_OnClick.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_ObjectSelectFrame : MonoBehaviour {
	public delegate void D_OnClick(UI_ObjectSelectFrame osf);
	public event D_OnClick E_OnClick;
    public Image image;
    public Text text;
    public object obj;
    public UI_ObjectSelectTag ost;
    public RectTransform rt;

    void Awake()
    {
        rt = GetComponent<RectTransform>();
    }
	public static UI_ObjectSelectFrame Create(object obj, Transform parent)
	{
		UI_ObjectSelectFrame osf = OBJ.CreateUI ("UI/GameEditor/ObjectSelectFrame", parent).GetComponent<UI_ObjectSelectFrame> ();
		// obj must be set before Set, which returns early on null.
		osf.obj = obj;
		osf.Set ();
		return osf;
	}

	public void SetTag(UI_ObjectSelectTag ost)
    {
        // Leaves the previous tag before joining the new one, so the frame is never listed in two
        // tags.
        if (this.ost) {
            this.ost.RemoveOSF(this);
        }
        this.ost = ost;
        this.ost.AddOSF(this);
    }
	public void Set()
	{
		if (obj == null) {
			return;
		}

        // Only units and skills fill the icon and text; other objects leave them unchanged.
        if (obj is UnitData) {
            UnitData uda = (UnitData)obj;
            image.sprite = SpriteManager.GetSprite(uda.iconPath, false);
            text.text = uda.name;
        } else if (obj is SkillData ) {
            SkillData sd = (SkillData)obj;
            image.sprite = SpriteManager.GetSprite(sd.iconPath, false);
            text.text = sd.name;
        }


	}


    public void OnClick()
	{
        // Expects obj to be a UnitData with at least one skill. The skill opens without stored
        // overrides.
        UI_GameEditor.GetInstance().oae.Set(SkillObjectManager.GetSkill(((UnitData)obj).skill[0], null), null);


		if (E_OnClick != null) {
			E_OnClick (this);
		}
	}

}
