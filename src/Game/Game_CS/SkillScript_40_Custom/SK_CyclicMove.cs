/*
 * The body is made kinematic and moved each physics step along angle at moveSpeed. Touching a
 * target unit adds 180 degrees to angle. canTurn permits at most one reversal per physics step.
 */
using UnityEngine;

/// <summary>
/// 循环移动
/// </summary>
public class SK_CyclicMove : Skill
{
	/// <summary>
	/// 移动角度
	/// </summary>
	[Info(Name="移动角度")]
	public float angle = 90f;

	/// <summary>
	/// 移动速度
	/// </summary>
	[Info(Name="移动速度")]
	public float moveSpeed = 1.5f;

	bool canTurn;

	protected override void OnInit ()
	{
		base.OnInit ();
		if (r2d) {
			// Unity's useFullKinematicContacts lets the kinematic body report contacts with other
			// kinematic and static bodies.
			r2d.bodyType = RigidbodyType2D.Kinematic;
			r2d.useFullKinematicContacts = true;
		}
	}

	public override void OnFixedUpdate ()
	{
		base.OnFixedUpdate ();
		// With moveSpeed 1.5 and a 0.02 s step, the body moves 0.03 times the vector from
		// Tool.AngleToVector(angle) per step.
		transform.position += (Vector3)Tool.AngleToVector (angle) * moveSpeed * Time.fixedDeltaTime;
		if (!canTurn) {
			canTurn = true;
		}
	}

	public override void OnEnter_Unit (Unit targetUnit)
	{
		base.OnEnter_Unit (targetUnit);

		if (TargetDetection (targetUnit) && canTurn) {
			// angle is never wrapped, so it keeps growing by 180 with each reversal.
			angle += 180f;
			canTurn = false;
		}
	}
}
