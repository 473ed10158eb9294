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
		}

		[Fact]
		public void PluggedInPadMovesTheFocusAndPressesButtons()
		{
			ToMainMenu();
			int touchControls = AppOptions.controls;
			Type("joystick Xbox Controller", "seconds 1.5");
			Assert.Contains("Controller Connected", Log);
			Assert.Equal(1, AppOptions.controls);
			UnlockManager um = Scenes.Find<UnlockManager>();
			um.BringInStartUnlocks();	// the run's quest board: the pad's focus goes to Play
			Type("seconds 1");
			Assert.Same(um.joystickPlayBtn, dfGUIManager.ActiveControl);
			Type("axis Vertical 1", "frames 1", "axis Vertical 0", "seconds 0.2");
			Assert.Same(um.button1, dfGUIManager.ActiveControl);
			Type("axis Horizontal 1", "frames 1", "axis Horizontal 0", "seconds 0.2");
			Assert.Same(um.button2, dfGUIManager.ActiveControl);
			Type("key JoystickButton0 down", "frames 1", "key JoystickButton0 up", "frames 1");
			Assert.Equal(ActiveMenu.QuestSkip, MenuState.mState);	// A pressed the quest's skip button
			Assert.True(um.questSkipPanel.IsVisible);
			Type("key JoystickButton1 down", "frames 1", "key JoystickButton1 up", "seconds 1");	// B closes it
			Assert.False(um.questSkipPanel.IsVisible);
			Assert.Equal(1f, Time.timeScale);

			Type("joystick none", "seconds 1.5");
			Assert.Contains("Controller Disconnected", Log);
			Assert.Equal(touchControls, AppOptions.controls);
		}

		[Fact]
		public void BackKeyClosesTheOpenMenuAndQuitsFromTheMainMenu()
		{
			ToMainMenu();
			Type("press OptionsButton", "seconds 1", "slide SoundSlider 30", "key Escape down", "frames 1", "key Escape up", "seconds 1");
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
