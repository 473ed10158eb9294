// The game's boss ids as sent with GameEvents.BossKilled and kept in EndlessSpawner.bossSpawns (1 slime, 2 knight, 3 lich).
public static class ENEMYID
{
	public const int BOSSKNIGHT = 2;
}
