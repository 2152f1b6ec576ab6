/*
 * Moves an orthographic camera to follow one or more transforms. AddTarget, RemoveTarget and
 * ClearTarget keep a list of targets, and each snaps the camera with Set(false). FixedUpdate calls
 * Set(true) every physics step. With one target, Set follows it at the initial camera size. With
 * several, it centres on the bounding box of targets that are still locked and enlarges the view
 * to fit them. It grows the size at once but shrinks it slowly after a delay. Axis locks and a
 * position offset adjust the goal. When SLG is enabled, Update asks the current level to create
 * units around the view each time the camera has moved far enough.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraLockTransform : MonoBehaviour
{
    /// <summary>
    /// Pairs a followed transform with its GameObject. activeSelfTime counts seconds the object has
    /// been inactive; Set advances it only while more than one target exists.
    /// </summary>
    public class Target
    {
        public Transform transform;
        public GameObject gameObject;

        public float activeSelfTime;

        public Vector2 position
        {
            get
            {
                return transform.position;
            }
        }
        public bool ActiveSelf
        {
            get
            {
                return gameObject.activeSelf;
            }
        }
        /// <summary>
        /// A target stays locked until it has been inactive for a full second, and it becomes
        /// locked again as soon as Set sees it active.
        /// </summary>
        public bool IsLock
        {
            get
            {
                if (activeSelfTime >= 1)
                {
                    return false;
                }
                return true;
            }
        }
    }

    /// <summary>
    /// Order matters: after removals, the last entry becomes the single-follow target.
    /// </summary>
    List<Target> list = new List<Target>();

    public Target target;

    public Vector3 posOffset = Vector3.zero;
    Vector3 targetPos;
    float z = -100;

    /// <summary>
    /// Distance from the goal position to the camera, measured before each move;
    /// GameCamera.GetCameraOffsetDis reads it.
    /// </summary>
    public float cameraOffsetDis;
    public float lerpSpeed = 0.1f;
    /// <summary>
    /// Margin added to every fitted multi-target size.
    /// </summary>
    float extraCameraSize = 2f;

    Camera camera;
    float initCameraSize;
    float cameraSize;
    /// <summary>
    /// lastCameraSize holds the size currently kept, and reduceTime_ counts seconds since the
    /// fitted size last grew. Shrinking starts only once reduceTime_ reaches reduceTime (2 s).
    /// </summary>
    float lastCameraSize;
    float reduceTime_;
    float reduceTime = 2f;

    public bool lockX;
    public float lockXPos;
    public bool lockY;
    public float lockYPos;

    bool isAllGameObjectActiveSelf;//是否全部的对象都不可见
    /// <summary>
    /// The locked-target count from the previous step, used to detect when a target joins or leaves
    /// the lock.
    /// </summary>
    int currentLockTargetCount;
    /// <summary>
    /// Multiplies the position lerp speed. It drops to 0.1 when locked targets decrease and
    /// recovers to 1 over lerpSpeedScaleTime seconds.
    /// </summary>
    float lerpSpeedScale = 1f;
    float lerpSpeedScaleTime = 5f;
    float lerpSpeedScaleTime_;

    void Awake()
    {
        camera = GetComponent<Camera>();

        if (camera)
        {
            // The size set up on the camera becomes both the single-target size and the minimum
            // size when several targets are followed.
            initCameraSize = camera.orthographicSize;
        }
    }
    Vector2 lastCurPos;
    bool useSLG;
    void Start()
    {
        // useSLG is read once, so later changes to the setting are not seen.
        useSLG = GameData.GetInstance().Gatd.useSLG;
    }
    void OnEnable()
    {
        // Enabling the component resets the zoom and snaps to the target.
        if (camera)
            camera.orthographicSize = initCameraSize;

        Set(false);
    }
    /// <summary>
    /// Only stores the size; the camera changes on the next Set call.
    /// </summary>
    public void SetInitCameraSize(float size)
    {
        this.initCameraSize = size;
    }
    public Target GetTarget(Transform target)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].transform == target)
            {
                return list[i];
            }
        }

        return null;
    }
    public void AddTarget(Transform target)
    {
        // A transform already in the list is ignored, and it does not become the current target
        // again.
        Target t = GetTarget(target);

        if (t != null)
        {
            return;
        }
        t = new Target();
        t.transform = target;
        t.gameObject = target.gameObject;

        list.Add(t);

        // The new entry becomes the current target, and the camera snaps to it.
        this.target = t;

        Set(false);
    }
    public void ClearTarget()
    {
        list.Clear();
        target = null;

        Set(false);
    }
    public void RemoveTarget(Transform target)
    {
        Target t = GetTarget(target);

        if (t != null)
        {
            list.Remove(t);

            if (list.Count > 0)
            {
                // The last remaining entry becomes the current target.
                this.target = list[list.Count - 1];
            }

            Set(false);
        }
    }
    public void Set(bool useLerp = true)
    {
        // Nothing happens until a target exists.
        if (target == null)
        {
            return;
        }
        
        for (int i = 0; i < list.Count; i++)
        {
            // Unity's overloaded equality finds destroyed objects. After RemoveAt, i-- re-checks
            // the entry that moved into this index.
            if (list[i].gameObject == null || list[i].transform == null)
            {
                list.RemoveAt(i);
                i--;

                if (list.Count > 0)
                {
                    target = list[list.Count - 1];
                }
            }
        }
        //锁定速度缩放
        if (lerpSpeedScaleTime_ > 0)
        {
            // Timers advance by fixedDeltaTime per call, including the Set(false) calls made by
            // Add, Remove and Clear.
            lerpSpeedScaleTime_ -= Time.fixedDeltaTime;

            if (lerpSpeedScaleTime_ <= 0)
            {
                lerpSpeedScale = 1;
            }
            else
            {
                // The scale rises from 0.1 toward 1 as the remaining time runs out. With 5 s total
                // and 2.5 s left, it is Lerp(1, 0.1, 0.5) = 0.55.
                lerpSpeedScale = Mathf.Lerp(1f, 0.1f, lerpSpeedScaleTime_ / lerpSpeedScaleTime);
            }
        }

        if (list.Count > 0)
        {
            if (list.Count > 1)
            {
                isAllGameObjectActiveSelf = true;

                int lockTargetCount = 0;

                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i].ActiveSelf == false)
                    {
                        list[i].activeSelfTime += Time.fixedDeltaTime;
                    }
                    else
                    {
                        list[i].activeSelfTime = 0;
                    }
                }

                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i].IsLock)
                    {
                        isAllGameObjectActiveSelf = false;
                        lockTargetCount++;
                    }
                }
                if (lockTargetCount != currentLockTargetCount)
                {
                    // Losing a locked target starts the slow ramp. Gaining one resets speed to
                    // full at once.
                    if (currentLockTargetCount > lockTargetCount)
                    {
                        lerpSpeedScale = 0.1f;
                        lerpSpeedScaleTime_ = lerpSpeedScaleTime;
                    }
                    else
                    {
                        lerpSpeedScale = 1;
                        lerpSpeedScaleTime_ = 0;
                    }

                    currentLockTargetCount = lockTargetCount;
                }
                
                // With no locked target, the camera holds its position and size.
                if (isAllGameObjectActiveSelf) return;

                // These seeds are replaced by the first locked target through `first`. At least
                // one locked target exists here because of the return above.
                Vector2 max = list[0].position;
                Vector2 min = list[0].position;

                bool first = true;

                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i].IsLock == false)
                    {
                        continue;
                    }

                    if (first)
                    {
                        max = list[i].position;
                        min = list[i].position;

                        first = false;
                    }
                    else
                    {
                        max.x = list[i].position.x > max.x ? list[i].position.x : max.x;
                        max.y = list[i].position.y > max.y ? list[i].position.y : max.y;

                        min.x = list[i].position.x < min.x ? list[i].position.x : min.x;
                        min.y = list[i].position.y < min.y ? list[i].position.y : min.y;
                    }
                }

                // The goal is the centre of the locked targets' bounding box. Targets at (0,0) and
                // (10,4) give (5,2).
                targetPos.x = (max.x + min.x) * 0.5f;
                targetPos.y = (max.y + min.y) * 0.5f;
                targetPos.z = z;

                targetPos += posOffset;

                // The box is padded by initCameraSize on each axis. With initCameraSize 5, the box
                // above becomes (15, 9).
                Vector2 maxMinOffset = new Vector2(max.x - min.x, max.y - min.y) + new Vector2(initCameraSize, initCameraSize);

                cameraSize = Tool.WorldSizeToCameraOrthographicSize(camera, maxMinOffset) + extraCameraSize;

                // A larger fit is taken at once. A smaller one is held off until 2 s have passed,
                // then the size moves toward it by 0.02 per call. Example: held 8, fitted 6, gives
                // 7.98, 7.96 and so on after the delay. reduceTime_ keeps counting during the
                // shrink, so the shrink continues every step.
                if (cameraSize > lastCameraSize)
                {
                    lastCameraSize = cameraSize;
                    reduceTime_ = 0;
                }
                else
                {
                    reduceTime_ += Time.fixedDeltaTime;

                    if (reduceTime_ >= reduceTime)
                    {
                        cameraSize = Mathf.MoveTowards(lastCameraSize, cameraSize, 0.02f);
                        lastCameraSize = cameraSize;
                    }
                    else
                    {
                        cameraSize = lastCameraSize;
                    }
                }

                // The view is never smaller than the initial size.
                if (cameraSize < initCameraSize)
                {
                    cameraSize = initCameraSize;
                }

                if (useLerp)
                {
                    // The zoom eases by lerpSpeed alone; lerpSpeedScale applies only to position.
                    camera.orthographicSize = Mathf.Lerp(camera.orthographicSize, cameraSize, lerpSpeed);
                }
                else
                {
                    camera.orthographicSize = cameraSize;
                }
            }
            else
            {
                // One target: follow it directly, with the size reset at once.
                targetPos = new Vector3(target.position.x, target.position.y, z) + posOffset;

                camera.orthographicSize = initCameraSize;
            }


            // Axis locks override the computed goal in both branches.
            if (lockX)
            {
                targetPos.x = lockXPos;
            }
            if (lockY)
            {
                targetPos.y = lockYPos;
            }

            cameraOffsetDis = Vector2.Distance(targetPos, transform.position);

            if (useLerp)
            {
                // Lerp clamps t to 0..1, so a product of 1 or more snaps straight to the goal.
                // With 0.1 times 0.1, the camera covers 1% of the gap per step.
                transform.position = Vector3.Lerp(transform.position, targetPos, lerpSpeed * lerpSpeedScale);
            }
            else
            {
                transform.position = targetPos;
            }
        }
    }
    void FixedUpdate()
    {
        Set(true);
    }
    Rect cur = new Rect();
    void Update()
    {
        if (useSLG)
        {
            Vector2 size = Tool.CameraOrthographicSizeToWorldSize(camera);

            // A zero last position means no request has been made yet. After that, a new request
            // is made only once the camera has moved 3 or more units since the last one.
            if (lastCurPos == default(Vector2) || Vector2.Distance(transform.position, lastCurPos) >= 3)
            {
                cur.center = Vector2.zero;
                cur.size = Vector2.zero;
                // The request rect is the visible area plus 5 units on every side. A 17.8x10 view
                // at the origin gives min (-13.9,-10) and max (13.9,10).
                cur.min = (Vector2)transform.position - (size * 0.5f) - new Vector2(5, 5);
                cur.max = (Vector2)transform.position + (size * 0.5f) + new Vector2(5, 5);

                LevelManager.CurrentLevel.CreateUnit_Rect(cur);

                lastCurPos = transform.position;
            }
        }
    }
}
