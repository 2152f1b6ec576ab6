/*
 * Drives the level editor's placement cursor: a preview sprite follows the pointer, and presses
 * and drags turn it into placed units. Touch events from XTouch, plus the mouse position each
 * frame on PC, feed UpdateX. UpdateX snaps the cursor to the grid and, while a press is active
 * (clickPos is not Data.NullVector2), acts by place mode: Pull and Tile resize the preview, Common
 * creates units continuously, and Rect builds a grid of extra preview sprites in pusDic. TouchEnd
 * commits the press. A UnitData must be chosen through SetPlaceUnitType before any press is
 * accepted, and choosing null hands the pointer back to the marquee tool.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlaceUnitControl : MonoBehaviour
{
    public GameObject frame;
    public PlaceUnitSprite placeUnitSprite;
    RectangularMarqueeTool rmt;
    public PlaceUnitArray pua;
    UnitData ud;

    [SerializeField]
    Vector2 clickPos = Data.NullVector2;
    /// <summary>
    /// World position of the preview at press time, used by SetPlaceSize as the fixed corner of a
    /// Pull or Tile drag.
    /// </summary>
    Vector2 clickPos_;
    /// <summary>
    /// Grid-snapped and raw world positions of the pointer, both refreshed on every UpdateX call.
    /// </summary>
    Vector2 currentPos;
    Vector2 currentPos_;
    Vector2 pos;

    public Transform placeUnitNode;
    /// <summary>
    /// Column and row counts computed by RectCreate and read by SetPlaceUnitSprite to fill pusDic.
    /// </summary>
    int pusXCount;
    int pusYCount;
    /// <summary>
    /// Keys are signed cell indices relative to the press cell, for example (-1,0) is one cell to
    /// the left; values are the extra preview sprites under placeUnitNode.
    /// </summary>
    Dictionary<Vector2, PlaceUnitSprite> pusDic = new Dictionary<Vector2, PlaceUnitSprite>();

    /// <summary>
    /// World size of the preview sprite, refreshed whenever the preview is set up or resized.
    /// </summary>
    Vector2 pusSize;
    Sprite pusSprite;

    UI_PlaceObjectPanel.PlaceMode createMode = UI_PlaceObjectPanel.PlaceMode.Common;
    UI_FloatingText ft;

    public bool closeControl = false;

    /// <summary>
    /// Only the touch that began a press may update or end it.
    /// </summary>
    int currentTouchID;

    /// <summary>
    /// Reset on each press and cleared by CreatePlaceUnit for previews without collision, so a
    /// Common mode drag then stops creating more units.
    /// </summary>
    bool canContinuousCreate = true;

    public string CreateType
    {
        get
        {
            return UI_GameEditor.GetInstance().pu.currentEditorType;
        }
    }

    public UI_PlaceObjectPanel.PlaceMode CreateMode
    {
        get
        {
            return createMode;
        }

        set
        {
            createMode = value;
            // Tile mode repeats the sprite across its size, while the other modes stretch it.
            if (createMode == UI_PlaceObjectPanel.PlaceMode.Tile)
            {
                placeUnitSprite.SetSpriteDrawMode(SpriteDrawMode.Tiled);
            }
            else
            {
                placeUnitSprite.SetSpriteDrawMode(SpriteDrawMode.Simple);
            }
        }
    }

    float CreateDepth
    {
        get
        {
            return GameEditor.Depth;
        }
    }

    /// <summary>
    /// Preview size at press time; Pull and Tile drags add the dragged rectangle to it.
    /// </summary>
    Vector2 placeInitSize;

    void OnEnable()
    {
        XTouch.E_TouchStart += TouchStart;
        XTouch.E_TouchEnd += TouchEnd;
        EventManager.E_OnSetDepth += OnSetDepth;

        // TouchStay is subscribed only on phones because Update feeds the mouse position on PC;
        // OnDisable must test the same condition so the handlers stay paired.
        if (Data.GamePlatform == GamePlatform.Phone)
        {
            XTouch.E_Touch += TouchStay;
        }
    }


    void OnDisable()
    {
        XTouch.E_TouchStart -= TouchStart;
        XTouch.E_TouchEnd -= TouchEnd;
        EventManager.E_OnSetDepth -= OnSetDepth;

        if (Data.GamePlatform == GamePlatform.Phone)
        {
            XTouch.E_Touch -= TouchStay;
        }
    }

    void Awake()
    {
        // Unit choices from the place panel arrive at SetPlaceUnitType, and finished marquee
        // selections arrive at OnSelectFrameEnd.
        UI_GameEditor.GetInstance().pop.E_OnSelectUnitData += SetPlaceUnitType;
        rmt = GameEditor.GetInstance().rmt;
        rmt.E_OnSelectEnd += OnSelectFrameEnd;
    }

    /// <summary>
    /// Last size written to the floating text, so the text is rebuilt only when the size changes.
    /// </summary>
    Vector2 lastSize = Vector2.zero;

    /// <summary>
    /// Most recently created unit; while Alt is held, the next placement sets a pointer from it.
    /// SetPusInfo clears it for every newly chosen unit type.
    /// </summary>
    PlaceUnit lastCreatedPlaceUnit = null;

    void Start()
    {
        CreateFT();
    }

    void CreateFT()
    {
        // The text is parented to the preview sprite so it moves with it, and it shows the preview
        // size in grid cells during a press.
        ft = UI_FloatingTextManager.CreateFloatingText(string.Empty, placeUnitSprite.transform);
        ft.SetFontStyle(FontStyle.Bold);
        ft.SetAlignment(TextAnchor.MiddleCenter);
        ft.SetPivot(new Vector2(0.5f, 0.5f));
    }

    void OnSetDepth(float depth)
    {
        // Both the rect preview node and this cursor move to the new z depth while keeping their x
        // and y.
        placeUnitNode.position = new Vector3(placeUnitNode.transform.position.x, placeUnitNode.transform.position.y, depth);
        transform.position = new Vector3(transform.position.x, transform.position.y, depth);
    }

    void OnSelectFrameEnd(RaycastHit2D[] hitArray, Vector2 pos)
    {
        // Without Ctrl or Alt held, a marquee replaces the current selection; with either held,
        // its hits are added. Hits whose parents contain no PlaceUnit are ignored.
        if (!XInput.IsPressControlKey(1)
            && !XInput.IsPressAltlKey(1))
        {
            pua.ClearPlaceUnit();
        }
        PlaceUnit pu = null;
        for (int i = 0; i < hitArray.Length; i++)
        {
            pu = hitArray[i].transform.GetComponentInParent<PlaceUnit>();
            if (pu)
            {
                pua.AddPlaceUnit(pu);
            }
        }
    }

    //选择放置的放置元素放置控件
    void OnSelectPlaceUnitFrame(UI_PlaceUnitSelectFrame pusf)
    {
        if (!pusf)
        {
            SetPlaceUnitType(null);
        }
        else
        {
            SetPlaceUnitType(pusf.ud);
        }
    }

    Vector2 PosNormalize(Vector2 pos)
    {
        pos = Tool.ScreenPosToGridWorldPos(pos);
        return pos;
    }

    void TouchStart(TouchInfo ti)
    {
        // Presses are ignored while the control is closed or while the variable selection panel is
        // picking a Vector2 or Vector3 value.
        if (closeControl || UI_VarValueSelectPanel.GetCurrentSelectionType() == typeof(Vector2) || UI_VarValueSelectPanel.GetCurrentSelectionType() == typeof(Vector3))
        {
            return;
        }
        // Touch IDs below -1 are rejected, and so are presses made before a unit type is chosen.
        if (ti.touchID < -1 || ud == null)
        {
            return;
        }
        currentTouchID = ti.touchID;
        UpdateX(ti.touchPos);
        ft.SetShowState(true);
        // Setting clickPos away from the sentinel marks the press as active for UpdateX and
        // TouchEnd.
        clickPos = placeUnitSprite.GetNormalizePos(ti.initTouchPos);
        clickPos_ = placeUnitSprite.transform.position;
        placeInitSize = placeUnitSprite.GetSpriteWorldSize();
        // The place mode is read once per press and stays fixed until TouchEnd.
        CreateMode = UI_GameEditor.GetInstance().pop.CurrentPlaceMode;
        if (CreateMode == UI_PlaceObjectPanel.PlaceMode.Rect)
        {
            // In Rect mode the grid sprites in pusDic stand in for the single preview, which
            // TouchEnd shows again.
            placeUnitSprite.gameObject.SetActive(false);
        }

        canContinuousCreate = true;
    }

    void TouchStay(TouchInfo ti)
    {
        if (currentTouchID == ti.touchID)
        {
            UpdateX(ti.touchPos);
        }
    }

    void Update()
    {
        if (Data.GamePlatform == GamePlatform.Pc)
        {
            UpdateX(Input.mousePosition);
        }
    }

    void TouchEnd(TouchInfo ti)
    {
        // Ends from other touches are ignored entirely.
        if (currentTouchID == ti.touchID)
        {
            ft.SetShowState(false);
        }
        else
        {
            return;
        }
        if (ti.touchID < -1 || ud == null || clickPos == Data.NullVector2)
        {
            return;
        }
        // The sentinel is cleared before committing, so the UpdateX call at the end only moves the
        // cursor.
        clickPos = Data.NullVector2;
        if (CreateMode == UI_PlaceObjectPanel.PlaceMode.Rect)
        {
            CreatePlaceUnit();
            placeUnitSprite.gameObject.SetActive(true);
        }
        else if (CreateMode == UI_PlaceObjectPanel.PlaceMode.Pull ||
                 CreateMode == UI_PlaceObjectPanel.PlaceMode.Tile)
        {
            CreatePlaceUnit(placeUnitSprite);
            // After a pull or tile commit, the preview returns to the unit's default size, scaled
            // by 0.01 as in SetPusInfo.
            SetPusSize(ud.GetSize() * 0.01f);
        }
        UpdateX(ti.touchPos);
    }

    void SetPlaceSize()
    {
        // The drag vector is snapped to the grid, and the rectangle from the press anchor to the
        // snapped end adds to the initial size; the preview is then centred on that rectangle,
        // relative to this transform.
        Rect r = Tool.CreateRect(clickPos_, clickPos_ + Tool.WorldPosToGridWorldPos(currentPos_ - clickPos_));
        SetPusSize(placeInitSize + r.size);
        SetPusPos(r.center - (Vector2)transform.position);
    }

    //变形创建
    void SizeCreate()
    {
        SetPlaceSize();
    }

    void ContinuousCreate()
    {
        CreatePlaceUnit(placeUnitSprite);
    }

    void RectCreate(Vector2 pos)
    {
        // Cell size is at least one grid cell and is swapped for 90 or 270 degree rotations, so x
        // is measured along the screen x axis.
        Vector2 size = pusSize;
        if (size.x < GridData.GridSize.x)
        {
            size.x = GridData.GridSize.x;
        }

        if (size.y < GridData.GridSize.y)
        {
            size.y = GridData.GridSize.y;
        }

        if (Mathf.RoundToInt(placeUnitSprite.transform.localEulerAngles.z) == 90
            || Mathf.RoundToInt(placeUnitSprite.transform.localEulerAngles.z) == 270)
        {
            float temp = size.x;
            size.x = size.y;
            size.y = temp;
        }

        // Cell counts truncate toward zero and then add one cell in the drag direction, so the
        // press cell always counts. With a cell size of 1, a drag of 2.5 right gives x = 3, a drag
        // of -0.3 gives 0 and then 1, and a drag of -1.5 gives -2.
        pos = Camera.main.ScreenToWorldPoint(pos);
        int x = (int)((pos - clickPos).x / size.x);
        int y = (int)((pos - clickPos).y / size.y);
        if (x < 0)
        {
            x--;
        }
        else
        {
            x++;
        }

        if (y < 0)
        {
            y--;
        }
        else
        {
            y++;
        }
        pusXCount = Mathf.Abs(x);
        pusYCount = Mathf.Abs(y);
        Vector2 clickPos1 = new Vector2(x * size.x * 0.5f, y * size.y * 0.5f);
        if (clickPos1.x < 0)
        {
            clickPos1.x += size.x * 0.5f;
        }
        else
        {
            clickPos1.x -= size.x * 0.5f;
        }

        if (clickPos1.y < 0)
        {
            clickPos1.y += size.y * 0.5f;
        }
        else
        {
            clickPos1.y -= size.y * 0.5f;
        }
        // The signed counts tell SetPlaceUnitSprite both the extent and the direction of the grid.
        SetPlaceUnitSprite(new Vector2(x, y));
    }

    public void UpdateX(Vector3 touchPos)
    {
        pos = touchPos;
        currentPos = PosNormalize(pos);
        currentPos_ = Camera.main.ScreenToWorldPoint(pos);

        // The cursor follows the pointer when idle or in Common mode; in the other modes it stays
        // at the press point while the drag reshapes the preview.
        if (clickPos == Data.NullVector2
            || CreateMode == UI_PlaceObjectPanel.PlaceMode.Common)
        {
            pos = placeUnitSprite.GetNormalizePos(pos);
            transform.position = new Vector3(pos.x, pos.y, transform.position.z);
        }

        if (clickPos != Data.NullVector2 && ud != null)
        {
            if (CreateMode == UI_PlaceObjectPanel.PlaceMode.Tile || createMode == UI_PlaceObjectPanel.PlaceMode.Pull)
            {
                SizeCreate();
            }
            else if (CreateMode == UI_PlaceObjectPanel.PlaceMode.Common && canContinuousCreate)
            {
                ContinuousCreate();
            }
            else if (CreateMode == UI_PlaceObjectPanel.PlaceMode.Rect)
            {
                RectCreate(pos);
            }
            else if (CreateType == "橡皮擦")
            {
                DeletePlaceUnit(placeUnitSprite);
            }
        }
    }

    void ClearPlaceUnitSpriteDic()
    {
        // Destroys every grid preview and returns the node to its origin, unlike
        // CreatePlaceUnit(), which empties pusDic without destroying.
        foreach (PlaceUnitSprite pus in pusDic.Values)
        {
            Destroy(pus.gameObject);
        }
        pusDic.Clear();
        placeUnitNode.transform.localPosition = Vector3.zero;
    }

    void SetPlaceUnitSprite(Vector2 size)
    {
        Vector2 setPusSize = pusSize;
        if (setPusSize.x < GridData.GridSize.x)
        {
            setPusSize.x = GridData.GridSize.x;
        }

        if (setPusSize.y < GridData.GridSize.y)
        {
            setPusSize.y = GridData.GridSize.y;
        }

        if (Mathf.RoundToInt(placeUnitSprite.transform.localEulerAngles.z) == 90
            || Mathf.RoundToInt(placeUnitSprite.transform.localEulerAngles.z) == 270)
        {
            float temp = setPusSize.x;
            setPusSize.x = setPusSize.y;
            setPusSize.y = temp;
        }

        // The parameter holds signed cell counts. A key is dropped when it lies beyond them on its
        // own side, or on the side opposite the drag. For example, counts (2,1) drop key (2,0)
        // left from (3,1), and counts (-2,1) drop every key with a positive x.
        List<Vector2> delKeyList = new List<Vector2>();
        foreach (Vector2 v in pusDic.Keys)
        {
            if (v.x >= size.x && v.x > 0)
            {
                delKeyList.Add(v);
            }
            else if (v.x <= size.x && v.x < 0)
            {
                delKeyList.Add(v);
            }
            else if (v.y >= size.y && v.y > 0)
            {
                delKeyList.Add(v);
            }
            else if (v.y <= size.y && v.y < 0)
            {
                delKeyList.Add(v);
            }
        }

        for (int i = 0; i < delKeyList.Count; i++)
        {
            Destroy(pusDic[delKeyList[i]].gameObject);
            pusDic.Remove(delKeyList[i]);
        }

        // Only missing cells get new sprites, so existing ones survive a drag. Each sprite sits at
        // its cell index times the clamped cell size, plus its own offset, at the preview's z.
        for (int i = 0; i < pusXCount; i++)
        {
            for (int j = 0; j < pusYCount; j++)
            {
                Vector2 temp = new Vector2(i, j);
                if (size.x < 0)
                {
                    temp.x *= -1;
                }

                if (size.y < 0)
                {
                    temp.y *= -1;
                }
                if (!pusDic.ContainsKey(temp))
                {
                    PlaceUnitSprite pus1 = OBJ.Create("Editor/PlaceUnitSprite", placeUnitNode).GetComponent<PlaceUnitSprite>();
                    pus1.Set(ud, pusSize);
                    pus1.SetCollisionDetection(true);
                    pus1.transform.localEulerAngles = placeUnitSprite.transform.localEulerAngles;
                    pus1.transform.localPosition = new Vector2(temp.x * setPusSize.x, temp.y * setPusSize.y) + pus1.GetOffsetPos(true);
                    pus1.transform.localPosition = new Vector3(
                                                               pus1.transform.localPosition.x,
                                                               pus1.transform.localPosition.y,
                                                               placeUnitSprite.transform.localPosition.z);
                    pusDic.Add(temp, pus1);
                }

            }
        }
    }

    public void SetPlaceUnitType(UnitData ud)
    {
        // Choosing a unit shows the preview, closes the marquee, hides the frame with zero alpha
        // and opens the unit's property panel. Choosing null reverses these steps, discards any
        // grid sprites and cancels an active press.
        this.ud = ud;
        if (ud != null)
        {
            placeUnitSprite.gameObject.SetActive(true);
            placeUnitSprite.SetCollisionDetection(true);
            SetPusInfo(ud);
            rmt.Close();
            frame.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
            UI_GameEditor.GetInstance().ap.OpenPanel(UI_GameEditor.GetInstance().ap.pusap.gameObject);
            UI_GameEditor.GetInstance().ap.pusap.Set(ud);
        }
        else
        {
            ClearPlaceUnitSpriteDic();
            rmt.Open();
            frame.GetComponent<SpriteRenderer>().color = Color.white;
            placeUnitSprite.gameObject.SetActive(false);
            clickPos = Data.NullVector2;
            UI_GameEditor.GetInstance().ap.ClosePanel(UI_GameEditor.GetInstance().ap.pusap.gameObject);
        }
    }

    void SetPusInfo(UnitData ud)
    {
        pusSprite = SpriteManager.GetSprite(ud.iconPath, false);
        // Resets the preview to the unit's default size, zero rotation, simple draw mode and no
        // flip, with sorting order 100.
        placeUnitSprite.Set(ud, ud.GetSize() * 0.01f);
        pusSize = placeUnitSprite.GetSpriteWorldSize();
        placeUnitSprite.sr.sortingOrder = 100;
        SetPusRotate(Vector3.zero);
        placeUnitSprite.sr.drawMode = SpriteDrawMode.Simple;
        placeUnitSprite.sr.flipX = false;
        placeUnitSprite.sr.flipY = false;
        lastCreatedPlaceUnit = null;
    }

    public void ASPusSize(Vector2 size)
    {
        if (ud == null)
        {
            return;
        }
        // The AS methods add a delta to the current value and then go through the matching Set
        // method.
        SetPusSize(placeUnitSprite.GetWorldSize() + size);
    }

    public void SetPusSize(Vector2 size)
    {
        if (ud == null)
        {
            return;
        }

        // Zero or negative sizes are ignored, so a drag can never collapse the preview.
        if (size.x <= 0 || size.y <= 0)
        {
            return;
        }

        // For a quarter-turn rotation the width and height are swapped, so a size given in screen
        // axes matches the sprite's own axes.
        if (Mathf.RoundToInt(placeUnitSprite.transform.localEulerAngles.z) == 90
            || Mathf.RoundToInt(placeUnitSprite.transform.localEulerAngles.z) == 270)
        {
            float temp = size.x;
            size.x = size.y;
            size.y = temp;
        }

        placeUnitSprite.Set(ud, size);
        placeUnitSprite.sr.sortingOrder = 100;

        pusSize = placeUnitSprite.GetSpriteWorldSize();

        if (lastSize != size)
        {
            // The text shows a cell count only above one initial grid cell in either axis; for
            // example, size (3,1) with InitGridSize (1,1) shows "3x1".
            if (size.x > GridData.InitGridSize.x || size.y > GridData.InitGridSize.y)
            {
                ft.SetText(Mathf.RoundToInt(size.x / GridData.InitGridSize.x) + "x" + Mathf.RoundToInt(size.y / GridData.InitGridSize.y));
            }
            else
            {
                ft.SetText(string.Empty);
            }
            lastSize = size;
        }
    }

    public void SetPusPos(Vector3 pos)
    {
        if (ud == null)
        {
            return;
        }
        placeUnitSprite.SetPos(pos);
    }

    public void ASPusPos(Vector3 pos)
    {
        if (ud == null)
        {
            return;
        }
        SetPusPos(placeUnitSprite.transform.localPosition + pos);
    }

    public void SetPusRotate(Vector3 rotate)
    {
        if (ud == null)
        {
            return;
        }
        placeUnitSprite.SetRotate(rotate);
    }

    public void ASPusRotate(Vector3 rotate)
    {
        if (ud == null)
        {
            return;
        }
        SetPusRotate(placeUnitSprite.transform.eulerAngles + rotate);
    }

    public void FlipPusX()
    {
        placeUnitSprite.sr.flipX = !placeUnitSprite.sr.flipX;
    }

    public void FlipPusY()
    {
        placeUnitSprite.sr.flipY = !placeUnitSprite.sr.flipY;
    }

    void DeletePlaceUnit(PlaceUnitSprite pus)
    {
        // Deletes every unit in the sprite's current collision list; the eraser and Shift
        // placement both use this.
        if (!pus)
        {
            return;
        }
        for (int i = 0; i < pus.collisionPlaceUnitList.Count; i++)
        {
            PlaceUnitManager.DeletePlaceUnit(pus.collisionPlaceUnitList[i]);
        }
    }

    public void CreatePlaceUnit(PlaceUnitSprite pus)
    {
        if (!pus)
        {
            return;
        }
        // Collision is refreshed first because every decision below reads isCollision or
        // collisionPlaceUnitList.
        pus.CheckCollision(true);
        pus.CheckAllCollisionPlaceUnit();


        // Holding Shift erases the overlapped units instead of placing; temporary grid sprites are
        // destroyed, but the shared preview is kept.
        if (XInput.IsPressKey(KeyCode.LeftShift, 1))
        {
            if (pus.collisionPlaceUnitList.Count > 0)
            {
                DeletePlaceUnit(pus);
            }
            if (pus != placeUnitSprite)
            {
                Destroy(pus.gameObject);
            }
            return;
        }

        // A preview that does not use collision stops continuous creation for the rest of the
        // press.
        if (!pus.useCollision)
        {
            canContinuousCreate = false;
        }

        // With Alt held, placing onto an existing unit sets a pointer to it from the last created
        // unit, or clears that pointer when it is the same unit.
        if (pus.collisionPlaceUnitList.Count > 0 && XInput.IsPressAltlKey(1) && lastCreatedPlaceUnit)
        {
            if (lastCreatedPlaceUnit != pus.collisionPlaceUnitList[0])
            {
                lastCreatedPlaceUnit.pud.SetPointer(pus.collisionPlaceUnitList[0]);
            }
            else
            {
                lastCreatedPlaceUnit.pud.SetPointer(null);
            }
        }

        // When the unit type's placement limit is reached, a message is shown and the temporary
        // sprite is discarded.
        if (!UI_GameEditor.GetInstance().pop.UnitDataCanPlace(ud))
        {
            UI_Aikesi.Instance.AddTextContent("超出可放置最大数量！", 1f, false);
            if (pus != placeUnitSprite)
            {
                Destroy(pus.gameObject);
            }
            return;
        }

        // A unit is created only on free space and when the unit data allows it; the fifth
        // argument is true only for the shared preview.
        if (!pus.isCollision && ud.PlaceDetection())
        {
            PlaceUnit pu;
            if (pus != placeUnitSprite)
            {
                pu = PlaceUnitManager.CreatePlaceUnit(ud.type, pus.transform.position, LevelManager.CurrentLevel, pus, false, true);
            }
            else
            {
                pu = PlaceUnitManager.CreatePlaceUnit(ud.type, pus.transform.position, LevelManager.CurrentLevel, pus, true, true);
            }
            if (pu)
            {
                // Rotation and flips come from the shared preview, not from the grid sprite, and
                // depth comes from the editor's current depth.
                pu.transform.localRotation = placeUnitSprite.transform.localRotation;
                pu.transform.localPosition = new Vector3(pu.transform.localPosition.x,
                                                         pu.transform.localPosition.y,
                                                         CreateDepth);
                pu.pus.sr.flipX = placeUnitSprite.sr.flipX;
                pu.pus.sr.flipY = placeUnitSprite.sr.flipY;
                //放置
                PlaceUnitManager.OnUseEditorCreate(pu);
                if (CreateMode == UI_PlaceObjectPanel.PlaceMode.Tile)
                {
                    pu.pus.SetSpriteDrawMode(SpriteDrawMode.Tiled);
                    pu.pud.sdm = SpriteDrawMode.Tiled;
                }
                // Alt chains the new unit after the previous one.
                if (XInput.IsPressAltlKey(1) && lastCreatedPlaceUnit)
                {
                    lastCreatedPlaceUnit.pud.SetPointer(pu);
                }

                //放置是层放置 应为当前层
                if (pu.UD != null && pu.UD.layer != null && pu.UD.layer != UI_GameEditor.GetInstance().pop.CurrentLayer)
                {
                    pu.SetPlaceUnitDataLayer(UI_GameEditor.GetInstance().pop.CurrentLayer);
                }

                // Returning here skips the Destroy below, so a grid sprite used for a successful
                // creation is not destroyed by this method.
                lastCreatedPlaceUnit = pu;
                return;
            }
        }
        //删掉除placeUnitSprite之外的
        if (pus != placeUnitSprite)
        {
            Destroy(pus.gameObject);
        }
    }

    public void CreatePlaceUnit()
    {       
        // Commits every grid sprite. Each one is either destroyed or used by CreatePlaceUnit, so
        // the dictionary is only cleared afterwards.
        foreach (PlaceUnitSprite pus in pusDic.Values)
        {
            CreatePlaceUnit(pus);
        }
        pusDic.Clear();
    }
}
