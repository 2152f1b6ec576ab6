/*
 * Makes a UI element a node in a grid that key or gamepad input can walk. Each node keeps links to
 * four neighbours, and the Left/Right/Up/Down properties skip over neighbours that are inactive or
 * disabled. A UI_NodeManager found among the parents drives it: Control_Move steps to a neighbour,
 * and Confirm fires the Button, Dropdown or Toggle found in the children. When no link is set,
 * AutoSet fills the links from Unity's Selectable navigation, keeping only neighbours under the
 * same manager. Confirming or clicking a dropdown builds a new chain of nodes, with its own
 * manager, over the opened list's toggles.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UI_Node : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler
{
    /// <summary>
    /// Raw links, set by hand or by AutoSet; read them through the Left/Right/Up/Down properties to
    /// skip inactive or disabled nodes.
    /// </summary>
    public UI_Node left;
    public UI_Node right;
    public UI_Node up;
    public UI_Node down;
    /// <summary>
    /// Ratio of the RectTransform size to the sprite's pixel size, computed in Awake when an Image
    /// is present; UI_NodeManager multiplies swapped sprite sizes by it.
    /// </summary>
    public Vector2 sizeScale = Vector2.one;
    public bool useNodeScale = true;
    //控制（搖桿）
    public Vector2 axis;

    private UI_NodeManager nm;
    private Button button;
    private Slider slider;
    private Dropdown dropdown;
    private Toggle toggle;
    public Image image;
    public RectTransform rt;
    public Sprite defSprite;
    public Sprite selectedSprite;

    public bool onlyUseKeyControl;

    /// <summary>
    /// Follows left links past any neighbour whose GameObject is inactive or whose component is
    /// disabled, recursing until it reaches a usable node or null. For example, with A.left = B
    /// (inactive) and B.left = C, A.Left gives C. The other three properties work the same way in
    /// their own direction.
    /// </summary>
    public UI_Node Left
    {
        get
        {
            if (left != null)
            {
                if (!left.gameObject.activeSelf || !left.enabled)
                {
                    return left.Left;
                }
                
            }

            return left;
        }
    }

    public UI_Node Right
    {
        get
        {
            if (right != null)
            {
                if (!right.gameObject.activeSelf || !right.enabled)
                {
                    return right.Right;
                }
            }

            return right;
        }
    }

    public UI_Node Up
    {
        get
        {
            if (up != null)
            {
                if (!up.gameObject.activeSelf || !up.enabled)
                {
                    return up.Up;
                }
            }

            return up;
        }
    }

    public UI_Node Down
    {
        get
        {
            if (down != null)
            {
                if (!down.gameObject.activeSelf || !down.enabled)
                {
                    return down.Down;
                }
            }

            return down;
        }
    }

    private void Awake()
    {
        button = GetComponentInChildren<Button>();
        slider = GetComponentInChildren<Slider>();
        dropdown = GetComponentInChildren<Dropdown>();
        toggle = GetComponentInChildren<Toggle>();
        image = GetComponent<Image>();
        rt = GetComponent<RectTransform>();

        if (image)
        {
            // For example, a 64x32 sprite shown at 128x32 gives sizeScale (2, 1), so later sprite
            // swaps keep the same stretch.
            sizeScale = image.sprite.rect.size;
            sizeScale = new Vector2(rt.sizeDelta.x / sizeScale.x, rt.sizeDelta.y / sizeScale.y);
            defSprite = image.sprite;
        }
    }

    void Start()
    {
        nm = GetComponentInParent<UI_NodeManager>();

        // AutoSet compares the neighbour's nm, which each node only sets in its own Start, so the
        // call is deferred through Invoke instead of being made here.
        Invoke("AutoSet", 0);
    }

    private void AutoSet()
    {
        // Links set in the Inspector win: if any one of the four is already set, none are filled
        // in automatically.
        if (left != null || right != null || up != null || down != null)
        {
            return;
        }

        Selectable selectable = GetComponent<Selectable>();

        if (selectable)
        {
            if (up == null)
            {
                Selectable s = selectable.FindSelectableOnUp();

                if (s)
                {
                    UI_Node n = s.GetComponent<UI_Node>();

                    // Only neighbours under the same manager are linked, so automatic links never
                    // point into another node group.
                    if (n && n.nm == nm)
                    {
                        up = n;
                    }
                }
            }

            if (down == null)
            {
                Selectable s = selectable.FindSelectableOnDown();

                if (s)
                {
                    UI_Node n = s.GetComponent<UI_Node>();

                    if (n && n.nm == nm)
                    {
                        down = n;
                    }
                }
            }

            if (left == null)
            {
                Selectable s = selectable.FindSelectableOnLeft();

                if (s)
                {
                    UI_Node n = s.GetComponent<UI_Node>();

                    if (n && n.nm == nm)
                    {
                        left = n;
                    }
                }
            }

            if (right == null)
            {
                Selectable s = selectable.FindSelectableOnRight();

                if (s)
                {
                    UI_Node n = s.GetComponent<UI_Node>();

                    if (n && n.nm == nm)
                    {
                        right = n;
                    }
                }
            }
        }
    }

    void Update()
    {
        // While a direction is held on this node, a slider moves by axis.x (-1, 0 or 1) per second
        // of unscaled time. For example, holding right for 0.5 s adds 0.5. It keeps working when
        // Time.timeScale is zero.
        if (axis != Vector2.zero)
        {
            if (slider)
            {
                slider.value += axis.x * Time.unscaledDeltaTime;
            }
        }
    }

    /// <summary>
    /// 判斷此節點是否使用Unity預設圖片
    /// </summary>
    public bool IsUnitySprite()
    {
        Image i = image;

        // Falls back to the Button's image when the node has no Image of its own. A null sprite,
        // or a sprite named UISprite, counts as the default.
        if (i == null && button != null)
        {
            i = button.image;
        }

        if (i)
        {
            if (i.sprite == null || i.sprite.name == "UISprite")
            {
                return true;
            }
        }

        return false;
    }

    public void SetColor(Color c)
    {
        // Uses the same image lookup as IsUnitySprite and does nothing when neither image exists.
        Image i = image;

        if (i == null && button != null)
        {
            i = button.image;
        }

        if (i == null)
        {
            return;
        }

        i.color = c;
    }

    /// <summary>
    /// 控制節點移動
    /// </summary>
    public void Control_Move(Vector2 v, UI_NodeManager nm)
    {
        // Only the sign of each component is kept, so a tilt of (0.4, -0.9) is stored as (1, -1)
        // and drives a slider at full speed. SetCurrentNode resets the previous node's axis, so
        // this value only survives when no neighbour gets selected. That is how a slider with no
        // horizontal neighbour is adjusted by left/right instead of losing focus.
        axis = v;

        if (axis.x > 0)
        {
            axis.x = 1;
        }
        else if (axis.x < 0)
        {
            axis.x = -1;
        }

        if (axis.y > 0)
        {
            axis.y = 1;
        }
        else if (axis.y < 0)
        {
            axis.y = -1;
        }

        // Horizontal and vertical moves are applied in turn. A diagonal would first select Right
        // or Left and then this node's Up or Down, leaving the vertical one selected. The manager
        // zeroes the smaller component first, so only equal magnitudes reach here diagonally.
        if (v.x > 0 && Right)
        {
            nm.SetCurrentNode(Right);
        }
        else if (v.x < 0 && Left)
        {
            nm.SetCurrentNode(Left);
        }

        if (v.y > 0 && Up)
        {
            nm.SetCurrentNode(Up);
        }
        else if (v.y < 0 && Down)
        {
            nm.SetCurrentNode(Down);
        }
    }

    public void Confirm()
    {
        // Sends a synthetic click to the first of Button, Dropdown or Toggle found in the
        // children, in that priority. ConfirmEnd then acts only when there is a dropdown.
        PointerEventData eventData = new PointerEventData(EventSystem.current);

        if (button)
        {
            button.OnPointerClick(eventData);
        }
        else if (dropdown)
        {
            dropdown.OnPointerClick(eventData);
        }
        else if (toggle)
        {
            toggle.OnPointerClick(eventData);
        }

        ConfirmEnd();
    }

    private void ConfirmEnd()
    {
        // After a dropdown opens, the selected object is taken as one of its list items. Its
        // parent's Toggles get new UI_Node components, chained so each node's up is the previous
        // toggle and that toggle's down points back. A new manager on the parent starts on the
        // first item. AddComponent runs the manager's Awake and OnEnable at once, which moves
        // input listening to it. With two or more items these links exist before each node's
        // deferred AutoSet runs, so AutoSet leaves them alone.
        if (dropdown)
        {
            GameObject go = EventSystem.current.currentSelectedGameObject;
            GameObject root = go.transform.parent.gameObject;
            Toggle[] toggles = root.GetComponentsInChildren<Toggle>();

            if (toggles.Length <= 0)
            {
                return;
            }

            for (int i = 0; i < toggles.Length; i++)
            {
                UI_Node node = toggles[i].gameObject.AddComponent<UI_Node>();

                if (i > 0)
                {
                    node.up = toggles[i - 1].GetComponent<UI_Node>();
                    node.up.down = node;
                }
            }

            UI_NodeManager nm = root.AddComponent<UI_NodeManager>();
            nm.currentNode = toggles[0].GetComponent<UI_Node>();
        }
    }

    /// <summary>
    /// Returns true when n is this node, or when n is reached by following raw up, then down, left
    /// and right links. Each direction is searched only when its flag is set. A walk ends at a null
    /// link. Raw fields are followed, so inactive nodes are traversed too, unlike with the
    /// direction properties.
    /// </summary>
    public bool AssociationNode(UI_Node n, bool checkUp = true, bool checkDown = true, bool checkLeft = true, bool checkRight = true)
    {
        if (n == null)
        {
            return false;
        }

        if (n == this)
        {
            return true;
        }

        UI_Node tmp = up;
        
        //向上尋找
        while(tmp != null && checkUp)
        {
            // Ends the walk when a chain wraps back round to this node, as in a wrap-around menu.
            if (tmp == this)
            {
                break;
            }

            if (tmp == n)
            {
                return true;
            }

            tmp = tmp.up;
        }

        tmp = down;

        //向下尋找
        while (tmp != null && checkDown)
        {
            if (tmp == this)
            {
                break;
            }

            if (tmp == n)
            {
                return true;
            }

            tmp = tmp.down;
        }

        tmp = left;

        //向左尋找
        while (tmp != null && checkLeft)
        {
            if (tmp == this)
            {
                break;
            }

            if (tmp == n)
            {
                return true;
            }

            tmp = tmp.left;
        }

        tmp = right;

        //向右尋找
        while (tmp != null && checkRight)
        {
            if (tmp == this)
            {
                break;
            }

            if (tmp == n)
            {
                return true;
            }

            tmp = tmp.right;
        }

        return false;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // With onlyUseKeyControl set, hovering and clicking leave selection to key input alone.
        if (onlyUseKeyControl)
        {
            return;
        }

        // nm is only looked up in Start, so hovers that happen before then are ignored.
        if (nm)
        {
            nm.SetCurrentNode(this);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (onlyUseKeyControl)
        {
            return;
        }

        // A mouse click on a dropdown also builds the key-navigable nodes for its opened list,
        // just as Confirm does.
        ConfirmEnd();
    }
}
