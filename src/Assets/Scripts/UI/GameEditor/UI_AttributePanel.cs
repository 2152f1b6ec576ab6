using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 编辑器属性栏：同一时间显示一个属性面板（选中的摆放单位属性、准备放置的单位）
/// </summary>
public class UI_AttributePanel : MonoBehaviour
{
    public PlaceUnitAttributePanel puap;
    public PlaceUnitSpriteAttributePanel pusap;

    /// <summary>
    /// 锁定时不切换面板（在场景中选择变量值时）
    /// </summary>
    public bool lockPanel = false;

    GameObject currentPanel;

    public void OpenPanel(GameObject panel)
    {
        if (lockPanel)
        {
            return;
        }
        if (currentPanel != null && currentPanel != panel)
        {
            currentPanel.SetActive(false);
        }
        currentPanel = panel;
        panel.SetActive(true);
    }

    public void ClosePanel(GameObject panel)
    {
        if (lockPanel)
        {
            return;
        }
        panel.SetActive(false);
        if (currentPanel == panel)
        {
            currentPanel = null;
        }
    }

    /// <summary>
    /// 选中的摆放单位的属性：属性页（单个摆放单位自己的属性值）和技能页（所有选中的摆放单位）
    /// </summary>
    public class PlaceUnitAttributePanel : MonoBehaviour
    {
        public const string ATTRIBUTE = "属性";
        public const string SKILL = "技能";

        public UI_SelectPanel sp;
        public UI_ObjectAttributesEditor oae;
        public UI_VarSetExpandedPanel_SkillArray sa;

        void Awake()
        {
            sp.Add(ATTRIBUTE, oae.gameObject);
            sp.Add(SKILL, sa.gameObject);
            sp.E_OnSelect += OnSelectType;
            sa.SetVarType(typeof(SkillData[]));
            sa.Callback = OnSetSkillEnd;
        }

        void OnSelectType(UI_SelectFrame sf)
        {
            oae.gameObject.SetActive(sf != null && sf.obj == (object)oae.gameObject);
            sa.gameObject.SetActive(sf != null && sf.obj == (object)sa.gameObject);
        }

        List<PlaceUnit> PlaceUnitList
        {
            get { return GameEditor.GetInstance().pua.puList; }
        }

        /// <summary>
        /// 按当前选中的摆放单位刷新
        /// </summary>
        public void Set()
        {
            if (PlaceUnitList.Count <= 0)
            {
                return;
            }
            PlaceUnitData pud = PlaceUnitList[0].pud;
            sa.SetVarInitValue(pud.GetAllSkill());
            oae.Set(pud.GetUnitData(), pud.Oada);
            oae.autoSave = true;
            if (sp.GetCurrentSelectFrame() == null)
            {
                sp.Select(0);
            }
        }

        //技能组修改后写入所有选中的摆放单位
        void OnSetSkillEnd(object value, bool confirm)
        {
            string str = value as string;
            string[] skill = string.IsNullOrEmpty(str) ? new string[0] : str.Split(',');
            for (int i = 0; i < PlaceUnitList.Count; i++)
            {
                PlaceUnitList[i].pud.Skill = skill;
                PlaceUnitList[i].UpdatePlaceUnit();
            }
        }
    }

    /// <summary>
    /// 准备放置的单位：显示单位，并调整放置的大小、旋转和翻转
    /// </summary>
    public class PlaceUnitSpriteAttributePanel : MonoBehaviour
    {
        public Image iconImage;
        public Text nameText;
        public InputField widthIF;
        public InputField heightIF;
        public Button rotateButton;
        public Button flipXButton;
        public Button flipYButton;

        PlaceUnitControl Puc
        {
            get { return GameEditor.GetInstance().puc; }
        }

        void Awake()
        {
            widthIF.onEndEdit.AddListener(OnSetSizeEnd);
            heightIF.onEndEdit.AddListener(OnSetSizeEnd);
            rotateButton.onClick.AddListener(OnClickRotate);
            flipXButton.onClick.AddListener(Puc_FlipX);
            flipYButton.onClick.AddListener(Puc_FlipY);
        }

        public void Set(UnitData ud)
        {
            iconImage.sprite = ud.GetSprite();
            nameText.text = ud.name;
            Vector2 size = ud.GetSize() * 0.01f;
            widthIF.text = size.x.ToString();
            heightIF.text = size.y.ToString();
        }

        void OnSetSizeEnd(string str)
        {
            float w, h;
            if (float.TryParse(widthIF.text, out w) && float.TryParse(heightIF.text, out h))
            {
                Puc.SetPusSize(new Vector2(w, h));
            }
        }

        void OnClickRotate()
        {
            Puc.ASPusRotate(new Vector3(0, 0, 90));
        }

        void Puc_FlipX()
        {
            Puc.FlipPusX();
        }

        void Puc_FlipY()
        {
            Puc.FlipPusY();
        }
    }
}
