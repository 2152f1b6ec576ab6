/*
 * Moves the interacting unit to a stored level and position, which are taken from a target unit
 * whenever one is set. Pointing or start-up assigns the target and, when portal connection is on,
 * stores this unit on the target under "SK_PortalConnection". A portal with no level, position or
 * target of its own then adopts that stored unit as its destination in OnStart, which pairs the
 * two portals. A level change goes either straight through the unit and player (networked
 * competitive mode) or through Game.MovePlayerUnitToLevel with the transition time; otherwise dh
 * is just repositioned.
 */
using UnityEngine;

[Info(Name = "关卡传送门")]
[SkillInfo(TargetType = SkillData.TargetType.PlayerUnit)]
public class SK_LevelPortal : InteractiveSkill, IPointing
{
    [Info(Name = "传送的关卡")]
    public Level level;
    [Info(Name = "传送的位置")]
    public Vector2 pos;
    [Info(Name = "传送的目标")]
    public Unit target;
    [Info(Name = "传送门连接", Explain = "若目标也拥有关卡传送门技能，则可实现互相传送")]
    public bool portalConnection = true;
    [Info(Name = "关卡过渡时间")]
    public float time = 1;
    /// <summary>
    /// Set when the target came from the connection value, so SetTarget does not write a link back
    /// onto the portal that created it.
    /// </summary>
    bool isConnection = false;
    /// <summary>
    /// Limits the 200-point award to once per portal.
    /// </summary>
    private bool addScoreEnd = false;

    public void OnPointing(Unit unit)
    {
        SetTarget(unit);
    }

    private void SetTarget(Unit unit)
    {
        target = unit;

        if (portalConnection && target && !isConnection)
        {
            target.AddValue("SK_PortalConnection", this.unit);
        }
    }

    protected override void OnStart()
    {
        base.OnStart();

        Unit pc = unit.GetValue<Unit>("SK_PortalConnection");

        if (level == null)
        {
            // Only a fully unconfigured portal adopts the link: no level, position still at (0,0),
            // and no target.
            if (pos == default(Vector2) && target == null && pc)
            {
                target = pc;
                level = pc.Level;
                pos = pc.Pos2D;
                isConnection = true;
            }
        }

        SetTarget(target);
    }

    public override string GetPromptText()
    {
        return "@<InteractionTransmit>";
    }

    public override void OnInteraction(Unit target)
    {
        base.OnInteraction(target);

        // A live target overrides level and position on every interaction, so moving the target
        // moves the destination.
        if (this.target)
        {
            level = this.target.Level;
            pos = this.target.Pos2D;
        }

        // With neither level nor target, a position of (0,0) counts as unset and the interaction
        // does nothing.
        if (level == null && this.target == null)
        {
            if (pos == default(Vector2))
            {
                return;
            }
        }

        if (TargetDetection(dh))
        {
            if (!addScoreEnd && Game.gli.gameMode == GameMode.Competitive && !NetManager.GetInstance().IsConnect())
            {
                target.GetPlayer().AddScore(200);
                addScoreEnd = true;
            }

            // A null level, or one equal to the current level, falls to the else branch, which
            // only repositions dh.
            if (level && level != LevelManager.CurrentLevel)
            {
                if (NetManager.GetInstance().IsConnect() && Game.gli.gameMode == GameMode.Competitive)
                {
                    target.SetLevel(level);
                    target.SetPosAndClearForce(pos);

                    // Only the local player's client switches the shown level and camera, but the
                    // spawn level and point are set for every player.
                    if (target.GetPlayer().IsLocalPlayer)
                    {
                        LevelManager.SelectLevel(level);
                        GameCamera.GetInstance().clt.Set(false);
                    }

                    target.GetPlayer().SetSpawnLevel(level);
                    target.GetPlayer().SetSpawnPoint(pos);
                }
                else
                {
                    Game.MovePlayerUnitToLevel(level, pos, time);
                }
            }
            else
            {
                dh.SetPosAndClearForce(pos);
            }
        }
    }
}
