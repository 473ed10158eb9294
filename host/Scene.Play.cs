// Play (J15-J24, J29): what a run needs in the game scene: the knight's hearts and sword prefab, the ability buttons and their
// prefabs (bolt, shot, bomb, teleport blast), the pause button, the safety net around the arena, the effect prefabs, and a
// plain enemy prefab (TrainingSlime) that the sword and abilities can hit.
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
			ws.hitEffect = Effect("SwordHitFX");
			RotateSword orbit = sword.AddComponent<RotateSword>();
			orbit.ws = ws;
			Wiring.Wire(orbit);	// its heading sprites
			Child("WeaponFX", sword);
			if (Weapon.transform.childCount == 0)
				Child("WeaponFX", Weapon);
			gm.startingWeapon = gm.defaultWeapon = Asset(sword);
			Weapon.GetComponent<WeaponStats>().hitEffect = ws.hitEffect;
			gm.invulnHitEffect = Effect("InvulnHitFX");
			gm.projHitEffect = Effect("ProjHitFX");

			// The ability prefabs PlayerControl.SpecialButton spawns, and the blast of a resurrection.
			pc.lightningBolt = Asset(Bolt());
			pc.teleportTrigger = Asset(Blast("TelefragBlast", 2f));
			ph.bombTrigger = Asset(Blast("ResurrectionBlast", 3f));
			pc.playerShotPrefab = Asset(Shot());
			pc.bombPrefab = Asset(Bomb());
			pc.boltFX = Effect("BoltFX");
			pc.bombFX = Effect("BombFX");
			pc.dashFX = Effect("DashFX");
			pc.teleportFX = Effect("TeleportFX");
			pc.teleportFX2 = Effect("TeleportFX2");
			ph.deathFX = Effect("DeathFX");
			ph.resurrectFX = Effect("ResurrectFX");
			ph.gainFX = Effect("HeartGainFX");

			// A plain enemy for the sword: health, hit reaction, knockback and red flash.
			TrainingSlimePrefab = Asset(TrainingSlime());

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

			// The HUD: hearts top left, the ability buttons bottom, the pause button top right.
			for (int i = 0; i < ph.hearts.Length; i++)
				ph.hearts[i] = Control<dfSprite>("Heart" + (i + 1), hud.topLeft.gameObject);
			SpecialAbilityUI ability = Find<SpecialAbilityUI>();
			string[] names = { "BlockButton", "BoltButton", "ShotButton", "BombButton", "DashButton", "TeleportButton" };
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
			// The quest board before a run (and over the pause menu) goes away on a tap anywhere.
			Bind(unlock.skipButton1, "Click", unlock, "SkipQuestPresentationButtonHit");

			// The bus volumes a death saves and a continue restores: none saved before the first death.
			ph.busVolumes = new float[0];

			// The options' sensitivity slider starts at 100 % (PlayerControl.sensitivityMult = Value / 100).
			OptionsMenu options = Find<OptionsMenu>();
			if (options != null && options.sensSlider.Value == 0f)
				options.sensSlider.Value = 100f;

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

		/// <summary>Binds a control's event to a handler, as the scene's dfEventBinding does (once, whoever binds it first).</summary>
		internal static void Bind(dfControl control, string evt, Component target, string method)
		{
			foreach (dfEventBinding b in control.GetComponents<dfEventBinding>())
				if (b.DataTarget != null && b.DataTarget.Component == target && b.DataTarget.MemberName == method)
					return;
			dfEventBinding binding = control.gameObject.AddComponent<dfEventBinding>();
			binding.DataSource = new dfComponentMemberInfo { Component = control, MemberName = evt };
			binding.DataTarget = new dfComponentMemberInfo { Component = target, MemberName = method };
		}

		/// <summary>Makes the object tree a prefab, set up by hand (never in the scene, never wired; Instantiate/PoolBoss copy it).</summary>
		private static T Asset<T>(T root) where T : Object
		{
			Engine.MarkAsset(root as GameObject ?? ((Component)(Object)root).gameObject);
			return root;
		}

		/// <summary>A hit or burst effect: shows for a second and goes back to its pool.</summary>
		private static Transform Effect(string name)
		{
			GameObject fx = Named(name);
			fx.AddComponent<ParticleSystem>();
			fx.AddComponent<ItemPickupEffect>();
			return Asset(fx.transform);
		}

		/// <summary>A damaging trigger (teleport blast, resurrection blast; the bolt's beam): hurts and pushes every enemy it touches once.</summary>
		private static Transform Blast(string name, float radius)
		{
			GameObject go = Named(name);
			go.AddComponent<CircleCollider2D>().radius = radius;
			Hurts(go);
			go.AddComponent<ItemPickupEffect>();
			return go.transform;
		}

		private static void Hurts(GameObject go)
		{
			go.GetComponent<Collider2D>().isTrigger = true;
			PlayerBombTrigger trigger = go.AddComponent<PlayerBombTrigger>();
			trigger.explosionForce = 300f;
			trigger.offsets = new[] { Vector2.up, Vector2.right, Vector2.down, Vector2.left };
		}

		/// <summary>The Bolt ability: a beam along the art's diagonal (PlayerControl turns it by the aim plus angleFix, 45).</summary>
		private static Transform Bolt()
		{
			GameObject go = Named("Bolt");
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
		private static Transform Shot()
		{
			GameObject go = Named("PlayerShot");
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
			move.target = Named("ShotTarget").transform;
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
		private static Transform Bomb()
		{
			GameObject go = Named("PlayerBomb");
			PlayerBombScript bomb = go.AddComponent<PlayerBombScript>();
			bomb.bomb = Child("Bomb", go);
			Wiring.Dress(bomb.bomb.AddComponent<SpriteRenderer>());
			bomb.shadow = Child("BombShadow", go);
			bomb.explosion = Child("Explosion", go);
			bomb.explosion.AddComponent<CircleCollider2D>().radius = 2.5f;
			Hurts(bomb.explosion);
			bomb.explosion.SetActive(false);
			bomb.bombAnim = go.AddComponent<Animator>();
			AnimatorClip fuse = go.AddComponent<AnimatorClip>();
			fuse.trigger = "Spawned";
			fuse.nextState = "BombLightEnd";
			fuse.length = 1.5f;
			return go.transform;
		}

		/// <summary>A slime with the parts AttackableMod uses: health, a state machine, hit effects, red flash and a body to knock back.</summary>
		private static GameObject TrainingSlime()
		{
			GameObject go = Tagged("TrainingSlime", "Enemy");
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

		private static GameObject Child(string name, GameObject parent)
		{
			GameObject go = Named(name);
			go.transform.SetParent(parent.transform, false);
			return go;
		}
	}

	/// <summary>Stands in for an animator controller asset (not in the repo): when the trigger is set, the next state follows after
	/// the clip's length, so code that waits for that state (the bomb's "BombLightEnd") goes on.</summary>
	public class AnimatorClip : MonoBehaviour
	{
		public string trigger;
		public string nextState;
		public float length = 1f;
		private float left = -1f;

		void Update()
		{
			Animator anim = GetComponent<Animator>();
			if (anim.GetBool(trigger))
			{
				anim.ResetTrigger(trigger);
				anim.Play("");
				left = length;
			}
			else if (left >= 0f && (left -= Time.deltaTime) < 0f)
				anim.Play(nextState);
		}
	}
}
