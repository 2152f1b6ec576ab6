/*
 * Labels one script entry for the editor with a display name, a sentence template in Text, a help
 * text in Explain, a classification and a type tag. It is applied to methods and, in
 * EventFunctionManager, to a static event with Type "E".
 */
using System;
public class FunctionInfoAttribute : Attribute
{
    private string name;
    private string classify;
    private string text;
    private string explain;
    private string type;

    public FunctionInfoAttribute()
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

    public string Classify
    {
        get
        {
            return this.classify;
        }
        set
        {
            this.classify = value;
        }
    }

    public string Text
    {
        get
        {
            return this.text;
        }
        set
        {
            this.text = value;
        }
    }

    public string Explain
    {
        get 
        {
            return this.explain;
        }
        set 
        {
            this.explain = value;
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
}
