/*
 * Editor-side object placed in a level. It holds placement data in pud, looks up the unit
 * definition for its type, and drives a PlaceUnitSprite for drawing, layers and collision checks.
 * In world editor mode the permission properties read flags from pud; in other modes they allow
 * everything. Start dims objects that cannot be edited, builds a private copy of the unit data
 * when pud carries attribute overrides, and creates a marker sprite and a pointer line. Update
 * shows that marker and draws the line to the pointed-at unit or position. ExecuteInEditMode makes
 * these callbacks run in the editor as well.
 */
using UnityEngine;

/// <summary>
/// 放置单位
/// </summary>
[ExecuteInEditMode]
public class PlaceUnit : MonoBehaviour
{
    private Unit unit;
    public Unit GetUnit()
    {
        // The Unit component is added on the first call; the ID is copied from pud on every call
        // so later ID changes are picked up.
        if (this.unit == null)
        {
            unit = this.gameObject.AddComponent<Unit>();
        }
        unit.ID = pud.ID;
        return unit;
    }
    public bool CanEditor
    {
        get { return canEditor; }
        set { canEditor = value; }
    }
    // PlaceUnitData != UnitData
    //放置单位数据中不加入过多的默认值
    public PlaceUnitData pud = new PlaceUnitData();
    public Vector2 initPos = Data.NullVector2;
    public float CreateTime;
    //是否使用物体属性数据数组的对象，使用时同屏的PlaceUnit拥有个东西
    GameObject useObjectAttributesDataArrayObj;
    SpriteRenderer useObjectAttributesDataArraySprite;
    bool canEditor = true;
    //是否判定放置的数量
    bool judgePlaceUnitCount = true;
    public bool JudgePlaceUnitCount
    {
        get { return judgePlaceUnitCount;}
        set { judgePlaceUnitCount = value;}
    }
    [SerializeField]
    public Collider2D IsCollision
    {
        get
        {
            // Asks the sprite with false and returns the collider it reports, or null.
            return pus.CheckCollision(false);
        }
    }
    public PlaceUnitSprite pus;

    [SerializeField]
    Level level;

    UnitData ud;

    UnitData ud_;

    public UnitData UD
    {
        get
        {
            // Looked up once from pud.type and cached; nothing here clears the cache when the type
            // changes.
            if (ud == null)
            {
                ud = GameData.GetInstance().uda.GetUnitData(pud.type);
            }
            return ud;
        }
    }
    public UnitData UD_
    {
        get { return ud_; }
        set { ud_ = value; }
    }
    
    public UnitData GetUnitData()
    {        
        // A per-instance copy in UD_ takes precedence over the shared type data.
        if (UD_ == null)
        {
            return UD;
        }
        else
        {
            return UD_;
        }
    }
    public void UpdatePlaceUnit()
    {
        pus.SetUnitData(GetUnitData());

        // Halves the RGB of whatever initial color pus reports, for example 0.8 becomes 0.4; alpha
        // is kept.
        if (this.CanEdit == false)
        {
            Color c = pus.GetInitColor();
            c.r *= 0.5f;
            c.g *= 0.5f;
            c.b *= 0.5f;
            pus.SetInitColor(c);
        }
    }
    public void SetLevel(Level level)
    {
        this.level = level;
        // Also parents the transform under the level.
        this.transform.SetParent(level.transform);
    }
    public Level GetLevel()
    {
        return level;
    }
    string currentType;
    void Awake()
    {
        CreateTime = Time.time;
        currentType = pud.type;         
    }
    public void SetPlaceUnitDataLayer(string layer)
    {
        this.pud.layer = layer;
        this.pus.SetLayer(layer);
    }
    public void Init()
    {
        // Layer priority: pud.layer, then the unit type's layer, then "Unit". Nothing is set when
        // pus or the type data is missing.
        if (this.pud != null && this.pud.layer == null)
        {
            if (pus && this.UD != null)
            {
                if (this.UD.layer == null)
                {
                    pus.SetLayer("Unit");
                }
                else
                {
                    pus.SetLayer(this.UD.layer);
                }
            }
        }
        else
        {
           pus.SetLayer(this.pud.layer);
        } 
    }
    public void Init_EditorCreate()
    {
        // Objects created while in world mode are marked as editable in that mode.
        if(EditorManager.GetEditorMode() == EditorManager.EditorMode.World)
        {
            pud.worldModeCanEdit = true;
        }
    }
    
