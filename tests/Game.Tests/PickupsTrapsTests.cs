// J28, J42-J44: the trap rooms and the first trap store, pots and chests broken for drops, traps hurting the player, the bomb trap.
using System;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class PickupsTrapsTests : PickupsPlay
	{
		/// <summary>The spawner switches a trap room on, as a level's trapToEnable does.</summary>
		private void TrapRoom(string tag)
		{
			Scenes.Spawner.GetComponent<EnemySpawner>().StartCoroutine("TrapSpawner", tag);
			Wait(1.5f);
		}

		private static Vector3 At(string name) { return GameObject.Find(name).transform.position; }

		/// <summary>The player walks to the spot with the pad stick, slowing down as it nears it, and never leaves the arena's
		/// floor (the walls would stop it there).</summary>
		private void WalkTo(Vector3 to)
		{
			Rect floor = Scenes.Find<WizardTeleportArea>().teleportArea;
			for (int i = 0; i < 300 && (to - Scenes.Player.transform.position).magnitude > 0.1f; i++)
			{
				Vector2 stick = Vector2.ClampMagnitude(to - Scenes.Player.transform.position, 1f);
				Type(FormattableString.Invariant($"axis Horizontal {stick.x}"), FormattableString.Invariant($"axis Vertical {stick.y}"), "frames 1");
				Assert.True(floor.Contains(Scenes.Player.transform.position), "off the arena's floor at " + Scenes.Player.transform.position);
			}
			Type("axis Horizontal 0", "axis Vertical 0");
		}

		[Fact]
		public void SwordBreaksAPotWhichScoresAndDropsAnItem()
		{
			InRun();
			BreakableScript pot = GameObject.Find("Pot1").GetComponent<BreakableScript>();
			RotateSword sword = Scenes.Weapon.GetComponent<RotateSword>();
			sword.radius = 1.2f;
			sword.OrbitSpeed = 360f;
			sword.rotating = true;
			MovePlayer(pot.transform.position - new Vector3(1.2f, 0f, 0f));
			for (int i = 0; i < 120 && !pot.death; i++)
				Type("frames 1");
			sword.rotating = false;
			Assert.True(pot.death);
			Assert.Equal(Scenes.Find<ScoreCalculator>().breakScore, ScoreCalculator.scoreHolder);
			SpawnCop drops = Scenes.Scripts.GetComponent<SpawnCop>();
			Assert.Contains(drops.breakableDrops, d => PoolBoss.PrefabSpawnedCount(d) > 0);
		}

		[Fact]
		public void BrokenChestDropsItsItemAndAPotComesBack()
		{
			InRun();
			Transform chest = PoolBoss.SpawnInPool(Scenes.Pickups.Chest, new Vector3(-3f, -3f, 0f), Quaternion.identity);
			Type("frames 2");
			chest.GetComponent<BreakableScript>().Damage(chest.position, 3);
			BreakableScript pot = GameObject.Find("Pot2").GetComponent<BreakableScript>();
			pot.Damage(pot.transform.position, 2);
			Type("frames 2");
			Assert.Contains(chest.GetComponent<ChestScript>().spawnItems, d => PoolBoss.PrefabSpawnedCount(d) > 0);
			Assert.False(pot.GetComponent<BoxCollider2D>().enabled);
			Wait(12f);
			Assert.Equal(2, pot.health);
			Assert.True(pot.GetComponent<BoxCollider2D>().enabled);
		}

		[Fact]
		public void SpikesOfTheTrapRoomHurtAPlayerWhoWalksOntoThem()
		{
			InRun();
			TrapRoom("TrapPoint1");
			Assert.True(GameObject.Find("SpikeStepTrap1").activeSelf);
			WalkTo(At("SpikeStepTrap1"));
			Wait(3f);
			Assert.Equal(5, hp.hp);
			WalkTo(At("SpikeStepTrap1"));	// the bite knocked the player off: back onto the trap
			Wait(4f);
			Assert.Equal(4, hp.hp);
		}

		[Fact]
		public void FlameSpinnerAndSpikeTrapsEachHurtThePlayer()
		{
			InRun();
			TrapRoom("TrapPoint2");
			foreach (string trap in new[] { "FlameTrap1", "ProximitySpikeTrap3", "SpikeTrap4" })
			{
				hp.hp = 6;
				WalkTo(At(trap));
				Wait(2.5f);
				Assert.True(hp.hp < 6, trap);
			}
			hp.hp = 6;
			WalkTo(At("SpinnerTrap2") + new Vector3(0f, 1.5f, 0f));
			Wait(3.5f);
			Assert.True(hp.hp < 6, "SpinnerTrap2");
		}

		[Fact]
		public void BombTrapSteppedOnBlowsUpTheEnemiesAround()
		{
			InRun();
			TrapRoom("TrapPoint1");
			GameObject enemy = new GameObject("Slime");
			enemy.tag = "Enemy";
			enemy.transform.position = At("BombTrap2") + new Vector3(1.5f, 0f, 0f);
			enemy.AddComponent<Rigidbody2D>().gravityScale = 0f;
			enemy.AddComponent<CircleCollider2D>().radius = 0.4f;
			HealthMod health = enemy.AddComponent<HealthMod>();
			health.currentHealth = 1f;
			AttackableMod attackable = enemy.AddComponent<AttackableMod>();
			attackable.healthMod = health;
			attackable.hitFX = Scenes.Pickups.Fx.gameObject;
			attackable.anim = enemy.AddComponent<Animator>();
			attackable.hitAbility = enemy.AddComponent<HitByAbility>();
			attackable.logic = enemy.AddComponent<AILogic>();
			WalkTo(At("BombTrap2"));
			Wait(0.5f);
			WalkTo(At("BombTrap2") + new Vector3(-2.5f, 0f, 0f));
			Wait(2.5f);
			Assert.False(health.Alive);
			Assert.True(attackable.hitAbility.hitByAbility);
			Wait(5f);
			Assert.False(GameObject.Find("TrapPoint1").transform.Find("BombTrap2").gameObject.activeSelf);
		}

		[Fact]
		public void OnlyASpecialWeaponBreaksATrapForATrapKill()
		{
			InRun();
			TrapRoom("TrapPoint1");
			Vector3 trap = At("SpikeStepTrap3");
			MovePlayer(trap - new Vector3(1.2f, 0f, 0f));
			Wait(0.5f);
			Assert.Equal(0, ScoreCalculator.scoreHolder);
			MovePlayer(Vector3.zero);
			Scenes.Weapon.GetComponent<WeaponStats>().specialAbility = 5;
			Scenes.Scripts.GetComponent<GameEvents>().WeaponChanged(5);
			Wait(0.5f);
			MovePlayer(trap - new Vector3(1.2f, 0f, 0f));
			Wait(0.5f);
			Assert.Equal(Scenes.Find<ScoreCalculator>().trapKillScore, ScoreCalculator.scoreHolder);
			Assert.Contains("[Social] ReportProgress REPORT_ID_ENTRAPMENT 100%", Log);
		}

		[Fact]
		public void FirstTrapStoreShowsTheTrapRoomOnce()
		{
			InRun();
			Transform cam = Camera.main.transform, trapCam = GameObject.FindWithTag("TrapCamPoint").transform;
			// The campaign's trap store level: the spawner sends the old man.
			EnemySpawner spawner = Scenes.Spawner.GetComponent<EnemySpawner>();
			spawner.enableSpawning = true;
			spawner.levelNumber = Scenes.Campaign.FindIndex(level => level.trapsStore);
			spawner.Spawn();
			bool panned = false;
			for (int i = 0; i < 60 && !SPrefs.HasKey("TrapsScenePlayed"); i++)
			{
				Wait(0.5f);
				panned |= Mathf.Abs(cam.position.x - trapCam.position.x) < 0.01f && Mathf.Abs(cam.position.y - trapCam.position.y) < 0.01f;
			}
			Assert.True(panned);
			Assert.True(Scenes.TrapRoom1.activeSelf);
			Assert.True(GameObject.Find("BombTrap2").activeSelf);
			Assert.Equal(1, SPrefs.GetInt("TrapsScenePlayed"));
			Assert.Equal(0, PoolBoss.PrefabSpawnedCount(Scenes.Pickups.TrapStore));
		}
	}
}
