/// <summary>
/// Carries a type tag and payload; Create refills and returns one shared static instance.
/// </summary>
public class NetMessage
{
	public string type;
	public object data;

	static NetMessage nm = new NetMessage();

	public string ToJson()
	{
		return XJson.ToJson(this, true);
	}
	public static NetMessage Create(string type, object data = null)
	{
		nm.type = type;
		nm.data = data;
		return nm;
	}
}
