// J25-J41: the campaign's waves and worlds (the charger in the second wave after the set-up screens, each boss from its level's
// wave and its chest's big heart), endless and advanced spawning, and each enemy: spawned from its pool, it waits for the
// go-ahead, comes at the player, and when the spinning sword kills it, its kill reaches GameEvents and the score.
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

		/// <summary>Play as GameplayManager.GameStartCo leaves it: the player in the arena, the sword spinning; the player (a plain
		/// chase, no dodging) has hearts to spare, so a test's fight does not end in its death.</summary>
		private void InPlay()
		{
			ToMainMenu();
			spawner = Scenes.Spawner.GetComponent<EnemySpawner>();
			Scenes.Player.transform.position = Vector3.zero;
			RotateSword sword = Scenes.Weapon.GetComponent<RotateSword>();
			sword.OrbitSpeed = 400f;
			sword.radius = 1.2f;
			sword.rotating = true;
			GameplayManager.inGame = true;
			// The menu's drift round the worlds stops, and the arena shows the world the run starts in.
			Scenes.Find<MenuCameraPosition>().Stop();
			LogoRotateTweens.menuOn = false;
			Scenes.Scripts.GetComponent<TileFadeOut>().GameplayReset();
			HeartsToSpare();
			GameEvents.monsterKilled += id => kills.Add(id);
			GameEvents.bossKillEvent += (id, at) => bossKills.Add(id);
		}

		/// <summary>A run started as a player starts it: Play and Continue through the mode, knight, controls and ability screens
		/// (the ability screen's demo knight goes off), the quest board dismissed; the campaign's first wave comes.</summary>
		private void AfterTheSetUpScreens()
		{
			ToMainMenu();
			Type("seconds 3", "press OptionsButton", "press SkipTutorialBox", "press OptionsExit");
			ThroughTheSetUpScreens();
			Type("seconds 8", "press skipButton1");
			spawner = Scenes.Spawner.GetComponent<EnemySpawner>();
			HeartsToSpare();
			GameEvents.monsterKilled += id => kills.Add(id);
		}

		/// <summary>The player's hearts raised (after the game's reset, which gives it its own back), so that a test's fight, a
		/// plain chase without dodging, does not end in its death.</summary>
		private static void HeartsToSpare()
		{
			HealthScript hearts = Scenes.Player.GetComponent<HealthScript>();
			hearts.maxHP = hearts.hp = 30;
		}

		/// <summary>The campaign from a level, as GameStartCo starts it.</summary>
		private void Campaign(int level)
		{
			spawner.enableSpawning = true;
			spawner.levelNumber = level;
			Scenes.Scripts.GetComponent<GameEvents>().GameStart(level);
			spawner.Spawn();
		}

		/// <summary>The player goes after the nearest enemy (or steps back from it) to keep it at sword's length, then after the
		/// pots and chests, until done or the time is up; while a boss makes its entrance (okToEngage off) the player's controls
		/// are off and it stays put.</summary>
		private void Fight(float seconds, System.Func<bool> done)
		{
			Transform player = Scenes.Player.transform;
			for (int frame = 0; frame < seconds * 60 && !done(); frame++)
			{
				Transform nearest = null;
				List<GameObject> targets = new List<GameObject>(GameObject.FindGameObjectsWithTag("Enemy"));
				if (targets.Count == 0 && Scenes.Spawner.GetComponent<EnemySpawner>().enemyNumbers <= 0)
					targets.AddRange(GameObject.FindGameObjectsWithTag("Breakable"));
				foreach (GameObject e in targets)
					if (e.GetComponentInChildren<Collider2D>() != null && (nearest == null || (e.transform.position - player.position).sqrMagnitude < (nearest.position - player.position).sqrMagnitude))
						nearest = e.transform;
				if (nearest != null && EnemySpawner.okToEngage)
				{
					Vector3 to = nearest.position - player.position;
					to.z = 0f;
					float off = to.magnitude - 1.2f;
					if (Mathf.Abs(off) > 0.1f)
						player.position += (to.magnitude > 0.01f ? to.normalized : Vector3.right) * Mathf.Clamp(off, -3f / 60f, 3f / 60f);
				}
				Type("frames 1");
			}
		}

		[Theory]
		[InlineData("Slime", 1)]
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
			Assert.Equal(new[] { id }, kills);
			Assert.True(ScoreCalculator.scoreHolder > 0);
		}

		/// <summary>Each boss level's wave brings its boss, who makes its entrance and is fought down; its chest, broken even before
		/// the last foe is down, drops the world's big heart (a quarter heart on the HUD) and the next world comes.</summary>
		[Theory]
		[InlineData(1, 1)]	// the Forest Boss: the boss slime, then the town
		[InlineData(2, 2)]	// the Town Boss: the boss knight, then the dungeon
		[InlineData(3, 3)]	// the Dungeon Boss: the lich, then the throne room
		public void EachBossComesWithItsLevelAndItsChestDropsTheBigHeart(int world, int id)
		{
			InPlay();
			int[] starts = { Scenes.ForestStart, Scenes.TownStart, Scenes.DungeonStart, Scenes.ThroneStart };
			int bossLevel = starts[world] - 1;
			Campaign(bossLevel);
			Fight(120f, () => spawner.bossChest != null);
			Type("frames 1");
			// Its chest broken at once, before the boss's last foes are down (as the Bolt that killed the boss breaks it on its way).
			spawner.bossChest.GetComponent<BreakableScript>().Damage(spawner.bossChest.position, 100);
			Type("seconds 3");
			Fight(120f, () => spawner.levelNumber > bossLevel);
			Assert.Equal(new[] { id }, bossKills);
			Assert.Equal(Scenes.Find<DialogContainer>().dialog[2330], GameObject.FindGameObjectWithTag("BossLabel").GetComponent<dfLabel>().Text);
			Assert.Equal("gui_hud_heart_1", Scenes.Find<BigHeartPanel>().heart4.SpriteName);
			Assert.Equal(world + 1, TileFadeOut.currentEnviron);
			Assert.True(ScoreCalculator.scoreHolder >= 1000);
			Assert.DoesNotContain("Error: ", Log);
		}

		[Fact]
		public void WavesPassTheKillGateToTheChargerWhoDashesAndDies()
		{
			AfterTheSetUpScreens();
			Fight(40f, () => spawner.levelNumber > Scenes.ForestStart);
			Assert.Contains("2Level up: Forest 1", Log);
			Assert.True(kills.Count >= 2 && kills.TrueForAll(id => id == 1));
			Assert.True(ScoreCalculator.scoreHolder >= 100 * kills.Count);
			Assert.Equal(Scenes.ForestStart + 1, spawner.levelNumber);
			Assert.Equal("2", spawner.levelLabel.levelLabel.Text);
			Fight(40f, () => kills.Contains(2));
			string forest2 = Log.Substring(Log.IndexOf("2Level up: Forest 2"));
			Assert.Contains("Increasing enemy number with: Slime(Clone)", forest2);
			Assert.DoesNotContain("(in BikeAI on Charger(Clone))", forest2);	// each charger finds the player's body and dashes at it
			Assert.Contains("[MasterAudio] play Charger Dash at Charger(Clone)", forest2);
			Assert.Contains(2, kills);
		}

		[Fact]
		public void WorldStartShowsItsBannerAndUsesItsSpawnPoints()
		{
			InPlay();
			spawner.worldToStartWith = 2;
			Scenes.Scripts.GetComponent<TileFadeOut>().GameplayReset();
			Campaign(Scenes.TownStart);
			LevelIntroBanner banner = Scenes.Find<LevelIntroBanner>();
			banner.MoveIn(spawner.worldToStartWith);
			Type("seconds 2.5");
			Assert.True(banner.labelWelcome.IsVisible);
			Dictionary<int, string> texts = Scenes.Find<DialogContainer>().dialog;
			Assert.Equal(texts[7500], banner.labelWelcome.Text);
			Assert.Equal(texts[2831], banner.labelLevelName.Text);
			Assert.Same(spawner.townSpawners, spawner.spawners);
			Assert.Contains("Increasing enemy number with: Knight(Clone)", Log);
			Type("seconds 3");
			Assert.False(banner.labelLevelName.IsVisible);
		}

		[Fact]
		public void EndlessKillsRaiseTheLevel()
		{
			InPlay();
			AppOptions.endless = true;
			AppOptions.mode = 2;
			EndlessSpawner endless = Scenes.Spawner.GetComponent<EndlessSpawner>();
			endless.endlessSpawn = true;
			Scenes.Scripts.GetComponent<GameEvents>().GameStart(endless.levelNumber);
			endless.StartEndless();
			Fight(40f, () => endless.levelNumber > 1);
			Assert.Equal(2, endless.levelNumber);
			Assert.True(kills.Count >= 6);
			// Endless scores a point a kill (the score pops as the enemy falls, before its kill is counted).
			Assert.True(ScoreCalculator.scoreHolder >= kills.Count);
			Assert.Equal("2", spawner.levelLabel.levelLabel.Text);
		}

		[Fact]
		public void AdvancedStartsAtLevelFifteen()
		{
			InPlay();
			AppOptions.endless = true;
			AppOptions.mode = 3;
			EndlessSpawner endless = Scenes.Spawner.GetComponent<EndlessSpawner>();
			endless.endlessSpawn = true;
			endless.StartEndless();
			Type("seconds 3");
			Assert.Equal(15, endless.levelNumber);
			Assert.Equal("15", spawner.levelLabel.levelLabel.Text);
			Assert.True(endless.enemyNumbers > 0);
		}

		[Fact]
		public void RangedGhostShootsAndTheSwordCannotHurtIt()
		{
			InPlay();
			spawner.levelTimer = 30f;
			Transform ghost = PoolBoss.SpawnInPool(Scenes.RangedGhost.transform, new Vector3(3f, 2f, 0f), Quaternion.identity);
			Fight(6f, () => false);
			Assert.True(Scenes.Player.GetComponent<HealthScript>().hp < 30);
			Assert.True(ghost.gameObject.activeSelf);
			Assert.Equal(1f, ghost.GetComponent<HealthMod>().currentHealth);
			Assert.Empty(kills);
		}

		[Fact]
		public void ShieldTurnsTheSwordAndABlowStunsThenTheEnemyResumes()
		{
			InPlay();
			Transform knight = PoolBoss.SpawnInPool(Scenes.Knight.transform, new Vector3(2f, 0f, 0f), Quaternion.identity);
			AttackableMod attackable = knight.GetComponent<AttackableMod>();
			Knight owner = knight.GetComponent<Knight>();
			Type("frames 1");
			CompassPointer pointer = Object.FindObjectOfType<CompassPointer>();
			Assert.Same(knight, pointer.target);
			attackable.GoInvulnerable();
			Fight(3f, () => Log.Contains("Hit invulnerable enemy"));
			Assert.Equal(2f, attackable.healthMod.currentHealth);
			attackable.StopInvulnerable();
			attackable.RegisterHit(1f, 0.5f);
			Assert.Equal(1f, attackable.healthMod.currentHealth);
			Assert.True(attackable.stunned);
			Assert.False(owner.pathFindMod.IsPathfinding || owner.attackState.attacking);
			Type("seconds 1");
			Assert.False(attackable.stunned);
			Fight(10f, () => kills.Count > 0);
			Assert.Equal(new[] { 5 }, kills);
			Assert.False(pointer.gameObject.activeSelf);
		}
	}
}
