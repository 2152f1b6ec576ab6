/*
 * Points the unit at angle once in OnInit, then moves it along its local up axis: each fixed step
 * it sets r2d's velocity when r2d exists, and otherwise translates by speed times the fixed delta.
 */
using UnityEngine;

[SkillInfo(Name = "直线移动")]
public class SK_LineMove : Skill
{
    [Info(Name = "移动角度")]
    public float angle;
    [Info(Name = "移动速度")]
    public float speed;

    protected override void OnInit()
    {
        unit.transform.eulerAngles = new Vector3(0, 0, angle);
    }

    public override void OnFixedUpdate_IC()
    {
        if (r2d)
        {
            r2d.velocity = (Vector2)(unit.transform.up * speed);
        }
        else
        {
            unit.transform.Translate(new Vector3(0, speed, 0) * Time.fixedDeltaTime);
        }
    }
}
