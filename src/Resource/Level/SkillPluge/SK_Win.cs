/*
 * Level exit: a matching unit that interacts ends the level with a win. When networked, only the
 * local player's unit triggers the networked win; offline, the plain win is used. In Competitive
 * mode the unit is deleted afterwards.
 */
using UnityEngine;


[SkillInfo(Name = "出口", AffectTargetType = "Player")]
public class SK_Win : InteractiveSkill
{
	[Info(Name = "返回信息")] public string returnInfo;
	[Info(Name = "不记录通关信息")] public bool notUCI;  // 不记录玩家通关信息



	protected override void OnInit()
	{
		if(c2d)
		{
			c2d.isTrigger = true;
		}
	}


	public override string GetPromptText()
	{
		return "@<InteractionWin>";
	}

	public override void OnInteraction(Unit target)
	{
		base.OnInteraction(target);

		if(TargetDetection(target))
		{
			if(notUCI)// 道具不会记录
			{
				Game.isUseItem = true;
			}

			GameWorld.levelReturnInfo = returnInfo;
			// triggerPlayer is set only for the duration of the win call and cleared right after
			// it.
			Player.triggerPlayer = target.GetPlayer();

			if(NetManager.GetInstance().IsConnect())
			{
				if(target.GetPlayer().IsLocalPlayer)
				{
					Game.Win_Net(target.GetPlayer());
				}
			}
			else Game.Win();

			Player.triggerPlayer = null;

			if(Game.GetInstance().gameMode == GameMode.Competitive)
			{
				target.Delete();
			}
		}
	}
}
