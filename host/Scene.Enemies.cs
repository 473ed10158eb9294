// The enemies' part of the game scene: the spawn points of each world, the campaign's waves (SpawnLevel assets, made here as
// plain objects), the endless data, and one prefab per enemy with every component its code looks up, wired to its own parts
// as the prefab files would be. Prefabs are assets: never awake until Pool Boss copies one into the scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>The game's layers as its code reads them: enemies 10 (the player's bolt seeks them there), ghosts 21 (the
		/// arena's safety net lets them out), the player 16 (the charger's ray looks for "Character" there).</summary>
		public const int EnemyLayer = 10, GhostLayer = 21, PlayerLayer = 16;

		public static GameObject Slime, SubSlime, BossSlime, Charger, Knight, RangedKnight, Ghost, RangedGhost, Gargoyle, Wizard, BossKnight, BossLich;

		/// <summary>The campaign in play order; each world's first level is where the level select starts it.</summary>
		public static List<SpawnLevel> Campaign;
		public static int ForestStart, TownStart, DungeonStart, ThroneStart;

		static partial void BuildEnemies()
		{
			EnemySpawner spawner = Spawner.GetComponent<EnemySpawner>();
			// The player's own layer, which the enemies' line of sight looks for (its sword stays out of it and does not block
			// the view), and its "Character" body that the charger finds by name and sees with its ray.
			if (Player.layer == 0)
				Player.layer = PlayerLayer;
			GameObject character = Named("Character");
			character.transform.SetParent(Player.transform, false);
			character.transform.localPosition = Vector3.zero;
			character.layer = PlayerLayer;
			CircleCollider2D body = character.AddComponent<CircleCollider2D>();
			body.radius = 0.4f;
			body.isTrigger = true;
			BuildSpawnPoints(spawner);
			BuildWalls();
			// Where the final fight's three bosses drop in, under the final camera point.
			Transform finalCam = GameObject.FindGameObjectWithTag("FinalCam").transform;
			if (finalCam.position == Vector3.zero)
				finalCam.position = new Vector3(0f, 0.5f, 0f);
			string[] drops = { "SlimePoint", "LichPoint", "KnightPoint" };
			float[] dropX = { 0f, -3f, 3f };
			for (int i = 0; i < drops.Length; i++)
				if (finalCam.Find(drops[i]) == null)
				{
					Transform point = Named(drops[i]).transform;
					point.SetParent(finalCam, false);
					point.localPosition = new Vector3(dropX[i], 0f, 0f);
				}
			spawner.spawnTester = Asset(Probe<PlayerSpawnTester>("SpawnTester")).transform;
			spawner.spawnFX = Asset(Fx("SpawnFX", 0.5f)).transform;
			spawner.bLevelChanged = true;
			// The label the bosses type their intro on fades out again (BossKnight/BossLich/BossSlimeAI find this tween on it).
			GameObject bossLabel = GameObject.FindGameObjectWithTag("BossLabel");
			if (bossLabel.GetComponent<dfTweenFloat>() == null)
			{
				dfTweenFloat fade = bossLabel.AddComponent<dfTweenFloat>();
				Wiring.Dress(fade);
				fade.StartValue = 1f;
				fade.EndValue = 0f;
				fade.Length = 1f;
			}
			// How many wizard shots may fly at once (nothing counts them up, so any positive cap lets wizards fire).
			Scripts.GetComponent<ProjBoss>().maxProjectiles = 6;

			pointer = BuildPointer().transform;
			Transform projectile = BuildProjectile("EnemyShot").transform;
			Slime = BuildSlime();
			SubSlime = BuildSubSlime();
			Charger = BuildCharger();
			Knight = BuildKnight();
			RangedKnight = BuildRangedKnight(projectile);
			Ghost = BuildGhost();
			RangedGhost = BuildRangedGhost(projectile);
			Gargoyle = BuildGargoyle();
			Wizard = BuildWizard(projectile);
			Transform breakerVol = Asset(BreakerVolume()).transform;
			BossKnight = BuildBossKnight(breakerVol);
			BossLich = BuildBossLich(BuildFireball().transform, projectile, breakerVol);
			BossSlime = BuildBossSlime();

			Campaign = BuildCampaign();
			spawner.levelObjs = Campaign;
			BuildEndless(Spawner.GetComponent<EndlessSpawner>());
		}

		/// <summary>The enemies' texts (the game's string table is not in the repo): the world banner's welcome, the bosses' intros and
		/// each enemy's name, which the death screen shows for the one that killed the player (NameHolder.nameKey).</summary>
		static readonly Dictionary<int, string> enemyTexts = new Dictionary<int, string>
		{
			{ 7500, "Welcome to" },
			{ 2330, "A boss approaches!" }, { 2630, "The final battle begins!" },
			{ 2901, "Slime" }, { 2902, "Charger" }, { 2903, "Gargoyle" }, { 2904, "Ghost" }, { 2905, "Knight" }, { 2906, "Ranged Knight" },
			{ 2907, "Wizard" }, { 2908, "Boss Slime" }, { 2909, "Boss Knight" }, { 2910, "Boss Lich" }, { 2911, "Ranged Ghost" }
		};

		static partial void FinishEnemies()
		{
			// The old man of the trap store (the first trap room's tour) and of the final store (the ending): Pickups' trap store.
			foreach (SpawnLevel level in Campaign)
				if (level.trapsStore || level == finalStore)
					level.enemyList[0] = Pickups.TrapStore != null ? Pickups.TrapStore.gameObject : null;
			// The chest a dying boss leaves: Pickups' chest (breakable, with its loot and the boss drop).
			Transform chest = Pickups.Chest;
			BossSlime.GetComponentInChildren<BossSlimeAI>().chestPrefab = chest;
			BossKnight.GetComponent<BossKnightDieState>().chestPrefab = chest;
			BossLich.GetComponent<BossLichDieState>().chestPrefab = chest;
			// Where the level select starts each world in the campaign.
			LevelSelectMenu select = Find<LevelSelectMenu>();
			select.forestNum = ForestStart;
			select.townNum = TownStart;
			select.dungeonNum = DungeonStart;
			select.throneNum = ThroneStart;
			// Set only by a dying boss (its chest gates the next world): the scene leaves it empty.
			Spawner.GetComponent<EnemySpawner>().bossChest = null;
			DialogContainer dict = Find<DialogContainer>();
			if (dict.languages.Length == 0)
				dict.languages = new[] { new Dictionary<int, string>() };
			foreach (Dictionary<int, string> table in dict.languages)
				if (table != null)
					foreach (KeyValuePair<int, string> t in enemyTexts)
						table.TryAdd(t.Key, t.Value);
		}

		// ---------- the campaign ----------

		/// <summary>Four worlds of waves, each ending in a boss whose level changes the world (levelKey) once the boss and its
		/// brood are dead and its chest is broken; the throne room ends in the final fight.</summary>
		static List<SpawnLevel> BuildCampaign()
		{
			List<SpawnLevel> levels = new List<SpawnLevel>();
			ForestStart = levels.Count;
			levels.Add(Wave("Forest 1", 8, 50, Group(Slime, 3, 1f, 2f)));
			levels.Add(Wave("Forest 2", 15, 60, Group(Slime, 4, 1f, 2f), Group(Charger, 2, 4f, 5f)));
			levels.Add(StoreLevel("Forest Store", true));
			levels.Add(Boss("Forest Boss", BossSlime, 2));
			TownStart = levels.Count;
			levels.Add(Wave("Town 1", 15, 60, Group(Knight, 3, 1f, 3f)));
			levels.Add(Wave("Town 2", 20, 70, Group(Knight, 3, 1f, 3f), Group(RangedKnight, 2, 3f, 5f), Group(Charger, 1, 6f, 6f)));
			SpawnLevel traps = StoreLevel("Town Trap Store", false);
			traps.trapsStore = true;
			levels.Add(traps);
			levels.Add(Boss("Town Boss", BossKnight, 3));
			DungeonStart = levels.Count;
			levels.Add(Wave("Dungeon 1", 15, 60, Group(Ghost, 2, 1f, 4f, true), Group(Gargoyle, 2, 2f, 4f)));
			levels.Add(Wave("Dungeon 2", 20, 70, Group(Gargoyle, 3, 1f, 3f), Group(Wizard, 2, 3f, 5f), Group(Ghost, 2, 5f, 5f, true)));
			levels.Add(StoreLevel("Dungeon Store", false));
			levels.Add(Boss("Dungeon Boss", BossLich, 4));
			ThroneStart = levels.Count;
			levels.Add(Wave("Throne 1", 20, 70, Group(Knight, 2, 1f, 3f), Group(Wizard, 2, 2f, 4f), Group(Gargoyle, 2, 3f, 4f)));
			SpawnLevel swarm = Wave("Throne Swarm", 20, 80, Group(Slime, 6, 0.5f, 1f), Group(Charger, 3, 1f, 2f), Group(RangedKnight, 2, 2f, 4f));
			swarm.swarmLevel = true;
			levels.Add(swarm);
			levels.Add(StoreLevel("Throne Store", false));
			SpawnLevel final = Boss("Final", BossSlime, 4);
			final.finalLevel = true;
			final.changeLevelAfter = false;
			final.requireKillAll = true;
			levels.Add(final);
			finalStore = StoreLevel("Final Store", false);
			levels.Add(finalStore);
			return levels;
		}

		/// <summary>A boss level: the boss comes once, within its first second (the 3-second wave ends while it lives, so it
		/// cannot come again), the other enemies are cut down as it starts, and the next world comes when it is dead.</summary>
		static SpawnLevel Boss(string name, GameObject boss, int nextWorld)
		{
			SpawnLevel level = Wave(name, 3, 0, Group(boss, 1, 0.5f, 1f));
			level.isBossLevel = true;
			level.changeLevelAfter = true;
			level.levelKey = nextWorld;
			return level;
		}

		private static SpawnLevel finalStore;

		/// <summary>A store level: the old man (the shops' part puts him in the level) walks in from a store start to a store
		/// end (the first one from the first store spawn, to show the shop) and the next level comes once the player has left
		/// the shop.</summary>
		static SpawnLevel StoreLevel(string name, bool first)
		{
			SpawnLevel level = Wave(name, 5, 0, Group(null, 1, 1f, 1f));
			level.storeSpawn = true;
			level.firstStore = first;
			level.requireKillAll = true;
			level.isStoreGuy[0] = true;
			return level;
		}

		/// <summary>One kind of enemy in a wave: at most max at a time, the first after delay, then one each spawnDelay (give or take half).</summary>
		struct EnemyGroup
		{
			public GameObject prefab;
			public int max;
			public float delay, spawnDelay;
			public bool ghost;
		}

		static EnemyGroup Group(GameObject prefab, int max, float delay, float spawnDelay, bool ghost = false)
		{
			return new EnemyGroup { prefab = prefab, max = max, delay = delay, spawnDelay = spawnDelay, ghost = ghost };
		}

		/// <summary>A wave that lasts seconds, then moves on once percent of its enemies are killed (the kill-% gate).</summary>
		static SpawnLevel Wave(string name, int seconds, int percent, params EnemyGroup[] groups)
		{
			SpawnLevel level = ScriptableObject.CreateInstance<SpawnLevel>();
			level.name = level.objName = name;
			level.totalWaveTimeSecs = seconds;
			level.waitForPercent = percent > 0;
			level.completionPercent = percent;
			level.trapToEnable = string.Empty;
			level.enemyList = new List<GameObject>();
			level.enemyDelayTimes = new List<float>();
			level.maxEnemies = new List<int>();
			level.interSpawnDelays = new List<float>();
			level.endMonsterAfter = new List<int>();
			level.closeSpawns = new List<bool>();
			level.isGhost = new List<bool>();
			level.isStoreGuy = new List<bool>();
			foreach (EnemyGroup g in groups)
			{
				level.isStoreGuy.Add(false);
				level.enemyList.Add(g.prefab);
				level.enemyDelayTimes.Add(g.delay);
				level.maxEnemies.Add(g.max);
				level.interSpawnDelays.Add(g.spawnDelay);
				level.endMonsterAfter.Add(0);
				level.closeSpawns.Add(false);
				level.isGhost.Add(g.ghost);
			}
			return level;
		}

		/// <summary>J27: endless (and advanced, from level 15) spawning: the enemies by rank, how many of each at once and in all,
		/// the bosses, and the traps of each world (named by their tags).</summary>
		static void BuildEndless(EndlessSpawner endless)
		{
			EndlessData data = ScriptableObject.CreateInstance<EndlessData>();
			data.name = "EndlessData";
			data.enemyLvl0 = Slime;
			data.fullEnemyList = new List<GameObject> { Slime, Charger, Knight, Ghost, Gargoyle, RangedKnight, Wizard };
			data.maxEnemies = new[] { 4, 2, 2, 2, 2, 2, 2 };
			data.totalEnemies = new[] { 8, 4, 4, 4, 4, 4, 4 };
			data.bossList = new List<GameObject> { BossSlime, BossKnight, BossLich };
			data.forestTraps = data.townTraps = data.dungeonTraps = data.throneTraps = new List<string> { "TrapPoint1", "TrapPoint2" };
			data.enemyLvl1List = data.enemyLvl2List = data.enemyLvl3List = data.enemyLvl4List = data.enemyLvl5List = new List<GameObject>();
			data.level = new List<int>();
			endless.EndlessData = data;
			endless.enemiesToKill = 6;
			endless.startPos = Points("EndlessStart", new[] { new Vector2(-4f, 2f), new Vector2(4f, 2f), new Vector2(-4f, -2f), new Vector2(4f, -2f) });
		}

		// ---------- spawn points ----------

		static void BuildSpawnPoints(EnemySpawner spawner)
		{
			// The arena's floor is WizardTeleportArea's rectangle (-6..5.5, -3..3): walkers come in at its rim, ghosts from
			// beyond it (the side they start on sets the way they fly).
			Vector2[] rim = { new Vector2(-5f, 2.5f), new Vector2(0f, 2.7f), new Vector2(4.5f, 2.5f), new Vector2(5f, 0f),
				new Vector2(4.5f, -2.5f), new Vector2(0f, -2.7f), new Vector2(-5f, -2.5f), new Vector2(-5.5f, 0f) };
			spawner.forestSpawners = Points("ForestSpawn", rim);
			spawner.townSpawners = Points("TownSpawn", rim);
			spawner.dungeonSpawners = Points("DungeonSpawn", rim);
			spawner.throneSpawners = Points("ThroneSpawn", rim);
			spawner.ghostSpawners = Points("GhostSpawn", new[] { new Vector2(-8f, 1.5f), new Vector2(-8f, -1.5f), new Vector2(7.5f, 1.5f),
				new Vector2(7.5f, -1.5f), new Vector2(-2f, 5f), new Vector2(2f, -5f) });
			spawner.safetySpawns = Points("SafetySpawn", new[] { new Vector2(-3f, 0f), new Vector2(3f, 0f), new Vector2(0f, 2f), new Vector2(0f, -2f) });
			foreach (Transform t in Points("MinSpawner", new[] { new Vector2(-4f, 1.5f), new Vector2(4f, 1.5f), new Vector2(-4f, -1.5f), new Vector2(4f, -1.5f) }))
				t.gameObject.tag = "MinSpawner";
			Vector2[] storeStarts = { new Vector2(-7f, 0f), new Vector2(6.5f, 0f) };
			Vector2[] storeEnds = { new Vector2(-3.5f, 1f), new Vector2(3f, 1f) };
			spawner.forestStoreStarts = Points("ForestStoreStart", storeStarts);
			spawner.forestStoreEnds = Points("ForestStoreEnd", storeEnds);
			spawner.townStoreStarts = Points("TownStoreStart", storeStarts);
			spawner.townStoreEnds = Points("TownStoreEnd", storeEnds);
			spawner.dungeonStoreStarts = Points("DungeonStoreStart", storeStarts);
			spawner.dungeonStoreEnds = Points("DungeonStoreEnd", storeEnds);
			spawner.throneStoreStarts = Points("ThroneStoreStart", storeStarts);
			spawner.throneStoreEnds = Points("ThroneStoreEnd", storeEnds);
			// The first store's old man comes in on his own path, to show the player the shop.
			spawner.firstStoreSpawn = Points("FirstStoreSpawn", new[] { new Vector2(-7f, 1.5f) })[0];
			spawner.firstStoreTarg = Points("FirstStoreTarget", new[] { new Vector2(-3.5f, 1.5f) })[0];
		}

		/// <summary>The arena's walls around WizardTeleportArea's floor: tagged Blocker, which ends a boss knight's dash and turns
		/// a charger or a jumping slime; on the walls' layer (9), where a slime will not land.</summary>
		static void BuildWalls()
		{
			GameObject walls = Named("ArenaWalls");
			Vector2[] at = { new Vector2(-0.25f, 4f), new Vector2(-0.25f, -4f), new Vector2(-7f, 0f), new Vector2(6.5f, 0f) };
			Vector2[] size = { new Vector2(14f, 1f), new Vector2(14f, 1f), new Vector2(1f, 9f), new Vector2(1f, 9f) };
			for (int i = 0; i < at.Length; i++)
			{
				GameObject wall = Tagged("Wall" + i, "Blocker");
				wall.layer = 9;
				wall.transform.SetParent(walls.transform, false);
				wall.transform.localPosition = at[i];
				wall.AddComponent<BoxCollider2D>().size = size[i];
			}
		}

		static Transform[] Points(string name, Vector2[] at)
		{
			Transform[] points = new Transform[at.Length];
			for (int i = 0; i < at.Length; i++)
			{
				points[i] = Named(name + i).transform;
				points[i].position = at[i];
			}
			return points;
		}

		// ---------- the enemies ----------

		/// <summary>J30: a slime that jumps about in parabolas, coloured by its hit points; dies as kill id 1.</summary>
		static GameObject BuildSlime()
		{
			GameObject go = Body("Slime", 0.35f, false, typeof(HealthScript), typeof(Damage), typeof(DeathSpawn), typeof(FlashRed),
				typeof(HitByAbility), typeof(UIindicator), typeof(EnemySounds), typeof(SlimeAI));
			Shadow(go);
			HealthScript hs = go.GetComponent<HealthScript>();
			hs.maxHP = hs.hp = 2;
			SlimeAI ai = go.GetComponent<SlimeAI>();
			ai.offsets = new[] { new Vector3(1f, 0f, 0f), new Vector3(-1f, 0f, 0f), new Vector3(0f, 1f, 0f), new Vector3(0f, -1f, 0f) };
			Sounds(go, "Slime");
			ClipEvents.Add(go, "JumpPrep", 0.3f, "AnimDone");
			return Seal(go);
		}

		/// <summary>J32: a knight that pursues the player, charges and dashes at it, reels when hit; dies as kill id 5.</summary>
		static GameObject BuildKnight()
		{
			GameObject go = Body("Knight", 0.35f, false, typeof(TargetMod), typeof(HealthMod), typeof(AttackMod), typeof(LineOfSightMod),
				typeof(AIPathing), typeof(Pathfinding.Seeker), typeof(PathFindMod), typeof(MoveToTargetMod), typeof(FlipArt), typeof(AttackableMod),
				typeof(EnemySounds), typeof(DeathSpawn), typeof(FlashRed), typeof(HitByAbility), typeof(UIindicator), typeof(AILogic),
				typeof(KnightAttackState), typeof(KnightSearchState), typeof(KnightPatrolState), typeof(KnightPursueState),
				typeof(KnightDieState), typeof(KnightGotHitState), typeof(Knight));
			go.AddComponent<BoxCollider2D>().enabled = false;
			Shadow(go);
			CircleCollider2D breaker = Breaker(go);
			go.GetComponent<KnightAttackState>().breakerCir = breaker;
			go.GetComponent<KnightPursueState>().spawnBreaker = breaker;
			Health(go, 2f);
			go.GetComponent<AIPathing>().speed = 1.5f;
			Attackable(go);
			Sight(go);
			Sounds(go, "Knight");
			return Seal(go);
		}

		/// <summary>J31: the boss slime's sub-slimes: a first hop to the spot the boss picked, then as a slime; kill id 1.</summary>
		static GameObject BuildSubSlime()
		{
			GameObject go = Body("SubSlime", 0.3f, false, typeof(HealthScript), typeof(Damage), typeof(DeathSpawn), typeof(FlashRed),
				typeof(HitByAbility), typeof(UIindicator), typeof(EnemySounds), typeof(spawnedSlimeAI));
			Shadow(go);
			HealthScript hs = go.GetComponent<HealthScript>();
			hs.maxHP = hs.hp = 1;
			go.GetComponent<spawnedSlimeAI>().offsets = new[] { new Vector3(0.5f, 0f, 0f), new Vector3(-0.5f, 0f, 0f), new Vector3(0f, 0.5f, 0f), new Vector3(0f, -0.5f, 0f) };
			Sounds(go, "Slime");
			ClipEvents.Add(go, "JumpPrep", 0.3f, "AnimDone");
			return Seal(go);
		}

		/// <summary>J38: the charger: dashes straight at the player, then roams in straight lines; its shield turns blows from
		/// the front; kill id 2.</summary>
		static GameObject BuildCharger()
		{
			GameObject go = Body("Charger", 0.35f, false, typeof(HealthScript), typeof(Damage), typeof(DeathSpawn), typeof(FlashRed),
				typeof(HitByAbility), typeof(UIindicator), typeof(EnemySounds), typeof(BikeAI));
			go.GetComponent<BikeAI>().breaker = Breaker(go);
			HealthScript hs = go.GetComponent<HealthScript>();
			hs.maxHP = hs.hp = 2;
			Sounds(go, "Charger");
			go.GetComponent<EnemySounds>().dashSound = "Charger Dash";
			return Seal(go);
		}

		/// <summary>J33: the ranged knight: pursues, stops to fire a volley, runs off, escapes when pressed; kill id 6.</summary>
		static GameObject BuildRangedKnight(Transform projectile)
		{
			GameObject go = Body("RangedKnight", 0.35f, false, typeof(TargetMod), typeof(HealthMod), typeof(AttackMod), typeof(LineOfSightMod),
				typeof(AIPathing), typeof(Pathfinding.Seeker), typeof(PathFindMod), typeof(FireProjectileMod), typeof(FlipArt), typeof(AttackableMod),
				typeof(EnemySounds), typeof(DeathSpawn), typeof(FlashRed), typeof(HitByAbility), typeof(UIindicator), typeof(FireControl),
				typeof(AILogic), typeof(KnightRangedAttackState), typeof(KnightRangedSearchState), typeof(KnightRangedPatrolState),
				typeof(KnightRangedPursueState), typeof(KnightRangedDieState), typeof(KnightRangedGotHitState), typeof(KnightRangedEscapeState),
				typeof(KnightRanged));
			Shadow(go);
			KnightRangedAttackState attack = go.GetComponent<KnightRangedAttackState>();
			attack.spawnBreaker = Breaker(go);
			attack.totalShots = 2;
			attack.shotTimer = 0.4f;
			attack.minRetreatDistance = 3f;
			attack.maxRetreatDistance = 6f;
			go.GetComponent<AttackMod>().attackModeDistance = 4f;
			Shooter(go, projectile);
			Health(go, 2f);
			go.GetComponent<AIPathing>().speed = 1.5f;
			Attackable(go);
			Sight(go);
			Sounds(go, "RangedKnight");
			// The "Shoot" clip fires the shot half way through (its event calls FireControl.Fire).
			ClipEvents.Add(go, "Shoot", 0.2f, "Fire");
			return Seal(go);
		}

		/// <summary>J34: the ghost: comes in from beyond the arena's edge and weaves across it in a sine wave, passing through
		/// walls (a trigger); reels when struck; kill id 4.</summary>
		static GameObject BuildGhost()
		{
			GameObject go = Body("Ghost", 0.35f, true, typeof(TargetMod), typeof(HealthMod), typeof(DamageMod), typeof(FlipArt),
				typeof(AttackableMod), typeof(EnemySounds), typeof(DeathSpawn), typeof(FlashRed), typeof(HitByAbility), typeof(IsGhost),
				typeof(AILogic), typeof(GhostAttackState), typeof(GhostSearchState), typeof(GhostPatrolState), typeof(GhostDieState),
				typeof(GhostGotHitState), typeof(Ghost));
			UnityEngine.Object.DestroyImmediate(go.GetComponent<Rigidbody2D>());
			go.layer = GhostLayer;
			Trail(go, go.GetComponent<GhostAttackState>());
			Health(go, 1f);
			go.GetComponent<GhostAttackState>().speed = 0.15f;
			Attackable(go);
			Sounds(go, "Ghost");
			return Seal(go);
		}

		/// <summary>J35: the ranged ghost: weaves across like the ghost and shoots from afar. Its code gives it no way to be
		/// hurt (its hit delay never runs down, so a sword blow does nothing) and its die state raises no kill, so no wave
		/// counts on it.</summary>
		static GameObject BuildRangedGhost(Transform projectile)
		{
			GameObject go = Body("RangedGhost", 0.35f, true, typeof(TargetMod), typeof(HealthMod), typeof(DamageMod), typeof(FlipArt),
				typeof(FireProjectileMod), typeof(AttackableMod), typeof(EnemySounds), typeof(HitByAbility), typeof(IsGhost), typeof(AILogic),
				typeof(GhostRangedAttackState), typeof(GhostRangedSearchState), typeof(GhostRangedPatrolState), typeof(GhostRangedDieState),
				typeof(GhostRangedGotHitState), typeof(GhostRanged));
			UnityEngine.Object.DestroyImmediate(go.GetComponent<Rigidbody2D>());
			go.layer = GhostLayer;
			Shooter(go, projectile);
			Health(go, 1f);
			go.GetComponent<GhostRangedAttackState>().speed = 0.15f;
			Attackable(go);
			Sounds(go, "RangedGhost");
			return Seal(go);
		}

		/// <summary>J36: the gargoyle: hovers after the player, swoops at it; kill id 3.</summary>
		static GameObject BuildGargoyle()
		{
			GameObject go = Body("Gargoyle", 0.35f, false, typeof(TargetMod), typeof(HealthMod), typeof(AttackMod), typeof(MoveToTargetMod),
				typeof(AttackableMod), typeof(EnemySounds), typeof(DeathSpawn), typeof(FlashRed), typeof(HitByAbility), typeof(UIindicator),
				typeof(FlipArt), typeof(AILogic), typeof(GargoyleAttackState), typeof(GargoyleSearchState), typeof(GargoylePursueState),
				typeof(GargoylePatrolState), typeof(GargoyleDieState), typeof(GargoyleGotHitState), typeof(Gargoyle));
			Shadow(go);
			go.GetComponent<GargoyleAttackState>().spriteObj = Sprite(go).transform;
			Health(go, 2f);
			go.GetComponent<MoveToTargetMod>().moveSpeed = 1.5f;
			go.GetComponent<AttackMod>().attackModeDistance = 2.5f;
			Attackable(go);
			Sounds(go, "Gargoyle");
			return Seal(go);
		}

		/// <summary>J37: the wizard: teleports to a spot inside the arena (WizardTeleportArea) and fires at the player;
		/// kill id 7.</summary>
		static GameObject BuildWizard(Transform projectile)
		{
			GameObject go = Body("Wizard", 0.35f, false, typeof(TargetMod), typeof(HealthMod), typeof(AttackMod), typeof(LineOfSightMod),
				typeof(FireProjectileMod), typeof(FlipArt), typeof(AttackableMod), typeof(EnemySounds), typeof(DeathSpawn), typeof(FlashRed),
				typeof(HitByAbility), typeof(UIindicator), typeof(ReSkinAnimation), typeof(AILogic), typeof(TeleportingWizardAttackState),
				typeof(TeleportingWizardTeleportState), typeof(TeleportingWizardSearchState), typeof(TeleportingWizardDieState),
				typeof(TeleportingWizardGotHitState), typeof(TeleportingWizard));
			GameObject shadow = Shadow(go);
			go.GetComponent<TeleportingWizardDieState>().shadowSR = shadow.GetComponent<SpriteRenderer>();
			go.GetComponent<TeleportingWizard>().spriteObj = Sprite(go);
			Shooter(go, projectile);
			Health(go, 2f);
			Attackable(go);
			Sight(go);
			Sounds(go, "Wizard");
			return Seal(go);
		}

		/// <summary>J39: the boss knight: an intro on the boss label, then patrols, charges and spins its staff; leaves a chest.</summary>
		static GameObject BuildBossKnight(Transform breakerVol)
		{
			GameObject go = Body("BossKnight", 0.5f, false, typeof(TargetMod), typeof(HealthMod), typeof(AttackMod), typeof(LineOfSightMod),
				typeof(AIPathing), typeof(Pathfinding.Seeker), typeof(PathFindMod), typeof(MoveToTargetMod), typeof(FlipArt), typeof(AttackableMod),
				typeof(EnemySounds), typeof(DeathSpawn), typeof(FlashRed), typeof(HitByAbility), typeof(UIindicator), typeof(NameHolder),
				typeof(Damage), typeof(AILogic), typeof(BossKnightAttackState), typeof(BossKnightSearchState), typeof(BossKnightPatrolState),
				typeof(BossKnightPursueState), typeof(BossKnightDieState), typeof(BossKnightGotHitState), typeof(BossKnight));
			Shadow(go);
			BossKnight boss = go.GetComponent<BossKnight>();
			boss.spriteObj = Sprite(go);
			boss.offsets = new[] { new Vector3(3f, 0f, 0f), new Vector3(-3f, 0f, 0f), new Vector3(0f, 2f, 0f) };
			boss.spawnTester = Asset(Tester("BossSpawnTester")).transform;
			boss.trigCir2d = Breaker(go);
			boss.trigCir2d.gameObject.AddComponent<BossKnightCircleTrigger>();
			boss.breakerVol = breakerVol;
			go.GetComponent<BossKnightAttackState>().dashSpeed = 8f;
			go.GetComponent<BossKnightDieState>().staffSpin = Staff(go);
			go.GetComponent<BossKnightDieState>().staffSR = go.GetComponent<BossKnightDieState>().staffSpin.GetComponent<SpriteRenderer>();
			go.GetComponent<BossKnightDieState>().deathFXSpawners = Points(go, "deathFXSpawner", new Vector2(0.3f, 0.3f), new Vector2(-0.3f, 0f));
			Health(go, 6f);
			go.GetComponent<AIPathing>().speed = 1.5f;
			Attackable(go);
			go.GetComponent<AttackableMod>().isBoss = true;
			go.GetComponent<DeathSpawn>().isBoss = true;
			Sight(go);
			Sounds(go, "BossKnight");
			return Seal(go);
		}

		/// <summary>J40: the boss lich: an intro, then teleports about and rains fireballs; leaves a chest.</summary>
		static GameObject BuildBossLich(Transform fireball, Transform projectile, Transform breakerVol)
		{
			GameObject go = Body("BossLich", 0.5f, false, typeof(TargetMod), typeof(HealthMod), typeof(AttackMod), typeof(LineOfSightMod),
				typeof(FireProjectileMod), typeof(FlipArt), typeof(AttackableMod), typeof(EnemySounds), typeof(DeathSpawn), typeof(FlashRed),
				typeof(HitByAbility), typeof(UIindicator), typeof(NameHolder), typeof(Damage), typeof(AILogic), typeof(BossLichAttackState),
				typeof(BossLichTeleportState), typeof(BossLichSearchState), typeof(BossLichDieState), typeof(BossLichGotHitState), typeof(BossLich));
			go.AddComponent<BoxCollider2D>().enabled = false;
			Shadow(go);
			BossLich boss = go.GetComponent<BossLich>();
			boss.spriteObj = Sprite(go);
			boss.offsets = new[] { new Vector3(3f, 0f, 0f), new Vector3(-3f, 0f, 0f), new Vector3(0f, 2f, 0f) };
			boss.spawnTester = Asset(Tester("LichSpawnTester")).transform;
			go.GetComponent<BossLichTeleportState>().spawnTester = boss.spawnTester;
			go.GetComponent<BossLichTeleportState>().breakerVol = breakerVol;
			go.GetComponent<BossLichAttackState>().fireballPrefab = fireball;
			go.GetComponent<BossLichDieState>().staffSpin = Staff(go);
			go.GetComponent<BossLichDieState>().staffSR = go.GetComponent<BossLichDieState>().staffSpin.GetComponent<SpriteRenderer>();
			go.GetComponent<BossLichDieState>().deathFXSpawners = Points(go, "deathFXSpawner", new Vector2(0.3f, 0.3f), new Vector2(-0.3f, 0f));
			Shooter(go, projectile);
			FireProjectileMod fire = go.GetComponent<FireProjectileMod>();
			fire.respectHealthStage = true;
			// Its missile burst is a fan of shots (ArcFiringRoutine), which ends the attack; a plain shot would leave it firing for good.
			fire.arcFire = true;
			fire.arcOffsets = new[] { -30, -15, 0, 15, 30 };
			Health(go, 6f);
			Attackable(go);
			go.GetComponent<AttackableMod>().isBoss = true;
			go.GetComponent<DeathSpawn>().isBoss = true;
			Sight(go);
			Sounds(go, "BossLich");
			return Seal(go);
		}

		/// <summary>J31: the boss slime: drops in from above next to the player, spits out sub-slimes, leaps after the player
		/// and crashes down; leaves a chest. The spawned object is its root; the slime itself is a child that falls to it.</summary>
		static GameObject BuildBossSlime()
		{
			GameObject root = Tagged("BossSlime", "Enemy");
			root.AddComponent<Damage>();
			GameObject go = Body("BossSlimeSprite", 0.8f, false, typeof(HealthScript), typeof(Damage), typeof(DeathSpawn), typeof(HitByAbility),
				typeof(EnemySounds), typeof(BossSlimeCollision), typeof(BossSlimeAI));
			go.transform.SetParent(root.transform, false);
			go.GetComponent<Rigidbody2D>().isKinematic = true;
			CircleCollider2D trigger = go.AddComponent<CircleCollider2D>();
			trigger.radius = 0.8f;
			trigger.isTrigger = true;
			GameObject shadow = Named("shadow");
			shadow.transform.SetParent(root.transform, false);
			Wiring.Dress(shadow.AddComponent<SpriteRenderer>());
			HealthScript hs = go.GetComponent<HealthScript>();
			hs.maxHP = hs.hp = 8;
			BossSlimeAI ai = go.GetComponent<BossSlimeAI>();
			ai.rootSprite = root.transform;
			ai.shadow = shadow;
			ai.cir2d = go.GetComponent<CircleCollider2D>();
			ai.trigger2d = trigger;
			ai.slimeSpawn = SubSlime.transform;
			// The final fight brings the other two bosses in with it.
			ai.bossLich = BossLich.transform;
			ai.bossKnight = BossKnight.transform;
			ai.offsets = new[] { new Vector3(3f, 0f, 0f), new Vector3(-3f, 0f, 0f) };
			ai.spawnTester = Asset(Tester("SlimeSpawnTester")).transform;
			ai.subTester = ai.spawnTester;
			ai.subSpawners = Points(root, "subSpawner", new Vector2(-0.8f, 0f), new Vector2(0.8f, 0f), new Vector2(-0.6f, -0.5f), new Vector2(0.6f, -0.5f));
			ai.jumpTargs = Points(root, "jumpTarg", new Vector2(-2f, 0f), new Vector2(2f, 0f), new Vector2(-1.5f, -1.5f), new Vector2(1.5f, -1.5f));
			ai.vulnTime = 2f;
			ai.jumpTime = 0.8f;
			ai.airTime = 1.5f;
			ai.flashTime = ai.solidTime = 0.1f;
			ai.explodeTime = 0.3f;
			go.GetComponent<BossSlimeCollision>().spriteObj = go;
			go.GetComponent<DeathSpawn>().isBoss = true;
			Sounds(go, "BossSlime");
			go.transform.localPosition = Vector3.zero;
			return Seal(root);
		}

		// ---------- what the enemies leave and throw ----------

		/// <summary>The compass pointer an enemy's UIindicator keeps at the screen's edge while the enemy lives, with its HUD twin.</summary>
		static GameObject BuildPointer()
		{
			GameObject ui = Named("UIPointer");
			Wiring.Dress(ui.AddComponent<SpriteRenderer>());
			Seal(ui);
			GameObject go = Named("CompassPointer");
			go.AddComponent<CompassPointer>().uiPointer = ui.transform;
			return Seal(go);
		}

		private static Transform pointer;

		/// <summary>An enemy shot (Projectile): flies at where the player was and hurts on touch.</summary>
		static GameObject BuildProjectile(string name)
		{
			GameObject go = Named(name);
			Wiring.Dress(go.AddComponent<SpriteRenderer>());
			CircleCollider2D c = go.AddComponent<CircleCollider2D>();
			c.radius = 0.15f;
			c.isTrigger = true;
			go.AddComponent<Projectile>();
			return Seal(go);
		}

		/// <summary>The lich's fireball: a warning mark on the ground, the ball falls onto it and bursts.</summary>
		static GameObject BuildFireball()
		{
			GameObject root = Named("LichFireball");
			GameObject core = Named("Fireball");
			core.transform.SetParent(root.transform, false);
			core.tag = "Enemy";
			Wiring.Dress(core.AddComponent<SpriteRenderer>());
			core.AddComponent<Animator>();
			CircleCollider2D c = core.AddComponent<CircleCollider2D>();
			c.radius = 0.4f;
			core.AddComponent<FireballDmgTrigger>();
			core.AddComponent<Damage>();
			BossLichFireball fb = core.AddComponent<BossLichFireball>();
			fb.cir2D = c;
			GameObject ball = Named("ball");
			ball.transform.SetParent(core.transform, false);
			Wiring.Dress(ball.AddComponent<SpriteRenderer>());
			fb.fireball = ball;
			GameObject warning = Named("warning");
			warning.transform.SetParent(core.transform, false);
			fb.warning = warning.AddComponent<SpriteRenderer>();
			Wiring.Dress(fb.warning);
			fb.dropSound = "Fireball Drop";
			fb.explodeSound = "Fireball Explode";
			ClipEvents.Add(core, "Impact", 0.4f, "DisableSR");
			return Seal(root);
		}

		// ---------- prefab parts ----------

		/// <summary>A shooter's fire points and the shot it fires.</summary>
		static void Shooter(GameObject go, Transform projectile)
		{
			FireProjectileMod f = go.GetComponent<FireProjectileMod>();
			f.projectilePrefab = projectile;
			f.isStationary = false;
			Transform point = Points(go, "firePoint", new Vector2(0f, 0.2f))[0];
			f.projectileFirePoint = point;
			f.pointUpRight1 = Points(go, "shotPoint1", new Vector2(0.2f, 0.2f))[0];
			f.pointUpRight2 = Points(go, "shotPoint2", new Vector2(-0.2f, 0.2f))[0];
		}

		/// <summary>Moves the enemy's art (renderer and animator) to a child that bobs (Hover), teleports out of sight or swoops
		/// on its own, for the enemies whose code moves or hides its sprite object apart from its body.</summary>
		static GameObject Sprite(GameObject go)
		{
			UnityEngine.Object.DestroyImmediate(go.GetComponent<SpriteRenderer>());
			UnityEngine.Object.DestroyImmediate(go.GetComponent<Animator>());
			GameObject s = Named("sprite");
			s.transform.SetParent(go.transform, false);
			Wiring.Dress(s.AddComponent<SpriteRenderer>());
			s.AddComponent<Animator>();
			s.AddComponent<Hover>();
			return s;
		}

		/// <summary>A boss's staff, which flies off spinning when the boss dies.</summary>
		static StaffSpin Staff(GameObject go)
		{
			GameObject staff = Named("staff");
			staff.transform.SetParent(go.transform, false);
			Wiring.Dress(staff.AddComponent<SpriteRenderer>());
			staff.AddComponent<Rigidbody2D>().gravityScale = 0f;
			return staff.AddComponent<StaffSpin>();
		}

		static void Trail(GameObject go, GhostAttackState attack)
		{
			GameObject trail = Named("trail");
			trail.transform.SetParent(go.transform, false);
			attack.ghostTrail = trail.AddComponent<ParticleSystem>();
			trail.AddComponent<SpriteRenderer>();
			go.GetComponent<Ghost>().trail = trail;
			go.GetComponent<GhostDieState>().trail = trail;
		}

		static Transform[] Points(GameObject go, string name, params Vector2[] at)
		{
			Transform[] points = new Transform[at.Length];
			for (int i = 0; i < at.Length; i++)
			{
				points[i] = Named(name + i).transform;
				points[i].SetParent(go.transform, false);
				points[i].localPosition = at[i];
			}
			return points;
		}

		/// <summary>The volume a boss lands or appears in: it breaks the pots in its way (BossKnightCircleTrigger).</summary>
		static GameObject BreakerVolume()
		{
			GameObject go = Named("BreakerVolume");
			CircleCollider2D c = go.AddComponent<CircleCollider2D>();
			c.radius = 1f;
			c.isTrigger = true;
			go.AddComponent<Rigidbody2D>().isKinematic = true;
			go.AddComponent<BossKnightCircleTrigger>();
			return go;
		}

		/// <summary>A boss's landing probe: a trigger that a solid collider at the spot blocks.</summary>
		static GameObject Tester(string name)
		{
			GameObject go = Probe<SpawnTester>(name);
			CircleCollider2D c = go.AddComponent<CircleCollider2D>();
			c.radius = 0.5f;
			c.isTrigger = true;
			go.AddComponent<Rigidbody2D>().isKinematic = true;
			return go;
		}

		/// <summary>An enemy's body: tagged Enemy on the enemy layer, a Rigidbody2D without gravity, its collider, a renderer
		/// showing a blank sprite and an animator, then its parts in the order given (states before the enemy class, whose Awake
		/// enters a state at once).</summary>
		static GameObject Body(string name, float radius, bool trigger, params Type[] parts)
		{
			GameObject go = Tagged(name, "Enemy");
			go.layer = EnemyLayer;
			Rigidbody2D body = go.AddComponent<Rigidbody2D>();
			body.gravityScale = 0f;
			body.drag = 4f;
			body.freezeRotation = true;
			CircleCollider2D circle = go.AddComponent<CircleCollider2D>();
			circle.radius = radius;
			circle.isTrigger = trigger;
			Wiring.Dress(go.AddComponent<SpriteRenderer>());
			go.AddComponent<Animator>();
			foreach (Type t in parts)
				go.AddComponent(t);
			return go;
		}

		static GameObject Shadow(GameObject go)
		{
			GameObject shadow = Named("shadow");
			shadow.transform.SetParent(go.transform, false);
			shadow.transform.localPosition = new Vector3(0f, -0.05f, 0f);
			Wiring.Dress(shadow.AddComponent<SpriteRenderer>());
			return shadow;
		}

		/// <summary>The trigger that breaks pots in an enemy's way while it dashes or is stuck; off until then.</summary>
		static CircleCollider2D Breaker(GameObject go)
		{
			GameObject b = Named("breaker");
			b.transform.SetParent(go.transform, false);
			b.layer = EnemyLayer;
			CircleCollider2D c = b.AddComponent<CircleCollider2D>();
			c.radius = 0.5f;
			c.isTrigger = true;
			c.enabled = false;
			return c;
		}

		static void Health(GameObject go, float hp)
		{
			HealthMod h = go.GetComponent<HealthMod>();
			h.maxHealth = h.currentHealth = hp;
		}

		static void Attackable(GameObject go)
		{
			AttackableMod a = go.GetComponent<AttackableMod>();
			a.owner = go;
			Transform art = go.transform.Find("sprite");
			a.spriteObj = art != null ? art.gameObject : go;
			a.flashRed = true;
		}

		/// <summary>Line of sight reaches the player's layer, not the enemies' own (the ray starts inside the enemy).</summary>
		static void Sight(GameObject go)
		{
			go.GetComponent<LineOfSightMod>().layerMask = 1 << Player.layer;
		}

		static void Sounds(GameObject go, string kind)
		{
			NameHolder name = go.GetComponent<NameHolder>() ?? go.AddComponent<NameHolder>();
			name.nameKey = 2901 + Array.IndexOf(kinds, kind);
			EnemySounds s = go.GetComponent<EnemySounds>();
			s.spawnSound = kind + " Spawn";
			s.damageSound = kind + " Hit";
			s.deathSound = kind + " Death";
		}

		private static readonly string[] kinds = { "Slime", "Charger", "Gargoyle", "Ghost", "Knight", "RangedKnight", "Wizard", "BossSlime",
			"BossKnight", "BossLich", "RangedGhost" };

		/// <summary>A short-lived effect (spawn puff, hit spark, death burst): goes back to its pool after seconds.</summary>
		static GameObject Fx(string name, float seconds)
		{
			GameObject go = Named(name);
			Wiring.Dress(go.AddComponent<SpriteRenderer>());
			go.AddComponent<Despawner>().seconds = seconds;
			return go;
		}

		static GameObject Probe<T>(string name) where T : Component
		{
			GameObject go = Named(name);
			go.AddComponent<T>();
			return go;
		}

		static GameObject Asset(GameObject go)
		{
			Engine.MarkAsset(go);
			return go;
		}

		/// <summary>Finishes a prefab as its file would hold it: each reference to one of its own component types points at its
		/// own component, the wiring fills the rest (strings, art, effect and target objects, the scene's one instances), and
		/// the tree becomes an asset.</summary>
		static GameObject Seal(GameObject prefab)
		{
			foreach (UIindicator u in prefab.GetComponentsInChildren<UIindicator>(true))
				if (u.compassPointer == null)
					u.compassPointer = pointer;
			List<Component> parts = new List<Component>(prefab.GetComponentsInChildren<Component>(true));
			foreach (Component c in parts)
				OwnWire(c, prefab);
			Queue<Component> todo = new Queue<Component>(parts);
			while (todo.Count > 0)
				foreach (Component made in Wiring.Wire(todo.Dequeue()))
					if (made.transform.root == prefab.transform)
						todo.Enqueue(made);
			// The effects the wiring made (hit sparks, puffs, bursts) go back to their pool after a moment, as the game's do.
			foreach (Transform t in prefab.GetComponentsInChildren<Transform>(true))
				if (t.GetComponents<Component>().Length == 1 && !t.name.StartsWith("deathFXSpawner") && (t.name.Contains("FX") || t.name.Contains("Fx") || t.name.Contains("Effect")))
					t.gameObject.AddComponent<Despawner>();
			Engine.MarkAsset(prefab);
			return prefab;
		}

		private static readonly Assembly engineAssembly = typeof(GameObject).Assembly;

		/// <summary>The names the enemies give their own renderer, animator and body colliders; an engine part under another
		/// name (a shadow's or a staff's renderer, a breaker's trigger) is a part object of its own.</summary>
		private static readonly string[] selfNames = { "sr", "sprite", "anim", "cir2d", "cir2D", "colCir2d", "box2d" };

		static void OwnWire(Component c, GameObject prefab)
		{
			for (Type t = c.GetType(); t != null && t.Assembly != engineAssembly; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
						continue;
					if (!typeof(Component).IsAssignableFrom(f.FieldType) || f.FieldType == typeof(Transform))
						continue;
					if (f.FieldType.Assembly == engineAssembly && Array.IndexOf(selfNames, f.Name) < 0)
						continue;
					UnityEngine.Object v = f.GetValue(c) as UnityEngine.Object;
					if (v != null)
						continue;
					Component own = OwnPart(prefab.transform, f.FieldType);
					if (own != null)
						f.SetValue(c, own);
				}
		}

		static Component OwnPart(Transform t, Type type)
		{
			foreach (Component c in t.GetComponents<Component>())
				if (type.IsInstanceOfType(c))
					return c;
			foreach (Transform child in t)
			{
				Component found = OwnPart(child, type);
				if (found != null)
					return found;
			}
			return null;
		}
	}

	/// <summary>Stands in for an animator's clips and their events (the clips are not in the repo): when the animator on this
	/// object enters a clip (its trigger is set, or its integer parameter turns to a direction), the clip plays for its length;
	/// then the next state follows, the object it shows or hides is switched, and its event method is called on this object.</summary>
	public class ClipEvents : MonoBehaviour
	{
		[Serializable]
		public class Clip
		{
			public string parameter;
			public float seconds;
			public string message;
			public GameObject shows, hides;
			public string nextState;
		}

		public List<Clip> clips = new List<Clip>();
		private readonly Dictionary<string, int> seen = new Dictionary<string, int>();
		private Animator anim;

		/// <summary>A clip of the animator on go, with its event method (or none); set the rest on what it gives back.</summary>
		public static Clip Add(GameObject go, string parameter, float seconds, string message = null)
		{
			ClipEvents events = go.GetComponent<ClipEvents>() ?? go.AddComponent<ClipEvents>();
			Clip clip = new Clip { parameter = parameter, seconds = seconds, message = message };
			events.clips.Add(clip);
			return clip;
		}

		void Awake()
		{
			anim = GetComponent<Animator>();
		}

		void OnDisable()
		{
			StopAllCoroutines();
			seen.Clear();
		}

		// After the states' coroutines have set this frame's parameters, before their end-of-frame resets.
		void LateUpdate()
		{
			foreach (Clip clip in clips)
			{
				string p = clip.parameter;
				bool enter = anim.IsTriggerSet(p);
				if (enter)
					anim.ResetTrigger(p);
				else
				{
					int now = anim.GetInteger(p), before;
					seen.TryGetValue(p, out before);
					seen[p] = now;
					enter = now != before && now > 0;
				}
				if (enter)
				{
					if (clip.nextState != null)
						anim.Play("");
					StartCoroutine(Play(clip));
				}
			}
		}

		IEnumerator Play(Clip clip)
		{
			yield return new WaitForSeconds(clip.seconds);
			if (clip.nextState != null)
				anim.Play(clip.nextState);
			if (clip.shows != null)
				clip.shows.SetActive(true);
			if (clip.hides != null)
				clip.hides.SetActive(false);
			if (!string.IsNullOrEmpty(clip.message))
				SendMessage(clip.message, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>A pooled effect's end: back to the pool after its seconds, as the effect's own timer does in the game.</summary>
	public class Despawner : MonoBehaviour
	{
		public float seconds = 0.5f;

		void OnSpawned()
		{
			if (!gameObject.activeInHierarchy)
				return;	// a part its spawned foe switches off (the boss knight's dash trail) is no effect of its own
			StopAllCoroutines();
			StartCoroutine(Later());
		}

		IEnumerator Later()
		{
			yield return new WaitForSeconds(seconds);
			PoolBoss.Despawn(transform);
		}
	}
}
