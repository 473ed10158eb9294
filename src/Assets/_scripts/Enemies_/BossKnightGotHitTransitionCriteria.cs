/// <summary>
/// A hit is a one-step event state: the boss goes to die if health ran out, otherwise back to the
/// state saved before the hit.
/// </summary>
public class BossKnightGotHitTransitionCriteria
{
    // Reference to the owner
    private BossKnight owner;

    /// <summary>
    /// Constructor that uses the owner
    /// </summary>
    public BossKnightGotHitTransitionCriteria(BossKnight ownerEntity)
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
        else
        {
            owner.logic.SwitchToState((int)stateEnum.lastSaveStateAction);
        }
    }

}
