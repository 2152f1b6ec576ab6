/*
 * Describes a level's icon, description, minimap image, player limit and three star records.
 * GetIconSprite uses the icon or icon path only when useMiniMap is off and one of them is set,
 * preferring the icon. Otherwise it builds a sprite from the stored minimap bytes. The star
 * getters return the first positive time or death value among the records, or 0.
 */
using UnityEngine;

public class ExtendedGameInfoData
{
    public string iconPath;
    public SpriteData icon = null;

    public string describe = "无描述信息";
    public string id;
    public bool useMiniMap = true;
    public byte[] miniMapData;
    public int miniMapWidth;
    public int miniMapHeight;

    public int maxPlayerNumber = -1;

    /// <summary>
    /// Not serialized, so a loaded object always starts with three default records.
    /// </summary>
    [Newtonsoft.Json.JsonIgnoreAttribute]
    public StarData[] sdArray = new StarData[3]{
        new StarData(),
        new StarData(),
        new StarData(),
    };

    public Sprite GetIconSprite()
    {
        if (!useMiniMap)
        {
            if (iconPath != null || icon != null)
            {
                if (icon != null)
                {
                    return icon.GetSprite();
                }
                else
                {
                    return SpriteManager.Spda.GetSprite(iconPath);
                }
            }
        }

        // LoadImage decodes PNG or JPG bytes and resizes the texture to the image, so the stored
        // width and height only set its initial size.
        Texture2D texture = new Texture2D(miniMapWidth, miniMapHeight);
        texture.LoadImage(miniMapData);
        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        return sprite;
    }

    public float GetStarTime()
    {
        for (int i = 0; i < sdArray.Length; i++)
        {
            if (sdArray[i].time > 0)
            {
                return sdArray[i].time;
            }
        }
        return 0;
    }

    public float GetStarDeath()
    {
        for (int i = 0; i < sdArray.Length; i++)
        {
            if (sdArray[i].death > 0)
            {
                return sdArray[i].death;
            }
        }
        return 0;
    }
}
