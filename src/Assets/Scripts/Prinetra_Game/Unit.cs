/*
 * Builds and runs placed props and characters. Create makes a unit from UnitData: it ensures a
 * Sprite child with UnitSprite and UnitCollider, adds the Unit subclass chosen by unitType, and
 * registers the unit with UnitManager. A created unit routes its player's key and axis input to
 * its skill components. It also keeps a list of states, such as Pause and Death, that gate those
 * skills, and it raises per-unit trigger events with the static triggerUnit set to itself.
 * UnitManager drives its fixed-step update, which also runs the scripted movement at the end. The
 * remaining methods cover death, archive data, position, pivot, size, sprite and animation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 单位：关卡中放置的物体与角色。根物体上挂Unit，子物体"Sprite"上挂SpriteRenderer、UnitSprite、碰撞器、UnitCollider(和UnitAnimation)
/// </summary>
[FunctionClassInfo(Name = "单位")]
public class Unit : MonoBehaviour
{
    #region 静态
    /// <summary>
    /// These fields are shared by all units for triggers; RunUnitEvnet sets triggerUnit and
    /// restores it afterwards, while OnUnitInteraction sets targetUnit and leaves it set.
    /// </summary>
    [FunctionInfo(Name = "触发单位")]
    public static Unit triggerUnit;
    [FunctionInfo(Name = "当前单位")]
    public static Unit thisUnit;
    [FunctionInfo(Name = "目标单位")]
    public static Unit targetUnit;
    /// <summary>
    /// 最后输入的控制按键
    /// </summary>
    public static ControlKey lastInputControlKey;

    public delegate void D_Axis(Vector2 axis);

    /// <summary>
    /// 死亡后的处理方式
    /// </summary>
    public enum DeathMode
    {
        [Info(Name = "无")]
        None,
        [Info(Name = "隐藏")]
        Hide,
        [Info(Name = "删除")]
        Delete,
    }

    /// <summary>
    /// 创建参数
    /// </summary>
    public class CreateParameter
    {
        /// <summary>
        /// With the defaults, a unit gets copied data and its skills; leaving pud null on a
        /// non-player unit marks the unit as created during play through isTriggerCreator.
        /// </summary>
        public bool isPlayerUnit;
        public Level Level;
        public bool copyUnitData = true;
        public bool createSkill = true;
        public PlaceUnitData pud;
    }

    /// <summary>
    /// 注册到所有单位的单位事件(触发器)
    /// </summary>
    public class RegisteredUnitEventInfo
    {
        public TriggerData td;
        public UnitEvent ue;
    }
    #endregion

    #region 组件与数据
    public UnitSprite us;
    public UnitCollider uc;
    public UnitAnimation ua;
    public PhysicsUnit pu;
    public CharacterUnit cu;

    /// <summary>
    /// Holds the data used by this instance. Create adds target types to it, so with copyUnitData
    /// off, those additions land on the UnitData object that was passed in.
    /// </summary>
    protected UnitData ud;
    public PlaceUnitData pud;
    public string ID;

    protected Player player;
    Level level;
    bool isPlayerUnit;
    Unit assUnit;

    public DeathMode dm = DeathMode.Hide;
    /// <summary>
    /// Delay before DeathVanish; at the default of 0, the hide or delete is scheduled with no
    /// delay.
    /// </summary>
    float deathVanishTime;
    /// <summary>
    /// 无敌(不会受伤与死亡)
    /// </summary>
    public bool isInvincible;
    /// <summary>
    /// 重生时执行的杀死(不关闭物理)
    /// </summary>
    public bool isReviveKill;
    /// <summary>
    /// 关卡重置时创建的单位
    /// </summary>
    public bool isReCreateUnit;
    /// <summary>
    /// 由技能或函数在游戏中创建的单位(关卡重置时删除)
    /// </summary>
    public bool isTriggerCreator;
    /// <summary>
    /// 锁定按键输入的技能(只有它接收按键)
    /// </summary>
    public Skill lockKeySkill;

    /// <summary>
    /// Skills are kept in the order they were added; the input and interaction handlers loop over a
    /// snapshot, so skills can be added or removed during a callback.
    /// </summary>
    protected List<Skill> skillList = new List<Skill>();
    List<UnitState> stateList = new List<UnitState>();
    /// <summary>
    /// Holds one multicast delegate per unit event; a key whose callbacks have all been removed
    /// holds null.
    /// </summary>
    Dictionary<UnitEvent, Data.D_Void> unitEventDic = new Dictionary<UnitEvent, Data.D_Void>();

    /// <summary>
    /// Ordinary axis listeners get input only when CanUseSkill allows it and axis control is open;
    /// the _IgnoreCondition event gets every axis update.
    /// </summary>
    public event D_Axis E_AxisMotion;
    public event D_Axis E_AxisMotion_IgnoreCondition;
    public event Data.D_Void E_Update;
    public event Data.D_Void E_LateUpdate;
    public event Data.D_Void E_FixedUpdate;
    public event Data.D_Void E_LateFixedUpdate;

    public UnitData UD
    {
        get { return ud; }
    }

    public UnitData GetUnitData()
    {
        return ud;
    }

    public Level Level
    {
        get { return level; }
    }

    public bool IsPlayerUnit
    {
        get { return isPlayerUnit; }
    }

    public Vector2 Pos2D
    {
        get { return transform.position; }
    }

    public VarData pointer
    {
        get { return pud != null ? pud.pointer : null; }
    }

    /// <summary>
    /// 指向的对象(单位)
    /// </summary>
    public object Pointer
    {
        get { return pointer != null ? pointer.Get(typeof(Unit)) : null; }
    }
    #endregion

    #region 创建
    /// <summary>
    /// Searches upward, so it also works when given the Sprite child that carries the collider.
    /// </summary>
    public static Unit Get(GameObject obj)
    {
        return obj.GetComponentInParent<Unit>();
    }

    [FunctionInfo(Name = "玩家单位", Type = "R")]
    public static Unit GetPlayerUnit()
    {
        Player p = Player.GetLocalPlayer();
        if (p == null)
        {
            return null;
        }
        // Returns null when there is no local player or when its group holds no live unit.
        return p.uc.GetUnit(0);
    }

    static Type GetUnitClass(string unitType)
    {
        // Unknown or null type strings fall through to the plain Unit class.
        switch (unitType)
        {
            case Data.TT_CU: return typeof(CharacterUnit);
            case Data.TT_PU: return typeof(PhysicsUnit);
            case "MU": return typeof(MovingUnit);
        }
        return typeof(Unit);
    }

    public static Unit Create(string type, Vector3 pos, CreateParameter cp = null)
    {
        return Create(GameData.GetInstance().uda.GetUnitData(type), pos, cp);
    }

    public static Unit Create(UnitData ud, Vector3 pos = default(Vector3), CreateParameter cp = null)
    {
        if (cp == null)
        {
            cp = new CreateParameter();
        }
        if (cp.copyUnitData)
        {
            // ud is replaced by whatever Tool.CopyOjbect returns, and every later change below,
            // such as AddTargetType, goes to that object.
            ud = (UnitData)Tool.CopyOjbect(ud);
        }
        Level level = cp.Level != null ? cp.Level : LevelManager.CurrentLevel;

        // A missing prefab falls back to an empty object, which then gets a generated Sprite child
        // below.
        GameObject obj = OBJ.Create(Data.UnitPath + "/" + ud.path, null);
        if (obj == null)
        {
            obj = new GameObject(ud.id);
        }
        obj.name = ud.id;

        //图片、碰撞器、动画
        UnitSprite us = obj.GetComponentInChildren<UnitSprite>();
        if (us == null)
        {
            GameObject spriteObj = new GameObject("Sprite");
            spriteObj.transform.SetParent(obj.transform, false);
            spriteObj.AddComponent<SpriteRenderer>();
            us = spriteObj.AddComponent<UnitSprite>();
        }
        us.SetUnitData(ud);
        // Collider setup from the data runs only when UnitSprite has no c2d yet, so a collider
        // already on the prefab stays.
        if (us.c2d == null)
        {
            us.SetCollider(ud);
        }
        UnitCollider uc = us.GetComponent<UnitCollider>();
        if (uc == null)
        {
            uc = us.gameObject.AddComponent<UnitCollider>();
        }
        if (ud.animationPath != null && us.GetComponent<UnitAnimation>() == null)
        {
            UnitAnimation.Create(us, GameData.GetInstance().ada.GetAnimationData(ud.animationPath));
        }

        // On an active object, AddComponent runs Awake immediately, before the fields below are
        // assigned; Awake therefore looks up us, uc and ua itself and registers the unit, and the
        // assignments here then overwrite those lookups.
        Unit unit = (Unit)obj.AddComponent(GetUnitClass(ud.unitType));
        unit.us = us;
        unit.uc = uc;
        unit.cu = unit as CharacterUnit;// also before Start: a unit made and hidden in one frame (the playback mode's player) is carried by a ghost
        unit.ua = us.GetComponent<UnitAnimation>();
        unit.ud = ud;
        unit.pud = cp.pud;
        // Placed units take the placement's ID, which AddArchiveData and PermanentlyDelete use as
        // the archive key; other units get a new ID from Tool.GetID.
        unit.ID = cp.pud != null ? cp.pud.ID : Tool.GetID(typeof(Unit));
        unit.isPlayerUnit = cp.isPlayerUnit;
        unit.isTriggerCreator = cp.pud == null && !cp.isPlayerUnit;
        uc.unit = unit;

        // The level is set before the position; SetLevel keeps the world position while
        // reparenting, and the next line overwrites the world position anyway.
        if (level != null)
        {
            unit.SetLevel(level);
        }
        obj.transform.position = pos;

        // Layer priority is the placement layer, then the data layer, then "Unit".
        string layer = ud.layer;
        if (cp.pud != null)
        {
            obj.transform.eulerAngles = cp.pud.rotate.ToVector3();
            // The placement's size is applied only when its wh field is non-null; otherwise the
            // sprite keeps the size from the data.
            if (cp.pud.wh != null)
            {
                us.SetSpriteSize(cp.pud.size.ToVector2());
            }
            us.SetSpriteDrawMode(cp.pud.sdm);
            us.sr.flipX = cp.pud.flipX;
            us.sr.flipY = cp.pud.flipY;
            if (cp.pud.layer != null)
            {
                layer = cp.pud.layer;
            }
        }
        us.SetLayer(layer != null ? layer : "Unit");
        uc.Set(ud.colliderData);

        // Target types come from the class that was added and from the player flag; each matching
        // branch adds one type.
        if (unit is CharacterUnit)
        {
            ud.AddTargetType(Data.TT_CU);
        }
        if (unit is PhysicsUnit)
        {
            ud.AddTargetType(Data.TT_PU);
        }
        if (cp.isPlayerUnit)
        {
            ud.AddTargetType(Data.TT_PLAYER);
        }

        // The unit is registered and OnCreateEnd runs while the object is still active. Only then
        // is the object deactivated if the data says inactive, and skills are created last, even
        // on an inactive unit.
        UnitManager.GetInstance().AddUnit(unit);
        unit.OnCreateEnd();
        if (!ud.active)
        {
            unit.SetActive(false);
        }
        if (cp.createSkill)
        {
            unit.InitSkill();
        }
        return unit;
    }

    /// <summary>
    /// 设置单位数据(替换外观)
    /// </summary>
    public void SetUnitData(UnitData ud)
    {
        // Size and draw mode are read before us.SetUnitData, so the new appearance is restored to
        // the current world size; for example, a 2x1 unit stays 2x1 after the swap.
        Vector2 size = us.GetSpriteWorldSize();
        SpriteDrawMode sdm = us.GetSpriteDrawMode();
        this.ud = ud;
        us.SetUnitData(ud);
        us.sr.drawMode = sdm;
        us.SetSpriteWorldSize(size);
        if (this.ud.animationPath != null)
        {
            SetUnitAnimation(GameData.GetInstance().ada.GetAnimationData(this.ud.animationPath));
        }
        else if (ua != null)
        {
            // The component is disabled first so it stops acting this frame, because Destroy
            // removes it only at the end of the frame.
            ua.enabled = false;
            Destroy(ua);
            ua = null;
        }
    }
    #endregion

    #region 生命周期
    void Awake()
    {
        if (us == null)
        {
            us = GetComponentInChildren<UnitSprite>();
        }
        if (uc == null)
        {
            uc = GetComponentInChildren<UnitCollider>();
        }
        if (ua == null)
        {
            ua = GetComponentInChildren<UnitAnimation>();
        }
        //子类可能声明自己的OnEnable/OnDisable，所以在Awake/OnDestroy中加入/移出固定帧更新列表
        UnitManager.GetInstance().AddActiveUnit(this);
        OnAwake();
    }

    void Start()
    {
        OnStart();
    }

    void OnDestroy()
    {
        // Both lists are cleared here as well, which covers units destroyed directly rather than
        // through Delete.
        UnitManager.GetInstance().RemoveActiveUnit(this);
        UnitManager.GetInstance().RemoveUnit(this);
        // Setting the player to null unsubscribes this unit from the player's input events, which
        // would otherwise still target the destroyed unit.
        SetPlayer(null);
    }

    void Update()
    {
        // Each frame, the subclass hook runs before the event listeners.
        OnUpdate();
        if (E_Update != null)
        {
            E_Update();
        }
    }

    void LateUpdate()
    {
        if (E_LateUpdate != null)
        {
            E_LateUpdate();
        }
    }

    /// <summary>
    /// 由UnitManager在FixedUpdate中调用
    /// </summary>
    public void UMFixedUpdate()
    {
        // Inactive or disabled units skip movement and hooks but stay in UnitManager's list until
        // destroyed.
        if (!isActiveAndEnabled)
        {
            return;
        }
        // Order within each fixed step: scripted movement, then the subclass hook, then listeners;
        // the late step is a separate call from UnitManager.
        UpdateMove();
        OnFixedUpdate();
        if (E_FixedUpdate != null)
        {
            E_FixedUpdate();
        }
    }

    public void UMLateFixedUpdate()
    {
        if (isActiveAndEnabled && E_LateFixedUpdate != null)
        {
            E_LateFixedUpdate();
        }
    }

    /// <summary>
    /// Empty hooks for subclasses. OnAwake runs during the AddComponent call in Create, before
    /// Create assigns ud and pud, so both are still unset there.
    /// </summary>
    protected virtual void OnAwake()
    {
    }

    protected virtual void OnStart()
    {
    }

    /// <summary>
    /// Unit.Create设置完数据之后调用
    /// </summary>
    protected virtual void OnCreateEnd()
    {
    }

    protected virtual void OnUpdate()
    {
    }

    protected virtual void OnFixedUpdate()
    {
    }

    protected virtual void OnDeath()
    {
    }

    protected virtual void OnRevive()
    {
    }
    #endregion

    #region 玩家与输入
    public Player GetPlayer()
    {
        return player;
    }

    /// <summary>
    /// 设置控制该单位的玩家，单位接收该玩家的输入
    /// </summary>
    public void SetPlayer(Player player)
    {
        // The old player's handlers are removed first, so switching players or setting the same
        // player twice never leaves duplicate subscriptions.
        if (this.player != null && this.player.GetPlayerInput() != null)
        {
            PlayerInput pi = this.player.GetPlayerInput();
            pi.E_Input -= OnPlayerInput;
            pi.E_Input_IC -= OnPlayerInput_IgnoreCondition;
            pi.E_InputAxis -= OnPlayerInputAxis;
            pi.E_InputAxis_IC -= OnPlayerInputAxis_IgnoreCondition;
        }
        this.player = player;
        if (player != null && player.GetPlayerInput() != null)
        {
            PlayerInput pi = player.GetPlayerInput();
            pi.E_Input += OnPlayerInput;
            pi.E_Input_IC += OnPlayerInput_IgnoreCondition;
            pi.E_InputAxis += OnPlayerInputAxis;
            pi.E_InputAxis_IC += OnPlayerInputAxis_IgnoreCondition;
        }
    }

    /// <summary>
    /// 单位处于可以使用技能的状态(未死亡、未暂停、状态允许)
    /// </summary>
    bool CanUseSkill()
    {
        if (IsDeath() || IsPause())
        {
            return false;
        }
        // Any single state with canUseSkill false blocks all skills; with no states, the unit can
        // act unless it is dead or paused.
        for (int i = 0; i < stateList.Count; i++)
        {
            if (!stateList[i].canUseSkill)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// 按键输入 type：0按下 1按住 2弹起
    /// </summary>
    public virtual void OnPlayerInput(ControlKey ck, int type)
    {
        if (!CanUseSkill())
        {
            return;
        }
        // The key is recorded only after the checks pass, while the ignore-condition path below
        // records every key.
        lastInputControlKey = ck;
        Skill[] skills = skillList.ToArray();
        for (int i = 0; i < skills.Length; i++)
        {
            // A skill responds to a key only when it is enabled and matches the key; while
            // lockKeySkill is set, every other skill is skipped.
            if (skills[i] == null || !skills[i].GetEnabled() || !skills[i].ControlKeyDetection(ck))
            {
                continue;
            }
            if (lockKeySkill != null && lockKeySkill != skills[i])
            {
                continue;
            }
            if (type == 0)
            {
                UseSkillStart(skills[i]);
            }
            else if (type == 1)
            {
                UseSkill(skills[i]);
            }
            else if (type == 2)
            {
                UseSkillEnd(skills[i]);
            }
        }
    }

    /// <summary>
    /// Reaches every skill that matches the key, regardless of death, pause, states, the enabled
    /// flag or lockKeySkill.
    /// </summary>
    void OnPlayerInput_IgnoreCondition(ControlKey ck, int type)
    {
        lastInputControlKey = ck;
        Skill[] skills = skillList.ToArray();
        for (int i = 0; i < skills.Length; i++)
        {
            if (skills[i] == null || !skills[i].ControlKeyDetection(ck))
            {
                continue;
            }
            if (type == 0)
            {
                skills[i].KeyInputStart_IgnoreCondition();
            }
            else if (type == 1)
            {
                skills[i].KeyInput_IgnoreCondition();
            }
            else if (type == 2)
            {
                skills[i].KeyInputEnd_IgnoreCondition();
            }
        }
    }

    protected void OnPlayerInputAxis(Vector2 axis)
    {
        // Axis input is dropped while the unit is dead, paused or blocked by a state, and after
        // CloseAxisControl.
        if (!CanUseSkill() || isCloseAxisControl)
        {
            return;
        }
        if (E_AxisMotion != null)
        {
            E_AxisMotion(axis);
        }
    }

    void OnPlayerInputAxis_IgnoreCondition(Vector2 axis)
    {
        if (E_AxisMotion_IgnoreCondition != null)
        {
            E_AxisMotion_IgnoreCondition(axis);
        }
    }

    bool isCloseAxisControl;

    /// <summary>
    /// 关闭方向控制(单位停止移动，不再接收方向输入)
    /// </summary>
    public void CloseAxisControl()
    {
        // Zero is sent straight to the listeners before the flag is set, so anything still moving
        // on the last axis value stops.
        if (E_AxisMotion != null)
        {
            E_AxisMotion(Vector2.zero);
        }
        isCloseAxisControl = true;
    }

    public void OpenAxisControl()
    {
        // The flag must be cleared first because OnPlayerInputAxis checks it; replaying the
        // current axis lets a direction held while control was closed take effect immediately.
        isCloseAxisControl = false;
        if (player != null && player.GetPlayerInput() != null)
        {
            OnPlayerInputAxis(player.GetPlayerInput().GetAxis());
        }
    }

    public void UseSkillStart(Skill skill)
    {
        skill.KeyInputStart();
    }

    public void UseSkill(Skill skill)
    {
        skill.KeyInput();
    }

    public void UseSkillEnd(Skill skill)
    {
        skill.KeyInputEnd();
    }

    /// <summary>
    /// 被其他单位交互
    /// </summary>
    public void OnUnitInteraction(Unit target)
    {
        // Skills see the interaction first; targetUnit is set afterwards and not restored, so
        // Interaction handlers read the other unit from it.
        Skill[] skills = skillList.ToArray();
        for (int i = 0; i < skills.Length; i++)
        {
            if (skills[i] != null)
            {
                skills[i].OnUnitInteraction(target);
            }
        }
        targetUnit = target;
        RunUnitEvnet(UnitEvent.Interaction);
    }
    #endregion

    #region 技能
    /// <summary>
    /// 创建数据中的技能(放置单位的技能优先)
    /// </summary>
    public void InitSkill()
    {
        // A placement's skill list replaces the data's list entirely instead of adding to it; a
        // null list means no skills.
        string[] skills = pud != null ? pud.Skill : ud.skill;
        if (skills == null)
        {
            return;
        }
        for (int i = 0; i < skills.Length; i++)
        {
            SkillData sd = GameData.GetInstance().sda.GetSkillData(skills[i]);
            // Attribute data is looked up only when the skill data exists; otherwise CreateSkill
            // receives null.
            ObjectAttributesDataArray oada = sd != null ? GameData.GetInstance().aada.GetObjectAttributeDataArray(sd) : null;
            Skill skill = SkillManager.CreateSkill(gameObject, skills[i], oada);
            if (skill == null)
            {
                continue;
            }
            if (pud != null && pud.oada != null)
            {
                // Placement attributes are applied to every created skill after it has been built
                // with its default attributes.
                pud.oada.SetObjectAttributes(skill);
            }
            AddSkill(skill);
        }
    }

    public Skill AddSkill(Type type)
    {
        // type must derive from Skill; otherwise the cast throws InvalidCastException after the
        // component has already been added.
        Skill skill = (Skill)gameObject.AddComponent(type);
        AddSkill(skill);
        return skill;
    }

    public void AddSkill(Skill skill)
    {
        // Duplicates are ignored, so SetUnit runs once per skill.
        if (skillList.Contains(skill))
        {
            return;
        }
        skillList.Add(skill);
        skill.SetUnit(this);
    }

    public void RemoveSkill(Skill skill)
    {
        skillList.Remove(skill);
        // The skill leaves the list immediately, while Destroy removes the component at the end of
        // the frame.
        Destroy(skill);
    }

    public void RemoveAllSkill()
    {
        // A snapshot is needed because RemoveSkill changes skillList during the loop.
        Skill[] skills = skillList.ToArray();
        for (int i = 0; i < skills.Length; i++)
        {
            RemoveSkill(skills[i]);
        }
    }

    public Skill GetSkill(Type type)
    {
        for (int i = 0; i < skillList.Count; i++)
        {
            // IsInstanceOfType also matches subclasses; the first such skill in the order they
            // were added is returned.
            if (skillList[i] != null && type.IsInstanceOfType(skillList[i]))
            {
                return skillList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// 获得使用该按键的技能
    /// </summary>
    public Skill GetSkill(ControlKey ck)
    {
        for (int i = 0; i < skillList.Count; i++)
        {
            if (skillList[i] != null && skillList[i].ControlKeyDetection(ck))
            {
                return skillList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// 获得技能数据对应的技能
    /// </summary>
    public Skill TGetSkill(SkillData sd)
    {
        // An exact reference match wins; otherwise, a skill whose data is a different SkillData
        // object with the same id is accepted.
        for (int i = 0; i < skillList.Count; i++)
        {
            if (skillList[i] != null && skillList[i].sd == sd)
            {
                return skillList[i];
            }
        }
        for (int i = 0; i < skillList.Count; i++)
        {
            if (skillList[i] != null && skillList[i].sd != null && skillList[i].sd.id == sd.id)
            {
                return skillList[i];
            }
        }
        return null;
    }

    public Skill[] GetAllSkill()
    {
        return skillList.ToArray();
    }

    /// <summary>
    /// 运行过的(重载)技能数量
    /// </summary>
    public int GetSkillCount()
    {
        // Counts every entry in skillList; GetReLoadSkillCount below counts only live skills
        // flagged IsReLoadSkill.
        return skillList.Count;
    }

    public int GetReLoadSkillCount()
    {
        int count = 0;
        for (int i = 0; i < skillList.Count; i++)
        {
            if (skillList[i] != null && skillList[i].IsReLoadSkill)
            {
                count++;
            }
        }
        return count;
    }
    #endregion

    #region 单位事件
    public void AddUnitEventCallback(UnitEvent ue, Data.D_Void callback)
    {
        Data.D_Void d;
        // A missing key leaves d null, and null + callback is just the callback, so the first
        // registration needs no special case.
        unitEventDic.TryGetValue(ue, out d);
        unitEventDic[ue] = d + callback;
    }

    public void RemoveUnitEventCallback(UnitEvent ue, Data.D_Void callback)
    {
        Data.D_Void d;
        if (unitEventDic.TryGetValue(ue, out d))
        {
            // Delegate subtraction removes the last matching occurrence; removing the only one
            // leaves null, which RunUnitEvnet treats as having no handlers.
            unitEventDic[ue] = d - callback;
        }
    }

    /// <summary>
    /// 注册触发器到单位事件
    /// </summary>
    public void RegisteredUnitEvent(TriggerData td, UnitEvent ue)
    {
        // Binds td.Run, so the same TriggerData can be removed later with
        // RemoveUnitEventCallback(ue, td.Run).
        AddUnitEventCallback(ue, td.Run);
    }

    /// <summary>
    /// 发出单位事件，事件中触发单位为此单位
    /// </summary>
    public void RunUnitEvnet(UnitEvent ue)
    {
        Data.D_Void d;
        if (!unitEventDic.TryGetValue(ue, out d) || d == null)
        {
            return;
        }
        // Saving and restoring triggerUnit lets an event raised inside another unit's handler run
        // with its own unit and then hand the outer unit back.
        Unit lastTriggerUnit = triggerUnit;
        triggerUnit = this;
        d();
        triggerUnit = lastTriggerUnit;
    }
    #endregion

    #region 状态
    public void AddState(UnitStateType type)
    {
        // At most one state per type is kept; adding a type that is already present does nothing
        // and leaves lastAddState unchanged.
        if (GetState(type) != null)
        {
            return;
        }
        UnitState state = UnitState.Create(type);
        stateList.Add(state);
        UnitState.lastAddState = state;
        // Pausing disables all current skills, and removing Pause enables all of them again.
        if (type == UnitStateType.Pause)
        {
            SetSkillEnabled(false);
        }
    }

    public void RemoveState(UnitStateType type)
    {
        UnitState state = GetState(type);
        if (state == null)
        {
            return;
        }
        stateList.Remove(state);
        UnitState.lastRemoveState = state;
        if (type == UnitStateType.Pause)
        {
            SetSkillEnabled(true);
        }
    }

    public UnitState GetState(UnitStateType type)
    {
        for (int i = 0; i < stateList.Count; i++)
        {
            if (stateList[i].type == type)
            {
                return stateList[i];
            }
        }
        return null;
    }

    public bool ContainsState(UnitStateType type)
    {
        return GetState(type) != null;
    }

    void SetSkillEnabled(bool be)
    {
        for (int i = 0; i < skillList.Count; i++)
        {
            if (skillList[i] != null)
            {
                skillList[i].SetEnabled(be);
            }
        }
    }

    [FunctionInfo(Name = "暂停中", Text = "·暂停中", Type = "R")]
    public bool IsPause()
    {
        return GetState(UnitStateType.Pause) != null;
    }

    [FunctionInfo(Name = "死亡", Text = "·已死亡", Type = "R")]
    public bool IsDeath()
    {
        return GetState(UnitStateType.Death) != null;
    }
    #endregion

    #region 死亡与删除
    [FunctionInfo(Name = "杀死", Text = "杀死·")]
    public void Kill()
    {
        // If the unit is already dead, invincible, or a player unit during global invincibility,
        // the kill is ignored and no event is raised.
        if (IsDeath() || isInvincible || (isPlayerUnit && Game.isInvincible))
        {
            return;
        }
        // An SK_UnitAttribute skill can also block the kill through IsInvincible.
        SK_UnitAttribute attribute = (SK_UnitAttribute)GetSkill(typeof(SK_UnitAttribute));
        if (attribute != null && attribute.IsInvincible())
        {
            return;
        }
        // Death is added before OnDeath and the Death event, so handlers already see IsDeath as
        // true and CanUseSkill as false.
        AddState(UnitStateType.Death);
        OnDeath();
        RunUnitEvnet(UnitEvent.Death);
        // With DeathMode None, the unit stays visible and active after death.
        if (dm != DeathMode.None)
        {
            Invoke("DeathVanish", deathVanishTime);
        }
    }

    public void Kill_I(float time)
    {
        // Invoke calls the method by name, so renaming Kill breaks this delayed call; the guards
        // in Kill are checked when it runs, not now.
        Invoke("Kill", time);
    }

    /// <summary>
    /// 受到伤害：有单位属性时扣血，血量为0时死亡；没有时直接死亡
    /// </summary>
    [FunctionInfo(Name = "伤害", Text = "对·造成·点伤害")]
    public void Damage(float value)
    {
        if (IsDeath() || isInvincible || (isPlayerUnit && Game.isInvincible))
        {
            return;
        }
        SK_UnitAttribute attribute = (SK_UnitAttribute)GetSkill(typeof(SK_UnitAttribute));
        if (attribute != null)
        {
            if (attribute.IsInvincible())
            {
                return;
            }
            // Example: with HP 3, damage 1 leaves 2 and returns, while damage 5 brings HP to 0 or
            // below and kills. Without an attribute skill, any damage, even 0, kills at once.
            attribute.SetHP(attribute.GetHP() - value);
            if (attribute.GetHP() > 0)
            {
                return;
            }
        }
        Kill();
    }

    /// <summary>
    /// 设置死亡后消失的时间
    /// </summary>
    public void SetDeathVanishTime(float time)
    {
        deathVanishTime = time;
        // Changing the time after death restarts the pending vanish from now with the new delay.
        if (IsDeath() && dm != DeathMode.None)
        {
            CancelInvoke("DeathVanish");
            Invoke("DeathVanish", deathVanishTime);
        }
    }

    void DeathVanish()
    {
        // Death is checked again so that a unit revived before the delay ends is not hidden or
        // deleted.
        if (!IsDeath())
        {
            return;
        }
        if (dm == DeathMode.Hide)
        {
            SetActive(false);
        }
        else if (dm == DeathMode.Delete)
        {
            Delete();
        }
    }

    [FunctionInfo(Name = "重生", Text = "重生·")]
    public void Revive()
    {
        // Any pending vanish is cancelled and a hidden unit is shown again before Death is
        // removed; OnRevive and the Revive event run even when the unit was not dead.
        CancelInvoke("DeathVanish");
        if (!GetActive())
        {
            SetActive(true);
        }
        RemoveState(UnitStateType.Death);
        OnRevive();
        RunUnitEvnet(UnitEvent.Revive);
    }

    public void Delete()
    {
        // The unit is removed from UnitManager now because Destroy takes effect only at the end of
        // the frame; OnDestroy calls RemoveUnit again later.
        UnitManager.GetInstance().RemoveUnit(this);
        Destroy(gameObject);
    }

    public void Delete_I(float time)
    {
        Invoke("Delete", time);
    }

    /// <summary>
    /// 关卡重置时删除(之后由关卡重新创建)
    /// </summary>
    public void Delete_Re()
    {
        // Takes the same steps as Delete; unlike PermanentlyDelete, no archive entry is written.
        Delete();
    }

    /// <summary>
    /// 永久删除：存档中记录为已删除，关卡不会再创建
    /// </summary>
    public void PermanentlyDelete()
    {
        if (ID != null)
        {
            // The archive record is created if missing (second argument true) before isDelete is
            // set; a unit with a null ID is only deleted.
            GameData.GetInstance().Gad.GetUnitArchiveData(ID, true).isDelete = true;
        }
        Delete();
    }
    #endregion

    #region 单位变量
    Dictionary<string, object> valueDic = new Dictionary<string, object>();

    public void AddValue(string key, object value)
    {
        valueDic[key] = value;
    }

    public T GetValue<T>(string key)
    {
        object value;
        // Missing keys and values of another type both give default(T); a boxed int 5 read as
        // float returns 0, because the is check does not convert.
        if (valueDic.TryGetValue(key, out value) && value is T)
        {
            return (T)value;
        }
        return default(T);
    }

    public void RemoveValue(string key)
    {
        valueDic.Remove(key);
    }
    #endregion

    #region 存档
    public void AddArchiveData(string key, object obj)
    {
        // Writing creates the unit's archive record when needed, while the two readers below never
        // create one and return false or default when the record is absent.
        GameData.GetInstance().Gad.GetUnitArchiveData(ID, true).Add(key, obj);
    }

    public bool ContainsArchiveData(string key)
    {
        GameArchiveData.UnitArchiveData uad = GameData.GetInstance().Gad.GetUnitArchiveData(ID);
        return uad != null && uad.Contains(key);
    }

    public T GetArchiveData<T>(string key)
    {
        GameArchiveData.UnitArchiveData uad = GameData.GetInstance().Gad.GetUnitArchiveData(ID);
        if (uad == null)
        {
            return default(T);
        }
        return uad.Get<T>(key);
    }
    #endregion

    #region 关卡与层级
    public Level GetLevel()
    {
        return level;
    }

    public void SetLevel(Level level)
    {
        this.level = level;
        if (level != null)
        {
            // Reparenting keeps the world position; a null level clears the field but leaves the
            // current parent in place.
            transform.SetParent(level.transform, true);
        }
    }

    public void SetParent(Unit unit)
    {
        // A null unit parents this unit to the level, or to the scene root when there is no level;
        // the world position is kept.
        transform.SetParent(unit != null ? unit.transform : (level != null ? level.transform : null), true);
    }

    public void SetActive(bool be)
    {
        gameObject.SetActive(be);
    }

    public bool GetActive()
    {
        return gameObject.activeSelf;
    }

    public void SetTag(string tag)
    {
        // The Sprite child, which holds the collider, gets the same tag so that collision checks
        // against it see the tag.
        gameObject.tag = tag;
        us.gameObject.tag = tag;
    }

    /// <summary>
    /// 设置碰撞层(碰撞器所在物体的层)
    /// </summary>
    public void SetCollisionLayer(string layer)
    {
        us.SetLayer(layer);
    }

    public string GetTargetType()
    {
        return ud.targetType;
    }

    public bool IsTrigger()
    {
        // Returns false when there is no collider.
        return uc.c2d != null && uc.c2d.isTrigger;
    }

    /// <summary>
    /// 下方碰撞到实体(站在地面上)
    /// </summary>
    public bool IsCollisionDown()
    {
        return uc.IsCollisionDown;
    }

    public void SetCollisionEnabled(bool be)
    {
        uc.SetColliderEnabled(be);
    }

    public void SetAssUnit(Unit unit)
    {
        assUnit = unit;
    }

    /// <summary>
    /// 关联单位(如子弹的发射者)
    /// </summary>
    public Unit GetAssUnit()
    {
        return assUnit;
    }
    #endregion

    #region 坐标
    /// <summary>
    /// mode：0世界坐标 1本地坐标
    /// </summary>
    public Vector2 GetPos(int mode = 0)
    {
        return mode == 1 ? (Vector2)transform.localPosition : (Vector2)transform.position;
    }

    public void SetPos(Vector2 pos, int mode = 0)
    {
        if (mode == 1)
        {
            // Both modes keep the current z, so depth set by SetDepth survives position changes.
            transform.localPosition = new Vector3(pos.x, pos.y, transform.localPosition.z);
        }
        else
        {
            transform.position = new Vector3(pos.x, pos.y, transform.position.z);
        }
    }

    public void SetPosOffset(Vector2 offset)
    {
        SetPos(GetPos() + offset);
    }

    public void SetPosAndClearForce(Vector2 pos)
    {
        SetPos(pos);
        Rigidbody2D r2d = GetComponent<Rigidbody2D>();
        if (r2d)
        {
            // Only a Rigidbody2D on the root object is cleared, and only its linear velocity.
            r2d.velocity = Vector2.zero;
        }
    }

    /// <summary>
    /// 获得轴心点坐标，pivot为-1到1(如(0,-1)为底部中心)
    /// </summary>
    public Vector2 GetPos_Pivot(Vector2 pivot, bool useRotate = true)
    {
        // Example: size (2, 4) and pivot (0, -1) give an offset of (0, -2); with a 90 degree
        // rotation the offset turns to (2, 0), the bottom centre of the rotated unit.
        Vector2 offset = Vector2.Scale(GetSize() * 0.5f, pivot);
        if (useRotate)
        {
            offset = transform.rotation * offset;
        }
        return GetPos() + offset;
    }

    /// <summary>
    /// 设置坐标，使轴心点位于pos
    /// </summary>
    public void SetPos_Pivot(Vector2 pos, Vector2 pivot)
    {
        // Moves by the gap between the unit's position and its pivot point, so that point lands on
        // pos; with the example above and no rotation, placing the bottom centre at (5, 0) puts
        // the unit at (5, 2).
        SetPos(pos + (GetPos() - GetPos_Pivot(pivot)));
    }

    public float GetDepth()
    {
        return transform.position.z;
    }

    public void SetDepth(float depth)
    {
        Vector3 v = transform.position;
        v.z = depth;
        transform.position = v;
    }

    /// <summary>
    /// 朝向：x为-1时面向左，y为-1时上下翻转
    /// </summary>
    public Vector2 GetDirection()
    {
        return new Vector2(us.sr.flipX ? -1 : 1, us.sr.flipY ? -1 : 1);
    }

    public void SetFlipX(bool be)
    {
        us.sr.flipX = be;
    }

    public bool ContainsVector(Vector2 v)
    {
        return GetRect().Contains(v);
    }

    /// <summary>
    /// 使单位的上方朝向目标
    /// </summary>
    public void LookAt(Unit target, float offset = 0)
    {
        SetRotate(Tool.VectorToAngle(GetPos(), target.GetPos()) + offset);
    }
    #endregion

    #region 旋转与缩放
    public float GetRotate()
    {
        return transform.eulerAngles.z;
    }

    public void SetRotate(float angle)
    {
        Vector3 v = transform.eulerAngles;
        v.z = angle;
        transform.eulerAngles = v;
    }

    public void SetRotateOffset(float angle)
    {
        SetRotate(GetRotate() + angle);
    }

    /// <summary>
    /// 绕轴心点旋转
    /// </summary>
    public void SetRotate_Pivot(float angle, Vector2 pivot)
    {
        // The pivot's world point is taken before rotating and restored afterwards, so the unit
        // turns around that point instead of its centre.
        Vector2 pivotPos = GetPos_Pivot(pivot);
        SetRotate(angle);
        SetPos_Pivot(pivotPos, pivot);
    }

    public Vector3 GetRotate_EulerAngles()
    {
        return transform.eulerAngles;
    }

    public void SetRotate_EulerAngles(Vector3 eulerAngles)
    {
        transform.eulerAngles = eulerAngles;
    }

    /// <summary>
    /// 计算上下翻转后的旋转角度
    /// </summary>
    public float GetRotate_Direction()
    {
        // Example: a rotation of 30 with flipY gives 210.
        return us.sr.flipY ? GetRotate() + 180 : GetRotate();
    }

    public Vector2 GetScale()
    {
        return transform.localScale;
    }

    public void SetScale(Vector2 scale)
    {
        transform.localScale = new Vector3(scale.x, scale.y, transform.localScale.z);
    }
    #endregion

    #region 大小
    /// <summary>
    /// 单位大小(世界单位)，isWorld为true时为旋转后的包围盒大小
    /// </summary>
    public Vector2 GetSize(bool isWorld = false)
    {
        if (isWorld)
        {
            // World size is the renderer's axis-aligned bounds, so a 1x1 sprite rotated 45 degrees
            // reports about 1.41x1.41.
            return us.sr.bounds.size;
        }
        Vector2 size = us.GetSpriteWorldSize();
        Vector3 s = transform.lossyScale;
        // Otherwise the result is the sprite size times the absolute lossy scale: size (1, 1) at
        // scale (-2, 3) gives (2, 3), so mirroring does not shrink the size.
        return new Vector2(size.x * Mathf.Abs(s.x), size.y * Mathf.Abs(s.y));
    }

    public Vector2 GetSize_Scale(Vector2 scale, bool isWorld = false)
    {
        return Vector2.Scale(GetSize(isWorld), scale);
    }

    public void SetSize(Vector2 size)
    {
        us.SetSpriteWorldSize(size);
    }

    /// <summary>
    /// 设置大小，保持轴心点位置不变
    /// </summary>
    public void SetSize_Pivot(Vector2 size, Vector2 pivot)
    {
        Vector2 pivotPos = GetPos_Pivot(pivot);
        SetSize(size);
        SetPos_Pivot(pivotPos, pivot);
    }

    public Rect GetRect()
    {
        Vector2 size = GetSize(true);
        // The rect is centred on the unit position and uses the world bounds size.
        return new Rect(GetPos() - size * 0.5f, size);
    }

    /// <summary>
    /// 让图片中心与单位坐标对齐(图片轴心不在中心时)
    /// </summary>
    public void UpdatePivot(bool keepPos)
    {
        if (us.sr.sprite == null)
        {
            return;
        }
        Vector3 before = us.transform.position;
        Vector3 center = us.sr.sprite.bounds.center;
        Vector3 s = us.transform.localScale;
        // The Sprite child is offset by the negated sprite bounds centre, scaled by the child's
        // local scale; a centre of (0.5, 0) at scale 1 puts the child at x -0.5.
        us.transform.localPosition = new Vector3(-center.x * s.x, -center.y * s.y, us.transform.localPosition.z);
        if (keepPos)
        {
            // With keepPos, the root moves by the reverse of the child's shift, so the image stays
            // where it was on screen and the unit position moves instead.
            transform.position += before - us.transform.position;
        }
    }
    #endregion

    #region 图片与颜色
    public Sprite GetSprite()
    {
        return us.sr.sprite;
    }

    /// <summary>
    /// 设置图片，keepSize为true时保持当前大小
    /// </summary>
    public void SetSprite(Sprite sp, bool keepSize = true)
    {
        if (keepSize)
        {
            // The current world size is read before the swap, so an image of a different size is
            // stretched to the old size.
            Vector2 size = us.GetSpriteWorldSize();
            us.sr.sprite = sp;
            us.SetSpriteWorldSize(size);
        }
        else
        {
            us.sr.sprite = sp;
            us.SetSpriteWorldSize(us.GetSpriteDefaultWorldSize());
        }
    }

    public void SetSprite_ID(string id)
    {
        SetSprite(SpriteManager.GetSprite(id), true);
    }

    public SpriteDrawMode GetSpriteDrawMode()
    {
        return us.GetSpriteDrawMode();
    }

    public void SetSortingOrder(int order)
    {
        us.sr.sortingOrder = order;
    }

    public Color GetColor()
    {
        return us.GetColor();
    }

    /// <summary>
    /// 设置颜色，isInit为true时作为单位的初始颜色
    /// </summary>
    public void SetColor(Color c, bool isInit = false)
    {
        if (isInit)
        {
            us.SetInitColor(c);
        }
        else
        {
            us.SetColor(c);
        }
    }

    public float GetAlpha()
    {
        return us.GetColor().a;
    }

    /// <summary>
    /// 设置透明度，includeChildren为true时同时设置子单位
    /// </summary>
    public void SetAlpha(float a, bool includeChildren = true)
    {
        us.SetAlpha(a);
        if (includeChildren)
        {
            // GetComponentsInChildren returns this unit as well as every active descendant unit,
            // so each descendant gets the alpha once with includeChildren false, which avoids
            // repeated passes over deeper levels.
            Unit[] units = GetComponentsInChildren<Unit>();
            for (int i = 0; i < units.Length; i++)
            {
                if (units[i] != this)
                {
                    units[i].SetAlpha(a, false);
                }
            }
        }
    }
    #endregion

    #region 动画
    public void SetUnitAnimation(AnimationData ad)
    {
        // Creates a UnitAnimation on the Sprite child when none exists; otherwise swaps the data
        // on the existing one.
        if (ua == null)
        {
            ua = UnitAnimation.Create(us, ad);
        }
        else
        {
            ua.SetAnimationData(ad);
        }
    }

    public AnimationData GetUnitAnimation()
    {
        return ua != null ? ua.GetAnimationData() : null;
    }

    public void AddPlay(string name)
    {
        if (ua != null)
        {
            ua.AddPlay(name);
        }
    }
    #endregion

    #region 移动
    Vector2 moveTargetPos;
    Vector2 moveDir;
    float moveSpeed;
    float moveTime;
    int moveMode;   //0无 1移动到坐标 2持续移动

    /// <summary>
    /// 以speed速度移动到pos，到达后发出UnitEvent.MoveEnd
    /// </summary>
    public void Move_SpeedPos(float speed, Vector2 pos)
    {
        // Each move call replaces the previous mode, so starting one kind of movement stops the
        // other.
        moveSpeed = speed;
        moveTargetPos = pos;
        moveMode = 1;
    }

    /// <summary>
    /// 以speed速度向pos的方向持续移动，time秒后停止(0为一直移动)
    /// </summary>
    public void LastsMove_SpeedDir(float speed, Vector2 pos, float time = 0)
    {
        moveSpeed = speed;
        // The direction is fixed at call time; if pos equals the current position, it normalizes
        // to zero and the unit does not move.
        moveDir = (pos - GetPos()).normalized;
        moveTime = time;
        moveMode = 2;
    }

    void UpdateMove()
    {
        // Runs from UMFixedUpdate and sets the transform directly, bypassing any Rigidbody2D
        // velocity.
        if (moveMode == 1)
        {
            // MoveTowards returns the target exactly once the target is within one step, so the
            // equality check ends the move: speed 10 at a 0.02 s step covers 0.2 per step and
            // reaches a target 1 away in 5 steps.
            SetPos(Vector2.MoveTowards(GetPos(), moveTargetPos, moveSpeed * Time.fixedDeltaTime));
            if (GetPos() == moveTargetPos)
            {
                moveMode = 0;
                RunUnitEvnet(UnitEvent.MoveEnd);
            }
        }
        else if (moveMode == 2)
        {
            SetPos(GetPos() + moveDir * moveSpeed * Time.fixedDeltaTime);
            if (moveTime > 0)
            {
                // The unit moves before the countdown, so a time of 0.05 at a 0.02 s step gives
                // three moves (0.03, 0.01 and -0.01 left) and raises MoveEnd on the third.
                moveTime -= Time.fixedDeltaTime;
                if (moveTime <= 0)
                {
                    moveMode = 0;
                    RunUnitEvnet(UnitEvent.MoveEnd);
                }
            }
        }
    }
    #endregion
}
