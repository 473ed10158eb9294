// The boss knight's state keys (EnemyDefines numbering, as its states' ids 1-5); gotHit is the key of its event table (LogicEvent.HIT), lastSaveStateAction makes AILogic revert.
public static class stateEnum
{
	public const int patrol = EnemyDefines.STATE_PATROL;
	public const int attack = EnemyDefines.STATE_ATTACK;
	public const int pursue = EnemyDefines.STATE_PURSUE;
	public const int search = EnemyDefines.STATE_SEARCH;
	public const int die = EnemyDefines.STATE_DIE;
	public const int gotHit = LogicEvent.HIT;
	public const int lastSaveStateAction = AILogic.BackToLastState;
}
