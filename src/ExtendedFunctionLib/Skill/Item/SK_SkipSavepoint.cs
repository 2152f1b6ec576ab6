using UnityEngine;

public class SK_SkipSavepoint : Skill
{
    public override void OnRun()
    {
        base.OnRun();

        isRunSuccess = true;

        if (Unit.triggerUnit == null)
        {
            isRunSuccess = false;
            return;
        }

        Player player = Unit.triggerUnit.GetPlayer();

        if (player != null)
        {
            SK_PlayerControl pc = (SK_PlayerControl)Unit.triggerUnit.GetSkill(typeof(SK_PlayerControl));
            if(pc != null && pc.IsCollisionGround() == false)
            {
                UI_InfoPanel.ClearAndAddInfo("不能在空中使用！");
                isRunSuccess = false;
                return;
            }

            SK_SaveSpawnPoint ssp = player.GetSpawnPointSkill();
            if (ssp != null && ssp.nextSaveSpawnPointSkill != null)
            {
                unit.SetPos(ssp.nextSaveSpawnPointSkill.unit.GetPos());
                SK_Interaction ti = (SK_Interaction)unit.GetSkill(typeof(SK_Interaction));
                if (ti)
                {
                    ti.OnExit_Unit(ssp.unit);
                    ti.OnEnter_Unit(ssp.nextSaveSpawnPointSkill.unit);
                    ti.KeyInputStart();
                }
            }
            else
            {
                isRunSuccess = false;
            }
        }
        else
        {
            isRunSuccess = false;
        }

        if(!isRunSuccess)
        {
            UI_InfoPanel.ClearAndAddInfo("目前无法跳转到下一个存档点！");
        }
    }
}
