/*
 * Shows a LevelData in an auto-saving attribute editor and keeps the edited level selected in
 * LevelManager. Every save reapplies the level when it is the current one and broadcasts it
 * through EventManager.OnUpdateData.
 */
using UnityEngine;

/// <summary>
/// 关卡编辑器：编辑关卡的属性（加载模式、背景、音乐……），修改后立即生效
/// </summary>
public class UI_LevelEditor : MonoBehaviour
{
    public UI_ObjectAttributesEditor oae;

    LevelData ld;

    void Awake()
    {
        oae.autoSave = true;
        oae.E_OnAttributesSaveEnd += OnAttributesSaveEnd;
    }

    public void SetLevelData(LevelData ld)
    {
        this.ld = ld;
        gameObject.SetActive(true);
        // The running level is switched only when a different one is current, so editing the
        // current level does not reselect it.
        if (LevelManager.CurrentLevel == null || LevelManager.CurrentLevel.ld != ld)
        {
            LevelManager.SelectLevel_LevelData(ld);
        }
        oae.Set(ld);
        oae.autoSave = true;
    }

    void OnAttributesSaveEnd(ObjectAttributesData oad)
    {
        if (ld == null)
        {
            return;
        }
        if (LevelManager.CurrentLevel != null && LevelManager.CurrentLevel.ld == ld)
        {
            LevelManager.CurrentLevel.SelectLevel();
        }
        EventManager.OnUpdateData(ld);
    }
}
