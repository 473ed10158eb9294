/// <summary>
/// Checked every frame while attacking, first match wins: death, then no target → search. A dead
/// target or one beyond pursuit range → patrol, and beyond attack range → pursue. That range is the
/// widened value set during a swoop.
/// </summary>
public class GargoyleAttackTransitionCriteria {
	private Gargoyle owner;
	
	public GargoyleAttackTransitionCriteria(Gargoyle ownerEntity) {
        owner = ownerEntity;
    }
	
	public void CheckTransitions() {
        if(!owner.healthMod.Alive) {
            owner.logic.SwitchToState(EnemyDefines.STATE_DIE);
        } else if(owner.targetMod.target == null) {
			owner.logic.SwitchToState(EnemyDefines.STATE_SEARCH);
        } else if(!owner.targetMod.targetHealth.Alive) {
			owner.logic.SwitchToState(EnemyDefines.STATE_PATROL);
        } else if(owner.targetMod.Distance > owner.pursueState.activePursuitRange) {
			owner.logic.SwitchToState(EnemyDefines.STATE_PATROL);
        } else if(owner.targetMod.Distance > owner.attackMod.attackModeDistance) {
			owner.logic.SwitchToState(EnemyDefines.STATE_PURSUE);
		}
	}
}
