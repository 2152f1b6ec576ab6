/*
 * Matches a comma-separated list of types against a comma-separated list of targets, where a type
 * starting with '!' excludes a target.
 */
using System;

public class TargetTypeManager {

    /// <summary>
    /// 对{targetType}进行{type}的检测，{targetType}通过为true
    /// </summary>
    /// <param name="targetType"></param>
    /// <param name="type"></param>
    /// <returns></returns>
    public static bool Detection(string targetType, string type) {
        // A null type accepts every target, and a null target fails any non-null type.
        if (type == null) return true;
        if (targetType == null) return false;

        string[] targets = null;
        string[] types = null;

        // The list is split only when a comma appears after index 0, so a string starting with a
        // comma is kept as one entry.
        if (type.IndexOf(',') > 0) {
            types = type.Split(',');
        } else {
            types = new string[] { type };
        }

        if (targetType.IndexOf(',') > 0) {
            targets = targetType.Split(',');
        } else {
            targets = new string[] { targetType };
        }

        bool b = false;

        for (int i = 0; i < types.Length; i++) {
            for (int j = 0; j < targets.Length; j++) {
                //排除功能先检测
                if (types[i].IndexOf('!') == 0) {
                    if (types[i].Substring(1, types[i].Length - 1).Equals(targets[j])) {
                        return false;
                    }
                }
                if (types[i].Equals(targets[j])) {//进行检测
                    b = true;
                }
            }
        }
        return b;

    }

}
