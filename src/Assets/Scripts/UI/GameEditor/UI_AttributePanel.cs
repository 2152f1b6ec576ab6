/*
 * Holds the editor's attribute side area, where at most one panel GameObject is active at a time
 * through OpenPanel and ClosePanel; both calls are ignored while lockPanel is set. The nested
 * PlaceUnitAttributePanel reads the first selected place unit into an attribute page and a skill
 * page. It writes edits back by rebuilding each unit's attribute array as unit attributes followed
 * by skill attributes, and it tells the two kinds apart by whether an attribute's objectName
 * resolves to a Skill subtype. The nested PlaceUnitSpriteAttributePanel shows the unit about to be
 * placed and passes size, rotation and flip edits to the editor's PlaceUnitControl.
 */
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

    /// <summary>
    /// The panel most recently shown through OpenPanel; it is null before any panel is opened and
    /// after ClosePanel closes that same panel.
    /// </summary>
    GameObject currentPanel;

    public void OpenPanel(GameObject panel)
    {
        if (lockPanel)
        {
            return;
        }
        // The previous panel is hidden only when it differs from the one being opened, so opening
        // the same panel twice leaves it visible.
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
        // The current panel is forgotten only when it is the one being closed; closing some other
        // panel leaves currentPanel pointing at the visible one.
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
            // Each page is registered with its own GameObject as the frame's object, and
            // OnSelectType compares against that object to decide which page to show.
            sp.Add(ATTRIBUTE, oae.gameObject);
            sp.Add(SKILL, sa.gameObject);
            sp.E_OnSelect += OnSelectType;
            sa.SetVarType(typeof(SkillAssociationData[]));
            // Skill edits arrive through OnSetSkillEnd and attribute saves through
            // OnSetAttributeEnd; Set has to run first so that unitOada exists.
            sa.Callback = OnSetSkillEnd;
            oae.E_OnAttributesSaveEnd += OnSetAttributeEnd;
        }

        void OnSelectType(UI_SelectFrame sf)
        {
            // A null selection hides both pages.
            oae.gameObject.SetActive(sf != null && sf.obj == (object)oae.gameObject);
            sa.gameObject.SetActive(sf != null && sf.obj == (object)sa.gameObject);
        }

        List<PlaceUnit> PlaceUnitList
        {
            get { return GameEditor.GetInstance().pua.puList; }
        }

        /// <summary>
        /// 属性页编辑的单位属性（摆放单位的对象属性数组中不属于技能的部分）
        /// </summary>
        ObjectAttributesDataArray unitOada;

        /// <summary>
        /// 按当前选中的摆放单位刷新：技能页为它的技能关联数据（每个技能带着它自己的技能属性值），属性页为它自己的属性值
        /// </summary>
        public void Set()
        {
            if (PlaceUnitList.Count <= 0)
            {
                return;
            }
            // Only the first selected place unit fills the pages, even when several are selected.
            PlaceUnitData pud = PlaceUnitList[0].pud;
            List<SkillAssociationData> sads = new List<SkillAssociationData>();
            foreach (string id in pud.Skill)
            {
                // A skill id for which Create returns null, or whose SD is null, is dropped from
                // the page.
                SkillAssociationData sad = SkillAssociationData.Create(id);
                if (sad != null && sad.SD != null)
                {
                    // Attributes whose objectName equals the skill's type become that skill's own
                    // values; for example, two entries of that type on the unit are both passed to
                    // the skill.
                    ObjectAttributesData[] own = System.Array.FindAll(pud.Oada.oadArray, a => a.objectName == sad.SD.type);
                    if (own.Length > 0)
                    {
                        sad.oada = new ObjectAttributesDataArray(own);
                    }
                    sads.Add(sad);
                }
            }
            sa.SetVarInitValue(sads.ToArray());
            // The attribute page edits only the entries that are not skill attributes. This array
            // is kept in unitOada so that OnSetAttributeEnd can write it back.
            unitOada = new ObjectAttributesDataArray(System.Array.FindAll(pud.Oada.oadArray, a => !IsSkillAttribute(a)));
            oae.SetAndAssignment(pud.GetUnitData(), unitOada);
            oae.autoSave = true;
            // The first page (ATTRIBUTE, added first in Awake) is selected only when no page is
            // selected yet, so a refresh keeps the page the user was on.
            if (sp.GetCurrentSelectFrame() == null)
            {
                sp.Select(0);
            }
        }

        static bool IsSkillAttribute(ObjectAttributesData oad)
        {
            // objectName is used as a type name for System.Type.GetType; a null name or a type
            // that does not resolve counts as a unit attribute.
            System.Type t = oad.objectName == null ? null : System.Type.GetType(oad.objectName);
            return t != null && typeof(Skill).IsAssignableFrom(t);
        }

        //属性页修改后写入选中的摆放单位（保留它的技能属性值）
        void OnSetAttributeEnd(ObjectAttributesData oad)
        {
            if (PlaceUnitList.Count <= 0 || unitOada == null)
            {
                return;
            }
            // Attribute edits go only to the first selected unit, matching what Set read. That
            // unit's current skill attributes are kept and appended after the edited unit
            // attributes.
            PlaceUnit pu = PlaceUnitList[0];
            SetOada(pu, unitOada.oadArray, System.Array.FindAll(pu.pud.Oada.oadArray, IsSkillAttribute));
        }

        //技能组修改后写入所有选中的摆放单位：技能和每个技能自己的属性值
        void OnSetSkillEnd(object value, bool confirm)
        {
            SkillAssociationData[] sads = value as SkillAssociationData[];
            if (sads == null)
            {
                return;
            }
            // One list of skill ids and one pooled list of every skill's attributes are built,
            // then both are given to every selected unit; all of them receive the same id array
            // instance.
            string[] skill = new string[sads.Length];
            List<ObjectAttributesData> skillOads = new List<ObjectAttributesData>();
            for (int i = 0; i < sads.Length; i++)
            {
                skill[i] = sads[i].id;
                if (sads[i].oada != null)
                {
                    // From each skill's attribute array, only entries that resolve to a Skill type
                    // are kept.
                    skillOads.AddRange(System.Array.FindAll(sads[i].oada.oadArray, IsSkillAttribute));
                }
            }
            for (int i = 0; i < PlaceUnitList.Count; i++)
            {
                PlaceUnitData pud = PlaceUnitList[i].pud;
                pud.Skill = skill;
                // Each unit keeps its own non-skill attributes and receives the pooled skill
                // attributes after them.
                SetOada(PlaceUnitList[i], System.Array.FindAll(pud.Oada.oadArray, a => !IsSkillAttribute(a)), skillOads.ToArray());
            }
        }

        //写入摆放单位的对象属性（单位属性和技能属性），摆放单位使用自己的属性值显示（同PlaceUnit.Start）
        static void SetOada(PlaceUnit pu, ObjectAttributesData[] unitPart, ObjectAttributesData[] skillPart)
        {
            // The order is unit attributes first, then skill attributes.
            List<ObjectAttributesData> list = new List<ObjectAttributesData>(unitPart);
            list.AddRange(skillPart);
            pu.pud.Oada.oadArray = list.ToArray();
            // The attributes are applied to a copy of UD stored in UD_, so UD itself is left
            // unchanged; UpdatePlaceUnit is called once the copy has the new values.
            pu.UD_ = (UnitData)Tool.CopyOjbect(pu.UD);
            pu.pud.oada.SetObjectAttributes(pu.UD_);
            pu.UpdatePlaceUnit();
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
            // The unit's size is scaled by 0.01 for display; for example, a size of (150, 100)
            // shows as 1.5 and 1.
            Vector2 size = ud.GetSize() * 0.01f;
            widthIF.text = size.x.ToString();
            heightIF.text = size.y.ToString();
        }

        void OnSetSizeEnd(string str)
        {
            float w, h;
            // When either field finishes an edit, both values are sent; if either fails to parse
            // as a float, nothing is sent.
            if (float.TryParse(widthIF.text, out w) && float.TryParse(heightIF.text, out h))
            {
                Puc.SetPusSize(new Vector2(w, h));
            }
        }

        void OnClickRotate()
        {
            // Each click passes a 90 degree rotation about the z axis to the control.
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
