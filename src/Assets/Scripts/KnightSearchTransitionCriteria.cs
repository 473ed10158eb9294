/*
 * Ends the knight's search: Die if health is gone, otherwise Pursue as soon as targetMod has a
 * target again.
 */
using UnityEngine;

public class KnightSearchTransitionCriteria
{
    private Knight owner;

    public KnightSearchTransitionCriteria(Knight ownerEntity)
    {
        owner = ownerEntity;
    }

    public void CheckTransitions()
    {
        if (!owner.healthMod.Alive)
        {
            owner.logic.SwitchToState(StateType.Die);
        }
        else if (owner.targetMod.target != null)
        {
            owner.logic.SwitchToState(StateType.Pursue);
        }
    }
}
