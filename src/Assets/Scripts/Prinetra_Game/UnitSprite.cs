/*
 * Drives a unit's sprite object: it sizes the sprite, tints it, swaps its collider and forwards
 * physics callbacks as events. SetUnitData applies sprite, draw mode, tint and size, then records
 * the scale ratio later returned by GetSpriteScaleSize_Init. Every size change runs through
 * SetSpriteWorldSize, which updates lastSpriteSize, the pixel size and the collider shape
 * together. The shown tint is initColor multiplied by colorScale; SetColor and SetAlpha write the
 * renderer directly, and the next UpdateColor overwrites them. The unit events fire only for
 * colliders that Unit.Get resolves to a unit.
 */
using UnityEngine;

/// <summary>
/// 单位图片：挂在单位的图片物体上(与SpriteRenderer、碰撞器同一物体)，管理图片、大小、颜色、层与碰撞器
/// 大小：spriteSize为像素大小(世界大小*100)，WorldSize为世界大小(不含父物体缩放)
/// </summary>
public class UnitSprite : MonoBehaviour
{
    public delegate void D_OnCollision(Collision2D c2d);
    public delegate void D_OnUnit(Unit unit);

    public event D_OnCollision E_OnCollisionEnter;
    public event D_OnUnit E_OnCollisionUnitEnter;
    public event D_OnUnit E_OnCollisionUnitExit;
    public event D_OnUnit E_OnTriggerUnitEnter;
    public event D_OnUnit E_OnTriggerUnitExit;

    public SpriteRenderer sr;
    public Collider2D c2d;

    /// <summary>
    /// 最后设置的世界大小
    /// </summary>
    public Vector2 lastSpriteSize;

    Color initColor = Color.white;
    Color initColorScale = Color.white;
    Color colorScale = Color.white;
    Vector2 initScaleSize = Vector2.one;
    Vector2 pixelSize;

    /// <summary>
    /// 像素大小
    /// </summary>
    public Vector2 spriteSize
    {
        get { return pixelSize; }
    }

    /// <summary>
    /// Falls back to components on the same object, and adds a SpriteRenderer if none exists, so sr
    /// is set afterwards; c2d may stay null until SetCollider runs.
    /// </summary>
    void Awake()
    {
        if (sr == null)
        {
            sr = GetComponent<SpriteRenderer>();
        }
        if (sr == null)
        {
            sr = gameObject.AddComponent<SpriteRenderer>();
        }
        if (c2d == null)
        {
            c2d = GetComponent<Collider2D>();
        }
    }

    void Start()
    {
        OnStart();
    }

    protected virtual void OnStart()
    {
    }

    /// <summary>
    /// 使用单位数据设置图片、颜色、绘制模式与大小
    /// </summary>
    public virtual void SetUnitData(UnitData ud)
    {
        sr.sprite = ud.GetSprite();
        sr.drawMode = ud.sdm;
        // A null colorData gives white, which leaves colorScale as the only tint.
        initColor = ud.colorData != null ? ud.colorData.ToColor() : Color.white;
        UpdateColor();
        // initScaleSize is taken after sizing, so it is the requested size over the sprite's own
        // bounds, e.g. 200x100 pixels on a 1x1-unit sprite gives (2,1).
        SetSpriteSize(ud.GetSize());
        initScaleSize = GetSpriteScaleSize();
    }

    /// <summary>
    /// 按单位数据的碰撞器类型添加碰撞器(大小与图片相同)
    /// </summary>
    public void SetCollider(UnitData ud)
    {
        // A missing colliderData falls back to a default ColliderData, and any unlisted collider
        // type falls through to BoxCollider2D.
        ColliderData cd = ud.colliderData != null ? ud.colliderData : new ColliderData();
        if (c2d != null)
        {
            // Unity's Destroy takes effect at the end of the frame, so for the rest of this frame
            // the old collider still exists alongside the new one.
            Destroy(c2d);
        }
        switch (cd.colliderType)
        {
            case Data.C_CIRCLE:
                c2d = gameObject.AddComponent<CircleCollider2D>();
                break;
            case Data.C_CAPSULE:
                c2d = gameObject.AddComponent<CapsuleCollider2D>();
                break;
            case Data.C_POLYGON:
                c2d = gameObject.AddComponent<PolygonCollider2D>();
                break;
            default:
                c2d = gameObject.AddComponent<BoxCollider2D>();
                break;
        }
        // Only Entity mode makes a solid collider; any other mode makes a trigger, so the trigger
        // events fire instead of the collision ones.
        c2d.isTrigger = cd.collisionMode != ColliderData.CollisionMode.Entity;
        UpdateColliderSize();
    }

