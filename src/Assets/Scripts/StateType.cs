// The knight's and the ranged ghost's state keys (EnemyDefines numbering); BackToLastState makes AILogic revert.
public static class StateType
{
	public const int Patrol = EnemyDefines.STATE_PATROL;
	public const int Attack = EnemyDefines.STATE_ATTACK;
	public const int Pursue = EnemyDefines.STATE_PURSUE;
	public const int Search = EnemyDefines.STATE_SEARCH;
	public const int Die = EnemyDefines.STATE_DIE;
	public const int GotHit = EnemyDefines.STATE_GOT_HIT;
	public const int BackToLastState = AILogic.BackToLastState;
}
