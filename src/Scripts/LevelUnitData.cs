/*
 * A plain record of a unit's path plus its position, scale and rotation as VectorData.
 */
using UnityEngine;

public class LevelUnitData
{
    public string path;
    public VectorData pos;
    public VectorData scale;
    public VectorData rotate;
}
