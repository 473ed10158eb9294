/*
 * Decides where the ranged knight goes from ATTACK, checked in priority order. Death goes to DIE;
 * a missing or dead target goes to SEARCH; a target beyond the pursuit range goes to PATROL. A
 * target beyond attack distance, or out of line of sight, goes to PURSUE. Otherwise the knight
 * stays in ATTACK.
 */
using UnityEngine;

public class KnightRangedAttackTransitionCriteria 
{
	private KnightRanged owner;
	
	public KnightRangedAttackTransitionCriteria(KnightRanged ownerEntity)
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
		
		if(!owner.targetMod.targetHealth.Alive){
			owner.logic.SwitchToState( (int)STATE.SEARCH);
			return;
		}
		
		// The pursuit-range test comes before the attack-distance test, so a very distant target
		// sends the knight to patrol rather than pursue.
		if(owner.targetMod.Distance > owner.pursueState.activePursuitRange){
			owner.logic.SwitchToState( (int)STATE.PATROL );
			return;
		}		
		
		if(owner.targetMod.Distance > owner.attackMod.attackModeDistance){
			owner.logic.SwitchToState( (int)STATE.PURSUE);
			return;
		}	
		// Even within attack distance, losing sight sends the knight back to pursue.
		if(!owner.losMod.HaveSight){
			owner.logic.SwitchToState((int)STATE.PURSUE);
			return;
		}	
	}
}
