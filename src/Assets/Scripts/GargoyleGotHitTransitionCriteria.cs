/// <summary>
/// While the got-hit state is active, switches to the die state as soon as health reports not
/// alive.
/// </summary>
public class GargoyleGotHitTransitionCriteria {
	private Gargoyle owner;
	
	public GargoyleGotHitTransitionCriteria(Gargoyle ownerEntity) {
        owner = ownerEntity;
    }
	
	public void CheckTransitions() {
        if(!owner.healthMod.Alive) {
            owner.logic.SwitchToState(EnemyDefines.STATE_DIE);
        }
	}
}
