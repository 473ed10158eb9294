// J02-J14: the app's start, the main menu and the set-up screens before a run, pressed as a player would.
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class MenusTests : Play
	{
		private const string Next = "press ContinueButton";

		/// <summary>A player who has played the tutorial starts the game again and waits for the main menu's buttons.</summary>
		private void AtMainMenu(int coins = 0)
		{
			PlayerPrefs.SetInt("PlayedTutorial", 1);
			PlayerPrefs.SetInt("dk_coins", coins);
			PlayerPrefs.Save();
			Restart();
			ToMainMenu();
			Type("seconds 3");
		}

		/// <summary>From the main menu: Play, then Continue on each screen up to the one named (mode, gender, controls, ability).</summary>
		private void PlayTo(mainMenuState screen)
		{
			Type("press PlayButton", "seconds 2");
			for (mainMenuState s = mainMenuState.mode; s < screen; s++)
				Type(Next, "seconds 2");
			Assert.Equal(screen, Scenes.Find<MainMenuScript>().mmState);
		}

		private static int Pref(string key) { return PlayerPrefs.GetInt(key, -1); }

		[Fact]
		public void J02_SavedLanguageAndTouchControlsAtStart()
		{
			GameStorage.SetValue("DefaultLanguage", "Spanish");
			Restart();
			ToMainMenu();
			Assert.Equal(gameLanguage.spanish, AppOptions.gLanguage);
			Assert.Equal("Campana", Scenes.Find<ModeMenu>().campLabel.Text);
			Assert.Equal(3, AppOptions.controls);
			Assert.False(DKUnityIAP.hasPremium);
		}

		[Fact]
		public void J02_WithoutSavedLanguageTheSystemLanguageIsUsed()
		{
			Application.systemLanguage = SystemLanguage.Spanish;
			try
			{
				Restart();
				ToMainMenu();
				Assert.Equal(gameLanguage.spanish, AppOptions.gLanguage);
			}
			finally
			{
				Application.systemLanguage = SystemLanguage.English;
			}
		}

		[Fact]
		public void J03_BootCountsPlaysMutesEffectsAndSignsIn()
		{
			ToMainMenu();
			Assert.Equal(1, Pref("TimesPlayed"));
			Assert.Equal(1, Pref("FirstTime"));
			Assert.Contains("[MasterAudio] mute bus SFX", Log);
			Assert.Contains("[GameCenter]: signed in as Local Player", Log);
			Assert.Contains("[GameCenter]: loading achievements", Log);
			Restart();
			ToMainMenu();
			Assert.Equal(2, Pref("TimesPlayed"));
			Assert.Equal(0, Pref("FirstTime"));
		}

		[Fact]
		public void J04_PickingALanguageInTheOptionsReReadsTheMenus()
		{
			ToMainMenu();
			Type("select LanguageList 1");	// the options are closed: no list to pick from
			Assert.Equal("", GameStorage.GetValue("DefaultLanguage", ""));
			Type("press OptionsButton", "seconds 1", "select LanguageList 1");
			Assert.Equal("Spanish", GameStorage.GetValue("DefaultLanguage", ""));
			Assert.Equal("Jugar", Scenes.MMRoot.GetComponent<LogoRotateTweens>().mmPlayLabel.Text);
			Type("press OptionsExit", "seconds 1", "select LanguageList 0");
			Assert.Equal("Spanish", GameStorage.GetValue("DefaultLanguage", ""));
		}

		[Fact]
		public void J05_QuitReportsThePlaysOfTheSession()
		{
			AtMainMenu();
			Type("press FastPlayButton", "seconds 3", "focus out", "focus in", "quit");
			Assert.Contains("[Firebase] event app_open", Log);
			Assert.Contains("[Firebase] event times_played_session (timesPlayed=1)", Log);
			Assert.Contains("[Firebase] event AppOpened", Log);
		}

		[Fact]
		public void J06_IntroSpinsTheLogoInShowsTheButtonsAndDriftsTheCamera()
		{
			ToMainMenu();
			Vector3 cam = Camera.main.transform.position;
			Type("seconds 3");
			LogoRotateTweens menu = Scenes.MMRoot.GetComponent<LogoRotateTweens>();
			Assert.True(menu.btnPlay.IsVisible);
			Assert.Equal(Vector3.one, menu.logoSprite.transform.localScale);
			Assert.Contains("[MasterAudio] start playlist Title Playlist", Log);
			Assert.NotEqual(cam, Camera.main.transform.position);
			Assert.DoesNotContain("(in LogoRotateTweens", Log);
			Assert.DoesNotContain("(in GiftTimer", Log);
		}

		[Fact]
		public void J07_PlayGoesThroughEveryScreenToARun()
		{
			AtMainMenu();
			PlayTo(mainMenuState.ability);
			Type(Next, "seconds 1");
			Assert.True(Scenes.Find<GameplayManager>().startingGame);
			Assert.Contains("[Firebase] event GameplayStarted", Log);
			Assert.Equal(0, Pref("DefaultGender"));
			Assert.Equal(2, Pref("DefaultControls"));
			Assert.Equal(1, Pref("DefaultAbility"));
			Type("seconds 2");
			Assert.False(GameHost.FindAny("MainMenuButtons").activeSelf);
		}

		[Fact]
		public void J07_FirstPlayGoesToTheTutorial()
		{
			ToMainMenu();
			Type("seconds 3", "press PlayButton", "seconds 1");
			Assert.True(Tutorial.inTutorial);
			Assert.Equal(mainMenuState.logo, Scenes.Find<MainMenuScript>().mmState);
		}

		[Fact]
		public void J08_FastPlayStartsWithTheSavedChoices()
		{
			PlayerPrefs.SetInt("DefaultMode", 1);
			PlayerPrefs.SetInt("DefaultGender", 1);
			PlayerPrefs.SetInt("DefaultControls", 2);
			PlayerPrefs.SetInt("DefaultAbility", 0);
			PlayerPrefs.SetInt("DefaultLevel", 3);
			AtMainMenu();
			Type("press FastPlayButton", "seconds 3");
			Assert.Equal(2, AppOptions.mode);
			Assert.False(AppOptions.bGlobalIsMale);
			Assert.Equal(3, AppOptions.controls);
			Assert.Equal(1, AppOptions.playerSpecial);
			Assert.Equal(3, Scenes.Spawner.GetComponent<EnemySpawner>().worldToStartWith);
			Assert.True(Scenes.Find<GameplayManager>().startingGame);
		}

		[Fact]
		public void J09_PickingTheFemaleKnightReskinsTheHero()
		{
			AtMainMenu();
			PlayTo(mainMenuState.gender);
			Type("press FemaleButton", "seconds 1");
			Assert.Equal(1, Pref("DefaultGender"));
			Assert.False(AppOptions.bGlobalIsMale);
			Assert.Contains("Sprite sheet name: char_knight02_spin", Log);
		}

		[Fact]
		public void J10_ALockedModeIsBoughtWithCoinsThenPicked()
		{
			AtMainMenu(5000);
			PlayTo(mainMenuState.mode);
			Type("press EndlessButton", "seconds 2", "press ModeUnlockBuyButton", "seconds 2", "press ModeUnlockExitButton", "seconds 2");
			Assert.True(PlayerPrefs.GetInt("dk_coins") < 5000);
			Assert.Equal(1, GameStorage.GetValue("EndlessUnlock", 0));
			Type("press EndlessButton");
			Assert.Equal(2, Pref("DefaultMode"));
			Assert.True(AppOptions.endless);
		}

		[Fact]
		public void J10_WithoutCoinsALockedModeStaysLocked()
		{
			AtMainMenu();
			PlayTo(mainMenuState.mode);
			Type("press EndlessButton", "seconds 2", "press ModeUnlockBuyButton", "seconds 2");
			Assert.Equal(0, GameStorage.GetValue("EndlessUnlock", 0));
			Assert.False(AppOptions.endless);
			Assert.Equal(-1, Pref("DefaultMode"));
		}

		[Fact]
		public void J11_TiltIsCalibratedBeforeTheAbilities()
		{
			AtMainMenu();
			PlayTo(mainMenuState.controls);
			Type("press TiltButton", Next, "seconds 1", "tilt 0.2 -0.5", "press CalibrateButton", "seconds 3", "press CalibrateReturnButton", "seconds 5");
			Assert.Equal(1, Pref("DefaultControls"));
			Assert.Equal(2, AppOptions.controls);
			Assert.True(Scenes.Find<CharSelectMenu>().calibrated);
			Assert.InRange(PlayerControl.xCalibration, 0.15f, 0.2f);
			Assert.Equal(mainMenuState.ability, Scenes.Find<MainMenuScript>().mmState);
		}

		[Fact]
		public void J11_APadPluggedInOnTheControlsScreenIsSavedAndTakesTheFocusWhenTheScreenComesBack()
		{
			AtMainMenu();
			PlayTo(mainMenuState.controls);		// the touch stick
			Type("joystick Xbox Pad", "seconds 1.5");
			Assert.Equal(0, Pref("DefaultControls"));	// the pad, not tilt
			Type("press BackButton", "seconds 2", Next, "seconds 2");
			Assert.Equal(1, AppOptions.controls);
			Assert.Same(Scenes.Find<CharSelectMenu>().joystickSprite, dfGUIManager.ActiveControl);
			Assert.DoesNotContain("(in CharSelectMenu", Log);
		}

		[Fact]
		public void J12_ALockedAbilityIsBoughtAndChosen()
		{
			AtMainMenu(5000);
			PlayTo(mainMenuState.ability);
			HealthScript player = Scenes.Player.GetComponent<PlayerHealth>().hscript;
			int hp = player.hp;
			Type("seconds 2", "press BlockLocked", "seconds 2", "press AbilityUnlockBuyButton", "seconds 3", "press AbilityUnlockExitButton", "seconds 6");
			Assert.Equal(1, GameStorage.GetValue("BlockUnlock", 0));
			Assert.Equal(1, AppOptions.playerSpecial);
			Assert.Equal(hp, player.hp);	// the Block demo's charger runs at the demo knight, not the player
			Assert.Contains("Intronut", Log);
			Assert.Equal(0, Pref("DefaultAbility"));
			Type("press BoltButton", "seconds 2", Next, "seconds 6");	// Bolt ends the demo's charger before the run
			string run = Log.Substring(Log.IndexOf("[Analytics] GameplayStarted"));
			Assert.DoesNotContain("Waiting in bikeAIcontrol", run);
		}

		[Fact]
		public void J12_APadReachesALockedAbilityAndBuysIt()
		{
			AtMainMenu(5000);
			Type("joystick Xbox Pad", "seconds 1.5");
			PlayTo(mainMenuState.ability);
			AbilityMenu ability = Scenes.Find<AbilityMenu>();
			Type("seconds 2");
			Pad("right");	// past Bolt, chosen, to Block, locked
			Assert.Same(ability.blockDisabled, dfGUIManager.ActiveControl);
			Pad("A");	// its offer, which takes the pad once in
			Assert.Same(ability.buyButtonCenter, dfGUIManager.ActiveControl);
			Pad("A");
			Assert.Equal(1, GameStorage.GetValue("BlockUnlock", 0));
			Pad("B");
			Assert.False(ability.unlockSprite.IsVisible);
			Assert.Equal(ActiveMenu.Ability, MenuState.mState);
			Pad("left", "right");	// Bolt, then Block: chosen now, its sprite (not its hidden locked one)
			Assert.Same(ability.blockSprite, dfGUIManager.ActiveControl);
			Assert.DoesNotContain("(in InControlInputAdapter", Log);
		}

		[Fact]
		public void J12_LeavingAnUnlockOfferKeepsTheChosenAbilityForFastPlay()
		{
			AtMainMenu();
			PlayTo(mainMenuState.ability);
			Type("seconds 2", "press DashLocked", "seconds 2", "press AbilityUnlockExitButton", "seconds 3");
			Assert.Equal(1, Pref("DefaultAbility"));
			Assert.Equal(0, GameStorage.GetValue("DashUnlock", 0));
		}

		[Fact]
		public void J13_PremiumPlayersPickTheirWorld()
		{
			AtMainMenu();
			DKUnityIAP.hasPremium = true;
			PlayTo(mainMenuState.ability);
			Type(Next, "seconds 2", "press DungeonButton", Next, "seconds 1");
			Assert.Equal(3, Pref("DefaultLevel"));
			Assert.Equal(1, Pref("DefaultsSet"));
			Assert.Equal(3, Scenes.Spawner.GetComponent<EnemySpawner>().worldToStartWith);
			Assert.True(Scenes.Find<GameplayManager>().startingGame);
		}

		[Fact]
		public void J14_ScreensSwitchTheirRootsAndBackStepsTheMenuStateBackToTheMainMenu()
		{
			AtMainMenu();
			GameObject hud = Scenes.Find<HUDIntro>().gameObject, goldStore = Scenes.Find<GoldStoreScript>().storeMainSprite.gameObject;
			Assert.False(hud.activeSelf);
			Assert.False(goldStore.activeSelf);
			Type("press GoldStoreButton", "seconds 1");
			Assert.True(goldStore.activeSelf);
			Type("press GoldStoreExit", "seconds 2");
			Assert.False(goldStore.activeSelf);
			PlayTo(mainMenuState.gender);
			Assert.Equal(ActiveMenu.Character, MenuState.mState);
			Type("press BackButton", "seconds 2");
			Assert.Equal(ActiveMenu.Mode, MenuState.mState);
			Type("press BackButton", "seconds 2");
			Assert.Equal(ActiveMenu.MainMenu, MenuState.mState);
			Assert.Equal(mainMenuState.logo, Scenes.Find<MainMenuScript>().mmState);
			Type("seconds 3");
			Assert.True(Scenes.MMRoot.GetComponent<LogoRotateTweens>().btnPlay.IsVisible);
			Type("press FastPlayButton", "seconds 3");
			Assert.True(hud.activeSelf);
		}
	}
}
