// J45-J49: coins, hearts, trophies and potions picked up by walking onto them, and the held items used from the HUD slots.
using System.Globalization;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>A run going, as GameStartCo leaves it, and the player's moves around the arena.</summary>
	public abstract class PickupsPlay : Play
	{
		protected HealthScript hp;

		protected void InRun()
		{
			ToMainMenu();
			Type("seconds 3");	// the main menu's buttons in, which switch the controls off until a run
			Scenes.Player.GetComponent<PlayerControl>().EnableControls();
			GameplayManager.inGame = true;
			hp = Scenes.Player.GetComponent<HealthScript>();
		}

		protected void Wait(float seconds)
		{
			Type("seconds " + seconds.ToString(CultureInfo.InvariantCulture));
		}

		protected void MovePlayer(Vector3 to)
		{
			Scenes.Player.transform.position = to;
			Scenes.Player.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
		}

		/// <summary>Drops a pickup beside the player (as SpawnCop does) and lets it become collectable and be walked into.</summary>
		protected Transform DropAtPlayer(Transform prefab, float seconds = 1f)
		{
			Transform item = PoolBoss.SpawnInPool(prefab, Scenes.Player.transform.position + new Vector3(0.3f, 0f, 0f), Quaternion.identity);
			Wait(seconds);
			return item;
		}
	}

	public class PickupsTests : PickupsPlay
	{
		[Fact]
		public void CoinIsCollectedIntoTheSavedCoins()
		{
			InRun();
			int before = SPrefs.GetInt("dk_coins");
			Transform coin = DropAtPlayer(Scenes.Pickups.Coin);
			int value = coin.GetComponentInChildren<CoinPickup>(true).value;
			Assert.Contains(value, new[] { 10, 20, 30, 50, 100 });
			Assert.Equal(before + value, SPrefs.GetInt("dk_coins"));
			Assert.False(coin.gameObject.activeSelf);
			Assert.Equal((before + value).ToString(), Scenes.Find<CurrencyDisplay>().display.Text);
		}

		[Fact]
		public void CoinDoublerDoublesTheCoinsButThePopupShowsTheCoinWithItsBadge()
		{
			InRun();
			CoinDoublerScript.engaged = true;
			Transform coin = DropAtPlayer(Scenes.Pickups.Coin);
			int value = coin.GetComponentInChildren<CoinPickup>(true).value;
			Assert.Equal(value, SPrefs.GetInt("dk_coins"));
			Transform popup = GameObject.Find(Scenes.Find<NotifierLabel>().notifierGold.name + "(Clone)").transform;
			int shown = value / 2;
			dfLabel amount = popup.Find(shown >= 100 ? "LargeLabel" : shown >= 30 ? "MedLabel" : "SmallLabel").GetComponent<dfLabel>();
			Assert.Equal("+" + shown, amount.Text);
			Assert.True(amount.transform.Find("x2").GetComponent<dfLabel>().IsVisible);
		}

		[Fact]
		public void HeartHealsUpToMaxAndFourBigHeartsAddAHeartUpToSix()
		{
			InRun();
			PlayerHealth ph = Scenes.Player.GetComponent<PlayerHealth>();
			hp.hp = 5;
			DropAtPlayer(Scenes.Pickups.Heart);
			DropAtPlayer(Scenes.Pickups.Heart);
			Assert.Equal(6, hp.hp);
			for (int i = 0; i < 4; i++)
				DropAtPlayer(Scenes.Pickups.BigHeart, 1.5f);
			Assert.Equal(4, ph.enabledHearts.Length);
			Assert.Equal(8, hp.maxHP);
			Assert.Equal(8, hp.hp);
			Assert.Equal(Scenes.Find<ScoreCalculator>().heartGainScore, ScoreCalculator.scoreHolder);
			ph.HealthAdd();
			ph.HealthAdd();
			hp.hp = 9;
			DropAtPlayer(Scenes.Pickups.BigHeart, 1.5f);
			Assert.Equal(6, ph.enabledHearts.Length);
			Assert.Equal(11, hp.hp);
		}

		[Fact]
		public void TrophyScoresAndPopsUp()
		{
			InRun();
			Transform trophy = DropAtPlayer(Scenes.Pickups.Trophy);
			Assert.False(trophy.gameObject.activeSelf);
			int points = Scenes.Find<ScoreCalculator>().trophyScore;
			Assert.Equal(points, ScoreCalculator.scoreHolder);
			Assert.Equal(points.ToString(), Scenes.Find<NotifierLabel>().labelSmall.Text);
		}

		[Fact]
		public void PotionGoesIntoTheFirstFreeSlot()
		{
			InRun();
			Transform potion = DropAtPlayer(Scenes.Pickups.ReachPotion);
			Assert.False(potion.gameObject.activeSelf);
			Assert.Equal(2, InventoryManager.heldItems[0]);
			Assert.Equal("gui_potions_40x44_0008", Scenes.Find<InventoryManager>().inventoryItem1.SpriteName);
		}

		[Fact]
		public void ThirdPotionStaysOnTheGroundWhileBothSlotsAreFull()
		{
			InRun();
			DropAtPlayer(Scenes.Pickups.SpinPotion);
			DropAtPlayer(Scenes.Pickups.InvulnPotion);
			Transform third = DropAtPlayer(Scenes.Pickups.MayhemPotion);
			Assert.Equal(new[] { 3, 4 }, InventoryManager.heldItems);
			Assert.True(third.gameObject.activeSelf);
		}

		[Fact]
		public void AfterTryAgainTheEmptiedSlotsTakePotionsAndAPotionThatBlinkedOutComesBackSeen()
		{
			InRun();
			DropAtPlayer(Scenes.Pickups.SpinPotion);
			DropAtPlayer(Scenes.Pickups.InvulnPotion);
			Transform third = DropAtPlayer(Scenes.Pickups.MayhemPotion, 8f);
			Assert.False(third.gameObject.activeSelf);	// left on the ground, it blinked out
			Scenes.Find<ScoreCalculator>().CalcScores();
			Type("seconds 1", "press ScoreSkip", "seconds 2", "press TryAgainButton", "seconds 5");
			Assert.Equal(new[] { 0, 0 }, InventoryManager.heldItems);
			Transform again = DropAtPlayer(Scenes.Pickups.MayhemPotion, 0.1f);
			Assert.Same(third, again);
			Assert.Equal(1f, again.GetComponent<Renderer>().material.color.a);
			Wait(1f);
			Assert.Equal(1, InventoryManager.heldItems[0]);
		}

		[Fact]
		public void HealthPotionUsedFromTheSecondSlotHealsAndScores()
		{
			InRun();
			DropAtPlayer(Scenes.Pickups.ReachPotion);
			DropAtPlayer(Scenes.Pickups.HealthPotion);
			hp.hp = 1;
			Type("press ItemSlot2");
			Assert.Equal(5, hp.hp);
			Assert.Equal(new[] { 2, 0 }, InventoryManager.heldItems);
			Assert.Equal("transparent", Scenes.Find<InventoryManager>().inventoryItem2.SpriteName);
			Assert.Equal(Scenes.Find<ScoreCalculator>().itemUsedScore, ScoreCalculator.scoreHolder);
		}

		[Fact]
		public void MayhemBlocksTheOtherSlotAndResurrectionStaysUntilDeath()
		{
			InRun();
			DropAtPlayer(Scenes.Pickups.MayhemPotion);
			DropAtPlayer(Scenes.Pickups.ResPotion);
			const string slot1 = "press ItemSlot1", slot2 = "press ItemSlot2";
			Type(slot1, "frames 5");
			Assert.True(MayhemTest.inMayhem);
			Type(slot2);
			Assert.Equal(6, InventoryManager.heldItems[1]);
			for (int i = 0; i < 30 && MayhemTest.inMayhem; i++)
				Wait(0.5f);
			Assert.False(MayhemTest.inMayhem);
			Type(slot2, "frames 5");
			Assert.Equal(6, InventoryManager.heldItems[1]);
			Assert.Equal(Scenes.Find<ScoreCalculator>().itemUsedScore, ScoreCalculator.scoreHolder);
		}
	}
}
