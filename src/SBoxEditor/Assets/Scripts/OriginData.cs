using UnityEngine;

/// <summary>
/// Data holder only. originPos is null until assigned.
/// </summary>
public class OriginData
{
    /// <summary>
    /// 关卡的原点坐标，原点的x,y为0
    /// </summary>
    public VectorData originPos;
}
