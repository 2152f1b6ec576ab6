/*
 * Instantiates a top frame prefab under a parent; Close destroys that parent object, and the frame
 * with it.
 */
using UnityEngine;

public class UI_TopFrame : MonoBehaviour
{
    public UI_TopFrame()
    {
    }

    // Static

    public static UI_TopFrame Create(Transform parent)
    {
        UI_TopFrame a = OBJ.CreateUI("UI/UI_TopFrame", parent).GetComponent<UI_TopFrame>();
        return a;
    }

    // Inter

    public void Close()
    {
        Destroy(transform.parent.gameObject);
    }
}
