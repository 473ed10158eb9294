/*
 * Sends a ghost from attack to its die state once its health module reports it is not alive.
 */
using UnityEngine;

public class GhostAttackTransitionCriteria{

	private Ghost owner;
	
	public GhostAttackTransitionCriteria(Ghost ownerEntity)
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
