/*
 * Serialisable x, y, z holder that copies to and from Unity vectors. The two-argument constructor
 * leaves z at 0, and ToVector2 drops z.
 */
using UnityEngine;

/// <summary>
/// 可序列化的向量数据
/// </summary>
public class VectorData
{
    public float x;
    public float y;
    public float z;

    public VectorData()
    {
    }

    public VectorData(float x, float y)
    {
        this.x = x;
        this.y = y;
    }

    public VectorData(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public static VectorData Create(Vector3 v)
    {
        return new VectorData(v.x, v.y, v.z);
    }

    public void Set(Vector3 v)
    {
        x = v.x;
        y = v.y;
        z = v.z;
    }

    public Vector2 ToVector2()
    {
        return new Vector2(x, y);
    }

    public Vector3 ToVector3()
    {
        return new Vector3(x, y, z);
    }
}
