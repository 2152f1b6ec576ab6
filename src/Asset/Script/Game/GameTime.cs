/*
 * Keeps a running clock that advances while not paused and, about ten times a second, writes its
 * whole seconds into an optional resource.
 */
using UnityEngine;
/**
 * 游戏时间类
 */
public class GameTime : MonoBehaviour
{
    public GameResourceData timeGRD;//表示时间的资源数据 
    private float time;//当前时间
    public bool isPause;
    private float timeUpdateTime;
    public float GetTime()
    {
        return time;
    }

    public void SetTime(float time)
    {
        this.time = time;
        UpdateTime();
    }

    private void UpdateTime()
    {
        if (timeGRD != null)
            GameResourceManager.SetResource(timeGRD, (int)time);
    }
	//更新时间
	void Update ()
    {
        if (!isPause)
            time += Time.deltaTime;

        timeUpdateTime += Time.deltaTime;
        if (timeUpdateTime >= 0.1f)
        {
            UpdateTime();
            timeUpdateTime = 0;
        }
	}
}
