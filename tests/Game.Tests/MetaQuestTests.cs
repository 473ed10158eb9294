// J58-J62: the quest board, completing a quest and its reward, the results after a run, skipping a quest, the daily gift.
using System;
using Heyzap;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class MetaQuestTests : Play
	{
		UnlockManager Unlocks { get { return Scenes.Find<UnlockManager>(); } }

		[Fact]
		public void BoardOffersTheFirstThreeQuestsAndTimeLocksLaterOnes()
		{
			ToMainMenu();
			UnlockManager um = Unlocks;
			Assert.Equal(new[] { 0, 1, 2 }, Array.ConvertAll(um.availableQuests, q => q.questID));
			Assert.All(um.availableQuests, q => Assert.False(q.locked));
			Assert.True(um.localUnlocks[0]);	// Bolt, the starting ability
			Assert.False(um.localUnlocks[1]);
			Assert.NotEqual(string.Empty, GameStorage.GetValue("0", string.Empty));
			Assert.Equal("True", PlayerPrefs.GetString("game.Slot0IsLocked"));
			um.BringInStartUnlocks();	// as the run's start does
			Type("seconds 3");
			Assert.Equal("Reach level 3 of the campaign", um.questText[0].Text);
			Assert.Equal("Slay 20 slimes", um.questText[2].Text);

			// Quests 0-2 done: the next three come in, each locked for an hour from its first showing.
			GameStorage.SetValue("CompletedQuest", 1);
			UnlockManager.SetIntArray("CompletedQuests", 0, 1, 2);
			Restart();
			ToMainMenu();
			um = Unlocks;
			Assert.Equal(new[] { 3, 4, 5 }, Array.ConvertAll(um.availableQuests, q => q.questID));
			Assert.All(um.availableQuests, q => Assert.True(q.locked));
			Assert.True(um.localUnlocks[1]);
			Assert.Equal(3, GameStorage.GetValue("TimerUnlocks", 0));
		}

		[Fact]
		public void CompletedQuestShowsItsBannerAndUnlocksItsReward()
		{
			ToMainMenu();
			QuestCompletionListener qcl = Scenes.Find<QuestCompletionListener>();
			GameEvents events = Scenes.Scripts.GetComponent<GameEvents>();
			qcl.StartListener();
			events.BoughtItem();	// quest 1: buy an item from the old man
			Type("seconds 1.5");
			Assert.Contains("Quest 1 complete", Log);
			Assert.True(qcl.questCompleteBanner.IsVisible);
			Assert.Equal(1, GameStorage.GetValue("QuestsCompleted", 0));
			Assert.Equal(1, GameStorage.GetValue("LastQuest", 0));
			// The reward, the Block ability, is unlocked where the unlock state is read (on the next run's reset, or start).
			Assert.Equal(1, GameStorage.GetValue("BlockUnlock", 0));
		}

		[Fact]
		public void ResultsRevealTheUnlockAndQueueAChestRewardForTheNextRun()
		{
			ToMainMenu();
			QuestCompletionListener qcl = Scenes.Find<QuestCompletionListener>();
			qcl.StartListener();
			Scenes.Scripts.GetComponent<GameEvents>().BoughtItem();	// quest 1: the Block ability
			Scenes.Spawner.GetComponent<EnemySpawner>().levelNumber = 2;	// quest 0: its Bolt is owned, so a chest instead
			Type("seconds 1.5");
			UnlockManager um = Unlocks;
			um.BringInResults();	// as the player's death does
			Type("seconds 14");
			Assert.Equal("0|1", GameStorage.GetValue("CompletedQuests", string.Empty));
			Assert.Equal("reward_1", um.resultsRewardIcons[1].SpriteName);
			Assert.True(SPrefs.GetInt("dk_coins") > 0 || GameStorage.GetValue("RandRewardAvailable1", 0) > 0);
			Assert.True(Scenes.Player.GetComponent<PlayerHealth>().questResultsOver);
		}

		[Fact]
		public void SkippingAQuestForCoinsUnlocksItsRewardAndAVideoOpensATimeLockedOne()
		{
			ToMainMenu();
			SPrefs.SetInt("dk_coins", 150);
			Type("press QuestSkip2", "seconds 0.5", "press QuestSkipBuy", "seconds 4");
			Assert.Equal(50, SPrefs.GetInt("dk_coins"));
			Assert.Equal(1, GameStorage.GetValue("BlockUnlock", 0));
			Assert.Equal(1, GameStorage.GetValue("NewUnlock", 0));
			// The board moves up: quest 2 into the second slot, quest 3 (time-locked) into the third.
			Assert.Equal(new[] { 0, 2, 3 }, Array.ConvertAll(Unlocks.availableQuests, q => q.questID));
			Assert.True(Unlocks.availableQuests[2].locked);
			Type("press QuestSkipExit", "seconds 0.5");
			Assert.Equal(1f, Time.timeScale);

			Type("press QuestSkip3", "seconds 1");	// a video for the locked one
			Assert.False(Unlocks.availableQuests[2].locked);
			Assert.True(DateTime.Parse(GameStorage.GetValue("3", string.Empty)) <= DateTime.Now);
		}

		[Fact]
		public void AQuestVideoClosedEarlyKeepsItLockedAndTheNextRunStillStarts()
		{
			ToMainMenu();
			SPrefs.SetInt("PlayedTutorial", 1);
			SPrefs.SetInt("dk_coins", 150);
			Type("press QuestSkip2", "seconds 0.5", "press QuestSkipBuy", "seconds 4", "press QuestSkipExit", "seconds 0.5");
			HZIncentivizedAd.TestClosesNextVideoEarly = true;	// the player closes the video before its end
			Type("press QuestSkip3", "seconds 3");
			Assert.True(Unlocks.availableQuests[2].locked);
			Type("press AdResultOk", "seconds 1");
			ThroughTheSetUpScreens();
			Type("seconds 6");
			if (MenuState.mState == ActiveMenu.CoinDouble)
				Type("press DoublerNoThanks");	// the coin doubler's offer may come in (at random): no to it
			Type("seconds 4");
			Assert.Contains("Out of calibration loop; Starting Unlocks.", Log);
		}

		[Fact]
		public void SkippingWithTooFewCoinsUnlocksNothing()
		{
			ToMainMenu();
			SPrefs.SetInt("dk_coins", 99);
			Type("press QuestSkip2", "seconds 0.5", "press QuestSkipBuy", "seconds 2");
			Assert.Equal(99, SPrefs.GetInt("dk_coins"));
			Assert.Equal(0, GameStorage.GetValue("BlockUnlock", 0));
			Assert.Equal(0, GameStorage.GetValue("QuestsCompleted", 0));
			Assert.False(Unlocks.questSkipPanel.IsInteractive);	// the store's not-enough-coins offer is in front
		}

		[Fact]
		public void DailyGiftGivesCoinsNextRunAndComesBackWhenItsTimeHasPassed()
		{
			ToMainMenu();
			Type("press Gift", "seconds 1.5");
			GiftTimer gift = Scenes.Find<GiftTimer>();
			Assert.Equal(giftState.clicked, gift.gState);
			Assert.True(GiftTimer.startWithGift);
			gift.ApplyGift();	// as the next run's start does
			Assert.Equal(100, SPrefs.GetInt("dk_coins"));
			Assert.True(DateTime.Parse(GameStorage.GetValue("AwardTime", string.Empty)) > DateTime.Now.AddHours(4));
			Assert.Contains("[AndroidNotifications] notification #1 scheduled", Log);

			Restart();
			ToMainMenu();
			Assert.Equal(giftState.timer, Scenes.Find<GiftTimer>().gState);
			GameStorage.SetValue("AwardTime", DateTime.Now.AddMinutes(-1).ToString());	// a later day
			Restart();
			ToMainMenu();
			Assert.Equal(giftState.available, Scenes.Find<GiftTimer>().gState);
		}
	}
}
