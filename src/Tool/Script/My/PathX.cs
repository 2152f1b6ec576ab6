/*
 * Declares PathX, an empty MonoBehaviour component with no members.
 */
using UnityEngine;


public class PathX : MonoBehaviour
{
}
