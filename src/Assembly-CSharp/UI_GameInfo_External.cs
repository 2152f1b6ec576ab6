/*
 * Shows a game's icon, its name with the author in red, and its description. Given null, it falls
 * back to empty text and the default sprite, and Start applies that fallback while the icon still
 * holds the null sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_GameInfo_External : MonoBehaviour
{
    public Sprite defSprite;

    public Image iconImage;
    public Text nameText;
    public Text describeText;

    void Start()
    {
        if (iconImage.sprite == SpriteManager.GetNullSprite())
        {
            Set(null);
        }
    }

    public void Set(GameInfo gi)
    {
        if (gi == null)
        {            
            nameText.text = string.Empty;
            describeText.text = string.Empty;
            iconImage.sprite = defSprite;

            return;
        }

        var gid = gi.gid;
        var egid = gi.egid;

        nameText.text = gid.name + " - [<color=#FF0033>" + gid.author + "</color>]";
        describeText.text = egid.describe;
        iconImage.sprite = gi.icon;
    }

}
