/*
 * Holds the header and action list of one recorded unit, with the player identity and animation
 * used to rebuild it as a playback.
 */
using UnityEngine;

public class UnitRECInfo
{
	public int id;

	public int index;

	public string ani;

	public ColorData color;

	public int waitFrame;

	public string playerName;

	public string playerID;

	public int ver;

	public string gVer;

	public UnitRECAction[] uras;

	public void SetAni(Unit unit)
	{
		AnimationData unitAnimation = unit.GetUnitAnimation();
		if (unitAnimation != null)
		{
			this.ani = unitAnimation.id;
		}
	}

	/// <summary>
	/// A waitFrame of 0 makes the playback jump straight to each recorded position.
	/// </summary>
	public static UnitRECInfo Create(UserInfo user, UnitRECAction[] uras)
	{
		return new UnitRECInfo
		{
			playerID = user.id,
			playerName = user.name,
			waitFrame = 0,
			uras = uras
		};
	}
}
