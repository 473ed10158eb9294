/*
 * Picks the next state for the attacking boss, with the checks run in order and the first match
 * winning. Death and a missing target switch at once. Every later check also needs
 * attackState.attacking to be false, so a swing in progress is not cut short when the target dies,
 * drifts out of range or leaves line of sight.
 */
using UnityEngine;

public class BossKnightAttackTransitionCriteria
{
    // Reference to the owner
    private BossKnight owner;

    /// <summary>
    /// Constructor that uses the owner
    /// </summary>
    public BossKnightAttackTransitionCriteria(BossKnight ownerEntity)
    {
        owner = ownerEntity;
    }

    // Criteria checks
    public void CheckTransitions()
    {
        if (!owner.healthMod.Alive)
        {
            owner.logic.SwitchToState((int)stateEnum.die);
        }
        else if (owner.targetMod.target == null)
        {
            DLog.Log("Switching to Search1");
            owner.logic.SwitchToState((int)stateEnum.search);
        }
        else if (!owner.targetMod.targetHealth.Alive && !owner.attackState.attacking)
        {
            DLog.Log("Switching to Search2");
            owner.logic.SwitchToState((int)stateEnum.patrol);
        }
        else if (owner.targetMod.Distance > owner.pursueState.activePursuitRange && !owner.attackState.attacking)
        {
            DLog.Log("Switching to Patrol");
            owner.logic.SwitchToState((int)stateEnum.patrol);
        }
        else if (owner.targetMod.Distance > owner.attackMod.attackModeDistance && !owner.attackState.attacking)
        {
            DLog.Log("Switching to pursue - targetmod distance > attackModeDistance");
            owner.logic.SwitchToState((int)stateEnum.pursue);
        }
        else if (!owner.losMod.HaveSight && !owner.attackState.attacking)
        {
            DLog.Log("Switching to Pursue because LOS");
            owner.logic.SwitchToState((int)stateEnum.pursue);
        }
    }
}
