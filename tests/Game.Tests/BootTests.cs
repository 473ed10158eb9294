// J01: the boot splash shows its logo, plays the jingle and loads the game scene.
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class BootTests : Play
	{
		[Fact]
		public void SplashLoadsTheGameScene()
		{
			Type("seconds 4");
			Assert.Contains("[Engine] LoadSceneAsync(1)", Log);
			Assert.Contains("[Engine] loading scene 1", Log);
			Assert.Contains("Done with logo coro", Log);
			Assert.Equal(1, Application.loadedLevel);
		}
	}
}
