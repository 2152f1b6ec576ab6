using UnityEngine;

public class UnitEditor : MonoBehaviour
{

		// Use this for initialization
		void Start ()
	{
				
		}
	
		// Update is called once per frame
		void Update ()
	{
				
		}

		public static UnitData JsonToUnitData (string json)
	{
				UnitData ud = XJson.ToObject<UnitData> (json);

				return ud;
		}

		public static string UnitDataToJson (UnitData ud)
	{
				string json = XJson.ToJson (ud,false);
				
				return json;
		}
}
