/*
 * Handles a player's death and revival. OnDeath plays effects, counts the death, shows a marker
 * and a message, and may schedule an automatic revive. The revive key or that timer goes through
 * KeyInputStart_IgnoreCondition, which, depending on the level's load mode, restarts the game,
 * recreates units, or revives the unit in place. OnRevive then moves it to the player's spawn
 * point and level and sends the player-reset event.
 */
using UnityEngine;

[SkillInfo(Name = "玩家重生")]
public class SK_PlayerRevive : Skill
{
    [Info(Name = "死亡音效", SetType = typeof(AudioClip))]
    public string deathAC = "IW_Death";
    private AudioClip deathAC_;

    [Info(Name = "重生按键")]
    public ControlKey reviveCK = ControlKey.Revive;

    /// <summary>
    /// True only around unit.Revive(), so a death raised during revival doesn't schedule another
    /// auto revive.
    /// </summary>
    private bool isRevive;
    private Timer autoReviveTimer;

    private UI_InfoPanel.UI_TextInfo ti;

    public SK_PlayerRevive()
    {
    }

    protected override void SetControlKey()
    {
        base.SetControlKey();
        AddControlKey(reviveCK);
    }

    public override void KeyInputStart_IgnoreCondition()
    {
        // While the unit is paused the key is ignored, unless the unit is dead.
        if (unit.IsPause() && !unit.IsDeath())
        {
            return;
        }
        base.KeyInputStart_IgnoreCondition();

        if (GameData.GetInstance().Gatd.deathReload)
        {
            // deathPlayerCount plus this player must cover everyone: with 3 players and 1 dead, 2
            // < 3 refuses.
            if (PlayerManager.GetPlayerCount() > 1 && Game.deathPlayerCount + 1 < PlayerManager.GetPlayerCount())
            {
                UI_InfoPanel.AddInfo("只有所有玩家死亡才能重新开始", -1f);
                return;
            }

            PlayerGroup ag = PlayerGroup.GetAllPlayer();
            for (int i = 0; i < ag.list.Count; i++)
            {
                var us = ag.list[i].uc.list;
                for (int s = 0; s < us.Count; s++)
                {
                    if (us[s].GetState(UnitStateType.Death) == null && unit != us[s])
                    {
                        UI_InfoPanel.AddInfo("只有最后存活的玩家才能重新开始", -1f);
                        return;
                    }
                }
            }
        }

        //检测读取模式
        if ((Level.GetCurrentLevel().ld.lm == LevelData.LoadMode.None && GameData.GetInstance().Gatd.deathReload) || Level.GetCurrentLevel().ld.lm == LevelData.LoadMode.DeathReload)
        {
            // A None load mode defers to the global deathReload and deathReUnit settings; only the
            // local player restarts the game.
            if (player.IsLocalPlayer)
            {
                // A restart while still alive didn't pass through OnDeath, so the death is counted
                // here.
                if (unit != null && !unit.IsDeath())
                {
                    GameResourceManager.AddResource("Death", 1);
                }
                Game.ReGame();
                return;
            }
        }
        if ((Level.GetCurrentLevel().ld.lm == LevelData.LoadMode.None && GameData.GetInstance().Gatd.deathReUnit) || Level.GetCurrentLevel().ld.lm == LevelData.LoadMode.DeathReUnit)
        {
            LevelManager.CurrentLevel.ReCreateUnit(null);
        }

        isRevive = true;
        unit.Revive();
        isRevive = false;

        if (autoReviveTimer != null)
        {
            autoReviveTimer.Delete();
            autoReviveTimer = null;
        }
    }

    protected override void OnInit()
    {
        base.OnInit();

        unit.dm = Unit.DeathMode.None;

        canSetEnabled = false;

        deathAC_ = GameData.GetInstance().auda.GetAudioClip(deathAC);
    }

