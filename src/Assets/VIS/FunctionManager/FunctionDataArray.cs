/// <summary>
/// Holds an ordered block of FunctionData steps; the Action, Event and Condition subclasses only
/// set a display name and type code from their constructors. Run executes open steps in order. An
/// S_Break step stops the run. An S_Wait step with a positive float saves the next index and starts
/// a Timer whose callback resumes from there. CheckingCondition runs each open step and fails on
/// the first false result. Delete cancels a pending wait, resets the resume index, and invokes then
/// drops De_OnDelete.
/// </summary>
public class ActionDataArray : FunctionDataArray
{
    public ActionDataArray()
    {
        Set();
    }

    public override void Set()
    {
        name = "动作";
        type = "A";
    }
}
public class EventDataArray : FunctionDataArray
{
    public EventDataArray()
    {
        Set();
    }

    public override void Set()
    {
        name = "事件";
        type = "E";
    }
}
public class ConditionDataArray : FunctionDataArray
{
    public ConditionDataArray()
    {
        Set();
    }

    public override void Set()
    {
        name = "条件";
        type = "C";
    }
}

public class FunctionDataArray
{
    /// <summary>
    /// Incremented per construction and decremented by the finalizer, so it counts instances not
    /// yet finalized, across all subclasses.
    /// </summary>
    private static int count = 0;
    ~FunctionDataArray()
    {
        count--;
    }

    [Newtonsoft.Json.JsonPropertyAttribute(PropertyName = "f")]
    public FunctionData[] fdArray;

    [Newtonsoft.Json.JsonIgnoreAttribute]
    public string name = "动作";

    [Newtonsoft.Json.JsonPropertyAttribute(PropertyName = "t")]
    public string type = "A";

    public Data.D_Void De_OnDelete;

    public bool isDelete;

    public FunctionDataArray()
    {
        count++;
    }

    /// <summary>
    /// The new object shares this fdArray reference, so step changes made through either object
    /// show in both.
    /// </summary>
    public EventDataArray ToEventDataArray()
    {
        return new EventDataArray()
        {
            fdArray = fdArray,
        };
    }
    public ConditionDataArray ToConditionDataArray()
    {
        return new ConditionDataArray()
        {
            fdArray = fdArray,
        };
    }
    public ActionDataArray ToActionDataArray()
    {
        return new ActionDataArray()
        {
            fdArray = fdArray,
        };
    }

    public virtual void Set()
    {

    }
    /// <summary>
    /// Labels the block by its first step's kind.
    /// </summary>
    public string GetValueText()
    {
        if (fdArray != null && fdArray.Length > 0)
        {
            return name + "(" + fdArray[0].GetTypeText() + ")";
        }
        else
        {
            return "空的函数组";
        }
    }

    /// <summary>
    /// A null block passes; closed steps are skipped and non-bool results ignored. Each open step
    /// must return a non-null value, since GetType is called on it.
    /// </summary>
    public bool CheckingCondition()
    {
        if (fdArray == null)
        {
            return true;
        }
        for (int i = 0; i < fdArray.Length; i++)
        {
            if (fdArray[i].isClose)
            {
                continue;
            }
            object obj = fdArray[i].Run(null);
            if (obj.GetType() == typeof(bool))
            {
                if (!(bool)obj)
                {
                    return false;
                }
            }
        }
        return true;
    }



    public enum SystemInstruction
    {
        Break,
    }

    /// <summary>
    /// 删除执行
    /// </summary>
    public void Delete()
    {
        // isDelete is cleared again by the next Run.
        isDelete = true;
        runIndex = 0;
        if (waitTimer != null)
        {
            waitTimer.Delete();
        }
        if (De_OnDelete != null)
        {
            De_OnDelete();
        }
        De_OnDelete = null;
    }
    public void Init()
    {
        Delete();
    }

    /// <summary>
    /// Static; holds the running block only while a step runs without a trigger, and null
    /// otherwise.
    /// </summary>
    private static FunctionDataArray currentRunFDA;
    public static FunctionDataArray GetCurrentRunFDA()
    {
        return currentRunFDA;
    }

    int runIndex;
    Timer waitTimer;
    /// <summary>
    /// Timer callback. It resumes without a trigger, so steps after a wait get td null even if the
    /// run began with one.
    /// </summary>
    private void WaitEnd()
    {
        Run();
    }
    /// <summary>
    /// Static, so one flag serves every block; each Run clears it at the start.
    /// </summary>
    static bool isBreak;

    public void Run(TriggerData td = null)
    {
        if (fdArray == null)
        {
            return;
        }
        if (waitTimer != null)
        {
            waitTimer.Delete();
            waitTimer = null;
        }
        int startIndex = 0;
        // The saved index is used once and reset, so the next plain Run starts from the beginning.
        if (runIndex > 0)
        {
            startIndex = runIndex;
            runIndex = 0;
        }
        isBreak = false;
        isDelete = false;

        for (int i = startIndex; i < fdArray.Length; i++) 
        {
            if (isBreak)
            {
                break;
            }
            FunctionData fd = fdArray[i];
            if (!fd.isClose)
            {
                if (fd.name == "S_Break")
                {
                    isBreak = true;
                    break;
                }
                // Example: with steps [A, Wait 2, B], A runs, runIndex becomes 2 and a 2-second
                // timer ends the run; WaitEnd then runs B. A non-float or non-positive wait
                // argument lets the S_Wait step run as a normal call.
                if (fd.name == "S_Wait")
                {
                    if (fd.varDataArray != null && fd.varDataArray.Length > 0)
                    {
                        VarData vd = fd.varDataArray[0];
                        if (vd.Get(false) is float)
                        {
                            float value = (float)vd.Get(false);
                            if (value > 0)
                            {
                                runIndex = i + 1;
                                if (waitTimer == null)
                                {
                                    waitTimer = Timer.Create(WaitEnd, value);
                                }
                                else
                                {
                                    waitTimer.SetRemainingTime(value);
                                }
                                break;
                            }
                        }
                    }
                }
                if (td == null)
                {
                    currentRunFDA = this;
                }
                else
                {
                    currentRunFDA = null;
                }
                fdArray[i].Run(td);
                currentRunFDA = null;
            }
        }
    }
}

public class FunctionData_Return : FunctionData
{
    public FunctionData_Return()
    {

    }

}
