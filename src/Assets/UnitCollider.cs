/*
 * Manages a unit's 2D collider. It resizes and reshapes the collider from configuration data, and
 * for some sprites it rescales those values against the sprite's initial scale. It also tracks
 * what the collider is touching. Unity's trigger and collision callbacks fill a map from each
 * touched game object to its Unit, and for non-trigger collisions also a map and an ordered list
 * of CollisionInfo records. The callbacks then forward each contact as raw events,
 * CollisionStart/Stay/End unit events and per-unit events, always setting the static
 * Unit.targetUnit to the other unit first. Contact directions are computed lazily from the
 * collider's contacts at most once per physics step, and FixedUpdate clears that cache.
 */
using UnityEngine;
using System.Collections.Generic;


public class UnitCollider : MonoBehaviour
{

    /// <summary>
    /// Owning unit; it receives the CollisionStart/Stay/End events and drives the sprite-based
    /// rescaling. Every use checks it first, so it may stay unassigned.
    /// </summary>
    public Unit unit;
    /// <summary>
    /// Unity扩展Colldier2D
    /// </summary>
    public Collider2D c2d;

    /// <summary>
    /// Keyed by the other game object and filled only by non-trigger collisions. The list below
    /// holds the same records in arrival order, which is the order GetCollisionInfo searches. Both
    /// are created on first access through their properties.
    /// </summary>
    private Dictionary<GameObject, CollisionInfo> collisionInfoDic_;
    private List<CollisionInfo> collisionInfoList_;

    /// <summary>
    /// Valid only after UpdateCollisionDirection has run in the current physics step; read them
    /// through the IsCollision properties.
    /// </summary>
    private bool isCollisionUp;
    private bool isCollisionDown;
    private bool isCollisionLeft;//默认左右规定方向，很多功能都用此参数了
    private bool isCollisionRight;

    /// <summary>
    /// Other game object mapped to whatever Unit lookup produced for it. Trigger and collision
    /// callbacks both feed it, and readers test the stored unit before using it.
    /// </summary>
    private Dictionary<GameObject, Unit> unitDic_;

    /// <summary>
    /// Reused contact buffer: GetContacts fills at most its 20 slots, so any further contacts are
    /// not seen by the direction check.
    /// </summary>
    private ContactPoint2D[] cp2d = new ContactPoint2D[20];
    private int cp2dCount;
    /// <summary>
    /// True once directions were computed for the current physics step; FixedUpdate resets it.
    /// </summary>
    private bool isUpdateCollisionDirectionEnd;

    public delegate void D_OnCollision(Collision2D c2d);
    public delegate void D_OnTrigger(Collider2D c2d);

    public delegate void D_Callback_CollisionInfo(CollisionInfo ci);
    public delegate void D_Callback_Unit(Unit unit);
    public event D_OnCollision E_OnEnter_Collision;
    public event D_OnCollision E_OnStay_Collision;
    public event D_OnCollision E_OnExit_Collision;

    public event D_OnTrigger E_OnEnter_Trigger;
    public event D_OnTrigger E_OnStay_Trigger;
    public event D_OnTrigger E_OnExit_Trigger;

    public event D_Callback_CollisionInfo E_OnEnter_CollisionInfo;
    public event D_Callback_CollisionInfo E_OnStay_CollisionInfo;
    public event D_Callback_CollisionInfo E_OnExit_CollisionInfo;

    public event D_Callback_Unit E_OnEnter_CUnit;
    public event D_Callback_Unit E_OnStay_CUnit;
    public event D_Callback_Unit E_OnExit_CUnit;

    public event D_Callback_Unit E_OnEnter_TUnit;
    public event D_Callback_Unit E_OnStay_TUnit;
    public event D_Callback_Unit E_OnExit_TUnit;

    public event D_Callback_Unit E_OnEnter_Unit;
    public event D_Callback_Unit E_OnStay_Unit;
    public event D_Callback_Unit E_OnExit_Unit;

    /// <summary>
    /// Lazy creation, so reading after OnDestroy has nulled the field yields a fresh empty
    /// dictionary instead of null.
    /// </summary>
    private Dictionary<GameObject, CollisionInfo> collisionInfoDic
    {
        get
        {
            if (collisionInfoDic_ == null)
            {
                collisionInfoDic_ = new Dictionary<GameObject, CollisionInfo>();
            }
            return collisionInfoDic_;
        }
    }

