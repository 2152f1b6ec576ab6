/*
 * Holds a unit's hit points as one public double field.
 */
using UnityEngine;
using Newtonsoft.Json;

public class UnitAttribute
{
	public double hp;
}
