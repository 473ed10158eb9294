// The events AILogic.RegisterEvent takes: HIT = the enemy got hit (each enemy files its got-hit state under this key in its event table).
public static class LogicEvent
{
	public const int HIT = 1;
}
