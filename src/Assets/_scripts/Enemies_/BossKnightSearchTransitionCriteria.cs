/// <summary>
/// Leaves search as soon as any target is assigned, with no range or sight check.
/// </summary>
public class BossKnightSearchTransitionCriteria
{
    // Reference to the owner
    BossKnight owner;

    /// <summary>
    /// Constructor that uses the owner
    /// </summary>
    public BossKnightSearchTransitionCriteria(BossKnight ownerEntity)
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
        else if (owner.targetMod.target != null)
        {
            owner.logic.SwitchToState((int)stateEnum.pursue);
        }
    }
}
