/*
 * Every createTime seconds, a unit of the configured type is created at this object's position,
 * until maxCreateNumber units have been made. A maxCreateNumber of 0 or less means no limit.
 */
using UnityEngine;

/// <summary>
/// 创建单位
/// </summary>
public class SK_CreateUnit : Skill
{
	/// <summary>
	/// 单位类型
	/// </summary>
	[Info(Name="单位类型",SetType=typeof(UnitData))]
	public string unitType;
	
	/// <summary>
	/// 创建时间
	/// </summary>
	[Info(Name="创建时间")]
	public float createTime;
	private float createTime_;

	/// <summary>
	/// 初始创建
	/// </summary>
	[Info(Name="初始创建")]
	public bool initCreate = true;

	/// <summary>
	/// 最大创建数量
	/// </summary>
	[Info(Name = "最大创建数量")]
	public int maxCreateNumber = 0;
	/// <summary>
	/// 当前创建总量
	/// </summary>
	private int createNumber = 0;

	/// <summary>
	/// 单位数据
	/// </summary>
	UnitData ud;

	protected override void OnInit ()
	{
        // If initCreate is true, createTime_ stays 0 and the first unit appears on the first
        // update; otherwise the first one waits a full createTime.
        if (!initCreate)
        {
			createTime_ = createTime;
		}
		ud = GameData.GetInstance ().uda.GetUnitData (unitType);
	}

	public override void OnUpdate ()
	{
        base.OnUpdate();
        // Example: with createTime 3, maxCreateNumber 2 and initCreate true, units appear at about
        // 0 s and 3 s, and then spawning stops.
        if ((maxCreateNumber > 0 && createNumber < maxCreateNumber) || maxCreateNumber <= 0)
        {
            createTime_ -= Time.deltaTime;
            if (createTime_ <= 0f)
            {
                Unit.Create(ud, transform.position);
                // With createTime 0, the timer is 0 on every update, so one unit is created per
                // frame until the limit is reached.
                createTime_ = createTime;
                createNumber++;
            }
        }
	}
}
