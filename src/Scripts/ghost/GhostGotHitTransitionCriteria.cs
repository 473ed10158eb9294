/*
 * Sends a ghost in its got-hit state to the die state once its health module reports it is not
 * alive.
 */
using UnityEngine;

public class GhostGotHitTransitionCriteria{

	private Ghost owner;

	public GhostGotHitTransitionCriteria(Ghost ownerEntity)
	{
		owner = ownerEntity;
	}
	
	public void CheckTransitions()
	{
		if(!owner.healthMod.Alive)
		{
			owner.logic.SwitchToState(EnemyEnumHolder.GHOST_DIE_STATE);
		}

	}
}
