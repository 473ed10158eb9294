// Pickups, traps and breakables (J28, J42-J49): the prefabs that drops, chests and the trap store spawn (assets: PoolBoss copies
// them into play), the pots and trap rooms placed in the arena, the HUD's item slots, hearts panel and coin/score popups.
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>The prefabs of this part of the game (set by each build of the game scene).</summary>
		public static class Pickups
		{
			public static Transform Fx, Coin, Heart, BigHeart, Trophy, HealthPotion, ReachPotion, SpinPotion, ResPotion, InvulnPotion, MayhemPotion;
			public static Transform Pot, Chest, TrapStore, GoldPopup;
			public static Transform SpikeStepTrap, ProximitySpikeTrap, SpikeTrap, FlameTrap, SpinnerTrap, BombTrap;
		}

		/// <summary>The trap rooms the spawners and the trap store switch on (found by their tags TrapPoint1/TrapPoint2).</summary>
		public static GameObject TrapRoom1, TrapRoom2;

		static partial void BuildPickups()
		{
			GameEvents events = Scripts.GetComponent<GameEvents>();
			GameObject ui = GameObject.FindWithTag("UIManager");
			// The knight's three hearts, unless the play set-up gave the player others.
			HealthScript hs = Player.GetComponent<HealthScript>();
			if (hs.baseMaxHP == 0)
			{
				hs.isEnemy = false;
				hs.baseMaxHP = hs.maxHP = hs.hp = 6;
			}
			// What breaks, trap kills, items, trophies and new hearts score, unless the score set-up says otherwise.
			ScoreCalculator score = Scripts.GetComponent<ScoreCalculator>();
			if (score.trophyScore == 0)
			{
				score.breakScore = 50;
				score.trapKillScore = 250;
				score.itemUsedScore = 100;
				score.trophyScore = 500;
				score.heartGainScore = 1000;
			}
			PlayerHealth ph = Player.GetComponent<PlayerHealth>();
			for (int i = 0; i < ph.hearts.Length; i++)
				if (ph.hearts[i] == null)
					ph.hearts[i] = Control<dfSprite>("HUDHeart" + (i + 1), ui);

			Pickups.Fx = Prefab(new GameObject("PickupFX"));
			CoinPickup coin = Pickup<CoinPickup>("Coin", true);
			coin.lifeTimer = 5f;
			coin.smallSound = "Item - Coin Small";
			coin.medSound = "Item - Coin Medium";
			coin.bigSound = "Item - Coin Big";
			coin.pickupFXPrefab = Pickups.Fx;
			Pickups.Coin = Prefab(coin.transform.parent.gameObject);
			PickupHeart heart = Pickup<PickupHeart>("Heart", true);
			heart.events = events;
			heart.pickupSound = "Item - Heart Collect 01";
			heart.pickupFXPrefab = Pickups.Fx;
			Pickups.Heart = Prefab(heart.transform.parent.gameObject);
			BigHeart big = Pickup<BigHeart>("BigHeart", true);
			big.pickupSound = "Item - Heart Collect 01";
			big.pickupFXPrefab = Pickups.Fx;
			Pickups.BigHeart = Prefab(big.transform.parent.gameObject);
			PickupScore trophy = Pickup<PickupScore>("Trophy", true);
			trophy.pickupSound = "Item - Trophy";
			trophy.pickupFXPrefab = Pickups.Fx;
			Pickups.Trophy = Prefab(trophy.transform.parent.gameObject);
			PotionHealth health = Pickup<PotionHealth>("HealthPotion", false);
			health.pickupFXPrefab = health.potionFX = Pickups.Fx;
			Pickups.HealthPotion = Prefab(health.gameObject);
			Pickups.ReachPotion = Potion<ReachPotion>("ReachPotion", p => p.pickupFXPrefab = Pickups.Fx);
			Pickups.SpinPotion = Potion<SpinPotion>("SpinPotion", p => p.pickupFXPrefab = Pickups.Fx);
			Pickups.ResPotion = Potion<ResurrectionPotion>("ResurrectionPotion", p => p.pickupFXPrefab = Pickups.Fx);
			Pickups.InvulnPotion = Potion<InvulnerablePotion>("InvulnerablePotion", p => p.pickupFXPrefab = Pickups.Fx);
			Pickups.MayhemPotion = Potion<MayhemPotion>("MayhemPotion", p => p.pickupFXPrefab = Pickups.Fx);

			// Breakables: a pot (drops from SpawnCop's breakable list, comes back after a while) and the boss chest (drops its own
			// item, and SpawnCop's boss drop: the world's big heart until the player has it).
			BreakableScript pot = Breakable("Pot", 2);
			pot.randomRespawnTimeMin = 6f;
			pot.randomRespawnTimeMax = 9f;
			pot.gameObject.AddComponent<DeathSpawn>().isBreakable = true;
			pot.ds = pot.GetComponent<DeathSpawn>();
			Pickups.Pot = Prefab(pot.gameObject);
			BreakableScript chest = Breakable("Chest", 3);
			chest.gameObject.AddComponent<DeathSpawn>().isBoss = true;
			chest.ds = chest.GetComponent<DeathSpawn>();
			chest.gameObject.AddComponent<ChestDeathSpawn>();
			ChestScript loot = chest.gameObject.AddComponent<ChestScript>();
			loot.bs = chest;
			loot.spawnItems = new[] { Pickups.ResPotion, Pickups.MayhemPotion, Pickups.InvulnPotion };
			GameObject anchor = new GameObject("ChestAnchor");
			new GameObject("Slot").transform.SetParent(anchor.transform, false);
			loot.anchor = Prefab(anchor);
			Pickups.Chest = Prefab(chest.gameObject);

			SpawnCop drops = Scripts.GetComponent<SpawnCop>();
			drops.enemyDrops = new[] { Pickups.Coin, Pickups.Coin, Pickups.Coin, Pickups.Heart, Pickups.Trophy, Pickups.HealthPotion, Pickups.ReachPotion, Pickups.SpinPotion, Pickups.InvulnPotion, Pickups.MayhemPotion };
			drops.breakableDrops = new[] { Pickups.Heart, Pickups.Coin, Pickups.Trophy, Pickups.Coin, Pickups.Coin };
			drops.bossDrops = new[] { Pickups.ResPotion, Pickups.MayhemPotion, Pickups.InvulnPotion };
			drops.bigHeart = Pickups.BigHeart;

			BuildTraps();
			BuildTrapStore();
			for (int i = 0; i < 3; i++)
				Place(Pickups.Pot, "Pot" + (i + 1), null, new Vector3(i == 1 ? -3.5f : 3.5f, i == 2 ? -2f : 2f, 0f));

			// HUD: the two item slots (the buttons use the held item), the targets pickups fly to, the hearts panel, the popups.
			InventoryManager inv = Find<InventoryManager>();
			for (int slot = 1; slot <= 2; slot++)
			{
				dfButton button = Control<dfButton>("ItemSlot" + slot, ui);
				dfSprite icon = Control<dfSprite>("ItemIcon" + slot, button.gameObject);
				icon.SpriteName = "transparent";
				dfEventBinding bind = button.gameObject.AddComponent<dfEventBinding>();
				bind.DataSource = new dfComponentMemberInfo { Component = button, MemberName = "Click" };
				bind.DataTarget = new dfComponentMemberInfo { Component = inv, MemberName = "OnPressItem" + slot };
				if (slot == 1)
				{
					inv.button1 = button;
					inv.inventoryItem1 = icon;
				}
				else
				{
					inv.button2 = button;
					inv.inventoryItem2 = icon;
				}
			}
			inv.spawnedPotionUI = Prefab(Control<dfSprite>("PotionFlying", null).gameObject);
			inv.spawnedHeartUI = Prefab(Control<dfSprite>("HeartFlying", null).gameObject);
			inv.potionFX = inv.potionFXnoUI = inv.resurrectFX = Pickups.Fx;
			foreach (string tag in new[] { "InvTarg1", "InvTarg2", "HeartTarg1", "HeartTarg2", "HeartTarg3" })
				if (GameObject.FindWithTag(tag).GetComponent<dfSprite>() == null)
					GameObject.FindWithTag(tag).AddComponent<dfSprite>();
			if (Find<BigHeartPanel>() == null)
				Named("BigHeartPanel").AddComponent<BigHeartPanel>().transform.SetParent(ui.transform, false);
			if (Find<CurrencyDisplay>() == null)
			{
				CurrencyDisplay coins = Control<dfSprite>("CoinPanel", ui).gameObject.AddComponent<CurrencyDisplay>();
				coins.display = Control<dfLabel>("CoinCount", coins.gameObject);
			}
			if (Find<NotifierLabel>() == null)
				Named("NotifierLabel").AddComponent<NotifierLabel>().transform.SetParent(ui.transform, false);
			Pickups.GoldPopup = Prefab(GoldPopup());

			PowerUpManager pum = Find<PowerUpManager>();
			pum.player = Player;
			pum.weapon = Weapon;
			pum.healFX = Pickups.Fx;
			if (Weapon.transform.childCount == 0)
				new GameObject("WeaponFX").transform.SetParent(Weapon.transform, false);

			// Stand-in texts for the ids these parts read (the game's string tables are not in the repo).
			DialogContainer dict = Find<DialogContainer>();
			if (dict.languages.Length == 0)
				System.Array.Resize(ref dict.languages, System.Enum.GetValues(typeof(gameLanguage)).Length);
			Dictionary<int, string> english = dict.languages[0] = dict.languages[0] ?? new Dictionary<int, string>();
			english[1830] = "Gold!";
			english[2170] = "Your resurrection potion waits for your fall.";
			english[3080] = "You already carry two resurrections!";
			english[2610] = "Careful, hero! This room is full of traps.";
			english[2620] = "Lure the monsters onto them, and mind your step!";
		}

		static partial void FinishPickups()
		{
			NotifierLabel popups = Find<NotifierLabel>();
			if (!Engine.IsAsset(popups.notifierGold.gameObject))
				popups.notifierGold = Pickups.GoldPopup;
			MayhemTest mayhem = Find<MayhemTest>();
			mayhem.ObjectToMove = mayhem.mayhemGuide.transform;
			mayhem.zoomLevel = 3f;
			mayhem.zoomTimeIn = mayhem.zoomTimeOut = 0.5f;
			mayhem.twistLevel = 5f;
		}

		/// <summary>The trap prefabs and the two trap rooms (tagged TrapPoint1/TrapPoint2; the first is the trap store's, gm.traps1).</summary>
		static void BuildTraps()
		{
			SpikeStepTrap step = Trap("SpikeStepTrap").AddComponent<SpikeStepTrap>();
			step.anim = step.gameObject.AddComponent<Animator>();
			step.trapArea = Trigger(step.gameObject, 1f);
			step.hitForce = 300f;
			step.spikesOutSound = "Trap - Spikes Out";
			step.spikesInSound = "Trap - Spikes In";
			Pickups.SpikeStepTrap = Prefab(step.gameObject);

			ProximitySpikeTrap near = Trap("ProximitySpikeTrap").AddComponent<ProximitySpikeTrap>();
			near.anim = near.gameObject.AddComponent<Animator>();
			Trigger(near.gameObject, 1.5f);
			GameObject spikes = Part("Spikes", near.gameObject);
			spikes.AddComponent<SpikeDamageTrigger>().hitForce = 300f;
			Trigger(spikes, 1f);
			spikes.SetActive(false);
			ClipEvents.Add(near.gameObject, "SpikeTriggered", 0.25f).shows = spikes;
			ClipEvents.Add(near.gameObject, "SpikeReset", 0.25f).hides = spikes;
			Pickups.ProximitySpikeTrap = Prefab(near.gameObject);

			GameObject launcher = Trap("SpikeTrap");
			GameObject spike = Part("Spike", launcher);
			spike.transform.localPosition = new Vector3(0f, 1.5f, 0f);
			Wiring.Dress(spike.AddComponent<SpriteRenderer>());
			spike.AddComponent<BoxCollider2D>().size = new Vector2(0.4f, 0.8f);
			spike.AddComponent<SpikeTrap>();
			Pickups.SpikeTrap = Prefab(launcher);

			GameObject flames = Trap("FlameTrap");
			GameObject flame = Part("Flame", flames);
			flame.AddComponent<FlameTrigger>();
			Trigger(flame, 1f).size = new Vector2(1f, 2f);
			Pickups.FlameTrap = Prefab(flames);

			GameObject spinner = Trap("SpinnerTrap");
			SpinnerOrbit orbit = Part("Spinner", spinner).AddComponent<SpinnerOrbit>();
			orbit.transform.localPosition = new Vector3(1.5f, 0f, 0f);
			orbit.baseParent = spinner.transform;
			orbit.radius = 1.5f;
			orbit.orbitSpeed = 120f;
			orbit.onTimer = 3f;
			orbit.offTimer = 2f;
			orbit.spinnerSound = "Trap - Spinner";
			orbit.box = orbit.gameObject.AddComponent<BoxCollider2D>();
			orbit.ball1 = Part("Ball1", orbit.gameObject).AddComponent<SpriteRenderer>();
			orbit.ball2 = Part("Ball2", orbit.gameObject).AddComponent<SpriteRenderer>();
			orbit.ball3 = Part("Ball3", orbit.gameObject).AddComponent<SpriteRenderer>();
			orbit.damageVolume = Part("Blades", orbit.gameObject);
			orbit.damageVolume.AddComponent<CircleCollider2D>().isTrigger = true;
			orbit.damageVolume.AddComponent<SpikeDamageTrigger>().hitForce = 300f;
			Pickups.SpinnerTrap = Prefab(spinner);

			// The bomb trap: stepping on it arms the bomb (its clip's event calls EnableBomb); the blast hits the enemies around.
			GameObject bombTrap = Trap("BombTrap");
			BombTrapScript bomb = bombTrap.AddComponent<BombTrapScript>();
			bomb.sr = bombTrap.GetComponent<SpriteRenderer>();
			bomb.bombAnim = bombTrap.AddComponent<Animator>();
			bomb.box = Trigger(bombTrap, 0.8f);
			bomb.bomb = Part("Bomb", bombTrap);
			bomb.bombSR = bomb.bomb.AddComponent<SpriteRenderer>();
			bomb.bombObjAnim = bomb.bomb.AddComponent<Animator>();
			bomb.bomb.SetActive(false);
			bomb.explosion = Part("Explosion", bombTrap);
			CircleCollider2D blast = bomb.explosion.AddComponent<CircleCollider2D>();
			blast.isTrigger = true;
			blast.radius = 2.5f;
			bomb.explosion.AddComponent<PlayerBombTrigger>().explosionForce = 500f;
			bomb.explosion.SetActive(false);
			bomb.ts = bombTrap.GetComponentInChildren<TrapBreakableScript>(true);
			bomb.ts.isBombTrap = true;
			bomb.ts.bombscript = bomb;
			bombTrap.GetComponent<TrapTimeOut>().bombScript = bomb;
			bomb.deploySound = "Trap - Bomb Deploy";
			bomb.explodeSound = "Trap - Bomb Explode";
			ClipEvents.Add(bombTrap, "BombTrigger", 0.3f, "EnableBomb");
			Pickups.BombTrap = Prefab(bombTrap);

			// Both rooms lie on the arena's floor (-6..5.5, -3..3), where the player and the enemies walk, clear of the pots: the
			// first across its upper half, where the trap store's camera shows it (TrapCamPoint), the second across its lower half.
			Transform cam = GameObject.FindWithTag("TrapCamPoint").transform;
			if (cam.position == Vector3.zero)
				cam.position = new Vector3(0f, 1f, 0f);
			TrapRoom1 = Room("TrapPoint1", cam.position, Pickups.SpikeStepTrap, Pickups.BombTrap, Pickups.SpikeStepTrap);
			TrapRoom2 = Room("TrapPoint2", new Vector3(0f, -1f, 0f), Pickups.FlameTrap, Pickups.SpinnerTrap, Pickups.ProximitySpikeTrap, Pickups.SpikeTrap);
			Scripts.GetComponent<GameplayManager>().traps1 = TrapRoom1;
		}

		/// <summary>A trap room: its traps in a row, 3 apart, named after the trap and its number in the room.</summary>
		static GameObject Room(string tag, Vector3 at, params Transform[] traps)
		{
			GameObject room = Tagged(tag, tag);
			room.transform.position = at;
			for (int i = 0; i < traps.Length; i++)
				Place(traps[i], traps[i].name + (i + 1), room, at + new Vector3(3f * i - 1.5f * (traps.Length - 1), 0f, 0f));
			return room;
		}

		/// <summary>A trap's root (tagged Trap, with its time-out), inactive until its room is switched on, with the breakable
		/// base a special weapon can smash (a trap kill).</summary>
		static GameObject Trap(string name)
		{
			GameObject root = new GameObject(name);
			root.tag = "Trap";
			Wiring.Dress(root.AddComponent<SpriteRenderer>());
			TrapTimeOut timeOut = root.AddComponent<TrapTimeOut>();
			GameObject bottom = Part("Base", root);
			bottom.AddComponent<BoxCollider2D>().size = new Vector2(0.6f, 0.6f);
			TrapBreakableScript b = bottom.AddComponent<TrapBreakableScript>();
			b.breakCollider = bottom.AddComponent<BoxCollider2D>();
			b.breakCollider.size = new Vector2(0.7f, 0.7f);
			b.rootObject = root;
			b.timeOut = timeOut;
			b.despawnTransform = root.transform;
			b.hitFX = b.deathFX = Pickups.Fx.gameObject;
			b.blockFX = Pickups.Fx;
			b.health = 3;
			b.hitSound = "Trap - Hit";
			b.deathSound = "Trap - Break";
			b.spawnSound = "Trap - Spawn";
			b.ds = bottom.AddComponent<DeathSpawn>();
			b.ds.isBreakable = true;
			root.SetActive(false);
			return root;
		}

		static BoxCollider2D Trigger(GameObject on, float size)
		{
			BoxCollider2D box = on.AddComponent<BoxCollider2D>();
			box.isTrigger = true;
			box.size = new Vector2(size, size);
			return box;
		}

		static GameObject Part(string name, GameObject parent)
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
			return go;
		}

		/// <summary>The old man who shows the first trap room (spawned by the spawner's trap-store level) and the points his tour
		/// uses under TrapCamPoint: where he stands, where the player is led to.</summary>
		static void BuildTrapStore()
		{
			Transform cam = GameObject.FindWithTag("TrapCamPoint").transform;
			if (cam.Find("StorePoint") == null)
				Part("StorePoint", cam.gameObject).transform.localPosition = new Vector3(3f, -3.5f, 0f);
			if (cam.Find("PlayerPoint") == null)
				Part("PlayerPoint", cam.gameObject).transform.localPosition = new Vector3(0f, -3.5f, 0f);
			Transform storePoint = cam.Find("StorePoint");
			Spawner.GetComponent<EnemySpawner>().trapStoreTarg = storePoint;
			Spawner.GetComponent<EndlessSpawner>().trapStoreTarg = storePoint;

			GameObject man = new GameObject("OldManTraps");
			Rigidbody2D body = man.AddComponent<Rigidbody2D>();
			body.gravityScale = 0f;
			body.isKinematic = true;
			CircleCollider2D shop = man.AddComponent<CircleCollider2D>();
			shop.isTrigger = true;
			shop.enabled = false;
			Wiring.Dress(man.AddComponent<SpriteRenderer>());
			OldManStoreTraps tour = man.AddComponent<OldManStoreTraps>();
			tour.anim = man.AddComponent<Animator>();
			tour.targetMod = man.AddComponent<TargetMod>();
			tour.pathFindMod = man.AddComponent<PathFindMod>();
			tour.pathFindMod.aiPathing = man.AddComponent<AIPathing>();
			tour.st = man.AddComponent<storeTrigger>();
			tour.st.trapStore = true;
			tour.st.omTraps = tour;
			tour.st.trigger = shop;
			tour.spawnFX = Pickups.Fx.gameObject;
			tour.soundStoreSpawn = "OldMan - Spawn";
			tour.talkSound = "OldMan - Talk";
			dfSprite mark = Control<dfSprite>("StoreIndicator", null);
			Wiring.Dress(mark.gameObject.AddComponent<dfTweenFloat>());
			mark.gameObject.AddComponent<dfFollowObject>();
			tour.indicatorPrefab = Prefab(mark.gameObject);
			dfSprite bubble = Control<dfSprite>("SpeechBubble", null);
			bubble.Width = 100f;
			Wiring.Dress(bubble.gameObject.AddComponent<dfTweenFloat>());
			bubble.gameObject.AddComponent<dfFollowObject>();
			dfLabel text = Control<dfLabel>("Dialog", bubble.gameObject);
			Control<dfLabel>("FinalSpeechLabel", text.gameObject);
			Control<dfLabel>("FinalSpeechLabel2", text.gameObject);
			tour.speechBubble = Prefab(bubble.gameObject);
			Pickups.TrapStore = Prefab(man);
		}

		/// <summary>A pickup: a trigger box the player walks into, on the root (potions) or on a child that despawns its parent.</summary>
		static T Pickup<T>(string name, bool onChild) where T : Component
		{
			GameObject root = new GameObject(name);
			GameObject holder = root;
			if (onChild)
			{
				holder = new GameObject(name + "Sprite");
				holder.transform.SetParent(root.transform, false);
			}
			Wiring.Dress(holder.AddComponent<SpriteRenderer>());
			BoxCollider2D box = holder.AddComponent<BoxCollider2D>();
			box.isTrigger = true;
			box.size = new Vector2(0.6f, 0.6f);
			return holder.AddComponent<T>();
		}

		static BreakableScript Breakable(string name, int health)
		{
			GameObject go = new GameObject(name);
			go.tag = "Breakable";
			Wiring.Dress(go.AddComponent<SpriteRenderer>());
			go.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
			BreakableScript b = go.AddComponent<BreakableScript>();
			b.health = health;
			b.backForce = 200;
			b.breakableFX = b.hitFX = b.spawnFX = b.halfDmgFX = Pickups.Fx;
			b.hitSoundName = "Breakable - Hit";
			b.deathSoundName = "Breakable - Break";
			return b;
		}

		static Transform Potion<T>(string name, System.Action<T> set) where T : Component
		{
			T potion = Pickup<T>(name, false);
			set(potion);
			return Prefab(potion.gameObject);
		}

		/// <summary>Makes the tree a prefab asset.</summary>
		static Transform Prefab(GameObject root)
		{
			Engine.MarkAsset(root);
			return root.transform;
		}

		/// <summary>A copy of a prefab placed in the scene (under a trap room, or in the arena).</summary>
		static GameObject Place(Transform prefab, string name, GameObject room, Vector3 position)
		{
			Transform copy = Object.Instantiate(prefab, position, Quaternion.identity);
			copy.name = name;
			if (room != null)
				copy.SetParent(room.transform, true);
			return copy.gameObject;
		}

		/// <summary>The coin popup the notifier spawns: a label with the small/medium/large amounts, each with its x2 badge.</summary>
		static GameObject GoldPopup()
		{
			dfLabel root = Control<dfLabel>("GoldPopup", null);
			root.gameObject.AddComponent<dfTweenGroup>();
			foreach (string size in new[] { "SmallLabel", "MedLabel", "LargeLabel" })
				Control<dfLabel>("x2", Control<dfLabel>(size, root.gameObject).gameObject).Text = "x2";
			return root.gameObject;
		}
	}
}
