// The game's boss ids as BossKnight adds itself to EndlessSpawner.bossSpawns (1 slime, 2 knight, 3 lich).
public enum EnemyNames
{
	bossKnight = 2
}
