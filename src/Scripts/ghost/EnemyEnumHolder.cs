// The ghosts' state keys (EnemyDefines numbering, so the ranged ghost's StateType keys find the same states).
public static class EnemyEnumHolder
{
	public const int GHOST_PATROL_STATE = EnemyDefines.STATE_PATROL;
	public const int GHOST_ATTACK_STATE = EnemyDefines.STATE_ATTACK;
	public const int GHOST_SEARCH_STATE = EnemyDefines.STATE_SEARCH;
	public const int GHOST_DIE_STATE = EnemyDefines.STATE_DIE;

	public const int GHOST_RANGED_PATROL_STATE = EnemyDefines.STATE_PATROL;
	public const int GHOST_RANGED_ATTACK_STATE = EnemyDefines.STATE_ATTACK;
	public const int GHOST_RANGED_SEARCH_STATE = EnemyDefines.STATE_SEARCH;
	public const int GHOST_RANGED_DIE_STATE = EnemyDefines.STATE_DIE;
}
