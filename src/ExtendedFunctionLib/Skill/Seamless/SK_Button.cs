using UnityEngine;

[SkillInfo(Name = "按钮", AffectTargetType = "Player", TargetType = SkillData.TargetType.PlayerUnit)]
public class SK_Button : Skill, IPointing
{
    [Info(Name = "目标单位")]
    public Unit target;
    [Info(Name = "踩下时动作")]
    public ActionDataArray ada;
    [Info(Name = "弹起时动作")]
    public ActionDataArray rada;

    [Info(Name = "保存按钮状态")]
    public bool saveState;
    [Info(Name = "使用指向时保存状态")]
    public bool saveStateP = true;

    [Info(Name = "可重复激活")]
    public bool canReActivation;
    [Info(Name = "弹起最小时间")]
    public float reActivationTime = 0.5f;
    [Info(Name = "触发后替换类型", SetType = typeof(UnitData))]
    public string replaceType = "Button_Destroy_P";
    private float reActivationTime_;

    private bool isActivation;

    private UnitData initUD;

    public void OnPointing(Unit target)
    {
        this.target = target;
    }

    protected override void OnStart()
    {
        base.OnStart();

        if (GameWorld.IsWorldMode || saveState)
        {
            if (unit.isReCreateUnit == false && unit.GetArchiveData<bool>(GetType().Name))
            {
                RunButton(null);
            }
        }
    }

    public override void OnEnter_CollisionInfo(UnitCollider.CollisionInfo ci)
    {
        if (isActivation)
        {
            return;
        }

        base.OnEnter_CollisionInfo(ci);

        if (TargetDetection(ci.unit))
        {
            if (ci.tcdv == Vector2.up)
            {
                RunButton(ci.unit);
            }
        }
    }

    protected override void OnInit()
    {
        base.OnInit();

        initUD = unit.UD;
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        if (unit.GetUnitData() != initUD)
        {
            if (uc && uc.GetCollisionUnitCount() <= 0)
            {
                if (reActivationTime_ > 0)
                {
                    reActivationTime_ -= Time.deltaTime;
                    if (reActivationTime_ <= 0)
                    {
                        reActivationTime_ = 0;
                        unit.SetUnitData(initUD);
                        isActivation = false;

                        if (rada != null)
                        {
                            rada.Run();
                        }
                    }
                }
            }
        }
    }

    public override void OnRun()
    {
        base.OnRun();

        if(Unit.triggerUnit)
        {
            RunButton(Unit.triggerUnit);
        }
        else
        {
            RunButton();
        }
    }

    private void RunButton(Unit triggerUnit = null)
    {
        IsReLoadSkill = true;

        UnitData ud = GameData.GetInstance().uda.GetUnitData(replaceType);
        if (ud != null)
        {
            unit.SetUnitData(ud);
        }

        if (triggerUnit && triggerUnit.GetPlayer())
        {
            triggerUnit.GetPlayer().AddScore(100);
        }

        isActivation = true;

        if(triggerUnit != null)
        {
            MusicManager.CreateSound(MusicManager.Get("Button"));
        }

        if(canReActivation)
        {
            reActivationTime_ = reActivationTime;
        }

        if (saveState)
        {
            unit.AddArchiveData(GetType().Name, true);
        }

        if (ada != null)
        {
            Unit.targetUnit = target;
            Unit.triggerUnit = triggerUnit;
            Unit.thisUnit = unit;
            ada.Run();
        }
        else
        {
            if(!saveState)
            {
                if (saveStateP || GameWorld.IsWorldMode)
                {
                    unit.AddArchiveData(GetType().Name, true);
                }
            }

            if (target)
            {
                target.Kill();
            }
        }
    }
}
