// The stores every job rests on: coins through SPrefs, and GameStorage's "game." keys kept across a restart.
using Host;
using Xunit;

namespace Game.Tests
{
	public class StorageTests : Play
	{
		[Fact]
		public void CoinsAndGameKeysSurviveARestart()
		{
			ToMainMenu();
			PlayerStats stats = Scenes.Find<PlayerStats>();
			stats.AddCoins(250);
			stats.AddCoins(50);
			GameStorage.SetValue("HasPremium", false);
			Restart();
			Assert.Equal(300, SPrefs.GetInt("dk_coins"));
			Assert.False(GameStorage.GetValue("HasPremium", true));
			Assert.Equal(7, GameStorage.GetValue("Missing", 7));
		}
	}
}
