/*
 * Declares ObjectAttributesEnum as an EnumValue subclass with no members of its own.
 */
using UnityEngine;

public class ObjectAttributesEnum : EnumValue
{
}
