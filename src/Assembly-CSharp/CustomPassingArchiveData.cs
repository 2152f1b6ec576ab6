/*
 * CustomPassingArchiveData maps string keys to CustomPassingData entries. Lookups and removals
 * with a null or unknown key do nothing or return null, and Add overwrites an existing key.
 * CustomPassingData holds one challenge's counters, level infos, clearance records and saved
 * resources.
 */
using UnityEngine;
using System.Collections.Generic;

public class CustomPassingArchiveData{

	public string type;

	public string name;

	public Dictionary<string, CustomPassingData> dic = new Dictionary<string, CustomPassingData> ();


	public CustomPassingArchiveData ()
	{
	}


	public CustomPassingData GetCustomPassingData (string key)
	{
		if (key == null)
			return null;

		if (!dic.ContainsKey (key))
			return null;

		
		return dic [key];
	}

	public void RemoveCustomPassingData (string key)
	{
		if (key != null && dic.ContainsKey (key))
			dic.Remove (key);
	}

	public void Add (string key, CustomPassingData value)
	{
		if (key == null)
			return;

		// Overwriting here keeps Add from throwing on a duplicate key, as Dictionary.Add would.
		if (dic.ContainsKey (key))
			dic [key] = value;
		else
			dic.Add (key, value);
	}
	
}


public class CustomPassingData{

	public string type = string.Empty;

	public string name = string.Empty;

	public int reLevelCount;
	public int arrayCount;
	public int maxDeath;
	public int maxTime;

	public Dictionary<string, GameArchiveData.ClearanceData> clearanceDataDic = new Dictionary<string, GameArchiveData.ClearanceData>();

	public string text;

	public GameInfoData[] gids;

	public bool isWin;

	public GameResourceData[] grds;

}
