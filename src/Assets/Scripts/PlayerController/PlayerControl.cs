/*
 * Base for input sources: subclasses call Move and Jump, which raise E_Move and E_Jump only when a
 * listener is attached. Jump also passes -1 through, so listeners must ignore it themselves.
 */
using UnityEngine;

public abstract class PlayerControl : MonoBehaviour
{
    public delegate void D_Move(Vector2 v);

    public event D_Move E_Move;

    public delegate void D_Jump(int type); //0按下 1按住 2松开

    public event D_Jump E_Jump;

    protected void Move(Vector2 v)
    {
        if (E_Move != null)
        {
            E_Move(v);
        }
    }

    protected void Jump(int type) // -1 不触发
    {
        if (E_Jump != null)
        {
            E_Jump(type);
        }
    }
}
