/*
 * Declares an empty class with no fields or methods.
 */
using UnityEngine;
using System;
using Object = UnityEngine.Object;
using ArabicSupport;

public class TriggerFunction
{

}
