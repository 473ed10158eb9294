/*
 * Only checks for death during the got-hit state, switching to Die once health reports not alive.
 */
using UnityEngine;

public class BossLichGotHitTransitionCriteria {

    private BossLich						owner;
    public bool 							checkForStun;
    
    public BossLichGotHitTransitionCriteria (BossLich ownerEntity) 
    {
        owner = ownerEntity;
    }

    public void CheckTransitions()
    {
        if (!owner.healthMod.Alive)
		{
			owner.logic.SwitchToState(EnemyState.Die);
		}
    }
}
