// Meta (J58-J73): the quest board and its data, quest rewards, the daily gift, score and combos, the score screen, rating,
// social buttons, capture, options, credits, gamepad focus and the back button: the scene data the code reads and the
// button bindings the scene would hold.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		// The 19 unlock quests, by questID (the index of rewardStorageKeys): what the listener counts for each id, the
		// skip price level, and the reward kind (StoreScript: 1 weapon, 2 item, 3 ability; 0 a mode). Endless mode is quest 5's
		// reward: bought with coins at its skip price (UnlockManager.BuyModeUnlock), as skipping the quest would.
		static readonly (string text, questType type, int level, int category, string reward)[] metaQuests =
		{
			("Reach level 3 of the campaign", questType.level, 0, 3, "Bolt"),
			("Buy an item from the old man", questType.item, 0, 3, "Block"),
			("Slay 20 slimes", questType.kill, 0, 3, "Shot"),
			("Score 10000 points", questType.score, 1, 3, "Bomb"),
			("Drink a health potion", questType.item, 1, 3, "Dash"),
			("Reach level 5 in endless mode", questType.level, 1, 0, "Endless mode"),
			("Slay 5 chargers", questType.kill, 1, 0, "Advanced mode"),
			("Break 5 objects", questType.score, 2, 1, "Axe"),
			("Defeat the Slime King", questType.kill, 2, 1, "Hammer"),
			("Kill a foe with a trap", questType.kill, 2, 1, "Spear"),
			("Finish a run with 25000 points", questType.score, 2, 1, "Scythe"),
			("Drink an invulnerability potion", questType.item, 2, 1, "Great sword"),
			("Slay a ghost", questType.kill, 2, 1, "Flail"),
			("Reach a red combo in the campaign", questType.score, 3, 2, "Mayhem potion"),
			("Drink a mayhem potion", questType.item, 3, 2, "Reach potion"),
			("Reach level 10 in endless mode", questType.level, 3, 2, "Spin potion"),
			("Be saved by a resurrection potion", questType.item, 3, 2, "Invulnerability potion"),
			("Reach a red combo in endless mode", questType.score, 3, 2, "Resurrection potion"),
			("Defeat the Lich", questType.kill, 3, 3, "Teleport"),
		};

		// The random quests (ids 90-101; "X" is the goal, which grows each time one is done) and the random rewards
		// (category 4 coins, 5 an item for the next run, by InventoryManager's item code).
		static readonly (int id, questType type, int goal, int killIndex, string text)[] metaRandomQuests =
		{
			(90, questType.kill, 10, 0, "Slay X slimes"),
			(91, questType.kill, 5, 4, "Slay X gargoyles"),
			(92, questType.score, 5, 0, "Pick up X crystals"),
			(93, questType.score, 2, 0, "Pick up X big hearts"),
			(94, questType.item, 3, 0, "Use X items"),
			(95, questType.item, 1, 0, "Drink a health potion on your last heart"),
			(96, questType.score, 5, 0, "Deflect X shots"),
			(97, questType.score, 3, 0, "Kill X foes with traps"),
			(98, questType.level, 2, 0, "Reach campaign level X"),
			(99, questType.level, 3, 0, "Reach level X"),
			(100, questType.level, 2, 0, "Clear X levels in advanced mode"),
			(101, questType.kill, 5, 0, "Kill X foes with your ability"),
		};

		static readonly (string name, int category, int coins, int item)[] metaRewards =
		{
			("50 coins", 4, 50, 0),
			("150 coins", 4, 150, 0),
			("Health potion", 5, 0, 5),
			("Resurrection potion", 5, 0, 6),
		};

		/// <summary>The strings the meta parts show, where the string table has none (the game's texts are not in the repo).</summary>
		static readonly Dictionary<int, string> metaStrings = new Dictionary<int, string>
		{
			{ 870, "Find it in your inventory next run" }, { 871, "Added to your coins" }, { 1026, "Unlock this mode" },
			{ 1027, "QUESTS" }, { 1256, "Advanced mode unlocked!" }, { 1257, "Advanced mode is locked" },
			{ 1258, "Endless mode is locked" }, { 1259, "Endless mode unlocked!" }, { 2230, "You got" }, { 2240, "!" },
			{ 3060, "No video right now" }, { 3070, "coins" }, { 3170, "No internet" }, { 3181, "Connect to watch a video" },
			{ 3600, "SKIP QUEST" }, { 3601, "SKIP" }, { 3605, "QUEST COMPLETE" }, { 3610, "UNLOCKED" }, { 3611, "unlocked" },
			{ 3612, "REWARD" }, { 3620, "Find it in the store" }, { 3625, "Choose it before a run" },
			{ 3626, "It waits in your inventory next run" }, { 3627, "Added to your coins" }, { 6400, "Unlocks in" },
			{ 6410, "UNLOCK NOW" }, { 6500, "Unlocks in less than a minute" }, { 7300, "Tap for quests" },
			{ 7310, "Tap to dismiss" }, { 7600, "Google quest: " }, { 7910, "PLAY" }, { 2690, "Your gift is ready!" },
			{ 2700, "Your gift is still waiting" }, { 2715, "A new quest has unlocked" }, { 2716, "Dizzy Knight" },
			{ 2717, "Dizzy Knight" }, { 2718, "Dizzy Knight" },
		};

		static partial void BuildMeta()
		{
			// J58: the quests sit on the UnlockManager object, in id order.
			GameObject um = Find<UnlockManager>().gameObject;
			UnlockManager unlock = um.GetComponent<UnlockManager>();
			unlock.skipPrices = new[] { 100, 250, 500, 1000 };
			unlock.rewardSpriteStrings = new string[metaQuests.Length];
			unlock.rewardNameKeys = new int[metaQuests.Length];
			for (int id = 0; id < metaQuests.Length; id++)
			{
				Quest q = um.AddComponent<Quest>();
				q.questName = "Quest" + id;
				q.questID = id;
				q.stringID = 5000 + id;
				q.rewardKey = 5100 + id;
				q.type = metaQuests[id].type;
				q.questLevel = metaQuests[id].level;
				q.rewardCategory = metaQuests[id].category;
				q.rewardStrType = q.rewardCategory == 1 || q.rewardCategory == 2 ? 0 : 1;
				unlock.rewardSpriteStrings[id] = "reward_" + id;
				unlock.rewardNameKeys[id] = q.rewardKey;
			}

			// The random quest templates and rewards, each on its own object (a slot's quest is a copy of its template).
			GameObject rq = Named("RandomQuests");
			RandomQuestData rqd = rq.AddComponent<RandomQuestData>();
			rqd.randomQuests = new Quest[metaRandomQuests.Length];
			for (int i = 0; i < metaRandomQuests.Length; i++)
			{
				GameObject t = Named("RandomQuest" + metaRandomQuests[i].id);
				t.transform.SetParent(rq.transform, false);
				Quest q = t.AddComponent<Quest>();
				q.questID = metaRandomQuests[i].id;
				q.type = metaRandomQuests[i].type;
				q.goalNumberForRandom = metaRandomQuests[i].goal;
				q.killIndex = metaRandomQuests[i].killIndex;
				q.randString = metaRandomQuests[i].text;
				q.questLevel = 1;
				rqd.randomQuests[i] = q;
			}
			rqd.rewards = new RewardData[metaRewards.Length];
			for (int i = 0; i < metaRewards.Length; i++)
			{
				GameObject r = Named("RandomReward" + i);
				r.transform.SetParent(rq.transform, false);
				RewardData d = r.AddComponent<RewardData>();
				d.rewardName = metaRewards[i].name;
				d.rewardCategory = metaRewards[i].category;
				d.coinAmount = metaRewards[i].coins;
				d.index = metaRewards[i].item;
				d.rewardStrType = d.rewardCategory == 4 ? 3 : 2;
				d.rewardKey = 5200 + i;
				d.rewardIcon = "randreward_" + i;
				rqd.rewards[i] = d;
			}

			// J63: the points per deed and the combo window (the scene's values).
			ScoreCalculator score = Scripts.GetComponent<ScoreCalculator>();
			score.monsterKillScore = 100;
			score.bossKillScore = 1000;
			score.resScore = 500;
			score.comboTime = 2f;
			if (score.trophyScore == 0)	// the pickups' points, where their part has not set them
			{
				score.breakScore = 50;
				score.trapKillScore = 250;
				score.itemUsedScore = 100;
				score.trophyScore = 500;
				score.heartGainScore = 1000;
			}
			// One score line per tally (8 in CalculateFinal), campaign and endless.
			score.scoreHolders = MetaControls<dfSprite>("ScoreLine", Scripts, 8);
			score.endlessHolders = MetaControls<dfSprite>("EndlessLine", Scripts, 8);
			score.endlessLabels = MetaControls<dfLabel>("EndlessCount", Scripts, 8);

			// The restart logo (Try again) sits in a root of its own, which its tweens switch on.
			GameObject restart = GameObject.FindGameObjectWithTag("Restart");
			if (restart.transform.parent == null)
				restart.transform.SetParent(Named("RestartRoot").transform, false);
			// The knight's shadow, which the way back to the menu hides.
			if (Player.transform.Find("shadow1") == null)
				Wiring.Dress(Control<SpriteRenderer>("shadow1", Player));
			// The combo popups over the play field.
			Named("Notifier").AddComponent<NotifierLabel>();
			// The capture buttons of the pause menu, and the back button's map of exit buttons.
			Named("ReplayKit").AddComponent<ReplayKitManager>();
			// J69: the one GIF recorder, on the camera: a run's start records with it, the knight's death saves it.
			Moments.Recorder gif = GameObject.FindGameObjectWithTag("MainCamera").AddComponent<Moments.Recorder>();
			Scripts.GetComponent<GameplayManager>().gifRecorder = Player.GetComponent<PlayerHealth>().gifRecorder = gif;
			Named("BackButton").AddComponent<AndroidBackButtonHandler>();
		}

		static partial void FinishMeta()
		{
			for (int id = 0; id < metaQuests.Length; id++)
			{
				metaStrings[5000 + id] = metaQuests[id].text;
				metaStrings[5100 + id] = metaQuests[id].reward;
			}
			for (int i = 0; i < metaRewards.Length; i++)
				metaStrings[5200 + i] = metaRewards[i].name;
			if (Find<MenuState>() == null)
				Scripts.AddComponent<MenuState>();
			FinishQuests();
			FinishGift();
			FinishScore();
			FinishOptions();
			FinishBackButton();
			FinishPad();
			// Every language's table gets the strings it lacks (English), before the Dict object loads one.
			DialogContainer dict = Find<DialogContainer>();
			int languages = System.Enum.GetValues(typeof(gameLanguage)).Length;
			if (dict.languages.Length < languages)
				System.Array.Resize(ref dict.languages, languages);
			for (int i = 0; i < languages; i++)
			{
				dict.languages[i] = dict.languages[i] ?? new Dictionary<int, string>();
				foreach (KeyValuePair<int, string> s in metaStrings)
					dict.languages[i].TryAdd(s.Key, s.Value);
			}
		}

		static void FinishGift()
		{
			// J62: the coin gifts (the first gift is the initial one), and the tween the waiting gift plays.
			GiftTimer gift = Find<GiftTimer>();
			int[] coins = { 50, 100, 200 };
			for (int i = 0; i < gift.goldRewards.Length; i++)
				MetaGold(gift.goldRewards[i], coins[i % coins.Length]);
			MetaGold(gift.initialGoldReward, 100);
			if (gift.giftAnimTweenBase == null)
			{
				dfTweenFloat wobble = Control<dfSprite>("GiftWobble", gift.gameObject).gameObject.AddComponent<dfTweenFloat>();
				Wiring.Dress(wobble);
				gift.giftAnimTweenBase = wobble;
			}
			MetaBind(gift.availableSprite, "Click", gift, "GiftClick", "Gift");
			MetaBind(gift.joystickBtn, "Click", gift, "GiftClick", "GiftPad");
			MetaBind(gift.bubbleSprite, "Click", gift, "BubbleClick", "GiftBubble");
			MetaBind(gift.permOkButton, "Click", gift, "DismissNotificationPermWindow", "NotificationsOk");
			MetaBind(gift.giftAvailSprite, "Click", gift, "TappedNoteAvailableGift", "NotificationGift");
			MetaBind(gift.coverOut, "TweenCompleted", gift, "CoverOutDone", null);
		}

		static void MetaGold(GameObject reward, int amount)
		{
			GoldRewardAmount gold = reward.GetComponent<GoldRewardAmount>() ?? reward.AddComponent<GoldRewardAmount>();
			gold.amount = amount;
			gold.nameKey = 5300 + amount;
			metaStrings[gold.nameKey] = amount + " coins";
		}

		static void FinishScore()
		{
			// J64-J66: the score screen's buttons, share buttons, the rating panel, and what their tweens call back.
			ScoreCalculator score = Scripts.GetComponent<ScoreCalculator>();
			foreach (dfSprite animated in new[] { score.backgroundSpinner, score.newRecordAward })
				if (animated.GetComponent<dfSpriteAnimation>() == null)
					animated.gameObject.AddComponent<dfSpriteAnimation>();
			MetaBind(score.fwdBtn, "Click", score, "TryAgainButtonPressed", "TryAgainButton");
			MetaBind(score.backBtn, "MouseDown", score, "MainMenuButtonPressed", "MainMenuButton");	// the back key presses it too
			MetaBind(score.inputBlocker, "Click", score, "SkipTouch", "ScoreSkip");
			MetaBind(score.joystickBtn, "Click", score, "SkipTouch", "ScoreSkipPad");
			MetaBind(Control<dfButton>("ShareFacebook", score.sharePanel.gameObject), "Click", score, "ShareFBButtonPressed", null);
			MetaBind(Control<dfButton>("ShareTwitter", score.sharePanel.gameObject), "Click", score, "ShareTwitterButtonPressed", null);
			MetaBind(score.fwdBtnIn, "TweenCompleted", score, "ScoreButtonsTweenComplete", null);
			MetaBind(score.finalCoverIn, "TweenCompleted", score, "FinalCoverInDone", null);
			MetaBind(score.finalCoverOut, "TweenCompleted", score, "CoverOutDone", null);
			MetaBind(score.finalActiveCoverOut, "TweenCompleted", score, "FinalActiveOutDone", null);
			// The rating panel shows only when asked (BringIn); its buttons sit on it.
			RatingsPanel rating = Find<RatingsPanel>();
			rating.ratingsRoot.IsVisible = false;
			foreach (dfButton b in new[] { rating.btnRate, rating.btnLater, rating.btnFeedback, rating.btnExit })
				b.transform.SetParent(rating.ratingsRoot.transform, false);
			MetaBind(rating.btnRate, "Click", rating, "ButtonRateHit", "RateNow");
			MetaBind(rating.btnLater, "Click", rating, "ButtonLaterHit", "RateLater");
			MetaBind(rating.btnExit, "Click", rating, "ExitMenu", "RateExit");
			MetaBind(rating.rootIn, "TweenCompleted", rating, "InTweenDone", null);
			MetaBind(rating.rootOut, "TweenCompleted", rating, "ExitTweensDone", null);
			// J68: the main menu's social buttons.
			LogoRotateTweens menu = MMRoot.GetComponent<LogoRotateTweens>();
			MetaBind(menu.btnScores, "Click", menu, "LeaderboardsBtn", "LeaderboardsButton");
			MetaBind(menu.btnGoogQuests, "Click", menu, "ButtonGoog", "GoogleQuestsButton");
			MetaBind(menu.btnFB, "Click", menu, "ButtonFB", "FacebookButton");
			MetaBind(menu.btnTwitter, "Click", menu, "ButtonTweet", "TwitterButton");
			// J69: the pause menu's video capture buttons.
			ReplayKitManager replay = Find<ReplayKitManager>();
			MetaBind(replay.recordBtnPauseMenu, "Click", replay, "StartRecording", "RecordVideo");
			MetaBind(replay.pauseBtnPauseMenu, "Click", replay, "StopRecording", "StopVideo");
			MetaBind(replay.exitBtn, "Click", replay, "ExitUnavailableMenu", "VideoUnavailableExit");
			MetaBind(replay.replayOut, "TweenCompleted", replay, "UnavailableTweensDone", null);
			// J65: a reset equips the default weapon again (a sword prefab, where the scene has none yet).
			GameplayManager gm = Scripts.GetComponent<GameplayManager>();
			if (gm.defaultWeapon.GetComponent<WeaponStats>() == null)
			{
				GameObject sword = Tagged("DefaultSword", "Weapon");
				Wiring.Dress(sword.AddComponent<SpriteRenderer>());
				sword.AddComponent<BoxCollider2D>().size = new Vector2(1.2f, 0.3f);
				WeaponStats ws = sword.AddComponent<WeaponStats>();
				ws.radius = 1.2f;
				ws.defaultSpin = 360f;
				ws.offset = new Vector3(1.2f, 0f, 0f);
				sword.AddComponent<RotateSword>().ws = ws;
				Named("WeaponFX").transform.SetParent(sword.transform, false);	// PowerUpManager's effect attach point
				Engine.MarkAsset(sword);
				gm.defaultWeapon = sword;
			}
			// and resets the campaign to its first level (one plain wave, where the scene has no levels yet).
			EnemySpawner spawner = Spawner.GetComponent<EnemySpawner>();
			if (spawner.levelObjs.Count == 0)
			{
				SpawnLevel empty = ScriptableObject.CreateInstance<SpawnLevel>();
				foreach (System.Reflection.FieldInfo f in typeof(SpawnLevel).GetFields())
					if (f.FieldType.IsGenericType)	// serialized lists are never null
						f.SetValue(empty, System.Activator.CreateInstance(f.FieldType));
				spawner.levelObjs.Add(empty);
			}
		}

		static void FinishOptions()
		{
			// J70, J71: the options menu opened from the main menu, its controls, and the credits.
			LogoRotateTweens menu = MMRoot.GetComponent<LogoRotateTweens>();
			OptionsMenu options = menu.options;
			// The cover the options button spawns fades in and out with its two tweens.
			if (menu.optionsCover.GetComponent<dfSprite>() == null)
				menu.optionsCover.gameObject.AddComponent<dfSprite>();
			while (menu.optionsCover.GetComponents<dfTweenFloat>().Length < 2)
				Wiring.Dress(menu.optionsCover.gameObject.AddComponent<dfTweenFloat>());
			// The sliders start where the player left them (full volume, full sensitivity at first).
			options.musicSlider.Value = SPrefs.GetFloat("MusicVol", 1f) * 100f;
			options.soundSlider.Value = SPrefs.GetFloat("SoundVol", 1f) * 100f;
			options.sensSlider.Value = 100f;
			options.spinClockwise.IsChecked = true;	// the sword spins clockwise until the box is cleared (AppOptions.changeSpinDirection)
			MetaBind(menu.btnSettings, "Click", menu, "OptionsButton", "OptionsButton");
			// The options panel is off until the options button switches it on; every control of the options sits on it.
			foreach (dfControl c in OptionsColumn(options).Append(options.creditsBtn))
				c.transform.SetParent(menu.optionsMenu, false);
			menu.optionsMenu.gameObject.SetActive(false);
			MetaBind(options.sensSlider, "ValueChanged", options, "SensChange", "SensitivitySlider");
			MetaBind(options.musicSlider, "ValueChanged", options, "MusicChange", "MusicSlider");
			MetaBind(options.soundSlider, "ValueChanged", options, "SoundChange", "SoundSlider");
			MetaBind(options.skipTutorial, "CheckChanged", options, "TutorialChange", "SkipTutorialBox");
			MetaBind(options.recordGifs, "CheckChanged", options, "RecordGifsChange", "RecordGifsBox");
			MetaBind(options.spinClockwise, "CheckChanged", options, "RotateChange", "SpinClockwiseBox");
			MetaBind(options.exitBtn, "Click", options, "ExitButton", "OptionsExit");
			MetaBind(options.creditsBtn, "Click", options, "CreditsButton", "CreditsButton");
			MetaBind(menu.optionsIn, "TweenCompleted", options, "OptionsInDone", null);
			MetaBind(menu.optionsOut, "TweenCompleted", options, "OptionsOutDone", null);
			CreditsMenu credits = options.credits;
			credits.scroll.MaxValue = credits.creditsScrollAmt;
			MetaBind(options.creditsCover, "Click", credits, "HitCredits", "CreditsCover");
			MetaBind(credits.exitBtn, "Click", options, "ExitCredits", "CreditsExit");
			MetaBind(credits.opacOut, "TweenCompleted", options, "ExitCreditsTweensDone", null);
		}

		static void FinishBackButton()
		{
			// J73: the exit buttons the back key clicks; the ones this part binds are the real ones, the rest keep a
			// Click binding of their own (their menus bind them).
			AndroidBackButtonHandler back = Find<AndroidBackButtonHandler>();
			back.optionsExit = Find<OptionsMenu>().exitBtn;
			back.creditsExit = Find<CreditsMenu>().exitBtn;
			back.ratingExit = Find<RatingsPanel>().btnExit;
			back.questSkipExit = Find<UnlockManager>().exitButton;
			back.questsPresentExit = Find<UnlockManager>().skipButton1;
			back.scoreEndExit = Scripts.GetComponent<ScoreCalculator>().backBtn;
			back.pauseQuestsExit = Find<UnlockManager>().questsExitActualBtn;
			MetaBind(back.pauseQuestsExit, "Click", Find<UnlockManager>(), "PauseQuestsTapOut", "PauseQuestsExit");
			back.noAdAvailableExit = Control<dfButton>("NoVideoOk", Find<UnlockManager>().noAdHolderSprite.gameObject);
			MetaBind(back.noAdAvailableExit, "Click", Find<UnlockManager>(), "DismissNoAdLoaded", null);
			// and the other parts' exit buttons, where the scene has them.
			back.modeUnlockExit = Find<UnlockManager>().modeExitBtn;
			back.abilityUnlockExit = Find<AbilityMenu>().unlockExitBtn;
			back.teleUnlockExit = Find<AbilityMenu>().unlockTeleExitBtn;
			back.itemStoreNotEnoughExit = Find<StoreScript>().ButtonReturn;
			back.deathIAPExit = Find<StoreScript>().IAPExitButton;
			back.coinDoubleExit = Find<CoinDoublerScript>().exitBtn;
			back.modeExit = back.characterExit = back.controlsExit = back.abilityExit = Find<CharSelectMenu>().btnBack;
			string[] named = { "itemStoreExit", "ShopExit", "goldStoreExit", "GoldStoreExit", "deathNotEnoughExit", "ContinueNotEnoughBack",
				"premiumUpsellExit", "PremiumUpsellClose", "endAdExit", "AdResultOk", "pauseButton", "PauseButton", "pauseExit", "ResumeButton" };
			for (int i = 0; i < named.Length; i += 2)
			{
				GameObject exit = GameHost.FindAny(named[i + 1]);
				if (exit != null && exit.GetComponent<dfButton>() != null)
					typeof(AndroidBackButtonHandler).GetField(named[i]).SetValue(back, exit.GetComponent<dfButton>());
			}
			foreach (System.Reflection.FieldInfo f in typeof(AndroidBackButtonHandler).GetFields())
			{
				if (f.FieldType != typeof(dfButton))
					continue;
				dfButton button = f.GetValue(back) as dfButton;
				if (button == null)
					f.SetValue(back, button = Control<dfButton>(f.Name, back.gameObject));
				dfEventBinding binding = button.GetComponent<dfEventBinding>() ?? button.gameObject.AddComponent<dfEventBinding>();
				if (binding.DataSource == null)
					binding.DataSource = new dfComponentMemberInfo { Component = button, MemberName = "Click" };
			}
			// The back key on the set-up screens goes back a screen, on the score screen to the main menu.
			InControlInputAdapter pad = Find<InControlInputAdapter>();
			pad.scoreBackButton = Scripts.GetComponent<ScoreCalculator>().backBtn;
			if (pad.mmBackButton.GetComponent<dfEventBinding>() == null)
				MetaBind(pad.mmBackButton, "MouseDown", Find<CharSelectMenu>(), "OnBackButtonHit", null);
			// J72: the quest board's gamepad map: Play below the three quest buttons.
			UnlockManager unlock = Find<UnlockManager>();
			MetaBind(unlock.joystickPlayBtn, "Click", unlock, "SkipQuestPresentationButtonHit", "QuestsPlay");
			dfButton[] quests = { unlock.button1, unlock.button2, unlock.button3 };
			MetaNavigation(unlock.joystickPlayBtn, null, null, new[] { quests[0] }, null);
			for (int i = 0; i < 3; i++)
				MetaNavigation(quests[i], i > 0 ? new[] { quests[i - 1] } : null, i < 2 ? new[] { quests[i + 1] } : null, null, new[] { unlock.joystickPlayBtn });
		}

		static void FinishPad()
		{
			// J72: the main menu's gamepad map: Play, Fast play below it, the pad's gift button on their left, the small buttons
			// in a row at the bottom.
			LogoRotateTweens menu = MMRoot.GetComponent<LogoRotateTweens>();
			dfButton gift = Find<GiftTimer>().joystickBtn;
			dfButton[] row = { menu.btnTwitter, menu.btnFB, menu.btnScores, menu.btnGoogQuests, menu.btnStore, menu.btnSettings };
			MetaNavigation(menu.btnPlay, new[] { gift }, null, null, new[] { menu.btnPlayFast, menu.btnStore });
			MetaNavigation(menu.btnPlayFast, new[] { gift }, null, new[] { menu.btnPlay }, new[] { menu.btnStore });
			MetaNavigation(gift, null, new[] { menu.btnPlay }, null, new[] { row[0] });
			for (int i = 0; i < row.Length; i++)
				MetaNavigation(row[i], i > 0 ? new[] { row[i - 1] } : null, i < row.Length - 1 ? new[] { row[i + 1] } : null,
					new[] { menu.btnPlayFast, menu.btnPlay }, null);
			// The options, a column under their exit button (the sliders take left and right), Restore and Credits side by side
			// at the bottom; the credits' exit.
			OptionsMenu options = Find<OptionsMenu>();
			dfControl[] column = OptionsColumn(options);
			for (int i = 0; i < column.Length; i++)
				MetaNavigation(column[i], null, i == column.Length - 1 ? new[] { options.creditsBtn } : null, i > 0 ? new[] { column[i - 1] } : null,
					i < column.Length - 1 ? new[] { column[i + 1] } : null);
			MetaNavigation(options.creditsBtn, new[] { options.restorePs }, null, new[] { options.recordGifs }, null);
			MetaNavigation(options.credits.exitBtn, null, null, null, null);
			// The set-up screens: Back on the left, the choices in a row, Continue on the right.
			CharSelectMenu chars = Find<CharSelectMenu>();
			ModeMenu mode = Find<ModeMenu>();
			AbilityMenu ability = Find<AbilityMenu>();
			MetaSetupRow(ActiveMenu.Mode, mode.gameObject, new[] { mode.btnCampaign, mode.btnEndless, mode.btnAdvanced },
				mode.btnCampSprite, mode.btnEndSprite, mode.btnAdvanSprite);
			MetaSetupRow(ActiveMenu.Character, chars.gameObject, new[] { chars.maleButton, chars.femaleButton }, chars.maleSprite, chars.femaleSprite);
			MetaSetupRow(ActiveMenu.Controls, chars.gameObject, new[] { chars.joystickButton, chars.tiltButton, chars.vpadButton },
				chars.joystickSprite, chars.tiltSprite, chars.vpadSprite);
			MetaSetupRow(ActiveMenu.Ability, ability.gameObject, new[] { ability.boltButton, ability.blockButton, ability.bombButton,
				ability.shotButton, ability.dashButton, ability.teleportButton }, ability.boltSprite, ability.blockSprite, ability.bombSprite,
				ability.shotSprite, ability.dashSprite, ability.teleportSprite, ability.blockDisabled, ability.bombDisabled, ability.shotDisabled,
				ability.dashDisabled, ability.teleportDisabled);
			MetaNavigation(mode.unlockBuyBtn, null, new[] { Find<UnlockManager>().modeExitBtn }, null, null);	// a locked mode's offer
			MetaNavigation(Find<UnlockManager>().modeExitBtn, new[] { mode.unlockBuyBtn }, null, null, null);
			MetaNavigation(chars.btnBack, null, null, null, null).isMultiBtn = true;
			ControlNavigation cont = MetaNavigation(chars.btnContinue, null, null, null, null);
			cont.isMultiBtn = cont.isCont = true;
			// A readied menu gives the pad its first control (the first of these that takes the focus).
			Dictionary<ActiveMenu, dfControl[]> first = new Dictionary<ActiveMenu, dfControl[]>
			{
				{ ActiveMenu.MainMenu, new[] { menu.btnPlay } }, { ActiveMenu.Options, new[] { options.langDropdown } },
				{ ActiveMenu.Credits, new[] { options.credits.exitBtn } }, { ActiveMenu.Mode, new dfControl[] { mode.btnCampaign, mode.btnCampSprite } },
			};
			FinishPadRun(first);
			FinishPadStores(first);
			GameEvents.readyButtons += readied =>
			{
				dfControl[] controls;
				if (first.TryGetValue(readied, out controls))
					foreach (dfControl c in controls)
					{
						c.Focus();
						if (dfGUIManager.ActiveControl == c)
							break;
					}
			};
		}

		/// <summary>J72 on a run's screens: their gamepad maps, and the first control of each (into first).</summary>
		static void FinishPadRun(Dictionary<ActiveMenu, dfControl[]> first)
		{
			// J72 on a run's screens. The pause menu: Resume above the quests.
			AndroidBackButtonHandler back = Find<AndroidBackButtonHandler>();
			dfControl quests = Find<pauseButton>().questsBtn;
			MetaNavigation(back.pauseExit, null, null, null, new[] { quests });	// the back key's pauseExit is Resume
			MetaNavigation(quests, null, null, new[] { back.pauseExit }, null);
			first[ActiveMenu.Pause] = new[] { back.pauseExit };
			// The continue offer: pay or watch (one of the two shows) above No; its not-enough panel: Get coins beside Back,
			// Get coins focused once the panel is in.
			StoreScript store = Find<StoreScript>();
			foreach (dfButton offer in new[] { store.IAPCostButton, store.IAPVidButton })
				MetaNavigation(offer, null, null, null, new[] { store.IAPExitButton });
			MetaNavigation(store.IAPExitButton, null, null, new[] { store.IAPCostButton, store.IAPVidButton }, null);
			dfButton getCoins = GameHost.FindAny("ContinueGetCoins").GetComponent<dfButton>();
			MetaNavigation(getCoins, null, new[] { back.notEnoughCoinsExit }, null, null);
			MetaNavigation(back.notEnoughCoinsExit, new[] { getCoins }, null, null, null);
			Bind(store.IAPbrokeIn, "TweenCompleted", getCoins, "Focus");
			first[ActiveMenu.NotEnoughCoins] = new[] { getCoins };
			// The score screen: the pad's skip during the tally, its Try Again at the end; B leaves to the main menu.
			ScoreCalculator score = Scripts.GetComponent<ScoreCalculator>();
			MetaNavigation(score.joystickBtn, null, null, null, null);
			first[ActiveMenu.Score] = new[] { score.joystickBtn };
			MetaBind(score.joystickBtnEnd, "Click", score, "TryAgainButtonPressed", "TryAgainPad");
			MetaNavigation(score.joystickBtnEnd, null, null, null, null);
			back.scoreExit = score.backBtn;
			// The coin doubler's offer: the video above No thanks.
			CoinDoublerScript doubler = Find<CoinDoublerScript>();
			MetaNavigation(doubler.videoBtn, null, null, null, new[] { doubler.exitBtn });
			MetaNavigation(doubler.exitBtn, null, null, new[] { doubler.videoBtn }, null);
		}

		/// <summary>The options' controls in their column, top to bottom (Credits stands beside the last).</summary>
		static dfControl[] OptionsColumn(OptionsMenu options)
		{
			return new dfControl[] { options.exitBtn, options.langDropdown, options.sensSlider, options.musicSlider, options.soundSlider,
				options.skipTutorial, options.recordGifs, options.spinClockwise, options.restorePs };
		}

		/// <summary>A set-up screen's row: a choice's button and the sprite that stands for it once chosen (which the menu
		/// focuses) share its neighbours, and so does the sprite of a locked choice (the ability screen gives those of the choices
		/// after the first, never locked, after the chosen ones); a hidden control passes the focus on to the next one along;
		/// the shared Back and Continue find theirs by menu.</summary>
		static void MetaSetupRow(ActiveMenu menu, GameObject holder, dfButton[] buttons, params dfSprite[] chosen)
		{
			CharSelectMenu chars = Find<CharSelectMenu>();
			for (int i = 0; i < buttons.Length; i++)
			{
				chosen[i].CanFocus = true;
				dfControl[] left = MetaAlong(buttons, chosen, i - 1, -1).Take(2).Append(chars.btnBack).ToArray();
				dfControl[] right = MetaAlong(buttons, chosen, i + 1, 1).Take(3).Append(chars.btnContinue).ToArray();
				MetaNavigation(buttons[i], left, right, null, null);
				MetaNavigation(chosen[i], left, right, null, null);
				if (i > 0 && chosen.Length > buttons.Length)
				{
					chosen[buttons.Length + i - 1].CanFocus = true;
					MetaNavigation(chosen[buttons.Length + i - 1], left, right, null, null);
				}
			}
			MultiMenuButton shared = holder.AddComponent<MultiMenuButton>();
			shared.menu = menu;
			shared.backRight = buttons[0];
			shared.backRightAlt = chosen[0];
			dfControl[] fromContinue = MetaAlong(buttons, chosen, buttons.Length - 1, -1).Take(2).Append(chars.btnBack).ToArray();
			shared.contLeft = fromContinue[0];
			shared.contLeftAlt = fromContinue[1];
			shared.contLeftAlt2 = fromContinue[2];
		}

		/// <summary>The choices from one on, one way along the row: each one's button, its locked sprite (where given), then its
		/// sprite once chosen (the one of these that shows takes the focus).</summary>
		static IEnumerable<dfControl> MetaAlong(dfButton[] buttons, dfSprite[] sprites, int from, int step)
		{
			for (int i = from; i >= 0 && i < buttons.Length; i += step)
			{
				yield return buttons[i];
				if (i > 0 && sprites.Length > buttons.Length)
					yield return sprites[buttons.Length + i - 1];
				yield return sprites[i];
			}
		}

		/// <summary>J72: the stores', the unlock offers' and the popups' gamepad maps, the pad-only buttons' bindings, and the
		/// first control of each (into first).</summary>
		static void FinishPadStores(Dictionary<ActiveMenu, dfControl[]> first)
		{
			// The old man's shop: the pad's buttons stand for the goods' rows, top to bottom (JoystickButton1-5 press the good in
			// that row; the fifth row is there only while the fifth good, the heart, is), below Exit, More coins and Watch a video
			// in a row; its not-enough panel: the video and More coins side by side, Back below.
			StoreScript shop = Find<StoreScript>();
			dfButton exit = GameHost.FindAny("ShopExit").GetComponent<dfButton>();
			dfButton[] rows = { shop.joystickBtn1, shop.joystickBtn2, shop.joystickBtn3, shop.joystickBtn4, shop.joystickBtn5 };
			for (int i = 0; i < rows.Length; i++)
			{
				rows[i].transform.SetParent(i < 4 ? shop.storeMainSprite.transform : shop.itemDialog5.transform, false);
				MetaBind(rows[i], "Click", shop, "JoystickButton" + (i + 1), "ShopPad" + (i + 1));
				MetaNavigation(rows[i], new[] { exit }, null, new[] { i > 0 ? rows[i - 1] : exit }, i < 4 ? new[] { rows[i + 1] } : null);
			}
			MetaNavigation(exit, null, new[] { shop.baseMoreCoinsBtn }, null, new[] { rows[0] });
			MetaNavigation(shop.baseMoreCoinsBtn, new[] { exit }, new[] { shop.baseWatchVidBtn }, null, new[] { rows[0] });
			MetaNavigation(shop.baseWatchVidBtn, new[] { shop.baseMoreCoinsBtn }, null, null, new[] { rows[0] });
			dfButton getCoins = GameHost.FindAny("ShopNotEnoughGetCoins").GetComponent<dfButton>();
			MetaNavigation(shop.notEnoughCoinsVidBtn, null, new[] { getCoins }, null, new[] { shop.ButtonReturn });
			MetaNavigation(getCoins, new[] { shop.notEnoughCoinsVidBtn }, null, null, new[] { shop.ButtonReturn });
			MetaNavigation(shop.ButtonReturn, null, null, new dfControl[] { shop.notEnoughCoinsVidBtn, getCoins }, null);
			first[ActiveMenu.ItemStore] = new[] { rows[0] };
			first[ActiveMenu.ItemStoreNotEnough] = new[] { shop.notEnoughCoinsVidBtn, getCoins };
			// The gold store: the pad's buttons stand for the goods' rows (JoystickButton1-5), Exit beside them; the purchase
			// panel's OK; the premium upsell's Buy and Close.
			GoldStoreScript gold = Find<GoldStoreScript>();
			dfButton goldExit = GameHost.FindAny("GoldStoreExit").GetComponent<dfButton>();
			dfButton[] goods = { gold.joystickBtn1, gold.joystickBtn2, gold.joystickBtn3, gold.joystickBtn4, gold.joystickBtn5 };
			for (int i = 0; i < goods.Length; i++)
			{
				goods[i].transform.SetParent(gold.storeMainSprite.transform, false);
				MetaBind(goods[i], "Click", gold, "JoystickButton" + (i + 1), "GoldPad" + (i + 1));
				MetaNavigation(goods[i], new[] { goldExit }, new[] { goldExit }, new[] { i > 0 ? goods[i - 1] : goldExit }, i < 4 ? new[] { goods[i + 1] } : null);
			}
			MetaNavigation(goldExit, new[] { goods[0] }, new[] { goods[0] }, null, new[] { goods[0] });
			MetaNavigation(gold.ButtonReturn2, null, null, null, null);
			dfButton upsellBuy = GameHost.FindAny("PremiumUpsellBuy").GetComponent<dfButton>();
			dfButton upsellClose = GameHost.FindAny("PremiumUpsellClose").GetComponent<dfButton>();
			MetaNavigation(upsellBuy, null, new[] { upsellClose }, new[] { upsellClose }, null);
			MetaNavigation(upsellClose, new[] { upsellBuy }, null, null, new[] { upsellBuy });
			first[ActiveMenu.PremiumUpsell] = new[] { upsellBuy };
			// A locked ability's offer (the teleport's: Buy and Premium side by side) readies the pad once in; Exit below.
			AbilityMenu ability = Find<AbilityMenu>();
			MetaBind(ability.unlockIn, "TweenCompleted", ability, "UnlockInDone", null);
			dfControl[] buys = { ability.buyButtonCenter, ability.buyButton }, exits = { ability.unlockExitBtn, ability.unlockTeleExitBtn };
			foreach (dfControl buy in buys)
				MetaNavigation(buy, null, new[] { ability.premiumBtn }, null, exits);
			MetaNavigation(ability.premiumBtn, buys, null, null, exits);
			foreach (dfControl back in exits)
				MetaNavigation(back, null, null, buys.Append(ability.premiumBtn).ToArray(), null);
			first[ActiveMenu.AbilityUnlock] = buys;
			first[ActiveMenu.TeleUnlock] = new[] { ability.buyButton };
			// The quest skip panel (the shop's too: its not-enough exit goes back to it while it shows; off until a skip opens
			// it), its Buy above its Exit; the rewarded video's result and the gift notification, one control each.
			UnlockManager unlock = Find<UnlockManager>();
			shop.questSkipPanel = unlock.questSkipPanel;
			unlock.questSkipPanel.IsVisible = false;
			dfButton skipBuy = GameHost.FindAny("QuestSkipBuy").GetComponent<dfButton>();
			MetaNavigation(skipBuy, null, null, null, new[] { unlock.exitButton });
			MetaNavigation(unlock.exitButton, null, null, new[] { skipBuy }, null);
			first[ActiveMenu.QuestSkip] = new[] { skipBuy };
			first[ActiveMenu.QuestsPresent] = new[] { unlock.joystickPlayBtn };
			AdManager ads = Find<AdManager>();
			MetaBind(ads.joystickBtn, "Click", ads, "TouchDetect", "AdResultPad");
			MetaNavigation(ads.joystickBtn, null, null, null, null);
			first[ActiveMenu.EndAd] = new[] { ads.joystickBtn };
			dfSprite gift = Find<GiftTimer>().giftAvailSprite;
			gift.CanFocus = true;
			MetaNavigation(gift, null, null, null, null);
			first[ActiveMenu.NotificationGift] = new[] { gift };
		}

		static void FinishQuests()
		{
			UnlockManager unlock = Find<UnlockManager>();
			MetaBind(unlock.skipButton1, "Click", unlock, "SkipQuestPresentationButtonHit", null);
			MetaBind(unlock.button1, "Click", unlock, "SkipQuest1", "QuestSkip1");
			MetaBind(unlock.button2, "Click", unlock, "SkipQuest2", "QuestSkip2");
			MetaBind(unlock.button3, "Click", unlock, "SkipQuest3", "QuestSkip3");
			MetaBind(Control<dfButton>("QuestSkipBuy", unlock.buySection.gameObject), "Click", unlock, "BuySkipQuest", null);
			MetaBind(unlock.exitButton, "Click", unlock, "ExitSkipQuest", "QuestSkipExit");
			// What the tweens call back when done.
			MetaBind(unlock.startIn, "TweenCompleted", unlock, "StartInTweenDone", null);
			MetaBind(unlock.startOut, "TweenCompleted", unlock, "StartOutDone", null);
			MetaBind(unlock.quest1In, "TweenCompleted", unlock, "Quest1InDone", null);
			MetaBind(unlock.quest2In, "TweenCompleted", unlock, "Quest2InDone", null);
			MetaBind(unlock.quest3In, "TweenCompleted", unlock, "Quest3InDone", null);
			MetaBind(unlock.questResult1In, "TweenCompleted", unlock, "Quest1ResultsInDone", null);
			MetaBind(unlock.questResult2In, "TweenCompleted", unlock, "Quest2ResultsInDone", null);
			MetaBind(unlock.questResult3In, "TweenCompleted", unlock, "Quest3ResultsInDone", null);
			MetaBind(unlock.resultsIn, "TweenCompleted", unlock, "ResultsInComplete", null);
			MetaBind(unlock.resultsOut, "TweenCompleted", unlock, "QuestResultsMoveOutDone", null);
			MetaBind(unlock.unlockSectionIn, "TweenCompleted", unlock, "UnlockSectionInDone", null);
			MetaBind(unlock.skipPanelIn, "TweenCompleted", unlock, "SkipPanelExitInDone", null);
			MetaBind(unlock.skipPanelOut, "TweenCompleted", unlock, "SkipPanelExitDone", null);
		}

		/// <summary>Binds as the scene does (Bind), and names the object as a player presses it.</summary>
		static void MetaBind(Component source, string evt, Component target, string method, string name)
		{
			if (name != null)
				source.gameObject.name = name;
			Bind(source, evt, target, method);
		}

		/// <summary>A control's gamepad neighbours (pressed with Click): each way's controls are tried in turn while the focus
		/// stays (the last one stands for the fallbacks left over).</summary>
		static ControlNavigation MetaNavigation(dfControl control, dfControl[] left, dfControl[] right, dfControl[] up, dfControl[] down)
		{
			ControlNavigation nav = control.gameObject.AddComponent<ControlNavigation>();
			nav.SelectOnLeft = MetaNth(left, 0);
			nav.SelectOnLeftState2 = MetaNth(left, 1);
			nav.SelectOnLeftState3 = MetaNth(left, 2);
			nav.SelectOnRight = MetaNth(right, 0);
			nav.SelectOnRightState2 = MetaNth(right, 1);
			nav.SelectOnRightState3 = MetaNth(right, 2);
			nav.SelectOnRightState4 = MetaNth(right, 3);
			nav.SelectOnUp = MetaNth(up, 0);
			nav.SelectOnUpState2 = MetaNth(up, 1);
			nav.SelectOnUpState3 = MetaNth(up, 2);
			nav.SelectOnDown = MetaNth(down, 0);
			nav.SelectOnDownState2 = MetaNth(down, 1);
			nav.SelectOnDownState3 = MetaNth(down, 2);
			nav.useOnClick = true;
			nav.ignoreNull = true;
			return nav;
		}

		static dfControl MetaNth(dfControl[] controls, int i)
		{
			return controls == null ? null : controls[System.Math.Min(i, controls.Length - 1)];
		}

		static T[] MetaControls<T>(string name, GameObject parent, int count) where T : dfControl
		{
			T[] controls = new T[count];
			for (int i = 0; i < count; i++)
				controls[i] = Control<T>(name + i, parent);
			return controls;
		}
	}
}
