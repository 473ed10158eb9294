/*
 * Leaves the knight's got-hit state at once: to Die if health is gone, otherwise to
 * BackToLastState.
 */
using UnityEngine;

public class KnightGotHitTransitionCriteria
{
    private Knight owner;

    public KnightGotHitTransitionCriteria(Knight ownerEntity)
    {
        owner = ownerEntity;
    }

    public void CheckTransitions()
    {
        if (!owner.healthMod.Alive)
        {
            owner.logic.SwitchToState(StateType.Die);
        }
        else
        {
            owner.logic.SwitchToState(StateType.BackToLastState);
        }
    }

}
