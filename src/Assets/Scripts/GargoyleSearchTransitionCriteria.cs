/// <summary>
/// Switches to the die state when health is gone, otherwise to patrol as soon as the target module
/// holds a target.
/// </summary>
public class GargoyleSearchTransitionCriteria {
	private Gargoyle owner;
	
	public GargoyleSearchTransitionCriteria(Gargoyle ownerEntity) {
        owner = ownerEntity;
    }
	
	public void CheckTransitions() {
        if(!owner.healthMod.Alive) {
            owner.logic.SwitchToState(EnemyDefines.STATE_DIE);
        } else if(owner.targetMod.target != null) {
			owner.logic.SwitchToState(EnemyDefines.STATE_PATROL);
        }
	}
}
