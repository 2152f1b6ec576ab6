/*
 * Touch controls: GetInstance creates the UI prefab once and hooks its left, right and jump
 * UI_Buttons to this component, which forwards them as PlayerControl events.
 */
using UnityEngine;

public class PlayerControl_Phone : PlayerControl
{
    private static PlayerControl_Phone instance;
    public UI_Button leftButton;
    public UI_Button rightButton;
    public UI_Button jumpButton;
    public static PlayerControl_Phone GetInstance()
    {
        if (instance == null)
        {
            instance = OBJ.Create("UI/PlayerControl_Phone", null).GetComponent<PlayerControl_Phone>();
            instance.leftButton.E_OnButtonStay += instance.LeftMove;
            instance.rightButton.E_OnButtonStay += instance.RightMove;
            instance.jumpButton.E_OnButtonDown += instance.Jump_;
        }
        return instance;
    }

    /// <summary>
    /// Sends press and hold together. This class never sends release (2) or -1.
    /// </summary>
    public void Jump_(UI_Button button)
    {
        Jump(0);
        Jump(1);
    }

    Vector2 moveValue;

    public void LeftMove(UI_Button button)
    {
        moveValue = new Vector2(-1, 0);
    }

    public void RightMove(UI_Button button)
    {
        moveValue = new Vector2(1, 0);
    }

    /// <summary>
    /// moveValue is zeroed after each frame, so a direction lasts only while a stay event sets it
    /// again before the next Update. Otherwise Move(zero) is sent once.
    /// </summary>
    void Update()
    {
        if (lastMoveValue != moveValue)
            Move(moveValue);
        lastMoveValue = moveValue;
        moveValue = Vector2.zero;
    }

    Vector2 lastMoveValue = Vector2.one;
}
