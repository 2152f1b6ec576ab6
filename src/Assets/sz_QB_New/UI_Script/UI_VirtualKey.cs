/*
 * On-screen button that feeds touch input into VirtualKey objects registered with XInput. In play
 * mode it registers either its own key, or four W/A/S/D keys for a movement pad, and pointer enter
 * and exit press and release them; FixedUpdate turns the pointer's offset from the pad centre into
 * one held direction. With UseSet true before Start, nothing is registered: the key becomes a
 * layout editor that follows the dragging pointer, writes its position into vki and raises
 * E_OnDoubleClick on quick double taps. Alpha follows the pressed state and the settings in vki.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UI_VirtualKey : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler {
    public KeyCode kc;
    public bool isMoveVK;

    /// <summary>
    /// Its state drives the alpha even in movement-pad mode, where this key is not registered with
    /// XInput.
    /// </summary>
    VirtualKey vk = new VirtualKey();

    Text text;
    Image image;

    public RectTransform rt;

    Canvas canvas;

    public VirtualKeyInfo_Single defVKI;
    public VirtualKeyInfo_Single vki;

    public float initDefAlpha = -1;
    public float initClickAlpha = -1;
    public float defAlpha = -1;
    public float clickAlpha = -1;

    Vector2 defSize;

    VirtualKey leftVK;
    VirtualKey rightVK;
    VirtualKey upVK;
    VirtualKey downVK;

    public UI_VirtualKey assExitVK;

    /// <summary>
    /// Dead zone in the pad's local units: the pointer must be farther than this from the centre
    /// before a direction is pressed.
    /// </summary>
    float moveVKInterval;

    Vector2 initSize;
    Vector2 initPos;
    
    bool useSet;


    int state {
        get
        {
            return vk.state;
        }
        set
        {
            vk.state = value;
        }
    }

    public void SetDefVKI(VirtualKeyInfo_Single vki)
    {
        defVKI = vki;
        // Records the current scale as the base that Set multiplies by vki.size; it relies on rt,
        // which Awake fills.
        defSize = rt.localScale;
    }

    public void SetVKI(VirtualKeyInfo_Single vki)
    {
        this.vki = vki;
    }

    public void ReVKI(VirtualKeyInfo_Single defVKI =null)//恢复默认值
    {
        if (defVKI == null)
            defVKI = this.defVKI;
        if (vki != null && defVKI != null)
        {
            vki.Copy(defVKI);
            UpdateAlpha();
        }
    }

    public void SaveVKI()
    {
        // Creates the position record on the first save and updates it in place after that.
        if (vki.pos == null)
            vki.pos = VectorData.Create(rt.position);
        else
        {
            vki.pos.Set(rt.position);
        }
        UpdateAlpha();
    }

    public void Set()
    {
        if (vki == null)
            return;
        if(vki.pos!=null)
            rt.position = vki.pos.ToVector3();
        // Example: a base scale of (1,1) and vki.size 1.5 give (1.5,1.5).
        rt.localScale = defSize * vki.size;
        UpdateAlpha();
    }

    void Awake () {
	    text = GetComponentInChildren<Text>();
        image = GetComponent<Image>();

        vk.kc = kc;

        initSize = transform.GetComponent<RectTransform>().sizeDelta;
        initPos = transform.GetComponent<RectTransform>().anchoredPosition;

        rt = GetComponent<RectTransform>();
        canvas = rt.root.GetComponent<Canvas>();
	}

    void Start()
    {
        // UseSet must already be set here; OnDestroy checks the same flag, so it removes exactly
        // the keys added here.
        if (!useSet)
        {
            if (isMoveVK)
            {
                leftVK = new VirtualKey();
                leftVK.kc = KeyCode.A;
                rightVK = new VirtualKey();
                rightVK.kc = KeyCode.D;
                upVK = new VirtualKey();
                upVK.kc = KeyCode.W;
                downVK = new VirtualKey();
                downVK.kc = KeyCode.S;

                XInput.AddVirtualKey(leftVK);
                XInput.AddVirtualKey(rightVK);
                XInput.AddVirtualKey(upVK);
                XInput.AddVirtualKey(downVK);
            }
            else
            {
                XInput.AddVirtualKey(vk);
            }
        }
        else
        {
            isMoveVK = false;
        }

        UpdateAlpha();
    }

    void SetVKIndex(int index)
    {
        XInput.SetVirtualKeyIndex(vk, index);
    }

    void OnDestroy()
    {
        if (!useSet)
        {
            if (isMoveVK)
            {
                XInput.RemoveVirtualKey(leftVK);
                XInput.RemoveVirtualKey(rightVK);
                XInput.RemoveVirtualKey(upVK);
                XInput.RemoveVirtualKey(downVK);
            }
            else
            {
                XInput.RemoveVirtualKey(vk);
            }
        }
    }

    public void SetSize(float ratio)
    {
        (transform as RectTransform).sizeDelta = initSize * ratio;
        (transform as RectTransform).anchoredPosition = initPos + ((transform as RectTransform).sizeDelta - initSize) * 0.5f;
    }

    public void SetAlpha(float value)
    {
        Color c = GetImageColor();
        c.a = value;
        SetImageColor(c);
        c = GetTextColor();
        c.a = value;
        SetTextColor(c);
    }

    public void UpdateAlpha()
    {
        if(vki!=null)
        {
            // Per-key S_ values above zero override the runtime defaults; a negative result means
            // unset.
            if (vki.S_ClickAlpha > 0)
                clickAlpha = vki.S_ClickAlpha;
            else
                clickAlpha = vki.clickAlpha;
            if (vki.S_DefAlpha > 0)
                defAlpha = vki.S_DefAlpha;
            else
                defAlpha = vki.defAlpha;
        }
        // States 0 and 1 count as pressed; -1 (never pressed) and 2 (released) use the idle alpha,
        // falling back to 1 and 0.5 when the value is unset.
        if (state == 0 || state == 1)
        {
            if (clickAlpha < 0)
                SetAlpha(1);
            else
                SetAlpha(clickAlpha);
        }
        else
        {
            if (defAlpha < 0)
                SetAlpha(0.5f);
            else
                SetAlpha(defAlpha);
        }
    }

    public void SetImageColor(Color c)
    {
        if(image)
        {
            image.color = c;
        }
    }

    public Color GetImageColor()
    {
        if(image)
        {
            return image.color;
        }
        return Color.white;
    }

    public Color GetTextColor()
    {
        if(text)
        {
            return text.color;
        }
        return Color.white;
    }

    public void SetTextColor(Color c)
    {
        if (text)
        {
            text.color = c;
        }
    }

    public KeyCode GetKeyCode() {
        return kc;
    }

    public int GetState() {
        return state;
    }

    public bool UseSet
    {
        get
        {
            return useSet;
        }
        set
        {
            useSet = value;
        }
    }

    PointerEventData ed;
    
    /// <summary>
    /// Seconds within which a second press counts as a double tap; the countdown uses unscaled
    /// time, so it still runs when Time.timeScale is zero.
    /// </summary>
    float doubleClickTime = 0.3f;
    float doubleClickTime_;

    public delegate void D_OnDoubleClick(UI_VirtualKey vk);

    public event D_OnDoubleClick E_OnDoubleClick;

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!useSet)
            return;
        ed = eventData;

        // A press made while the countdown from the previous press is still positive fires the
        // event; each press then restarts the countdown.
        if(doubleClickTime_ >0 && E_OnDoubleClick!=null)
        {
            E_OnDoubleClick(this);
        }
        doubleClickTime_ = doubleClickTime;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!useSet)
            return;
        // Only the release of the pointer that started the drag ends it; clearing lastPos lets the
        // next drag start without a jump.
        if (ed == eventData)
        {
            ed = null;
            lastPos = default(Vector3);
        }
    }

    public void Enter()
    {
        if (state != 0 && state != 1)
        {
            state = 0;
            UpdateAlpha();
        }
    }

    public void Exit()
    {
        if (state == 0 || state == 1)
        {
            SetVKIndex(0);
            state = 2;
            UpdateAlpha();
        }
    }

    Vector3 lastPos;
    Vector3 pos;

    void FixedUpdate()
    {
        if (doubleClickTime_ > 0)
            doubleClickTime_ -= Time.unscaledDeltaTime;

        if (med != null)
        {
            Vector2 v2;
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(transform as RectTransform, med.position, canvas.worldCamera, out v2))
            {
            }
            // The dominant axis wins, so only one of the four directions is held at a time.
            // Example: an offset of (30,-10) presses right and releases left, up and down.
            if (Mathf.Abs(v2.x) > Mathf.Abs(v2.y))
            {
                CheckLRMove(v2);
            }
            else
            {
                CheckUDMove(v2);
            }
        }
        if (ed != null)
        {
            if (RectTransformUtility.ScreenPointToWorldPointInRectangle(canvas.transform as RectTransform, ed.position, canvas.worldCamera, out pos))
            {
            }
            // A default lastPos marks a fresh drag, so the first frame moves by zero.
            if (lastPos == default(Vector3))
                lastPos = pos;
            // Moves by the pointer's world-space change since the last frame and stores the result
            // in vki, so the layout is kept without calling SaveVKI.
            rt.position += pos - lastPos;
            if(vki.pos==null)
                vki.pos = VectorData.Create(rt.position);
            else
                vki.pos.Set(rt.position);
            lastPos = pos;
        }
    }

    void CheckLRMove(Vector2 pos)
    {
        if (pos.x > moveVKInterval)
        {
            rightVK.OnDown();
            leftVK.OnUp();
        }
        else if (pos.x < -moveVKInterval)
        {
            leftVK.OnDown();
            rightVK.OnUp();
        }
        else
        {
            leftVK.OnUp();
            rightVK.OnUp();
        }
        downVK.OnUp();
        upVK.OnUp();
    }

    void CheckUDMove(Vector2 pos)
    {
        if (pos.y > moveVKInterval)
        {
            upVK.OnDown();
            downVK.OnUp();
        }
        else if (pos.y < -moveVKInterval)
        {
            downVK.OnDown();
            upVK.OnUp();
        }
        else
        {
            downVK.OnUp();
            upVK.OnUp();
        }
        leftVK.OnUp();
        rightVK.OnUp();
    }

    PointerEventData med;

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (isMoveVK)
        {
            // Kept while the pointer stays over the pad; FixedUpdate reads its current position
            // every step.
            med = eventData;
        }

        Enter();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (isMoveVK)
        {
            med = null;
            // Leaving the pad releases all four directions so none stays held.
            leftVK.OnUp();
            rightVK.OnUp();
            upVK.OnUp();
            downVK.OnUp();
        }
        Exit();
    }
}
