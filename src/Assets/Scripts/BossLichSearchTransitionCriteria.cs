/*
 * Leaves the search state: death goes to Die first, and a found, living target goes to Teleport.
 */
using UnityEngine;

public class BossLichSearchTransitionCriteria {

    private BossLich owner;
    
    public BossLichSearchTransitionCriteria (BossLich ownerEntity) 
    {
        owner = ownerEntity;
    }

    public void CheckTransitions()
    {
        if (!owner.healthMod.Alive)
        {
            owner.logic.SwitchToState(EnemyState.Die);
        }
        else if (owner.targetMod.target != null && owner.targetMod.targetHealth.Alive)
        {
            // The null test comes first, so targetHealth is only read when there is a target.
            owner.logic.SwitchToState(EnemyState.Teleport);
        }
    }
}
