// The ranged knight's and the knight's state keys (EnemyDefines numbering).
public static class STATE
{
	public const int PATROL = EnemyDefines.STATE_PATROL;
	public const int ATTACK = EnemyDefines.STATE_ATTACK;
	public const int PURSUE = EnemyDefines.STATE_PURSUE;
	public const int SEARCH = EnemyDefines.STATE_SEARCH;
	public const int DIE = EnemyDefines.STATE_DIE;
	public const int GOT_HIT = EnemyDefines.STATE_GOT_HIT;
	public const int ESCAPE = EnemyDefines.STATE_ESCAPE;
}
