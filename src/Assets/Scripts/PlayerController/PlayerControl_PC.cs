/*
 * Polls the keyboard each frame through the key codes in Data and reports movement and jump states
 * to PlayerControl listeners. GetInstance lazily creates one host GameObject for it.
 */
using UnityEngine;

public class PlayerControl_PC : PlayerControl
{
    private static PlayerControl_PC instance;

    public static PlayerControl_PC GetInstance()
    {
        if (instance == null)
        {
            instance = new GameObject("PlayerControl_PC").AddComponent<PlayerControl_PC>();
        }
        return instance;
    }

    Vector2 moveValue;

    void Update()
    {
        // Right wins over left when both are held, and in the next block down wins over up.
        if (Input.GetKey(Data.MoveLeft) || Input.GetKey(Data.MoveRight))
        {
            if (Input.GetKey(Data.MoveRight))
            {
                moveValue.x = 1;
            }
            else
            {
                moveValue.x = -1;
            }
        }
        else
        {
            moveValue.x = 0;
        }

        if (Input.GetKey(Data.MoveUp) || Input.GetKey(Data.MoveDown))
        {
            if (Input.GetKey(Data.MoveDown))
            {
                moveValue.y = -1;
            }
            else
            {
                moveValue.y = 1;
            }
        }
        else
        {
            moveValue.y = 0;
        }

        // Several states can fire in one frame: on the press frame GetKeyDown and GetKey are both
        // true, so Jump(0) is followed by Jump(1).
        if (!Input.GetKeyDown(Data.Jump) && !Input.GetKey(Data.Jump) && !Input.GetKeyUp(Data.Jump))
        {
            Jump(-1);
        }
        else
        {
            if (Input.GetKeyDown(Data.Jump))
            {
                Jump(0);
            }

            if (Input.GetKey(Data.Jump))
            {
                Jump(1);
            }

            if (Input.GetKeyUp(Data.Jump))
            {
                Jump(2);
            }
        }

        // Move is sent only on change. lastMoveValue starts at (1,1), so an idle first frame sends
        // (0,0), but nothing is sent if right and up are already held.
        if (lastMoveValue != moveValue)
            Move(moveValue);
        lastMoveValue = moveValue;
    }

    Vector2 lastMoveValue = Vector2.one;
}
