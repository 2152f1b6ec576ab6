/*
 * Drives the panel for the currently selected placed unit: SetPlaceUnit stores the unit, fills the
 * icon and name and shows the panel, or on null raises E_SelectPlaceEnd and hides it. Its buttons
 * toggle move mode, destroy the unit, show or hide the attribute window spua, and switch the game
 * editor tool. Move mode changes are reported through E_OnSwitchMoveButton, which
 * UI_SelectPlaceUnitAttribute listens to so it can refresh its fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_SelectPlaceUnit : MonoBehaviour {
	public UI_ObjectEditor						oe;
	public UI_ExtendedAttributes				ea;
	public UI_SelectPlaceUnitAttribute			spua;
	public Image								iconImage;
	public Text									nameText;
	public Button								moveButton;
	public Button								deleteButton;
	public Button								editButton;
	public Button								editTypeButton;
	public PlaceUnit							placeUnit;
	/// <summary>
	/// Move mode flag; when true the move button is dimmed to half alpha.
	/// </summary>
	bool										openMove		= false;
	public bool			OpenMove			{ get { return openMove; } }

	public delegate void		D_SelectButtonEnd		();
	public event D_SelectButtonEnd				E_SelectEditorButton;

	public delegate void		D_SelectPlaceEnd		();
	public event D_SelectPlaceEnd				E_SelectPlaceEnd;

	public delegate void		D_OnSwitchMoveButton	( bool openMove );
	public event D_OnSwitchMoveButton			E_OnSwitchMoveButton;

	void Awake() {

		moveButton.onClick.AddListener		( SwitchMoveButton );
		deleteButton.onClick.AddListener	( Delete );
		editButton.onClick.AddListener		( OnClickEditButton );
		editTypeButton.onClick.AddListener	( OnClickEditTypeButton );

		// Starts hidden with no unit, which also raises E_SelectPlaceEnd once at startup.
		SetPlaceUnit( null );
	}

	public void SwitchMoveButton() {

		openMove = !openMove;

		if( openMove ) {
			moveButton.image.color = new Color( 1,1,1,0.5f );
		}
		else {
			moveButton.image.color = new Color( 1,1,1,1 );
		}

		if( E_OnSwitchMoveButton != null ) E_OnSwitchMoveButton( openMove );
	}

	void OnClickEditTypeButton() {

		UI_GameEditor.GetInstance().tool.SelectEditor( "数据编辑器" );

		if( E_SelectEditorButton != null ) E_SelectEditorButton();
	}

	void OnClickEditButton() {

		// Toggles the attribute window: it is given null when hidden and the current unit when
		// shown.
		if( spua.gameObject.activeSelf ) {
			spua.SetPlaceUnit( null );
			spua.gameObject.SetActive( false );
		}
		else {
			spua.SetPlaceUnit( placeUnit );
			spua.gameObject.SetActive( true );
		}
	}

	void Delete() {

		// The extended attributes window is closed even when no unit is held.
		ea.Close();

		if( placeUnit ) {
			Destroy( placeUnit.gameObject );
			SetPlaceUnit( null );
		}
	}

	public void SetPlaceUnit( PlaceUnit pu ) {

		placeUnit = pu;

		if( pu == null ) {
			if( E_SelectPlaceEnd != null ) E_SelectPlaceEnd();
			gameObject.SetActive( false );
			return;
		}

		gameObject.SetActive( true );
		iconImage.sprite	= pu.GetSprtie();
		nameText.text		= pu.UD.name;

		// Setting true before the toggle makes every new selection end with move mode off, a
		// full-opacity button and one E_OnSwitchMoveButton(false).
		openMove = true;

		SwitchMoveButton();
	}

}
