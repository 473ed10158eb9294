// The enemies' state keys: one number per kind of state, which every other key set (STATE, StateType, EnemyState, stateEnum ...) repeats, so a state filed under one name is found under another.
public static class EnemyDefines
{
	public const int STATE_PATROL = 1;
	public const int STATE_ATTACK = 2;
	public const int STATE_PURSUE = 3;
	public const int STATE_SEARCH = 4;
	public const int STATE_DIE = 5;
	public const int STATE_GOT_HIT = 6;
	public const int STATE_TELEPORT = 7;
	public const int STATE_ESCAPE = 8;
}
