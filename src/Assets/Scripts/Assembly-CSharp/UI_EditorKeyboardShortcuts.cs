/*
 * Caches the UI_GameEditor instance in Awake and holds references to the editor's buttons and two
 * flags; its Update method has an empty body.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 编辑器快捷键
/// </summary>
public class UI_EditorKeyboardShortcuts : MonoBehaviour
{
    public Button createButton;
    public Button saveButton;
    public Button loadButton;
    public Button testButton;
    public Button moveUnitButton;
    public Button editUnitButton;
    public Button editUnitTypeButton;
    public Button deleteUnitButton;

    bool pressCtrl;

    bool selectIF;

    UI_GameEditor ge;
    void Awake()
    {

        ge = UI_GameEditor.GetInstance();
    }
    void Update()
    {
    }
}
