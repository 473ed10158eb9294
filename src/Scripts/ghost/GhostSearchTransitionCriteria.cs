/*
 * A dead ghost goes to its die state; otherwise any assigned target, alive or not, switches it
 * back to attack.
 */
using UnityEngine;

public class GhostSearchTransitionCriteria{

	private Ghost owner;
	
	public GhostSearchTransitionCriteria(Ghost ownerEntity)
	{
		owner = ownerEntity;
	}
	
	public void CheckTransitions()
	{
		if(!owner.healthMod.Alive)
		{
			owner.logic.SwitchToState(EnemyEnumHolder.GHOST_DIE_STATE);
		}
		else
		{
			if(owner.targetMod.target != null)
			{
				owner.logic.SwitchToState(EnemyEnumHolder.GHOST_ATTACK_STATE);
			}
		}		
	}
}
