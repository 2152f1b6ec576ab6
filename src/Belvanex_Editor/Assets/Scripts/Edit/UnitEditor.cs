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

		/// <summary>
		/// Reverse of UnitDataToJson; both go through XJson.
		/// </summary>
		public static UnitData JsonToUnitData (string json)
	{
				return XJson.ToObject<UnitData> (json);
		}

		public static string UnitDataToJson (UnitData ud)
	{
				return XJson.ToJson (ud,false);
		}
}
