// Play (J15-J24, J29): what a run needs in the game scene: the knight's hearts and sword prefab, the ability buttons and their
// prefabs (bolt, shot, bomb, teleport blast), the pause button, the safety net around the arena, the effect prefabs, a plain
// enemy prefab (TrainingSlime) for the sword and abilities, and the tutorial's points, slimes, buttons and texts.
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>A plain enemy prefab (tag Enemy) that spawners or tests can spawn for the sword and the abilities.</summary>
		public static GameObject TrainingSlimePrefab;

		static partial void BuildPlay()
		{
			GameplayManager gm = Scripts.GetComponent<GameplayManager>();
			PlayerControl pc = Player.GetComponent<PlayerControl>();
			PlayerHealth ph = Player.GetComponent<PlayerHealth>();

			// Three hearts: two hit points each.
			HealthScript hs = Player.GetComponent<HealthScript>();
			hs.hp = hs.maxHP = hs.baseMaxHP = 6;
			hs.isEnemy = false;
			ph.healthMod = Player.GetComponent<HealthMod>() ?? Player.AddComponent<HealthMod>();
			ph.healthPanel = Control<dfPanel>("HealthPanel", GameObject.FindGameObjectWithTag("UIManager"));
			for (int i = 0; i < ph.hearts.Length; i++)
				ph.hearts[i] = Control<dfSprite>("Heart" + (i + 1), ph.healthPanel.gameObject);
			pc.mainCollider = Player.GetComponent<CircleCollider2D>();
			pc.blockTimer = 1.5f;	// how long the Block ability holds the shield up
			// Sound group names, so the transcript tells what is heard.
			pc.soundBoltFire = "Bolt Fire";
			pc.soundBlockActivate = "Block On";
			pc.soundShotFire = "Shot Fire";
			pc.soundBombDrop = "Bomb Drop";
			pc.soundDash = "Dash";
			pc.soundTeleportOut = "Teleport Out";
			pc.soundTeleportIn = "Teleport In";
			pc.abilityWhiff = "Ability Not Ready";
			ph.playerDamageSound = "Player Damage";
			ph.playerDeathSound = "Player Death";

			// The starting sword, equipped by GameStartCo and again on a reset.
			GameObject sword = Tagged("Sword", "Weapon");
			Wiring.Dress(sword.AddComponent<SpriteRenderer>());
			sword.AddComponent<BoxCollider2D>().size = new Vector2(1.2f, 0.3f);
			WeaponStats ws = sword.AddComponent<WeaponStats>();
			ws.radius = 1.2f;
			ws.defaultSpin = 360f;
			ws.stunDuration = 0.25f;
			ws.offset = new Vector3(1.2f, 0f, 0f);
			ws.hitEffect = PlayScene.Effect("SwordHitFX");
			RotateSword orbit = sword.AddComponent<RotateSword>();
			orbit.ws = ws;
			Wiring.Wire(orbit);	// its heading sprites
			PlayScene.Child("WeaponFX", sword);	// PowerUpManager's effect attach point
			gm.startingWeapon = gm.defaultWeapon = PlayScene.Asset(sword);
			Weapon.GetComponent<WeaponStats>().hitEffect = ws.hitEffect;
			gm.invulnHitEffect = PlayScene.Effect("InvulnHitFX");
			gm.projHitEffect = PlayScene.Effect("ProjHitFX");

			// The ability prefabs PlayerControl.SpecialButton spawns, and the blast of a resurrection.
			pc.lightningBolt = PlayScene.Asset(PlayScene.Bolt());
			pc.teleportTrigger = PlayScene.Asset(PlayScene.Blast("TelefragBlast", 2f));
			ph.bombTrigger = PlayScene.Asset(PlayScene.Blast("ResurrectionBlast", 3f));
			pc.playerShotPrefab = PlayScene.Asset(PlayScene.Shot());
			pc.bombPrefab = PlayScene.Asset(PlayScene.Bomb());
			pc.boltFX = PlayScene.Effect("BoltFX");
			pc.bombFX = PlayScene.Effect("BombFX");
			pc.dashFX = PlayScene.Effect("DashFX");
			pc.teleportFX = PlayScene.Effect("TeleportFX");
			pc.teleportFX2 = PlayScene.Effect("TeleportFX2");
			ph.deathFX = PlayScene.Effect("DeathFX");
			ph.resurrectFX = PlayScene.Effect("ResurrectFX");
			ph.gainFX = PlayScene.Effect("HeartGainFX");

			// A plain enemy for the sword: health, hit reaction, knockback and red flash.
			TrainingSlimePrefab = PlayScene.Asset(PlayScene.TrainingSlime());

			// The first-run tutorial: the slimes, the points the scene moves the knight, the Old Man and the slime between.
			PlayScene.BuildTutorial(gm);
			// The campaign's end: the last Old Man's words (the trap store's Old Man on the final level).
			PlayScene.Texts(2640, "So... you made it through all of it.", 2650, "The kingdom is safe again, thanks to you.", 2660, "The end!");

			// The safety net: four trigger strips well outside the arena (WizardTeleportArea) catch whatever strays off it.
			for (int i = 0; i < 4; i++)
			{
				GameObject net = Named("SafetyNet" + i);
				BoxCollider2D box = net.AddComponent<BoxCollider2D>();
				box.isTrigger = true;
				box.size = i < 2 ? new Vector2(4f, 40f) : new Vector2(40f, 4f);
				net.transform.position = i == 0 ? new Vector3(-18f, 0f, 0f) : i == 1 ? new Vector3(18f, 0f, 0f) : i == 2 ? new Vector3(0f, -15f, 0f) : new Vector3(0f, 15f, 0f);
				net.AddComponent<SafetyNet>();
			}
		}

		static partial void FinishPlay()
		{
			PlayerControl pc = Player.GetComponent<PlayerControl>();
			PlayerHealth ph = Player.GetComponent<PlayerHealth>();
			HUDIntro hud = Find<HUDIntro>();
			UnlockManager unlock = Find<UnlockManager>();

			// The HUD: the ability buttons bottom, the pause button top right.
			SpecialAbilityUI ability = Find<SpecialAbilityUI>();
			string[] names = { "SpecialBlock", "SpecialBolt", "SpecialShot", "SpecialBomb", "SpecialDash", "SpecialTeleport" };
			ability.buttons = new dfButton[names.Length];
			for (int i = 0; i < names.Length; i++)
			{
				dfButton b = Control<dfButton>(names[i], hud.ability.gameObject);
				Bind(b, "Click", pc, "SpecialButton");
				ability.buttons[i] = b;
			}
			ability.buttonBlock = ability.buttons[0];
			ability.buttonBolt = ability.buttons[1];
			ability.buttonShot = ability.buttons[2];
			ability.buttonBomb = ability.buttons[3];
			ability.buttonDash = ability.buttons[4];
			ability.buttonTeleport = ability.buttons[5];
			ability.abilityButton = ability.buttonBolt;

			// Pause: the HUD's button (and the pad's Start, the back key) run pauseButton.PauseGame; the pause menu shows the quests.
			pauseButton pause = Find<pauseButton>();
			GameObject panel = GameObject.Find("PauseMenuPanel");
			dfPanel pausePanel = panel.GetComponent<dfPanel>() ?? panel.AddComponent<dfPanel>();
			pausePanel.IsVisible = false;
			pause.pauseMenu = pausePanel;
			Bind(Control<dfButton>("PauseButton", hud.topRight.gameObject), "Click", pause, "PauseGame");
			Bind(Control<dfButton>("ResumeButton", panel), "Click", pause, "PauseGame");
			dfButton quests = Control<dfButton>("PauseQuestsButton", panel);
			pause.questsBtn = quests;
			Bind(quests, "Click", unlock, "PauseQuestsTapIn");
			// The quest board sits in the quests' root: the tap in lays its cover just under the board's parent.
			unlock.questStartBackground.transform.SetParent(unlock.questRootSprite.transform, false);

			// The tutorial's tweens end its exit, its ability text and the cinema bars.
			Tutorial tut = Find<Tutorial>();
			Bind(tut.exitOut, "TweenCompleted", tut, "AfterExitOut");
			Bind(tut.abilityDescripOut, "TweenCompleted", tut, "AbilityDescTweenDone");
			Bind(tut.cb.topBarOut, "TweenCompleted", tut.cb, "MoveOutTweensDone");

			// The bus volumes a death saves and a continue restores: none saved before the first death.
			ph.busVolumes = new float[0];

			// InControl's touch controls: the camera first, the stick second (GameplayManager/PlayerControl show and hide child 1).
			Transform input = GameObject.FindGameObjectWithTag("InControl").transform;
			List<Transform> rest = new List<Transform>();
			foreach (Transform t in input)
			{
				rest.Add(t);
				t.SetParent(null, false);
			}
			Named("TouchCamera").transform.SetParent(input, false);
			Named("TouchStickControls").transform.SetParent(input, false);
			foreach (Transform t in rest)
				t.SetParent(input, false);
		}
	}

	/// <summary>The Play part's builders (apart from Scenes, whose other parts have helpers of their own).</summary>
	internal static class PlayScene
	{
		/// <summary>Makes the object tree a prefab, set up by hand (never in the scene, never wired; Instantiate/PoolBoss copy it).</summary>
		internal static T Asset<T>(T root) where T : Object
		{
			Engine.MarkAsset(root as GameObject ?? ((Component)(Object)root).gameObject);
			return root;
		}

		/// <summary>A hit or burst effect: shows for a second and goes back to its pool.</summary>
		internal static Transform Effect(string name)
		{
			GameObject fx = Scenes.Named(name);
			fx.AddComponent<ParticleSystem>();
			fx.AddComponent<ItemPickupEffect>();
			return Asset(fx.transform);
		}

		/// <summary>A damaging trigger (teleport blast, resurrection blast; the bolt's beam): hurts and pushes every enemy it touches once.</summary>
		internal static Transform Blast(string name, float radius)
		{
			GameObject go = Scenes.Named(name);
			go.AddComponent<CircleCollider2D>().radius = radius;
			Hurts(go);
			go.AddComponent<ItemPickupEffect>();
			return go.transform;
		}

		internal static void Hurts(GameObject go)
		{
			go.GetComponent<Collider2D>().isTrigger = true;
			PlayerBombTrigger trigger = go.AddComponent<PlayerBombTrigger>();
			trigger.explosionForce = 300f;
			trigger.offsets = new[] { Vector2.up, Vector2.right, Vector2.down, Vector2.left };
		}

		/// <summary>The Bolt ability: a beam along the art's diagonal (PlayerControl turns it by the aim plus angleFix, 45).</summary>
		internal static Transform Bolt()
		{
			GameObject go = Scenes.Named("Bolt");
			go.AddComponent<ItemPickupEffect>();
			GameObject beam = Child("BoltBeam", go);
			beam.transform.localEulerAngles = new Vector3(0f, 0f, -45f);
			BoxCollider2D box = beam.AddComponent<BoxCollider2D>();
			box.size = new Vector2(3.5f, 0.6f);
			box.offset = new Vector2(2f, 0f);
			Hurts(beam);
			return go.transform;
		}

		/// <summary>The Shot ability's projectile: flies at PlayerControl.shotTarget and hurts the first enemy it meets.</summary>
		internal static Transform Shot()
		{
			GameObject go = Scenes.Named("PlayerShot");
			Rigidbody2D body = go.AddComponent<Rigidbody2D>();
			body.gravityScale = 0f;
			body.isKinematic = true;
			BoxCollider2D box = go.AddComponent<BoxCollider2D>();
			box.size = new Vector2(0.5f, 0.3f);
			box.isTrigger = true;
			SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
			Wiring.Dress(sr);
			PlayerShotMoveScript move = go.AddComponent<PlayerShotMoveScript>();
			move.speed = 8f;
			move.target = Scenes.Named("ShotTarget").transform;
			move.target.SetParent(go.transform, false);
			move.spawnFX = Effect("ShotFX");
			PlayerBikeShot shot = go.AddComponent<PlayerBikeShot>();
			shot.sr = sr;
			shot.box = box;
			shot.moveScript = shot.shotMove = move;
			shot.hitFX = shot.hitFXUI = Effect("ShotHitFX");
			return go.transform;
		}

		/// <summary>The Bomb ability: a lit bomb that bursts after its fuse animation (1.5 s) and hurts what the burst touches.</summary>
		internal static Transform Bomb()
		{
			GameObject go = Scenes.Named("PlayerBomb");
			PlayerBombScript bomb = go.AddComponent<PlayerBombScript>();
			bomb.bomb = Child("Bomb", go);
			Wiring.Dress(bomb.bomb.AddComponent<SpriteRenderer>());
			bomb.shadow = Child("BombShadow", go);
			bomb.explosion = Child("Explosion", go);
			bomb.explosion.AddComponent<CircleCollider2D>().radius = 2.5f;
			Hurts(bomb.explosion);
			bomb.explosion.SetActive(false);
			bomb.bombAnim = go.AddComponent<Animator>();
			ClipEvents.Add(go, "Spawned", 1.5f).nextState = "BombLightEnd";
			return go.transform;
		}

		/// <summary>A slime with the parts AttackableMod uses: health, a state machine, hit effects, red flash and a body to knock back.</summary>
		internal static GameObject TrainingSlime(string name = "TrainingSlime")
		{
			GameObject go = Scenes.Tagged(name, "Enemy");
			Rigidbody2D body = go.AddComponent<Rigidbody2D>();
			body.gravityScale = 0f;
			body.drag = 5f;
			go.AddComponent<CircleCollider2D>().radius = 0.4f;
			Wiring.Dress(go.AddComponent<SpriteRenderer>());
			AttackableMod am = go.AddComponent<AttackableMod>();
			am.healthMod = am.healthScript = go.AddComponent<HealthMod>();
			am.healthMod.maxHealth = am.healthMod.currentHealth = 3f;
			am.logic = go.AddComponent<AILogic>();
			am.anim = go.AddComponent<Animator>();
			am.redScript = go.AddComponent<FlashRed>();
			am.hitAbility = go.AddComponent<HitByAbility>();
			am.owner = am.spriteObj = go;
			go.AddComponent<EnemySounds>();
			am.flashRed = true;
			am.hitFX = Effect("SlimeHitFX").gameObject;
			am.invulnHitFX = Effect("SlimeShieldFX").gameObject;
			return go;
		}

		internal static void BuildTutorial(GameplayManager gm)
		{
			gm.player = Scenes.Player.transform;
			gm.charSR = Scenes.Player.GetComponent<SpriteRenderer>();
			gm.swordSR = Scenes.Weapon.GetComponent<SpriteRenderer>();
			gm.playerSpawnPos = Point("PlayerSpawnPos", -9f, 0f);
			gm.playerTargetPos = Point("PlayerTargetPos", -2f, 0f);
			gm.storeSpawnPos = Point("StoreSpawnPos", 9f, 2f);
			gm.storeTargetPos = Point("StoreTargetPos", 3f, 1.5f);
			gm.storeDest = Point("StoreDest", 9f, 2f);
			gm.slimeSpawnPos = Point("SlimeSpawnPos", 7f, -2f);
			gm.slimeTargetPos = Point("SlimeTargetPos", 1.5f, 0f);
			GameObject levelSelect = GameObject.Find("LevelSelect");
			if (levelSelect.GetComponent<LevelSelectMenu>() == null)
				levelSelect.AddComponent<LevelSelectMenu>();

			// The tutorial's slime: jumps in (JumpPrep, then the AnimDone event) and dies at one hit of the sword or the bolt.
			GameObject slime = Scenes.Tagged("CinemaSlime", "Enemy");
			slime.AddComponent<CircleCollider2D>().radius = 0.4f;
			Rigidbody2D body = slime.AddComponent<Rigidbody2D>();
			body.gravityScale = 0f;
			body.isKinematic = true;
			CinemaSlime cs = slime.AddComponent<CinemaSlime>();
			cs.sr = slime.AddComponent<SpriteRenderer>();
			Wiring.Dress(cs.sr);
			cs.cir2d = slime.GetComponent<CircleCollider2D>();
			cs.anim = slime.AddComponent<Animator>();
			cs.healthscript = slime.AddComponent<HealthScript>();
			cs.healthscript.maxHP = cs.healthscript.hp = 1;
			cs.damageScript = slime.AddComponent<Damage>();
			cs.sounds = slime.AddComponent<EnemySounds>();
			cs.shadow = Child("SlimeShadow", slime);
			cs.shadow.AddComponent<SpriteRenderer>();
			cs.offsets = new Vector3[0];
			cs.spawnFXUI = cs.deathFX1 = cs.hitFXpixel1 = Effect("SlimePopFX");
			ClipEvents.Add(slime, "JumpPrep", 0.3f, "AnimDone");
			gm.introSlime = Asset(slime.transform);

			// The slimes of the tutorial's last part: plain enemies with a screen-edge pointer.
			GameObject plain = TrainingSlime("TutorialSlime");
			plain.AddComponent<UIindicator>();
			global::Tutorial tut = GameObject.FindGameObjectWithTag("Tutorial").GetComponent<global::Tutorial>();
			tut.defaultSlime = Asset(plain.transform);
			tut.spawn1 = Point("TutorialSpawn1", -4f, 3f);
			tut.spawn2 = Point("TutorialSpawn2", 0f, 3.5f);
			tut.spawn3 = Point("TutorialSpawn3", 4f, 3f);
			tut.endSpawn1 = Point("TutorialEndSpawn1", -5f, -2.5f);
			tut.endSpawn2 = Point("TutorialEndSpawn2", -5f, 2.5f);
			tut.endSpawn3 = Point("TutorialEndSpawn3", 5f, -2.5f);
			tut.endSpawn4 = Point("TutorialEndSpawn4", 5f, 2.5f);

			// Its end buttons: change controls, change ability, exit to the main menu.
			tut.tutorialButtonsRoot = Scenes.Control<dfSprite>("TutorialButtons", tut.gameObject);
			tut.controlButton = Scenes.Control<dfButton>("TutorialControlButton", tut.tutorialButtonsRoot.gameObject);
			tut.abilityButton = Scenes.Control<dfButton>("TutorialAbilityButton", tut.tutorialButtonsRoot.gameObject);
			tut.exitButtonHolder = Scenes.Control<dfSprite>("TutorialExitHolder", tut.tutorialButtonsRoot.gameObject);
			tut.exitButton = Scenes.Control<dfButton>("TutorialExitButton", tut.exitButtonHolder.gameObject);
			Scenes.Bind(tut.controlButton, "Click", tut, "OnControlBtnHit");
			Scenes.Bind(tut.abilityButton, "Click", tut, "OnAbilityBtnHit");
			Scenes.Bind(tut.exitButton, "Click", tut, "OnExitBtnHit");

			Texts(2340, "Welcome, young knight! Monsters are everywhere.", 2355, "Look out, a slime!", 2360, "Your sword spins around you. Walk into it!",
				2371, "Nicely done!", 2372, "Here comes another one.", 2373, "Oops! Your sword slipped away.", 2374, "Use your special ability!",
				2375, "Great shot!", 2376, "Here is your sword back. More slimes!", 2377, "Drink this potion from your item slot!", 2379, "Great job!",
				2380, "Here come more of them!", 2381, "Defeat them all!", 2385, "Here are some potions for you. Good luck!",
				2391, "Ouch! Try not to touch them.", 2392, "Keep your distance and let the sword do the work.", 2393, "You got hit, but you made it!",
				2356, "Drag on the screen to move.", 2357, "Tilt your device to move.", 2358, "Move with the stick.",
				2382, "Controls", 2383, "Ability", 2384, "Exit tutorial", 1391, "Block", 1392, "Bolt", 1393, "Shot", 1394, "Teleport", 1395, "Bomb", 1396, "Dash",
				1300, "Tilt", 1330, "Touch stick", 3230, "Gamepad", 1345, "Try out the controls and abilities!", 1690, "Back",
				3001, "Block: a shield stops every hit for a moment.", 3002, "Bolt: lightning strikes the nearest enemy.", 3003, "Shot: a fireball flies at your foes.",
				3004, "Dash: rush ahead, sword first.", 3005, "Teleport: vanish and land with a blast.", 3006, "Bomb: drop a bomb that bursts.",
				3007, "Spin: your sword spins faster.", 3008, "Reach: your sword grows longer.", 3009, "Invulnerable: nothing can hurt you.");
		}

		internal static Transform Point(string name, float x, float y)
		{
			GameObject go = Scenes.Named(name);
			go.transform.position = new Vector3(x, y, 0f);
			return go.transform;
		}

		/// <summary>English texts the scene's string table holds for these ids (the game's texts are not in the repository).</summary>
		internal static void Texts(params object[] idsAndTexts)
		{
			DialogContainer dict = Scenes.Find<DialogContainer>();
			if (dict.languages.Length == 0)
				dict.languages = new[] { new Dictionary<int, string>() };
			if (dict.languages[0] == null)
				dict.languages[0] = new Dictionary<int, string>();
			for (int i = 0; i < idsAndTexts.Length; i += 2)
				dict.languages[0].TryAdd((int)idsAndTexts[i], (string)idsAndTexts[i + 1]);
		}

		internal static GameObject Child(string name, GameObject parent)
		{
			GameObject go = Scenes.Named(name);
			go.transform.SetParent(parent.transform, false);
			return go;
		}
	}
}
