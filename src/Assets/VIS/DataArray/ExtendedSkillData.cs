/*
 * Named skill values kept in four typed dictionaries. Missing names return fallbacks: "Null" for
 * strings, 159753 for doubles and ints, and false for bools. A stored value equal to a fallback
 * therefore looks missing, so check the dictionary directly when that matters.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ExtendedSkillData
{
    public Dictionary<string, string> dicS = new Dictionary<string, string>();
    public Dictionary<string, double> dicD = new Dictionary<string, double>();
    public Dictionary<string, int> dicI = new Dictionary<string, int>();
    public Dictionary<string, bool> dicB = new Dictionary<string, bool>();

    public string GetS(string name)
    {
        if (dicS.ContainsKey(name))
        {
            return dicS[name];
        }
        return "Null";
    }
    public double GetD(string name)
    {
        if (dicD.ContainsKey(name))
        {
            return dicD[name];
        }
        return 159753;
    }
    public int GetI(string name)
    {
        if (dicI.ContainsKey(name))
        {
            return dicI[name];
        }
        return 159753;
    }
    public bool GetB(string name)
    {
        if (dicB.ContainsKey(name))
        {
            return dicB[name];
        }
        return false;
    }

    public void Clear()
    {
        dicB.Clear();
        dicD.Clear();
        dicI.Clear();
        dicS.Clear();
    }
}
