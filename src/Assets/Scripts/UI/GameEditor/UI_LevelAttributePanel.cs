/*
 * Edits a level's name and its four boundary offsets in a dialog that is registered with UIManager
 * while enabled. SetLevelData fills the fields from a LevelData and keeps a reference to it. The
 * yes button checks the values and writes them back, reapplies the level if it is the current one,
 * and broadcasts the update.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 设置关卡：名字和关卡边界（左、右、上、下）
/// </summary>
public class UI_LevelAttributePanel : MonoBehaviour
{
    public InputField nameIF;
    public InputField leftIF;
    public InputField rightIF;
    public InputField upIF;
    public InputField downIF;
    public Button yesButton;
    public Button noButton;

    LevelData ld;

    void Awake()
    {
        yesButton.onClick.AddListener(OnClickYesButton);
        noButton.onClick.AddListener(Close);
    }

    void OnEnable()
    {
        UIManager.AddUI(gameObject);
    }

    void OnDisable()
    {
        UIManager.RemoveUI(gameObject);
    }

    public void SetLevelData(LevelData ld)
    {
        this.ld = ld;
        nameIF.text = ld.name;
        leftIF.text = ld.leftOffset.ToString();
        rightIF.text = ld.rightOffset.ToString();
        upIF.text = ld.upOffset.ToString();
        downIF.text = ld.downOffset.ToString();
    }

    void OnClickYesButton()
    {
        int left, right, up, down;
        // All four offsets must parse as integers, with right greater than left and up greater
        // than down; for example, left 10 and right 10 is rejected. On rejection nothing is
        // written, not even the name.
        if (!int.TryParse(leftIF.text, out left) || !int.TryParse(rightIF.text, out right)
            || !int.TryParse(upIF.text, out up) || !int.TryParse(downIF.text, out down)
            || right <= left || up <= down)
        {
            UI_Aikesi.Instance.AddHelpTextContent("关卡边界不正确！", 2);
            return;
        }
        ld.name = nameIF.text;
        ld.leftOffset = left;
        ld.rightOffset = right;
        ld.upOffset = up;
        ld.downOffset = down;
        // Reselecting the current level applies the new bounds to the running level; any other
        // level only gets the data change.
        if (LevelManager.CurrentLevel != null && LevelManager.CurrentLevel.ld == ld)
        {
            LevelManager.CurrentLevel.SelectLevel();
        }
        // The broadcast comes after the writes, so listeners see the new values.
        EventManager.OnUpdateData(ld);
        Close();
    }

    void Close()
    {
        gameObject.SetActive(false);
    }
}
