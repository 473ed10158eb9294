/*
 * Decides where the ranged knight goes from PURSUE, checked in order. Death goes to DIE and a
 * missing target to SEARCH. A dead target, or one beyond the pursuit range, goes to PATROL; a
 * target inside attack distance goes to ATTACK.
 */
using UnityEngine;

public class KnightRangedPursueTransitionCriteria
{
	private KnightRanged owner;
	
	public KnightRangedPursueTransitionCriteria(KnightRanged ownerEntity)
	{
		owner = ownerEntity;
	}	
	
	public void CheckTransitions()
	{
		//if ENTITY_IS_DEAD	
		if( !owner.healthMod.Alive ){
			owner.logic.SwitchToState( (int)STATE.DIE );
			return;
		}			
		
		//else if no target
		if(owner.targetMod.target == null){
			owner.logic.SwitchToState( (int)STATE.SEARCH);
			return;
		}	
		
		//else if TARGET_IS_DEAD
		if(!owner.targetMod.targetHealth.Alive){
			owner.logic.SwitchToState( (int)STATE.PATROL);
			return;
		}
		
		//else if target_is_too_far_away
		if(owner.targetMod.Distance > owner.pursueState.activePursuitRange){
			
			owner.logic.SwitchToState( (int)STATE.PATROL );
			
			return;
		}		
		
		//else if target_is_in_range
		if(owner.targetMod.Distance < owner.attackMod.attackModeDistance){
			
			owner.logic.SwitchToState( (int)STATE.ATTACK );
			
			return;
		}	
	}
}
