/*
 * Base for UI roots: Awake finds a child UI_NodeManager when unassigned, hooks its close event to
 * RClose, then calls the OnAwake hook.
 */
using UnityEngine;

public class UI_Root : MonoBehaviour
{
    public UI_NodeManager nm;

    private void Awake()
    {
        if (nm == null)
        {
            nm = GetComponentInChildren<UI_NodeManager>();
        }

        if (nm)
        {
            nm.E_OnClose += RClose;
        }

        OnAwake();
    }

    /// <summary>
    /// 當繼承時
    /// </summary>
    public virtual void OnAwake()
    {

    }

    /// <summary>
    /// 當關閉時
    /// </summary>
    public virtual void RClose()
    {

    }
}
