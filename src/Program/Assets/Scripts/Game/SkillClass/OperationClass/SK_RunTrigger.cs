/*
 * Runs the action array, if assigned, whenever any unit enters, without checking the unit's type.
 */
using UnityEngine;

public class SK_RunTrigger : Skill
{
    [Info(Name = "动作")]
    public ActionDataArray ada;

    public SK_RunTrigger()
    {
    }

    public override void OnEnter_Unit(Unit targetUnit)
    {
        base.OnEnter_Unit(targetUnit);

        if (ada != null)
        {
            ada.Run();
        }
    }
}
