/*
 * From patrol, a ranged ghost goes to its die state if not alive, otherwise back to attack once
 * its target's health reports alive.
 */
using UnityEngine;

public class GhostRangedPatrolTransitionCriteria{
	
	private GhostRanged owner;
	
	public GhostRangedPatrolTransitionCriteria(GhostRanged ownerEntity)
	{
		owner = ownerEntity;
	}
	
	public void CheckTransitions()
	{
		if(!owner.healthMod.Alive)
		{
			owner.logic.SwitchToState(EnemyEnumHolder.GHOST_RANGED_DIE_STATE);
		}
		else
		{
			if(owner.targetMod.targetHealth.Alive)
			{
				owner.logic.SwitchToState(EnemyEnumHolder.GHOST_RANGED_ATTACK_STATE);
			}

		}
		
	}
}
