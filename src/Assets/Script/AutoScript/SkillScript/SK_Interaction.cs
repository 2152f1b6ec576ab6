/*
 * Lets the owning unit interact with nearby units through the configured key. OnEnter_Unit
 * records, for each unit entered, the last of its interactive skills that currently allows
 * interaction, and OnExit_Unit drops that entry. KeyInputStart runs the first recorded skill whose
 * target check passes. Around the interaction it sets the static trigger and target units, fires
 * the Interaction unit event first on this unit and then on the other unit with the roles swapped,
 * and clears both statics afterwards.
 */
using UnityEngine;
using System.Collections.Generic;

//玩家交互
[SkillInfo(Name = "玩家交互")]
public class SK_Interaction : Skill
{
    [Info(Name = "交互按键")]
    public ControlKey interactionCK = ControlKey.Interaction;
    string promptText = "@<InteractionHelp>";
    Unit targetUnit;
    InteractiveSkill isk;
    /// <summary>
    /// Maps each unit currently in contact to the interactive skill chosen for it on entry.
    /// </summary>
    Dictionary<Unit, InteractiveSkill> dic = new Dictionary<Unit, InteractiveSkill>();

    protected override void SetControlKey()
    {
        base.SetControlKey();
        AddControlKey(interactionCK);
    }

    public override void KeyInputStart()
    {
        base.KeyInputStart();
        // Input is ignored while the game is paused at time scale zero.
        if (Time.timeScale == 0)
            return;
        foreach (InteractiveSkill isk in dic.Values)
        {
            if (isk != null)
            {
                if (isk.TargetDetection(unit, isk.InteractiveUnitTargetType))
                {
                    if (isk.CanInteractive)
                    {
                        isk.OnInteraction(unit);
                        Unit.triggerUnit = unit;
                        if (isk != null && isk.unit != null)
                            Unit.targetUnit = isk.unit;
                        unit.RunUnitEvnet(UnitEvent.Interaction);
                        if (isk != null && isk.unit != null)
                        {
                            Unit.triggerUnit = isk.unit;
                            Unit.targetUnit = unit;
                            isk.unit.RunUnitEvnet(UnitEvent.Interaction);
                        }
                        Unit.triggerUnit = null;
                        Unit.targetUnit = null;
                        // Only one interaction runs per key press.
                        break;
                    }
                }
            }
        }
    }

    public override void OnEnter_Unit(Unit targetUnit)
    {
        base.OnEnter_Unit(targetUnit);
        isk = null;
        Skill[] sks = targetUnit.GetAllSkill();
        //首次进入所有
        for (int i = 0; i < sks.Length; i++)
        {
            if (sks[i] is InteractiveSkill)
                ((InteractiveSkill)sks[i]).OnFirstEnter_InteractiveUnit(unit);
        }
        //进入
        for (int i = 0; i < sks.Length; i++)
        {
            // Later matches overwrite earlier ones, so the last interactive skill that allows
            // interaction wins.
            if (sks[i] is InteractiveSkill && ((InteractiveSkill)sks[i]).CanInteractive)
                isk = (InteractiveSkill)sks[i];
        }
        if (isk != null)
        {
            this.targetUnit = targetUnit;
            // If the unit is already recorded, its first stored skill is kept.
            if (!dic.ContainsKey(targetUnit))
                dic.Add(targetUnit, isk);
            isk.OnEnter_InteractiveUnit(unit);
        }
    }

    public override void OnExit_Unit(Unit targetUnit)
    {
        base.OnExit_Unit(targetUnit);
        if (dic.ContainsKey(targetUnit))
        {
            this.targetUnit = null;
            isk = dic[targetUnit];
            if (isk != null)
            {
                isk.OnExit_InteractiveUnit(unit);
                isk = null;
            }
            dic.Remove(targetUnit);
        }
    }
}
