using UnityEngine;

/// <summary>
/// Holds one path node's position as VectorData, used in PathData arrays.
/// </summary>
public class PathNodeData
{
    public VectorData pos;
}
