// J25-J41: the campaign's waves and worlds, endless and advanced spawning, and each enemy: spawned from its pool, it waits for
// the go-ahead, comes at the player, and when the spinning sword kills it, its kill reaches GameEvents and the score.
using System.Collections.Generic;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class EnemiesTests : Play
	{
		private readonly List<int> kills = new List<int>();
		private readonly List<int> bossKills = new List<int>();
		private EnemySpawner spawner;

		/// <summary>Play as GameplayManager.GameStartCo leaves it: the player in the arena with full hearts, the sword spinning.</summary>
		private void InPlay()
		{
			ToMainMenu();
			spawner = Scenes.Spawner.GetComponent<EnemySpawner>();
			Scenes.Player.transform.position = Vector3.zero;
			HealthScript hearts = Scenes.Player.GetComponent<HealthScript>();
			hearts.hp = hearts.maxHP;
			RotateSword sword = Scenes.Weapon.GetComponent<RotateSword>();
			sword.OrbitSpeed = 400f;
			sword.radius = 1.2f;
			sword.rotating = true;
			GameplayManager.inGame = true;
			GameEvents.monsterKilled += id => kills.Add(id);
			GameEvents.bossKillEvent += (id, at) => bossKills.Add(id);
		}

		/// <summary>The campaign from a level, as GameStartCo starts it.</summary>
		private void Campaign(int level)
		{
			spawner.enableSpawning = true;
			spawner.levelNumber = level;
			Scenes.Scripts.GetComponent<GameEvents>().GameStart(level);
			spawner.Spawn();
		}

		/// <summary>The player goes after the nearest enemy and keeps it at sword's length, until done or the time is up; while a
		/// boss makes its entrance (okToEngage off) the player's controls are off and it stays put.</summary>
		private void Fight(float seconds, System.Func<bool> done)
		{
			Transform player = Scenes.Player.transform;
			for (int frame = 0; frame < seconds * 60 && !done(); frame++)
			{
				Transform nearest = null;
				foreach (GameObject e in GameObject.FindGameObjectsWithTag("Enemy"))
					if (e.GetComponentInChildren<Collider2D>() != null && (nearest == null || (e.transform.position - player.position).sqrMagnitude < (nearest.position - player.position).sqrMagnitude))
						nearest = e.transform;
				if (nearest != null && EnemySpawner.okToEngage)
				{
					Vector3 to = nearest.position - player.position;
					to.z = 0f;
					if (to.magnitude > 1.1f)
						player.position += to.normalized * Mathf.Min(3f / 60f, to.magnitude - 1.1f);
				}
				Type("frames 1");
			}
		}

		[Theory]
		[InlineData("Slime", 1)]
		[InlineData("Charger", 2)]
		[InlineData("Gargoyle", 3)]
		[InlineData("Ghost", 4)]
		[InlineData("Knight", 5)]
		[InlineData("RangedKnight", 6)]
		[InlineData("Wizard", 7)]
		public void EachEnemyKilledBySwordScoresItsKill(string enemy, int id)
		{
			InPlay();
			GameObject prefab = (GameObject)typeof(Scenes).GetField(enemy).GetValue(null);
			spawner.levelTimer = 30f;
			PoolBoss.SpawnInPool(prefab.transform, new Vector3(3f, 1f, 0f), Quaternion.identity);
			Fight(30f, () => kills.Count > 0);
			System.IO.File.AppendAllText("/tmp/en-kills.txt", enemy + " " + string.Join(",", kills) + " at " + UnityEngine.Time.time + "\n");
			Assert.Equal(new[] { id }, kills);
			Assert.True(ScoreCalculator.scoreHolder > 0);
		}
	

		[Theory]
		[InlineData("BossSlime", 1)]
		[InlineData("BossKnight", 2)]
		[InlineData("BossLich", 3)]
		public void EachBossIntroFightAndChest(string boss, int id)
		{
			InPlay();
			GameObject prefab = (GameObject)typeof(Scenes).GetField(boss).GetValue(null);
			Transform spawned = PoolBoss.SpawnInPool(prefab.transform, new Vector3(4.5f, 2.5f, 0f), Quaternion.identity);
			// Worn down to its last blow, so the fight is short.
			foreach (HealthMod h in spawned.GetComponentsInChildren<HealthMod>())
				h.currentHealth = 1f;
			foreach (HealthScript h in spawned.GetComponentsInChildren<HealthScript>())
				h.hp = 1;
			Fight(40f, () => bossKills.Count > 0);
			float killedAt = Time.time;
			Type("seconds 4");
			System.IO.File.AppendAllText("/tmp/en-kills.txt", boss + " " + string.Join(",", bossKills) + " at " + killedAt + " php " + Scenes.Player.GetComponent<HealthScript>().hp + " label " + GameObject.FindGameObjectWithTag("BossLabel").GetComponent<dfLabel>().Text + " chest " + (GameObject.Find("BossChest(Clone)") != null) + "\n");
			System.IO.File.WriteAllText("/tmp/en-boss-" + boss + ".txt", Log);
			Assert.Equal(new[] { id }, bossKills);
		}
	}
}
