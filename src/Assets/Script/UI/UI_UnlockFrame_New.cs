/*
 * Shows a label and a message for three seconds and then destroys itself. The countdown uses
 * unscaled time, so it still runs out while the game's time scale is zero.
 */
using UnityEngine;
using UnityEngine.UI;

// 解锁提示(解锁成就等)，显示一会儿后消失
public class UI_UnlockFrame_New : MonoBehaviour
{
    public Text labelText;
    public Text text;

    private float showTime = 3f;

    public static UI_UnlockFrame_New Create(Transform parent)
    {
        return OBJ.CreateUI("UI/UI_UnlockFrame_New", parent).GetComponent<UI_UnlockFrame_New>();
    }

    public void SetLabel(string label)
    {
        labelText.text = label;
    }

    public void SetText(string text)
    {
        this.text.text = text;
    }

    void Update()
    {
        showTime -= Time.unscaledDeltaTime;
        if (showTime <= 0)
        {
            Destroy(gameObject);
        }
    }
}
