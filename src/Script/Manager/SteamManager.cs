/*
 * Empty component; DisallowMultipleComponent limits each GameObject to one of it.
 */
using UnityEngine;

[DisallowMultipleComponent]
class SteamManager : MonoBehaviour {

}
