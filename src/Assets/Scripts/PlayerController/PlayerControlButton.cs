/*
 * Bridges UI pointer events to three UnityEvents: scriptDown on press, scriptUp on release, and
 * script once every frame in Update while the pointer is held between them.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class PlayerControlButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public UnityEvent script;
    public UnityEvent scriptDown;
    public UnityEvent scriptUp;
    private bool isTrigger = false;

    public void OnPointerDown(PointerEventData eventData)
    {
        scriptDown.Invoke();
        isTrigger = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        scriptUp.Invoke();
        isTrigger = false;
    }

    void Update()
    {
        if (isTrigger == true)
        {
            script.Invoke();
        }
    }
}
