/*
 * Got-hit criteria only move a dead knight to DIE. Every other way out of got-hit is handled
 * elsewhere.
 */
using UnityEngine;

public class KnightRangedGotHitTransitionCriteria 
{
	private KnightRanged owner;
	
	public KnightRangedGotHitTransitionCriteria(KnightRanged ownerEntity)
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
		
	}
}
