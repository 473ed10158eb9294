// The item dropper on Scripts2: DeathSpawn asks it to drop a pickup where an enemy or breakable died; a boss drops its world's big heart until the player has taken it (the heart flags), then a boss item.
using UnityEngine;

public class SpawnCop : MonoBehaviour
{
	public Transform[] enemyDrops;
	public Transform[] breakableDrops;
	public Transform[] bossDrops;
	public Transform bigHeart;

	// Set while a boss's drop is spawning; the dropped item clears it in its OnSpawned.
	public bool fromBoss;

	// Whether the player already took the big heart of each world (set by PlayerHealth.HealthAdd, cleared on a new game).
	public bool forestHeart;
	public bool townHeart;
	public bool dungHeart;
	public bool throneHeart;

	public void SpawnItem(Transform location, bool breakable, bool boss = false)
	{
		Transform item;
		if (boss)
		{
			item = HeartTaken() || bigHeart == null ? Pick(bossDrops) : bigHeart;
		}
		else
		{
			item = Pick(breakable ? breakableDrops : enemyDrops);
		}
		if (item == null)
		{
			return;
		}
		fromBoss = boss;
		PoolBoss.SpawnInPool(item, location.position, Quaternion.identity);
	}

	private bool HeartTaken()
	{
		switch (TileFadeOut.currentEnviron)
		{
			case 1:
				return forestHeart;
			case 2:
				return townHeart;
			case 3:
				return dungHeart;
			case 4:
				return throneHeart;
			default:
				return true;
		}
	}

	private static Transform Pick(Transform[] items)
	{
		if (items == null || items.Length == 0)
		{
			return null;
		}
		return items[Random.Range(0, items.Length)];
	}
}
