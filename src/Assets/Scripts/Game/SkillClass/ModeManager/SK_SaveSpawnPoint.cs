/*
 * Records a respawn point for players, either when a unit of type CSTT touches it or when it is
 * interacted with. Both paths set interactionTarget only for the span of OnRun and choose the
 * position source through SetSaveUnit. OnRun checks that the item user is grounded and that the
 * Save resource has room. It then writes spawn data to players, saves the game when the position
 * changed, and switches the sprite.
 */
using UnityEngine;

[SkillInfo(Name = "保存复活点")]
public class SK_SaveSpawnPoint : InteractiveSkill, IPointing
{
    [Info(Name = "碰撞保存目标类型")]
    public string CSTT;

    [Info(Name = "下一个存档点")]
    public Unit nextSaveSpawnPoint;
    public SK_SaveSpawnPoint nextSaveSpawnPointSkill;

    [Info(Name = "使用玩家位置")]
    public bool usePlayerPos = false;

    /// <summary>
    /// Set after the first successful run, so the Save resource is counted once per point however
    /// often it is used.
    /// </summary>
    bool isSaveEnd = false;
    Unit interactionTarget;
    Unit saveUnit;
    /// <summary>
    /// Starts at the zero vector, so a first save from exactly the origin does not write the game.
    /// </summary>
    Vector2 lastSavePos;

    [Info(Name = "保存结束图标", SetType = typeof(Sprite))]
    public string saveEndIcon = "Savepoint";

    public void OnPointing(Unit target)
    {
        nextSaveSpawnPoint = target;
    }

    public override void OnEnter_Unit(Unit targetUnit)
    {
        base.OnEnter_Unit(targetUnit);

        if (CSTT != null && TargetDetection(targetUnit, CSTT))
        {
            interactionTarget = targetUnit;
            SetSaveUnit(targetUnit);
            OnRun();
            interactionTarget = null;
        }
    }

    protected override void OnStart()
    {
        base.OnStart();
        if (nextSaveSpawnPoint != null)
            nextSaveSpawnPointSkill = (SK_SaveSpawnPoint)nextSaveSpawnPoint.GetSkill(typeof(SK_SaveSpawnPoint));
    }

    protected override void OnInit()
    {
        base.OnInit();
        // A trigger collider lets units pass through while still raising the enter events.
        if (c2d)
        {
            c2d.isTrigger = true;
        }
    }

    public override void OnInteraction(Unit target)
    {
        base.OnInteraction(target);

        interactionTarget = target;
        SetSaveUnit(target);
        OnRun();
        interactionTarget = null;
    }

    void SetSaveUnit(Unit target)
    {
        if (usePlayerPos)
        {
            if (target.GetAssUnit() != null)
                saveUnit = target.GetAssUnit();
            else
                saveUnit = target;
        }
        else
        {
            // Null makes OnRun fall back to this point's own unit position.
            saveUnit = null;
        }
    }

    public override void OnRun()
    {
        if (saveUnit == null) saveUnit = unit;
        if (SK_ItemControl.useItemUnit != null && !SK_ItemControl.useItemUnit.IsCollisionDown())
        {
            var a = UI_FloatingTextManager.CreateFloatingText("不能在空中使用！",
                  saveUnit.GetPos_Pivot(new Vector2(0, 1)));
            a.SetColor(Color.red);
            a.SetMove(0, 0.125f);
            a.Delete_I(2);

            DeletePromptText();

            Skill.isRunSuccess = false;
            return;
        }
        var r = GameResourceManager.GetResourceData("Save");
        if (r != null)
        {
            // A negative maxValue means no cap; e.g. maxValue 3 with value 3 refuses the save.
            if (r.maxValue >= 0 && r.value >= r.maxValue)
            {
                var a = UI_FloatingTextManager.CreateFloatingText("超过最大保存上限！",
                   saveUnit.GetPos_Pivot(new Vector2(0, 1)));
                a.SetColor(Color.red);
                a.SetMove(0, 0.125f);
                a.Delete_I(2);

                DeletePromptText();

                Skill.isRunSuccess = false;
                return;
            }

            if (!isSaveEnd)
                GameResourceManager.SetResource(r, r.value + 1);
        }

        // Outside competitive mode every player shares this spawn point; in competitive mode only
        // the interacting player gets it, and nobody does when OnRun runs without
        // interactionTarget.
        if (Game.GetInstance().gameMode != GameMode.Competitive)
        {
            PlayerGroup ag = PlayerGroup.GetAllPlayer();
            for (int i = 0; i < ag.list.Count; i++)
            {
                ag.list[i].SetSPD(LevelManager.CurrentLevel, saveUnit.GetPos(), unit.ID);
                ag.list[i].SetSpawnPointSkill(this);
            }
        }
        else if (interactionTarget != null)
        {
            Player tempPlayer = interactionTarget.GetPlayer();
            if (tempPlayer != null)
            {
                tempPlayer.SetSPD(LevelManager.CurrentLevel, saveUnit.GetPos(), unit.ID);
                tempPlayer.SetSpawnPointSkill(this);
            }
        }

        DeletePromptText();

        var ft = UI_FloatingTextManager.CreateFloatingText("已记录重生点！",
            saveUnit.GetPos_Pivot(new Vector2(0, 1)));
        ft.SetColor(Color.yellow);
        ft.SetMove(0, 0.125f);
        ft.Delete_I(2);

        // The game is written to disk only when the position differs from the previous save here,
        // so repeat use only refreshes the spawn data.
        if (lastSavePos != saveUnit.GetPos())
        {
            GameData.GetInstance().Gad.autoClear = false;
            Game.GetInstance().SaveGame();
            lastSavePos = saveUnit.GetPos();
        }

        isSaveEnd = true;

        unit.SetSprite(SpriteManager.GetSprite(saveEndIcon));
        MusicManager.CreateSound(MusicManager.Get("Save"));
    }

    public override string GetPromptText()
    {
        return "@按下 [<O>] 键记录重生点";
    }
}
