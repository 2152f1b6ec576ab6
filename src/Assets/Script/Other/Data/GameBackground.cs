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
}
