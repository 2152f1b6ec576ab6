/*
 * Owns the playbacks built from records and runs them each physics step. The player can lock a
 * live unit onto one playback and cycle it through the others with the left and right keys,
 * wrapping at both ends. A switch detaches the unit from the old playback before attaching it to
 * the new one. Destroyed playbacks are pruned from the list as they are found.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitPlaybackManager : MonoBehaviour
{
	private Unit playerUnit;

	private UnitPlayback cup;

	private List<UnitPlayback> upList = new List<UnitPlayback>();

	private static UnitPlaybackManager instance = null;

	/// <summary>
	/// Unlike UnitManager, the created object isn't kept across scene loads.
	/// </summary>
	public static UnitPlaybackManager GetInstance()
	{
		if (UnitPlaybackManager.instance == null)
		{
			UnitPlaybackManager.instance = new GameObject("UnitPlaybackManager").AddComponent<UnitPlaybackManager>();
		}
		return UnitPlaybackManager.instance;
	}

	/// <summary>
	/// Each non-null record becomes a playback, fast-forwarded to the given frame.
	/// </summary>
	public static UnitPlaybackManager Create(UnitRECInfo[] uris, int frame)
	{
		for (int i = 0; i < uris.Length; i++)
		{
			if (uris[i] != null)
			{
				UnitPlayback unitPlayback = UnitPlayback.Create(uris[i]);
				UnitPlaybackManager.GetInstance().upList.Add(unitPlayback);
				unitPlayback.SetFrame(frame);
			}
		}
		return UnitPlaybackManager.GetInstance();
	}

	/// <summary>
	/// Makes the unit active and invincible, then attaches it to the current playback if there is
	/// one.
	/// </summary>
	public void LockUnitPlayback(Unit playerUnit)
	{
		if (playerUnit == null)
		{
			return;
		}
		this.playerUnit = playerUnit;
		Game.Recovery();
		playerUnit.SetActive(true);
		SK_UnitAttribute sk_UnitAttribute = (SK_UnitAttribute)playerUnit.AddSkill(typeof(SK_UnitAttribute));
		sk_UnitAttribute.SetInvincible(true);
		if (this.GetCurrentUnitPlayback() != null)
		{
			this.GetCurrentUnitPlayback().SetAssUnit(playerUnit);
		}
	}

	/// <summary>
	/// Falls back to the first playback when none has been chosen or the chosen one was destroyed.
	/// </summary>
	public UnitPlayback GetCurrentUnitPlayback()
	{
		if (this.cup == null && this.upList.Count > 0)
		{
			this.cup = this.upList[0];
		}
		return this.cup;
	}

	private void FixedUpdate()
	{
		for (int i = 0; i < this.upList.Count; i++)
		{
			if (this.upList[i] == null)
			{
				this.upList.RemoveAt(i);
				i--;
			}
			else
			{
				this.upList[i].Run(false);
			}
		}
	}

	private void Update()
	{
		if (this.playerUnit != null)
		{
			int num = 0;
			if (XInput.IsPressKey(KeyCode.LeftArrow, 0) || XInput.IsPressKey(KeyCode.A, 0))
			{
				num = -1;
			}
			else if (XInput.IsPressKey(KeyCode.RightArrow, 0) || XInput.IsPressKey(KeyCode.D, 0))
			{
				num = 1;
			}
			if (num != 0)
			{
				for (int i = 0; i < this.upList.Count; i++)
				{
					if (this.upList[i] == null)
					{
						this.upList.RemoveAt(i);
						i--;
					}
				}
				if (this.cup != null)
				{
					this.cup.SetAssUnit(null);
				}
				// Moves to a neighbour of the current playback. For example, with 3 playbacks,
				// right from index 2 goes to index 0, and left from index 0 goes to index 2.
				for (int j = 0; j < this.upList.Count; j++)
				{
					if (this.upList[j] == this.cup)
					{
						if (num == 1)
						{
							if (j < this.upList.Count - 1)
							{
								this.cup = this.upList[j + 1];
								break;
							}
							this.cup = this.upList[0];
							break;
						}
						else if (num == -1)
						{
							if (j > 0)
							{
								this.cup = this.upList[j - 1];
								break;
							}
							this.cup = this.upList[this.upList.Count - 1];
							break;
						}
					}
				}
				// If the current playback was no longer in the list, the first one is used.
				if (this.cup == null)
				{
					this.cup = this.GetCurrentUnitPlayback();
				}
				if (this.cup != null)
				{
					this.cup.SetAssUnit(this.playerUnit);
				}
			}
		}
	}

	public void UnPause()
	{
		for (int i = 0; i < this.upList.Count; i++)
		{
			if (this.upList[i] != null)
			{
				this.upList[i].UnPause();
			}
		}
	}

	public void Pause()
	{
		for (int i = 0; i < this.upList.Count; i++)
		{
			if (this.upList[i] != null)
			{
				this.upList[i].Pause();
			}
		}
	}
}
