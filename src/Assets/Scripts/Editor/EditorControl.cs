/*
 * Drives the level editor camera and switches between editor panels. It refits the grid when a
 * level is selected or the grid size changes. On phone builds it turns touch start, stay and end
 * events into camera zoom or pan, chosen by touch ID: zero or more zooms, below -1 pans, and -1
 * does neither. Touch_Phone feeds the same handlers with an ID the caller picks. clickPos holds
 * the last position per ID; it is seeded on touch start and advanced on each pan step, so panning
 * moves by the change since the previous event.
 */
using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;
using System;

//编辑器控制
public class EditorControl : MonoBehaviour {
	public enum CameraState { Scale = 0, Move = -2 }//触碰摄像机控制: 缩放(touchID >= 0), 移动(touchID < -1)
	public UI_PlaceUnit pu;
	public UI_SelectPlaceUnit spu;
	public UI_SelectPlaceUnit_New spun;

	public GameObject slp;//"选择放置单位"界面
	public GameObject ep;//编辑器界面

	public delegate void D_OnSelectPlaceUnit(PlaceUnit pu);
	public event D_OnSelectPlaceUnit E_OnSelectPlaceUnit;//选择放置单位回调

	private PlaceUnit selectUnit;
	private PlaceUnit moveUnit;
	private PlaceUnit placeUnit;

	private Camera camera;

	private Dictionary<int,Vector3> clickPos = new Dictionary<int, Vector3>();//点击位置

	private List<TouchInfo> touchInfoList = new List<TouchInfo>();//多点触碰集合

	private float initTouchDis;//初始触碰距离
	private float currentTouchDis;//当前触碰距离
	private bool isScaleEnd;//缩放是否结束

	public Transform grid;//网格

	/// <summary>
	/// When true, the handlers keep the touchID set by Touch_Phone instead of reading it from the
	/// TouchInfo.
	/// </summary>
	private bool useTouchID = false;
	private int touchID;

	private float lastOrthographicSize = 0;

	void OnEnable(){
		EventManager.E_SelectLevel += OnSelectLevel;
		if (Data.GamePlatform == EnumGamePlatform.phone) {
			XTouch.E_TouchStart += TouchStart;
			XTouch.E_Touch += TouchStay;
			XTouch.E_TouchEnd += TouchEnd;
		}
		GridData.E_OnSetGridSize += OnSetGridSize;
	}
	void OnDisable(){
		EventManager.E_SelectLevel -= OnSelectLevel;
		if (Data.GamePlatform == EnumGamePlatform.phone) {
			XTouch.E_TouchStart -= TouchStart;
			XTouch.E_Touch -= TouchStay;
			XTouch.E_TouchEnd -= TouchEnd;
		}
		GridData.E_OnSetGridSize -= OnSetGridSize;
	}

	void OnSelectLevel(Level level){
		UpdateGrid();
		SetCameraPos(transform.position);
	}

	void OnSetGridSize(Vector2 size){
		UpdateGrid();
	}

	//更新网格
	private void UpdateGrid(){
		if(grid){
			Level level = LevelManager.CurrentLevel;
			grid.transform.position=new Vector3(level.GetCenter().x,level.GetCenter().y,grid.transform.position.z);
			grid.transform.localScale=level.GetSize();
			// Texture tiling is the grid's world size divided by one cell size, so a 20x10 level
			// with 2x2 cells repeats the texture 10x5 times.
			grid.GetComponent<MeshRenderer>().material.mainTextureScale=new Vector2(grid.transform.localScale.x/GridData.GridSize.x,grid.transform.localScale.y/GridData.GridSize.y);
		}
	}

	void Awake () {
		camera=GetComponent<Camera>();
		spu.E_SelectPlaceEnd+=SelectPlaceUnitEnd;
		spu.E_OnSwitchMoveButton+=OnSwitchMoveButton;
		pu.E_SelectPlaceUnitFrame+=SelectPlaceUnitFrame;
	}

	//打开选择放置单位
	public void OpenSelectPlaceUnit(D_OnSelectPlaceUnit callback){
		// Plain assignment replaces any earlier subscribers, so only the latest caller receives
		// the selection.
		E_OnSelectPlaceUnit=callback;
		slp.SetActive(true);
		ep.SetActive(false);
	}

	//关闭选择放置单位
	public void CloseSelectPlaceUnit(){
		slp.SetActive(false);
		ep.SetActive(true);
	}

	//Phone模拟触碰
	public void Touch_Phone(TouchInfo ti,int state,int touchID){
		// The flag is cleared after dispatch, so the override lasts for this one call only; state
		// 0 starts, 1 continues and 2 ends a touch, and other values do nothing.
		useTouchID=true;
		this.touchID=touchID;
		if(state==0){
			TouchStart(ti);
		}else if(state==1){
			TouchStay(ti);
		}else if(state==2){
			TouchEnd(ti);
		}
		useTouchID=false;
	}

	private void TouchStart(TouchInfo ti){
		if(!useTouchID){
			touchID=ti.touchID;
		}
		// Resetting scalePos makes the next zoom step start from the touch's initial position
		// rather than the last position of an earlier gesture.
		scalePos=Vector2.zero;

		touchInfoList.Add(ti);//添加到触碰集合
		// Seeds the position that CameraMove subtracts from; CameraMove reads this entry for the
		// ID, so panning relies on a prior start.
		clickPos[touchID]=ti.touchPos;
		if (touchID < -1) { //多点触碰
			return;
		}
	}

	private void TouchStay(TouchInfo ti){
		if(!useTouchID){
			touchID=ti.touchID;
		}
		if (touchID >= 0) {//缩放摄像机
			CameraScale(ti);
		} else if (touchID < -1) {//摄像机移动
			CameraMove(ti);
		}
	}

