using UnityEngine;

/// <summary>
/// 新的“选择放置单位”界面（编辑器控制中的引用，代码中没有对它的操作）
/// </summary>
public class UI_SelectPlaceUnit_New : MonoBehaviour
{
}
