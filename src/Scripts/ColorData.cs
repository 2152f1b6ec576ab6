/*
 * Stores a Unity Color as integer 0–255 channels, converting with Set and ToColor.
 */
using UnityEngine;

/// <summary>
/// 可序列化的颜色数据(0-255)
/// </summary>
public class ColorData
{
    public int r;
    public int g;
    public int b;
    public int a;

    public ColorData() { }

    public ColorData(int r, int g, int b, int a)
    {
        this.r = r;
        this.g = g;
        this.b = b;
        this.a = a;
    }

    public void Set(Color c)
    {
        // The cast truncates, so 0.999 becomes 254 and a round trip can lose one step.
        r = (int)(c.r * 255);
        g = (int)(c.g * 255);
        b = (int)(c.b * 255);
        a = (int)(c.a * 255);
    }

    public Color ToColor()
    {
        return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
    }
}
