/*
 * Gathers unlock notices in one panel that is created without a parent on first use; each Add puts
 * a new frame with a label and text into its grid.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_UnlockPanel_New : MonoBehaviour
{
    public GridLayoutGroup grid;

    public UI_UnlockPanel_New()
    {
    }

    // Static

    private static UI_UnlockPanel_New instance;

    private static UI_UnlockPanel_New GetInstance()
    {
        // Unity's null comparison also matches a destroyed panel, so a fresh one is created then.
        if (instance == null) {
            instance = OBJ.CreateUI("UI/UI_UnlockPanel_New", null).GetComponent<UI_UnlockPanel_New>();
        }
        return instance;
    }

    public static void Add(string label, string text)
    {
        UI_UnlockFrame_New a = UI_UnlockFrame_New.Create(GetInstance().grid.transform);
        a.SetLabel(label);
        a.SetText(text);
    }
}
