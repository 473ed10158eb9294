/*
 * Ends the attack state when needed: death is checked first and leads to Die; otherwise a null
 * target leads to Search, and in any other case nothing changes.
 */
using UnityEngine;

public class BossLichAttackTransitionCriteria {

    private BossLich owner;
    
    public BossLichAttackTransitionCriteria (BossLich ownerEntity) 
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
