/*
 * Holds an integer grid position. Create truncates each Vector3 component toward zero (-1.7
 * becomes -1), and the To methods convert back through Tool.GridPosToWorldPos.
 */
using UnityEngine;

public class GridVectorData
{
    public int x;
    public int y;
    public int z;

    public static GridVectorData Create(Vector3 v)
    {
        return new GridVectorData()
        {
            x = (int)v.x,
            y = (int)v.y,
            z = (int)v.z
        };
    }

    public Vector2 ToVector2()
    {
        return Tool.GridPosToWorldPos(new Vector2(x, y));
    }

    public Vector3 ToVecotr3()
    {
        return Tool.GridPosToWorldPos(new Vector3(x, y, z));
    }
}
