using UnityEngine;

/// <summary>
/// Declares PathDataArray with no members; LevelData holds one as pda.
/// </summary>
public class PathDataArray
{
}
