/*
 * Attribute window for a placed unit: it shows the unit's local position, local scale and Z
 * rotation as text in input fields and writes edited text back to the transform in OnInputEnd. It
 * refreshes those fields whenever UI_SelectPlaceUnit toggles move mode. It also keeps a list of
 * UI_AttributeReviseFrame rows created under Grid for the current unit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_SelectPlaceUnitAttribute : MonoBehaviour
{
	public UI_Windows							windows;
	public UI_SelectPlaceUnit					spu;
	public Transform							Grid;
	private PlaceUnit							placeUnit;

	public InputField posXInputField;
	public InputField posYInputField;
	public InputField posZInputField;
	public InputField scaleXInputField;
	public InputField scaleYInputField;
	public InputField scaleZInputField;
	public InputField rotateInputField;

	public List< UI_AttributeReviseFrame >		arfList = new List<UI_AttributeReviseFrame>();

	void Awake() {

		// Subscribing here means the fields are re-read from the transform on every move toggle.
		spu.E_OnSwitchMoveButton += OnSwitchMoveButton;
	}

	public void SetPlaceUnit( PlaceUnit pu ) {

		placeUnit = pu;

		// A null unit is stored, but the existing rows and field text are left untouched.
		if( !pu ) {
			return;
		}

		ClearAttributeReviseFrame();
		SetPlaceUnitAttribute( pu );

		SetValue( pu );
	}

	private void SetPlaceUnitAttribute( PlaceUnit pu ) 
	{
		Debug.Log ( ">>>>" );
	}

	UI_AttributeReviseFrame AddAttributeReviseFrame() {
		
		UI_AttributeReviseFrame arf = UI_AttributeReviseFrame.Create( placeUnit,Grid );
		// Each row removes itself from arfList and is destroyed when it raises E_OnDelete.
		arf.E_OnDelete += DeleteAttributeReviseFrame;
		arfList.Add( arf );
		return arf;
	}

	void DeleteAttributeReviseFrame( UI_AttributeReviseFrame arf ) {
		arfList.Remove( arf );
		Destroy( arf.gameObject );
	}

	void ClearAttributeReviseFrame() {

		// Destroys every row's object before emptying the list, so no row outlives the unit it was
		// built for.
		for( int a = 0; a < arfList.Count;a ++ ) {
			Destroy( arfList[ a ].gameObject );
		}
		arfList.Clear();
	}

	void SetValue ( PlaceUnit pu )
	{

		if( !pu ) {
			return;
		}

		posXInputField.text = "" + pu.transform.localPosition.x;
		posYInputField.text = "" + pu.transform.localPosition.y;
		posZInputField.text = "" + pu.transform.localPosition.z;

		scaleXInputField.text = "" + pu.transform.localScale.x;
		scaleYInputField.text = "" + pu.transform.localScale.y;
		scaleZInputField.text = "" + pu.transform.localScale.z;

		// Rotation is read from world eulerAngles, while position and scale are local.
		rotateInputField.text = "" + pu.transform.eulerAngles.z;
	}

	public void OnInputEnd( InputField inputField ) {
		
		// Edits are ignored when no unit is held.
		if( !placeUnit ) {
			return;
		}

		// All seven fields are parsed before any transform write, so a float.Parse FormatException
		// on any field leaves the unit unchanged.
		Vector3 pos		= new Vector3( float.Parse( posXInputField.text ),
									   float.Parse( posYInputField.text ),
									   float.Parse( posZInputField.text ) );

		Vector3 scale	= new Vector3( float.Parse( scaleXInputField.text ),
									   float.Parse( scaleYInputField.text ),
									   float.Parse( scaleZInputField.text ) );

		// Only Z comes from the field; X and Y keep the current world angles, e.g. (10,20,30) with
		// the field at 45 becomes (10,20,45).
		Vector3 rotate	= new Vector3( placeUnit.transform.eulerAngles.x,placeUnit.transform.eulerAngles.y, float.Parse( rotateInputField.text ) );

		placeUnit.transform.localPosition	= pos;
		placeUnit.transform.localScale		= scale;
		placeUnit.transform.eulerAngles		= rotate;
	}

	void OnSwitchMoveButton( bool be ) {
		SetValue( placeUnit );
	}

	public void OnClickAddButton   () {
	
		AddAttributeReviseFrame();

	}

	public void OnClickSaveButton  () {


	}

    void Update()
    {
    }

}
