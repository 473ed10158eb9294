/*
 * Sends a ranged ghost that has been hit to its die state once its health module reports it is not
 * alive.
 */
using UnityEngine;

public class GhostRangedGotHitTransitionCriteria{

	private GhostRanged owner;
	
	public GhostRangedGotHitTransitionCriteria(GhostRanged ownerEntity)
	{
		owner = ownerEntity;
	}
	
	public void CheckTransitions()
	{
		if(!owner.healthMod.Alive)
		{
			owner.logic.SwitchToState(EnemyEnumHolder.GHOST_RANGED_DIE_STATE);
		}
		
	}
}
