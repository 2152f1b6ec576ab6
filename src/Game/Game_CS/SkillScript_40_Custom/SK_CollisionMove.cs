/*
 * A platform frozen against physics starts falling along dir_ at moveSpeed when a target unit
 * lands on top of it. It pauses while any obstacle contact is active. When the last rider leaves,
 * it glides back to initPos at resetSpeed. list holds the current riders without duplicates, and
 * SetFall switches between the idle and running sprites. dir_ is refreshed on every collision
 * enter as the opposite of the unit's direction.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 碰撞移动
/// </summary>
[SkillInfo(Name = "碰撞移动")]
public class SK_CollisionMove : Skill
{
	/// <summary>
	/// 移动速度
	/// </summary>
	[Info(Name = "移动速度")]
	public float moveSpeed = 3f;

	/// <summary>
	/// 重置速度
	/// </summary>
	[Info(Name = "复位速度")]
	public float resetSpeed = 1.5f;

	/// <summary>
	/// 移动方向
	/// </summary>
	[Info(Name = "移动方向")]
	public Vector2 dir = new Vector2 (0f,-1f);
	private Vector2 dir_;

	/// <summary>
	/// 下落了
	/// </summary>
	private bool isFall;

	/// <summary>
	/// 玩家列表
	/// </summary>
	private List<Unit> list = new List<Unit>();

	/// <summary>
	/// 初始位置
	/// </summary>
	private Vector2 initPos;

	/// <summary>
	/// 碰撞障碍类型
	/// </summary>
	[Info(Name = "碰撞障碍类型")]
	public string collisionObstacleType = "Obstacle";

	/// <summary>
	/// 触发目标类型
	/// </summary>
	[Info(Name = "触发目标类型")]
	public string targetType = "Player";

	/// <summary>
	/// 图标
	/// </summary>
	[Info(Name="图标",SetType=typeof(Sprite))]
	public string iconID = "Brick_MovePlatform";

	/// <summary>
	/// 运行时图标
	/// </summary>
	[Info(Name = "运行时图标",SetType=typeof(Sprite))]
	public string runIconID = "Brick_MovePlatform_Run";

	/// <summary>
	/// 碰撞的障碍物数
	/// </summary>
	private int collisionObstacleCount;

	protected override void OnInit ()
	{
		base.OnInit ();
		if (r2d) {
			// initPos is taken from the body before freezing. All later motion is done by writing
			// transform.position, not by physics.
			initPos = r2d.position;
			// 冻结按XY轴线移动，和旋转
			r2d.constraints = RigidbodyConstraints2D.FreezeAll;
		}
	}

	protected override void OnStart ()
	{
		base.OnStart ();
		// 设置平台效果器2D
		PlatformEffector2D pe = unit.GetComponentInChildren<PlatformEffector2D> ();
		if (pe != null) {
			// Negating the unit's rotation cancels it in the effector's rotational offset.
			pe.rotationalOffset = -unit.GetRotate ();
		}
	}

	public override void OnFixedUpdate ()
	{
		if (!r2d) {
			return;
		}
		if (isFall) {
			if (collisionObstacleCount <= 0) {
				// Time.deltaTime in a fixed step equals the fixed timestep. At moveSpeed 3 and a
				// step of 0.02, the platform moves 0.06 units per step.
				transform.position += (Vector3) (dir_ * moveSpeed * Time.deltaTime);
			}
		} else {
			// MoveTowards never overshoots, so the platform stops exactly at initPos. At
			// resetSpeed 1.5 that is 0.03 units per 0.02 s step.
			transform.position = Vector2.MoveTowards (transform.position, initPos, resetSpeed * Time.deltaTime);
		}
	}

	/// <summary>
	/// 设置是否下落
	/// </summary>
	/// <param name="isFall">If set to <c>true</c> is fall.</param>
	private void SetFall(bool isFall)
	{
		this.isFall = isFall;
		if (isFall) {
			unit.SetSprite_ID (runIconID);
		} else {
			unit.SetSprite_ID (iconID);
		}
	}
	
	public override void OnEnter_CollisionInfo (UnitCollider.CollisionInfo ci)
	{
		base.OnEnter_CollisionInfo (ci);
		// Only a contact whose direction vector equals Vector2.up exactly counts as a rider.
		if (ci.cdv == Vector2.up && TargetDetection(ci.unit,targetType)) {
			if (!list.Contains (ci.unit)) {
				list.Add (ci.unit);
			}
			SetFall (true);
		}
		if (TargetDetection (ci.unit, collisionObstacleType)) {
			collisionObstacleCount++;
		}
		dir_ = -unit.GetDirection ();
	}

	public override void OnExit_CollisionInfo (UnitCollider.CollisionInfo ci)
	{
		base.OnExit_CollisionInfo (ci);
		if (list.Contains (ci.unit)) {
			list.Remove (ci.unit);
			// Falling stops only when the last rider has left, not on each exit.
			if (list.Count <= 0) {
				SetFall (false);
			}
		}
		if (TargetDetection (ci.unit, collisionObstacleType)) {
			// Decrements mirror the increments in OnEnter_CollisionInfo, so the count returns to 0
			// once every obstacle contact has ended.
			collisionObstacleCount--;
		}
	}
}
