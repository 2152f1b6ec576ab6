/*
 * Hosts the object editor. A type selector switches between sub-editor panels, and the object
 * picked in the selection panel is routed by its runtime type to the matching editor. Unit, skill,
 * item and background data go to the attribute editor with defaults and stored overrides from the
 * game data. Sprites, audio, animations, levels and triggers go to their own editors. Saves raise
 * a data update for the selected object, and finishing a game load clears the selection.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UI_ObjectEditor : MonoBehaviour
{

    public UI_SelectPanel sp;
    public UI_ObjectSelectPanel_New osp;
    public UI_ObjectAttributesEditor oae;
    public UI_LevelEditor le;
    public UI_SpriteEditor se;
    public UI_AudioEditor aue;
    public UI_AnimationEditor ae;
    public UI_TriggerEditor te;

    public const string TYPE_UNIT = "单位";
    public const string TYPE_SKILL = "技能";
    public const string TYPE_LEVEL = "关卡";
    public const string TYPE_ITEM = "物品";
    public const string TYPE_BACKGROUND = "背景";
    public const string TYPE_SPRITE = "图片";
    public const string TYPE_AUDIO = "声音";
    public const string TYPE_ANIMATION = "动画";
    public const string TYPE_TRIGGER = "触发器";


    /// <summary>
    /// Maps runtime types to display names. Sprite has no entry, so GetTypeString returns null for
    /// it.
    /// </summary>
    static Dictionary<System.Type, string> typeDic;

    static UI_ObjectEditor()
    {
        // Filled once in the static constructor through a local, then published to the static
        // field.
        Dictionary<System.Type, string> typeDic = new Dictionary<System.Type, string>();
        typeDic.Add(typeof(UnitData), TYPE_UNIT);
        typeDic.Add(typeof(ItemData), TYPE_ITEM);
        typeDic.Add(typeof(GameBackgroundData), TYPE_BACKGROUND);
        typeDic.Add(typeof(Skill), TYPE_SKILL);
        typeDic.Add(typeof(TriggerData), TYPE_TRIGGER);
        typeDic.Add(typeof(AnimationData), TYPE_ANIMATION);
        typeDic.Add(typeof(Level), TYPE_LEVEL);
        typeDic.Add(typeof(AudioClip), TYPE_AUDIO);

        UI_ObjectEditor.typeDic = typeDic;
    }

    public static string GetTypeString(System.Type type)
    {
        // SkillData is looked up as Skill, so both report TYPE_SKILL.
        if (type == typeof(SkillData)) {
            type = typeof(Skill);
        }

        if (typeDic.ContainsKey(type) ){
            return typeDic[type];
        }

        return null;
    }

    void Awake()
    {

    }

    void Start()
    {
        oae.E_OnAttributesSaveEnd += OnAttributesSaveEnd;

        osp.De_Callback += OnSelect;
        osp.De_Callback_DoubleClick += OnDoubleClick;

        // Unit, skill, item and background entries share the attribute editor panel.
        sp.Add(TYPE_UNIT, oae.gameObject);
        sp.Add(TYPE_SKILL, oae.gameObject);
        sp.Add(TYPE_ITEM, oae.gameObject);
        sp.Add(TYPE_BACKGROUND, oae.gameObject);
        sp.Add(TYPE_SPRITE, se.gameObject);
        sp.Add(TYPE_AUDIO, aue.gameObject);
        sp.Add(TYPE_ANIMATION, ae.gameObject);
        sp.Add(TYPE_TRIGGER, te.gameObject);

        // Subscribed before AutoSelect so any selection it makes reaches OnTypeSelect.
        sp.E_OnSelect += OnTypeSelect;
        sp.AutoSelect();
        // Splits the selector's width evenly among its entries: for example, eight entries on an
        // 800-wide panel give 100-wide cells.
        sp.grid.cellSize = new Vector2(sp.GetComponent<RectTransform>().rect.size.x / sp.GetSelectFrameCount(), sp.grid.cellSize.y);


        GameEditor.E_OnLoadGameEnd += OnLoadGame;
    }

    void OnDestroy()
    {
        // The load event is static, so it is unsubscribed to stop calls into a destroyed editor.
        GameEditor.E_OnLoadGameEnd -= OnLoadGame;
    }

    void OnLoadGame()
    {
        OnSelect(null);
    }

    void OnAttributesSaveEnd(ObjectAttributesData oad)
    {
        if (osp.rootNode.LastClickNode != null)
        {
            // Any attribute save refreshes the data of whatever node was last clicked in the
            // selection panel.
            EventManager.OnUpdateData(osp.rootNode.LastClickNode.value);
        }
    }

    void OnDoubleClick(object obj)
    {
        if (obj is AudioData) {
            // A double click passes true to the audio editor; a single click passes false.
            aue.Set((AudioData)obj, true);
        }
    }

    void OnSelect(object obj)
    {
        if (obj != null) {
            if (obj is SkillData) {
                ObjectAttributesDataArray temp = null;
                // Skills always get their stored overrides; items only when IsInternalData.
                temp = GameData.GetInstance().aada.GetObjectAttributeDataArray(obj, true);

                // SetInit must come before Set because Add reads the default source. valueSave is
                // turned on after Set, since Set turns it off when an array is given, so edits
                // reach both the array and the object.
                oae.SetInit(GameData.GetInstance().sda.GetInitInternalData(obj));
                oae.Set((SkillData)obj, temp);
                oae.valueSave = true;

            } else if (obj is ItemData) {
                ObjectAttributesDataArray oad = null;
                if (((ItemData)obj).IsInternalData) {
                    oad = GameData.GetInstance().aada.GetObjectAttributeDataArray(obj, true);
                }
                oae.SetInit(GameData.GetInstance().ida.GetInitInternalData(obj));
                oae.Set((ItemData)obj, oad);
                oae.valueSave = true;

            } else if (obj is UnitData) {
                SkillData[] sda = ((UnitData)obj).GetSkillArray();
                // The unit's skills become the initial value of the skill array panel.
                skillArraySetPanel.SetVarInitValue(sda);

                if (((UnitData)obj).IsInternalData) {
                    ObjectAttributesDataArray oadArray = GameData.GetInstance().aada.GetObjectAttributeDataArray(obj, true);
                    oae.SetInit(GameData.GetInstance().uda.GetInitInternalData(obj));
                    oae.Set(obj, oadArray);
                    oae.valueSave = true;
                } else {
                    // Non-internal units and backgrounds are edited without overrides or a new
                    // default source.
                    oae.Set(obj, null);
                }
            } else if (obj is GameBackgroundData) {
                if (((GameBackgroundData)obj).IsInternalData) {
                    ObjectAttributesDataArray oadArray = GameData.GetInstance().aada.GetObjectAttributeDataArray(obj, true);
                    oae.SetInit(GameData.GetInstance().gbda.GetInitInternalData(obj));
                    oae.Set(obj, oadArray);
                    oae.valueSave = true;
                } else {
                    oae.Set(obj, null);
                }
            }else if (obj is SpriteData) {
                se.Set((SpriteData)obj);
            } else if (obj is Sprite) {
                se.Set((Sprite)obj);
            } else if (obj is AudioData) {
                aue.Set((AudioData)obj, false);
            } else if (obj is AnimationData) {
                if (((AnimationData)obj).IsInternalData) {
                    // Internal animations load with editing off and the add button disabled;
                    // canEdit is turned back on afterwards.
                    ae.canEdit = false;
                    ae.Set((AnimationData)obj);
                    ae.addButton.interactable = false;
                    ae.canEdit = true;
                } else {
                    ae.canEdit = true;
                    ae.addButton.interactable = true;
                    ae.Set((AnimationData)obj);
                }
            } else if (obj is LevelData) {
                le.SetLevelData((LevelData)obj);
            } else if (obj is TriggerData) {
                te.SetRootNode(osp.rootNode);
                te.Set((TriggerData)obj);
            } else {
                // Unhandled types clear whichever of the attribute or trigger editor is current.
                if (currentEditorPanel == oae.gameObject) {
                    oae.Clear();
                } 

                if (currentEditorPanel == te.gameObject) {
                    te.Set(null);
                }
            }
        } else {
            // A null selection hides the current panel and clears the attribute editor.
            if (currentEditorPanel != null) {
                currentEditorPanel.gameObject.SetActive(false);
            }
            oae.Clear();
        }
    }

    void OnObjectSelect(UI_ObjectSelectFrame osf)
    {
    }

    /// <summary>
    /// The sub-editor panel shown for the selected type; hidden when another type is picked.
    /// </summary>
    GameObject currentEditorPanel = null;

    void OnTypeSelect(UI_SelectFrame sf)
    {
        if (currentEditorPanel != null) {
            currentEditorPanel.gameObject.SetActive(false);
        }
        if (sf.obj is GameObject) {
            currentEditorPanel = (GameObject)sf.obj;
        }

        // The entry's text is one of the TYPE_ names and selects which objects the selection panel
        // lists.
        osp.UpdateData(sf.text.text);
    }

    public UI_VarSetExpandedPanel_SkillArray skillArraySetPanel;
}
