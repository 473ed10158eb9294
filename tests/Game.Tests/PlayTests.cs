// J15-J24, J29: a run with the pad (start, move, sword hits, abilities, getting hit, death, the resurrection potion, pause, the
// safety net), the first-run tutorial and the campaign's ending.
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class PlayTests : Play
	{
		private GameplayManager Gm { get { return Scenes.Find<GameplayManager>(); } }
		private HealthScript Hp { get { return Scenes.Player.GetComponent<HealthScript>(); } }

		/// <summary>A pad is plugged in, the menus end in GameplayManager.StartGame, and a tap dismisses the quest board.</summary>
		private void StartRun(System.Action pickAbility = null)
		{
			Type("joystick Xbox Pad");
			ToMainMenu();
			if (pickAbility != null)
				pickAbility();
			Gm.StartGame();
			Type("seconds 5", "press " + Scenes.Find<UnlockManager>().skipButton1.name);
			for (int i = 0; i < 900 && !GameplayManager.inGame; i++)
				Type("frames 1");
		}

		/// <summary>Runs the game until the log shows the text (at most the given game time).</summary>
		private void WaitFor(string text, float seconds = 30f)
		{
			WaitUntil(() => Log.Contains(text), seconds);
			Assert.Contains(text, Log);
		}

		private void WaitUntil(System.Func<bool> done, float seconds = 30f)
		{
			for (int i = 0; i < seconds * 60 && !done(); i++)
				Type("frames 1");
		}

		private static HealthMod Slime(float x, float y)
		{
			return PoolBoss.SpawnInPool(Scenes.TrainingSlimePrefab.transform, new Vector3(x, y, 0f), Quaternion.identity).GetComponent<HealthMod>();
		}

		/// <summary>Enemies bump into the knight one after another (each a new contact) and go.</summary>
		private void Bumps(int n)
		{
			for (int i = 0; i < n; i++)
			{
				HealthMod slime = Slime(Scenes.Player.transform.position.x, Scenes.Player.transform.position.y);
				Type("seconds 0.3");
				PoolBoss.Despawn(slime.transform);
			}
		}

		[Fact]
		public void StartingARunBringsInTheHudAndTheControlsAndAppliesTheChestReward()
		{
			GameStorage.SetValue("RandRewardAvailable1", 6);	// a resurrection potion won from last run's quest chest
			StartRun();
			Assert.Contains("[Analytics] GameplayStarted", Log);
			Assert.True(Scenes.Player.GetComponent<PlayerControl>().controlsEnabled);
			Assert.True(GameObject.Find("Heart3").GetComponent<dfSprite>().IsVisible);
			Assert.Equal(6, InventoryManager.heldItems[0]);
			Assert.Equal(0, GameStorage.GetValue("RandRewardAvailable1", 0));
			Assert.Equal("Sword(Clone)", GameObject.FindGameObjectWithTag("Weapon").name);
		}

		[Fact]
		public void ThePadStickPushesTheKnightUpToItsTopSpeed()
		{
			StartRun();
			Type("axis Horizontal 1", "seconds 2");
			Rigidbody2D body = Scenes.Player.GetComponent<Rigidbody2D>();
			Assert.True(Scenes.Player.transform.position.x > 3f);
			// Held at maxSpeed (5) before each push: far below the ~44 the same force would reach against the drag alone.
			Assert.InRange(body.velocity.x, 4f, 10f);
		}

		[Fact]
		public void TheOrbitingSwordHurtsKnocksBackAndFlashesAnEnemyRed()
		{
			StartRun();
			HealthMod slime = Slime(1.2f, 0f);
			Vector3 start = slime.transform.position;
			bool red = false;
			for (int i = 0; i < 90 && slime.currentHealth == 3f; i++)
				Type("frames 1");
			for (int i = 0; i < 10; i++)
			{
				Type("frames 1");
				red |= slime.GetComponent<SpriteRenderer>().color.g < 0.95f;
			}
			Assert.Equal(2f, slime.currentHealth);
			Assert.True(red);
			Assert.NotEqual(start, slime.transform.position);
		}

		[Fact]
		public void TheBoltButtonStrikesTheNearestEnemyThenWaitsForItsCooldown()
		{
			StartRun(() => Scenes.Find<AbilityMenu>().OnBoltHit());
			HealthMod slime = Slime(2f, 2f);
			Type("press SpecialBolt", "seconds 0.5", "press SpecialBolt", "seconds 0.5");
			Assert.Equal(2f, slime.currentHealth);
			Assert.Contains("Special not available", Log);
			Type("seconds 3", "press SpecialBolt", "seconds 0.5");
			Assert.Equal(2, Log.Split("[MasterAudio] play Bolt Fire").Length - 1);	// ready again after its 3 s
		}

		[Theory]
		[InlineData(3)]	// Shot: a projectile flies at the nearest enemy
		[InlineData(4)]	// Bomb: bursts after its fuse
		public void TheShotAndTheBombHurtTheEnemy(int ability)
		{
			StartRun(() => { if (ability == 3) Scenes.Find<AbilityMenu>().OnShotHit(); else Scenes.Find<AbilityMenu>().OnBombHit(); });
			HealthMod slime = Slime(2f, 2f);
			Type("key JoystickButton0 down", "frames 1", "key JoystickButton0 up", "seconds 2.5");
			Assert.Equal(2f, slime.currentHealth);
		}

		[Fact]
		public void AnEnemyTouchCostsHalfAHeart()
		{
			StartRun();
			Bumps(1);
			Assert.Equal(5, Hp.hp);
			Assert.Equal("gui_hud_heart_half", GameObject.Find("Heart3").GetComponent<dfSprite>().SpriteName);
		}

		[Fact]
		public void NoDamageWhileBlocking()
		{
			StartRun(() => Scenes.Find<AbilityMenu>().OnBlockHit());
			Type("press SpecialBlock");
			Assert.True(PlayerControl.blockButton);
			Bumps(1);
			Assert.Equal(6, Hp.hp);
		}

		[Fact]
		public void DeclinedContinueEndsTheRunWithTheResultsAndTheScore()
		{
			StartRun();
			GameObject scoreScreen = Scenes.Scripts.GetComponent<ScoreCalculator>().scoreBackground.gameObject;
			Assert.False(scoreScreen.activeSelf);
			Bumps(6);
			Type("seconds 4");
			Assert.True(Scenes.Find<StoreScript>().deathIAP.IsVisible);	// the continue offer
			Assert.Matches(@"\[Moments\] save [1-9]\d* frames as \S+\.gif", Log);	// the run's GIF, saved at death
			Type("press " + Scenes.Find<StoreScript>().IAPExitButton.name, "seconds 3");
			Assert.Contains("Didn't buy a resurrect so dying!", Log);
			Assert.True(Gm.playerDead);
			Assert.True(Scenes.Find<UnlockManager>().resultsRootSprite.IsVisible);
			Assert.Contains("[MasterAudio] start playlist Score Playlist", Log);
			WaitFor("Campaign scoring");							// then the score screen (ScoreCalculator.CalcScores)
			Assert.True(scoreScreen.activeSelf);
			Assert.Equal(1, GameStorage.GetValue("TimesPlayed", 0));
			Type("seconds 1", "press ScoreSkip", "seconds 2", "press TryAgainButton", "seconds 20");
			Assert.False(scoreScreen.activeSelf);	// the next run's start switched it off
		}

		[Fact]
		public void AResurrectionPotionRevivesTheKnight()
		{
			GameStorage.SetValue("RandRewardAvailable1", 6);
			StartRun();
			Bumps(6);
			for (int i = 0; i < 900 && !Log.Contains("Ressurection done"); i++)
				Type("frames 1");
			Assert.Contains("Ressurection done", Log);
			Assert.Equal(6, Hp.hp);
			Assert.Equal(0, InventoryManager.heldItems[0]);
			Assert.False(Gm.playerDead);
			Assert.True(Scenes.Player.GetComponent<PlayerControl>().controlsEnabled);
		}

		[Fact]
		public void TheBackKeyPausesARunWithTheQuestsAndResumesItAndAPadsStartPauses()
		{
			PlayerPrefs.SetInt("PlayedTutorial", 1);
			PlayerPrefs.Save();
			Restart();
			ToMainMenu();
			Type("seconds 3", "press PlayButton", "seconds 2");
			for (int i = 0; i < 4; i++)
				Type("press ContinueButton", "seconds 2");	// mode, knight, touch stick, ability
			Type("seconds 8", "press " + Scenes.Find<UnlockManager>().skipButton1.name);
			WaitUntil(() => GameplayManager.inGame);
			Type("key Escape down", "frames 1", "key Escape up", "frames 1");
			Assert.True(pauseButton.isPaused);
			Assert.Equal(0f, Time.timeScale);
			Assert.True(GameObject.Find("PauseMenuPanel").GetComponent<dfPanel>().IsVisible);
			UnlockManager um = Scenes.Find<UnlockManager>();
			dfSprite quests = um.questStartBackground;
			Type("frames 30");
			Assert.True(quests.IsVisible);		// the quest board comes in over the pause menu
			Type("press PauseQuestsButton", "seconds 1");
			Assert.Equal(um.startIn.EndValue, quests.Position);	// the list comes up, over a cover, with its exit
			Type("press PauseQuestsExit", "seconds 1");
			Assert.Equal(-200f, quests.Position.y);
			Assert.False(um.questsExitButton.IsVisible);
			Type("key Escape down", "frames 1", "key Escape up", "frames 1");
			Assert.False(pauseButton.isPaused);
			Assert.False(quests.IsVisible);
			Assert.False(GameHost.FindAny("PauseMenuPanel").activeSelf);	// ActiveUIControl's pause list, off again
			Assert.Equal(1f, Time.timeScale);
			Assert.True(Scenes.Player.GetComponent<PlayerControl>().controlsEnabled);
			Type("joystick Xbox Pad", "seconds 1.5", "key JoystickButton7 down", "frames 1", "key JoystickButton7 up", "frames 1");
			Assert.True(pauseButton.isPaused);
		}

		[Fact]
		public void APadAloneTakesTheDoublerPauseContinueOfferAndScoreScreenToTryAgain()
		{
			PlayerPrefs.SetInt("PlayedTutorial", 1);
			PlayerPrefs.SetInt("dk_coins", 3000);	// one continue
			PlayerPrefs.Save();
			Restart();
			Type("joystick Xbox Pad");
			ToMainMenu();
			Type("seconds 2");
			Scenes.Find<CoinDoublerScript>().randChance = 1f;	// the doubler's offer comes
			Pad("A", "right", "right", "right", "A", "right", "right", "A", "right", "right", "A");	// Play; Continue on three set-up screens
			Pad("right", "right", "right", "right", "right", "right", "A");	// the ability screen: past the five locked ones
			WaitUntil(() => MenuState.mState == ActiveMenu.CoinDouble);
			Type("seconds 1");
			Pad("down", "up", "A", "A");	// the doubler's video, then the quest board's Play
			Assert.True(CoinDoublerScript.engaged);
			WaitUntil(() => GameplayManager.inGame);
			Type("seconds 1", "key JoystickButton7 down", "frames 1", "key JoystickButton7 up", "seconds 1");	// Start pauses
			Pad("down");
			Assert.Same(Scenes.Find<pauseButton>().questsBtn, dfGUIManager.ActiveControl);
			Pad("up", "A");
			Assert.False(pauseButton.isPaused);
			// Two deaths: the stick and A pay for the first continue; the second costs more than is left: the not-enough panel
			// takes the focus, its Back closes it, and No ends the run.
			System.Func<string, int> count = text => Log.Split(text).Length - 1;
			Bumps(6);
			WaitUntil(() => count("menu state to: DeathIAP") == 1);
			Pad("down", "up", "A");
			WaitFor("Ressurection done");
			Bumps(6);
			WaitUntil(() => count("menu state to: DeathIAP") == 2);
			Pad("A");
			Assert.Equal("ContinueGetCoins", dfGUIManager.ActiveControl.name);
			Pad("right", "A", "down", "A");	// its Back; No
			WaitFor("Campaign scoring");
			ScoreCalculator score = Scenes.Scripts.GetComponent<ScoreCalculator>();
			Pad("A");	// skips the tally
			Assert.Same(score.joystickBtnEnd, dfGUIManager.ActiveControl);
			Scenes.Find<CoinDoublerScript>().randChance = 0f;	// no doubler's offer to switch the knight's controls off
			Pad("A");	// Try Again
			WaitUntil(() => MenuState.mState == ActiveMenu.QuestsPresent);
			Type("seconds 1");
			Pad("A");	// the new run's quest board: Play
			Assert.Equal(2, count("Setting in game to true"));
			Assert.DoesNotContain("(in InControlInputAdapter", Log);
		}

		[Fact]
		public void TheSafetyNetCountsStraysAsKilledAndPutsTheKnightBack()
		{
			StartRun();
			EnemySpawner spawner = Scenes.Spawner.GetComponent<EnemySpawner>();
			int left = spawner.enemyNumbers;
			HealthMod stray = Slime(18f, 0f);
			Scenes.Player.transform.position = new Vector3(-18f, 2f, 0f);
			Type("frames 3");
			Assert.False(stray.gameObject.activeSelf);
			Assert.Equal(left - 1, spawner.enemyNumbers);
			Assert.Equal(Vector3.zero, Scenes.Player.transform.position);
		}

		[Fact]
		public void AContinueBringsAKnightWhoDiedOffTheArenaBackOntoIt()
		{
			PlayerPrefs.SetInt("dk_coins", 5000);
			StartRun();
			Scenes.Player.transform.position = new Vector3(9f, 0f, 0f);	// past the arena's right edge (5.5)
			Bumps(6);
			Type("seconds 4");
			StoreScript shop = Scenes.Find<StoreScript>();
			Assert.Equal("3000", shop.deathCostLabel.Text);
			Assert.False(shop.IAPVidButton.IsVisible);	// the free video is for premium players
			Type("press " + shop.IAPCostButton.name);
			WaitFor("Ressurection done");
			Assert.Equal(2000, PlayerPrefs.GetInt("dk_coins"));
			Assert.Equal(5f, Scenes.Player.transform.position.x, 2);
			Assert.Equal(6, Hp.hp);
		}

		[Fact]
		public void FirstPlayRunsTheTutorialAndItsExitMarksItPlayed()
		{
			ToMainMenu();
			Type("seconds 3", "press PlayButton");	// the first time
			WaitFor("Bringing in control graphic");
			Type("touch 200 500", "axis Horizontal 1", "seconds 0.8", "axis Horizontal 0", "touch 200 500 up");	// the touch stick walks the sword into the slime
			WaitFor("Playing d10");
			WaitUntil(() => Scenes.Player.GetComponent<PlayerControl>().controlsEnabled);
			Type("press SpecialBolt");		// the bolt on the second slime
			WaitFor("Playing d13");
			Type("seconds 15");
			Assert.Equal(3, InventoryManager.heldItems[0]);	// the old man's spin potion, still to drink
			Assert.DoesNotContain("TutorialUsedItem", Log);
			Type("press ItemSlot1");
			WaitFor("TutorialFreePlay", 60f);
			Assert.DoesNotContain("Nothing active named", Log);
			Assert.Equal(1, PlayerPrefs.GetInt("PlayedTutorial"));
			Type("press TutorialExitButton", "seconds 1");
			Assert.Contains("[Firebase] event tutorial_complete", Log);
			Assert.Equal(1, PlayerPrefs.GetInt("SkipTutorial"));
			Assert.False(Tutorial.inTutorial);
		}

		[Fact]
		public void TheLastOldMansWordsWinTheGame()
		{
			StartRun();
			// The final level (EnemySpawner sets finalLevel from its level data) sends the trap store's Old Man: his last words.
			Scenes.Spawner.GetComponent<EnemySpawner>().finalLevel = true;
			PoolBoss.SpawnInPool(Scenes.Pickups.TrapStore, new Vector3(6f, 3f, 0f), Quaternion.identity);
			WaitFor("GameWon Cheevo");
			Assert.Contains("[Social] ReportProgress REPORT_ID_COMPLETIONIST 100%", Log);
			WaitFor("HUD outro");
			Assert.True(Scenes.Player.GetComponent<Animator>().IsTriggerSet("End"));		// the knight's ending animation
			Assert.False(Scenes.Player.GetComponent<PlayerControl>().controlsEnabled);
		}
	}
}
