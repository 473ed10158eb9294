// The menus' part of scene 1: the main menu (logo intro, Play and Fast play), the set-up screens a run goes through (mode,
// knight, controls, ability, level), the buttons a player presses on them, and the tween ends that move one screen to the next.
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static partial void BuildMenus()
		{
			LogoRotateTweens lrt = MMRoot.GetComponent<LogoRotateTweens>();
			GameObject menus = Named("Menus");
			CharSelectMenu chars = menus.AddComponent<CharSelectMenu>();
			ModeMenu mode = Named("ModeMenu").AddComponent<ModeMenu>();
			AbilityMenu ability = Find<AbilityMenu>();
			LevelSelectMenu levels = GameHost.FindAny("LevelSelect").AddComponent<LevelSelectMenu>();
			GenericButtonPositions nav = menus.AddComponent<GenericButtonPositions>();
			GameplayManager gm = Scripts.GetComponent<GameplayManager>();
			// A phone build: touch controls until the player picks others; menus that are not on screen are switched off.
			AppOptions options = Find<AppOptions>();
			options.currentControls = AppOptions.switchControl.Touch;
			options.disableMenusOpt = true;

			// The menus' texts, by id, in English and Spanish (the game's string tables are not in the repo).
			DialogContainer dict = Find<DialogContainer>();
			AddStrings(dict, gameLanguage.english, "730=Store|3170=No internet connection|7910=Play|7920=Fast play|1860=Choose|3360=Mode|"
				+ "3370=Campaign|3380=Endless|3390=Advanced|1525=Locked|6410=Unlock?|1851=Sir Knight, sword and shield.|1852=Dame Knight, "
				+ "sword and shield.|3230=Play with a gamepad.|3220=Tilt to move.|1330=Drag the touch stick to move.|2400=Calibrate|2410=Hold "
				+ "the device as you play.|2420=Calibrate|2450=Calibrating...|1960=Return|1880=Skills|1390=Block|1391=Raise your shield.|"
				+ "1392=A bolt of lightning.|1393=A shot that flies far.|1394=Teleport and crush.|1395=A bomb that blasts foes.|1396=Dash "
				+ "through foes.|1410=Bomb|1430=Shot|1470=Dash|1490=Teleport|1026=Unlock this skill|2390=Unlock Teleport|2821=The Forest|"
				+ "2831=The Town|2841=The Dungeon|2851=The Throne|3341=Level");
			AddStrings(dict, gameLanguage.spanish, "730=Tienda|3170=Sin conexion|7910=Jugar|7920=Juego rapido|1860=Elige|3360=Modo|"
				+ "3370=Campana|3380=Sin fin|3390=Avanzado|1525=Bloqueado|6410=Desbloquear?|1851=Caballero, espada y escudo.|1852=Dama "
				+ "caballero, espada y escudo.|3230=Juega con mando.|3220=Inclina para moverte.|1330=Arrastra el mando tactil.|2400=Calibrar|"
				+ "2410=Sujeta el aparato como al jugar.|2420=Calibrar|2450=Calibrando...|1960=Volver|1880=Habilidades|1390=Bloqueo|1391=Alza "
				+ "el escudo.|1392=Un rayo.|1393=Un disparo lejano.|1394=Teletransporte.|1395=Una bomba.|1396=Embestida.|1410=Bomba|"
				+ "1430=Disparo|1470=Embestida|1490=Teletransporte|1026=Desbloquea esta habilidad|2390=Desbloquea el teletransporte|"
				+ "2821=El Bosque|2831=El Pueblo|2841=La Mazmorra|2851=El Trono|3341=Nivel");

			// The logo that spins and scales in.
			dfSprite logo = Control<dfSprite>("Logo", MMRoot);
			lrt.logoTween = logo.gameObject.AddComponent<LogoInTweenHelper>();
			lrt.logoSprite = logo;

			// Main menu buttons: they show once the intro has tweened them in, and are off while a run is on.
			GameObject mainButtons = Named("MainMenuButtons");
			mainButtons.transform.SetParent(MMRoot.transform, false);
			lrt.btnPlay = Button("PlayButton", mainButtons, lrt, "PlayButtonPressed");
			lrt.btnPlayFast = Button("FastPlayButton", mainButtons, lrt, "FasterPlayButtonPressed");
			ActiveUIControl auic = Find<ActiveUIControl>() ?? Named("ActiveUIControl").AddComponent<ActiveUIControl>();
			auic.mainMenuObjects = new List<GameObject> { mainButtons };
			auic.toDisableOnGameStart = new List<GameObject> { mainButtons };

			// Back and Continue, shared by every set-up screen; the scroll bar whose tweens hand one screen to the next.
			dfButton back = Button("BackButton", menus, chars, "OnBackButtonHit");
			dfButton cont = Button("ContinueButton", menus, chars, "OnContButtonHit");
			dfTweenVector3 backIn = Tween(back), backOut = Tween(back), contIn = Tween(cont), contOut = Tween(cont);
			dfSprite scroll = Control<dfSprite>("ScrollBar", menus);
			dfTweenVector3 scrollIn = Tween(scroll), scrollOut = Tween(scroll);
			Bind(scrollIn, "TweenCompleted", chars, "BringInCharSelectPart2");
			Bind(scrollOut, "TweenCompleted", chars, "CharSelectOutPart2");
			nav.btnBack = chars.btnBack = gm.btnBack = mode.btnBack = ability.backButton = back;
			nav.btnContinue = chars.btnContinue = gm.btnContinue = mode.btnFwd = ability.fwdButton = cont;
			nav.btnBackTweenIn = chars.btnBackTweenIn = backIn;
			nav.btnBackTweenOut = chars.btnBackTweenOut = mode.btnBackTweenOut = backOut;
			nav.btnContTweenIn = chars.btnContTweenIn = chars.contButtonIn = mode.contButtonIn = ability.contButtonIn = levels.contButtonIn = contIn;
			nav.btnContTweenOut = chars.btnContTweenOut = chars.contButtonOut = mode.contButtonOut = levels.contButtonOut = contOut;
			chars.scrollBarIn = mode.scrollbarIn = ability.scrollBarIn = scrollIn;
			chars.scrollBarOut = mode.scrollBarOut = ability.scrollBarOut = scrollOut;
			chars.scrollBarSprite = chars.scrollBar = mode.scrollbar = ability.scrollBar = scroll;

			// Mode: Campaign, Endless, Advanced; a locked mode offers its coin unlock.
			GameObject modes = mode.gameObject;
			mode.btnCampaign = Button("CampaignButton", modes, mode, "CampaignPressed");
			mode.btnEndless = Button("EndlessButton", modes, mode, "EndlessPressed");
			mode.btnAdvanced = Button("AdvancedButton", modes, mode, "AdvancedPressed");
			UnlockManager unlock = Find<UnlockManager>();
			mode.unlockRoot = Control<dfSprite>("ModeUnlockPanel", modes);
			mode.unlockRoot.IsVisible = false;
			mode.unlockBuyBtn = Button("ModeUnlockBuyButton", mode.unlockRoot.gameObject, unlock, "BuyModeUnlock");
			unlock.modeExitBtn = Button("ModeUnlockExitButton", mode.unlockRoot.gameObject, mode, "PurchaseOut");
			mode.unlockBuyBtn.IsVisible = unlock.modeExitBtn.IsVisible = true;
			mode.unlockOut = mode.unlockRoot.gameObject.AddComponent<dfTweenFloat>();
			Wiring.Dress(mode.unlockOut);
			Bind(mode.unlockOut, "TweenCompleted", mode, "UnlockTweensDone");

			// Knight: male or female.
			chars.maleButton = Button("MaleButton", menus, chars, "OnButtonMaleHit");
			chars.femaleButton = Button("FemaleButton", menus, chars, "OnButtonFemaleHit");

			// Controls: pad, tilt, touch stick; tilt calibration.
			chars.joystickButton = Button("JoystickButton", menus, chars, "OnJoystickPress");
			chars.tiltButton = Button("TiltButton", menus, chars, "OnTiltPress");
			chars.vpadButton = Button("TouchStickButton", menus, chars, "OnVpadPress");
			chars.calibPanel = Control<dfSprite>("CalibrationPanel", menus);
			chars.calibPanel.IsVisible = false;
			chars.calibButton = Button("CalibrateButton", chars.calibPanel.gameObject, chars, "CalibrateButton");
			chars.calibButton.IsVisible = true;
			chars.returnButton = Button("CalibrateReturnButton", chars.calibPanel.gameObject, chars, "ReturnButton");
			dfSprite cover = Control<dfSprite>("CalibrationCover", menus);
			Wiring.Dress(cover.gameObject.AddComponent<dfTweenFloat>());
			Wiring.Dress(cover.gameObject.AddComponent<dfTweenFloat>());
			chars.fullCover = cover.transform;
			prefabs.Add(cover.gameObject);
			chars.joyDisabledSprite = Locked("JoystickOff", menus, chars, "OnJoyDisabledPress");
			chars.joyAnim = chars.joystickButton.gameObject.AddComponent<dfSpriteAnimation>();
			chars.tiltAnim = chars.tiltButton.gameObject.AddComponent<dfSpriteAnimation>();
			chars.touchAnim = chars.vpadButton.gameObject.AddComponent<dfSpriteAnimation>();

			// Ability: six buttons, the locked ones show a sprite that offers the unlock.
			GameObject skills = ability.gameObject;
			ability.blockButton = Button("BlockButton", skills, ability, "OnBlockHit");
			ability.boltButton = Button("BoltButton", skills, ability, "OnBoltHit");
			ability.bombButton = Button("BombButton", skills, ability, "OnBombHit");
			ability.shotButton = Button("ShotButton", skills, ability, "OnShotHit");
			ability.dashButton = Button("DashButton", skills, ability, "OnDashHit");
			ability.teleportButton = Button("TeleportButton", skills, ability, "OnTeleportHit");
			ability.blockDisabled = Locked("BlockLocked", skills, ability, "DisabledBlock");
			ability.bombDisabled = Locked("BombLocked", skills, ability, "DisabledBomb");
			ability.shotDisabled = Locked("ShotLocked", skills, ability, "DisabledShot");
			ability.dashDisabled = Locked("DashLocked", skills, ability, "DisabledDash");
			ability.teleportDisabled = Locked("TeleportLocked", skills, ability, "DisabledTeleport");
			GameObject panel = (ability.unlockSprite = Control<dfSprite>("AbilityUnlockPanel", skills)).gameObject;
			ability.unlockSprite.IsVisible = false;
			ability.buyButton = Button("TeleportUnlockBuyButton", panel, unlock, "BuySkipAbility");
			ability.buyButtonCenter = Button("AbilityUnlockBuyButton", panel, unlock, "BuySkipAbility");
			ability.premiumBtnSprite = Control<dfSprite>("TeleportPremium", panel);
			ability.premiumBtn = Button("TeleportPremiumButton", ability.premiumBtnSprite.gameObject, ability, "PremiumTeleportButton");
			ability.premiumBtn.IsVisible = true;
			ability.unlockExitBtn = Button("AbilityUnlockExitButton", panel, ability, "DismissUnlock");
			ability.unlockTeleExitBtn = Button("TeleportUnlockExitButton", panel, ability, "DismissUnlock");
			// The knight of the live demo (the one tagged UIPlayer, at whom the demo's charger runs; the player's own body under
			// Player is the one "Character") and the slimes.
			GameObject knight = GameObject.FindWithTag("UIPlayer");
			Wiring.Dress(knight.AddComponent<SpriteRenderer>());
			ability.UIPlayer = knight.transform;
			// The demo plays on the UI camera's stage, away from the arena, so its monsters never meet the player's body.
			foreach (GameObject stage in new[] { skills, knight })
				stage.transform.position = new Vector3(0f, 50f, 0f);
			// The Block demo's charger dashes between these two, across the knight.
			GameObject.Find("DemoPlacement2").transform.position = new Vector3(-3f, 50f, 0f);
			GameObject.Find("DemoPlacement3").transform.position = new Vector3(3f, 50f, 0f);
			GameObject slime = Named("MenuSlime");
			CinemaSlime cs = slime.AddComponent<CinemaSlime>();
			Wiring.Dress(cs.sr = slime.AddComponent<SpriteRenderer>());
			cs.anim = slime.AddComponent<Animator>();
			cs.healthscript = slime.AddComponent<HealthScript>();
			cs.damageScript = slime.AddComponent<Damage>();
			cs.cir2d = slime.AddComponent<CircleCollider2D>();
			cs.shadow = Named("shadow");
			cs.shadow.transform.SetParent(slime.transform, false);
			Wiring.Dress(cs.shadow.AddComponent<SpriteRenderer>());
			ability.uiSlime = slime.transform;
			prefabs.Add(slime);
			ability.uiDumbNut = MenuNut("MenuDumbNut", true);
			ability.uiDarkNut = MenuNut("MenuDarkNut", false);

			// Level (premium): the four worlds.
			levels.btnForest = Button("ForestButton", levels.gameObject, levels, "ButtonForest");
			levels.btnTown = Button("TownButton", levels.gameObject, levels, "ButtonTown");
			levels.btnDungeon = Button("DungeonButton", levels.gameObject, levels, "ButtonDungeon");
			levels.btnThrone = Button("ThroneButton", levels.gameObject, levels, "ButtonThrone");
			// The foe each world shows behind its button.
			levels.forestMonster = MenuMonster("MenuForestSlime", typeof(HealthScript));
			levels.townMonster = MenuMonster("MenuTownKnight", typeof(KnightDieState));
			GargoyleDieState gargoyle = MenuMonster("MenuDungeonGargoyle", typeof(GargoyleDieState), typeof(FlashRed)).GetComponent<GargoyleDieState>();
			gargoyle.flashRed = gargoyle.GetComponent<FlashRed>();
			levels.throneMonster = MenuMonster("MenuThroneWizard", typeof(TeleportingWizardDieState));
			levels.dungeonMonster = gargoyle.transform;
		}

		private static readonly List<GameObject> prefabs = new List<GameObject>();

		static partial void FinishMenus()
		{
			// The prefabs were wired as scene objects; from here on they are assets that spawning copies.
			foreach (GameObject p in prefabs)
				Engine.MarkAsset(p);
			prefabs.Clear();
			PlayerControl pc = Player.GetComponent<PlayerControl>();
			AbilityMenu ability = Find<AbilityMenu>();
			ability.boltPrefab = pc.lightningBolt;
			ability.bombPrefab = pc.bombPrefab;
			ability.shotPrefab = pc.playerShotPrefab;
			// Options: picking a language in the list re-reads every menu's texts.
			OptionsMenu options = Find<OptionsMenu>();
			options.langDropdown.name = "LanguageList";
			options.langDropdown.Items = new string[System.Enum.GetValues(typeof(gameLanguage)).Length];
			options.langDropdown.SelectedIndex = 0;
			Bind(options.langDropdown, "SelectedIndexChanged", options, "ChangeLanguage");
			GiftTimer gift = Find<GiftTimer>();
			gift.giftAnimTweenBase = gift.giftAvailAnim;
			// Screen switching: besides the main menu's buttons, each list holds the root of its screen.
			ActiveUIControl auic = Find<ActiveUIControl>();
			auic.gameplayObjects = new List<GameObject> { Find<HUDIntro>().gameObject };
			auic.gameOverObjects = new List<GameObject> { Scripts.GetComponent<ScoreCalculator>().scoreBackground.gameObject };
			auic.goldStoreObjects = new List<GameObject> { Find<GoldStoreScript>().storeMainSprite.gameObject };
			auic.gameStoreObjects = new List<GameObject> { Find<StoreScript>().storeMainSprite.gameObject };
			auic.toEnableForPause = new List<GameObject> { GameHost.FindAny("PauseMenuPanel") };
			auic.restartObjs = new List<GameObject> { GameHost.FindAny("RestartRoot") };
			// A run's start switches off, beside the main menu's buttons, the screens a run leaves behind: the score screen, the stores.
			foreach (List<GameObject> roots in new[] { auic.gameOverObjects, auic.goldStoreObjects, auic.gameStoreObjects })
				auic.toDisableOnGameStart.AddRange(roots);
		}

		/// <summary>Adds "id=text|..." to a language's string table.</summary>
		static void AddStrings(DialogContainer dict, gameLanguage language, string table)
		{
			if (dict.languages.Length <= (int)language)
				System.Array.Resize(ref dict.languages, System.Enum.GetValues(typeof(gameLanguage)).Length);
			// English is the table the container starts with, so texts others add to it stay once the language is loaded.
			Dictionary<int, string> strings = dict.languages[(int)language] = dict.languages[(int)language]
				?? (language == gameLanguage.english ? dict.dialog : new Dictionary<int, string>());
			foreach (string entry in table.Split('|'))
				strings[int.Parse(entry.Substring(0, entry.IndexOf('=')))] = entry.Substring(entry.IndexOf('=') + 1);
		}

		/// <summary>A button that shows only when its menu brings it in, bound from its Click to the handler.</summary>
		static dfButton Button(string name, GameObject parent, Component target, string method)
		{
			dfButton b = Control<dfButton>(name, parent);
			b.IsVisible = false;
			Bind(b, "Click", target, method);
			return b;
		}

		/// <summary>A menu-only foe: the parts its death needs, and IsMenuMonster so it scores nothing.</summary>
		static Transform MenuMonster(string name, params System.Type[] parts)
		{
			Transform t = MenuFoe(name, parts);
			t.gameObject.AddComponent<IsMenuMonster>();
			return t;
		}

		/// <summary>A foe the menus show, with the parts its death needs.</summary>
		static Transform MenuFoe(string name, params System.Type[] parts)
		{
			GameObject go = Named(name);
			go.tag = "Enemy";
			go.AddComponent<EnemySounds>();
			go.AddComponent<HitByAbility>();
			foreach (System.Type t in parts)
				go.AddComponent(t);
			prefabs.Add(go);
			return go.transform;
		}

		/// <summary>A darknut for the ability demos: a dumb one stands and takes the hit, the other (an intro nut) charges the demo
		/// knight; the screen ends both (they are no menu monsters), and their death spawns no item.</summary>
		static Transform MenuNut(string name, bool dumb)
		{
			Transform t = MenuFoe(name, typeof(BikeAI), typeof(Rigidbody2D), typeof(DeathSpawn));
			BikeAI nut = t.GetComponent<BikeAI>();
			nut.ds = t.GetComponent<DeathSpawn>();
			nut.ds.spawnItem = false;
			nut.dumbNut = dumb;
			nut.introNut = !dumb;
			Wiring.Dress(nut.sr = t.gameObject.AddComponent<SpriteRenderer>());
			nut.anim = t.gameObject.AddComponent<Animator>();
			nut.healthscript = t.gameObject.AddComponent<HealthScript>();
			nut.dmgScript = t.gameObject.AddComponent<Damage>();
			t.gameObject.AddComponent<CircleCollider2D>();
			t.GetComponent<Rigidbody2D>().gravityScale = 0f;
			return t;
		}

		/// <summary>The greyed sprite of a locked choice; a tap on it offers the unlock.</summary>
		static dfSprite Locked(string name, GameObject parent, Component target, string method)
		{
			dfSprite s = Control<dfSprite>(name, parent);
			s.IsVisible = false;
			Bind(s, "Click", target, method);
			return s;
		}

		/// <summary>A tween that moves the control it sits on.</summary>
		static dfTweenVector3 Tween(dfControl on)
		{
			dfTweenVector3 t = on.gameObject.AddComponent<dfTweenVector3>();
			t.Target = new dfComponentMemberInfo { Component = on, MemberName = "RelativePosition" };
			t.Length = 0.3f;
			return t;
		}
	}
}
