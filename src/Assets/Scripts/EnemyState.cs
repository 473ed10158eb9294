// The lich boss's state keys (EnemyDefines numbering); GotHit is the key of its event table (LogicEvent.HIT), Stunned its got-hit state's own id.
public static class EnemyState
{
	public const int Attack = EnemyDefines.STATE_ATTACK;
	public const int Search = EnemyDefines.STATE_SEARCH;
	public const int Die = EnemyDefines.STATE_DIE;
	public const int Stunned = EnemyDefines.STATE_GOT_HIT;
	public const int Teleport = EnemyDefines.STATE_TELEPORT;
	public const int GotHit = LogicEvent.HIT;
}
