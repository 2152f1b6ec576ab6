/*
 * Defines SkillInfoAttribute and the Skill base component. SetUnit binds a skill to a unit, caches
 * the unit's components, subscribes its handlers and runs Init. Handlers come in two sets. The
 * internal set covers update, collision, axis and death/revive events and follows
 * OnEnable/OnDisable and SetEnabled. The permanent set covers the _IC updates and Game callbacks;
 * it is added at Start and removed in OnDestroy. Collision relays filter units by target type
 * before calling the virtual hooks.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Settable metadata used as [SkillInfo(...)] on skill classes: display name, pointer flag, affect
/// target type and target type.
/// </summary>
public class SkillInfoAttribute : System.Attribute
{
	private string name;  // 技能名字
	private bool usePointer;  // 是否使用指针图标
	private string affectTargetType;  // 影响目标类型
	private SkillData.TargetType targetType;

	public string Name { get { return name; } set { name = value; } }
	public bool UsePointer { get { return usePointer; } set { usePointer = value; } }
	public string AffectTargetType { get { return affectTargetType; } set { affectTargetType = value; } }
	public SkillData.TargetType TargetType { get { return targetType; } set { targetType = value; } }
}



[FunctionClassInfo(Name = "技能")]
public class Skill : MonoBehaviour
{
	bool isReLoadSkill = false;  // 是否是重载技能(防止EC调用函数关闭ec的时候同时关闭该技能)
	public bool IsReLoadSkill { get { return isReLoadSkill; } set { isReLoadSkill = value; } }

	/// <summary>
	/// Hides MonoBehaviour.transform; SetUnit_Base points it at the unit's transform, so subclass
	/// code using transform acts on the unit.
	/// </summary>
	public Transform transform;
	public Rigidbody2D r2d;
	public UnitCollider uc;
	public Collider2D c2d;
	public UnitSprite us;
	public Unit unit;
	public PhysicsUnit pu;
	public CharacterUnit cu;
	public SkillData sd;
	public static ItemData relatedItemData;  // 寄存
	/// <summary>
	/// Target type that the collision relays pass to TargetDetection; it is protected so subclasses
	/// can set it.
	/// </summary>
	protected string collisionUnitTargetType;
	/// <summary>
	/// Copied from SkillData in SetSkillData; it is the default filter for TargetDetection(Unit).
	/// </summary>
	[Info(Name = "影响目标类型")] public string ATT;

	// 支持技能
	List<ControlKey> controlKeyList;



	//--------------
	// 获得技能
	public static Skill GetSkill(Unit unit, SkillData sk)
	{
		if(unit == null || sk == null) return null;
		return unit.TGetSkill(sk);
	}

	public string GetSkillKey(string key = null)
	{
		// For example, type SK_Win with instance id 42 gives "SK_Win_42", and with key "a" gives
		// "SK_Win_42_a". The key is unique per component instance.
		if(key == null) return GetType().Name + "_" + GetInstanceID();
		return GetType().Name + "_" + GetInstanceID() + "_" + key;
	}


	/// <summary>
	/// Static, so it is shared by every skill; Run sets it to true.
	/// </summary>
	[FunctionInfo(Name = "技能使用成功")] public static bool isRunSuccess;  // 寄存
	[FunctionInfo(Name = "运行技能", Text = "运行·的·技能", Explain = "这个函数还处于初级阶段，目前可以用来激活按钮")]
	public static void RunSkill(Unit unit, SkillData sk)
	{
		Skill s = GetSkill(unit, sk);
		if(s != null) s.Run();
	}

	[FunctionInfo(Name = "设置技能激活状态", Text = "设置·的·技能的激活状态为·")]
	public static void SetSkillEnable(Unit unit, SkillData sk, bool be)
	{
		Skill s = GetSkill(unit, sk);
		if(s != null) s.SetEnabled(be);
	}

	[FunctionInfo(Name = "技能激活状态", Text = "·的·技能的激活状态", Type = "R")]
	public static bool GetSkillEnable(Unit unit, SkillData sk)
	{
		Skill s = GetSkill(unit, sk);
		if(s != null) return s.GetEnabled();
		else return false;
	}

	public Level level
	{
		get
		{
			if(unit == null) return null;
			return unit.Level;
		}
	}
	public Player player
	{
		get
		{
			if(unit == null) return null;
			return unit.GetPlayer();
		}
	}

	//--------------
	// 创建
	public static Skill Create(SkillData sd)
	{
		Skill s = new Skill();
		s.SetSkillData(sd);
		return s;
	}

	public void SetSkillData(SkillData sd)
	{
		this.sd = sd;
		// sd must not be null, because its affectTargetType is read here.
		ATT = sd.affectTargetType;
	}

	public string CollisionUnitTargetType { get { return collisionUnitTargetType; } }

	//--------------
	// 目标检查
	public bool TargetDetection(Unit unit)
	{
		return TargetDetection(unit, ATT);
	}

	// 控制技能
	public void AddControlKey(ControlKey ck)
	{
		// The list is created lazily. Duplicates are allowed, and Remove drops one occurrence.
		if(controlKeyList == null) controlKeyList = new List<ControlKey>();
		controlKeyList.Add(ck);
	}

	public void RemoveControlKey(ControlKey ck)
	{
		if(controlKeyList == null) return;
		controlKeyList.Remove(ck);
	}

	public bool ControlKeyDetection(ControlKey ck)
	{
		if(controlKeyList == null) return false;

		for(int i = 0; i < controlKeyList.Count; i++)
		{
			if(controlKeyList[i] == ck) return true;
		}

		return false;
	}

	// 目标检查
	public bool TargetDetection(Unit unit, string affectTargetType)
	{
		// Returns false for a null unit, and also whenever no SkillData was set, whatever the
		// unit's type.
		if(unit == null) return false;

		if(sd != null)
		{
			return TargetTypeManager.Detection(unit.UD.targetType, affectTargetType);
		}

		return false;
	}

	public bool TargetDetection_X(Unit unit)
	{
		if(unit == null) return false;

		if(sd != null)
		{
			string targetType = "";
			if(targetType.IndexOf(SkillData.TargetType.NonPlayerUnit.ToString()) >= 0)
			{
				if(unit.IsPlayerUnit) return false;
			}
			else if(targetType.IndexOf(SkillData.TargetType.PlayerUnit.ToString()) >= 0)
			{
				if(!unit.IsPlayerUnit) return false;
			}


			if(targetType.IndexOf(SkillData.TargetType.Entity.ToString()) >= 0)
			{
				if(unit.uc && unit.uc.c2d && unit.uc.c2d.isTrigger) return false;
			}
		}

		return true;
	}

	//--------------

	private void Awake()
	{
		// A component without a bound unit starts disabled; Init re-enables it after SetUnit.
		if(unit == null)
		{
			enabled = false;
		}
	}

	/// <summary>
	/// Guards AddInternalEvent and RemoveInternalEvent, which OnEnable, OnDisable, SetEnabled and
	/// SetUnit all call, so handlers are never subscribed twice.
	/// </summary>
	bool isAddInternalEventEnd = false;
	private void OnEnable()
	{
		AddInternalEvent();
	}
	private void OnDisable()
	{
		RemoveInternalEvent();
	}


	/// <summary>
	/// OnInit runs before enabled is set, so subclasses can configure components before OnEnable
	/// subscribes events.
	/// </summary>
	public void Init()
	{
		OnInit();
		enabled = true;
	}

	public void Start()
	{
		AddInternalEvent_Permanent();
		SetControlKey();
		OnStart();
		// OnStart_ is scheduled through Timer with zero delay only when a subclass declares its
		// own override. The base method is declared on Skill and is skipped.
		System.Reflection.MethodInfo mi = GetType().GetMethod("OnStart_", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
		if(mi != null && mi.DeclaringType != typeof(Skill))
		{
			Timer.Create(OnStart_, 0);
		}
	}

	private void OnDestroy()
	{
		RemoveInternalEvent_Permanent();
		OnSkillDestroy();
	}

	/// <summary>
	/// cu and pu are only assigned, never cleared, when the unit is of that type.
	/// </summary>
	public void SetUnit_Base(Unit unit)
	{
		transform = unit.transform;
		if(unit as CharacterUnit) cu = (CharacterUnit)unit;
		if(unit as PhysicsUnit) pu = (PhysicsUnit)unit;
		r2d = unit.GetComponent<Rigidbody2D>();
		uc = unit.uc;
		if(uc)
		{
			c2d = uc.c2d;
		}
		us = unit.us;
		this.unit = unit;
		// A paused unit leaves the skill disabled from the start.
		SetEnabled(!unit.IsPause());
	}

	// 激活和禁用技能
	bool enabled_ = true;
	public bool canSetEnabled = true;
	/// <summary>
	/// enabled_ is separate from MonoBehaviour.enabled. Hooks and subscriptions change only on a
	/// real transition, and canSetEnabled false ignores the call.
	/// </summary>
	public void SetEnabled(bool be)
	{
		if(!canSetEnabled) return;

		if(enabled_ != be)
		{
			if(!be)
			{
				RemoveInternalEvent();
				OnSKDisable();
			}
			else
			{
				AddInternalEvent();
				OnSKEnable();
			}
		}
		enabled_ = be;
	}

	[FunctionInfo(Name = "技能激活状态", Text = "·的激活状态")]
	public bool GetEnabled()
	{
		return enabled_;
	}

	private void AddInternalEvent()
	{
		if(isAddInternalEventEnd) return;
		// When the game object is inactive, the flag stays false so a later call can subscribe.
		if(!gameObject.activeSelf) return;  // 只要没有激活，下面的代码都不能执行

		if(unit != null)
		{
			isAddInternalEventEnd = true;

			AddEvent();

			// Collision events exist only when the unit has a UnitCollider.
			if(unit.uc)
			{
				unit.uc.E_OnEnter_Unit += OnEnter_UnitD;
				unit.uc.E_OnStay_Unit += OnStay_UnitD;
				unit.uc.E_OnExit_Unit += OnExit_UnitD;
				unit.uc.E_OnEnter_CollisionInfo += OnEnter_CollisionInfoD;
				unit.uc.E_OnStay_CollisionInfo += OnStay_CollisionInfoD;
				unit.uc.E_OnExit_CollisionInfo += OnExit_CollisionInfoD;
			}
			unit.E_AxisMotion += AxisMotion;
			unit.E_AxisMotion_IgnoreCondition += AxisMotion_IgnoreCondition;
			unit.E_LateUpdate += OnLateUpdate;
			unit.E_Update += OnUpdate;
			unit.E_FixedUpdate += OnFixedUpdate;
			unit.E_LateFixedUpdate += OnLateFixedUpdate;

			// 角色技能
			unit.AddUnitEventCallback(UnitEvent.Death, this.OnDeath);
			unit.AddUnitEventCallback(UnitEvent.Revive, this.OnRevive);
		}
	}

	private void RemoveInternalEvent()
	{
		if(!isAddInternalEventEnd) return;

		if(unit != null)
		{
			isAddInternalEventEnd = false;

			RemoveEvent();

			if(unit.uc)
			{
				unit.uc.E_OnEnter_Unit -= OnEnter_UnitD;
				unit.uc.E_OnStay_Unit -= OnStay_UnitD;
				unit.uc.E_OnExit_Unit -= OnExit_UnitD;
				unit.uc.E_OnEnter_CollisionInfo -= OnEnter_CollisionInfoD;
				unit.uc.E_OnStay_CollisionInfo -= OnStay_CollisionInfoD;
				unit.uc.E_OnExit_CollisionInfo -= OnExit_CollisionInfoD;
			}
			unit.E_AxisMotion -= AxisMotion;
			unit.E_AxisMotion_IgnoreCondition -= AxisMotion_IgnoreCondition;
			unit.E_LateUpdate -= OnLateUpdate;
			unit.E_Update -= OnUpdate;
			unit.E_FixedUpdate -= OnFixedUpdate;
			unit.E_LateFixedUpdate -= OnLateFixedUpdate;

			// 角色技能
			unit.RemoveUnitEventCallback(UnitEvent.Death, this.OnDeath);
			unit.RemoveUnitEventCallback(UnitEvent.Revive, this.OnRevive);
		}
	}

	/// <summary>
	/// Two flags track the unit-level and Game-level parts separately, so a later call can finish
	/// whichever part is still missing.
	/// </summary>
	bool isAddInternalEventEnd_Permanent = false; // 永久添加的内部事件
	bool isAddInternalEventEnd_Permanent_Static = false;
	private void AddInternalEvent_Permanent()
	{
		if(isAddInternalEventEnd_Permanent && isAddInternalEventEnd_Permanent_Static) return;

		if(!gameObject.activeSelf) return;  // 只要没有激活，下面的代码都不能执行

		if(!isAddInternalEventEnd_Permanent && unit != null)
		{
			isAddInternalEventEnd_Permanent = true;
			unit.E_Update += OnUpdate_IC;
			unit.E_LateUpdate += OnLateUpdate_IC;
			unit.E_FixedUpdate += OnFixedUpdate_IC;
			unit.E_LateFixedUpdate += OnLateFixedUpdate_IC;
		}

		if(!isAddInternalEventEnd_Permanent_Static)
		{
			isAddInternalEventEnd_Permanent_Static = true;

			if(Game.GetInstance() != null)
			{
				Game.AddPlayerReviveSKCallback(this);
				Game.AddAllPlayerDeathSKCallback(this);
			}
		}
	}

	private void RemoveInternalEvent_Permanent()
	{
		if(!isAddInternalEventEnd_Permanent && !isAddInternalEventEnd_Permanent_Static) return;

		if(isAddInternalEventEnd_Permanent && unit != null)
		{
			isAddInternalEventEnd_Permanent = false;
			unit.E_Update -= OnUpdate_IC;
			unit.E_LateUpdate -= OnLateUpdate_IC;
			unit.E_FixedUpdate -= OnFixedUpdate_IC;
			unit.E_LateFixedUpdate -= OnLateFixedUpdate_IC;
		}

		if(isAddInternalEventEnd_Permanent_Static)
		{
			isAddInternalEventEnd_Permanent_Static = false;

			if(Game.GetInstance() != null)
			{
				Game.RemovePlayerReviveSKCallback(this);
				Game.RemoveAllPlayerDeathSKCallback(this);
			}
		}
	}


	// 添加技能的时候会调用这个函数
	public void SetUnit(Unit unit)
	{
		// The old unit's handlers are removed first, since the unsubscription uses the unit field
		// before it is replaced.
		RemoveInternalEvent();
		RemoveInternalEvent_Permanent();

		// Binding to null destroys the skill component.
		if(unit == null)
		{
			Destroy(this);
			return;
		}

		// SetUnit_Base must run before subscribing, because the subscriptions read this.unit and
		// unit.uc.
		SetUnit_Base(unit);
		AddInternalEvent();
		AddInternalEvent_Permanent();

		Init();
	}


	// 设置控制
	protected virtual void SetControlKey()
	{

	}

	// 添加事件
	protected virtual void AddEvent()
	{

	}

	// 移除事件
	protected virtual void RemoveEvent()
	{

	}


	// 初始化的时候调用
	protected virtual void OnInit()
	{
	}

	// 技能开始
	protected virtual void OnStart()
	{
	}

	// 技能开始，激活永久事件之后
	protected virtual void OnStart_()
	{
	}

	// 技能被移除的时候调用
	protected virtual void OnSkillDestroy()
	{
	}


	// 按键开始
	public virtual void KeyInputStart()
	{
	}

	// 按键开始
	public virtual void KeyInputStart_IgnoreCondition()
	{
	}


	// 按键持续
	public virtual void KeyInput()
	{
	}

	// 按键持续
	public virtual void KeyInput_IgnoreCondition()
	{
	}


	// 按键结束
	public virtual void KeyInputEnd()
	{
	}

	// 按键结束
	public virtual void KeyInputEnd_IgnoreCondition()
	{
	}


	// 检测到轴向变化
	public virtual void AxisMotion(Vector2 axis)
	{
	}

	// 检测到轴向变化
	public virtual void AxisMotion_IgnoreCondition(Vector2 axis)
	{
	}

	// 运行技能
	public void Run()
	{
		// The shared flag is set before OnRun runs.
		isRunSuccess = true;
		OnRun();
	}

	public virtual void OnRun()
	{
	}


	// 碰撞调用
	public virtual void OnEnter_UnitD(Unit targetUnit)
	{
		// These D-suffixed handlers are the ones subscribed to UnitCollider; they forward only
		// units matching CollisionUnitTargetType to the plain hooks.
		if(TargetDetection(targetUnit, CollisionUnitTargetType)) OnEnter_Unit(targetUnit);
	}

	public virtual void OnStay_UnitD(Unit targetUnit)
	{
		if(TargetDetection(targetUnit, CollisionUnitTargetType)) OnStay_Unit(targetUnit);
	}

	public virtual void OnExit_UnitD(Unit targetUnit)
	{
		if(TargetDetection(targetUnit, CollisionUnitTargetType)) OnExit_Unit(targetUnit);
	}
	/// <summary>
	/// CollisionInfo relays filter on ci.unit in the same way.
	/// </summary>
	public virtual void OnEnter_CollisionInfoD(UnitCollider.CollisionInfo ci)
	{
		if(TargetDetection(ci.unit, CollisionUnitTargetType)) OnEnter_CollisionInfo(ci);
	}

	public virtual void OnStay_CollisionInfoD(UnitCollider.CollisionInfo ci)
	{
		if(TargetDetection(ci.unit, CollisionUnitTargetType)) OnStay_CollisionInfo(ci);
	}

	public virtual void OnExit_CollisionInfoD(UnitCollider.CollisionInfo ci)
	{
		if(TargetDetection(ci.unit, CollisionUnitTargetType)) OnExit_CollisionInfo(ci);
	}


	// 碰撞调用
	public virtual void OnEnter_Unit(Unit targetUnit)
	{
	}

	public virtual void OnStay_Unit(Unit targetUnit)
	{
	}

	public virtual void OnExit_Unit(Unit targetUnit)
	{
	}

	public virtual void OnEnter_CollisionInfo(UnitCollider.CollisionInfo ci)
	{
	}

	public virtual void OnStay_CollisionInfo(UnitCollider.CollisionInfo ci)
	{
	}

	public virtual void OnExit_CollisionInfo(UnitCollider.CollisionInfo ci)
	{
	}


	// 游戏循环事件
	public virtual void OnUpdate()
	{
	}

	/// <summary>
	/// These update hooks are driven by the unit's events, not by Unity messages, and fire only
	/// while the internal set is subscribed.
	/// </summary>
	public virtual void OnLateUpdate()
	{
	}

	public virtual void OnFixedUpdate()
	{
	}

	public virtual void OnLateFixedUpdate()
	{
	}


	//--
	// ic
	public virtual void OnUpdate_IC()
	{
	}

	/// <summary>
	/// The _IC hooks come from the permanent set, so they keep running after SetEnabled(false)
	/// until the component is destroyed.
	/// </summary>
	public virtual void OnLateUpdate_IC()
	{
	}

	public virtual void OnFixedUpdate_IC()
	{
	}

	public virtual void OnLateFixedUpdate_IC()
	{
	}


	//--
	// 游戏事件

	/// <summary>
	/// 返回到主界面的时候调用(包括按ESC返回主界面或者胜利之后)
	/// </summary>
	public virtual void OnReGame()
	{

	}

	/// <summary>
	/// Called only on a real SetEnabled transition, after events are added or removed.
	/// </summary>
	public virtual void OnSKEnable()
	{

	}

	public virtual void OnSKDisable()
	{

	}

	/// <summary>
	/// Called through the unit's Revive and Death callbacks while the internal set is subscribed.
	/// </summary>
	public virtual void OnRevive()
	{

	}

	public virtual void OnDeath()
	{

	}

	/// <summary>
	/// This skill is registered in Game's player-revive and all-player-death callback lists by
	/// AddInternalEvent_Permanent.
	/// </summary>
	public virtual void OnAllPlayerDeath()
	{

	}


	// 交互
	public virtual void OnUnitInteraction(Unit target)
	{

	}
}
