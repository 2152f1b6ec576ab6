/*
 * Raises the orthographic size of the attached camera once at start when the visible world width
 * falls short of the design width of 5.4 units, so the full design width always fits. Narrower
 * screens get a taller view in exchange.
 */
using UnityEngine;

public class CameraAdaptation : MonoBehaviour
{
    // 设计屏幕的高度
    float devHeight = 9.6f;
    // 设计屏幕的宽度
    float devWidth = 5.4f;

    // Use this for initialization
    void Start()
    {
        // 设备屏幕的高度
        float screenHeight = Screen.height;
        Debug.Log("screenHeight = " + screenHeight);

        float devOrthographicSize = GetComponent<Camera>().orthographicSize;
        float screenAspect = Screen.width * 1.0f / Screen.height;
        float screenWidth = devOrthographicSize * 2.0f * screenAspect;
        Debug.Log("cameraWidth = " + screenWidth);

        if (screenWidth < devWidth)
        {
            // Worked example: with size 4.8 on a 1080x2340 screen, the aspect is about 0.462 and
            // the width is about 4.43, which is under 5.4, so the size becomes 5.4 / 0.923 ≈ 5.85.
            float ortSize = devWidth / (2.0f * screenAspect);
            Debug.Log("new orthographicSize = " + ortSize);

            GetComponent<Camera>().orthographicSize = ortSize;
        }

    }

    // Update is called once per frame
    void Update()
    {

    }
}
