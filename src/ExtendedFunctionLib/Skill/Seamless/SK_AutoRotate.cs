using UnityEngine;

[Info(Name = "自动旋转")]
public class SK_AutoRotate : Skill
{
    [Info(Name = "指定时间旋转")]
    public float rotateTime;
    private float rotateTime_;
    [Info(Name = "旋转速度")]
    public float rotateSpeed = 120;
    [Info(Name = "子节点旋转")]
    public bool nodeRotation = true;

    private Unit[] units;

    public override void OnFixedUpdate()
    {
        if(rotateTime > 0)
        {
            rotateTime_ += Time.fixedDeltaTime;
            if(rotateTime_ > rotateTime)
            {
                rotateTime_ = 0;
                Rotate(rotateSpeed);
            }
        }
        else
        {
            Rotate(rotateSpeed * Time.fixedDeltaTime);
        }
    }

    private void Rotate(float rotateSpeed)
    {
        unit.SetRotateOffset(rotateSpeed);

        if (nodeRotation == false)
        {
            units = GetComponentsInChildren<Unit>();

            for (int i = 0; i < units.Length; i++)
            {
                if(units[i] == unit)
                {
                    continue;
                }

                units[i].SetRotateOffset(-rotateSpeed);
            }
        }
    }
}
