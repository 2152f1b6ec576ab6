/*
 * Virtual joystick that writes a direction into the first player's PlayerInput. Init captures the
 * resting centre and takes the radius as the distance to the border transform. While the pointer
 * that pressed it is held, Update moves the knob toward the pointer, kept within that circle, and
 * sets axis_ES to the knob offset divided by the radius; releasing snaps the knob back.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UI_VirtualRocker : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

    Vector3 initPosition;

    float r;

    public RectTransform border;
    public RectTransform vr;

    RectTransform rt;
    Canvas canvas;

    void Awake()
    {
        rt = GetComponent<RectTransform>();
        canvas = rt.root.GetComponent<Canvas>();
    }

    public void OnEnable()
    {
        // Centre and radius are captured again on every enable as well as at Start.
        Init();
    }

    // Use this for initialization
    void Start () {
        Init();
    }

    void Init()
    {
        initPosition = rt.position;
        r = Vector3.Distance(initPosition, border.position);
    }

    PointerEventData ed;
    int edID;
    public void OnPointerDown(PointerEventData eventData)
    {
        ed = eventData;
        edID = ed.pointerId;
    }

    PlayerInput pi;

    // Update is called once per frame
    void Update()
    {
        // PlayerInput is looked up lazily once a player exists; until then Update does nothing.
        if (pi == null && PlayerManager.GetPlayerCount() > 0)
        {
            Player p = PlayerManager.GetPlayer(0);
            pi = p.GetPlayerInput();
        }
        if (pi == null)
            return;
        pi.useHandleK = true;//摇杆的方向(axis_ES)经手柄输入交给玩家
        if (ed != null && ed.pointerId == edID)
        {
            Vector3 pos;
            if (RectTransformUtility.ScreenPointToWorldPointInRectangle(canvas.transform as RectTransform, ed.position, canvas.worldCamera, out pos))
            {
            }
            if (Vector3.Distance(pos, initPosition) < r)
            {
                vr.position = pos;
            }
            else
            {
                Vector3 dis = pos - initPosition;
                vr.position = initPosition + dis.normalized * r;
            }
            // Magnitude never exceeds 1. Example: with radius 100 and the pointer 150 units right
            // of centre, the knob sits at 100 and the axis is (1,0); at 50 units it is (0.5,0).
            pi.axis_ES = (vr.position - initPosition)/r;
        }
        else
        {
            pi.axis_ES = Vector2.zero;
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (ed == eventData)
        {
            ed = null;
            vr.position = initPosition;
        }
    }
}
