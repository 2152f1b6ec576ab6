/*
 * Keeps a list of collision contacts that pass the overridable ContactCondition and, when
 * ContactTargetType returns a type, TargetDetection. OnAdd runs once when a contact is first
 * listed and OnRemove runs when that contact exits.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ContactSkill : Skill {

	protected List<UnitCollider.CollisionInfo> list = new List<UnitCollider.CollisionInfo> ();


	public ContactSkill ()
	{}

	public virtual string ContactTargetType ()
	{
		return null;
	}

	public virtual bool ContactCondition (UnitCollider.CollisionInfo ci)
	{
		return true;
	}

	public virtual void OnAdd (UnitCollider.CollisionInfo ci)
	{}

	public virtual void OnRemove (UnitCollider.CollisionInfo ci)
	{
	}

	public override void OnEnter_CollisionInfo (UnitCollider.CollisionInfo ci)
	{
		base.OnEnter_CollisionInfo (ci);

		if (!ContactCondition (ci))
			return;

		string ctt = ContactTargetType ();

		if (ctt != null && !TargetDetection (ci.unit, ctt))
			return;

		// A repeated enter for a contact already listed is ignored, so OnAdd never fires twice for
		// one contact.
		if (list.Contains (ci))
			return;

		list.Add (ci);
		OnAdd (ci);
	}

	public override void OnExit_CollisionInfo (UnitCollider.CollisionInfo ci)
	{
		base.OnExit_CollisionInfo (ci);

		if (!list.Contains (ci))
			return;

		list.Remove (ci);
		OnRemove (ci);
	}


}
