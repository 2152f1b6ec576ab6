/*
 * An empty subclass of FunctionRoot_Action that declares no members.
 */
using UnityEngine;

public class UIFunction : FunctionRoot_Action
{


}
