/*
 * On init, writes us's color back with alpha set to zero, if us is present.
 */
using UnityEngine;

/// <summary>
/// 隐藏
/// </summary>
[Info(Name = "隐藏")]
public class SK_Hide : Skill
{
    protected override void OnInit()
    {
        base.OnInit();
		if (us) {
			Color color = us.GetColor ();
			color.a = 0f;
			us.SetColor (color);
		}
    }
}
