/*
 * Keeps the unit's rigidbody frozen and remembers where the unit started. While the unit is idle,
 * OnUpdate box-casts along its local up axis and calls KeyInputStart when a matching unit is
 * found. OnFixedUpdate then moves the unit along that axis at a constant speed plus a growing
 * speed. An "Obstacle" contact whose tcdv is Vector2.up calls KeyInputEnd, and the unit then moves
 * back to its start point.
 */
using UnityEngine;

public class SK_Sprint : Skill
{
	public float fallingSpeed = 3;
	public float fallingAcceleratedSpeed = 10;
	public float returnSpeed = 1.5f;
	private float fallingAcceleratedSpeed_;

	private Vector2 initPos;
	private bool isFalling;
	private bool isReturn;


	protected override void OnInit()
	{
		base.OnInit();

		if(r2d)
		{
			r2d.gravityScale = 0;
			r2d.isKinematic = true;
			r2d.constraints = RigidbodyConstraints2D.FreezeAll;
		}

		// initPos is captured once here; the return phase stops exactly at this point.
		initPos = transform.position;
	}


	public override void OnFixedUpdate()
	{
		base.OnFixedUpdate();

		if(isFalling && r2d)
		{
			Vector2 fs = transform.TransformDirection(new Vector3(0, fallingSpeed * Time.fixedDeltaTime, 0));
			// The extra speed grows by fallingAcceleratedSpeed per second. With the default 10 and
			// a 0.02 s step, after 50 steps it is 10, so a step moves 3×0.02 + 10×0.02 = 0.26
			// units.
			fallingAcceleratedSpeed_ += fallingAcceleratedSpeed * Time.fixedDeltaTime;
			Vector2 fas = transform.TransformDirection(new Vector3(0, fallingAcceleratedSpeed_ * Time.fixedDeltaTime, 0));

			transform.position = (Vector2)transform.position + fs + fas;
			return;
		}

		if(isReturn && r2d)
		{
			Vector2 pos = Vector2.MoveTowards(transform.position, initPos, returnSpeed * Time.fixedDeltaTime);
			transform.position = pos;

			// MoveTowards lands exactly on initPos once within one step, so this equality check
			// reliably ends the return.
			if(pos == initPos) isReturn = false;
			return;
		}
	}


	public override void OnUpdate()
	{
		base.OnUpdate();
		if(r2d == null) return;
		// No new detection runs while the unit is falling or returning.
		if(isFalling || isReturn) return;

		if(uc)
		{
			RaycastHit2D[] hits = Physics2D.BoxCastAll(transform.position, uc.GetSize(), 0, transform.up, 100);
			RaycastHit2D detectionHit = new RaycastHit2D();

			for(int i = 0; i < hits.Length; i++)
			{
				// && binds tighter than ||, so hits on the unit's own collider or its children are
				// skipped. A hit with no Unit parent is still accepted.
				if(uc == null || hits[i].transform != uc.transform && !hits[i].transform.IsChildOf(transform))
				{
					Unit u = hits[i].transform.GetComponentInParent<Unit>();

					if(u && !TargetDetection(u)) continue;  // 检查信息类型是不是影响类型

					detectionHit = hits[i];
					break;
				}
			}

			// A default-valued hit means the loop found nothing.
			if(detectionHit != new RaycastHit2D()) KeyInputStart();
		}
	}



	public override void OnEnter_CollisionInfo(UnitCollider.CollisionInfo ci)
	{
		base.OnEnter_CollisionInfo(ci);
		if(ci.tcdv != Vector2.up) return;

		if(isFalling && TargetTypeManager.Detection(ci.unit.UD.targetType, "Obstacle"))
		{
			KeyInputEnd();
		}
	}


	public override void KeyInputStart()
	{
		base.KeyInputStart();

		r2d.isKinematic = false;
		isFalling = true;
		isReturn = false;
		fallingAcceleratedSpeed_ = 0;
	}

	public override void KeyInputEnd()
	{
		base.KeyInputEnd();

		r2d.isKinematic = true;
		isFalling = false;
		isReturn = true;
	}
}