    public bool CanEdit
    {
        get 
        {
            // Outside world mode every object is editable; the same pattern applies to the move,
            // scale, rotate and delete properties below.
            if (EditorManager.GetEditorMode() == EditorManager.EditorMode.World)
            {
                return this.pud.worldModeCanEdit;
            }
            return true;
        }
    }
    public bool CanMove
    {
        get
        {
            if (EditorManager.GetEditorMode() == EditorManager.EditorMode.World)
            {
                return this.pud.canMove;
            }
            return true;
        }
    }
    public bool CanScale
    {
        get
        {
            if (EditorManager.GetEditorMode() == EditorManager.EditorMode.World)
            {
                return this.pud.canScale;
            }
            return true;
        }
    }
    public bool CanRotate
    {
        get
        {
            if (EditorManager.GetEditorMode() == EditorManager.EditorMode.World)
            {
                return this.pud.canRotate;
            }
            return true;
        }
    }
    public bool CanDelete
    {
        get
        {
            if (EditorManager.GetEditorMode() == EditorManager.EditorMode.World)
            {
                return this.pud.canDelete;
            }
            return true;
        }
    }
    public bool IsLock
    {
        get
        {
            // Outside world mode nothing is reported as locked.
            if (EditorManager.GetEditorMode() == EditorManager.EditorMode.World)
            {
                return this.pud.worldModeLock;
            }
            return false;
        }
    }
    void Start()
    {
        if (this.CanEdit == false)
        {
            Color c = pus.GetInitColor();
            c.r *= 0.5f;
            c.g *= 0.5f;
            c.b *= 0.5f;
            pus.SetInitColor(c);
        }
        #region 对象属性数据数组
        if (this.pud.oada != null)
        {
            // Attribute data that holds only null values is dropped so later checks treat it as
            // absent.
            if (pud.oada.IsNullValue())
            {
                pud.oada = null;
            }
            else
            {
                // The unit data is copied before overrides are applied, so shared type data is not
                // altered; the sprite is then refreshed with the copy.
                this.UD_ = (UnitData)Tool.CopyOjbect(this.UD);
                this.pud.oada.SetObjectAttributes(UD_);
                UpdatePlaceUnit();
            }
        }
        if (useObjectAttributesDataArrayObj == null)
        {
            // Marker child placed at local z -100 and scale 0.48; it starts hidden and Update
            // decides whether to show it.
            useObjectAttributesDataArrayObj = new GameObject("UseObjectAttributesDataArray");
            useObjectAttributesDataArraySprite = useObjectAttributesDataArrayObj.AddComponent<SpriteRenderer>();
            useObjectAttributesDataArraySprite.sprite = SpriteManager.GetInstance().useObjectAttributesDataArraySprite;
            useObjectAttributesDataArrayObj.transform.SetParent(transform);
            useObjectAttributesDataArrayObj.transform.localPosition = new Vector3(0, 0, -100);
            useObjectAttributesDataArrayObj.gameObject.SetActive(false);
            useObjectAttributesDataArrayObj.transform.localScale = new Vector3(0.48f, 0.48f, 0.48f);
        }
        #endregion

        if (this.pud.type == "Origin")
        {
            // Origin-type objects get the Origin tag so they can be found by tag.
            this.gameObject.tag = "Origin";
        }

        #region
        if (PointingLine == null)
        {
            // Created only if no line renderer is already assigned.
            PointingLine = this.gameObject.AddComponent<LineRenderer>();
            PointingLine.startWidth = 0.1f;
            PointingLine.endWidth = 0.01f;
            PointingLine.startColor = Color.red;
            PointingLine.endColor = Color.yellow;
            PointingLine.sortingOrder = -2;
            PointingLine.material = new Material(Shader.Find("Particles/Additive"));
        }
        #endregion
    }
    public LineRenderer PointingLine;
    void Update()
    {

        #region
        // The line is hidden while IsSaveGameStart is true. A pointer that is neither a PlaceUnit
        // nor a Vector2 leaves the line enabled with its previous positions.
        if (pud.GetPointer() != null&&GameEditor.IsSaveGameStart == false)
        {
            PointingLine.enabled = true;
            if (pud.GetPointer() is PlaceUnit)
            {
                PointingLine.SetPositions(new Vector3[2] {this.transform.position, ((PlaceUnit)(pud.GetPointer())).transform.position });
            }
            else if (pud.GetPointer() is Vector2)
            {
                PointingLine.SetPositions(new Vector3[2] { this.transform.position, (Vector2)(pud.GetPointer()) });
            }

        }
        else
        {
            PointingLine.enabled = false;
        }
        #endregion

        #region 对象属性数据数组
        if (pud.IsUseObjectAttributesDataArray())
        {
            useObjectAttributesDataArrayObj.SetActive(true);
            Color c = useObjectAttributesDataArraySprite.color;
            // The marker's alpha follows the sprite's alpha, so it fades along with depth dimming.
            c.a = pus.GetColor().a;
            useObjectAttributesDataArraySprite.color = c;
        }
        else
        {
            useObjectAttributesDataArrayObj.SetActive(false);
        }
        #endregion
    }
    public void AddZ(float z)
    {
        transform.position += new Vector3(0, 0, z);
    }
    public void SetColor(Color c)
    {
        this.pus.SetInitColorScale(c);
    }
    public Bounds GetBounds()
    {

        return this.pus.sr.bounds;
    }
    public bool IsInverse()
    {
        // Angles are rounded first, so 89.6 counts as 90; eulerAngles reports -90 as 270.
        if (Mathf.RoundToInt(transform.eulerAngles.z) == 90 || Mathf.RoundToInt(transform.eulerAngles.z) == 270)
        {
            return true;
        }
        return false;
    }
    public Sprite GetSprtie()
    {
        return this.pus.sr.sprite;
    }
    public void UpdateType()
    {
    }
    /// <summary>
    /// 修改Sprite的大小，如果与碰撞对象发生碰撞，不会修改
    /// </summary>
    public void SetSpriteWorldSize(Vector2 size,Vector2 offset,bool checkCollision = false)
    {
        Vector2 currentPos = transform.position;
        Vector2 currentSize = this.pus.GetWorldSize();

        pus.SetSpriteWorldSize(size,offset);

        if (checkCollision)
        {
            if (pus.CheckCollision(true) != null)
            {
                pus.SetSpriteWorldSize(currentSize);
                transform.position = currentPos;
            }
        }
    }
    
