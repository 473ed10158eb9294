/*
 * Picks the knight's next state from Attack, checked in order. Death and a lost target switch at
 * once, even mid-attack, while the dead-target, range and line-of-sight checks wait until
 * attackState.attacking is false. For example, with activePursuitRange 8 and attackModeDistance 3,
 * a distance of 9 goes to Patrol and a distance of 5 goes to Pursue.
 */
using UnityEngine;

public class KnightAttackTransitionCriteria
{
    private Knight owner;

    public KnightAttackTransitionCriteria(Knight ownerEntity)
    {
        owner = ownerEntity;
    }

    public void CheckTransitions()
    {
        if (!owner.healthMod.Alive)
        {
            owner.logic.SwitchToState(StateType.Die);
        }
        else if (owner.targetMod.target == null)
        {
            owner.logic.SwitchToState(StateType.Search);
        }
        // If our target is dead, go back to patrol state
        else if (!owner.targetMod.targetHealth.Alive && !owner.attackState.attacking)
        {
            owner.logic.SwitchToState(StateType.Patrol);
        }
        else if (owner.targetMod.Distance > owner.pursueState.activePursuitRange && !owner.attackState.attacking)
        {
			owner.logic.SwitchToState(StateType.Patrol);
        }
        else if (owner.targetMod.Distance > owner.attackMod.attackModeDistance && !owner.attackState.attacking)
		{
			owner.logic.SwitchToState(StateType.Pursue);
		}
        else if (!owner.losMod.HaveSight && !owner.attackState.attacking)
        {
            owner.logic.SwitchToState(StateType.Pursue);
        }
    }
}
