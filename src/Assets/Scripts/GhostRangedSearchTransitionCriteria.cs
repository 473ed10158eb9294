/*
 * Decides when the ranged ghost leaves Search. Death goes to Die first; otherwise any target sends
 * it to Attack, and with no target it stays.
 */
using UnityEngine;

public class GhostRangedSearchTransitionCriteria
{
    private GhostRanged owner;

    public GhostRangedSearchTransitionCriteria(GhostRanged ownerEntity)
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
            owner.logic.SwitchToState(StateType.Attack);
        }
    }
}
