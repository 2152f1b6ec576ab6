/*
 * Fits its camera onto a world rectangle. Awake builds four black sprite quads that serve as
 * masks. SetBoundary then sizes them and places them beyond the right, left, top and bottom edges
 * of a rect. SetRect has two branches. On PC it resizes the game window toward the rect's aspect
 * and sizes the camera to the rect. Elsewhere it shows the masks and sizes the camera to the rect
 * plus GameCamera.extraRectSize. Both branches then centre the camera on the rect at z -100. The
 * two-argument overload can then shift the view inside the spare full-screen margin.
 */
using UnityEngine;

public class CameraLockRect : MonoBehaviour 
{
    Camera camera;
    Transform[] boundarys;
    Data.ResolutionData rd;

    void Awake()
    {
        camera = GetComponent<Camera>();

        // Four quads; SetBoundary treats index 0 as right, 1 as left, 2 as top and 3 as bottom.
        boundarys = new Transform[4];
        rd = Data.GetResolutionData();

        for (int i = 0; i < boundarys.Length; i++)
        {
            boundarys[i] = new GameObject("Boundary").transform;

            SpriteRenderer sr = boundarys[i].gameObject.AddComponent<SpriteRenderer>();
            sr.sprite = SpriteManager.GetSprite("White");
            // A high sorting order draws the masks over sprites with lower orders.
            sr.sortingOrder = 1000;
            sr.transform.position = new Vector3(0, 0, 1);
            sr.color = new Color(0, 0, 0);
        }

        // The masks stay hidden until SetBoundary is called, and OnDisable hides them again.
        SetBoundaryActive(false);
    }
    void OnDisable()
    {
        SetBoundaryActive(false);
    }
    public void SetBoundaryActive(bool be)
    {
        // If this is called before Awake has run, the array does not exist yet.
        if (boundarys == null)
        {
            return;
        }
        for (int i = 0; i < boundarys.Length; i++)
        {
            // Unity's overloaded null check also skips quads whose GameObject has been destroyed.
            if (boundarys[i] != null)
                boundarys[i].gameObject.SetActive(be);
        }
    }
    public void SetBoundary(Rect rect)
    {
        SetBoundaryActive(true);
        const float boundarySize = 100;

        for (int i = 0; i < 4; i++)
        {
            // Each quad is scaled to the rect size plus 100 units on both axes. It is then far
            // larger than the rect on every side it covers.
            boundarys[i].localScale = new Vector3(rect.width + boundarySize, rect.height + boundarySize, boundarys[i].localScale.z);

            float x = rect.center.x;
            float y = rect.center.y;

            if (i == 0)
            {
                // The centre offset is half the rect width plus half the quad's world width (scale
                // times sprite size), which puts the quad's inner edge on the rect edge. Example:
                // a rect of width 10 at x 0 with sprite width 1 and scale 110 gives x = 5 + 55 =
                // 60, so the quad spans 5 to 115.
                x += rect.width * 0.5f + boundarys[i].localScale.x * boundarys[i].GetComponent<SpriteRenderer>().size.x * 0.5f;
            }
            else if (i == 1)
            {
                x -= rect.width * 0.5f + boundarys[i].localScale.x * boundarys[i].GetComponent<SpriteRenderer>().size.x * 0.5f;
            }
            else if (i == 2)
            {
                y += rect.height * 0.5f + boundarys[i].localScale.y * boundarys[i].GetComponent<SpriteRenderer>().size.y * 0.5f;
            }
            else if (i == 3)
            {
                y -= rect.height * 0.5f + boundarys[i].localScale.y * boundarys[i].GetComponent<SpriteRenderer>().size.y * 0.5f;
            }

            boundarys[i].position = new Vector3(x, y, boundarys[i].position.z);
        }
    }
    public void SetRect(Rect rect, Vector2 center)
    {
        SetRect(rect);

        if (Screen.fullScreen == true)
        {
            // The spare margin is the visible world size minus the rect size. With a margin of (4,
            // 0) and center (1, 0), the camera moves 2 units left.
            Vector2 writeSize = Tool.CameraOrthographicSizeToWorldSize(camera) - rect.size;

            transform.position -= (Vector3)new Vector2(writeSize.x * center.x, writeSize.y * center.y) * 0.5f;
        }
    }
    public void SetRect(Rect rect)
    {
        Vector2 center = rect.center;
        Vector2 size = rect.size;

        // The mode is set to Frame just before the test, so the branch depends only on the
        // platform.
        ExtendedSetInfoData.GetInstance().rectShowMode = ExtendedSetInfoData.RectShowMode.Frame;

        if (Data.GamePlatform == GamePlatform.PC && ExtendedSetInfoData.GetInstance().rectShowMode == ExtendedSetInfoData.RectShowMode.Frame)
        {
            // Resolution pixels are turned into world units at 100 pixels per unit.
            Vector2 worldSize = new Vector2(rd.width * 0.01f, rd.height * 0.01f);

            // In full screen, a world width above 16 is clamped to 16 while the resolution's
            // aspect is kept. Example: 1920x1080 gives 19.2x10.8, which becomes 16x9.
            if (rd.isFull == true && worldSize.x > 16)
            {
                if (worldSize.x > worldSize.y)
                {
                    worldSize.x = 16;
                    worldSize.y = worldSize.x * ((float)rd.height / rd.width);
                }
            }

            // A landscape rect takes the full world width. If its height would then pass the world
            // height less 0.5, it is fitted to that height instead. Example: a 16x12 rect in a
            // 16x9 world gives a height of 12, which is over 8.5, so the size becomes 8.5 by
            // 11.33.
            if (size.x > size.y)
            {
                float aspect = size.y / size.x;

                size.x = worldSize.x;
                size.y = size.x * aspect;

                if (size.y > worldSize.y - 0.5f)
                {
                    aspect = size.x / size.y;

                    size.y = worldSize.y - 0.5f;
                    size.x = size.y * aspect;
                }
            }
            else if (size.y > size.x)
            {
                float aspect = size.x / size.y;

                size.y = worldSize.y;
                size.x = size.y * aspect;
            }

            // A square rect skips both branches above and keeps its own size here. The window is
            // set to the computed size at 100 pixels per unit.
            Data.SetResolution((int)(size.x * 100), (int)(size.y * 100), Screen.fullScreen);

            // The camera size comes from the original rect, not from the window size just applied.
            size = rect.size;

            float wAspect = size.x / size.y;
            camera.orthographicSize = Tool.WorldSizeToCameraOrthographicSize(wAspect, size);
        }
        else
        {
            // Off PC the screen is left alone, and the masks hide anything outside the rect.
            SetBoundary(rect);

            camera.orthographicSize = Tool.WorldSizeToCameraOrthographicSize(camera, (size + GameCamera.extraRectSize));
        }

        // The camera is centred on the rect and pushed back to z -100.
        transform.position = (Vector3)center + new Vector3(0, 0, -100);
    }
}
