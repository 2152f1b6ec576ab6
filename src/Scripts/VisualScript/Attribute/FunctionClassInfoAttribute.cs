/*
 * Tags a class of script functions with a display name, a type tag and an ordering index.
 */
using System;

public class FunctionClassInfoAttribute : Attribute
{
    private string name;
    /// <summary>
    /// These are the defaults when a property is left unset; ConditionFunction sets Type to "R".
    /// </summary>
    private string type = "A";
    private int index = -1;

    public FunctionClassInfoAttribute()
    {

    }

    public string Name
    {
        get
        {
            return this.name;
        }
        set
        {
            this.name = value;
        }
    }

    public string Type
    {
        get
        {
            return this.type;
        }
        set
        {
            this.type = value;
        }
    }

    public int Index
    {
        get
        {
            return this.index;
        }
        set
        {
            this.index = value;
        }
    }
}
