/*
 * Global virtual-key layout settings kept as one cached instance. Get returns it, loading it from
 * InternalData under a fixed key or creating defaults on first use. Set replaces the cached
 * instance without saving, and Save writes it back and then raises E_OnSave.
 */
using UnityEngine;
using System.Collections.Generic;

public class VirtualKeyInfo {

    const string VKI = "[VirtualKeyInfo_New]";

    [Info(Name = "使用十字按键")]
    public bool useDK;

    public bool useOldMoveKey;
    public bool useVR;
    [Info(Name = "控制按键大小比例")]
    public float controlVKSizeRatio = 1f;
    [Info(Name = "移动按键大小比例")]
    public float moveVKSizeRatio = 1f;
    public float moveVRSizeRatio = 1f;

    [Info(Name = "默认按键透明度")]
    public float defVKAlpha = 0.5f;
    [Info(Name = "按下按键透明度")]
    public float clickVKAlpha = 1;

    public List<VirtualKeyInfo_Single> vkiList;

    public bool UseDirectionKey()
    {
        // The local flag wins; otherwise the game-wide setting from GameData decides, and without
        // GameData the answer is false.
        if (useDK)
            return true;
        if (GameData.GetInstance() != null)
            return GameData.GetInstance().Gatd.useDK;
        return false;
    }

    static VirtualKeyInfo vki;

    public static Data.D_Void E_OnSave;

    public static void Set(VirtualKeyInfo vki)
    {
        VirtualKeyInfo.vki = vki;
    }

    public static VirtualKeyInfo Get()
    {
        if (vki != null)
            return vki;
        if (!InternalData.IsExists(VKI))
            vki = new VirtualKeyInfo();
        else
            vki = InternalData.Load<VirtualKeyInfo>(VKI);
        return vki;
    }

    public static void Save()
    {
        if (vki != null)
            InternalData.Save(VKI, vki);

        // Raised even when nothing was cached to save.
        if (E_OnSave != null)
            E_OnSave();
    }
}
