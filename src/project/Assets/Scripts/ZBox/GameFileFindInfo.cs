/*
 * Describes a found game file with its tag fields and maps enum members to their Info display
 * names. GetEnumName fills one static dictionary on its first call, keyed by enum type name plus
 * member name, and answers every later call from it.
 */
using System;
using System.Collections.Generic;

public class GameFileFindInfo
{
	public enum GameProcess
	{
		[Info(Name = "不选择")]
		None,
		[Info(Name = "短流程")]
		ShortProcess,
		[Info(Name = "中等流程")]
		MediumProcess,
		[Info(Name = "长流程")]
		LongProcess
	}

	public enum GameType
	{
		[Info(Name = "无")]
		None,
		[Info(Name = "常规")]
		OL,
		[Info(Name = "坑向")]
		KL
	}

	public enum GameDifficulty
	{
		[Info(Name = "无")]
		None,
		[Info(Name = "简单")]
		Easy,
		[Info(Name = "中等")]
		Medium,
		[Info(Name = "困难")]
		Hard,
		[Info(Name = "受苦")]
		Suffer
	}

	public GameSearchInfo gsi;

	public string name;

	public string author;

	public string user;

	public string id;

	public string[] ids;

	public string gt;

	public string gd;

	public string gp;

	private static Dictionary<string, string> gameTypeDic;

	/// <summary>
	/// Only GameType and GameDifficulty are loaded, so a GameProcess member or any unknown name
	/// returns null. Example: typeof(GameDifficulty) with "Hard" looks up the key
	/// "GameDifficultyHard".
	/// </summary>
	public static string GetEnumName(Type type, string name)
	{
		if (gameTypeDic == null)
		{
			gameTypeDic = new Dictionary<string, string>();
			string[] names = Enum.GetNames(typeof(GameType));
			if (names != null)
			{
				for (int i = 0; i < names.Length; i++)
				{
					InfoAttribute infoAttribute = Tool.GetInfoAttribute(typeof(GameType), names[i]);
					if (infoAttribute != null)
					{
						// The type-name prefix keeps keys distinct across both enums, so
						// GameTypeNone and GameDifficultyNone do not collide in the shared
						// dictionary.
						gameTypeDic.Add(typeof(GameType).Name + names[i], infoAttribute.Name);
					}
				}
			}
			names = Enum.GetNames(typeof(GameDifficulty));
			if (names != null)
			{
				for (int j = 0; j < names.Length; j++)
				{
					InfoAttribute infoAttribute2 = Tool.GetInfoAttribute(typeof(GameDifficulty), names[j]);
					if (infoAttribute2 != null)
					{
						gameTypeDic.Add(typeof(GameDifficulty).Name + names[j], infoAttribute2.Name);
					}
				}
			}
		}
		if (gameTypeDic.ContainsKey(type.Name + name))
		{
			return gameTypeDic[type.Name + name];
		}
		return null;
	}
}
