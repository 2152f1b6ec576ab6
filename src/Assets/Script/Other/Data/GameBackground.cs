/*
 * Draws a level's background as child sprites of a single scene object and animates its floating
 * sprites. Set(Level) turns the level's size and centre into a world rectangle and picks the
 * background data. Set(data, area) destroys the previous children and builds the layers in sorting
 * order: background image, bottom strip, ornaments standing on the strip, then floating sprites.
 * Update moves the floating sprites each frame inside that rectangle, using two parallel lists of
 * transforms and velocities. LateUpdate can keep the whole background under the camera.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 场景中的游戏背景
/// </summary>
public class GameBackground : MonoBehaviour
{
    /// <summary>
    /// 背景图片模式
    /// </summary>
    public enum BGMode
    {
        Stretch,//拉伸铺满
        Tiled,//平铺
    }

    /// <summary>
    /// 浮动精灵模式
    /// </summary>
    public enum FOMode
    {
        Float,//随机浮动
        Translation,//平移
    }

    private static GameBackground instance;

    public static GameBackground GetInstance()
    {
        if (!instance)
        {
            // Reuses a background already in the scene before creating a new object.
            instance = FindObjectOfType<GameBackground>();
            if (!instance)
                instance = new GameObject("GameBackground").AddComponent<GameBackground>();
        }
        return instance;
    }

    /// <summary>
    /// 显示或隐藏背景
    /// </summary>
    public void SetActive(bool be)
    {
        gameObject.SetActive(be);
    }

    private const float Z = 100;//在所有单位的后面
    /// <summary>
    /// Base sorting order. The layers add 0 to 3 to it, so they keep their stacking relative to
    /// each other.
    /// </summary>
    private const int ORDER = -1000;

    private GameBackgroundData gbd;
    private Rect area;
    private List<Transform> foList = new List<Transform>();
    private List<Vector2> foSpeedList = new List<Vector2>();

    /// <summary>
    /// 按关卡设置背景：关卡的背景数据，没有时使用游戏的默认背景
    /// </summary>
    public static void Set(Level level)
    {
        GameData gd = GameData.GetInstance();
        if (level == null || gd == null || gd.gbda == null)
        {
            return;
        }
        // An empty level background id falls back to the game's default background.
        string id = string.IsNullOrEmpty(level.ld.gbdID) ? gd.Gatd.defBG : level.ld.gbdID;
        Vector2 size = level.GetSize();
        GetInstance().Set(gd.gbda.GetGameBackgroundData(id), new Rect(level.GetCenter() - size * 0.5f, size));
    }

    /// <summary>
    /// 在区域中创建背景：纯色或背景图片（拉伸/平铺）、底部图片、底部装饰、浮动精灵
    /// </summary>
    public void Set(GameBackgroundData gbd, Rect area)
    {
        foreach (Transform child in transform)
        {
            // Destroy is deferred to the end of the frame, so the old children still exist until
            // then, while the new ones are built immediately.
            Destroy(child.gameObject);
        }
        foList.Clear();
        foSpeedList.Clear();
        this.gbd = gbd;
        this.area = area;
        transform.position = new Vector3(area.center.x, area.center.y, Z);
        if (gbd == null)
        {
            return;
        }
        // Solid-colour mode only tints the camera background and optionally adds floating sprites.
        // No image layers are built.
        if (gbd.useSolidColorBG)
        {
            if (Camera.main)
            {
                Camera.main.backgroundColor = gbd.cameraBGColor.ToColor();
            }
            if (gbd.solidColorBGOpenFO)
            {
                CreateFO();
            }
            return;
        }
        if (gbd.useBG && gbd.GetBGSprite() != null)
        {
            SpriteRenderer bg = Create("BG", gbd.GetBGSprite(), gbd.bgColor, Vector2.zero, 0);
            if (gbd.bgMode == BGMode.Tiled)
            {
                bg.drawMode = SpriteDrawMode.Tiled;
                bg.size = area.size;
            }
            else
            {
                // Stretch mode scales by area size over sprite size, so a 20 x 10 area with a 4 x
                // 2 sprite gives a scale of 5 x 5.
                Vector2 s = bg.sprite.bounds.size;
                bg.transform.localScale = new Vector3(area.width / s.x, area.height / s.y, 1);
            }
        }
        float bottomHeight = 0;
        if (gbd.useBottom && gbd.GetBottomSprite() != null)
        {
            Sprite sp = gbd.GetBottomSprite();
            bottomHeight = sp.bounds.size.y;
            // Centring the strip at (h - H) / 2 puts its lower edge on the area's bottom. With
            // area height 10 and strip height 2, it sits at -4 and spans -5 to -3.
            SpriteRenderer bottom = Create("Bottom", sp, gbd.bottomColor, new Vector2(0, (bottomHeight - area.height) * 0.5f), 1);
            bottom.drawMode = SpriteDrawMode.Tiled;
            bottom.size = new Vector2(area.width, bottomHeight);
        }
        Sprite[] os = gbd.GetOSprite();
        if (gbd.useOrnament && os != null && os.Length > 0)
        {
            // The count scales with the area's width. At 5 ornaments per 10 units of base width, a
            // 20-unit area gets 10.
            int count = Mathf.CeilToInt(gbd.ornamentCreateCount * area.width / gbd.countBaseSize.x);
            for (int i = 0; i < count; i++)
            {
                Sprite sp = os[Random.Range(0, os.Length)];
                float x = Random.Range(area.xMin, area.xMax) - area.center.x;
                // Each ornament's lower edge rests on top of the bottom strip, or on the area's
                // bottom edge when there is no strip.
                Create("Ornament", sp, gbd.oColor, new Vector2(x, bottomHeight + (sp.bounds.size.y - area.height) * 0.5f), 2);
            }
        }
        if (gbd.useFo)
        {
            CreateFO();
        }
    }

    //浮动精灵：随机的大小、位置（最小高度以上）和速度
    void CreateFO()
    {
        Sprite[] fos = gbd.GetFOSprite();
        if (fos == null || fos.Length <= 0)
        {
            return;
        }
        // The count scales with the area's size. At 4 sprites per 10 x 10 base, a 20 x 10 area
        // gets 8.
        int count = Mathf.CeilToInt(gbd.foCreateCount * area.width * area.height / (gbd.countBaseSize.x * gbd.countBaseSize.y));
        for (int i = 0; i < count; i++)
        {
            // The lower bound is clamped to yMax, so a minimum height taller than the area still
            // gives a valid range.
            float y = Random.Range(Mathf.Min(area.yMin + gbd.foMinHeight, area.yMax), area.yMax) - area.center.y;
            SpriteRenderer fo = Create("FO", fos[Random.Range(0, fos.Length)], gbd.foColor, new Vector2(Random.Range(area.xMin, area.xMax) - area.center.x, y), 3);
            float size = Random.Range(gbd.foMinSize, gbd.foMaxSize);
            fo.transform.localScale = new Vector3(size, size, 1);
            float speed = Random.Range(gbd.foMinMoveSpeed, gbd.foMaxMoveSpeed);
            // Translation mode always moves right. Float mode picks a random unit direction.
            Vector2 dir = gbd.foMode == FOMode.Translation ? new Vector2(1, 0) : new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 1f)).normalized;
            foList.Add(fo.transform);
            // foSpeedList stays index-aligned with foList, and Update relies on this.
            foSpeedList.Add(dir * speed);
        }
    }

    SpriteRenderer Create(string name, Sprite sprite, ColorData color, Vector2 localPos, int order)
    {
        GameObject obj = new GameObject(name);
        obj.transform.SetParent(transform, false);
        obj.transform.localPosition = localPos;
        SpriteRenderer sr = obj.AddComponent<SpriteRenderer>();
        sr.sprite = sprite;
        sr.sortingOrder = ORDER + order;
        // A null colour keeps the renderer's default colour.
        if (color != null)
        {
            sr.color = color.ToColor();
        }
        return sr;
    }

    void Update()
    {
        Vector2 half = area.size * 0.5f;
        for (int i = 0; i < foList.Count; i++)
        {
            Vector3 p = foList[i].localPosition + (Vector3)(foSpeedList[i] * Time.deltaTime);
            if (gbd.foMode == FOMode.Translation)
            {
                // Positions are local to the area centre, so the edges lie at plus and minus half
                // the size.
                if (p.x > half.x)
                {
                    p.x = -half.x;//从左边重新进入
                }
            }
            else
            {
                //碰到区域的边缘时折返
                if (Mathf.Abs(p.x) > half.x)
                {
                    // Only the velocity is flipped, and the new position is still applied this
                    // frame. A sprite may therefore step slightly past an edge before turning
                    // back.
                    foSpeedList[i] = new Vector2(-foSpeedList[i].x, foSpeedList[i].y);
                }
                // The lower bound is the minimum height above the area's bottom edge, not the edge
                // itself.
                if (p.y > half.y || p.y < -half.y + gbd.foMinHeight)
                {
                    foSpeedList[i] = new Vector2(foSpeedList[i].x, -foSpeedList[i].y);
                }
            }
            foList[i].localPosition = p;
        }
    }

    void LateUpdate()
    {
        //背景锁定摄像机：跟随摄像机移动
        if (gbd != null && gbd.lockCamera && Camera.main)
        {
            // LateUpdate runs after every Update, so the background follows the camera position
            // from the current frame.
            Vector3 c = Camera.main.transform.position;
            transform.position = new Vector3(c.x, c.y, Z);
        }
    }
}
