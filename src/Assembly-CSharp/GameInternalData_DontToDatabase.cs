/*
 * GameInternalData decides by ID which object data is allowed, using a deny list, an allow list
 * and an edit flag.
 */
using UnityEngine;

public class GameInternalData
{
    public GameInternalData()
    {

    }
    public string[] availableData;
    public string[] unavailableData;
    public bool canEdit;

    /// <summary>
    /// A null od is never allowed. When unavailableData is set, availableData is ignored and
    /// anything not on the deny list passes. Otherwise a set availableData works as an allow list,
    /// and with neither list everything passes. For example, with availableData {"wall_1"} an od.id
    /// of "wall_2" returns false.
    /// </summary>
    public bool DataIsAvailable(ObjectData od)
    {
        if(od == null)
        {
            return false;
        }
        if (unavailableData != null)
        {
            for (int i = 0; i < unavailableData.Length; i++)
            {
                if (unavailableData[i] == od.id)
                {
                    return false;
                }
            }
        }else if(availableData != null)
        {
            for (int i = 0; i < availableData.Length; i++)
            {
                if (availableData[i] == od.id)
                {
                    return true;
                }
            }
            return false;
        }
        return true;
    }
}
