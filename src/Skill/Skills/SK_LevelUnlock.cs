/*
 * Trade skill that unlocks an SK_LoadGame skill, taken from this unit or else from unlockLevel. An
 * earlier trade recorded in archive data (ti) unlocks it again on start; otherwise a successful
 * trade does.
 */
using UnityEngine;

/// <summary>
/// 关卡解锁
/// </summary>
[SkillInfo(Name = "关卡解锁")]
public class SK_LevelUnlock : TradeSkill {

	[Info(Name = "解锁的关卡")]
	public Unit unlockLevel;
	public override string GetPromptText ()
	{
		return "解锁关卡\n"+base.GetPromptText();
	}
	protected override void OnStart ()
	{
		base.OnStart ();
		sk = (SK_LoadGame)unit.GetSkill(typeof(SK_LoadGame));
		if(sk)
		{
			// A load-game skill on this same unit stays non-interactive until unlocked.
			sk.CanInteractive = false;
		}else if(unlockLevel!=null){
			sk = (SK_LoadGame)unlockLevel.GetSkill(typeof(SK_LoadGame));
		}
		if(ti!=null)
		{
			Unlock();
		}
	}
	public override void OnSuccessTrade(GameResourceData grd)
	{
		base.OnSuccessTrade (grd);
		Unlock();
	}


	void Unlock()
	{
		if(sk != null)
		{
			sk.initLock = false;
			sk.CanInteractive = true;
			sk.SetLockStatus(false);
			unit.RemoveSkill(this);
			unit.SetCollisionEnabled(false);
			unit.SetCollisionEnabled(true);
		}
	}
	SK_LoadGame sk;
}
