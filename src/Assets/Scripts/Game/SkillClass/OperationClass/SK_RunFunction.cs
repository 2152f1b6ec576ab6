/// <summary>
/// Runs the action array each time any unit enters, with no target-type check.
/// </summary>
public class SK_RunFunction : Skill
{
    public FunctionDataArray action;
    public FunctionData function;

    public SK_RunFunction()
    {
    }

    protected override void OnInit()
    {
    }

    public override void OnEnter_Unit(Unit unit)
    {
        base.OnEnter_Unit(unit);
        action.Run();
    }
}
