/*
 * Decides when a patrolling knight leaves Patrol. Death goes to Die, except for menu monsters;
 * while the player lives, the knight pursues within activePursuitRange unless it is idling, or
 * attacks within attackModeDistance.
 */
using UnityEngine;

public class KnightPatrolTransitionCriteria
{
    private Knight owner;

    public KnightPatrolTransitionCriteria(Knight ownerEntity)
    {
        owner = ownerEntity;
    }

    public void CheckTransitions()
    {
        if (!owner.healthMod.Alive && !owner.menuMonster)
        {
            owner.logic.SwitchToState(StateType.Die);
        }
		else if (owner.targetMod.Distance < owner.pursueState.activePursuitRange && !owner.patrolState.idling && !owner.playerDead)
		{
			owner.logic.SwitchToState(StateType.Pursue);
		}
        else if (owner.targetMod.Distance < owner.attackMod.attackModeDistance && !owner.playerDead )
		{
			owner.logic.SwitchToState(StateType.Attack);
		}
    }

}
