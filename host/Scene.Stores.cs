// The stores, purchases and ads (jobs J50-J57): the Old Man's shop (StoreUI/StoreScript) with its goods, the continue-after-death
// offer, the gold store (GoldStore/GoldStoreScript -> DKUnityIAP), restore purchases, the coin-doubler offer and the ad result
// panel. Each button a player presses gets a clear name and a dfEventBinding to the handler the real scene binds; each tween
// whose end the scripts wait for calls its *TweenDone handler. Store guy prefabs: the Old Man (OldManStore) for store levels,
// and the tutorial's Old Man (IntroOldManStore) when no other part gave GameplayManager one.
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>The Old Man prefab that store levels spawn (SpawnLevel.enemyList[0] of a storeSpawn level).</summary>
		public static GameObject StoreGuy;
		private static GameObject introStoreGuy;
		// Holds the references an Old Man leaves empty (the trap store's man) while the wiring fills the rest.
		private static GameObject unset;

		static partial void BuildStores()
		{
			StoresScene.Goods();
			unset = new GameObject("Unset");
			OldManStoreTraps noTrapsMan = unset.AddComponent<OldManStoreTraps>();
			Engine.MarkAsset(unset);
			StoreGuy = StoresScene.OldMan("OldManStore", false, noTrapsMan);
			GameplayManager gm = Scripts.GetComponent<GameplayManager>();
			introStoreGuy = null;
			if (gm.storeGuy == null)
			{
				introStoreGuy = StoresScene.OldMan("IntroOldManStore", true, noTrapsMan);
				gm.storeGuy = introStoreGuy.transform;
			}
		}

		static partial void FinishStores()
		{
			StoresScene.Strings();
			StoresScene.Shop();
			StoresScene.GoldStore();
			StoresScene.Doubler();
			StoresScene.Ads();
			StoresScene.Restore();
			StoresScene.StoreLevels();
			StoresScene.BackKey();
			foreach (GameObject reward in Find<UnlockManager>().rewardGameObjects)
				Engine.MarkAsset(reward);
			Engine.MarkAsset(Find<StoreScript>().healPotion.gameObject);
			StoreGuy.GetComponent<storeTrigger>().omTraps = null;
			Engine.MarkAsset(StoreGuy);
			if (introStoreGuy != null)
			{
				introStoreGuy.GetComponent<storeTrigger>().omTraps = null;
				introStoreGuy.GetComponent<storeTrigger>().oms = null;
				Engine.MarkAsset(introStoreGuy);
			}
			Object.DestroyImmediate(unset);
		}
	}

	internal static class StoresScene
	{
		/// <summary>A store guy prefab: he walks (AIPathing) to his TargetMod's target, and the player entering his trigger opens the shop.</summary>
		internal static GameObject OldMan(string name, bool intro, OldManStoreTraps unset)
		{
			GameObject go = new GameObject(name);
			go.AddComponent<Rigidbody2D>().gravityScale = 0f;
			CircleCollider2D trigger = go.AddComponent<CircleCollider2D>();
			trigger.radius = 0.6f;
			trigger.isTrigger = true;
			Wiring.Dress(go.AddComponent<SpriteRenderer>());
			Animator anim = go.AddComponent<Animator>();
			TargetMod target = go.AddComponent<TargetMod>();
			AIPathing pathing = go.AddComponent<AIPathing>();
			PathFindMod pathFind = go.AddComponent<PathFindMod>();
			pathFind.aiPathing = pathing;
			AIController control = go.AddComponent<AIController>();
			storeTrigger st = go.AddComponent<storeTrigger>();
			st.trigger = trigger;
			st.tutorial = intro;
			st.omTraps = unset;
			if (intro)
			{
				IntroOldManStore ioms = go.AddComponent<IntroOldManStore>();
				ioms.st = st;
				ioms.anim = anim;
				ioms.pathFindMod = pathFind;
				ioms.targetMod = target;
				ioms.aicontrol = control;
				ioms.speechBubble = SpeechBubble().transform;
			}
			else
			{
				OldManStore oms = go.AddComponent<OldManStore>();
				oms.st = st;
				oms.anim = anim;
				oms.pathFindMod = pathFind;
				oms.targetMod = target;
				oms.aicontrol = control;
				oms.aiPath = pathing;
				oms.indicatorPrefab = Indicator().transform;
				st.oms = oms;
			}
			return go;
		}

		// The arrow at the screen edge that points at the Old Man while he waits.
		private static GameObject Indicator()
		{
			GameObject go = new GameObject("StoreIndicator");
			dfSprite sprite = go.AddComponent<dfSprite>();
			go.AddComponent<dfFollowObject>();
			dfTweenFloat flash = go.AddComponent<dfTweenFloat>();
			flash.Target = new dfComponentMemberInfo { Component = sprite, MemberName = "Opacity" };
			flash.StartValue = 0.4f;
			flash.EndValue = 1f;
			flash.Length = 0.5f;
			flash.LoopType = dfTweenLoopType.PingPong;
			Engine.MarkAsset(go);
			return go;
		}

		// The tutorial Old Man's speech bubble: a sprite that follows him, with its text label and its fade-out tween.
		private static GameObject SpeechBubble()
		{
			GameObject go = new GameObject("SpeechBubble");
			dfSprite sprite = go.AddComponent<dfSprite>();
			sprite.Width = 60f;
			go.AddComponent<dfFollowObject>();
			dfTweenFloat fade = go.AddComponent<dfTweenFloat>();
			fade.Target = new dfComponentMemberInfo { Component = sprite, MemberName = "Opacity" };
			fade.StartValue = 1f;
			fade.EndValue = 0f;
			fade.Length = 0.5f;
			Scenes.Control<dfLabel>("SpeechText", go).Size = new Vector2(160f, 140f);
			Engine.MarkAsset(go);
			return go;
		}

		/// <summary>The store's texts that its logic compares (a bought item's label reads "Bought"), and its headings.</summary>
		internal static void Strings()
		{
			DialogContainer dict = Scenes.Find<DialogContainer>();
			if (dict.languages.Length == 0)
				dict.languages = new[] { new Dictionary<int, string>() };
			if (dict.languages[0] == null)
				dict.languages[0] = new Dictionary<int, string>();
			Dictionary<int, string> en = dict.languages[0];
			string[] texts =
			{
				"1890", "Shop", "1900", "Buy", "2530", "Bought", "1525", "Locked", "1940", "Not enough coins!",
				"1950", "Get more?", "1960", "Back", "732", "More coins", "733", "Watch a video", "736", "Watch video",
				"2540", "Gold Store", "3320", "Continue?", "3330", "Pay coins to rise again", "3331", "Watch a video to rise again",
				"940", "Premium", "2575", "Coin Doubler", "2560", "Small coin pack", "2570", "Big coin pack", "2577", "Huge coin pack",
				"3040", "You got", "3070", "coins", "2940", "Thank you!", "1930", "Sorry", "3060", "No video available",
				"3050", "The video was not watched to the end",
				"6300", "Double your coins!", "6310", "Watch a video to double the coins of this run",
				"7800", "Heart", "7810", "Heals two hearts",
			};
			// The Old Man's lines on his first tour (IntroOldManStore types them out, then lets the tutorial go on).
			string[] oldMan =
			{
				"2340", "Ho there, young knight!", "2355", "Look out, a slime!", "2360", "Your sword spins around you: steer it into the slime!",
				"2370", "Move with the controls.", "2380", "Good luck out there!", "2371", "Well done!", "2372", "Foes drop coins and potions.",
				"2373", "Bring your coins to me: I sell potions, weapons and skills.", "2374", "I come by between the waves. Walk into me!",
				"2375", "Tap a potion's slot to drink it.", "2376", "Your skill is on the button.", "2377", "Use it when you are in trouble!",
				"2378", "Here, take this potion.", "2379", "Pick it up!", "2381", "Now go and clear the forest!", "2385", "Keep your sword sharp!",
				"2391", "Careful! A bomb blows up all around it.", "2392", "Walk over an item to pick it up.", "2393", "Walk into me to open my shop!",
			};
			for (int i = 0; i < texts.Length; i += 2)
				en.TryAdd(int.Parse(texts[i]), texts[i + 1]);
			for (int i = 0; i < oldMan.Length; i += 2)
				en.TryAdd(int.Parse(oldMan[i]), oldMan[i + 1]);
		}

		/// <summary>
		/// The shop's goods: prefabs that are also the quest rewards (the shop reads an item's lock from UnlockManager.localUnlocks
		/// at the index of its prefab in rewardGameObjects, keyed as rewardStorageKeys, and a fresh unlock's kind from the quest of
		/// that index): abilities 0-4 and 18 (Teleport), the modes 5-6, weapons 7-12, potions 13-17. The health potion is always
		/// for sale and is no reward.
		/// </summary>
		internal static void Goods()
		{
			UnlockManager um = Scenes.Find<UnlockManager>();
			StoreScript store = Scenes.Find<StoreScript>();
			GameObject[] rewards = new GameObject[um.rewardStorageKeys.Length];
			for (int i = 0; i < rewards.Length; i++)
				rewards[i] = new GameObject(um.rewardStorageKeys[i]);
			um.rewardGameObjects = rewards;
			// Ability numbers as AbilityMenu sets them: Block 1, Bolt 2, Shot 3, Bomb 4, Dash 5, Teleport 6.
			int[] abilityIndex = { 0, 1, 2, 3, 4, 18 };
			int[] abilityNumber = { 2, 1, 3, 4, 5, 6 };
			string[] abilityName = { "Bolt", "Block", "Shot", "Bomb", "Dash", "Teleport" };
			store.abilityList = new List<GameObject>();
			for (int i = 0; i < abilityIndex.Length; i++)
			{
				SpecialAbilityData a = Part<SpecialAbilityData>(rewards[abilityIndex[i]], abilityName[i] + "Ability");
				a.abilityNumber = abilityNumber[i];
				a.abilityName = abilityName[i];
				a.unlockKey = um.rewardStorageKeys[abilityIndex[i]];
				a.spriteName = "ability_" + abilityName[i].ToLowerInvariant();
				a.costInGold = 1500;
				store.abilityList.Add(a.gameObject);
			}
			// Weapons: the shop equips a copy on the player (tag Weapon), orbiting as the starting sword does.
			string[] weaponName = { "Axe", "Hammer", "Spear", "Scythe", "GreatSword", "Flail" };
			store.weaponList = new List<GameObject>();
			for (int i = 0; i < weaponName.Length; i++)
			{
				GameObject w = rewards[7 + i];
				WeaponStats stats = Part<WeaponStats>(w, weaponName[i]);
				stats.costInCoins = 1000 + 250 * i;
				stats.descriptionKey = 9000 + i;
				stats.nameKey = 9100 + i;
				stats.radius = 1.2f;
				stats.defaultSpin = 300f;
				stats.maxDamage = 2 + i / 2;
				stats.spriteName = "weapon_" + weaponName[i].ToLowerInvariant();
				w.tag = "Weapon";
				Wiring.Dress(Part<SpriteRenderer>(w, null));
				Part<BoxCollider2D>(w, null).size = new Vector2(1.2f, 0.3f);
				Part<RotateSword>(w, null);
				store.weaponList.Add(w);
			}
			// Potions by inventory code (the shop indexes potionList by code - 1): 1 Mayhem, 2 Reach, 3 Spin, 4 Invulnerable,
			// 5 Health (item 1 of every shop), 6 Resurrection.
			string[] potionName = { "MayhemPotion", "ReachPotion", "SpinPotion", "InvulnerablePotion", "HealthPotion", "ResurrectionPotion" };
			int[] potionCost = { 500, 300, 300, 400, 250, 800 };
			int[] potionIndex = { 13, 14, 15, 16, -1, 17 };
			store.potionList = new List<GameObject>();
			for (int i = 0; i < potionName.Length; i++)
			{
				GameObject holder = potionIndex[i] >= 0 ? rewards[potionIndex[i]] : new GameObject(potionName[i]);
				PickupStats p = Part<PickupStats>(holder, potionName[i]);
				p.inventoryPickupCode = i + 1;
				p.costInCoins = potionCost[i];
				p.displayName = potionName[i];
				p.unlockKey = potionIndex[i] >= 0 ? um.rewardStorageKeys[potionIndex[i]] : "";
				p.spriteName = "item_" + potionName[i].ToLowerInvariant();
				store.potionList.Add(p.gameObject);
			}
			store.healPotion = store.potionList[4].GetComponent<PickupStats>();
			store.defaultPotion = store.potionList[1].GetComponent<PickupStats>();
			store.defaultWeapon = store.weaponList[0].GetComponent<WeaponStats>();
			store.defaultAbility = store.abilityList[0].GetComponent<SpecialAbilityData>();
		}

		private static T Part<T>(GameObject go, string name) where T : Component
		{
			if (name != null)
				go.name = name;
			return go.GetComponent<T>() ?? go.AddComponent<T>();
		}

		/// <summary>The Old Man's shop: five goods, exit, the full-inventory choice, not-enough-coins, and the continue offer.</summary>
		internal static void Shop()
		{
			StoreScript s = Scenes.Find<StoreScript>();
			AdManager ads = Scenes.Find<AdManager>();
			dfSprite main = s.storeMainSprite;
			main.name = "ShopPanel";
			main.IsVisible = false;
			Button(s.buyButton1, "ShopBuy1", main, s, "OnButton1Hit");
			Button(s.buyButton2, "ShopBuy2", main, s, "OnButton2Hit");
			Button(s.buyButton3, "ShopBuy3", main, s, "OnButton3Hit");
			Button(s.buyButton4, "ShopBuy4", main, s, "OnButton4Hit");
			Button(s.buyButton5, "ShopBuy5", main, s, "OnButton5Hit");
			Button(Scenes.Control<dfButton>("ShopExit", null), "ShopExit", main, s, "StoreOut");
			Button(s.baseMoreCoinsBtn, "ShopGetCoins", main, s, "StoreButton");
			Button(s.baseWatchVidBtn, "ShopWatchVideo", main, s, "VideoButtonPress");
			// Inventory full: tap the held potion to swap out, or cancel.
			s.fullInventoryMain.IsVisible = false;
			Button(s.fullInvenItem1, "ShopReplaceItem1", s.fullInventoryMain, s, "ReplaceItem1");
			Button(s.fullInvenItem2, "ShopReplaceItem2", s.fullInventoryMain, s, "ReplaceItem2");
			Button(s.fullInvenCancelButton, "ShopCancelPurchase", s.fullInventoryMain, s, "CancelPurchase");
			// Not enough coins: watch a video, go to the gold store, or back.
			s.notEnoughGold.IsVisible = false;
			Button(s.notEnoughCoinsVidBtn, "ShopNotEnoughVideo", s.notEnoughGold, s, "VideoButtonPress");
			Button(Scenes.Control<dfButton>("ShopNotEnoughGetCoins", null), "ShopNotEnoughGetCoins", s.notEnoughGold, s, "StoreButton");
			Button(s.ButtonReturn, "ShopNotEnoughBack", s.notEnoughGold, s, "ExitNotEnoughCoinsMenu");
			// Continue after death: pay coins, watch a video (AdManager.resAd set by DeathIAP), or give up.
			s.deathIAP.IsVisible = false;
			Button(s.IAPCostButton, "ContinueBuy", s.deathIAP, s, "DeathIAPPurchase");
			Button(s.IAPVidButton, "ContinueVideo", s.deathIAP, ads, "ShowIncentivizedAd");
			Button(s.IAPExitButton, "ContinueNo", s.deathIAP, s, "DeathIAPOut");
			s.IAPnotEnoughGold.IsVisible = false;
			Button(Scenes.Control<dfButton>("ContinueGetCoins", null), "ContinueGetCoins", s.IAPnotEnoughGold, s, "StoreButton");
			Button(Scenes.Control<dfButton>("ContinueNotEnoughBack", null), "ContinueNotEnoughBack", s.IAPnotEnoughGold, s, "IAPExitNotEnoughCoinsMenu");

			Done(s.storeIn, s, "StoreInTweenDone");
			Done(s.storeOut, s, "StoreOutTweenDone");
			Done(s.brokeIn, s, "NotEnoughCashTweenInDone");
			Done(s.brokeOut, s, "NotEnoughCashTweenDone");
			Done(s.covStoreOut, s, "StoreCoverOutTweenDone");
			Done(s.thanksOut, s, "ThanksOutTweenDone");
			Done(s.fullInventoryOut, s, "FullInventoryTweenOutDone");
			Done(s.buySuccessOut, s, "BuySuccessTweenOutDone");
			Done(s.deathIn, s, "DeathInTweenDone");
			Done(s.deathOut, s, "DeathOutTweenDone");
			Done(s.IAPbrokeOut, s, "IAPNotEnoughCashTweenDone");
			Done(s.IAPcovStoreOut, s, "IAPStoreCoverOutTweenDone");
		}

		/// <summary>The gold store (real-money goods through DKUnityIAP), the main menu's store button and the premium upsell.</summary>
		internal static void GoldStore()
		{
			GoldStoreScript g = Scenes.Find<GoldStoreScript>();
			dfSprite main = g.storeMainSprite;
			main.name = "GoldStorePanel";
			main.IsVisible = false;
			Button(g.buyButton1, "GoldBuyPremium", main, g, "OnButton1Hit");
			Button(g.buyButton2, "GoldBuyDoubler", main, g, "OnButton2Hit");
			Button(g.buyButton3, "GoldBuySmallCoins", main, g, "OnButton3Hit");
			Button(g.buyButton4, "GoldBuyMidCoins", main, g, "OnButton4Hit");
			Button(g.buyButton5, "GoldBuyLargeCoins", main, g, "OnButton5Hit");
			Button(Scenes.Control<dfButton>("GoldStoreExit", null), "GoldStoreExit", main, g, "StoreOut");
			// The purchase panel: "contacting the store ...", then thanks or sorry; OK closes it.
			g.thankYou.IsVisible = false;
			Button(g.ButtonReturn2, "GoldPurchaseOk", g.thankYou, g, "BuySuccessDone");
			Button(g.ButtonReturn, "GoldPurchaseReturn", g.thankYou, g, "BuySuccessDone");
			g.prusBase.IsVisible = false;
			dfTweenFloat upsellIn = Scenes.Control<dfTweenFloat>("UpsellAnim", g.prusBase.gameObject);
			Wiring.Dress(upsellIn);
			g.upsellAnim = upsellIn;
			Button(Scenes.Control<dfButton>("PremiumUpsellBuy", null), "PremiumUpsellBuy", g.prusHolder, g, "OnButton1HitUpsell");
			Button(Scenes.Control<dfButton>("PremiumUpsellClose", null), "PremiumUpsellClose", g.prusHolder, g, "DismissUpsell");
			g.prusHolder.transform.SetParent(g.prusBase.transform, false);
			Done(g.storeIn, g, "StoreInTweenDone");
			Done(g.storeOut, g, "StoreOutTweenDone");
			Done(g.thanksIn, g, "BuySuccessTweenInDone");
			Done(g.thanksOut, g, "BuySuccessTweenOutDone");
			LogoRotateTweens menu = Scenes.MMRoot.GetComponent<LogoRotateTweens>();
			menu.usePremiumIndicators = true;	// the main menu shows "get premium" (or "premium owned") beside its buttons
			Button(menu.btnStore, "GoldStoreButton", null, menu, "StoreButton");
			GameObject mainButtons = GameHost.FindAny("MainMenuButtons");	// the menu's buttons, off during a run
			if (mainButtons != null)
				menu.btnStore.transform.SetParent(mainButtons.transform, false);
			Button(menu.premiumGetSprite, "PremiumButton", null, g, "PremiumUpsell");
		}

		/// <summary>The coin-doubler offer at the start of a run: watch a video, or no thanks.</summary>
		internal static void Doubler()
		{
			CoinDoublerScript c = Scenes.Find<CoinDoublerScript>();
			Button(c.videoBtn, "DoublerWatchVideo", c.offerBackground, c, "WatchAd");
			Button(c.exitBtn, "DoublerNoThanks", c.exitHolder, c, "OfferOut");
		}

		/// <summary>The rewarded video's result panel ("Thank you! 1000 coins"): a tap dismisses it.</summary>
		internal static void Ads()
		{
			AdManager a = Scenes.Find<AdManager>();
			Button(Scenes.Control<dfButton>("AdResultOk", null), "AdResultOk", a.resultPanel, a, "TouchDetect");
			Done(a.resultOut, a, "ResultOutTweenDone");
		}

		/// <summary>The options menu's restore purchases button.</summary>
		internal static void Restore()
		{
			OptionsMenu o = Scenes.Find<OptionsMenu>();
			Button(o.restorePs, "RestorePurchasesButton", null, o, "RestorePurchases");
		}

		/// <summary>Store levels of the campaign spawn the Old Man (as SpawnLevel.enemyList[0]); so does every few endless levels.</summary>
		internal static void StoreLevels()
		{
			EndlessSpawner endless = Scenes.Find<EndlessSpawner>();
			if (endless.EndlessData != null && endless.EndlessData.storeNPC == null)
				endless.EndlessData.storeNPC = Scenes.StoreGuy;
			EnemySpawner spawner = Scenes.Find<EnemySpawner>();
			if (spawner.levelObjs == null)
				return;
			foreach (SpawnLevel level in spawner.levelObjs)
			{
				if (level == null || !level.storeSpawn || level.trapsStore)
					continue;
				if (level.enemyList == null)
					level.enemyList = new List<GameObject>();
				if (level.enemyList.Count == 0)
					level.enemyList.Add(Scenes.StoreGuy);
				else if (level.enemyList[0] == null || level.enemyList[0].GetComponent<storeTrigger>() == null)
					level.enemyList[0] = Scenes.StoreGuy;
				if (level.enemyDelayTimes == null || level.enemyDelayTimes.Count == 0)
					level.enemyDelayTimes = new List<float> { 1f };
			}
		}

		/// <summary>The exits the Android back key clicks while a store panel is up (AndroidBackButtonHandler, by menu state).</summary>
		internal static void BackKey()
		{
			AndroidBackButtonHandler back = (AndroidBackButtonHandler)Wiring.Existing(typeof(AndroidBackButtonHandler));
			if (back == null)
				return;
			StoreScript s = Scenes.Find<StoreScript>();
			GoldStoreScript g = Scenes.Find<GoldStoreScript>();
			back.itemStoreExit = Named<dfButton>("ShopExit");
			back.itemStoreNotEnoughExit = s.ButtonReturn;
			back.deathIAPExit = s.IAPExitButton;
			back.notEnoughCoinsExit = back.deathNotEnoughExit = Named<dfButton>("ContinueNotEnoughBack");
			back.goldStoreExit = Named<dfButton>("GoldStoreExit");
			back.goldStoreConfirmExit = g.ButtonReturn2;
			back.premiumUpsellExit = Named<dfButton>("PremiumUpsellClose");
			back.coinDoubleExit = Scenes.Find<CoinDoublerScript>().exitBtn;
			back.endAdExit = Named<dfButton>("AdResultOk");
		}

		private static T Named<T>(string name) where T : Component
		{
			return GameHost.FindAny(name).GetComponent<T>();
		}

		/// <summary>Names the control's object, puts it under its panel (so it is pressable only while the panel shows), and binds its Click.</summary>
		private static void Button(dfControl control, string name, dfControl panel, Component target, string method)
		{
			control.gameObject.name = name;
			if (panel != null)
				control.transform.SetParent(panel.transform, false);
			Scenes.Bind(control, "Click", target, method);
		}

		/// <summary>The tween's end calls the handler the scripts wait for (e.g. storeOut -> StoreOutTweenDone).</summary>
		private static void Done(dfTweenPlayableBase tween, Component target, string method)
		{
			Scenes.Bind(tween, "TweenCompleted", target, method);
		}
	}
}
