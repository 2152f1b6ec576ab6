/*
 * Runs key and gamepad navigation for one group of UI_Node children. A static list of all enabled
 * managers acts as a stack, and only the most recently enabled one receives input. OnEnable
 * appends the manager, moves the chosen player inputs' axis and button handlers from the previous
 * top to it, and calls XInput.CloseControlInput when it is the first. OnDisable removes it, hands
 * the handlers to the new top and reselects that manager's node, or calls XInput.OpenControlInput
 * when none remain. Axis input passes through Control_Move, which snaps to one direction and
 * repeats while held, to the current node. Interaction presses confirm it. SetCurrentNode swaps
 * sprites, tweens scale and tints the selection.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UI_NodeManager : MonoBehaviour
{
    public delegate void D_OnClose();
    public delegate void D_OnUseKeyConfirmNode(UI_Node n);
    public delegate void D_OnUseKeySelectNode(UI_Node n);

    public event D_OnClose E_OnClose;
    public event D_OnUseKeyConfirmNode E_OnUseKeyConfirmNode;
    public event D_OnUseKeySelectNode E_OnUseKeySelectNode;

    public bool useNodeScale = true;
    public bool useKeyControl = true;
    public bool useNodeScaleLoop;
    public bool useNodeColor;

    public UI_Node currentNode;
    public ScrollRect currentSR;

    /// <summary>
    /// Countdown that delays selecting currentNode in the EventSystem; -1 means idle.
    /// </summary>
    private int updateEventSystemFrame = -1;

    private bool closeKeyControl;
    public bool CloseKeyControl
    {
        get { return closeKeyControl; }
        set { closeKeyControl = value; }
    }

    //要使用的玩家控制器
    private PlayerInput[] pis;

    //全部的UI節點管理器
    private static List<UI_NodeManager> nodeManagerList = new List<UI_NodeManager>();

    public static int NMCount
    {
        get { return nodeManagerList.Count; }

    }

    /// <summary>
    /// currentNM is the top of nodeManagerList and the only manager whose escape check runs. lastNM
    /// is scratch space shared by OnEnable and OnDisable.
    /// </summary>
    private static UI_NodeManager currentNM;
    private static UI_NodeManager lastNM;

    private void Awake()
    {
        // Create is only called when the list is empty. The count is then read again, because it
        // may still be empty afterwards.
        if (PlayerManager.GetInstance().list.Count <= 0)
        {
            PlayerManager.Create();
        }

        if (PlayerManager.GetInstance().list.Count <= 0)
        {
            //無玩家時設置成無
            pis = new PlayerInput[0];
        }
        else if (PlayerManager.GetInstance().list.Count <= 1)
        {
            //玩家只有一個時直接傳
            pis = new PlayerInput[] { PlayerManager.GetInstance().list[0].GetPlayerInput() };
        }
        else
        {
            // Even with several players only one input is listened to: the first local player, or
            // simply the first player when not connected.
            pis = new PlayerInput[1];

            for (int i = 0; i < PlayerManager.GetInstance().list.Count; i++)
            {
                //如果不是連線狀態或是是本地玩家
                if (!NetManager.GetInstance().IsConnect() || PlayerManager.GetInstance().list[i].IsLocalPlayer)
                {
                    pis[0] = PlayerManager.GetInstance().list[i].GetPlayerInput();
                    break;
                }
            }
        }
    }

    private bool isQuit;

    private void Start()
    {
        // Without an assigned node, the first UI_Node found in the children starts selected.
        if(currentNode == null)
        {
            currentNode = GetComponentInChildren<UI_Node>();
        }

        SetCurrentNode(currentNode);
    }

    public void UpdateEventSystem()
    {
        // Called by SetCurrentNode. A value of 1 makes Update skip one frame and select on the
        // next: 1 skips and becomes 0, then 0 selects and becomes -1.
        updateEventSystemFrame = 1;
    }

    private void Update()
    {
        if (currentNode)
        {
            if (updateEventSystemFrame >= 0)
            {
                if (updateEventSystemFrame <= 0)
                {
                    EventSystem.current.SetSelectedGameObject(currentNode.gameObject);
                }

                updateEventSystemFrame--;
            }
        }

        //如果被記錄的ScrollRect存在
        if (currentSR)
        {
            // The recorded ScrollRect's content moves against the raw vertical axis once per
            // frame. For example, y = -0.5 raises anchoredPosition.y by 0.5 each frame.
            Vector2 move = moveAxis;
            move.x = 0;

            currentSR.content.anchoredPosition -= move;
        }

        // Repeat while held, in scaled time: the countdown from 0.3 s runs first, then a step
        // fires once the counter reaches 0.1 s. So the first repeat comes about 0.4 s after the
        // press, then roughly every 0.1 s plus a frame.
        if (useMove)
        {
            if (continuationMoveStartTime_ <= 0)
            {
                if (continuationMoveTime_ >= continuationMoveTime)
                {
                    Control_NodeMove(moveAxis);
                    continuationMoveTime_ = 0;
                }
                else
                {
                    continuationMoveTime_ += Time.deltaTime;
                }
            }
            else
            {
                continuationMoveStartTime_ -= Time.deltaTime;
            }
        }

        //退出控制
        if (XInput.IsPressEscKey(0) && currentNM == this)
        {
            Close();
        }
    }

    /// <summary>
    /// UI關閉(可自己設置)
    /// </summary>
    public virtual void Close()
    {
        // Only raises E_OnClose. The manager is not disabled here, so subscribers such as UI_Root
        // decide what closing does.
        if (E_OnClose != null)
        {
             E_OnClose();
        }
    }

    private void OnApplicationQuit()
    {
        // Lets OnDisable skip reselecting the previous node while the application shuts down.
        isQuit = true;
    }

    /// <summary>
    /// 當程式啟動這個控制器時監聽傳入的輸入控制
    /// </summary>
    private void OnEnable()
    {
        // The previous top's handlers are removed below, so while this manager is enabled only it
        // receives input.
        lastNM = null;

        if (nodeManagerList.Count > 0)
        {
            lastNM = nodeManagerList[nodeManagerList.Count - 1];
        }
        else
        {
            //如果要啟動第一個UI控制器時則暫停輸入控制器的輸入
            XInput.CloseControlInput();
        }

        nodeManagerList.Add(this);

        if (lastNM)
        {
            for (int i = 0; i < pis.Length; i++)
            {
                pis[i].E_InputAxis_IC -= lastNM.Control_Move;
                pis[i].E_Input_IC -= lastNM.Control;
            }
        }

        for (int i = 0; i < pis.Length; i++)
        {
            pis[i].E_InputAxis_IC += Control_Move;
            pis[i].E_Input_IC += Control;
        }

        currentNM = this;
    }

    /// <summary>
    /// 當程式關閉這個控制器時移除監聽傳入的輸入控制
    /// </summary>
    private void OnDisable()
    {
        // Removal works wherever this manager sits in the list, but the new top is always the last
        // entry. currentNM stays null when none remain.
        nodeManagerList.Remove(this);

        lastNM = null;
        currentNM = null;

        if (nodeManagerList.Count > 0)
        {
            lastNM = nodeManagerList[nodeManagerList.Count - 1];
            currentNM = lastNM;
        }
        else
        {
            //所有UI控制器都關閉後開啟遊戲的輸入控制
            XInput.OpenControlInput();
        }

        if (lastNM)
        {
            for (int i = 0; i < pis.Length; i++)
            {
                // Removing before adding keeps a handler already attached to the new top from
                // being attached twice, for example when a manager below the top is disabled.
                pis[i].E_InputAxis_IC -= lastNM.Control_Move;
                pis[i].E_Input_IC -= lastNM.Control;
                pis[i].E_InputAxis_IC += lastNM.Control_Move;
                pis[i].E_Input_IC += lastNM.Control;
            }

            // Reselecting is skipped while Scene.IsLoadScene is set or the application is
            // quitting.
            if (!Scene.IsLoadScene && !isQuit)
            {
                //重置當前選取的節點
                lastNM.SetCurrentNode(lastNM.currentNode);
            }
        }

        // This manager's own handlers are detached last. If it was not the top they were not
        // attached, and removing them does nothing.
        for (int i = 0; i < pis.Length; i++)
        {
            pis[i].E_InputAxis_IC -= Control_Move;
            pis[i].E_Input_IC -= Control;
        }
    }

    public bool CanControl
    {
        get 
        {
            if(!useKeyControl)
            {
                return false;
            }

            // Key navigation is suspended while an InputField is selected, so typing does not also
            // move the selection.
            if (EventSystem.current.currentSelectedGameObject)
            {
                if (EventSystem.current.currentSelectedGameObject.GetComponent<InputField>())
                {
                    return false;
                }
            }

            return true; 
        }
    }
    
    /// <summary>
    /// 控制節點移動
    /// </summary>
    private void Control_Move(Vector2 v)
    {
        if(!CanControl)
        {
            return;
        }

        // Keeps only the larger component, so (0.7, 0.3) becomes (0.7, 0). Equal magnitudes such
        // as (0.5, 0.5) pass through as a diagonal.
        if(Mathf.Abs(v.x) > Mathf.Abs(v.y))
        {
            v.y = 0;
        }
        else if (Mathf.Abs(v.y) > Mathf.Abs(v.x))
        {
            v.x = 0;
        }

        moveAxis = v;

        // A non-zero direction while a move is already held returns early, so only the first tilt
        // steps at once and the repeat in Update does the rest. Changing direction without passing
        // through zero only updates moveAxis, which the repeat then uses.
        if (v != Vector2.zero)
        {
            if (useMove)
            {
                return;
            }

            useMove = true;

            continuationMoveStartTime_ = continuationMoveStartTime;
        }
        else
        {
            useMove = false;
            continuationMoveStartTime_ = 0;
        }

        // CloseKeyControl blocks only this step, not the state updates above. A zero vector still
        // goes through, which resets the current node's axis and so stops slider movement.
        if (!CloseKeyControl)
        {
            Control_NodeMove(v);
        }
    }

    /// <summary>
    /// Delay before a held direction starts repeating and the gap between repeats, in seconds. The
    /// underscore fields count the delay down and the gap up.
    /// </summary>
    private float continuationMoveStartTime = 0.3f;
    private float continuationMoveStartTime_;
    private float continuationMoveTime = 0.1f;
    private float continuationMoveTime_;

    private Vector2 moveAxis;

    bool useMove;

    /// <summary>
    /// Set around the node's move so SetCurrentNode knows the change came from key input.
    /// SetCurrentNode clears it itself, and it is cleared again here when no neighbour was
    /// selected.
    /// </summary>
    bool isUseKeySelectNode;

    private void Control_NodeMove(Vector2 v)
    {
        if (currentNode)
        {
            isUseKeySelectNode = true;
            currentNode.Control_Move(v, this);
            isUseKeySelectNode = false;
        }
    }

    /// <summary>
    /// 傳入控制
    /// </summary>
    private void Control(ControlKey ck, int state)
    {
        if (!CanControl)
        {
            return;
        }

        if (CloseKeyControl)
        {
            return;
        }

        if (currentNode == null)
        {
            return;
        }

        // Only ControlKey.Interaction with state 0 confirms; other keys and states are ignored.
        if (ck == ControlKey.Interaction && state == 0)
        {
            currentNode.Confirm();

            if (E_OnUseKeyConfirmNode != null)
            {
                E_OnUseKeyConfirmNode(currentNode);
            }
        }
    }

    /// <summary>
    /// 設置目前選取的UI 節點
    /// </summary>
    public void SetCurrentNode(UI_Node n, bool ic = false)
    {
        // A node in an inactive hierarchy is refused unless ic is true.
        if (n == null)
        {
            return;
        }

        if(!n.gameObject.activeInHierarchy && !ic)
        {
            return;
        }

        // Clearing the old node's axis stops a slider it was driving; this happens even when n is
        // the same node.
        if (currentNode != null)
        {
            currentNode.axis = Vector2.zero;
        }

        if (currentNode && currentNode != n)
        {
            //為了修正意外被改變的Sprite
            if (currentNode.image && currentNode.defSprite != null && currentNode.selectedSprite != null)
            {
                currentNode.image.sprite = currentNode.defSprite;

                // The leaving node is sized to the Button's disabled-state sprite times sizeScale,
                // and the entering node to the highlighted sprite. For example, a 100x40 sprite
                // with sizeScale (1.5, 1) gives 150x40.
                Button button = currentNode.GetComponent<Button>();

                if (button)
                {
                    currentNode.rt.sizeDelta = button.spriteState.disabledSprite.rect.size;
                    currentNode.rt.sizeDelta = new Vector2(currentNode.rt.sizeDelta.x * currentNode.sizeScale.x, currentNode.rt.sizeDelta.y * currentNode.sizeScale.y);
                }
            }

            //當離開節點且節點尚未被選取時節點回復大小
            if (useNodeScale && currentNode.useNodeScale)
            {
                XTween tween = XTween.Create(currentNode.gameObject);
                tween.isUnscaled = true;

                // In loop mode the loop is switched off and its curves cleared before the 0.2 s
                // return to scale 1.
                if (useNodeScaleLoop)
                {
                    tween.isLoop = false;
                    tween.ClearAnimationCurve();
                }

                tween.AddAnimationCurve("Scale", 0.2f, new XTween.TV[]
                {
                    new XTween.TV(0, currentNode.transform.localScale.x),
                    new XTween.TV(1, 1),
                }
                );
            }

            if (useNodeColor)
            {
                currentNode.SetColor(Color.white);
            }
        }

        currentNode = n;

        if (currentNode)
        {
            UpdateEventSystem();

            //改變選取到的按鈕的圖片（用於減少多餘的 Animator）
            if (currentNode.image && currentNode.defSprite != null && currentNode.selectedSprite != null)
            {
                currentNode.image.sprite = currentNode.selectedSprite;

                Button button = currentNode.GetComponent<Button>();

                if (button)
                {
                    currentNode.rt.sizeDelta = button.spriteState.highlightedSprite.rect.size;
                    currentNode.rt.sizeDelta = new Vector2(currentNode.rt.sizeDelta.x * currentNode.sizeScale.x, currentNode.rt.sizeDelta.y * currentNode.sizeScale.y);
                }
            }

            //當進入節點後節點放大
            if (useNodeScale && currentNode.useNodeScale)
            {
                XTween tween = XTween.Create(currentNode.gameObject);
                tween.isUnscaled = true;

                // On entry the scale tweens from its current value to 1.1 over 0.2 s. In loop mode
                // it instead pulses from the current scale to 1.1 and back over 1 s, repeating.
                if(!useNodeScaleLoop)
                {
                    tween.AddAnimationCurve("Scale", 0.2f, new XTween.TV[]
                    {
                        new XTween.TV(0, currentNode.transform.localScale.x),
                        new XTween.TV(1, 1.1f),
                    }
                    );
                }
                else
                {
                    tween.AddAnimationCurve("Scale", 1, new XTween.TV[]
                    {
                        new XTween.TV(0, currentNode.transform.localScale.x),
                        new XTween.TV(0.5f, 1.1f),
                        new XTween.TV(1, currentNode.transform.localScale.x),
                    }
                    );

                    tween.isLoop = true;
                }
            }

            // A selected node is tinted 0.8 grey; a node that loses selection goes back to white.
            if (useNodeColor)
            {
                currentNode.SetColor(new Color(0.8f, 0.8f, 0.8f));
            }
        }

        // The event fires only for key-driven changes. Clearing the flag keeps a later
        // pointer-driven change from firing it.
        if (isUseKeySelectNode)
        {
            isUseKeySelectNode = false;

            if (E_OnUseKeySelectNode != null)
            {
                E_OnUseKeySelectNode(n);
            }
        }
    }
}
