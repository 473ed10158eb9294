/*
 * Decides when a pursuing knight leaves Pursue. Death goes to Die; a missing target, a dead player
 * or a distance beyond activePursuitRange goes to Patrol; and a distance under attackModeDistance
 * goes to Attack. Otherwise pursuit continues.
 */
using UnityEngine;

public class KnightPursueTransitionCriteria
{
    private Knight owner;

    public KnightPursueTransitionCriteria(Knight ownerEntity)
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
            owner.logic.SwitchToState(StateType.Patrol);
        }
        else if (owner.playerDead)
        {
			owner.logic.SwitchToState(StateType.Patrol);
        }
        else if (owner.targetMod.Distance > owner.pursueState.activePursuitRange)
        {
			owner.logic.SwitchToState(StateType.Patrol);
        }
		else if (owner.targetMod.Distance < owner.attackMod.attackModeDistance)
		{
			owner.logic.SwitchToState(StateType.Attack);
		}
    }

}
