/*
 * Modal panel that shows a grid of unlocked items. Create instantiates the prefab, pauses the
 * game, plays an opening scale tween and wires the OK button to Close, and Add appends one grid
 * box per item. When the closing tween ends, the game resumes and the panel is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_UnlockPanel : UI_NodeManager
{
    public Button OKButton;
    public GridLayoutGroup grid;

    XTween closeXT;
    
    public static UI_UnlockPanel Create()
    {
        UI_UnlockPanel uup = OBJ.CreateUI("UI/UI_UnlockPanel").GetComponent<UI_UnlockPanel>();

        uup.Open();
        uup.OKButton.onClick.AddListener(uup.Close);

        return uup;
    }

    public void Add(Sprite sp,string text = null,int count = 0)
    {
        UI_GridBox box = UI_GridBox.Create(grid);
        box.SetSprite(sp);
        box.SetText(text);
        box.SetCount(count);
    }

    public void Open()
    {
        Game.Pause();
        XTween.CreateUIScale(gameObject, 0.5f);
    }

    public override void Close()
    {
        // A close tween that is already running turns repeated calls into no-ops, so Game.Recovery
        // and Destroy run once.
        if (closeXT)
            return;
        closeXT = XTween.CreateUIScale_End(gameObject, 0.5f);
        closeXT.E_OnRunEnd += Close_;
    }

    private void Close_(XTween xt)
    {
        Game.Recovery();
        Destroy(gameObject);
    }

}
