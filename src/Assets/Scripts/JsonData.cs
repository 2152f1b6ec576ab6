/// <summary>
/// Wraps any object as the short name of its runtime type plus its XJson text; Create leaves id
/// unset.
/// </summary>
public class JsonData
{
    public string type;
    public string id;
    public string json;

    public static JsonData Create(object data)
    {
        return new JsonData()
        {
            type = data.GetType().Name,
            json = XJson.ToJson(data)
        };
    }
}
