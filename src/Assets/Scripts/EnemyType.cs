// The game's boss ids as BossLichDieState sends them with GameEvents.BossKilled (1 slime, 2 knight, 3 lich).
public static class EnemyType
{
	public const int Lich = 3;
}
