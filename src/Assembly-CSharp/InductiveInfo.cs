/*
 * Holds a target unit together with a 2D raycast hit result.
 */
using UnityEngine;

public class InductiveInfo {

	public Unit target;
	public RaycastHit2D hit;


	public InductiveInfo ()
	{}

	


}
