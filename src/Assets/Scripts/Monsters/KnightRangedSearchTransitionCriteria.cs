/*
 * Leaves the search state for DIE once health is gone, or for PURSUE as soon as any target is set.
 */
using UnityEngine;

public class KnightRangedSearchTransitionCriteria
{
	private KnightRanged owner;
	
	public KnightRangedSearchTransitionCriteria(KnightRanged ownerEntity)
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
		
		//else if target
		if(owner.targetMod.target != null){	
			owner.logic.SwitchToState( (int)STATE.PURSUE);
			return;
		}	
	}
}