    /// <summary>
    /// 碰撞器跟随图片大小
    /// </summary>
    void UpdateColliderSize()
    {
        // Without a collider or a sprite there is nothing to size against, so the collider keeps
        // its previous shape.
        if (c2d == null || sr.sprite == null)
        {
            return;
        }
        // Simple mode uses the sprite's own bounds, whose center can sit off the pivot; Sliced and
        // Tiled use sr.size centred on the pivot. These are local sizes, so the transform's scale
        // applies on top, and a circle takes half the larger side as its radius.
        Vector2 size = sr.drawMode == SpriteDrawMode.Simple ? (Vector2)sr.sprite.bounds.size : sr.size;
        Vector2 center = sr.drawMode == SpriteDrawMode.Simple ? (Vector2)sr.sprite.bounds.center : Vector2.zero;
        c2d.offset = center;
        if (c2d is BoxCollider2D)
        {
            ((BoxCollider2D)c2d).size = size;
        }
        else if (c2d is CapsuleCollider2D)
        {
            ((CapsuleCollider2D)c2d).size = size;
        }
        else if (c2d is CircleCollider2D)
        {
            ((CircleCollider2D)c2d).radius = Mathf.Max(size.x, size.y) * 0.5f;
        }
        else if (c2d is PolygonCollider2D)
        {
            // The polygon becomes a rectangle from half-extents: size (2,1) gives corners from
            // (-1,-0.5) to (1,0.5).
            Vector2 h = size * 0.5f;
            ((PolygonCollider2D)c2d).points = new Vector2[] { new Vector2(-h.x, -h.y), new Vector2(-h.x, h.y), new Vector2(h.x, h.y), new Vector2(h.x, -h.y) };
        }
    }

    #region 大小
    /// <summary>
    /// 图片原本的世界大小
    /// </summary>
    public Vector2 GetSpriteDefaultWorldSize()
    {
        if (sr.sprite == null)
        {
            return Vector2.zero;
        }
        return sr.sprite.bounds.size;
    }

    /// <summary>
    /// 图片当前的世界大小(不含父物体缩放)
    /// </summary>
    public Vector2 GetSpriteWorldSize()
    {
        if (sr.drawMode == SpriteDrawMode.Simple)
        {
            Vector2 d = GetSpriteDefaultWorldSize();
            // Simple mode sizes through localScale; absolute values keep a flipped, negative scale
            // from giving negative sizes.
            return new Vector2(d.x * Mathf.Abs(transform.localScale.x), d.y * Mathf.Abs(transform.localScale.y));
        }
        return new Vector2(sr.size.x * Mathf.Abs(transform.localScale.x), sr.size.y * Mathf.Abs(transform.localScale.y));
    }

    /// <summary>
    /// 图片在世界中的大小(含父物体缩放，未旋转)
    /// </summary>
    public Vector2 GetWorldSize()
    {
        // lossyScale includes every parent's scale, unlike GetSpriteWorldSize, which uses only
        // localScale.
        Vector2 size = sr.drawMode == SpriteDrawMode.Simple ? GetSpriteDefaultWorldSize() : sr.size;
        Vector3 s = transform.lossyScale;
        return new Vector2(size.x * Mathf.Abs(s.x), size.y * Mathf.Abs(s.y));
    }

    public void SetSpriteWorldSize(Vector2 size)
    {
        if (sr.drawMode == SpriteDrawMode.Simple)
        {
            Vector2 d = GetSpriteDefaultWorldSize();
            // A sprite with zero-size bounds, or no sprite, leaves the scale untouched, though the
            // sizes below are still recorded.
            if (d.x != 0 && d.y != 0)
            {
                transform.localScale = new Vector3(size.x / d.x, size.y / d.y, transform.localScale.z);
            }
        }
        else
        {
            // Sliced and Tiled sprites are sized through sr.size, so scale is reset to 1 to keep
            // the two from compounding.
            transform.localScale = new Vector3(1, 1, transform.localScale.z);
            sr.size = size;
        }
        lastSpriteSize = size;
        // Pixel size uses a fixed 100 per world unit, e.g. world (1.5, 2) gives pixels (150, 200).
        pixelSize = size * 100;
        UpdateColliderSize();
    }

    /// <summary>
    /// 设置大小并移动所在单位：offset是不动的一边（单位自身的轴上，-1左/下，1右/上，0居中）
    /// </summary>
    public void SetSpriteWorldSize(Vector2 size, Vector2 offset)
    {
        Vector2 old = GetWorldSize();
        SetSpriteWorldSize(size);
        Transform t = transform.parent != null ? transform.parent : transform;
        // The shift is offset times half the size change along the parent's axes: with unscaled
        // parents, shrinking width 4 to 2 with offset.x = -1 moves the unit by -1, keeping its
        // left edge in place.
        t.position += t.TransformDirection(new Vector3(offset.x * (old.x - size.x) * 0.5f, offset.y * (old.y - size.y) * 0.5f, 0));
    }

