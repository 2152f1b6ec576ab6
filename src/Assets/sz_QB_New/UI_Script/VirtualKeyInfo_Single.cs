/*
 * Layout and transparency settings for one virtual key. The S_ alphas are saved with the layout,
 * while defAlpha and clickAlpha are runtime defaults left out of JSON; -1 marks an alpha as unset.
 */
using UnityEngine;
using Newtonsoft.Json;

public class VirtualKeyInfo_Single {
    public string key;
    [Info(Name = "大小")]
    public float size;
    [Info(Name = "坐标")]
    public VectorData pos;

    [Info(Name = "默认按键透明度")]
    public float S_DefAlpha = -1;
    [Info(Name = "按下按键透明度")]
    public float S_ClickAlpha = -1;

    [JsonIgnore]
    public float defAlpha = -1;
    [JsonIgnore]
    public float clickAlpha = -1;

    public void SetDefAlpha(float alpha)
    {
        defAlpha = alpha;
    }

    public void SetClickAlpha(float alpha)
    {
        clickAlpha = alpha;
    }

    public void Copy(VirtualKeyInfo_Single vki)
    {
        // A null source leaves everything as it is; key and the S_ alphas are never copied.
        if(vki!=null)
        {
            pos = vki.pos;
            size = vki.size;
            defAlpha = vki.defAlpha;
            clickAlpha = vki.clickAlpha;
        }
    }
}
