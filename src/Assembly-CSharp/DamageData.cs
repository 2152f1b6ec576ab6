/*
 * Wraps a damage amount for the function system. Each new instance writes itself into a static
 * field, so LastDamage returns the most recently created DamageData. SetDamageValue changes an
 * instance in place, so it also changes what LastDamage reports when that instance is the latest.
 */
using System;
using UnityEngine;

[FunctionClassInfo(Name = "伤害数据")]
public class DamageData 
{     
    // 伤害值
    public float damageValue;
    // 最后造成的伤害
    private static DamageData lastDamage;
    /// <summary>
    /// 构造
    /// </summary>
    /// <param name="damageValue">伤害值</param>
    public DamageData(float damageValue)
    {
        this.damageValue = damageValue;
        lastDamage = this;
    }

    [FunctionInfoAttribute(Name = "最后造成的伤害", Type = "R")]
    public static DamageData LastDamage()
    {
        return lastDamage;
    }

    /// <summary>
    /// 设置伤害值
    /// </summary>
    [FunctionInfoAttribute(Name = "设置伤害值", Text = "设置·的伤害值为·")]
    public void SetDamageValue(float value)
    {
        damageValue = value;
    }

    /// <summary>
    /// 获取伤害值
    /// </summary>
    [FunctionInfoAttribute(Name = "伤害值", Text = "·的伤害值", Type = "A")]
    public float GetDamageValue()
    {
        return damageValue;
    }
}
