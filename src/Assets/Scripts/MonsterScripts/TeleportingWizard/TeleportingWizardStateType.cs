// The teleporting wizard's state keys (EnemyDefines numbering, as its states' ids 2, 4, 5, 7); GotHit is the key of its event table (LogicEvent.HIT).
public static class TeleportingWizardStateType
{
	public const int Attack = EnemyDefines.STATE_ATTACK;
	public const int Search = EnemyDefines.STATE_SEARCH;
	public const int Die = EnemyDefines.STATE_DIE;
	public const int Teleport = EnemyDefines.STATE_TELEPORT;
	public const int GotHit = LogicEvent.HIT;
}
