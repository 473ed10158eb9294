// J63-J69: score and combos in a run, the score screen and high score, try again / main menu, the rating prompt,
// achievements, leaderboards and social links, GIF and video capture.
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class MetaScoreTests : Play
	{
		ScoreCalculator Score { get { return Scenes.Scripts.GetComponent<ScoreCalculator>(); } }
		GameEvents Events { get { return Scenes.Scripts.GetComponent<GameEvents>(); } }

		[Fact]
		public void KillsScoreAndABossKillStartsACombo()
		{
			ToMainMenu();
			Vector3 at = Vector3.zero;
			Events.MonsterKill(1);
			Events.MonsterScorePop(1, at);
			Assert.Equal(100, ScoreCalculator.scoreHolder);
			Events.BossKilled(1, at);
			Type("seconds 1");	// within the combo's time
			Events.MonsterScorePop(2, at);	// in the combo: 100 + 10 %
			Type("frames 2");
			Events.MonsterScorePop(2, at);	// 100 + 20 %
			Type("frames 2");
			Assert.Equal(100 + 1000 + 110 + 120, ScoreCalculator.scoreHolder);
			Assert.Equal("1330", Score.scoreLabel.Text);
			NotifierLabel popup = Scenes.Find<NotifierLabel>();
			Assert.True(popup.labelMetal.IsVisible);	// the popup grows with the chain
			Assert.Equal("1300", popup.labelMetal.Text);	// the popup adds the deeds' base points
			Type("seconds 3");
			Events.MonsterScorePop(1, at);	// the combo is over
			Assert.Equal(1430, ScoreCalculator.scoreHolder);
		}

		[Fact]
		public void ScoreScreenTalliesTheRunAndKeepsTheHighScore()
		{
			ToMainMenu();
			for (int i = 0; i < 3; i++)
				Events.MonsterKill(1);
			Events.BossKilled(1, Vector3.zero);
			Score.CalcScores();	// after the quest results, as the player's death does
			Type("seconds 1", "press ScoreSkip", "seconds 2");
			Assert.Equal("1300", Score.finalScoreLabel.Text);
			Assert.Equal(1300, GameStorage.GetValue("HighScore", 0));
			Assert.Equal(1, GameStorage.GetValue("TimesPlayed", 0));
			Assert.Contains("[Social] ReportScore 1300 to LEADERBOARD_ID_CAMPAIGN", Log);
			Assert.True(Score.newRecordLabel.IsVisible);
			Assert.True(Score.fwdBtn.IsVisible && Score.backBtn.IsVisible);
		}

		[Theory]
		[InlineData("0")]	// before the screen has come in
		[InlineData("9")]	// after its last row has dropped
		public void ScoreScreenSkippedAtOnceOrLateShowsTheTotalOnce(string after)
		{
			ToMainMenu();
			for (int i = 0; i < 3; i++)
				Events.MonsterKill(1);
			Events.BossKilled(1, Vector3.zero);
			Score.CalcScores();
			Type("seconds " + after, "press ScoreSkip", "seconds 2");
			Assert.True(Score.scoreBackground.IsVisible);
			Assert.Equal("1300", Score.finalScoreLabel.Text);
			Assert.Equal(1300, GameStorage.GetValue("HighScore", 0));
		}

		[Fact]
		public void TryAgainResetsAndStartsARunAndMainMenuGoesBackToTheMenu()
		{
			ToMainMenu();
			Events.MonsterScorePop(1, Vector3.zero);
			Score.CalcScores();
			Type("seconds 1", "press ScoreSkip", "seconds 2", "press MainMenuButton", "seconds 5");
			Assert.Contains("Calling reset game event", Log);
			Assert.Equal(0, ScoreCalculator.scoreHolder);
			Assert.Contains("Restarting mainmenu on object: MainMenu", Log);
			Assert.False(GameplayManager.inGame);

			Score.CalcScores();
			Type("seconds 1", "press ScoreSkip", "seconds 2", "press TryAgainButton", "seconds 5");
			Assert.Contains("Calling game reset", Log);
			Assert.Contains("Starting game", Log);
		}

		[Fact]
		public void FourthRunAsksForARatingAndLaterAsksLessOften()
		{
			GameStorage.SetValue("TimesPlayed", 3);
			ToMainMenu();
			Type("press RateLater");	// the panel is not up: nothing happens
			Assert.Equal(0, GameStorage.GetValue("RatingAskRate", 0));
			Score.CalcScores();
			Type("seconds 1", "press ScoreSkip", "seconds 2");
			RatingsPanel rating = Scenes.Find<RatingsPanel>();
			Assert.True(rating.ratingsRoot.IsVisible);
			Assert.False(Score.fwdBtn.IsVisible);	// the score screen waits for an answer
			Assert.Equal(4, GameStorage.GetValue("LastRatingAsk", 0));
			Type("press RateLater", "seconds 1");
			Assert.Equal(5, GameStorage.GetValue("RatingAskRate", 0));
			Assert.False(rating.ratingsRoot.IsVisible);
			Assert.True(Score.fwdBtn.IsVisible);
			Type("key escape down", "frames 1", "key escape up", "seconds 5");	// the back key then leaves the score screen
			Assert.Contains("Restarting mainmenu on object: MainMenu", Log);
		}

		[Fact]
		public void DeedsReportTheirAchievements()
		{
			ToMainMenu();
			for (int i = 0; i < 10; i++)
				Events.MonsterKill(1);
			Type("frames 2");
			Events.TrapKilled(1, Vector3.zero);
			Events.PlayerResurrected();
			Events.GameEndReached();
			Scenes.Find<AchievementManager>().EndlessCheevos(9);
			Score.ChangeScore(1000000);
			foreach (string id in new[] { "COMBO_KILLER", "COMBO_MANIAC", "ENTRAPMENT", "RESURRECTION", "COMPLETIONIST", "DIZZY_KNIGHT", "ENDLESS", "HUNDREDTHOUSANDAIRE" })
				Assert.Contains("[Social] ReportProgress REPORT_ID_" + id + " 100%", Log);
		}

		[Fact]
		public void MenuAndScoreScreenReachTheSocialServices()
		{
			ToMainMenu();
			Type("press LeaderboardsButton", "press FacebookButton", "press TwitterButton", "press GoogleQuestsButton", "frames 2");
			Assert.Contains("[Social] ShowLeaderboardUI", Log);
			Assert.Contains("[Application] OpenURL https://www.facebook.com/ExampleGamePage/", Log);
			Assert.Contains("[Application] OpenURL https://twitter.com/ExampleGamePage", Log);
			Assert.Contains("clicked:ViewQuests", Log);
			Score.CalcScores();
			Type("seconds 1", "press ScoreSkip", "seconds 2", "press ShareFacebook", "press ShareTwitter");
			Assert.Contains("[SocialSharing]", Log);
		}

		[Fact]
		public void GifRecordingFollowsTheOptionAndVideoCaptureReportsUnavailable()
		{
			ToMainMenu();
			Type("press OptionsButton", "seconds 1", "press RecordGifsBox");
			Assert.Equal(0, SPrefs.GetInt("RecordGifs"));
			Assert.False(AppOptions.gifSharingStat);
			Type("press RecordGifsBox");
			Assert.Equal(1, SPrefs.GetInt("RecordGifs"));
			Assert.True(AppOptions.gifSharingStat);
			// Video: this device has no capture capabilities, so the pause menu's record button says so.
			ReplayKitManager replay = Scenes.Find<ReplayKitManager>();
			Type("press RecordVideo", "frames 2");
			Assert.Contains("Capabilities are not there for recording", Log);
			Assert.True(replay.unavailableMenu.IsVisible);
			Type("press VideoUnavailableExit", "seconds 1");
			Assert.False(replay.unavailableMenu.IsVisible);
		}
	}
}
