/*
 * Manages the current group of selected placed units in the editor and runs the shared actions on
 * them: move, copy, rotate, flip, change draw mode, delete, and set pointer targets. AddPlaceUnit
 * and RemovePlaceUnit keep puList, the PlaceUnitEditor pue and the button permissions in step.
 * Adding raises a flag that LateUpdate turns into one batch event and an attribute panel refresh.
 * Move mode runs from MovePlaceUnitStart to MovePlaceUnitEnd, and LateUpdate drags the group in
 * between. While lockPlaceUnit is set, the selection cannot change, but add events still fire.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PlaceUnitArray : MonoBehaviour
{
    /// <summary>
    /// 添加摆放单位事件类型
    /// </summary>
    public delegate void D_OnAddPlaceUnit(PlaceUnit pu);
    /// <summary>
    /// 添加摆放单位完成事件类型
    /// </summary>
    public delegate void D_OnAddPlaceUnitEnd(PlaceUnit[] puArray);

    /// <summary>
    /// 当添加摆放单位
    /// </summary>
    public event D_OnAddPlaceUnit E_OnAddPlaceUnit;
    /// <summary>
    /// 当添加摆放单位完成
    /// </summary>
    public event D_OnAddPlaceUnitEnd E_OnAddPlaceUnitEnd;
    /// <summary>
    /// 当旋转摆放单位完成
    /// </summary>
    public event D_OnAddPlaceUnitEnd E_OnRotatePlaceUnitEnd;

    /// <summary>
    /// 需要管理摆放单元的按钮
    /// </summary>
    public Button moveButton, deleteButton, copyButton, rotateButton, rotateButton2, switchSDMButton, flipXButton, flipYButton, editButton;

    public UI_SelectPlaceUnitAttribute spua;

    /// <summary>
    /// 摆放单元数组
    /// </summary>
    public List<PlaceUnit> puList = new List<PlaceUnit>();

    /// <summary>
    /// 摆放单元编辑器
    /// </summary>
    public PlaceUnitEditor pue;

    /// <summary>
    /// Set to zero when a move starts and updated by ASSize from the first unit's offset.
    /// </summary>
    private Vector2 offsetPos;
    private bool isMove = false;//是否处于移动中
    /// <summary>
    /// Marks a move that began from CopyPlaceUnit; cancelling such a move deletes the copies
    /// instead of moving them back.
    /// </summary>
    private bool isCloneMove = false;
    /// <summary>
    /// Raised by AddPlaceUnit and cleared in LateUpdate, so several adds in one frame produce one
    /// end event.
    /// </summary>
    private bool isAddPlaceUnit = false;
    /// <summary>
    /// Countdown for the Alt double press. It is refilled to clearPointerTime on a first press, and
    /// a second press before it reaches zero clears all pointers.
    /// </summary>
    private float clearPointerTime_ = 0;
    private float clearPointerTime = 0.25f;

    public bool lockPlaceUnit = false;

    /// <summary>
    /// Layer and depth saved when a move starts so that EndMove can restore them after a cancel.
    /// </summary>
    private string moveStartLayer = null;
    private float moveStartdepth = 0;

    /// <summary>
    /// 全局编辑模式下是否可以移动
    /// </summary>
    private bool canMove = true;
    /// <summary>
    /// 全局编辑模式下是否可以旋转
    /// </summary>
    private bool canRotate = true;
    /// <summary>
    /// 全局编辑模式下是否可以缩放
    /// </summary>
    private bool canScale = true;
    /// <summary>
    /// 全局编辑模式下是否可以删除
    /// </summary>
    private bool canDelete = true;

    /// <summary>
    /// Grid-snapped editor position at the start of a move. Each frame's drag offset is measured
    /// from it.
    /// </summary>
    private Vector2 moveStartOffset = Vector2.zero;
    private Vector2 moveOffset = Vector2.zero;
    /// <summary>
    /// Subscriptions are made here and removed in OnDisable, so touch, depth and layer events reach
    /// this component only while it is enabled.
    /// </summary>
    private void OnEnable()
    {
        XTouch.E_TouchEnd += TouchEnd;
        EventManager.E_OnSetDepth += OnSetDepth;
        EventManager.E_OnSetLayer += OnSetLayer;
    }
    private void OnDisable()
    {
        XTouch.E_TouchEnd -= TouchEnd;
        EventManager.E_OnSetDepth -= OnSetDepth;
        EventManager.E_OnSetLayer -= OnSetLayer;
    }
    private void Update()
    {
        // Batch toggles run only in Common editor mode and invert each unit's own flag. A
        // selection with mixed states therefore stays mixed instead of being set to one value.
        if (Input.GetKey(KeyCode.RightControl) && XInput.IsPressKey(KeyCode.CapsLock, 0))
        {
            //批量反转可否编辑
            if (EditorManager.GetEditorMode() == EditorManager.EditorMode.Common)
            {
                foreach (var i in puList)
                {
                    i.pud.worldModeCanEdit = !i.pud.worldModeCanEdit;
                    Debug.Log($"反转可编辑模式");
                }
            }
        }

        if (Input.GetKey(KeyCode.LeftControl) && XInput.IsPressKey(KeyCode.CapsLock, 0))
        {
            //批量反转锁定
            if (EditorManager.GetEditorMode() == EditorManager.EditorMode.Common)
            {
                foreach (var i in puList)
                {
                    i.pud.worldModeLock = !i.pud.worldModeLock;
                    Debug.Log($"反转锁定模式");
                }
            }
        }

        if (Input.GetKey(KeyCode.CapsLock) && XInput.IsPressKey(KeyCode.Keypad1, 0))
        {
            //批量反转可否移动
            if (EditorManager.GetEditorMode() == EditorManager.EditorMode.Common)
            {
                foreach (var i in puList)
                {
                    i.pud.canMove = !i.pud.canMove;
                    Debug.Log($"反转可移动");
                }
            }
        }

        if (Input.GetKey(KeyCode.CapsLock) && XInput.IsPressKey(KeyCode.Keypad2, 0))
        {
            //批量反转可否删除
            if (EditorManager.GetEditorMode() == EditorManager.EditorMode.Common)
            {
                foreach (var i in puList)
                {
                    i.pud.canDelete = !i.pud.canDelete;
                    Debug.Log($"反转可删除");
                }
            }
        }

        if (Input.GetKey(KeyCode.CapsLock) && XInput.IsPressKey(KeyCode.Keypad3, 0))
        {
            //批量反转可否旋转
            if (EditorManager.GetEditorMode() == EditorManager.EditorMode.Common)
            {
                foreach (var i in puList)
                {
                    i.pud.canRotate = !i.pud.canRotate;
                    Debug.Log($"反转可旋转");
                }
            }
        }
        if (clearPointerTime_ > 0)
        {
            clearPointerTime_ -= Time.deltaTime;
        }
        // Example: Alt pressed at t=0 sets the countdown to 0.25; a second press at t=0.2 finds
        // 0.05 left and clears the pointers, while a press at t=0.3 just restarts the countdown.
        if (XInput.IsPressKey(KeyCode.LeftAlt, 0))
        {
            if (clearPointerTime_ > 0)
            {
                ClearPointing();
                clearPointerTime_ = 0;
            }
            else
                clearPointerTime_ = clearPointerTime;
        }
    }
    private void Awake()
    {
        // rotateButton opens a prompt for a typed angle, while rotateButton2 turns the group by a
        // fixed -90 degrees.
        moveButton.onClick.AddListener(MovePlaceUnitStart);
        copyButton.onClick.AddListener(CopyPlaceUnit);
        rotateButton.onClick.AddListener(RotatePlaceUnit_New);
        rotateButton2.onClick.AddListener(RotatePlaceUnit2);
        switchSDMButton.onClick.AddListener(SwitchSpriteDrawMode);
        editButton.onClick.AddListener(EditPlaceUnit);
        deleteButton.onClick.AddListener(DeletePlaceUnit);
        flipXButton.onClick.AddListener(FlipPlaceUnitX);
        flipYButton.onClick.AddListener(FlipPlaceUnitY);

        
        UI_GameEditor.GetInstance().pu.E_SelectPlaceUnitFrame += OnSelectPlaceUnitFrame;
        GameEditor.GetInstance().E_OnLoadGameStart += OnLoadGameStart;

        UI_GameEditor.GetInstance().pop.E_OnSelectUnitData += OnSelectUnitData;
    }
    private void OnLoadGameStart()
    {
        ClearPlaceUnit();
    }
    /// <summary>
    /// Choosing other unit data ends any active move and clears the selection before the new
    /// placement starts.
    /// </summary>
    private void OnSelectUnitData(UnitData obj)
    {
        if (isMove)
        {
            EndMove();
        }
        ClearPlaceUnit();
    }
    /// <summary>
    /// Depth changes are applied to the selection only while it is being moved.
    /// </summary>
    private void OnSetDepth(float depth)
    {
        if (isMove)
        {
            for (int i = 0; i < puList.Count; i++)
            {
                puList[i].SetDepth(depth);
            }
        }
    }
    private void OnSetLayer(string layer)
    {

    }
    private void OnSelectPlaceUnitFrame(UI_PlaceUnitSelectFrame pusf)
    {
        if (isMove)
        {
            EndMove();
        }
        ClearPlaceUnit();
    }


    /// <summary>
    /// 设置全局编辑模式下是否可以移动
    /// </summary>
    private bool CanMove
    {
        // Each permission setter also updates the buttons or editor flags that depend on it, so
        // the field and the UI never disagree.
        set
        {
            canMove = value;
            moveButton.interactable = value;
            pue.canMove = value;
        }
    }
    /// <summary>
    /// 设置全局编辑模式下是否可以旋转
    /// </summary>
    private bool CanRotate
    {
        set
        {
            canRotate = value;
            rotateButton.interactable = value;
            rotateButton2.interactable = value;
            flipXButton.interactable = value;
            flipYButton.interactable = value;
        }
    }
    /// <summary>
    /// 设置全局编辑模式下是否可以缩放
    /// </summary>
    private bool CanScale
    {
        set
        {
            canScale = value;
            pue.canScale = value;
        }
    }
    /// <summary>
    /// 设置全局编辑模式下是否可以删除
    /// </summary>
    private bool CanDelete
    {
        set
        {
            canDelete = value;
            deleteButton.interactable = value;
        }
    }
    /// <summary>
    /// 将摆放物体添加进连动数组
    /// </summary>
    public void AddPlaceUnit(PlaceUnit pu)
    {
        // Units that cannot be edited are ignored before any other check, even while the selection
        // is locked.
        if(pu.CanEdit == false)
        {
            return;
        }
        // While locked, listeners still get the add events, but the unit is not selected or
        // tinted.
        if (lockPlaceUnit)
        {
            E_OnAddPlaceUnit?.Invoke(pu);
            isAddPlaceUnit = true;
            return;
        }

        // With Alt held and a selection present, clicking a unit sets it as every selected unit's
        // pointer target instead of selecting it. Clicking the same target again clears the
        // pointer.
        if (puList.Count > 0 && XInput.IsPressAltlKey(1))
        {
            for (int i = 0; i < puList.Count; i++)
            {
                if (puList[i].pud.PointerComparison(pu))
                {
                    puList[i].pud.SetPointer(null);
                }
                else
                {
                    puList[i].pud.SetPointer(pu);
                }
            }
            return;
        }

        if (pu.CanEditor == false)
        {
            return;
        }
        // Permissions can only be lowered here. One locked or restricted unit disables the action
        // for the whole group until the selection empties in RemovePlaceUnit.
        if (!pu.CanMove || pu.IsLock)
        {
            CanMove = false;
        }
        if (!pu.CanRotate || pu.IsLock)
        {
            CanRotate = false;
        }
        if (!pu.CanScale || pu.IsLock)
        {
            CanScale = false;
        }
        if (!pu.CanDelete || pu.IsLock)
        {
            CanDelete = false;
        }

        // The half-transparent tint marks a unit as selected; RemovePlaceUnit restores the unit's
        // colour with UpdateColor.
        pu.SetColor(new Color(1, 1, 1, .5f));
        puList.Add(pu);
        pue.AddPlaceUnit(pu);
        E_OnAddPlaceUnit?.Invoke(pu);
        isAddPlaceUnit = true;
    }
    public void PointingPos(Vector2 pos)
    {
        if (puList.Count > 0 && XInput.IsPressAltlKey(1))
        {
            for (int i = 0; i < puList.Count; i++)
            {
                // A unit's pointer is cleared only when it is already a point within 0.1 world
                // units of pos; any other pointer, including a unit, is replaced by pos.
                if (puList[i].pud.GetPointer() is Vector2 && Vector2.Distance((Vector2)puList[i].pud.GetPointer(), pos) <= .1f)
                {
                    puList[i].pud.SetPointer(null);
                }
                else
                {
                    puList[i].pud.SetPointer(pos);
                }
            }
        }
    }
    public void ClearPointing()
    {
        if (puList.Count > 0)
        {
            for (int i = 0; i < puList.Count; i++)
            {
                puList[i].pud.SetPointer(null);
            }
        }
    }

    public event Data.D_Void E_OnCancelSelect;
    /// <summary>
    /// 将摆放物体移除连动数组
    /// </summary>
    public void RemovePlaceUnit(PlaceUnit pu)
    {
        if (lockPlaceUnit)
        {
            return;
        }
        pue.RemovePlaceUnit(pu);
        pu.UpdateColor();
        puList.Remove(pu);
        // Removing the last unit resets all four permissions, closes the attribute panel and
        // raises E_OnCancelSelect.
        if (puList.Count <= 0)
        {
            CanMove = true;
            CanScale = true;
            CanRotate = true;
            CanDelete = true;
            UI_GameEditor.GetInstance().ap.ClosePanel(UI_GameEditor.GetInstance().ap.puap.gameObject);
            E_OnCancelSelect?.Invoke();
        }
    }
    /// <summary>
    /// 删除摆放物体
    /// </summary>
    /// <param name="pu"></param>
    public void DeletePlaceUnit(PlaceUnit pu)
    {
        RemovePlaceUnit(pu);
        PlaceUnitManager.DeletePlaceUnit(pu);
    }

    /// <summary>
    /// 清除所有连动的物体
    /// </summary>
    public void ClearPlaceUnit()
    {
        if (lockPlaceUnit)
        {
            return;
        }
        pue.ClearPlaceUnit();
        // i is decremented and incremented on each pass, so it stays 0 and each pass removes the
        // first element until the list is empty. For example, 3 selected units take three passes.
        for (int i = 0; i < puList.Count; i--, i++)
        {
            RemovePlaceUnit(puList[i]);
        }
    }
    /// <summary>
    /// 结束移动
    /// </summary>
    private void EndMove()
    {
        // A cancelled copy move deletes the copies. A normal move resets the offset to zero, which
        // puts the units back where the move began.
        if (isCloneMove)
        {
            DeletePlaceUnit();
        }
        else
        {
            pue.Move(Vector2.zero);
        }
        GameEditor.Layer = moveStartLayer;
        GameEditor.Depth = moveStartdepth;

        MovePlaceUnitEnd();
    }
    public void MovePlaceUnitStart()
    {
        if (puList.Count <= 0)
        {
            return;
        }
        // Pressing move while already moving cancels the current move instead of starting a new
        // one.
        if (isMove)
        {
            EndMove();
            return;
        }
        moveStartLayer = GameEditor.Layer;
        moveStartdepth = GameEditor.Depth;

        // These handlers stay subscribed until MovePlaceUnitEnd succeeds.
        UI_GameEditor.GetInstance().pu.E_SetPlaceUnitSizeEnd += SetSize;
        UI_GameEditor.GetInstance().pu.E_SetPlaceUnitRotateEnd += SetRotate;

        transform.localScale = Vector3.one;
        offsetPos = Vector2.zero;
        Debug.Log("移动");
        GameEditor.GetInstance().rmt.Close();
        if (isMove)
        {
            MovePlaceUnitEnd();
            return;
        }
        moveButton.GetComponent<Image>().color = new Color(1, 1, 1, .5f);
        for (int i = 0; i < puList.Count; i++)
        {
            // Collision detection is switched on only during a move, so that MovePlaceUnitEnd can
            // refuse to drop units onto others.
            puList[i].pus.SetCollisionDetection(true);
        }
        pue.SetPlaceUnitEditInfo();
        moveStartOffset = Tool.WorldPosToGridWorldPos((Vector2)pue.transform.position);
        isMove = true;
        pue.isClose = true;
        OnSetDepth(GameEditor.Depth);
    }
    public event Data.D_Void E_OnMoveEnd;
    /// <summary>
    /// 结束移动
    /// </summary>
    private bool MovePlaceUnitEnd(bool ignoreCollision = false)
    {
        // If any unit collides, the method returns false and move mode stays active, leaving the
        // user to drag to a free spot.
        if (!ignoreCollision)
        {
            for (int i = 0; i < puList.Count; i++)
            {
                if (puList[i].IsCollision)
                {
                    Debug.Log("碰撞" + puList[i].IsCollision.name);
                    return false;
                }
            }
        }
        GameEditor.GetInstance().rmt.Open();
        Debug.Log("移动结束");
        UI_GameEditor.GetInstance().pu.E_SetPlaceUnitSizeEnd -= SetSize;
        UI_GameEditor.GetInstance().pu.E_SetPlaceUnitRotateEnd -= SetRotate;

        moveButton.GetComponent<Image>().color = new Color(1, 1, 1, 1);
        for (int i = 0; i < puList.Count; i++)
        {
            puList[i].pus.SetCollisionDetection(false);
        }
        isCloneMove = false;
        isMove = false;

        pue.isClose = false;

        E_OnMoveEnd?.Invoke();
        return true;
    }
    /// <summary>
    /// 缩放摆放物体
    /// </summary>
    /// <param name="size"></param>
    public void ASSize(Vector2 size)
    {
        // A change is refused if it would make either scale axis zero or negative. For example,
        // x=1 with size.x=-1 gives 0 and is rejected. The offset is read from puList[0], so the
        // selection must not be empty.
        if (transform.localScale.x + size.x <= 0 || transform.localScale.y + size.y <= 0)
        {
            return;
        }
        transform.localScale = transform.localScale + new Vector3(size.x, size.y, 0);
        offsetPos = puList[0].pus.GetOffsetPos(true);
    }
    /// <summary>
    /// 旋转摆放物体轴
    /// </summary>
    public void ASRotate(Vector3 rotate, bool fixedRotate = false)
    {
        pue.ASRotate(rotate, fixedRotate);
        // Listeners get a snapshot array of the selection after the rotation.
        E_OnRotatePlaceUnitEnd?.Invoke(puList.ToArray());
    }
    public void ASDepth(float depth)
    {
        for (int i = 0; i < puList.Count; i++)
        {
            puList[i].transform.position += new Vector3(0, 0, depth);
        }
    }
    private void SetSize(Vector2 size)
    {

    }
    private void SetRotate(Vector3 rotate)
    {

    }
    /// <summary>
    /// 切换摆放物体拉伸类型
    /// </summary>
    private void SwitchSpriteDrawMode()
    {
        for (int i = 0; i < puList.Count; i++)
        {
            // Simple and Sliced both switch to Tiled, and Tiled switches back to Simple. The
            // result is stored in pud.sdm, so the unit's data keeps the new mode.
            if (puList[i].pus.GetSpriteDrawMode() == SpriteDrawMode.Simple ||
                puList[i].pus.GetSpriteDrawMode() == SpriteDrawMode.Sliced)
            {
                puList[i].pus.SetSpriteDrawMode(SpriteDrawMode.Tiled);
            }
            else
            {
                puList[i].pus.SetSpriteDrawMode(SpriteDrawMode.Simple);
            }
            puList[i].pud.sdm = puList[i].pus.GetSpriteDrawMode();
        }
    }
    private void SetPos(Vector3 pos)
    {
        for (int i = 0; i < puList.Count; i++)
        {
            puList[i].transform.localPosition = new Vector3(puList[i].transform.localPosition.x, puList[i].transform.localPosition.y, pos.z);
        }
    }
    /// <summary>
    /// 复制摆放物体
    /// </summary>
    private void CopyPlaceUnit()
    {
        PlaceUnit[] temp = new PlaceUnit[puList.Count];
        for (int i = 0; i < puList.Count; i++)
        {
            // The copies are collected before ClearPlaceUnit runs, because clearing empties
            // puList. Null copies are skipped when the copies are added.
            PlaceUnit npu = PlaceUnitManager.CopyPlaceUnit(puList[i]);
            temp[i] = npu;
        }
        ClearPlaceUnit();
        for (int i = 0; i < temp.Length; i++)
        {
            if (temp[i] != null)
                AddPlaceUnit(temp[i]);
        }
        // isCloneMove is set after the move starts, so a later cancel deletes the copies instead
        // of leaving them at the source position.
        MovePlaceUnitStart();
        isCloneMove = true;
    }
    /// <summary>
    /// 旋转摆放物体
    /// </summary>
    private void RotatePlaceUnit_New()
    {
        UI_TextInputBox.Create(RotatePlaceUnit_New_, "旋转角度", "0", InputField.ContentType.IntegerNumber);
    }
    /// <summary>
    /// 旋转摆放物体
    /// </summary>
    private void RotatePlaceUnit_New_(string value)
    {
        try
        {
            // The angle goes to pue with fixedRotate set to true. Input that cannot be parsed as
            // an integer is silently ignored.
            ASRotate(new Vector3(0, 0, int.Parse(value)), true);
        }
        catch
        {
        }
    }
    /// <summary>
    /// 旋转摆放物体
    /// </summary>
    private void RotatePlaceUnit()
    {
        ASRotate(new Vector3(0, 0, 90));
    }
    private void RotatePlaceUnit2()
    {
        ASRotate(new Vector3(0, 0, -90));
    }
    public void FlipPlaceUnitX()
    {
        for (int i = 0; i < puList.Count; i++)
        {
            puList[i].pus.sr.flipX = !puList[i].pus.sr.flipX;
        }
    }
    public void FlipPlaceUnitY()
    {
        for (int i = 0; i < puList.Count; i++)
        {
            puList[i].pus.sr.flipY = !puList[i].pus.sr.flipY;
        }
    }

    /// <summary>
    /// 监听触屏抬起事件
    /// </summary>
    /// <param name="ti"></param>
    private void TouchEnd(TouchInfo ti)
    {
        // Touches with an id below -1 are ignored; any touch at -1 or above also ends an active
        // move.
        if (ti.touchID < -1)
        {
            return;
        }
        pue.OnTouchEnd(ti);
        //如果移动着且点击了鼠标
        if (isMove)
        {
            MovePlaceUnitEnd();
        }
    }
    private void LateUpdate()
    {
        // Runs after the frame's adds, so E_OnAddPlaceUnitEnd fires once with the whole batch. The
        // attribute panel is then filled from the first unit, unless the selection is locked.
        if (isAddPlaceUnit)
        {
            E_OnAddPlaceUnitEnd?.Invoke(puList.ToArray());
            isAddPlaceUnit = false;
            if (lockPlaceUnit)
            {
                return;
            }
            if (puList.Count >= 1)
            {
                UI_GameEditor.GetInstance().ap.OpenPanel(UI_GameEditor.GetInstance().ap.puap.gameObject);
                UI_GameEditor.GetInstance().ap.puap.Set();
                UI_GameEditor.GetInstance().pu.SetPlaceUnitSize(puList[0]);
                UI_GameEditor.GetInstance().pu.SetPlaceUnitPos(puList[0].transform.localPosition);
                UI_GameEditor.GetInstance().pu.SetPlaceUnitRotate(puList[0].transform.localEulerAngles);
            }

        }
        if (isMove)
        {
            MovePlaceUnit();
        }
    }
    public void MovePlaceUnit()
    {
        // Holding Control drags to the exact mouse world position; otherwise the target snaps to
        // the grid. Both offsets are measured from the grid-snapped start.
        if (XInput.IsPressControlKey(1))
        {
            moveOffset = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition) - moveStartOffset;
        }
        else
        {
            moveOffset = Tool.ScreenPosToGridWorldPos(Input.mousePosition) - moveStartOffset;
        }

        pue.Move(moveOffset);
    }
    public void EditPlaceUnit()
    {

    }
    public void DeletePlaceUnit()
    {
        if (isMove)
        {
            // Collisions are ignored when ending the move here, because the units are about to be
            // deleted.
            MovePlaceUnitEnd(true);
        }
        if (lockPlaceUnit)
        {
            return;
        }
        // Uses the same fixed index 0 as ClearPlaceUnit: each call removes the first unit from
        // puList and deletes it, until the list is empty.
        for (int i = 0; i < puList.Count; i--, i++)
        {
            DeletePlaceUnit(puList[i]);
        }
    }
}
