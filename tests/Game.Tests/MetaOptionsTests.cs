// J70-J73: the options menu, the credits, gamepad navigation with a controller plugged in and out, Android's back key.
using Host;
using InControl;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class MetaOptionsTests : Play
	{
		OptionsMenu Options { get { return Scenes.Find<OptionsMenu>(); } }

		[Fact]
		public void OptionsAreAppliedSavedAndReadBackNextStart()
		{
			ToMainMenu();
			Type("press SkipTutorialBox");	// the options are closed: nothing happens
			Assert.False(SPrefs.HasKey("SkipTutorial"));
			Type("press OptionsButton", "seconds 1", "slide SoundSlider 40", "slide MusicSlider 60", "slide SensitivitySlider 50",
				"press SkipTutorialBox", "press OptionsExit", "seconds 1");
			Assert.Contains("[MasterAudio] bus SFX volume 0.4", Log);
			Assert.Contains("[MasterAudio] playlist master volume 0.6", Log);
			Assert.Equal(0.5f, Scenes.Player.GetComponent<PlayerControl>().sensitivityMult);
			Assert.Equal(0.4f, SPrefs.GetFloat("SoundVol"));
			Assert.Equal(0.6f, SPrefs.GetFloat("MusicVol"));
			Assert.Equal(1, SPrefs.GetInt("SkipTutorial"));
			Assert.Equal(1, SPrefs.GetInt("PlayedTutorial"));
			Assert.False(Options.optionsMenu.GetComponent<dfSprite>().IsVisible);

			Restart();
			ToMainMenu();
			Assert.Equal(50f, Options.sensSlider.Value);
			Assert.Equal(0.5f, Scenes.Player.GetComponent<PlayerControl>().sensitivityMult);
			Assert.True(Options.skipTutorial.IsChecked);
			Type("press OptionsButton", "seconds 1", "press SkipTutorialBox", "press OptionsExit");
			Assert.False(SPrefs.HasKey("PlayedTutorial"));	// the tutorial plays again
			Assert.Equal(0, SPrefs.GetInt("SkipTutorial"));
		}

		[Fact]
		public void SpinDirectionFollowsItsOwnBox()
		{
			ToMainMenu();
			Type("press OptionsButton", "seconds 1", "press SkipTutorialBox", "press SpinClockwiseBox", "press OptionsExit", "seconds 1");
			ThroughTheSetUpScreens();
			Type("seconds 4");
			Assert.Contains("spin clockwise = false.", Log);
		}

		[Fact]
		public void CreditsScrollByThemselvesUntilTappedAndCloseBackToTheOptions()
		{
			ToMainMenu();
			Type("press OptionsButton", "seconds 1", "press CreditsButton", "seconds 3");
			CreditsMenu credits = Options.credits;
			Assert.True(Options.creditsRootSprite.IsVisible);
			float scrolled = credits.scroll.Value;
			Assert.True(scrolled > 0f);
			Assert.False(credits.exitBtn.IsVisible);
			Type("press CreditsCover", "seconds 1");
			Assert.Equal(scrolled, credits.scroll.Value, 0);	// it stops where tapped
			Assert.True(credits.exitBtn.IsVisible);
			Type("press CreditsExit", "seconds 2");
			Assert.False(Options.creditsRootSprite.IsVisible);
			Assert.True(Options.optionsMenu.GetComponent<dfSprite>().IsVisible);
			Type("press CreditsButton", "seconds 3", "press CreditsCover", "seconds 1");	// a second visit stops on a tap too
			Assert.True(credits.exitBtn.IsVisible);
			Type("press CreditsExit", "seconds 2");
			Assert.False(Options.creditsRootSprite.IsVisible);
		}

		[Fact]
		public void PluggedInPadMovesTheFocusAndPressesButtons()
		{
			Type("joystick Xbox Controller");
			ToMainMenu();
			Type("seconds 2");
			Assert.Contains("Controller Connected", Log);
			Assert.Equal(1, AppOptions.controls);
			Assert.Equal("PlayButton", dfGUIManager.ActiveControl.name);	// the readied main menu gives the pad Play
			Pad("down", "right", "A", "down", "down", "down", "down", "A");	// the options: the tutorial box below the list and sliders
			Assert.True(Options.skipTutorial.IsChecked);
			Pad("B", "A", "right", "right", "right", "A", "B");	// the options close; Play; Continue on the mode screen; B on the knight screen
			Assert.Equal(ActiveMenu.Mode, MenuState.mState);
			Pad("right", "right", "right", "A", "right", "right", "A");	// knight: Female is on the way to Continue
			Pad("left", "right", "right", "A");	// controls: Back and back to the pad's choice
			Pad("right", "right", "right", "right", "right", "right", "A");	// ability: the five locked ones, then Continue
			Assert.Contains("[Analytics] GameplayStarted", Log);
			UnlockManager um = Scenes.Find<UnlockManager>();
			Type("seconds 7");	// the coin doubler's offer may come in (at random): no to it
			if (MenuState.mState == ActiveMenu.CoinDouble)
				Pad("B");
			// the run's quest board: the pad's focus goes to Play
			Assert.Same(um.joystickPlayBtn, dfGUIManager.ActiveControl);
			Pad("up", "right");
			Assert.Same(um.button2, dfGUIManager.ActiveControl);
			Pad("A");
			Assert.Equal(ActiveMenu.QuestSkip, MenuState.mState);	// A pressed the quest's skip button
			Assert.True(um.questSkipPanel.IsVisible);
			Pad("B");	// B closes it
			Assert.False(um.questSkipPanel.IsVisible);
			Assert.Equal(1f, Time.timeScale);

			Type("joystick none", "seconds 1.5");
			Assert.Contains("Controller Disconnected", Log);
			Assert.NotEqual(1, AppOptions.controls);
		}

		[Fact]
		public void BackKeyClosesTheOpenMenuAndQuitsFromTheMainMenu()
		{
			ToMainMenu();
			Type("press OptionsButton", "seconds 1", "press CreditsButton", "seconds 3", "key Escape down", "frames 1", "key Escape up", "seconds 2");
			Assert.False(Options.creditsRootSprite.IsVisible);	// the back key closes the scrolling credits (their exit still hidden)
			Type("slide SoundSlider 30", "key Escape down", "frames 1", "key Escape up", "seconds 1");
			Assert.Contains("PopupClose event in state: Options", Log);
			Assert.Equal(0.3f, SPrefs.GetFloat("SoundVol"));	// the options' exit button was pressed
			Assert.False(Options.optionsMenu.GetComponent<dfSprite>().IsVisible);
			Assert.False(Application.QuitRequested);

			Restart();
			ToMainMenu();
			Type("key Escape down", "frames 1");
			Assert.Contains("Quitting app", Log);
			Assert.True(Application.QuitRequested);
		}
	}
}
