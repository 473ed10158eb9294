// The knight's event keys: GotHit is the key of its event table (LogicEvent.HIT).
public static class AIEventType
{
	public const int GotHit = LogicEvent.HIT;
}
