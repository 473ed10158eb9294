/// <summary>
/// Does nothing after the player-death event or for menu monsters. Otherwise it checks in order:
/// death, then a missing or dead target → search, then within pursuit range → pursue, then within
/// attack range → attack. The attack check is reached only when the distance is at least the
/// pursuit range.
/// </summary>
public class GargoylePatrolTransitionCriteria {
	private Gargoyle owner;
	
	public GargoylePatrolTransitionCriteria(Gargoyle ownerEntity) {
        owner = ownerEntity;
    }
	
	public void CheckTransitions() {
        if(!owner.playerDead && !owner.menuMonster){
            if(!owner.healthMod.Alive) {
                owner.logic.SwitchToState(EnemyDefines.STATE_DIE);
            } else if(owner.targetMod.target == null) {
                owner.logic.SwitchToState(EnemyDefines.STATE_SEARCH);
            } else if(!owner.targetMod.targetHealth.Alive && !owner.playerDead) {
                owner.logic.SwitchToState(EnemyDefines.STATE_SEARCH);
            } else if(owner.targetMod.Distance < owner.pursueState.activePursuitRange && !owner.playerDead) {
                owner.logic.SwitchToState(EnemyDefines.STATE_PURSUE);
            } else if(owner.targetMod.Distance < owner.attackMod.attackModeDistance && !owner.playerDead) {
                owner.logic.SwitchToState(EnemyDefines.STATE_ATTACK);
            }
        }
	}
}