    public override void OnDeath()
    {
        if (player.IsLocalPlayer)
        {
            if (NetManager.GetInstance().IsConnect())
            {
                NetGame.GetInstance().OnPlayerDeath();
            }

            // The auto revive calls the same key handler after autoReviveTime, and later deaths
            // reuse the timer by resetting its time.
            if (!isRevive && ExtendedSetInfoData.GetInstance().autoReviveTime > 0)
            {
                if (autoReviveTimer == null)
                {
                    autoReviveTimer = Timer.Create(KeyInputStart_IgnoreCondition, ExtendedSetInfoData.GetInstance().autoReviveTime);
                    autoReviveTimer.isLateUpdate = true;
                }
                else
                {
                    autoReviveTimer.SetRemainingTime(ExtendedSetInfoData.GetInstance().autoReviveTime);
                }
            }
        }

        Player.triggerPlayer = unit.GetPlayer();
        PrefabManager.CreatePrefab("SE_Death", transform.position, 3);
        GameResourceManager.AddResource("Death", 1);
        if (Game.IsOfficialLevel())
            AchievementSystem.GetInstance().AddValue("Death", 1);
        if (deathAC_ != null)
        {
            MusicManager.CreateSound(deathAC_);
        }

        if (GameData.GetInstance().Gatd.useIWDeath)
        {
            SystemFunction.OpenIWGameOver();
        }

        // The red x marker is created once and moved to each later death spot.
        if (deathFT == null)
        {
            deathFT = UI_FloatingTextManager.CreateFloatingText("x", transform.position);
            deathFT.SetFontSize(20);
            deathFT.SetPivot(new Vector2(0.5f, 0.5f));
            deathFT.SetColor(Color.red);
        }
        else
        {
            deathFT.SetPos(transform.position);
            deathFT.SetLevel(LevelManager.CurrentLevel);
        }
        Player.triggerPlayer = null;

        TextData.player = unit.GetPlayer();
        string t = "@<color=blue>[" + TextData.player.GetPlayerName() + "]</color> <Death>";

        // Each death restarts a 0.5 s window; five deaths, each within 0.5 s of the last, add the
        // hint line, and OnUpdate zeroes the count once a window lapses.
        shortDeathCount++;
        if (shortDeathCount >= 5)
            t += "\n - 若死档请输入 [hd]";
        clearShortDeathTime = 0.5f;

        // One info entry is reused for each death message.
        if (!ti)
            ti = UI_InfoPanel.AddInfo(t, 60f);
        else
            ti.Set(t, 60f);
    }
    UI_FloatingText deathFT;

    private int shortDeathCount = 0;
    private float clearShortDeathTime = 0;
    public override void OnUpdate()
    {
        base.OnUpdate();
        if (clearShortDeathTime > 0)
        {
            clearShortDeathTime -= Time.deltaTime;
            if (clearShortDeathTime <= 0)
            {
                shortDeathCount = 0;
            }
        }
    }

    public override void OnRevive()
    {
        if (UI_Over.isOver)
        {
            return;
        }

        if (GameData.GetInstance().Gatd.useIWDeath)
        {
            SystemFunction.CloseIWGameOver();
        }

        Player.triggerPlayer = player;
        Unit.triggerUnit = unit;

        if (player.IsLocalPlayer)
        {
            if (NetManager.GetInstance().IsConnect())
            {
                NetGame.GetInstance().OnPlayerRevive();
            }
        }

        var spawnLevel = unit.GetPlayer().GetSpawnLevel();
        // When the spawn point is in another level, that level is selected first, then the unit is
        // moved there.
        if (spawnLevel != LevelManager.CurrentLevel)
        {
            LevelManager.SelectLevel(spawnLevel);

        }
        transform.position = unit.GetPlayer().GetSpawnPoint();
        if (spawnLevel != unit.Level)
        {
            unit.SetLevel(spawnLevel);
            GameCamera.GetInstance().clt.Set(false);
        }

        if (ti)
        {
            ti.Remove(false);
            ti = null;
        }

        // Collisions are off while the player-reset event runs and are turned back on afterwards.
        unit.SetCollisionEnabled(false);

        Game.SendPlayerReEvent();

        unit.SetCollisionEnabled(true);
    }
}
