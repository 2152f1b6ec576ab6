using UnityEngine;

/// <summary>
/// Category文件夹
/// </summary>
public class Category : MonoBehaviour {

}
