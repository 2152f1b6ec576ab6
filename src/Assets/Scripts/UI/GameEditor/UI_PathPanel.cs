using UnityEngine;

/// <summary>
/// 路径面板（编辑器界面中的位置，代码中没有对它的操作）
/// </summary>
public class UI_PathPanel : MonoBehaviour
{
}
