/*
 * On enable and every LateUpdate, moves the camera to the current level's center and sizes its
 * orthographic view to the level size. It does nothing while there is no level or level data.
 */
using UnityEngine;

/// <summary>
/// 摄像机锁定关卡：摄像机对准当前关卡的中心，显示范围为整个关卡
/// </summary>
public class CameraLockLevel : MonoBehaviour
{
    Camera camera;

    void Awake()
    {
        camera = GetComponent<Camera>();
    }

    void OnEnable()
    {
        Set();
    }

    void LateUpdate()
    {
        Set();
    }

    void Set()
    {
        Level level = LevelManager.CurrentLevel;
        if (level == null || level.ld == null)
        {
            return;
        }
        transform.position = (Vector3)level.GetCenter() + new Vector3(0, 0, -100);
        if (camera)
        {
            camera.orthographicSize = Tool.WorldSizeToCameraOrthographicSize(camera, level.GetSize());
        }
    }
}
