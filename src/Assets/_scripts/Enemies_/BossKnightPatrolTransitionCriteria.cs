/// <summary>
/// Chooses the patrolling boss's next state and does nothing once the player has died: death leads
/// to die; an expired patrol timer with the boss not idling and the target inside
/// activePursuitRange leads to pursue; otherwise it attacks when the target is closer than
/// attackModeDistance.
/// </summary>
public class BossKnightPatrolTransitionCriteria
{
    // Reference to the owner
    private BossKnight owner;

    /// <summary>
    /// Constructor that uses the owner
    /// </summary>
    public BossKnightPatrolTransitionCriteria(BossKnight ownerEntity)
    {
        owner = ownerEntity;
    }

    // Criteria checks
    public void CheckTransitions()
    {
        if (!owner.playerDead)
        {
            if (!owner.healthMod.Alive)
            {
                owner.logic.SwitchToState((int)stateEnum.die);
            }
            else if (owner.patrolState.timer <= 0 && owner.targetMod.Distance < owner.pursueState.activePursuitRange && !owner.patrolState.idling)
            {
                owner.logic.SwitchToState((int)stateEnum.pursue);
            }
            else if (owner.targetMod.Distance < owner.attackMod.attackModeDistance)
            {
                owner.logic.SwitchToState((int)stateEnum.attack);
            }
        }
    }
}
