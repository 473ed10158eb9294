/*
 * Chooses where a ranged ghost goes from attack: die when not alive, search when it has no target,
 * patrol when its target is dead; with a living target it stays in attack.
 */
using UnityEngine;

public class GhostRangedAttackTransitionCriteria{

	private GhostRanged owner;
	
	public GhostRangedAttackTransitionCriteria(GhostRanged ownerEntity)
	{
		owner = ownerEntity;
	}
	
	public void CheckTransitions()
	{
		if(!owner.healthMod.Alive)
		{
			owner.logic.SwitchToState(EnemyEnumHolder.GHOST_RANGED_DIE_STATE);
		}
		else{
			if(owner.targetMod.target == null)
			{
				owner.logic.SwitchToState(EnemyEnumHolder.GHOST_RANGED_SEARCH_STATE);
			}
			else{
				if(!owner.targetMod.targetHealth.Alive)
				{
					owner.logic.SwitchToState(EnemyEnumHolder.GHOST_RANGED_PATROL_STATE);
				}
			}
		}
		
		
	}
}
