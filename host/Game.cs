// Scene 1, the one game scene where the menus and play live: the objects the code finds by tag or name, with the game's own
// components on them; Wiring fills the inspector references that are not set here.
using DarkTonic.MasterAudio;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>The scene's main objects, for the builder's parts and the tests.</summary>
		public static GameObject Scripts, Player, Weapon, Spawner, MMRoot;

		public static void BuildGame()
		{
			GameObject ui = Tagged("UIManager", "UIManager");
			dfGUIManager manager = ui.AddComponent<dfGUIManager>();
			manager.DefaultFont = ui.AddComponent<dfFontBase>();
			GameObject cam = Tagged("Main Camera", "MainCamera");
			cam.AddComponent<Camera>();
			cam.AddComponent<FollowCamera>();
			cam.AddComponent<TestCameraMovement>();
			cam.AddComponent<MenuCameraPosition>();
			cam.transform.position = new Vector3(0f, 0f, -10f);

			Tagged("Options", "Options").AddComponent<AppOptions>();
			Tagged("Dict", "Dict").AddComponent<DialogContainer>();
			Tagged("GameField", "GameField").AddComponent<WizardTeleportArea>();
			Tagged("PLC", "PLC").AddComponent<PlaylistController>();

			// The object the code calls "Scripts" by name and finds by the tag Scripts2.
			Scripts = Tagged("Scripts", "Scripts2");
			Scripts.AddComponent<GameEvents>();
			Scripts.AddComponent<GameplayManager>();
			Scripts.AddComponent<ScoreCalculator>();
			Scripts.AddComponent<SpawnCop>();
			Scripts.AddComponent<UIIndicatorCop>();
			Scripts.AddComponent<TileFadeOut>();
			Scripts.AddComponent<CoinDoublerScript>();
			Scripts.AddComponent<AdManager>();
			Scripts.AddComponent<PlayerStats>();
			Scripts.AddComponent<GiftTimer>();
			Scripts.AddComponent<ProjBoss>();
			Scripts.AddComponent<DKUnityIAP>();
			Tagged("GameStats", "Scripts").AddComponent<GameStats>();
			Tagged("Base", "Base").AddComponent<QuestCompletionListener>();

			Player = Tagged("Player", "Player");
			Rigidbody2D body = Player.AddComponent<Rigidbody2D>();
			body.gravityScale = 0f;
			body.drag = 5f;
			Player.AddComponent<CircleCollider2D>().radius = 0.4f;
			Wiring.Dress(Player.AddComponent<SpriteRenderer>());
			Player.AddComponent<Animator>();
			Player.AddComponent<PlayerControl>();
			Player.AddComponent<HealthScript>();
			Player.AddComponent<PlayerHealth>();
			Player.AddComponent<AnimTrigger>();
			Weapon = Tagged("Sword", "Weapon");
			Weapon.transform.SetParent(Player.transform, false);
			Weapon.transform.localPosition = new Vector3(1.2f, 0f, 0f);
			Wiring.Dress(Weapon.AddComponent<SpriteRenderer>());
			Weapon.AddComponent<BoxCollider2D>().size = new Vector2(1.2f, 0.3f);
			Weapon.AddComponent<WeaponStats>();
			Weapon.AddComponent<RotateSword>();

			Spawner = Tagged("Spawner", "Spawner");
			Spawner.AddComponent<EnemySpawner>();
			Spawner.AddComponent<EndlessSpawner>();
			GameObject inventory = Tagged("Inventory", "Inventory");
			inventory.AddComponent<InventoryManager>();
			inventory.AddComponent<PowerUpManager>();
			GameObject input = Tagged("InControl", "InControl");
			input.AddComponent<InControl.TouchManager>();
			input.AddComponent<InControlInputAdapter>();

			MMRoot = Tagged("MainMenu", "MMRoot");
			MMRoot.AddComponent<MainMenuSounds>();
			MMRoot.AddComponent<LogoRotateTweens>().realStartObject = true;
			Tagged("RestartMenu", "Restart").AddComponent<LogoRotateTweens>();
			Tagged("GoldStore", "GoldStore").AddComponent<GoldStoreScript>();
			Tagged("StoreUI", "StoreUI").AddComponent<StoreScript>();
			Tagged("Tutorial", "Tutorial").AddComponent<Tutorial>();
			Tagged("TouchStick", "TouchStick").AddComponent<InControl.TouchStickControl>();
			Tagged("BossLabel", "BossLabel").AddComponent<dfLabel>();
			Wiring.Dress(Tagged("BlockSprite", "BlockSprite").AddComponent<SpriteRenderer>());
			foreach (string tag in new[] { "UICameraRoot", "TrapCamPoint", "UIPlayer", "InvTarg1", "InvTarg2", "HeartTarg1", "HeartTarg2", "HeartTarg3", "FinalCam", "CameraRoot" })
				Tagged(tag, tag);
			Named("AbilityGroup").AddComponent<AbilityMenu>();
			// The unlock keys, indexed by quest id; 18 is the premium reward (Teleport), Bolt is the starting ability.
			Named("UnlockManager").AddComponent<UnlockManager>().rewardStorageKeys = new[]
			{
				"BoltUnlock", "BlockUnlock", "ShotUnlock", "BombUnlock", "DashUnlock", "EndlessUnlock", "AdvancedUnlock", "Reward7", "Reward8",
				"Reward9", "Reward10", "Reward11", "Reward12", "Reward13", "Reward14", "Reward15", "Reward16", "Reward17", "TeleUnlock"
			};
			foreach (string name in new[] { "DemoPlacement2", "DemoPlacement3", "LevelSelect", "PauseMenuPanel" })
				Named(name);

			BuildMenus();
			BuildPlay();
			BuildEnemies();
			BuildStores();
			BuildMeta();
			BuildPickups();
			Wiring.WireScene();
			// The points the menu camera drifts between, around the arena.
			MenuCameraPosition drift = cam.GetComponent<MenuCameraPosition>();
			drift.cameraPoints = new Transform[4];
			for (int i = 0; i < 4; i++)
			{
				drift.cameraPoints[i] = Named("CameraPoint" + i).transform;
				drift.cameraPoints[i].position = new Vector3(i % 2 == 0 ? -3f : 3f, i < 2 ? -1.5f : 1.5f, -10f);
			}
			FinishMenus();
			FinishPlay();
			FinishEnemies();
			FinishStores();
			FinishMeta();
			FinishPickups();
		}

		// Each area of the game adds its objects, prefabs and bindings in its own file (Scene.<Area>.cs): Build* before the
		// wiring fills the rest, Finish* after it, for settings on what the wiring made.
		static partial void BuildMenus();
		static partial void FinishMenus();
		static partial void BuildPlay();
		static partial void FinishPlay();
		static partial void BuildEnemies();
		static partial void FinishEnemies();
		static partial void BuildStores();
		static partial void FinishStores();
		static partial void BuildMeta();
		static partial void FinishMeta();
		static partial void BuildPickups();
		static partial void FinishPickups();

		internal static GameObject Tagged(string name, string tag)
		{
			GameObject go = new GameObject(name);
			go.tag = tag;
			return go;
		}

		internal static GameObject Named(string name) { return new GameObject(name); }

		/// <summary>The scene's one component of this type (the wiring makes one for every type a reference names).</summary>
		public static T Find<T>() where T : Component { return (T)Wiring.Existing(typeof(T)); }
	}
}
