/*
 * After the base trade handling, each successful trade permanently deletes the unit.
 */
using UnityEngine;

/// <summary>
/// 交易完成 删除自己
/// </summary>
public class SK_TradeDelete : TradeSkill {

	public override void OnSuccessTrade(GameResourceData grd)
	{
		base.OnSuccessTrade (grd);
		unit.PermanentlyDelete();
	}
}
