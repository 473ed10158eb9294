/// <summary>
/// Decides the pursuing boss's next state, with the first matching check winning: die when its own
/// health is gone, search when there is no target, patrol when the target is dead or farther than
/// activePursuitRange, and attack once closer than attackModeDistance; otherwise no switch is made.
/// </summary>
public class BossKnightPursueTransitionCriteria
{
    // Reference to the owner
    private BossKnight owner;

    /// <summary>
    /// Constructor that uses the owner
    /// </summary>
    public BossKnightPursueTransitionCriteria(BossKnight ownerEntity)
    {
        owner = ownerEntity;
    }

    // Criteria checks
    public void CheckTransitions()
    {
        if (!owner.healthMod.Alive)
        {
            owner.logic.SwitchToState((int)stateEnum.die);
        }
        else if (owner.targetMod.target == null)
        {
            owner.logic.SwitchToState((int)stateEnum.search);
        }
        else if (!owner.targetMod.targetHealth.Alive)
        {
            owner.logic.SwitchToState((int)stateEnum.patrol);
        }
        else if (owner.targetMod.Distance > owner.pursueState.activePursuitRange)
        {
            owner.logic.SwitchToState((int)stateEnum.patrol);
        }
        else if (owner.targetMod.Distance < owner.attackMod.attackModeDistance)
        {
            owner.logic.SwitchToState((int)stateEnum.attack);
        }
    }
}
