/*
 * Root component of a ranged ghost: Awake registers the ranged attack, search, patrol and die
 * states in a state table and the got-hit state as event 1 in an event table, gives both to the AI
 * logic and then enters the ranged attack state.
 */
using UnityEngine;

public class GhostRanged : Enemy {

	public HealthMod healthMod;
	public DamageMod damageMod;
	public TargetMod targetMod;
	public AILogic logic;
	public GhostRangedAttackState attackState;
	public GhostRangedSearchState searchState;
	public GhostRangedPatrolState patrolState;
	public GhostRangedDieState dieState;
	public GhostRangedGotHitState gotHitState;

	[HideInInspector]
	public AITransitionTable stateTransitionTable;
	public AITransitionTable aiEventTransitionTable;
	
	void Awake()
	{
		SetupNormalStates();
		SetupEventStates();
		// Called after both tables are set on the logic, so they are in place when the first state
		// is chosen.
		logic.SwitchToState(EnemyEnumHolder.GHOST_RANGED_ATTACK_STATE);
		
	}
	
	void SetupNormalStates()
	{
		stateTransitionTable = new AITransitionTable();
		stateTransitionTable.AddState(EnemyEnumHolder.GHOST_RANGED_ATTACK_STATE, attackState);
		stateTransitionTable.AddState(EnemyEnumHolder.GHOST_RANGED_SEARCH_STATE, searchState);
		stateTransitionTable.AddState(EnemyEnumHolder.GHOST_RANGED_PATROL_STATE, patrolState);
		stateTransitionTable.AddState(EnemyEnumHolder.GHOST_RANGED_DIE_STATE, dieState);

		logic.stateTransitionTable = stateTransitionTable;
	}
	
	void SetupEventStates()
	{
		aiEventTransitionTable = new AITransitionTable();
		aiEventTransitionTable.AddState(1, gotHitState);
		logic.eventTransitionTable = aiEventTransitionTable;
	}	
}
