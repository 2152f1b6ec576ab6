/*
 * Keeps the sprite of a placed level unit aligned to the grid and tests whether it overlaps other
 * units or walls. The overlap test is a box cast on the editor's current layer. While
 * SetCollisionDetection(true) is on, Update reruns CheckCollision every frame, caching the result
 * in isCollision and tinting the sprite white or red. The sprite is also lifted to sorting order
 * 100 during that time. Switching detection off restores the base tint and the sorting order that
 * SetUnitData recorded. That order is only recorded while detection is off, so SetUnitData should
 * run before detection is turned on.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlaceUnitSprite : UnitSprite
{
		/// <summary>
		/// Reused buffer that CheckAllCollisionPlaceUnit clears and refills. Callers receive this
		/// same list, so its contents change on the next call.
		/// </summary>
		public List<PlaceUnit> collisionPlaceUnitList = new List<PlaceUnit> ();
		/// <summary>
		/// Result of the latest CheckCollision. It is refreshed every frame only while
		/// collisionDetection is on.
		/// </summary>
		public bool isCollision;
		/// <summary>
		/// Owner of the collider behind the last positive check. It is null when nothing collided
		/// or when the hit collider has no PlaceUnit above it.
		/// </summary>
		public PlaceUnit collidePlaceUnit;
		/// <summary>
		/// Copied from UnitData.usePlaceCollision in SetUnitData. When false, this unit is blocked
		/// only once a wall is hit, and other units' CheckCollision skips it.
		/// </summary>
		public bool useCollision = true;

		/// <summary>
		/// With detection off, reading this runs a fresh box cast and also repaints the tint,
		/// because CheckCollision defaults setColor to true.
		/// </summary>
		public bool IsCollision {
				get {
						if (CollisionDetection) {
								return isCollision;
						} else {
								return CheckCollision ();
						}
				}
		}

		private bool collisionDetection = false;

		public bool CollisionDetection {
				get {
						return collisionDetection;
				}
		}

		/// <summary>
		/// 获取舍去值
		/// </summary>
		public Vector2 GetNormalizePos (Vector2 pos)
	{
				// The screen position is converted to world units first; every later step works in
				// world space.
				pos = Camera.main.ScreenToWorldPoint (pos);

				if (XInput.IsPressControlKey (1)) {
						//按住Ctrl键，自由移动
						return pos;
				}

				//获取物体大小
				Vector2 size = GetSpriteWorldSize ();

				// With no measurable sprite size there is nothing to align against, so the
				// unsnapped world position is returned.
				if (size == Vector2.zero) {
						return pos;
				}

				//网格大小
				Vector2 gridSize = GridData.InitGridSize;
				//超出单个网格部分的边距
				Vector2 delValue = new Vector2 (size.x % gridSize.x, size.y % gridSize.y);

				// Only y gets a half-difference shift. With 1×1 cells, height 2.5 leaves remainder
				// 0.5 and gives (2.5−1)×0.5 = 0.75. Height 0.5 gives (1−0.5)×0.5 = 0.25. Height 2
				// leaves remainder 0, so there is no shift.
				if (delValue.y != 0) {
						if (size.y > gridSize.y) {
								delValue.y = (size.y - gridSize.y) * 0.5f;
						} else if (size.y < gridSize.y) {
								delValue.y = (gridSize.y - size.y) * 0.5f;
						}
				}

				pos = Tool.WorldPosToGridWorldPos (pos);
				// Sprites shorter than a cell are moved down by the shift and taller ones up,
				// relative to the snapped grid position.
				if (size.y < gridSize.y) {
						pos.y -= delValue.y;
				} else {
						pos.y += delValue.y;
				}

				return pos;
		}

		void Update ()
	{
				if (collisionDetection) {
						CheckCollision ();
				}
		}

		/// <summary>
		/// One check at start makes isCollision and the tint valid before the first Update.
		/// </summary>
		protected override void OnStart ()
	{
				if (collisionDetection) {
						CheckCollision ();
				}
		}

		/// <summary>
		/// 设置碰撞检测
		/// </summary>
		public void SetCollisionDetection (bool be)
	{
				collisionDetection = be;

				// Switching off restores the base tint and the saved sorting order. It then clears
				// isSetSortingOrder so the next SetUnitData records the base order again.
				if (!collisionDetection) {
						SetColorScale (GetInitColorScale ());
						if (isSetSortingOrder) {
								sr.sortingOrder = initSortingOrder;
								isSetSortingOrder = false;
						}
						SetCollisionDepth ();
				} else {
						// Raising to 100 marks isSetSortingOrder, which stops SetUnitData from
						// saving 100 as the base order.
						sr.sortingOrder = 100;
						isSetSortingOrder = true;
				}
		}

		/// <summary>
		/// isSetSortingOrder is true while the raised order is applied, and initSortingOrder holds
		/// the order to put back.
		/// </summary>
		bool isSetSortingOrder = false;
		int initSortingOrder;

		public void SetCollideSize (Vector2 size)
	{
		
		}

		public override void SetUnitData (UnitData ud)
	{
				base.SetUnitData (ud);

				useCollision = ud.usePlaceCollision;

				// The base order is recorded only while the raised order is not applied.
				if (!isSetSortingOrder) {
						initSortingOrder = sr.sortingOrder;
				}

				SetSpriteSize (GetSpriteSize ());
		}

		/// <summary>
		/// 使用特定数据遮挡更新
		/// </summary>
		/// <param name="ud">关卡元素初始化数据</param>
		public void Set (UnitData ud)
	{
				// The size is scaled by 0.01 here and by 100 in the overload, so the sprite gets
				// ud.GetSize() unchanged. For example, 200 becomes 2 and then 200 again.
				Set (ud, ud.GetSize () * 0.01f);
		}

		/// <summary>
		/// 使用特定数据遮挡更新
		/// </summary>
		/// <param name="ud">关卡元素初始化数据</param>
		public void Set (UnitData ud, Vector2 size)
	{
				SetUnitData (ud);

				Vector2 initSize = GetSpriteDefaultWorldSize ();

				SetSpriteSize (size * 100);

				// GetOffsetPos returns zero, so with detection on this places the sprite at its
				// parent's origin.
				if (collisionDetection) {
						//偏移坐标以防止遮挡
						transform.localPosition = GetOffsetPos ();
				}
		}

		public void SetRotate (Vector3 rotate)
	{
				transform.eulerAngles = rotate;
				if (collisionDetection) {
						//偏移坐标以防止遮挡
						transform.localPosition = GetOffsetPos ();
				}
		}

		public void SetPos (Vector3 pos)
	{
				transform.localPosition = pos;
		}

		/// <summary>
		/// 获取偏移坐标
		/// </summary>
		/// <returns></returns>
		public Vector2 GetOffsetPos (bool operationRotation = true)
	{
				// Returns Vector2.zero for every input; the overload below does the same.
				return Vector2.zero;
		}

		/// <summary>
		/// 获取偏移坐标
		/// </summary>
		/// <returns></returns>
		public Vector2 GetOffsetPos (Vector2 size, bool operationRotation = true)
	{
				return Vector2.zero;
		}

		/// <summary>
		/// 设置图片重叠检测
		/// </summary>
		public void SetCollisionDepth ()
	{
		}

		/// <summary>
		/// 控制碰撞检测器颜色
		/// </summary>
		void SetCollisionColor ()
	{
				// Half-transparent white when clear and half-transparent red while overlapping.
				Color color = new Color (1, 1, 1, 0.5f);
				if (isCollision) {
						color = new Color (1, 0, 0, 0.5f);
				}

				SetColorScale (color);
		}

		/// <summary>
		/// 检测是否发生重叠
		/// </summary>
		public List<PlaceUnit> CheckAllCollisionPlaceUnit ()
	{
				RaycastHit2D[] hit = CheckAllCollision ();

				collisionPlaceUnitList.Clear ();
				for (int i = 0; i < hit.Length; i++) {
						RaycastHit2D rh = hit [i];

						// Hits on this sprite's own transform and on triggers are skipped.
						// GetComponentInParent finds the PlaceUnit on the hit object or one of its
						// ancestors.
						if (rh.transform != transform && !rh.collider.isTrigger) {
								
								PlaceUnit pu = rh.collider.GetComponentInParent <PlaceUnit> ();
								if (pu != null) {
										collisionPlaceUnitList.Add (pu);
								}
						}
				}

				return collisionPlaceUnitList;
		}

		/// <summary>
		/// 射线检测
		/// </summary>
		/// <returns>返回检测到的数据</returns>
		public RaycastHit2D[] CheckAllCollision ()
	{
				// Zero direction and distance turn the cast into an overlap test of a box at the
				// sprite. The box is shrunk by 0.05 per axis so edge-to-edge neighbours don't
				// count. Only the editor's current layer is searched, within ±0.99 of the parent z
				// truncated to an int. For example, parent z 3.7 searches 2.01 to 3.99.
				RaycastHit2D[] hit = Physics2D.BoxCastAll (
						                     transform.position,
						                     GetWorldSize () - new Vector2 (0.05f, 0.05f),
						                     transform.eulerAngles.z,
						                     Vector2.zero,
						                     0,
						                     1 << LayerMask.NameToLayer (UI_GameEditor.GetInstance ().pop.CurrentLayer),
						                     (int)transform.parent.localPosition.z - 0.99f,
						                     (int)transform.parent.localPosition.z + 0.99f);
				
				return hit;
		}
	
		/// <summary>
		/// 碰撞检测
		/// </summary>
		/// <param name="setColor">检测后是否改变颜色</param>
		/// <returns>发生碰撞的对象</returns>
		public Collider2D CheckCollision (bool setColor = true)
	{
				//是否碰撞到墙
				RaycastHit2D[] hit = CheckAllCollision ();
				// Wall hits are found by comparing transforms with LevelManager.Wall. The break
				// leaves only the inner loop, which does not change the result.
				bool isBoxCastWall = false;
				for (int i = 0; i < hit.Length; i++) {
						for (int j = 0; j < LevelManager.Wall.Length; j++) {
								if (hit [i].transform == LevelManager.Wall [j].transform) {
										isBoxCastWall = true;
										break;
								}
						}
				}

				// A wall hit enables this loop even when useCollision is false. The collider
				// returned is then the first qualifying hit, which need not be the wall itself.
				if (useCollision || isBoxCastWall) {
						for (int i = 0; i < hit.Length; i++) {
								RaycastHit2D rh = hit [i];

								if (rh.transform != transform && !rh.collider.isTrigger) {
										collidePlaceUnit = rh.collider.GetComponentInParent<PlaceUnit> ();
										if (collidePlaceUnit != null && !collidePlaceUnit.pus.useCollision) {
												continue;
										}
										isCollision = true;
										if (setColor) {
												SetCollisionColor ();
										}
										
										return rh.collider;
								}
						}
				}

				// Reached when nothing qualified, so the cached state is reset to clear.
				collidePlaceUnit = null;
				isCollision = false;
				if (setColor) {
						SetCollisionColor ();
				}
				return null;
		}
}
