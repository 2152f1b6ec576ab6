/// <summary>
/// Keeps, per game egid id, a three-entry array of slot labels under a "[GameArchiveArray]" key.
/// GameArchive.Save writes each slot's timestamp into it through Save(index, key). Create fills
/// every empty slot with a placeholder label carrying its index.
/// </summary>
public class GameArchiveArray
{
    public const string KEY = "[GameArchiveArray]";
    public static string GetKey(string id) { return KEY + id; }
    public static GameArchiveArrayData Load(GameData gd)
    {
        if (gd == null || gd.IsNullData()) { return null; }

        return InternalData.Load<GameArchiveArrayData>(GetKey(gd.egid.id));
    }

    public static void Save(GameData gd, GameArchiveArrayData gaad)
    {
        if (gd == null || gd.IsNullData()) { return; }

        InternalData.Save(GetKey(gd.egid.id), gaad);
    }
}
public class GameArchiveArrayData
{
    public string[] keys = new string[3];

    public static GameArchiveArrayData Create()
    {
        GameArchiveArrayData gaad=new GameArchiveArrayData();
        for (int i=0;i<gaad.keys.Length;i++)
        {
            if (gaad.keys[i]==null||gaad.keys[i]==string.Empty)
            {
                gaad.keys[i]="空存档["+i+"]";
            }
        }
        return gaad;
    }

    /// <summary>
    /// An index past the end is ignored rather than throwing, so only indexes 0 to 2 change
    /// anything.
    /// </summary>
    public void Save(int index,string key)
    {
        if (keys.Length>index)
        {
            keys[index] = key;
        }
    }
}
