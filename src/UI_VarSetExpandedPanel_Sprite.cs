/*
 * Opens the sprite panel and reports the chosen sprite's id as a confirmed result.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_VarSetExpandedPanel_Sprite:UI_VarSetExpandedPanel
{
    public override void Init()
    {
        base.Init();
        labelName = "图片精灵";
    }
    
    public void OnClickSceneSelect()
    {
        UI_SpritePanel.Create(OnSelectSpriteEnd);
    }
    
    void OnSelectSpriteEnd(SpriteData sp)
    {
        SetEnd(sp.id, true);
    }
}
