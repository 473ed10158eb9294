/*
 * From patrol, a dead ghost goes to its die state; otherwise a living target, judged by the target
 * module's health, sends it back to attack.
 */
using UnityEngine;

public class GhostPatrolTransitionCriteria{

	private Ghost owner;
	
	public GhostPatrolTransitionCriteria(Ghost ownerEntity)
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
			if(owner.targetMod.targetHealth.Alive)
			{
				owner.logic.SwitchToState(EnemyEnumHolder.GHOST_ATTACK_STATE);
			}
		}
		
	}
}
