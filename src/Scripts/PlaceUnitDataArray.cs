/*
 * Builds a level's placed-unit data from its live PlaceUnit objects. For each unit it writes the
 * current transform, sprite size and flip state back into the unit's own PlaceUnitData, sets an
 * empty attribute array to null, and links the unit to the level. pudArray holds those same
 * objects in puList order.
 */
using System.Linq;
using UnityEngine;
using System.IO;

public class PlaceUnitDataArray
{
    public PlaceUnitData[] pudArray;

    public static PlaceUnitDataArray Create(Level level)
    {
        PlaceUnit[] puArray = level.puList.ToArray();
        PlaceUnitDataArray pada = new PlaceUnitDataArray();
        pada.pudArray = new PlaceUnitData[puArray.Length];

        for (int j = 0; j < pada.pudArray.Length; j++)
        {
            // Position is local to the parent transform, while rotation uses world eulerAngles.
            puArray[j].pud.pos = VectorData.Create(puArray[j].transform.localPosition);
            puArray[j].pud.rotate = VectorData.Create(puArray[j].transform.eulerAngles);
            // Goes through the size setter, so a size equal to the unit type's default is stored
            // as null.
            puArray[j].pud.size = VectorData.Create(puArray[j].pus.spriteSize);
            puArray[j].pud.flipX = puArray[j].pus.sr.flipX;
            puArray[j].pud.flipY = puArray[j].pus.sr.flipY;
            if (puArray[j].pud.oada != null)
                if (puArray[j].pud.oada.oadArray.Length <= 0)
                    puArray[j].pud.oada = null;

            puArray[j].SetLevel(level);
            pada.pudArray[j] = puArray[j].pud;
        }

        return pada;
    }
}
