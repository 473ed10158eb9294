// J50-J57: the Old Man's shop, the continue offer, the gold store (billing answers unpaid; receipts are refused), restore
// purchases, the coin-doubler offer, the rewarded video and the interstitial at game over.
using System.Collections.Generic;
using Heyzap;
using Host;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests
{
	public class StoresTests : Play
	{
		private static StoreScript Shop { get { return Scenes.Find<StoreScript>(); } }
		private static int Coins { get { return SPrefs.GetInt("dk_coins"); } }

		private void InShop(int coins)
		{
			ToMainMenu();
			SPrefs.SetInt("dk_coins", coins);
			Shop.StoreEnable();	// what the Old Man's storeTrigger calls when the player walks into him
			Type("seconds 1");
		}

		// The player loses his last heart; the continue offer comes in after the death slow-motion.
		private void Die()
		{
			HealthScript health = Scenes.Player.GetComponent<HealthScript>();
			health.Damage(health.hp);
			Type("seconds 5");
		}

		[Fact]
		public void OldManOpensTheShopAndTheNextWaveFollowsItsExit()
		{
			ToMainMenu();
			EnemySpawner spawner = Scenes.Find<EnemySpawner>();
			SpawnLevel store = ScriptableObject.CreateInstance<SpawnLevel>();
			store.storeSpawn = store.firstStore = store.requireKillAll = true;
			store.totalWaveTimeSecs = 2;
			store.enemyList = new List<GameObject> { Scenes.StoreGuy };
			store.enemyDelayTimes = new List<float> { 0.5f };
			spawner.levelObjs = new List<SpawnLevel> { store, ScriptableObject.CreateInstance<SpawnLevel>() };
			spawner.firstStoreSpawn.position = new Vector3(6f, 0f, 0f);
			spawner.firstStoreTarg.position = new Vector3(3f, 0f, 0f);
			Scenes.Player.transform.position = new Vector3(-3f, 0f, 0f);
			spawner.StartSpawnLevel();
			Type("seconds 4");
			GameObject oldMan = GameObject.Find("OldManStore(Clone)");
			Assert.False(StoreScript.storeActive);
			Assert.Equal(0, spawner.levelNumber);

			Scenes.Player.transform.position = oldMan.transform.position;
			Type("seconds 1");
			Assert.True(StoreScript.storeActive);
			Assert.Equal(0f, Time.timeScale);
			Assert.True(Shop.storeMainSprite.IsVisible);
			Assert.True(Shop.storeMainSprite.gameObject.activeSelf);	// the shop's screen is switched on ...

			Type("press ShopExit", "seconds 2");
			Assert.False(StoreScript.storeActive);
			Assert.False(Shop.storeMainSprite.gameObject.activeSelf);	// ... and off again
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal(1, spawner.levelNumber);
		}

		[Fact]
		public void ShopSellsPotionsAndWeaponsForCoinsAndTheNextVisitAnotherWeapon()
		{
			for (int i = 7; i < 13; i++)
				GameStorage.SetValue("Reward" + i, 1);	// the weapons' quests are done
			InShop(6000);
			Type("press ShopBuy1", "seconds 3", "press ShopBuy3", "seconds 3", "press ShopExit", "seconds 1");
			WeaponStats weapon = GameObject.FindGameObjectWithTag("Weapon").GetComponent<WeaponStats>();
			Assert.NotEqual("Sword", weapon.name);
			Assert.Contains((int)PickupType.Health, InventoryManager.heldItems);
			Assert.Equal(6000 - 250 - weapon.costInCoins, Coins);
			Assert.Contains("[Analytics] BoughtItem Name=HealthPotion", Log);

			Shop.StoreEnable();	// the next visit: the next store level's Old Man is walked into
			Type("seconds 1", "press ShopBuy1", "seconds 3", "press ShopBuy3", "seconds 3", "press ShopExit", "seconds 1");
			WeaponStats second = GameObject.FindGameObjectWithTag("Weapon").GetComponent<WeaponStats>();
			Assert.NotEqual(weapon.name, second.name);
			Assert.Equal(6000 - 500 - weapon.costInCoins - second.costInCoins, Coins);	// and a potion again
		}

		[Fact]
		public void TooFewCoinsOrAFullBagHoldTheSale()
		{
			InShop(100);
			Type("press ShopBuy1", "seconds 1");
			Assert.True(Shop.notEnoughGold.IsVisible);
			Assert.Equal(100, Coins);
			Assert.DoesNotContain((int)PickupType.Health, InventoryManager.heldItems);
			Type("press ShopNotEnoughGetCoins", "seconds 1");
			Assert.True(Scenes.Find<GoldStoreScript>().storeMainSprite.IsVisible);
			Type("press GoldStoreExit", "press ShopNotEnoughBack", "seconds 1");
			Assert.False(Shop.notEnoughGold.IsVisible);

			InventoryManager bag = Scenes.Find<InventoryManager>();
			bag.AddItem(1);
			bag.AddItem(3);
			SPrefs.SetInt("dk_coins", 1000);
			Type("seconds 1", "press ShopBuy1", "seconds 1");
			Assert.True(Shop.fullInventoryMain.IsVisible);
			Assert.Equal(750, Coins);
			Type("press ShopReplaceItem2", "seconds 1");
			Assert.Equal(new[] { 1, (int)PickupType.Health }, InventoryManager.heldItems);
		}

		[Fact]
		public void ContinueVideoOnlyFirstWithPremiumThenCostGrows()
		{
			ToMainMenu();
			DKUnityIAP.hasPremium = true;	// bought earlier: what premium unlocks
			SPrefs.SetInt("dk_coins", 3100);
			Die();
			Assert.True(Shop.IAPVidButton.IsVisible);
			Assert.False(Shop.IAPCostButton.IsVisible);
			Type("press ContinueVideo", "seconds 6");
			Assert.False(Scenes.Player.GetComponent<HealthScript>().dead);
			Assert.Equal(3100, Coins);

			Die();
			Assert.False(Shop.IAPVidButton.IsVisible);
			Assert.Equal("3250", Shop.deathCostLabel.Text);
			Type("press ContinueBuy", "seconds 1");
			Assert.True(Shop.IAPnotEnoughGold.IsVisible);
			Assert.Equal(3100, Coins);
			Type("press ContinueNotEnoughBack", "seconds 1", "press ContinueNo", "seconds 4");
			Assert.Contains("Didn't buy a resurrect so dying!", Log);
		}

		[Fact]
		public void GoldStorePurchaseEndsUnpaidAndGrantsNothing()
		{
			ToMainMenu();
			Type("press GoldStoreButton", "seconds 1", "press GoldBuyPremium", "seconds 1");
			GoldStoreScript gold = Scenes.Find<GoldStoreScript>();
			Assert.Contains("[UnityIAP] purchase of premiumunlock failed, payment declined", Log);
			Assert.True(gold.errorLabel.IsVisible);
			Assert.False(DKUnityIAP.hasPremium);
			Assert.False(GameStorage.GetValue("HasPremium", false));
			Type("press GoldPurchaseOk", "seconds 1", "press GoldStoreExit", "seconds 1");
			Assert.False(gold.thankYou.IsVisible);
			Assert.False(gold.storeMainSprite.IsVisible);
		}

		[Fact]
		public void APadGoesOverTheStoresGoodsBuysAndLeaves()
		{
			Type("joystick Xbox Pad");
			ToMainMenu();
			Type("seconds 2");
			GoldStoreScript gold = Scenes.Find<GoldStoreScript>();
			Pad("down", "A", "down");	// the main menu's store button, then down the goods
			Assert.Same(gold.joystickBtn2, dfGUIManager.ActiveControl);
			Pad("A");
			Assert.Contains("[UnityIAP] purchase of coindoubler failed, payment declined", Log);
			Pad("A", "B");	// OK on the purchase panel; B leaves
			Assert.False(gold.storeMainSprite.IsVisible);
			Assert.Equal(ActiveMenu.MainMenu, MenuState.mState);

			SPrefs.SetInt("dk_coins", 1000);
			Shop.StoreEnable();	// the Old Man's shop: the heart potion in the first row
			Type("seconds 1");
			Pad("down", "down", "down", "down");
			Assert.Same(Shop.joystickBtn4, dfGUIManager.ActiveControl);	// at full health there is no fifth good (the heart)
			Pad("up", "up", "up", "A");
			Assert.Contains((int)PickupType.Health, InventoryManager.heldItems);
			Assert.Equal(750, Coins);
			Type("seconds 2");	// the bought potion's banner
			Pad("B");
			Assert.False(StoreScript.storeActive);
			Assert.DoesNotContain("(in InControlInputAdapter", Log);
		}

		[Fact]
		public void APaidPurchaseIsRefusedWithoutAValidReceipt()
		{
			ToMainMenu();
			Type("press GoldStoreButton", "seconds 1");
			UnityPurchasing.TestPaysNextPurchase = true;
			Type("press GoldBuyPremium", "seconds 1", "press GoldPurchaseOk", "seconds 1");
			Assert.Contains("refused, no store keys", Log);
			Assert.Equal(3, DKUnityIAP.purchaseState);
			Assert.False(DKUnityIAP.hasPremium);
			Assert.False(SPrefs.HasKey("Monetized"));
		}

		[Fact]
		public void RestorePurchasesOnAppleFindsNothingToRestore()
		{
			Application.platform = RuntimePlatform.IPhonePlayer;	// restore is Apple's
			try
			{
				ToMainMenu();
				Type("press OptionsButton", "seconds 1", "press RestorePurchasesButton", "seconds 2");
			}
			finally
			{
				Application.platform = RuntimePlatform.LinuxPlayer;
			}
			Assert.Contains("[UnityIAP] restoring transactions", Log);
			Assert.Contains("result of restore transactions: True", Log);
			Assert.False(DKUnityIAP.hasPremium);
			Assert.Equal(0, GameStorage.GetValue("TeleUnlock", 0));
		}

		[Fact]
		public void RestoreElsewhereAsksNoStoreAndReappliesOwnedPremium()
		{
			ToMainMenu();
			DKUnityIAP.hasPremium = true;	// bought earlier: what premium unlocks
			Type("press OptionsButton", "seconds 1", "press RestorePurchasesButton", "seconds 8");
			Assert.DoesNotContain("[UnityIAP] restoring transactions", Log);
			Assert.Contains("result of restore transactions: True", Log);
			Assert.Equal(1, GameStorage.GetValue("TeleUnlock", 0));
		}

		[Fact]
		public void DoublerVideoDoublesCoinsForOneRun()
		{
			ToMainMenu();
			CoinDoublerScript doubler = Scenes.Find<CoinDoublerScript>();
			doubler.OfferIn();	// GameStartCo brings the offer in when OfferSingleDoubler says so
			Type("seconds 1", "press DoublerWatchVideo", "seconds 1");
			Assert.True(CoinDoublerScript.engaged);
			Assert.True(CoinDoublerScript.temporary);	// a game reset takes it off again
			Assert.False(doubler.offerVisible);
			Assert.False(DKUnityIAP.hasCoinDoubler);
			Assert.False(GameStorage.GetValue("HasCoinDoubler", false));
		}

		[Fact]
		public void RewardedVideoGivesAThousandCoins()
		{
			InShop(0);
			Type("press ShopWatchVideo", "seconds 2");
			AdManager ads = Scenes.Find<AdManager>();
			Assert.Equal(1000, Coins);
			Assert.True(ads.resultPanel.IsVisible);
			Assert.Contains("[Heyzap] incentivized ad: hide", Log);
			Type("press AdResultOk", "seconds 1");
			Assert.False(ads.showingAd);
		}

		[Fact]
		public void RewardedVideoClosedEarlyGivesNothingAndTheReviveVideoMayBeWatchedAgain()
		{
			InShop(0);
			HZIncentivizedAd.TestClosesNextVideoEarly = true;	// the player closes the video before its end
			Type("press ShopWatchVideo", "seconds 2");
			Assert.Equal(0, Coins);
			Assert.Equal("The video was not watched to the end", Scenes.Find<AdManager>().bodyLabel.Text);
			Type("press AdResultOk", "seconds 1", "press ShopExit", "seconds 2");
			DKUnityIAP.hasPremium = true;	// bought earlier: what premium unlocks
			Die();
			HZIncentivizedAd.TestClosesNextVideoEarly = true;
			Type("press ContinueVideo", "seconds 6");
			Assert.True(Shop.IAPVidButton.IsVisible);	// not risen: the offer waits
			Type("press ContinueVideo", "seconds 6");
			Assert.False(Scenes.Player.GetComponent<HealthScript>().dead);
			Assert.Equal(0, Coins);
		}

		[Fact]
		public void InterstitialPlaysAtGameOverAfterFifteenSeconds()
		{
			ToMainMenu();
			Scenes.Find<GameEvents>().GameStart(0);
			Type("seconds 16");
			Die();
			Type("press ContinueNo", "seconds 3");
			Assert.Contains("[Heyzap] interstitial show", Log);
			Assert.False(AdManager.adPause);
		}

		[Fact]
		public void NoInterstitialForPremiumOrABriefRun()
		{
			ToMainMenu();
			Scenes.Find<GameEvents>().GameStart(0);
			Type("seconds 5");
			Die();
			Type("press ContinueNo", "seconds 3");
			Restart();
			ToMainMenu();
			DKUnityIAP.hasPremium = true;	// bought earlier: what premium unlocks
			Scenes.Find<GameEvents>().GameStart(0);
			Scenes.Find<GameStats>().timer = 20f;	// a long run
			Die();
			Type("press ContinueNo", "seconds 3");
			Assert.Equal(2, Log.Split("Didn't buy a resurrect so dying!").Length - 1);
			Assert.DoesNotContain("[Heyzap] interstitial show", Log);
		}
	}
}
