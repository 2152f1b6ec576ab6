using UnityEngine;
/// <summary>
/// 跟随移动
/// </summary>
public class SK_FollowMove : Skill {
}
