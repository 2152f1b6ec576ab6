/// <summary>
/// Save copies every SpriteData that SpriteManager returns into sdArray.
/// </summary>
public class ResourceData
{
    public SpriteData[] sdArray;

    public void Save()
    {
        sdArray = SpriteManager.GetAllSpriteData();
    }
}
