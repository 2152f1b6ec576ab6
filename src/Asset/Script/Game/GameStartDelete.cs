/*
 * Destroys its own game object when Delete is called.
 */
using UnityEngine;

public class GameStartDelete : MonoBehaviour
{
    private void Delete() { Destroy(gameObject); }
}
