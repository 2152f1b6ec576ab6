/*
 * Holds a path's ID, its node positions in array order, and whether it loops.
 */
using UnityEngine;

public class PathData
{
    public string ID;
    public PathNodeData[] pndArray;

    public bool isLoop;
}
