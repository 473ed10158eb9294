/*
 * Uses the same order of checks as the attack criteria: death switches to Die first, otherwise a
 * null target switches to Search.
 */
using UnityEngine;

public class BossLichTeleportTransitionCriteria {

    private BossLich owner;
    
    public BossLichTeleportTransitionCriteria (BossLich ownerEntity) 
    {
        owner = ownerEntity;
    }

    public void CheckTransitions()
    {
        if (!owner.healthMod.Alive)
        {
            owner.logic.SwitchToState(EnemyState.Die);
        }
        else if (owner.targetMod.target == null)
        {
            owner.logic.SwitchToState(EnemyState.Search);
        }

    }
}