    public void SetPos(Vector3 pos,bool checkCollision = false)
    {
        // Keeps the current z so moving never changes depth.
        pos.z = transform.position.z;
        Vector3 currentPos = transform.position;

        transform.position = pos;

        if (checkCollision)
        {
            if (pus.CheckCollision(true) != null)
            {
                transform.position = currentPos;
            }
        }
    }
    public void UpdateColor()
    {
        // Only objects on the editor's current layer are recolored.
        if (GetLayer() != LayerMask.NameToLayer(UI_GameEditor.GetInstance().pop.CurrentLayer))
        {
            return;
        }
        // Example with editor depth 2: z 3.7 gives depth 3 and a faint white; z 1 gives
        // half-transparent grey; z 2.5 gives depth 2, full color, and the object is activated.
        if (GetDepth() > GameEditor.Depth)
        {
            SetColor(new Color(1, 1, 1, 0.25f));
        }
        else if (GetDepth() < GameEditor.Depth)
        {
            SetColor(new Color(0.5f, 0.5f, 0.5f, 0.5f));
        }
        else
        {
            gameObject.SetActive(true);
            SetColor(new Color(1, 1, 1, 1));
        }
    }
    public int GetLayer()
    {
        if (this.pus)
        {
            return pus.gameObject.layer;
        }
        return 0;
    }
    public void SetDepth(float depth)
    {
        transform.position = new Vector3(transform.position.x, transform.position.y, depth);

    }
    public int GetDepth()
    {
        // The cast truncates toward zero, so z -0.5 reads as depth 0.
        return (int)transform.position.z;
    }
}
