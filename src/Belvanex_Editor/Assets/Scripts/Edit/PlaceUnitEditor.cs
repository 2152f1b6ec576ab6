/*
 * Selection gizmo for one or more placed units, built from a transparent center box and eight
 * handles that follow the units' combined bounds. Units join through AddPlaceUnit, and Update
 * refits the gizmo to them every frame. A touch start snapshots each unit's position, size,
 * minimum size and rotation into dic and turns on its collision detection. Drags then move or
 * resize relative to that snapshot. OnTouchEnd restores the snapshot if any unit overlaps, and
 * otherwise raises E_OnMoveEnd when something moved. ASRotate likewise reverts to the snapshot
 * rotation on overlap.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System;

public class PlaceUnitEditor : MonoBehaviour
{
		/// <summary>
		/// Awake builds the nodes from these sprites, so they must be assigned before it runs.
		/// </summary>
		public Sprite centerSprite;
		public Sprite cornerSprite;
		public Sprite sideSprite;

		/// <summary>
		/// Handles are created once in Awake as children of this object. Their local positions are
		/// multiples of centerNode's scale.
		/// </summary>
		private Transform centerNode;  //中心点
		private Transform leftUpNode;
		private Transform leftDownNode;
		private Transform rightUpNode;
		private Transform rightDownNode;
		private Transform upNode;
		private Transform downNode;
		private Transform leftNode;
		private Transform rightNode;

		private PlaceUnit currentPlaceUnit;
		/// <summary>
		/// Current selection; AddPlaceUnit keeps it free of duplicates.
		/// </summary>
		private List<PlaceUnit> list = new List<PlaceUnit> ();

		//记录借鉴大小
		private Vector2 minSize;

		/// <summary>
		/// Snapshots taken at touch start. Drag and move offsets are added to these initial values,
		/// not to the previous frame, so offsets count from where the touch began.
		/// </summary>
		private Dictionary<PlaceUnit, PlaceUnitEditInfo> dic = new Dictionary<PlaceUnit, PlaceUnitEditInfo> ();

		public class PlaceUnitEditInfo
		{
				public Vector2 initPos;
				public Vector2 initSize;
				public Vector2 minSize;
				public Vector3 initRotate;
		}

		/// <summary>
		/// 被点击对象
		/// </summary>
		private GameObject touchGameObject;

		/// <summary>
		/// All nine handle objects; OnTouchStart grabs only when the touched object is one of them.
		/// </summary>
		private List<GameObject> nodeList = new List<GameObject> ();

		public bool canMove = true;
		public bool canScale = true;

		/// <summary>
		/// bounds is rebuilt by Set each frame. canSetSize is false when any selected unit
		/// disallows resizing.
		/// </summary>
		Bounds bounds;
		bool canSetSize = true;

		/// <summary>
		/// Either flag makes the touch handlers return at once.
		/// </summary>
		public bool isClose = false;
		public bool closeControl = false;

		private void Awake ()
	{
				//初始化四个角
				centerNode = CreateNode ("Center", centerSprite, 0);
				// The center box is fully transparent but keeps a BoxCollider2D, so it can still
				// be touched to move the selection.
				centerNode.GetComponent<SpriteRenderer> ().color = new Color (1f, 1f, 1f, 0);
				centerNode.gameObject.AddComponent<BoxCollider2D> ();
				leftUpNode = CreateNode ("LeftUp", cornerSprite, -2);
				leftUpNode.gameObject.AddComponent<CircleCollider2D> ();
				rightUpNode = CreateNode ("RightUp", cornerSprite, -2);
				rightUpNode.gameObject.AddComponent<CircleCollider2D> ();
				leftDownNode = CreateNode ("LeftDown", cornerSprite, -2);
				leftDownNode.gameObject.AddComponent<CircleCollider2D> ();
				rightDownNode = CreateNode ("RightDown", cornerSprite, -2);
				rightDownNode.gameObject.AddComponent<CircleCollider2D> ();
				//初始化四个边
				upNode = CreateNode ("Up", sideSprite, -1);
				upNode.GetComponent<SpriteRenderer> ().color = new Color (1f, 1f, 1f, 0.5f);
				upNode.gameObject.AddComponent<BoxCollider2D> ();
				downNode = CreateNode ("Down", sideSprite, -1);
				downNode.GetComponent<SpriteRenderer> ().color = new Color (1f, 1f, 1f, 0.5f);
				downNode.gameObject.AddComponent<BoxCollider2D> ();
				leftNode = CreateNode ("Left", sideSprite, -1);
				leftNode.GetComponent<SpriteRenderer> ().color = new Color (1f, 1f, 1f, 0.5f);
				leftNode.gameObject.AddComponent<BoxCollider2D> ();
				rightNode = CreateNode ("Right", sideSprite, -1);
				rightNode.GetComponent<SpriteRenderer> ().color = new Color (1f, 1f, 1f, 0.5f);
				rightNode.gameObject.AddComponent<BoxCollider2D> ();

				// The gizmo stays hidden until AddPlaceUnit activates it.
				gameObject.SetActive (false);
		}

		public void OpenCenterNode ()
	{
				centerNode.gameObject.SetActive (true);
		}

		public void CloseCenterNode ()
	{
				centerNode.gameObject.SetActive (false);
		}

		Transform CreateNode (string name, Sprite sp, int z)
	{
				Transform node = new GameObject (name).GetComponent<Transform> ();
				SpriteRenderer node_sr = node.gameObject.AddComponent<SpriteRenderer> ();
				// Order 100 is the same order that PlaceUnitSprite gives units under edit.
				node_sr.sortingOrder = 100;
				node_sr.sprite = sp;
				node.SetParent (transform);
				node.localPosition = new Vector3 (0, 0, z);

				nodeList.Add (node.gameObject);

				return node;
		}

		/// <summary>
		/// 设置角的位置
		/// </summary>
		/// <param name="corner">角</param>
		void SetCorner (Transform corner, Vector2 v)
	{
				// The corner position is v times the box size. For example, size (4,2) with v
				// (−0.5,0.5) gives (−2,1). The handle scale follows zoom: orthographicSize 10
				// gives 1.5×clamp(2) = 2.25, and size 2 gives 1.5×0.5 = 0.75.
				corner.localPosition = new Vector3 (centerNode.localScale.x * v.x, centerNode.localScale.y * v.y, corner.localPosition.z);
				corner.localScale = new Vector3 (1.5f, 1.5f, 1.5f) * Mathf.Clamp (Camera.main.orthographicSize / 5f, 0.5f, 1.5f);

				// On phones, handles are doubled in size but capped at 3 when the box is under 1
				// unit in either axis.
				if (Data.GamePlatform == GamePlatform.Phone) {
						corner.localScale *= 2;

						if (centerNode.localScale.x < 1 || centerNode.localScale.y < 1) {
								if (corner.localScale.x > 3) {
										corner.localScale = new Vector3 (3, 3, corner.localScale.z);
								}
						}
				}
		}

		/// <summary>
		/// 设置边的位置
		/// </summary>
		/// <param name="side"></param>
		/// <param name="v"></param>
		void SetSide (Transform side, Vector2 v)
	{
				// Thickness is 0.1 times the same zoom factor. Side handles on the x axis are
				// stretched to the box height, and those on the y axis to its width.
				side.localPosition = Vector3.zero + new Vector3 (centerNode.localScale.x * v.x, centerNode.localScale.y * v.y, side.localPosition.z);
				side.localScale = new Vector3 (0.1f, 0.1f, 0.1f) * Mathf.Clamp (Camera.main.orthographicSize / 5f, 0.5f, 1.5f);
				if (v.x != 0) {
						side.localScale = new Vector2 (side.localScale.x, centerNode.localScale.y);
				} else if (v.y != 0) {
						side.localScale = new Vector2 (centerNode.localScale.x, side.localScale.y);
				}
		}

		/// <summary>
		/// 设置大小
		/// </summary>
		/// <param name="size">长方形宽高</param>
		public void SetSize (Vector2 size)
	{
				centerNode.localScale = size;
				SetCorner (leftUpNode, new Vector2 (-0.5f, 0.5f));
				SetCorner (leftDownNode, new Vector2 (-0.5f, -0.5f));
				SetCorner (rightUpNode, new Vector2 (0.5f, 0.5f));
				SetCorner (rightDownNode, new Vector2 (0.5f, -0.5f));
				SetSide (upNode, new Vector2 (0, 0.5f));
				SetSide (downNode, new Vector2 (0, -0.5f));
				SetSide (leftNode, new Vector2 (-0.5f, 0));
				SetSide (rightNode, new Vector2 (0.5f, 0));
		}

		/// <summary>
		/// 设置编辑器
		/// </summary>
		void Set ()
	{
				// With nothing selected, the whole gizmo collapses to zero scale.
				if (list.Count <= 0) {
						transform.localScale = Vector3.zero;
						return;
				} else {
						transform.localScale = Vector3.one;
				}

				// Bounds start as a zero-size box at the mean of the unit centers, then
				// Encapsulate grows them. Two units of width 2 centered at 0 and 4 give mean 2 and
				// bounds from −1 to 5, so the size is 6.
				Vector3 center = Vector3.zero;

				for (int i = 0; i < list.Count; i++) {
						center += list [i].GetBounds ().center;
				}

				center /= (float)list.Count;
				bounds.center = center;
				bounds.size = Vector3.zero;

				//视为可缩放
				canSetSize = true;

				for (int i = 0; i < list.Count; i++) {
						bounds.Encapsulate (list [i].GetBounds ());
						if (!list [i].UD.canSetSize) {
								canSetSize = false;
						}
				}
				// The gizmo keeps its own z and takes only x and y from the bounds.
				transform.position = new Vector3 (bounds.center.x, bounds.center.y, transform.position.z);
				SetSize (bounds.size);
		}

		void Update ()
	{
				// The no-argument XInput checks take priority and hide the center node. The
				// argument-2 checks can show it again only when they are false.
				if (XInput.IsPressAltlKey () || XInput.IsPressControlKey ()) {
						CloseCenterNode ();
				} else if (XInput.IsPressAltlKey (2) || XInput.IsPressControlKey (2)) {
						OpenCenterNode ();
				}

				// Refitting every frame keeps the gizmo on units while they are dragged or
				// resized.
				if (list.Count > 0) {
						Set ();
				}
		}

		void OnSelectLevel (Level level)
	{
				ClearPlaceUnit ();
		}

		private void OnEnable ()
	{
				EventManager.E_SelectLevel += OnSelectLevel;
				XTouch.GetInstance ();
				XTouch.E_Drag += OnDrag;
				XTouch.E_TouchStart += OnTouchStart;
		}

		private void OnDisable ()
	{
				EventManager.E_SelectLevel -= OnSelectLevel;
				XTouch.E_Drag -= OnDrag;
				XTouch.E_TouchStart -= OnTouchStart;
		}

		/// <summary>
		/// 获取可编辑对象的编辑信息
		/// </summary>
		PlaceUnitEditInfo GetPlaceUnitEditInfo (PlaceUnit pu)
	{
				// Creates an all-zero snapshot on first use, so a unit never snapshotted would be
				// moved from the origin and resized from zero.
				if (!dic.ContainsKey (pu)) {
						dic.Add (pu, new PlaceUnitEditInfo ());
				}
			
				return dic [pu];
		}

		public void OnTouchStart (TouchInfo ti)
	{
				if (ti.touchID < -1 || isClose) {
						return;
				}
				if (closeControl)
						return;

				if (list.Count > 0) {
						// Touches that miss the handles leave touchGameObject null, so OnDrag
						// ignores them. Even then, snapshots and collision detection still start
						// for every selected unit.
						touchGameObject = ti.touchGameObject;

						if (!nodeList.Contains (touchGameObject)) {
								touchGameObject = null;
						}

						if (touchGameObject) {
								// rmt is closed while a handle is held and reopened in OnTouchEnd.
								GameEditor.GetInstance ().rmt.Close ();
						}

						for (int i = 0; i < list.Count; i++) {
								SetPlaceUnitEditInfo (list [i]);

								list [i].pus.SetCollisionDetection (true);
						}
				}
		}

		public void SetPlaceUnitEditInfo (PlaceUnit pu)
	{
				PlaceUnitEditInfo editInfo = GetPlaceUnitEditInfo (pu);

				// The position is stored as a Vector2, so z is dropped and later moves use z 0
				// from this value.
				editInfo.initPos = pu.transform.position;
				editInfo.initSize = pu.pus.GetWorldSize ();
				// UnitData sizes are in hundredths of a world unit. A size of 200 with GridScale 1
				// gives a 2-unit minimum.
				editInfo.minSize = pu.UD.GetSize () * 0.01f * GridData.GridScale;
				editInfo.initRotate = pu.transform.eulerAngles;
		}

		public void SetPlaceUnitEditInfo ()
	{
				for (int i = 0; i < list.Count; i++) {
						SetPlaceUnitEditInfo (list [i]);
				}
		}

		public event Data.D_Void E_OnMoveEnd;

		/// <summary>
		/// Every unit in list must have a snapshot in dic, because the restore below uses the
		/// indexer and not GetPlaceUnitEditInfo.
		/// </summary>
		public void OnTouchEnd (TouchInfo ti)
	{
				if (ti.touchID < -1 || isClose) {
						return;
				}

				if (closeControl)
						return;

				if (touchGameObject) {
						GameEditor.GetInstance ().rmt.Open ();
						touchGameObject = null;
				}

				if (list.Count > 0) {
						bool isCollision = false;

						for (int i = 0; i < list.Count; i++) {
								currentPlaceUnit = list [i];

								// IsCollision is read before detection is switched off, so it
								// returns the flag cached last frame rather than running a new
								// cast.
								if (currentPlaceUnit.IsCollision) {
										isCollision = true;
								}

								currentPlaceUnit.pus.SetCollisionDetection (false);
						}

						if (isCollision) {
								for (int i = 0; i < list.Count; i++) {
										currentPlaceUnit = list [i];

										//如果发生碰撞，则设置为原始位置和大小
										currentPlaceUnit.SetPos (dic [currentPlaceUnit].initPos, false);
										currentPlaceUnit.pus.SetSpriteWorldSize (dic [currentPlaceUnit].initSize);
								}
						} else {
								//如果没有产生碰撞，检测是否移动了位置
								bool isMove = false;
								for (int i = 0; i < list.Count; i++) {
										currentPlaceUnit = list [i];
										// Positions are compared as Vector2, so a change only in z
										// does not count as a move.
										if ((Vector2)currentPlaceUnit.transform.position != dic [currentPlaceUnit].initPos) {
												isMove = true;
												break;
										}
								}

								if (isMove) {
										if (E_OnMoveEnd != null) {
												E_OnMoveEnd ();
										}
								}
						}
				}
		}

		/// <summary>
		/// The corner and side branches flip move_Offset so that dragging outward grows the size.
		/// Dragging the left-up corner by (−1,+1) gives (1,1). Multiplying scale by −2 then points
		/// from that handle toward the opposite corner, (1,−1). The center branch moves the
		/// selection instead and returns.
		/// </summary>
		private void OnDrag (TouchInfo ti)
	{
				if (list.Count <= 0 || isClose) {
						return;
				}

				if (closeControl)
						return;

				if (touchGameObject == null) {
						return;
				}

				///默认网格移动
				Vector2 move_Offset;
				//自由移动
				if (XInput.IsPressControlKey (1)) {
						move_Offset = ti.OffsetWorldPos;
				} else {
						move_Offset = ti.OffsetWorldPos_Grid;
				}
				Vector2 scale = Vector2.zero;
				//触碰对象四个边
				if (ti.touchGameObject == leftUpNode.gameObject) {
						move_Offset.x *= -1;
						scale = new Vector2 (-0.5f, 0.5f);
				} else if (ti.touchGameObject == leftDownNode.gameObject) {
						move_Offset.x *= -1;
						move_Offset.y *= -1;
						scale = new Vector2 (-0.5f, -0.5f);
				} else if (ti.touchGameObject == rightUpNode.gameObject) {
						scale = new Vector2 (0.5f, 0.5f);
				} else if (ti.touchGameObject == rightDownNode.gameObject) {
						move_Offset.y *= -1;
						scale = new Vector2 (0.5f, -0.5f);
				} else if (ti.touchGameObject == upNode.gameObject) {
						move_Offset.x = 0;
						scale = new Vector2 (0, 0.5f);
				} else if (ti.touchGameObject == downNode.gameObject) {
						move_Offset.x = 0;
						move_Offset.y *= -1;
						scale = new Vector2 (0, -0.5f);
				} else if (ti.touchGameObject == leftNode.gameObject) {
						move_Offset.y = 0;
						move_Offset.x *= -1;
						scale = new Vector2 (-0.5f, 0);
				} else if (ti.touchGameObject == rightNode.gameObject) {
						move_Offset.y = 0;
						scale = new Vector2 (0.5f, 0);
				} else if (ti.touchGameObject == centerNode.gameObject) {
						if (!canMove) {
								UI_Belvanex.Instance.AddHelpTextContent ("当前选中的对象无法移动！", 2);
						} else {
								Move (move_Offset);
						}
						return;
				}

				scale *= -2f;

				if ((!canSetSize || !canScale)) {
						// The warning is shown on every drag event while resizing is blocked.
						UI_Belvanex.Instance.AddHelpTextContent ("当前选中的对象无法设置大小！", 2);
				}

				if (scale == Vector2.zero || !canSetSize || !canScale) {
						return;
				}

				for (int i = 0; i < list.Count; i++) {
						currentPlaceUnit = list [i];

						PlaceUnitEditInfo editInfo = GetPlaceUnitEditInfo (currentPlaceUnit);

						Vector2 size = editInfo.initSize;
						Vector2 offsetSize = move_Offset;
						// For units reporting IsInverse, the width and height offsets are swapped
						// before being applied.
						if (currentPlaceUnit.IsInverse ()) {
								offsetSize.x = move_Offset.y;
								offsetSize.y = move_Offset.x;
						}
						// Size is the snapshot plus the total offset, clamped per axis to the
						// minimum. Initial (3,2) with offset (−2,0) and minimum (2,2) gives (1,2),
						// which is clamped to (2,2).
						size += offsetSize;

						minSize = editInfo.minSize;

						if (size.x < minSize.x) {
								size.x = minSize.x;
						}

						if (size.y < minSize.y) {
								size.y = minSize.y;
						}

						// The world-space direction is converted into the unit's local space
						// before it is passed on.
						currentPlaceUnit.SetSpriteWorldSize (size, currentPlaceUnit.transform.InverseTransformDirection (scale), true);
				}
		}

		/// <summary>
		/// 移动
		/// </summary>
		/// <param name="offset">偏差值</param>
		public void Move (Vector2 offset)
	{
				// Each unit is placed at its snapshot position plus the total offset, so repeated
				// calls during a drag do not accumulate.
				for (int i = 0; i < list.Count; i++) {
						currentPlaceUnit = list [i];
						PlaceUnitEditInfo editInfo = GetPlaceUnitEditInfo (currentPlaceUnit);
						currentPlaceUnit.SetPos (editInfo.initPos + offset, false);
				}
		}

		/// <summary>
		/// 旋转角度
		/// </summary>
		/// <param name="rotate">欧拉角</param>
		public void ASRotate (Vector3 rotate, bool fixedRotate = false)
	{
				// The loop stops at the first overlapping unit, leaving later units unrotated, and
				// then the revert resets every unit from its snapshot. While detection is on,
				// IsCollision returns last frame's cached flag.
				bool isCollision = false;
				for (int i = 0; i < list.Count; i++) {
						if (fixedRotate) {
								list [i].transform.localEulerAngles = rotate;
						} else {
								list [i].transform.localEulerAngles += rotate;
						}
						if (list [i].IsCollision) {
								isCollision = true;
								break;
						}
				}

				if (isCollision) {
						for (int i = 0; i < list.Count; i++) {
								list [i].transform.localEulerAngles = GetPlaceUnitEditInfo (list [i]).initRotate;
						}
						UI_Belvanex.Instance.AddTextContent ("无法完成旋转，因为旋转之后发生了碰撞！", 6, false);
				}
		}

		/// <summary>
		/// 添加要编辑的对象
		/// </summary>
		public void AddPlaceUnit (PlaceUnit pu)
	{
				// Activating the gizmo here lets its Update and touch handlers run.
				gameObject.SetActive (true);

				if (!list.Contains (pu)) {
						list.Add (pu);
				}
		}

		/// <summary>
		/// 取消选中对象
		/// </summary>
		public void RemovePlaceUnit (PlaceUnit pu)
	{
				if (list.Contains (pu)) {
						list.Remove (pu);
				}

				// Removing the last unit clears the snapshots and hides the gizmo.
				if (list.Count <= 0) {
						ClearPlaceUnit ();
				}
		}

		public void SetSizeDetection ()
	{
		
		}

		/// <summary>
		/// 关闭编辑功能
		/// </summary>
		public void CloseTouch ()
	{
				// Only the center collider is disabled, so handle resizing still works.
				centerNode.GetComponent<Collider2D> ().enabled = false;
		}

		/// <summary>
		/// 开启编辑功能
		/// </summary>
		public void OpenTouch ()
	{
				centerNode.GetComponent<Collider2D> ().enabled = true;
		}

		/// <summary>
		/// 清除选中对象
		/// </summary>
		public void ClearPlaceUnit ()
	{
				list.Clear ();
				dic.Clear ();
				// Set with an empty list zeroes the scale before the object is deactivated.
				Set ();
				gameObject.SetActive (false);
		}
}
