/*
 * The constructor builds a private map from ID to GameInternalData. Its only entry, "L1", allows
 * just the object ID "wall_1".
 */
using System.Collections.Generic;
using UnityEngine;

public class GameInternalDataManager
{
    public GameInternalDataManager()
    {
        Dictionary<string, GameInternalData> _dic = new Dictionary<string, GameInternalData>();

        _dic.Add("L1", new GameInternalData { availableData = new string[] { "wall_1" } });

        dic = _dic;

    }
    private Dictionary<string, GameInternalData> dic;
}
