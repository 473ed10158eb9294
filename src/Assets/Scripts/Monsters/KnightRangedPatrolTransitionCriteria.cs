using System;
using UnityEngine;

public class KnightRangedPatrolTransitionCriteria
{
	private KnightRanged owner;
	
	public KnightRangedPatrolTransitionCriteria(KnightRanged ownerEntity)
	{
		owner = ownerEntity;
	}	
	
	public void CheckTransitions()
	{
		//if ENTITY_IS_DEAD	
		if(!owner.playerDead && !owner.menuMonster){
			Debug.Log("Checking patrol conditions");
			if( !owner.healthMod.Alive ){
				owner.logic.SwitchToState( (int)STATE.DIE );
				return;
			}			
			
			//else if no target
			//Crash Fix : MonsterCombat has no target in this stage
			//Exception causes infinite loop
			if(owner.targetMod.target == null){
				owner.logic.SwitchToState( (int)STATE.SEARCH);
				return;
			}	
			
			//else if TARGET_IS_DEAD
			if(!owner.targetMod.targetHealth.Alive){
				owner.logic.SwitchToState( (int)STATE.SEARCH);
				return;
			}
			
			//else if target_is_within_pursuit_range
			if(owner.targetMod.Distance < owner.pursueState.activePursuitRange){
				
				owner.logic.SwitchToState( (int)STATE.PURSUE );
				
				return;
			}		
			
			//else if target_is_in_range
			if(owner.targetMod.Distance < owner.attackMod.attackModeDistance){
				
				owner.logic.SwitchToState( (int)STATE.ATTACK);
				
				return;
			}	
		}	
	}
}
