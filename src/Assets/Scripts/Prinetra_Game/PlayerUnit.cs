/*
 * Declares an empty MonoBehaviour with no fields, state or behavior of its own.
 */
using UnityEngine;

public class PlayerUnit : MonoBehaviour {

}
