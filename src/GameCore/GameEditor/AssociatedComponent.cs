/*
 * Mirrors this component's enabled state onto the GameObjects of the listed components, activating
 * them on enable and deactivating them on disable.
 */
using UnityEngine;

/// <summary>
/// AssociatedComponent
/// </summary>
public class AssociatedComponent : MonoBehaviour {

	public MonoBehaviour[] associatedComponent;
	void OnEnable()
	{
		for(int i = 0;i<associatedComponent.Length;i++)
		{
			// Unity's bool test skips unassigned or destroyed entries.
			if(associatedComponent[i])
			{
				associatedComponent[i].gameObject.SetActive(true);
			}
		}
	}
	void OnDisable()
	{
		for(int i = 0;i<associatedComponent.Length;i++)
		{
			if(associatedComponent[i])
			{
				associatedComponent[i].gameObject.SetActive(false);
			}
		}
	}
}