    /// <summary>
    /// 设置像素大小
    /// </summary>
    public void SetSpriteSize(Vector2 size)
    {
        SetSpriteWorldSize(size * 0.01f);
        // Reassigning keeps the exact pixel value instead of the round trip through 0.01 and 100,
        // which can drift in floating point.
        pixelSize = size;
    }

    /// <summary>
    /// 像素大小
    /// </summary>
    public Vector2 GetSpriteSize()
    {
        return spriteSize;
    }

    /// <summary>
    /// 当前大小与图片原本大小的比例
    /// </summary>
    public Vector2 GetSpriteScaleSize()
    {
        Vector2 d = GetSpriteDefaultWorldSize();
        Vector2 size = GetSpriteWorldSize();
        // A zero default dimension reports ratio 1 instead of dividing by zero.
        return new Vector2(d.x != 0 ? size.x / d.x : 1, d.y != 0 ? size.y / d.y : 1);
    }

    /// <summary>
    /// 设置单位数据时的大小比例
    /// </summary>
    public Vector2 GetSpriteScaleSize_Init()
    {
        return initScaleSize;
    }

    public SpriteDrawMode GetSpriteDrawMode()
    {
        return sr.drawMode;
    }

    /// <summary>
    /// 设置绘制模式(保持大小)
    /// </summary>
    public void SetSpriteDrawMode(SpriteDrawMode sdm)
    {
        // The size is read under the old mode and reapplied under the new one, e.g. Simple at
        // scale 2 on a 1-unit sprite switched to Sliced sets sr.size to 2 and scale to 1.
        Vector2 size = GetSpriteWorldSize();
        sr.drawMode = sdm;
        SetSpriteWorldSize(size);
    }
    #endregion

    #region 颜色
    void UpdateColor()
    {
        // Component-wise product, so a white initColor passes colorScale through unchanged and a
        // scale alpha of 0.5 halves the alpha.
        sr.color = initColor * colorScale;
    }

    public Color GetColor()
    {
        return sr.color;
    }

    public void SetColor(Color c)
    {
        sr.color = c;
    }

    public void SetAlpha(float a)
    {
        Color c = sr.color;
        c.a = a;
        sr.color = c;
    }

    public Color GetInitColor()
    {
        return initColor;
    }

    public void SetInitColor(Color c)
    {
        initColor = c;
        UpdateColor();
    }

    public Color GetInitColorScale()
    {
        return initColorScale;
    }

    public void SetInitColorScale(Color c)
    {
        // initColorScale is only stored for GetInitColorScale; the active colorScale is set from
        // it too.
        initColorScale = c;
        SetColorScale(c);
    }

    public void SetColorScale(Color c)
    {
        colorScale = c;
        UpdateColor();
    }
    #endregion

    public void SetLayer(string layer)
    {
        int l = LayerMask.NameToLayer(layer);
        // NameToLayer returns -1 for an unknown name, so an unknown layer leaves the object's
        // layer unchanged.
        if (l >= 0)
        {
            gameObject.layer = l;
        }
    }

    #region 碰撞事件
    void OnCollisionEnter2D(Collision2D c)
    {
        if (E_OnCollisionEnter != null)
        {
            E_OnCollisionEnter(c);
        }
        // The raw collision event fires for every contact, but the unit event only when the other
        // object resolves to a unit.
        Unit unit = Unit.Get(c.gameObject);
        if (unit != null && E_OnCollisionUnitEnter != null)
        {
            E_OnCollisionUnitEnter(unit);
        }
    }

    void OnCollisionExit2D(Collision2D c)
    {
        Unit unit = Unit.Get(c.gameObject);
        if (unit != null && E_OnCollisionUnitExit != null)
        {
            E_OnCollisionUnitExit(unit);
        }
    }

    void OnTriggerEnter2D(Collider2D c)
    {
        Unit unit = Unit.Get(c.gameObject);
        if (unit != null && E_OnTriggerUnitEnter != null)
        {
            E_OnTriggerUnitEnter(unit);
        }
    }

    void OnTriggerExit2D(Collider2D c)
    {
        Unit unit = Unit.Get(c.gameObject);
        if (unit != null && E_OnTriggerUnitExit != null)
        {
            E_OnTriggerUnitExit(unit);
        }
    }
    #endregion
}
