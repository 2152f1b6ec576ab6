/*
 * Maintains a list of UI_SelectFrame items parented under a GridLayoutGroup and tracks one current
 * selection. Frames come from Add (created by name or adopted), from the grid's existing children
 * in Start, or from the static Create. Each added frame reports clicks to OnSelect, which sets
 * frame alphas and raises E_OnSelect, E_OnSelect_C and any per-frame callback stored in dic.
 * canCancel, canRepeat and autoDelete change how a click is handled. With useKeyControl each frame
 * gets a UI_Node linked up and down to its neighbours, and bm handles key selection.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UI_SelectPanel : MonoBehaviour {

	public List<UI_SelectFrame>	List			{ get { return selectFrameList; } }
	public UnityEngine.UI.GridLayoutGroup		grid;
	/// <summary>
	/// When set, the whole panel is destroyed right after a frame is handled in OnSelect; only
	/// Create assigns it.
	/// </summary>
	bool		autoDelete;
	public bool			canCancel;
	public bool			canRepeat;
	public bool			canDelete;
	public bool			useClick;

	public bool			autoSelect	= true;

	public FontStyle	fontStyle;
	public int			fontSize	= 20;
	public Color		fontColor	= Color.white;
	public Color		fontColor_New = Color.black;

	public Sprite		selectFrameSprite;

	public bool			useKeyControl;
	public UI_Node		rightNode;

	List<UI_SelectFrame> selectFrameList				= new List<UI_SelectFrame>();
	UI_SelectFrame	currentSelectFrame;
	UI_SelectFrame	lastSelectFrame;
	/// <summary>
	/// Per-frame callbacks from Add(string, D_Void), invoked after E_OnSelect whenever that frame
	/// is selected.
	/// </summary>
	Dictionary<UI_SelectFrame,Data.D_Void> dic = new Dictionary<UI_SelectFrame, Data.D_Void>();

	public delegate void		D_OnSelect		(UI_SelectFrame sf);
	public event D_OnSelect		E_OnSelect;
	public delegate void		D_OnSelect_C	(UI_SelectFrame sf,bool isCancel);
	public event D_OnSelect_C	E_OnSelect_C;
	public event D_OnSelect		E_OnDoubleClick;

	public UI_NodeManager		bm;
	public int					LastSelectIndex		{ get { return GetSelectFrameIndex( GetCurrentSelectFrame() ); } }

	public UI_SelectFrame GetSelectFrame( int index ) {
		// Returns null for any index outside 0..Count-1, including on an empty list.
		if( index < 0 || List.Count == 0 || List.Count <= index ) {
			return null;
		}

		return List[ index ];
	}

	public UI_SelectFrame GetCurrentSelectFrame() {
		return currentSelectFrame;
	}

	public int GetCurrentSelectFrameIndex() {
		return GetSelectFrameIndex( currentSelectFrame );
	}

	public UI_SelectFrame GetLastSelectFrame() {
		return lastSelectFrame;
	}

	public void Sort() {

		for( int a = 0; a < List.Count;a ++ ) {
			List[ a ].transform.SetSiblingIndex( a );
		}

		NodeSort();
	}

	public void NodeSort() {

		// Links the nodes in a ring: with three frames, frame 0's up is frame 2 and frame 2's down
		// is frame 0; a single frame gets no links.
		for( int a = 0; a < List.Count;a ++ ) {
			UI_Node n = List[ a ].node;
			if( n != null ) {
				// Up.
				if( a == 0 ) {
					if( List.Count > 1 ) {
						n.up = List[ List.Count-1 ].node;
					}
				}
				else {
					n.up = List[ a-1 ].node;
				}

				// Down.
				if( a == List.Count - 1 ) {
					if( List.Count > 1 ) {
						n.down = List[ 0 ].node;
					}
				}
				else {
					n.down = List[ a+1 ].node;
				}
			}
		}
	}

	/// <summary>
	/// Builds a panel from the prefab path and adds one frame per string in a string[] or one frame
	/// for a string; any other data adds nothing. autoDelete defaults to true, so the panel is
	/// destroyed after the first choice.
	/// </summary>
	public static void Create( object data,D_OnSelect callback,bool autoDelete = true ) {
		UI_SelectPanel sp = OBJ.CreateUI( "UI/GameEditor/UI_SelectPanel" ).GetComponent< UI_SelectPanel >();

		if( data is string[] ) {

			string[] ss = (string[])data;

			for( int a = 0 ; a < ss.Length;a ++ ) {
				sp.Add( ss[ a ] );
			}
		}
		else if( data is string ) {
			sp.Add( (string)data );
		}

		sp.autoDelete	= autoDelete;
		
		sp.E_OnSelect	+= callback;
	}

	void Awake() {

		// Key control needs a UI_NodeManager; one is added when none is assigned.
		if( useKeyControl && bm == null ) {
			bm = gameObject.AddComponent< UI_NodeManager >();
		}
		
		if( bm ) {
			bm.E_OnUseKeySelectNode += OnUseKeySelectNode;
		}
	}

	IEnumerator Start () {
		// Waits two frames before collecting frames already under the grid; Add skips any frame
		// that is already in the list.
		yield return null;
		yield return null;

		if( grid ) {
			UI_SelectFrame[] sfs = grid.GetComponentsInChildren<UI_SelectFrame>();

			for( int a = 0; a < sfs.Length;a ++ ) {
				Add( sfs[ a ] );
			}
		}

		// Auto-select is skipped for auto-deleting panels, since selecting would destroy the panel
		// at once.
		if( autoSelect && !autoDelete ) {
			AutoSelect();
		}
	}

	public void AutoSelect() {

		// Selects the first frame only when nothing is selected yet.
		if( !currentSelectFrame && selectFrameList.Count > 0 ) {

			OnSelect( selectFrameList[ 0 ] );
		}
	}

	public UI_SelectFrame Add( string name,object obj ) {

		UI_SelectFrame sf = Add( name );
				
		sf.obj	= obj;

		return sf;
	}

	public UI_SelectFrame Add( string name,Data.D_Void callback ) {

		UI_SelectFrame sf = Add( name );

		dic.Add( sf , callback );

		return sf;
	}

	public UI_SelectFrame Add( string name ) {

		UI_SelectFrame sf = UI_SelectFrame.Create( name,grid.transform );
	
		Add( sf );

		return sf;
	}

	public void Add( UI_SelectFrame sf ) {

		// Duplicates are ignored, so a frame is subscribed to OnSelect only once.
		if( selectFrameList.Contains( sf ) ) {
			return;
		}

		sf.transform.SetParent( grid.transform );
		selectFrameList.Add ( sf );
		
		sf.E_Callback				+= OnSelect;
		sf.E_DoubleClickCallback	+= OnDoubleClick;
		sf.CanDelete				( canDelete );
		sf.SetFontSize				( fontSize );
		sf.SetColor					( fontColor );
		sf.SetFontColor				( fontColor_New );
		sf.SetFontStyle				( fontStyle );
		sf.SetUseClick				( useClick );

		if( selectFrameSprite != null ) {
			sf.SetSprite( selectFrameSprite );
		}

		if( useKeyControl ) {

			UI_Node n	= sf.gameObject.AddComponent< UI_Node >();
			sf.node		= n;

			n.onlyUseKeyControl = true;

			// Subtypes of UI_SelectFrame have useNodeScale turned off; only the base type keeps
			// it.
			if( sf.GetType() != typeof( UI_SelectFrame ) ) {
				n.useNodeScale		= false;
			}

			// Set right.
			if( rightNode != null ) {

				n.right				= rightNode;
			}

			// Up.
			if( selectFrameList.Count > 1 ) {

				// Links the new node below the node of the previously added frame; the wrap-around
				// to the first frame is set only by NodeSort.
				UI_Node left = selectFrameList[ selectFrameList.Count - 2 ].node;

				if( left != null ) {

					n.up		= left;
					left.down	= n;
				}
			}
		}

		OnAddEnd( sf );
	}

	public void OnUseKeySelectNode( UI_Node n ) {

			//------------ Left Right.
			if( n.AssociationNode( rightNode,							// Right.
								  true,								// IsCenter
								  true,								// Right
								  false,							// Up
								  false							// Down
								  ) ) 
			{
				// Left.
				if( lastSelectFrame ) {
		
					// When AssociationNode returns true for rightNode, the node's left link points
					// to the last selected frame, or to the first frame if nothing was selected
					// yet.
					n.left = lastSelectFrame.GetComponent< UI_Node >();

				}
				else if( selectFrameList.Count > 0 ) {
		
					n.left = selectFrameList[ 0 ].GetComponent< UI_Node >();
		
				}

			}

		// The key selection is then passed on to the frame itself, if the node belongs to one.
		UI_SelectFrame sf = n.gameObject.GetComponent< UI_SelectFrame >();
		if( sf ) {
			sf.OnUseKeySelectNode( n );
		}
	}

	public void UpdateGridSize() {

		if( grid ) {

			// Sets the grid's rect to exactly one cell's size.
			grid.GetComponent< RectTransform >().sizeDelta = grid.cellSize;
		}
	}

	public void SetSelectFrameIndex( UI_SelectFrame sf,int index,bool useSwap = true ) {

		// Without swap the frame moves to index and the others shift; sibling order is rewritten
		// to match the list. Index must lie in 0..Count after the removal.
		if( !useSwap ) {
			selectFrameList.Remove( sf );
			selectFrameList.Insert( index,sf );
			for( int a = 0 ; a < selectFrameList.Count; a ++ ) {
				selectFrameList[ a ].transform.SetSiblingIndex( a );
			}
			return;
		}
		
		int last = GetSelectFrameIndex( sf );
		
		if( last >= 0 ) {

			if( last == index ) {
				return;
			}

			// Clamps the target into range: with three frames, index 5 becomes 2 and -1 becomes 0.
			if( index > 0 ) {
				if( index >= selectFrameList.Count ) {
					index = selectFrameList.Count - 1;
				}
			}
			else {
				index = 0;
			}

			// Swaps the two list entries and their world positions; sibling order is left
			// unchanged.
			UI_SelectFrame svs = selectFrameList[ index ];
			selectFrameList[ index ]	= sf;
			selectFrameList[ last  ]	= svs;
			Vector2 lvp						= sf.transform.position;
			sf.transform.position					= svs.transform.position;
			svs.transform.position					= lvp;
		}
	}

	public virtual void OnAddEnd( UI_SelectFrame sf ) {
	}

	public void CancelSelect() {

		// Deselects by clicking the current frame again, only when canCancel is set.
		if( GetCurrentSelectFrame() && canCancel ) {
			GetCurrentSelectFrame().OnClick();
		}
	}

	public void Clear() {

		CancelSelect();

		// The step a--, a++ leaves a at 0, so each pass removes the first frame until the list is
		// empty.
		for(  int a = 0; a < selectFrameList.Count; a -- , a ++ ) {
			Remove( selectFrameList[ a ] );
		}

		currentSelectFrame = null;
	}

	public void Remove( UI_SelectFrame sf ) {

		if( selectFrameList.Contains( sf ) ) {
			// Unsubscribes before destroying, so the destroyed frame no longer reaches OnSelect or
			// OnDoubleClick.
			sf.E_DoubleClickCallback -= OnDoubleClick;
			sf.E_Callback			-= OnSelect;
			selectFrameList.Remove ( sf );
			Destroy ( sf.gameObject );
		}
	}

	void SetGridSize() {

		Vector2 size				= grid.GetComponent< RectTransform >().sizeDelta;
		// Height grows with the count: four frames with 30-unit cells give 120; the width is kept.
		size.y						= selectFrameList.Count * grid.cellSize.y;
		grid.GetComponent< RectTransform >().sizeDelta	= size;
	}

	public void SelectToNull() {

		OnSelect( null );
	}

	public void Select( UI_SelectFrame sf ) {

		for( int a = 0; a < selectFrameList.Count; a ++ ) {

			if( sf == selectFrameList[ a ] ) {
				OnSelect( selectFrameList[ a ] );
				break;
			}
		}
	}

	public void Select( object obj ) {
		
		for( int a = 0; a < selectFrameList.Count; a ++ ) {
			
			// Matches by reference equality on obj, since both sides are typed object.
			if( obj == selectFrameList[ a ].obj ) {

				OnSelect( selectFrameList[ a ] );
				break;
			}
		}		
	}

	public void Select( string value ) {

		// A null value clears the selection.
		if( value == null ) {
			OnSelect( null );
			return;
		}

		for( int a = 0; a < selectFrameList.Count; a ++ ) {
			
			// Stops at the first frame whose value equals the string.
			if( value.Equals( selectFrameList[ a ].value ) ) {
				
				OnSelect( selectFrameList[ a ] );
				break;
			}
		}		
	}

	public void SelectToTail() {

		if( selectFrameList.Count > 0 ) {
			Select( selectFrameList.Count - 1 );
		}
	}

	public void Select( int index ) {

		if( selectFrameList.Count <= 0 ) {
			return;
		}

		// Out-of-range indices clamp to the first or last frame.
		if( index < 0 ) {
			OnSelect( selectFrameList[ 0 ] );
		}
		else if( index >= selectFrameList.Count ) {
			OnSelect( selectFrameList[ selectFrameList.Count - 1 ] );
		}
		else {
			OnSelect( selectFrameList[ index ] );
		}
	}

	public int GetSelectFrameIndex( UI_SelectFrame sf ) {

		for( int a = 0; a < selectFrameList.Count; a ++ ) {

			if( selectFrameList[ a ] == sf ) {
				return a;
			}
		}
		
		return -1;
	}

	void OnDoubleClick( UI_SelectFrame sf ) {
		if( E_OnDoubleClick != null ) E_OnDoubleClick( sf );
	}

	void OnSelect( UI_SelectFrame sf ) {

		// Walks every frame: the matching one is selected or cancelled, and all others go back to
		// alpha 1.
		for( int a = 0; a < selectFrameList.Count; a ++ ) {

			if( sf != null && selectFrameList[ a ] == sf ) {

				// With canCancel, clicking the current frame deselects it: alpha 1, E_OnSelect_C
				// with isCancel true, then E_OnSelect(null); lastSelectFrame keeps the old value.
				if( canCancel && currentSelectFrame == sf ) {
					
					sf.SetAlpha( 1 );

					if( E_OnSelect_C != null ) E_OnSelect_C( currentSelectFrame,true );

					currentSelectFrame = null;

					if( E_OnSelect != null ) E_OnSelect( null );
				}
				else {

					// can repeat.
					if( !canRepeat && currentSelectFrame == sf ) {

						continue;
					}

					// On selection, the frame becomes current and is dimmed, then E_OnSelect, the
					// dic callback and E_OnSelect_C(false) run in that order before it is recorded
					// as last.
					currentSelectFrame	= sf;
					
					sf.SetAlpha( 0.5f );
					
					if( E_OnSelect != null ) E_OnSelect( sf );
					
					if( dic.ContainsKey( sf ) ) {
						dic[ sf ].Invoke();
					}

					if( E_OnSelect_C != null ) E_OnSelect_C( currentSelectFrame,false );

					lastSelectFrame = currentSelectFrame;
				}

				// Unity defers Destroy to the end of the frame, so the loop still finishes
				// resetting the other alphas.
				if( autoDelete ) {
					Destroy( gameObject );
				}
			}
			else {

				selectFrameList[ a ].SetAlpha( 1 );
			}
		}

		// A null frame matches nothing, so every frame was reset above; the selection is then
		// cleared and E_OnSelect(null) raised.
		if( sf == null ) {
			currentSelectFrame = null;
			if( E_OnSelect != null ) E_OnSelect( null );
		}
	}

	public int GetSelectFrameCount() {
		return selectFrameList.Count;
	}

}