	private void TouchEnd(TouchInfo ti){
		if(!useTouchID){
			touchID=ti.touchID;
		}
		if (clickPos.ContainsKey (touchID)) {
			clickPos.Remove (touchID);
		}
		if (touchInfoList.Contains (ti)) {//从多点触碰集合移除
			touchInfoList.Remove (ti);//从触碰中移除
			// Dropping back to one touch marks the scale as ended, so the next CameraMove reseeds
			// its stored position from the current touch before it computes a delta.
			if (touchInfoList.Count == 1) {
				initTouchDis=0;
				isScaleEnd=true;
			}
		}
	}
	public event Data.D_Void E_OnCameraScale;
	private Vector2 scalePos;
	//缩放摄像机
	private void CameraScale(TouchInfo ti=null){
		// The mouse wheel takes priority over touch: scrolling up lowers the orthographic size by
		// 0.5 (zoom in), and scrolling down raises it by 0.5.
		if(Input.GetAxis ("Mouse ScrollWheel") != 0)
		{
			if(Input.GetAxis ("Mouse ScrollWheel")>0){
				camera.orthographicSize -= 0.5f;
			}else{
				camera.orthographicSize += 0.5f;
			}
		}else if (ti != null) {
			if(scalePos==Vector2.zero){
				scalePos=ti.initTouchPos;
			}
			// Only horizontal drag zooms: moving 40 units right during a 0.02 s frame adds 0.8 to
			// the size.
			float dis = ti.touchPos.x-scalePos.x;
			camera.orthographicSize += dis*Time.deltaTime;
			scalePos=ti.touchPos;
		}
		// The change test uses the unclamped size, so a step the clamp pushes back still raises
		// E_OnCameraScale.
		if(lastOrthographicSize!=camera.orthographicSize){
			if(E_OnCameraScale!=null){
				E_OnCameraScale();
			}
		}
		// Size stays within 2 to 20; lastOrthographicSize keeps the clamped value for the next
		// comparison.
		camera.orthographicSize=Mathf.Clamp(camera.orthographicSize,2,20);
		lastOrthographicSize=camera.orthographicSize;
	}

	public event Data.D_Void E_OnCameraMove;
	//摄像机移动
	private void CameraMove(TouchInfo ti){
		if(!useTouchID){
			touchID=ti.touchID;
		}
		if (isScaleEnd) {
			clickPos[touchID]=ti.touchPos;
			isScaleEnd=false;
		}
		// Pan speed grows with zoom but is capped: size 5 gives 1.0, and size 10 would give 2.0
		// but is cut to 1.5.
		float d = Camera.main.orthographicSize * 0.2f;
		if (d > 1.5f) {
			d=1.5f;
		}
		// Previous minus current moves the camera against the finger, which drags the view; with d
		// at 1.0, a 100-unit drag moves the camera 1.3 world units.
		Vector3 vec = (clickPos[touchID]-ti.touchPos) * d;
		if((Vector2)vec!=Vector2.zero){
			if(E_OnCameraMove!=null){
				E_OnCameraMove();
			}
		}
		SetCameraPos(transform.position + vec * 0.013f);
		// Storing the current position makes each step use only the movement since the last event.
		clickPos[touchID] = ti.touchPos;
	}

	//选择我放置单位结束
	private void SelectPlaceUnitEnd(){
		selectUnit=null;
	}

	//移动按钮改变
	private void OnSwitchMoveButton(bool openMove){
		if(openMove){
			moveUnit=selectUnit;
		}else{
			moveUnit=null;
		}
	}

	//选择放置单位框
	private void SelectPlaceUnitFrame(UI_PlaceUnitSelectFrame pusf){
		// In the mode whose type string is 编辑, the selected frame's ud is passed to spu.ea.Open;
		// the placement choice is cleared in every case.
		if(pu.currentPlaceUnitSelectFrame&&pu.currentEditorType=="编辑"){
			spu.ea.Open(pu.currentPlaceUnitSelectFrame.ud);
		}
		spu.SetPlaceUnit(null);
	}

	//移动放置单位结束
	private void MovePlaceUnitEnd(PlaceUnit pu){
		pu.AddZ(100);
		pu.SetColor(new Color(1,1,1,1));
		// A colliding unit, or any unit dropped in eraser mode, returns to its recorded start; if
		// it has no start, moveUnit's object is destroyed. Otherwise the drop point becomes the
		// new start.
		if(pu.IsCollision||this.pu.currentEditorType=="橡皮擦"){//碰撞或者橡皮擦
			if(pu.initPos==Data.NullVector2){//初始位置为空
				Destroy(moveUnit.gameObject);
			}else{
				pu.transform.position=new Vector3(pu.initPos.x,pu.initPos.y,pu.transform.position.z);
			}
		}else{
			pu.initPos=pu.transform.position;
		}
	}

	void Update () {
		if(Input.GetAxis ("Mouse ScrollWheel") != 0)
		{
			// Wheel zoom is ignored while the pointer is over a UI element.
			if(!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject()){
				CameraScale();
			}
		}
	}

	public void SetCameraPos(Vector3 pos){
		if(grid){
			// Keeps the camera inside the grid's rectangle: a grid centred at x 0 with scale 10
			// limits x to -5..5. Z comes from the current transform, not from pos.
			pos =new Vector3(Mathf.Clamp(pos.x,grid.position.x+grid.localScale.x*-0.5f,grid.position.x+grid.localScale.x*0.5f),
				Mathf.Clamp(pos.y,grid.position.y+grid.localScale.y*-0.5f,grid.position.y+grid.localScale.y*0.5f),
			    transform.position.z);
		}
		transform.position=pos;
	}
}