    private List<CollisionInfo> collisionInfoList
    {
        get
        {
            if (collisionInfoList_ == null)
            {
                collisionInfoList_ = new List<CollisionInfo>();
            }
            return collisionInfoList_;
        }
    }

    /// <summary>
    /// Empties and drops the three tracking containers. Any later access through the properties
    /// starts from empty ones.
    /// </summary>
    void OnDestroy()
    {
        if (collisionInfoDic_ != null)
        {
            collisionInfoDic_.Clear();
            collisionInfoDic_ = null;
        }

        if (unitDic_ != null)
        {
            unitDic_.Clear();
            unitDic_ = null;
        }

        if (collisionInfoList_ != null)
        {
            collisionInfoList_.Clear();
            collisionInfoList_ = null;
        }
    }

    /// <summary>
    /// Each direction property first makes sure the flags reflect this step's contacts before
    /// returning one.
    /// </summary>
    public bool IsCollisionUp
    {
        get { UpdateCollisionDirection(); return this.isCollisionUp; }
    }

    public bool IsCollisionDown
    {
        get { UpdateCollisionDirection(); return this.isCollisionDown; }
    }

    public bool IsCollisionLeft
    {
        get { UpdateCollisionDirection(); return this.isCollisionLeft; }
    }

    public bool IsCollisionRight
    {
        get { UpdateCollisionDirection(); return this.isCollisionRight; }
    }

    private Dictionary<GameObject, Unit> unitDic
    {
        get
        {
            if (unitDic_ == null)
            {
                unitDic_ = new Dictionary<GameObject, Unit>();
            }
            return unitDic_;
        }
    }

    /// <summary>
    /// Returns null when the collider is another shape. SetSize, SetSizeOffset and GetSize test
    /// Box, then Capsule, then Circle, and act on the first match.
    /// </summary>
    public BoxCollider2D Box
    {
        get
        {
            if (c2d is BoxCollider2D)
            {
                return (BoxCollider2D)c2d;
            }
            return null;
        }
    }

    public PolygonCollider2D Polygon
    {
        get
        {
            if (c2d is PolygonCollider2D)
            {
                return (PolygonCollider2D)c2d;
            }
            return null;
        }
    }

    public CircleCollider2D Circle
    {
        get
        {
            if (c2d is CircleCollider2D)
            {
                return (CircleCollider2D)c2d;
            }
            return null;
        }
    }

    public CapsuleCollider2D Capsule
    {
        get
        {
            if (c2d is CapsuleCollider2D)
            {
                return (CapsuleCollider2D)c2d;
            }
            return null;
        }
    }

    /// <summary>
    /// Rebuilds the four flags from the live contact list, not from the CollisionInfo records. A
    /// normal whose component passes 0.5 in magnitude (within 60 degrees of an axis) counts for
    /// that side. For example, normal (0.707, 0.707) sets both Down and Left, while (0.4, 0.9) sets
    /// only Down.
    /// </summary>
    private void UpdateCollisionDirection()
    {
        if (isUpdateCollisionDirectionEnd)
        {
            return;
        }
        isCollisionUp = false;
        isCollisionDown = false;
        isCollisionLeft = false;
        isCollisionRight = false;
        cp2dCount = c2d.GetContacts(cp2d);
        for (int i = 0; i < cp2dCount; i++)
        {
            // Contacts with trigger or effector colliders are ignored, so only solid contacts
            // count as blocking.
            if (cp2d[i].collider.isTrigger || cp2d[i].collider.usedByEffector)
            {
                continue;
            }
            if (cp2d[i].normal.y < -0.5f)
            {
                isCollisionUp = true;
            }
            else if (cp2d[i].normal.y > 0.5f)
            {
                isCollisionDown = true;
            }
            if (cp2d[i].normal.x > 0.5f)
            {
                isCollisionLeft = true;
            }
            else if (cp2d[i].normal.x < -0.5f)
            {
                isCollisionRight = true;
            }
        }
        // Cached until the next FixedUpdate, so repeated property reads in one step cost a single
        // GetContacts call.
        isUpdateCollisionDirectionEnd = true;
    }
    /// <summary>
    /// Clearing here makes the first read after each physics step recompute the contacts.
    /// </summary>
    private void FixedUpdate()
    {
        if (isUpdateCollisionDirectionEnd)
        {
            isUpdateCollisionDirectionEnd = false;
        }
    }

