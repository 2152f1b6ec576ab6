using UnityEngine;

// 游戏搜索面板(游戏展示面板的搜索区域)
public class UI_GameSearchPanel : MonoBehaviour
{
}