    /// <summary>
    /// Binds whatever Collider2D sits on the same object. If there is none, c2d stays null.
    /// </summary>
    void Awake()
    {
        SetCollider(gameObject.GetComponent<Collider2D>());
    }

    public void SetColliderEnabled(bool be)
    {
        if (c2d)
        {
            c2d.enabled = be;
        }
    }

    /// <summary>
    /// Counts tracked objects from both triggers and collisions.
    /// </summary>
    public int GetCollisionUnitCount()
    {
        return unitDic.Values.Count;
    }

    /// <summary>
    /// Linear scan over the tracked units using Unity's object equality; false when nothing is
    /// tracked.
    /// </summary>
    public bool ContainsCollisionUnit(Unit unit)
    {
        if (unitDic.Count <= 0)
        {
            return false;
        }
        foreach (Unit u in unitDic.Values)
        {
            if (u == unit)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Builds the full array and returns its first element, which is the first unit in dictionary
    /// enumeration order. Returns null when nothing is tracked.
    /// </summary>
    public Unit GetCollisionUnit()
    {
        if (unitDic.Count <= 0)
        {
            return null;
        }
        return GetAllCollisionUnit()[0];
    }

    public Unit[] GetAllCollisionUnit()
    {
        Unit[] us = new Unit[unitDic.Values.Count];
        int i = 0;
        foreach (Unit u in unitDic.Values)
        {
            us[i] = u;
            i++;
        }
        return us;
    }

    /// <summary>
    /// Buffers shared by every instance. CheckAllCollisionUnit returns a copy, and the overlap
    /// buffer caps a query at 100 colliders.
    /// </summary>
    static ContactFilter2D cf2d = new ContactFilter2D();
    static Collider2D[] c2ds = new Collider2D[100];
    static List<Unit> cacuList = new List<Unit>();

    /// <summary>
    /// Asks the physics engine for current overlaps, triggers included, instead of reading the
    /// tracked maps. It takes each collider's Unit from the collider itself or else from a parent.
    /// A unit with several overlapping colliders appears once per collider.
    /// </summary>
    public Unit[] CheckAllCollisionUnit()
    {
        cf2d.useTriggers = true;
        cacuList.Clear();
        int count = c2d.OverlapCollider(cf2d, c2ds);
        for (int i = 0; i < count; i++)
        {
            if (c2ds[i])
            {
                Unit unit = c2ds[i].GetComponent<Unit>();
                if (!unit)
                {
                    unit = c2ds[i].GetComponentInParent<Unit>();
                }
                if (unit)
                {
                    cacuList.Add(unit);
                }
            }
        }
        return cacuList.ToArray();
    }

    public CollisionInfo[] GetAllCollisionInfo()
    {
        return collisionInfoList.ToArray();
    }

    /// <summary>
    /// With no argument (zero vector) it returns the first record. Otherwise it returns the first
    /// record whose tcdv matches dir under Unity's approximate Vector2 equality. For example, on an
    /// unrotated transform, passing (0,-1) finds a contact classed Down. Returns null when none
    /// match or the list is empty.
    /// </summary>
    public CollisionInfo GetCollisionInfo(Vector2 dir = default(Vector2))
    {
        if (collisionInfoList.Count <= 0)
        {
            return null;
        }
        for (int i = 0; i < collisionInfoList.Count; i++)
        {
            if (dir == default(Vector2))
            {
                return collisionInfoList[i];
            }

            if (collisionInfoList[i].tcdv == dir)
            {
                return collisionInfoList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// The offset is rescaled the same way as sizes before it is written to the collider.
    /// </summary>
    public void SetOffset(Vector2 offset)
    {
        offset = GetColliderScaleSize(offset);
        c2d.offset = offset;
    }

    /// <summary>
    /// A zero or empty field means leave that setting unchanged. SetSizeOffset adds to the current
    /// size, so running it after SetSize makes it extend the new size. For example, sizeX 2 and
    /// sizeOffsetX 0.5 give a box width of 2.5 when no rescaling applies. The collision mode is
    /// applied last, and None both disables the collider and makes it a trigger.
    /// </summary>
    public void Set(ColliderData cd)
    {
        if (cd == null)
        {
            return;
        }
        Vector2 size = new Vector2(cd.sizeX, cd.sizeY);
        if (size != Vector2.zero)
        {
            SetSize(size);
        }
        size = new Vector2(cd.sizeOffsetX, cd.sizeOffsetY);
        if (size != Vector2.zero)
        {
            SetSizeOffset(size);
        }
        size = new Vector2(cd.offsetX, cd.offsetY);
        if (size != Vector2.zero)
        {
            SetOffset(size);
        }

        if (cd.radius != 0)
        {
            SetRadius(cd.radius);
        }

        if (cd.p != null && cd.p.Length > 0)
        {
            SetPoints(cd.p);
        }

        if (c2d)
        {
            switch (cd.collisionMode)
            {
                case ColliderData.CollisionMode.Entity:
                    c2d.isTrigger = false;
                    break;
                case ColliderData.CollisionMode.Trigger:
                    c2d.isTrigger = true;
                    break;
                case ColliderData.CollisionMode.None:
                    c2d.enabled = false;
                    c2d.isTrigger = true;
                    break;
            }
        }
    }

    /// <summary>
    /// Adds rather than assigns. A circle grows by the larger component, so (0.2, 0.5) adds 0.5 to
    /// the radius. Polygons are left alone.
    /// </summary>
    public void SetSizeOffset(Vector2 size)
    {
        size = GetColliderScaleSize(size);
        if (Box)
        {
            Box.size += size;
        }
        else if (Capsule)
        {
            Capsule.size += size;
        }
        else if (Circle)
        {
            Circle.radius += size.x > size.y ? size.x : size.y;
        }
    }

    /// <summary>
    /// For boxes and capsules of a unit with sliced or tiled sprites, the size is multiplied by the
    /// sprite's scale. Otherwise it goes through GetColliderScaleSize. A zero component keeps the
    /// current value, so (0, 3) on a 1x1 box gives 1x3 when no scaling applies. A circle takes the
    /// larger component as its radius.
    /// </summary>
    public void SetSize(Vector2 size)
    {
        if (Box)
        {
            if (unit && unit.us)
            {
                if (unit.us.sr.drawMode == SpriteDrawMode.Sliced || unit.us.sr.drawMode == SpriteDrawMode.Tiled)
                {
                    size = new Vector2(size.x * unit.us.GetSpriteScaleSize().x, size.y * unit.us.GetSpriteScaleSize().y);
                }
                else
                {
                    size = GetColliderScaleSize(size);
                }
            }

            // Conversion only multiplies or divides, so a zero from the caller is still zero here.
            if (size.x == 0)
            {
                size.x = Box.size.x;
            }
            if (size.y == 0)
            {
                size.y = Box.size.y;
            }
            Box.size = size;
        }
        else if (Capsule)
        {
            if (unit && unit.us)
            {
                if (unit.us.sr.drawMode == SpriteDrawMode.Sliced || unit.us.sr.drawMode == SpriteDrawMode.Tiled)
                {
                    size = new Vector2(size.x * unit.us.GetSpriteScaleSize().x, size.y * unit.us.GetSpriteScaleSize().y);
                }
                else
                {
                    size = GetColliderScaleSize(size);
                }
            }

            if (size.x == 0)
            {
                size.x = Capsule.size.x;
            }
            if (size.y == 0)
            {
                size.y = Capsule.size.y;
            }
            Capsule.size = size;
            // The capsule's direction follows its longer side, and equal sides give Vertical,
            // matching SetCollider.
            if (size.y < size.x)
            {
                Capsule.direction = CapsuleDirection2D.Horizontal;
            }
            else
            {
                Capsule.direction = CapsuleDirection2D.Vertical;
            }
        }
        else if (Circle)
        {
            size = GetColliderScaleSize(size);
            Circle.radius = size.x > size.y ? size.x : size.y;
        }
    }

    /// <summary>
    /// When rescaling applies, each component is divided by the sprite's initial scale. For
    /// example, scale (2, 4) turns size (1, 1) into (0.5, 0.25).
    /// </summary>
    private Vector2 GetColliderScaleSize(Vector2 size)
    {
        if (CanSetColliderScaleSize())
        {
            Vector2 v = GetSpriteInitScaleSize();
            size = new Vector2(size.x / v.x, size.y / v.y);
        }
        return size;
    }

    /// <summary>
    /// Divides the given array's elements in place and returns the same array. SetPoints passes it
    /// a freshly built array.
    /// </summary>
    private Vector2[] GetColliderScaleSize(Vector2[] vs)
    {
        if (CanSetColliderScaleSize())
        {
            for (int i = 0; i < vs.Length; i++)
            {
                Vector2 v = GetSpriteInitScaleSize();
                vs[i] = new Vector2(vs[i].x / v.x, vs[i].y / v.y);
            }
        }
        return vs;
    }

    /// <summary>
    /// A single value is divided by the smaller scale component. With scale (2, 4), a radius of 1
    /// becomes 0.5.
    /// </summary>
    private float GetColliderScaleSize(float value)
    {
        if (CanSetColliderScaleSize())
        {
            Vector2 v = GetSpriteInitScaleSize();
            if (v.x < v.y)
            {
                value /= v.x;
            }
            else
            {
                value /= v.y;
            }
        }
        return value;
    }

    /// <summary>
    /// All of these must hold: the unit is set and is not a CharacterUnit, its us is set with
    /// Simple draw mode, its sprite exists and its name starts with "ES_", and its default world
    /// size differs from lastSpriteSize.
    /// </summary>
    private bool CanSetColliderScaleSize()
    {
        return this.unit != null && !(this.unit is CharacterUnit) && this.unit.us != null && this.unit.us.GetSpriteDrawMode() == SpriteDrawMode.Simple && this.unit.GetSprite() != null && this.unit.GetSprite().name.StartsWith("ES_") && this.unit.us.GetSpriteDefaultWorldSize() != this.unit.us.lastSpriteSize;
    }

    private Vector2 GetSpriteInitScaleSize()
    {
        return this.unit.us.GetSpriteScaleSize_Init();
    }

    /// <summary>
    /// Reports raw collider values, not converted back. A circle reports its radius in both
    /// components, and a polygon or missing collider reports zero.
    /// </summary>
    public Vector2 GetSize()
    {
        if (Box)
        {
            return Box.size;
        }
        else if (Capsule)
        {
            return Capsule.size;
        }
        else if (Circle)
        {
            return new Vector2(Circle.radius, Circle.radius);
        }
        return Vector2.zero;
    }

    /// <summary>
    /// Converted before the shape check. A box receives the value as its edge radius, and other
    /// shapes ignore it.
    /// </summary>
    public void SetRadius(float radius)
    {
        radius = GetColliderScaleSize(radius);
        if (Circle)
        {
            Circle.radius = radius;
        }
        else if (Box)
        {
            Box.edgeRadius = radius;
        }
    }

    /// <summary>
    /// Converts the data to vectors and rescales them. Only a polygon collider takes them.
    /// </summary>
    public void SetPoints(VectorData[] vds)
    {
        Vector2[] ps = new Vector2[vds.Length];
        for (int i = 0; i < ps.Length; i++)
        {
            ps[i] = vds[i].ToVector2();
        }
        ps = GetColliderScaleSize(ps);
        SetPoints(ps);
    }
    public void SetPoints(Vector2[] points)
    {
        if (Polygon)
        {
            Polygon.points = points;
        }
    }

    /// <summary>
    /// Assigning a capsule also orients it along its longer side, with equal sides giving Vertical.
    /// </summary>
    public void SetCollider(Collider2D c2d)
    {
        this.c2d = c2d;
        if (c2d is CapsuleCollider2D)
        {
            CapsuleCollider2D cc2d = (CapsuleCollider2D)c2d;
            if (cc2d.size.x > cc2d.size.y)
            {
                cc2d.direction = CapsuleDirection2D.Horizontal;
            }
            else
            {
                cc2d.direction = CapsuleDirection2D.Vertical;
            }
        }
    }

    /// <summary>
    /// Trigger
    /// </summary>
    void OnTriggerEnter2D(Collider2D c2d)
    {
        // The raw trigger event fires before any filtering, so its handlers also see colliders
        // that the unit tracking below skips.
        if (E_OnEnter_Trigger != null)
        {
            E_OnEnter_Trigger(c2d);
        }
        //处理角色
        Unit unit = Unit.Get(c2d.gameObject);
        // Returns when the looked-up unit has a uc whose c2d is not the collider that entered. The
        // unit is then not tracked through this collider.
        if (unit.uc != null && unit.uc.c2d != c2d)
        {
            return;
        }
        #region 处理单位
        // A repeated enter for an object already tracked keeps the stored unit instead of adding a
        // duplicate.
        if (!unitDic.ContainsKey(c2d.gameObject))
        {
            unitDic.Add(c2d.gameObject, unit);
        }
        unit = unitDic[c2d.gameObject];
        if (unit)
        {
            // Handlers of the unit event read the other unit from this static, so it must be set
            // before RunUnitEvnet.
            Unit.targetUnit = unit;
            if (this.unit)
            {
                this.unit.RunUnitEvnet(UnitEvent.CollisionStart);
            }
            if (E_OnEnter_Unit != null)
            {
                E_OnEnter_Unit(unit);
            }
        }
        #endregion
    }

    /// <summary>
    /// Only objects registered on enter get the unit-level stay handling, though the raw event
    /// fires for every trigger.
    /// </summary>
    void OnTriggerStay2D(Collider2D c2d)
    {
        if (E_OnStay_Trigger != null)
        {
            E_OnStay_Trigger(c2d);
        }
        //处理角色
        if (unitDic.ContainsKey(c2d.gameObject))
        {
            Unit unit = unitDic[c2d.gameObject];
            #region 处理单位
            if (unit)
            {
                Unit.targetUnit = unit;
                if (this.unit)
                {
                    this.unit.RunUnitEvnet(UnitEvent.CollisionStay);
                }
                if (E_OnStay_Unit != null)
                {
                    E_OnStay_Unit(unit);
                }
            }
            #endregion
        }
    }

    /// <summary>
    /// The entry is removed before the events run, so exit handlers no longer find it in the
    /// tracked units.
    /// </summary>
    void OnTriggerExit2D(Collider2D c2d)
    {
        if (E_OnExit_Trigger != null)
        {
            E_OnExit_Trigger(c2d);
        }
        //处理角色
        if (unitDic.ContainsKey(c2d.gameObject))
        {
            Unit unit = unitDic[c2d.gameObject];
            unitDic.Remove(c2d.gameObject);
            #region 处理单位
            if (unit)
            {
                Unit.targetUnit = unit;
                if (this.unit)
                {
                    this.unit.RunUnitEvnet(UnitEvent.CollisionEnd);
                }
                if (E_OnExit_Unit != null)
                {
                    E_OnExit_Unit(unit);
                }
            }
            #endregion
        }
    }
    /// <summary>
    /// Rigidbody
    /// </summary>
    void OnCollisionEnter2D(Collision2D c2d)
    {
        // Unlike triggers, collisions register the object without the filter on the other unit's
        // collider.
        if (E_OnEnter_Collision != null)
        {
            E_OnEnter_Collision(c2d);
        }
        //处理角色
        if (!unitDic.ContainsKey(c2d.gameObject))
        {
            unitDic.Add(c2d.gameObject, Unit.Get(c2d.gameObject));
        }
        Unit unit = unitDic[c2d.gameObject];

        #region 处理碰撞信息
        CollisionInfo ci = null;
        // A record is created only for a newly touching object. Setting C2d classifies its
        // direction, and setting transform beforehand lets that setter also compute tcdv.
        if (!collisionInfoDic.ContainsKey(c2d.gameObject))
        {
            ci = new CollisionInfo();
            ci.transform = this.transform;
            ci.unit = unit;
            ci.C2d = c2d;
            collisionInfoList.Add(ci);
            collisionInfoDic.Add(c2d.gameObject, ci);

            // This refreshes the flags only if they were not already computed in this step;
            // otherwise the cached values stand.
            UpdateCollisionDirection();
        }
        #endregion

        #region 处理单位
        // ci is looked up here only when enter handlers exist. That is why
        // lastCreatedCollisionInfo gets the new record, or the existing one when handlers exist,
        // or null for a repeated enter with no handlers.
        if (E_OnEnter_CollisionInfo != null)
        {
            ci = collisionInfoDic[c2d.gameObject];
            E_OnEnter_CollisionInfo(ci);
        }
        if (unit)
        {
            Unit.targetUnit = unit;
            CollisionInfo.lastCreatedCollisionInfo = ci;
            if (this.unit)
            {
                this.unit.RunUnitEvnet(UnitEvent.CollisionStart);
            }
            if (E_OnEnter_Unit != null)
            {
                E_OnEnter_Unit(unit);
            }
        }
        #endregion
    }

    /// <summary>
    /// The unit-level stay handling runs before the record is refreshed, so stay unit handlers see
    /// last step's contact data.
    /// </summary>
    void OnCollisionStay2D(Collision2D c2d)
    {
        if (E_OnStay_Collision != null)
        {
            E_OnStay_Collision(c2d);
        }
        //处理角色
        Unit unit = null;
        if (unitDic.ContainsKey(c2d.gameObject))
        {
            unit = unitDic[c2d.gameObject];
            #region 处理单位
            if (unit)
            {
                Unit.targetUnit = unit;
                if (this.unit)
                {
                    this.unit.RunUnitEvnet(UnitEvent.CollisionStay);
                }
                if (E_OnStay_Unit != null)
                {
                    E_OnStay_Unit(unit);
                }
            }
            #endregion
        }
        #region 处理碰撞信息
        if (collisionInfoDic.ContainsKey(c2d.gameObject))
        {
            CollisionInfo ci = collisionInfoDic[c2d.gameObject];
            // Reassigning C2d each step re-derives contact, normal and direction from the current
            // contacts.
            ci.C2d = c2d;
            UpdateCollisionDirection();
        }
        if (E_OnStay_CollisionInfo != null && collisionInfoDic.ContainsKey(c2d.gameObject))
        {
            CollisionInfo ci = collisionInfoDic[c2d.gameObject];
            E_OnStay_CollisionInfo(ci);
        }

        #endregion
    }

    /// <summary>
    /// Both maps lose the object before the exit handlers run. E_OnExit_CollisionInfo therefore
    /// receives a record that GetAllCollisionInfo no longer lists.
    /// </summary>
    void OnCollisionExit2D(Collision2D c2d)
    {
        if (E_OnExit_Collision != null)
        {
            E_OnExit_Collision(c2d);
        }
        //处理角色
        Unit unit = null;
        if (unitDic.ContainsKey(c2d.gameObject))
        {
            unit = unitDic[c2d.gameObject];
            unitDic.Remove(c2d.gameObject);
            #region 处理单位
            if (unit)
            {
                Unit.targetUnit = unit;
                if (this.unit)
                {
                    this.unit.RunUnitEvnet(UnitEvent.CollisionEnd);
                }
                if (E_OnExit_Unit != null)
                {
                    E_OnExit_Unit(unit);
                }
            }
            #endregion
        }

        #region 处理碰撞信息
        if (collisionInfoDic.ContainsKey(c2d.gameObject))
        {
            CollisionInfo ci = collisionInfoDic[c2d.gameObject];

            collisionInfoDic.Remove(c2d.gameObject);
            collisionInfoList.Remove(ci);

            UpdateCollisionDirection();

            if (E_OnExit_CollisionInfo != null)
            {
                E_OnExit_CollisionInfo(ci);
            }
        }
        #endregion
    }


    /// <summary>
    /// Snapshot of one non-trigger contact. Setting C2d derives every other field from the
    /// collision, and tcdv also needs transform to be set first.
    /// </summary>
    [FunctionClassInfo(Name = "碰撞信息")]
    public class CollisionInfo
    {
        /// <summary>
        /// Assigned in OnCollisionEnter2D just before the CollisionStart unit event, alongside
        /// Unit.targetUnit.
        /// </summary>
        [FunctionInfoAttribute(Name = "最后创建的碰撞信息")]
        public static CollisionInfo lastCreatedCollisionInfo;

        public Transform transform;
        [FunctionInfoAttribute(Name = "碰撞单位", Text = "·的碰撞单位", Type = "R")]
        public Unit unit;
        public CollisionDirection cd;
        [FunctionInfoAttribute(Name = "碰撞的向量", Text = "·的碰撞向量", Type = "R")]
        public Vector2 cdv;
        /// <summary>
        /// cdv expressed in the transform's local space. For example, with a transform rotated 90
        /// degrees about z, a Down cdv of (0,-1) becomes (-1, 0).
        /// </summary>
        [FunctionInfoAttribute(Name = "碰撞的向量(计算旋转)", Text = "·的碰撞向量(计算旋转)", Type = "R")]
        public Vector2 tcdv;//这个才是表现实际受到碰撞影响
        [FunctionInfoAttribute(Name = "碰撞点", Text = "·的碰撞点", Type = "R")]
        public ContactPoint2D contacts;
        [FunctionInfoAttribute(Name = "法线", Text = "·的法线", Type = "R")]
        public Vector2 normal;

        /// <summary>
        /// Backing field for C2d; assign only through the property so the derived fields stay in
        /// step.
        /// </summary>
        private Collision2D c2d;

        public enum CollisionDirection
        {
            None,//未知
            Up,//正上
            Down,//正下
            Left,//正左
            Right,//正右
        }

        /// <summary>
        /// Returns whatever co.Get gives for the equality of this record's direction and cd.
        /// </summary>
        [FunctionInfoAttribute(Name = "碰撞方向比较", Text = "·的碰撞方向··", Type = "R")]
        public bool CollisionDirectionComparison(ComparisonOperator2 co, CollisionDirection cd)
        {
            if (co.Get(this.cd == cd))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses only the last contact. normal is its normal negated, and cd comes from the dominant
        /// axis of that normal. For example, normal (0.3, 0.9) gives Down and cdv (0,-1). With
        /// equal magnitudes, or an exactly zero normal, cd keeps its previous value. With no
        /// contacts, cd becomes None.
        /// </summary>
        public Collision2D C2d
        {
            get { return c2d; }
            set
            {
                c2d = value;
                if (c2d.contacts.Length > 0)
                {
                    int index = c2d.contacts.Length - 1;
                    contacts = c2d.contacts[index];
                    normal = contacts.normal * -1;

                    if (Mathf.Abs(c2d.contacts[index].normal.y) > Mathf.Abs(c2d.contacts[index].normal.x))
                    {
                        if (c2d.contacts[index].normal.y > 0)
                        {
                            cd = CollisionDirection.Down;
                        }
                        else if (c2d.contacts[index].normal.y < 0)
                        {
                            cd = CollisionDirection.Up;
                        }
                    }
                    else if (Mathf.Abs(c2d.contacts[index].normal.x) > Mathf.Abs(c2d.contacts[index].normal.y))
                    {
                        if (c2d.contacts[index].normal.x > 0)
                        {
                            cd = CollisionDirection.Left;
                        }
                        else if (c2d.contacts[index].normal.x < 0)
                        {
                            cd = CollisionDirection.Right;
                        }
                    }
                }
                else
                {
                    cd = CollisionDirection.None;
                }

                // Each direction maps to a unit axis vector (Left (-1,0), Right (1,0), Up (0,1),
                // Down (0,-1)); None gives zero.
                if (cd == CollisionDirection.Left)
                {
                    cdv = new Vector2(-1, 0);
                }
                else if (cd == CollisionDirection.Right)
                {
                    cdv = new Vector2(1, 0);
                }
                else if (cd == CollisionDirection.Up)
                {
                    cdv = new Vector2(0, 1);
                }
                else if (cd == CollisionDirection.Down)
                {
                    cdv = new Vector2(0, -1);
                }
                else
                {
                    cdv = Vector2.zero;
                }
                // Without a transform, tcdv keeps its previous value.
                if (transform)
                {
                    tcdv = transform.InverseTransformDirection(cdv);
                }
            }
        }
    }
}
