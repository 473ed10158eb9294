/*
 * Runs the in-game item store and a coin-priced revive offer shown on death. StoreEnable pauses
 * time, picks one ability, one weapon and one potion (a stored latest unlock first, otherwise at
 * random), fills five item panels through SetupItems, reorders them through ShuffleItems so locked
 * items sink to the bottom, and tweens the store in; StoreOut and StoreOutTweenDone undo this and
 * restore time. Each OnButtonNHit checks the "dk_coins" balance in SPrefs. It then opens the
 * not-enough-coins panel, or deducts the coins and plays the BuyResults coroutine, or, for potions
 * with both inventory slots filled, opens the full-inventory chooser. Gamepad presses reach the
 * same handlers through a delegate list rebuilt in display order, and DeathIAP, DeathIAPPurchase
 * and DeathIAPOut drive the revive panel, whose price rises with each offer dismissed in a run.
 */
using UnityEngine;
using System.Collections;
using DK;
using UnityEngine.Analytics;
using DarkTonic.MasterAudio;
using UnityEngine.Purchasing;
using System;
using System.Collections.Generic;
using InControl;
using Firebase.Analytics;
using DG.Tweening;

public class StoreScript : MonoBehaviour {

	//Main sprite for the store. most items attach to this via tweens.
	public dfSprite storeMainSprite;
	/// <summary>
	/// Its visibility is one of the checks NotEnoughCashTweenDone uses to decide whether to revert
	/// the menu stack or return to the quest skip menu.
	/// </summary>
	public dfSprite questSkipPanel;
	//Tweens for the store coming in and out of view.
	public dfTweenVector3 storeIn;
	public dfTweenVector3 storeOut;
	//Buy buttons. One per item. gold only. root object only. for now
	public dfButton buyButton1;
	public dfButton buyButton2;
	public dfButton buyButton3;
	public dfButton buyButton4;
	public dfButton buyButton5;
	//The label that sits on top of the buy buttons saying 'BUY'. Special consideration for locked items later. 
	public dfLabel buyLabel1;
	public dfLabel buyLabel2;
	public dfLabel buyLabel3;
	public dfLabel buyLabel4;
	public dfLabel buyLabel5;
	//The button to the left of the title in the item/ability store, works as a mechanism to reopen the store from the shop.
	public dfSprite buttonPremium;
	//The Icons that are a part of the buy buttons. Used for the thumbnail of the item.
	public dfButton iconButton1;
	public dfButton iconButton2;
	public dfButton iconButton3;
	public dfButton iconButton4;
	public dfButton iconButton5;

	//the locked icons that overlay the button icons, along with greying of the button itself.
	public dfSprite lockIcon1;
	public dfSprite lockIcon2;
	public dfSprite lockIcon3;
	public dfSprite lockIcon4;
	public dfSprite lockIcon5;

	//locked icon for description panel
	public dfSprite lockedIcon;
	/// <summary>
	/// Sprite put into an item's icon when that item is locked; lockedDescriptionKey is the dialog
	/// key used for the locked item's description text.
	/// </summary>
	public string lockedSpriteName;
	public int lockedDescriptionKey;

	//the panels that fit behind an item to describe it.
	public dfSprite buyPanel1;
	public dfSprite buyPanel2;
	public dfSprite buyPanel3;
	public dfSprite buyPanel4;
	public dfSprite buyPanel5;

	//joysticks btns

	public dfButton joystickBtn1;
	public dfButton joystickBtn2;
	public dfButton joystickBtn3;
	public dfButton joystickBtn4;
	public dfButton joystickBtn5;

	/// <summary>
	/// strings and stuffs
	/// </summary>
	public string buyUnlockedString;
	/// <summary>
	/// buyUnlockedString and buyLockedString are sprite names, not text: SetupItems assigns one of
	/// them to the buyPanel background of slots 2 to 4.
	/// </summary>
	public string buyLockedString;
	/// <summary>
	/// Loaded from the dialog dictionary in LoadLabels and shown on the buy label of any locked
	/// slot.
	/// </summary>
	string lockedButtonText;
	/// <summary>
	/// Set in OnButton3Hit before EquipWeapon, so that call instantiates a copy and deactivates the
	/// old weapon; StoreOut skips re-equipping the current weapon while it is set and clears it
	/// afterwards.
	/// </summary>
	bool weaponToEquip = false;

	/// <summary>
	/// containers for the item description
	/// </summary>
	//the panels we need to tween in and out.
	public dfSprite itemDialog1;
	public dfSprite itemDialog2;
	public dfSprite itemDialog3;
	public dfSprite itemDialog4;
	public dfSprite itemDialog5;
	//the icons inside those panels that we need to change.
	public dfSprite itemIcon1;
	public dfSprite itemIcon2;
	public dfSprite itemIcon3;
	public dfSprite itemIcon4;
	public dfSprite itemIcon5;
	//the text labels that need to be changed.
	public dfLabel itemName1;
	public dfLabel itemDesc1;
	public dfLabel itemCost1;

	public dfLabel itemName2;
	public dfLabel itemDesc2;
	public dfLabel itemCost2;

	public dfLabel itemName3;
	public dfLabel itemDesc3;
	public dfLabel itemCost3;

	public dfLabel itemName4;
	public dfLabel itemDesc4;
	public dfLabel itemCost4;

	public dfLabel itemName5;
	public dfLabel itemDesc5;
	public dfLabel itemCost5;

	/// <summary>
	/// Static so other scripts can read it; true from StoreEnable until StoreOutTweenDone.
	/// </summary>
	public static bool storeActive = false;

	/// <summary>
	/// Icon for slot 5, the heart heal item, used both on the panel and on the purchase result.
	/// </summary>
	public string heartSpriteName;

	//indicator of locked state for ability/weapon/potion
	bool abilityLocked;
	bool potionLocked;
	bool weaponLocked;

	//labels in global store namespace
	public dfLabel LabelThanks;
	public dfLabel LabelSupport;
	public dfLabel shopLabel;
	public dfLabel playerCoins;
	public dfLabel LabelSorry;
	public dfLabel labelNotEnoughMoney;
	public dfLabel labelGetMoreQuestion;
	public dfButton ButtonReturn;

	//labels for not enough coins
	public dfLabel labelGetMoreCoins_NotEnoughScreen;
	public dfLabel labelWatchVid_NotEnoughScreen;
	public dfLabel labelWatchVid_NotEnoughScreen2;
	//hopefully the only duplicated labels
	public dfLabel labelGetMoreCoins;
	public dfLabel labelGetMoreCoins2;
	public dfLabel labelWatchVid;
	public dfLabel deathIAPvideo;

	//button on the not enough coins screen that watches video
	public dfButton notEnoughCoinsVidBtn;

	//Default versions of cool stuffs.

	public PickupStats defaultPotion;
	public WeaponStats defaultWeapon;
	public SpecialAbilityData defaultAbility;

	//stuffs package
	public dfSprite fullCover; //coverspriteitembuy
	public dfSprite fullCovStore; //coverspriteendad
	public dfSprite thankYou; //thankyoursprite
	public dfSprite backgroundCover;
	public dfSprite screenCover;
	public dfTweenFloat coverIn;
	public dfTweenFloat covStoreIn;
	public dfTweenFloat covStoreOut;
	public dfTweenFloat coverOut;
	public dfTweenFloat brokeIn;
	public dfTweenFloat brokeOut;
	public dfTweenFloat thanksIn;
	public dfTweenFloat thanksOut;
	public dfTweenFloat backgroundIn;
	public dfTweenFloat backgroundOut;
	int coverZOrder;

	/// <summary>
	/// Looked up by the "Weapon" tag in StoreEnable; PickWeapon rerolls until its pick has a
	/// different descriptionKey from this one.
	/// </summary>
	WeaponStats currentWeapon;
	WeaponStats storeWeapon;

	/// <summary>
	/// Fixed item for slot 1; it is never locked and, when bought with a full inventory,
	/// ReplaceItem1 and ReplaceItem2 store it as PickupType.Health.
	/// </summary>
	public PickupStats healPotion;
	PickupStats storePotion;

	SpecialAbilityData purchasedAbility;
	SpecialAbilityData storeAbility;
	public SpecialAbilityUI specialUI;

	/// <summary>
	/// 1 when the heal potion of slot 1 went to the full-inventory chooser, 2 for the store potion
	/// of slot 2; ReplaceItem1 and ReplaceItem2 branch on it. StoreEnable resets it to 0.
	/// </summary>
	int purchasedItem;

	/// <summary>
	/// Set only by CancelPurchase, so FullInventoryTweenOutDone hides the cover and chooser only
	/// when the chooser closed by cancelling.
	/// </summary>
	bool bCancelPurchase;
	/// <summary>
	/// While true, SetupItems skips ShuffleItems and BringInStore does not play the storeIn tween.
	/// </summary>
	bool bDontShuffle;

	//stuffs for the purchase happend
	public dfLabel buySuccessItemName; 
	public dfLabel labelYouPurchased;
	public dfLabel labelEquipped;
	public dfSprite buySuccessIcon;
	public dfSprite buySuccessMain;
	public dfSprite buySuccessScroll;
	public dfTweenFloat buySuccessIn;
	public dfTweenFloat buySuccessOut;
	public dfTweenFloat scrollOpacIn;
	public dfTweenFloat itemNameIn;
	public dfTweenFloat itemIconIn;
	public dfButton successReturnBtn;
	/// <summary>
	/// BuyResults spawns this through PoolBoss at fwPos[0] and fwPos[1], so fwPos needs at least
	/// two entries.
	/// </summary>
	public Transform fwPrefab; //fireworks!
	public Transform[] fwPos;

	//items for full inventory
	public dfSprite fullInventoryMain;
	public dfSprite fullInvenItem1;
	public dfSprite fullInvenItem2;
	public dfLabel fullInvenItemName1;
	public dfLabel fullInvenItemName2;
	public dfLabel labelFullInventory;
	public dfLabel labelItemPick;
	public dfLabel labelCancelPurchase;
	public dfButton fullInvenCancelButton;
	public dfTweenFloat fullInventoryIn;
	public dfTweenFloat fullInventoryOut;
	public dfLabel fullInCancelLabel;

	//not enough gold crap
	public dfSprite notEnoughGold;

	public string fireworksSound = "Lich Fireball 07 B Echo";
	public string scrollSound = "GUI Logo Back In";

	/// <summary>
	/// Seconds, measured in real time, that BuyResults keeps the bought item's icon and name up
	/// before fading; real time is used because the store runs with Time.timeScale at 0.
	/// </summary>
	public float buyHoldTime = 2f;

	/// <summary>
	/// Cached copy of the "dk_coins" value, refreshed by RefreshStoreGoldCount and shown in
	/// playerCoins.
	/// </summary>
	int goldCount;

	public dfSprite mainMenu;

	//unlock clauses.
	//if true, needs unlock. checks in order listed.
	public bool abilityUnlocks;

	public ActiveUIControl auic;
	public GameEvents events;
	public UnlockManager unlockMan;
	public AppOptions options;
	public InventoryManager im;
	public RotateSword rs;
	public UIIndicatorCop uiCop;
	AdManager adManager;
	public AbilityMenu abilityM;
	public PlayerControl pc;
	/// <summary>
	/// Candidate pools for the random picks. Each pick is looked up in unlockMan.rewardGameObjects
	/// to find its entry in localUnlocks, which decides whether it shows as locked.
	/// </summary>
	public List<GameObject> abilityList;
	public List<GameObject> weaponList;
	public List<GameObject> potionList;

	/// <summary>
	/// Free target positions used by ShuffleItems; entries are removed as slots take them, so it
	/// starts empty again on every call.
	/// </summary>
	List<Vector3> itemPositions;
	/// <summary>
	/// One flag per slot, index 0 to 4 for slots 1 to 5; SetupItems always sets indexes 0 and 4 to
	/// false and fills 1 to 3 from the lock flags.
	/// </summary>
	bool[] itemsLocked;

	int abilityPosition;
	/// <summary>
	/// OnButton3Hit equips and logs weaponList[weaponPosition], so this index, which PickWeapon
	/// assigns only in its random branch, decides what the player gets.
	/// </summary>
	int weaponPosition;
	int potionPosition;

	/// <summary>
	/// Text shown on a buy label once bought; each buy handler compares its label to it, so a slot
	/// cannot be bought twice until SetupButtons or CancelPurchase restores buyString.
	/// </summary>
	string boughtString;
	string buyString;
	/// <summary>
	/// Captured from buyLabel1 in Start before anything changes it; locked and bought labels use
	/// 2.6 instead, and SetupButtons and CancelPurchase put this value back.
	/// </summary>
	float defaultTextScale;

	public StoreSounds sounds;

	int zOrderHolder;

	bool notEnoughCoins;

	//death iap crap
	public dfPanel deathIAP;
	public dfButton IAPCostButton;
	public dfButton IAPVidButton;
	public dfButton IAPExitButton;
	public dfTweenFloat deathIn;
	public dfTweenFloat deathOut;
	public dfLabel deathCostLabel;
	public dfLabel deathHeader;
	public dfLabel deathDescription;
	string deathDescCost;
	string deathDescVid;
	public dfTweenVector2 resGrow;
	public dfSprite resIcon;
	/// <summary>
	/// Baseline size of resIcon: taken in Start, taken again in DeathIAPPurchase just before
	/// resGrow enlarges the icon, and written back in HandlegameReset, DeathIAP and
	/// DeathOutTweenDone.
	/// </summary>
	Vector2 resSize;

	//not enough gold for IAP items
	public dfSprite IAPnotEnoughGold;
	public dfSprite IAPfullCovStore;
	public dfTweenFloat IAPbrokeIn;
	public dfTweenFloat IAPbrokeOut;
	public dfTweenFloat IAPcovStoreIn;
	public dfTweenFloat IAPcovStoreOut;
	/// <summary>
	/// Captured once in Start from IAPnotEnoughGold's z-order.
	/// </summary>
	int iapZorder;

	//extra stuffs
	public bool modeSelectIAP;
	public bool onDeathIAP; //called from the world when a bought item is spawned on the death menu
	public int onDeathZOrder;
	public bool questSkipNotEnough; //this will call the not enough coin screens from the quest skip.
	List<GameObject> storeItems;

	/// <summary>
	/// Counts how many times DeathIAPOut has run since the last game reset; DeathIAP adds 250 coins
	/// to the base price for each.
	/// </summary>
	internal int deathIAPCount;
	internal int deathIAPCost;
	/// <summary>
	/// Coin price of the slot 5 heart heal.
	/// </summary>
	public int heartCoinsCost = 300;

	/// <summary>
	/// Guard so DeathIAPOut's closing work runs once per opening; DeathOutTweenDone clears it when
	/// the out tween finishes.
	/// </summary>
	private bool deathInProg;

	public bool questSkipCall;

	public dfScrollPanel scrollPanel;

	//unlock panels
	public dfSprite modeUnlockSprite;
	public dfSprite abilUnlockSprite;
	public dfSprite premiumSprite;
	public dfButton premiumJstickBtn;

	/// <summary>
	/// True when DeathIAP showed the video button instead of the cost button; DeathInTweenDone
	/// gives gamepad focus to whichever was shown.
	/// </summary>
	bool deathIAPvid;

	public dfSprite deathIAPcover;

	public dfPanel hudRoot;

	GoldStoreScript gs;

	public dfLabel welcomeLabel;
	public dfLabel levelNameLabel;
	/// <summary>
	/// Remembers that StoreEnable hid the welcome and level labels, so StoreOut shows them again
	/// only in that case.
	/// </summary>
	bool levelLabelHidden;

	public HealthScript hscript;

	public dfSprite bottomMarker;
	/// <summary>
	/// Bottom marker position captured in Start; ShuffleItems moves the marker down by bottomOffset
	/// in y when the heart slot is hidden and back otherwise.
	/// </summary>
	Vector3 originalBottomPos;
	public int bottomOffset;

	/// <summary>
	/// Captured in Awake before any scrolling, so each StoreEnable can put the scroll panel back at
	/// its starting place.
	/// </summary>
	Vector3 initialScrollPanelPos;

	//base more coins button and watch vid button
	public dfButton baseMoreCoinsBtn;
	public dfButton baseWatchVidBtn;

	/// <summary>
	/// Handlers in on-screen order after a shuffle; JoystickButtonN invokes entry N-1, so joystick
	/// button 1 always triggers whichever item sits at the top.
	/// </summary>
	List<StoreJoystickMethods> joystickButtonMethods;
	/// <summary>
	/// Last gamepad button pressed, passed to MenuState so focus returns to it after the store or
	/// the not-enough-coins panel comes back.
	/// </summary>
	dfControl previousControl;

	/// <summary>
	/// Localized text by numeric key, read from the "Dict" object. retrievedText is shared scratch
	/// for every lookup; Dictionary.TryGetValue sets it to null on a missing key, so a label would
	/// receive null.
	/// </summary>
	Dictionary<int, string> textStrings;
	string retrievedText;

	delegate void StoreJoystickMethods();

	/// <summary>
	/// Runs before Start; the captured scroll position and the GoldStoreScript found by tag are
	/// used later by StoreEnable, StoreButton and the IAP methods.
	/// </summary>
	void Awake() {
		initialScrollPanelPos = scrollPanel.Position;
		gs = GameObject.FindGameObjectWithTag("GoldStore").GetComponent<GoldStoreScript>();
	}

	// Use this for initialization
	void Start () {
		// These two lines index rewardGameObjects[18] and abilityList[5] for logging, so they need
		// at least 19 reward objects and 6 abilities to run.
		DLog.Log("Name1: " + unlockMan.rewardGameObjects[18].name + " Name2: " + abilityList[5].name);
		DLog.Log("Testing: " + (this.unlockMan.rewardGameObjects[18] == this.abilityList[5]));
		levelLabelHidden = false;
		storeItems = new List<GameObject>();
		// Five flags, one per item slot, read by ShuffleItems.
		itemsLocked = new bool[5];
		this.IAPnotEnoughGold.enabled = false;
		iapZorder = this.IAPnotEnoughGold.ZOrder;
		adManager = GameObject.FindGameObjectWithTag("Scripts2").GetComponent<AdManager>();
		resSize = resIcon.Size;
		// Read here, before SetupItems ever sets a label to 2.6, so it holds the designed scale.
		defaultTextScale = this.buyLabel1.TextScale;
		DLog.Log("Text scale default: " + defaultTextScale);
		this.joystickButtonMethods = new List<StoreJoystickMethods>();
		this.lockIcon1.IsVisible = false;
		this.lockIcon2.IsVisible = false;
		this.lockIcon3.IsVisible = false;
		this.lockIcon4.IsVisible = false;
		this.lockIcon5.IsVisible = false;
		// Fills labels and the buy, bought and locked strings that SetupButtons and SetupItems use
		// later.
		LoadLabels();

		originalBottomPos = this.bottomMarker.Position;
	}

	/// <summary>
	/// Hooks coin changes to the coin label, a game reset to the revive offer reset, and a language
	/// change to reloading all labels.
	/// </summary>
	void OnEnable()
	{
		GameEvents.currencyChangedNoUpdate += HandleCurrencyChange;
		GameEvents.gameReset += HandlegameReset;
		GameEvents.changedLanguage += LoadLabels;
	}

	/// <summary>
	/// Starts a new run's revive offer from scratch: with deathIAPCount at 0 the next DeathIAP
	/// charges the base price and may offer the video again.
	/// </summary>
	void HandlegameReset()
	{
		deathIAPvid = false;
		levelLabelHidden = false;
		this.onDeathIAP = false;
		DLog.Log("DeathIAPCount: Setting death iap count to zero");
		deathIAPCount = 0;
		resIcon.Size = resSize;
	} 

	void OnDisable()
	{
		GameEvents.currencyChangedNoUpdate -= HandleCurrencyChange;
		GameEvents.changedLanguage -= LoadLabels;
	}

	void HandleCurrencyChange()
	{
		RefreshStoreGoldCount();
	}
	/// <summary>
	/// Places the five item panels: unlocked items take free positions from the top down, locked
	/// items from the bottom up. Example with every slot shown and itemsLocked [F,T,F,T,F] over
	/// positions P1..P5: slot1 takes P1, slot2 (locked) takes P5, slot3 takes P2, slot4 (locked)
	/// takes P4, slot5 takes P3, giving top-to-bottom order 1,3,5,4,2. On gamepad the delegate list
	/// is rebuilt as unlocked ids [0,2,4] then locked ids [3,1], matching that order.
	/// </summary>
	void ShuffleItems() {
		bool hpMaxed = true;
		// Despite its name, hpMaxed ends up false when hp equals maxHP; then the heart slot is
		// hidden and made non-interactive and only four panels take part.
		if (hscript.hp == hscript.maxHP) {
			hpMaxed = false;
			itemDialog5.IsVisible = false;
			buyButton5.IsInteractive = false;
		} else {
			itemDialog5.IsVisible = true;
			buyButton5.IsInteractive = true;
		}
		//possible positions. Empty, will add set positions.
		itemPositions = new List<Vector3>();
		itemPositions.Add(itemDialog1.Position);
		itemPositions.Add(itemDialog2.Position);
		itemPositions.Add(itemDialog3.Position);
		itemPositions.Add(itemDialog4.Position);
		if (hpMaxed)
			itemPositions.Add(itemDialog5.Position);

		List<int> unlockedItemsID = new List<int>();
		List<int> lockedItemsID = new List<int>();
		dfSprite[] itemArray;
		if (hpMaxed) {
			itemArray = new dfSprite[5];
		} else {
			itemArray = new dfSprite[4];
		}
		itemArray [0] = itemDialog1;
		itemArray [1] = itemDialog2;
		itemArray [2] = itemDialog3;
		itemArray [3] = itemDialog4;
		if (hpMaxed)
			itemArray [4] = itemDialog5;

		// Only the gamepad path rebuilds the delegate list, since only JoystickButtonN reads it.
		if (AppOptions.controls == (int)ControlScheme.Gamepad) {
			joystickButtonMethods.Clear();
		}

		//put it in the right spots based on whether its locked or not

		for (int i = 0, iMax = itemPositions.Count; i < iMax; i++) {
			DLog.Log("For i: " + i + " Item locked?: " + itemsLocked[i]);
			if (itemsLocked[i]) {
				DLog.Log("ItemPositions.Count: " + itemPositions.Count);
				// Locked items take the last free position, then remove it, so each further locked
				// item lands one place higher.
				Vector3 thatPos = itemPositions[itemPositions.Count - 1];
				DLog.Log("I is: " + i);
				DLog.Log("Item: " + itemArray[i].name +
					 " Moving to position: " + (itemPositions.Count - 1));
				itemArray[i].Position = thatPos;
				// Inserting at the front reverses the order, so locked ids read top to bottom once
				// the unlocked ids are placed before them.
				lockedItemsID.Insert(0, i);
				itemPositions.Remove(thatPos);
			} else {
				unlockedItemsID.Add(i);
				itemArray[i].Position = itemPositions[0];
				itemPositions.Remove(itemPositions[0]);
			}
		}
		// Unlocked handlers are added before locked ones, matching the top-down layout built
		// above.
		if (AppOptions.controls == (int)ControlScheme.Gamepad) {
			DLog.Log("Beginning: ");
			for (int z = 0; z < unlockedItemsID.Count; z++) {
				JoystickSwitch(unlockedItemsID[z]);
			}

			DLog.Log("End: ");
			for (int h = 0; h < lockedItemsID.Count; h++) {
				JoystickSwitch(lockedItemsID[h]);
			}
		}

		// With four panels the list is shorter, so the bottom marker moves by bottomOffset to
		// match.
		if (!hpMaxed) {
			bottomMarker.Position = new Vector3(originalBottomPos.x,
			                                    originalBottomPos.y + bottomOffset, originalBottomPos.z);
		} else {
			bottomMarker.Position = originalBottomPos;
		}

	}

	/// <summary>
	/// Appends the click handler for slot index x (0 to 4) to the gamepad list; other values add
	/// nothing.
	/// </summary>
	void JoystickSwitch(int x) {
		switch(x) {
		case 0:
			DLog.Log("adding OnButton1Hit unlocked", Color.green);
			joystickButtonMethods.Add(OnButton1Hit);
			break;
		case 1:
			DLog.Log("adding OnButton2Hit unlocked", Color.green);
			joystickButtonMethods.Add(OnButton2Hit);
			break;
		case 2:
			DLog.Log("adding OnButton3Hit unlocked", Color.green);
			joystickButtonMethods.Add(OnButton3Hit);
			break;
		case 3:
			DLog.Log("adding OnButton4Hit unlocked", Color.green);
			joystickButtonMethods.Add(OnButton4Hit);
			break;
		case 4:
			DLog.Log("adding OnButton5Hit unlocked", Color.green);
			joystickButtonMethods.Add(OnButton5Hit);
			break;
		}
	}


	/// <summary>
	/// Nudges the scroll panel to a small offset, waits 0.2 s of real time (timeScale is 0 while
	/// the store is open), restores the old scroll position, lays the panel out and finally scrolls
	/// to zero. Started from StoreInTweenDone.
	/// </summary>
	IEnumerator ScrollHack() {
		Vector2 origPosition = scrollPanel.ScrollPosition;
		this.scrollPanel.ScrollPosition = new Vector2(0, 0.1f);
		this.scrollPanel.Invalidate();
		float endingTime = Time.realtimeSinceStartup + 0.2f;
		while (Time.realtimeSinceStartup < endingTime)
			yield return null;
		this.scrollPanel.ScrollPosition = origPosition;
		this.scrollPanel.PerformLayout();
		this.scrollPanel.ScrollPosition = Vector2.zero;
		DLog.Log("p: " + this.scrollPanel.Position);
		DLog.Log("ScrollCheck: Does it equal original? " + (this.scrollPanel.Position == initialScrollPanelPos));
		DLog.Log("Scrollpanel pos: " + this.scrollPanel.Position + " Original: " + initialScrollPanelPos);
	}

	/// <summary>
	/// Reads the balance from SPrefs and shows it; also called from LoadLabels and from the
	/// currency changed event.
	/// </summary>
	public void RefreshStoreGoldCount()
	{
		goldCount = SPrefs.GetInt("dk_coins");
		playerCoins.Text = goldCount.ToString();
	}

	/// <summary>
	/// Opens the item store. Hides the level labels, logs the current balance, resets the buy
	/// labels, shows the background cover, picks and lays out the four chosen items, shows or hides
	/// the premium, coin, video and joystick buttons, pauses time, then starts the delayed
	/// slide-in.
	/// </summary>
	public void StoreEnable()
	{
		auic.OnGameStoreEnable();

		pc.controlsEnabled = false;

		if (this.welcomeLabel.IsVisible) {
			this.welcomeLabel.IsVisible = false;
			this.levelNameLabel.IsVisible = false;
			levelLabelHidden = true;
		}

		// Cleared so CancelPurchase cannot reopen a slot from a previous visit.
		fullItemID = 0;
		Analytics.CustomEvent("GoldInStore", new Dictionary<string, object>()
			{
				{"StoreCoinCount", SPrefs.GetInt("dk_coins")  }
			});
		FirebaseAnalytics.LogEvent("coins_in_store", "coins", SPrefs.GetInt("dk_coins"));
		MasterAudio.PlaySoundAndForget(sounds.soundStoreEnter);

		// The inventory manager is fetched again on every opening, before the replace methods may
		// need it.
		im = GameObject.FindGameObjectWithTag("Inventory").GetComponent<InventoryManager>();
		uiCop.DisablePointers();
		gameObject.SetActive(true);
		SetupButtons();
		LoadLabels();

		fullCover.IsVisible = false;
		buySuccessMain.IsVisible = false;
		thankYou.IsVisible = false;
		backgroundCover.IsVisible = false;
		purchasedItem = 0;
		// Keeps the dimming background one layer behind the store sprite.
		backgroundCover.ZOrder = storeMainSprite.ZOrder - 1;
		backgroundCover.IsVisible = true;
		backgroundIn.Play();

		// Must be found before PickWeapon, which compares against its descriptionKey.
		currentWeapon = GameObject.FindGameObjectWithTag("Weapon").GetComponent<WeaponStats>();
		rs = currentWeapon.GetComponent<RotateSword>();

		storeItems.Add(healPotion.gameObject);
		// Order matters: each Pick method checks the highest non-zero LatestUnlock key and zeroes
		// it only when its reward matches that method's category. Example: LatestUnlock3 holds a
		// weapon reward, so PickAbility keeps the default ability, PickWeapon takes the reward and
		// zeroes the key, and PickPotion moves on to LatestUnlock2.
		storeAbility = PickAbility();
		storeItems.Add(storeAbility.gameObject);
		storeWeapon = PickWeapon();
		storeItems.Add(storeWeapon.gameObject);
		storePotion = PickPotion();
		storeItems.Add(storePotion.gameObject);
		// SetupItems needs the three picks and their lock flags set above; it ends by shuffling
		// the panels.
		SetupItems();
		storeActive = true;
		storeMainSprite.enabled = true;
		storeMainSprite.IsVisible = true;


		// With premium owned the premium button is hidden and the coin and video buttons shift to
		// fill its space.
		if (DKUnityIAP.hasPremium) {
			buttonPremium.IsVisible = false;
			buttonPremium.IsInteractive = false;
			baseMoreCoinsBtn.Position = new Vector2(-159, baseMoreCoinsBtn.Position.y);
			baseWatchVidBtn.Position = new Vector2(18, baseMoreCoinsBtn.Position.y);
		} else {
			buttonPremium.IsVisible = true;
			buttonPremium.IsInteractive = true;
			baseMoreCoinsBtn.Position = new Vector2(-195, baseMoreCoinsBtn.Position.y);
			baseWatchVidBtn.Position = new Vector2(-39, baseMoreCoinsBtn.Position.y);
		}
		DLog.Log("basemorecoins pos2: " + baseMoreCoinsBtn.Position);
		if (AppOptions.controls == (int)ControlScheme.Gamepad) {
			premiumJstickBtn.IsVisible = true;
			premiumJstickBtn.IsInteractive = true;
		} else {
			premiumJstickBtn.IsVisible = false;
			premiumJstickBtn.IsInteractive = false;
		}
		scrollPanel.Invalidate();
		// Pauses the game while the store is open; this is why the coroutines here wait on
		// Time.realtimeSinceStartup. StoreOutTweenDone sets it back to 1.
		Time.timeScale = 0f;
		System.GC.Collect();

		if (AppOptions.controls == (int)ControlScheme.Gamepad) {
			joystickBtn1.IsVisible = true;
			joystickBtn1.IsInteractive = true;
			joystickBtn2.IsVisible = true;
			joystickBtn2.IsInteractive = true;
			joystickBtn3.IsVisible = true;
			joystickBtn3.IsInteractive = true;
			joystickBtn4.IsVisible = true;
			joystickBtn4.IsInteractive = true;
			joystickBtn5.IsVisible = true;
			joystickBtn5.IsInteractive = true;
		} else {
			joystickBtn1.IsVisible = false;
			joystickBtn1.IsInteractive = false;
			joystickBtn2.IsVisible = false;
			joystickBtn2.IsInteractive = false;
			joystickBtn3.IsVisible = false;
			joystickBtn3.IsInteractive = false;
			joystickBtn4.IsVisible = false;
			joystickBtn4.IsInteractive = false;
			joystickBtn5.IsVisible = false;
			joystickBtn5.IsInteractive = false;
		}
		MenuState.UpdateMenuState(ActiveMenu.ItemStore, null);

		// Resets the scroll panel to the position saved in Awake before the store slides in.
		scrollPanel.Position = initialScrollPanelPos;
		StartCoroutine(BringInStore());
	}

	/// <summary>
	/// Waits a quarter second of real time, then slides the store in unless bDontShuffle is set.
	/// </summary>
	IEnumerator BringInStore() {
		float endingTime = Time.realtimeSinceStartup + 0.25f;
		while (Time.realtimeSinceStartup < endingTime)
			yield return null;
		if (!bDontShuffle)
			storeIn.Play();
	}

	/// <summary>
	/// Fetches the dialog dictionary fresh, so this also serves as the language change handler;
	/// each label gets the text at its key through the shared retrievedText. Keys 732 and 733 are
	/// looked up twice because they feed two pairs of labels.
	/// </summary>
	void LoadLabels() {
		textStrings = GameObject.FindGameObjectWithTag("Dict").GetComponent<DialogContainer>().dialog;

		textStrings.TryGetValue(1890, out retrievedText);
		shopLabel.Text = retrievedText;
		RefreshStoreGoldCount();

		textStrings.TryGetValue(1910, out retrievedText);
		LabelThanks.Text = retrievedText;

		textStrings.TryGetValue(1920, out retrievedText);
		LabelSupport.Text = retrievedText;

		textStrings.TryGetValue(1930, out retrievedText);
		LabelSorry.Text = retrievedText;

		textStrings.TryGetValue(1940, out retrievedText);
		labelNotEnoughMoney.Text = retrievedText;

		textStrings.TryGetValue(1950, out retrievedText);
		labelGetMoreQuestion.Text = retrievedText;

		textStrings.TryGetValue(1960, out retrievedText);
		this.ButtonReturn.Text = retrievedText;

		textStrings.TryGetValue(732, out retrievedText);
		this.labelGetMoreCoins_NotEnoughScreen.Text = retrievedText;

		textStrings.TryGetValue(733, out retrievedText);
		this.labelWatchVid_NotEnoughScreen.Text = retrievedText;
		this.labelWatchVid_NotEnoughScreen2.Text = retrievedText;

		textStrings.TryGetValue(732, out retrievedText);
		this.labelGetMoreCoins.Text = retrievedText;
		this.labelGetMoreCoins2.Text = retrievedText;

		textStrings.TryGetValue(733, out retrievedText);
		this.labelWatchVid.Text = retrievedText;

		textStrings.TryGetValue(870, out retrievedText);
		this.labelEquipped.Text = retrievedText;

		textStrings.TryGetValue(2530, out retrievedText);
		boughtString = retrievedText;

		textStrings.TryGetValue(1900, out retrievedText);
		buyString = retrievedText;

		//string for locked items.
		textStrings.TryGetValue(1525, out retrievedText);
		lockedButtonText = retrievedText;

		//End stream offer button label
		textStrings.TryGetValue(736, out retrievedText);
		deathIAPvideo.Text = retrievedText;
	}

	/// <summary>
	/// Restores every buy label to the buy text and default scale. Here only buyButton1 is made
	/// interactive again; SetupItems sets buttons 2 to 4 and ShuffleItems sets button 5.
	/// </summary>
	void SetupButtons() {
		DLog.Log("ButtonSetup");
		buyLabel1.Text = buyString;
		buyLabel1.TextScale = defaultTextScale;
		buyLabel1.IsInteractive = true;
		buyButton1.IsInteractive = true;

		buyLabel2.Text = buyString;
		buyLabel2.TextScale = defaultTextScale;
		buyLabel2.IsInteractive = true;

		buyLabel3.Text = buyString;
		buyLabel3.TextScale = defaultTextScale;
		buyLabel3.IsInteractive = true;

		buyLabel4.Text = buyString;
		buyLabel4.TextScale = defaultTextScale;
		buyLabel4.IsInteractive = true;

		buyLabel5.Text = buyString;
		buyLabel5.TextScale = defaultTextScale;
		DLog.Log("Buy label 5 after text scale: " + buyLabel5.TextScale);
		buyLabel5.IsInteractive = true;
	}

	/// <summary>
	/// Hands control back to the player and plays the exit tween; StoreOutTweenDone finishes the
	/// close.
	/// </summary>
	public void StoreOut()
	{
		pc.controlsEnabled = true;
		if (this.levelLabelHidden) {
			this.welcomeLabel.IsVisible = true;
			this.levelNameLabel.IsVisible = true;
			levelLabelHidden = false;
		}

		MasterAudio.PlaySoundAndForget(sounds.soundStoreExit);

		backgroundOut.Play();
		// With no weapon bought, the current weapon is passed back through EquipWeapon, which
		// re-parents it rather than copying it because weaponToEquip is false.
		if (!weaponToEquip)
			EquipWeapon (GameObject.FindGameObjectWithTag ("Weapon"));
		storeOut.Play();
		// Cleared only after EquipWeapon, which reads it.
		weaponToEquip = false;
	}

	/// <summary>
	/// Tween callback when the store has slid in: runs ScrollHack and, on gamepad, gives menu focus
	/// back to previousControl.
	/// </summary>
	public void StoreInTweenDone() {
		DLog.Log("StorePosCheck1: " + scrollPanel.Position);
		StartCoroutine(this.ScrollHack());

		if (AppOptions.controls == (int)ControlScheme.Gamepad) {
			DLog.Log("Updating to ItemStore state", Color.magenta);
			MenuState.UpdateMenuState(ActiveMenu.ItemStore, previousControl);
			events.ReadyButtons(ActiveMenu.ItemStore);
		}

		if (AppOptions.enableBotStat) {
			events.BotWasIncremented(ActiveMenu.ItemStore);
		}
	}

	/// <summary>
	/// Tween callback when the store has slid out: hides it, restores pointers and sets
	/// Time.timeScale back to 1, pairing with StoreEnable.
	/// </summary>
	public void StoreOutTweenDone() {
		DLog.Log("Store out tween done func");
		storeActive = false;
		storeMainSprite.IsVisible = false;
		storeMainSprite.enabled = false;
		this.screenCover.IsVisible = false;
		uiCop.EnablePointers();
		backgroundCover.IsVisible = false;
		Time.timeScale = 1f;
		auic.OnGameStoreDisable();
	}

	/// <summary>
	/// Chooses the ability for slot 4. When any LatestUnlock key is set, only the highest one is
	/// checked; if its quest's rewardCategory is 3 that reward is taken and the key zeroed,
	/// otherwise the default ability is kept. Either way the result counts as unlocked. Only when
	/// all three keys are 0 does it pick at random and read the lock state from localUnlocks.
	/// </summary>
	SpecialAbilityData PickAbility() {
		//priority to locked unlocks.
		SpecialAbilityData chosen = defaultAbility;
		abilityLocked = false;
		if (GameStorage.GetValue("LatestUnlock3", 0) > 0) {
			if (unlockMan.questArray[GameStorage.GetValue("LatestUnlock3", 0)].rewardCategory == 3) {
				chosen = unlockMan.rewardGameObjects[GameStorage.GetValue("LatestUnlock3", 0)].GetComponent<SpecialAbilityData>();
				GameStorage.SetValue("LatestUnlock3", 0);
			}
		} else if (GameStorage.GetValue("LatestUnlock2", 0) > 0) {
			if (unlockMan.questArray[GameStorage.GetValue("LatestUnlock2", 0)].rewardCategory == 3) {
				chosen = unlockMan.rewardGameObjects[GameStorage.GetValue("LatestUnlock2", 0)].GetComponent<SpecialAbilityData>();
				GameStorage.SetValue("LatestUnlock2", 0);
			}
		} else if (GameStorage.GetValue("LatestUnlock1", 0) > 0) {
			if (unlockMan.questArray[GameStorage.GetValue("LatestUnlock1", 0)].rewardCategory == 3) {
				chosen = unlockMan.rewardGameObjects[GameStorage.GetValue("LatestUnlock1", 0)].GetComponent<SpecialAbilityData>();
				GameStorage.SetValue("LatestUnlock1", 0);
			}
		} else {
			abilityPosition = UnityEngine.Random.Range(0, abilityList.Count);
			chosen = abilityList[abilityPosition].GetComponent<SpecialAbilityData>();
			// A player with no special is switched to special 2 in AppOptions itself, not just for
			// this comparison.
			if (AppOptions.playerSpecial == (int)SpecialAbilityType.NoSpecial) {
				AppOptions.playerSpecial = 2;
			}
			// Rerolls until the ability differs from the one the player has, so abilityList needs
			// at least one other ability for the loop to end.
			while (chosen.abilityNumber == AppOptions.playerSpecial) {
				abilityPosition = UnityEngine.Random.Range(0, abilityList.Count);
				chosen = abilityList[abilityPosition].GetComponent<SpecialAbilityData>();
			}
			DLog.Log("chosen.abilitynumber: " + chosen.abilityNumber + " AppOptions.playerSpecial: " + AppOptions.playerSpecial, Color.blue);

			DLog.Log("Ability: " + chosen.gameObject.name);
			// Array.IndexOf returns -1 when the ability is not a reward object; such an ability is
			// shown as unlocked.
			int index = Array.IndexOf(unlockMan.rewardGameObjects, chosen.gameObject);
			if (index >= 0) { //makes sure this was found.
				if (unlockMan.localUnlocks[index] == true) {
					abilityLocked = false;
				} else {
					abilityLocked = true;
				}
			} else { //giving outside priority to this weap, no need to lock it.
				abilityLocked = false;
			}
			DLog.Log("Ability locked? " + abilityLocked);
		}
		return chosen;
	}

	/// <summary>
	/// Same choice rules as PickAbility, for rewardCategory 1 and weapons. The random branch
	/// rerolls until the weapon's descriptionKey differs from the equipped weapon's, and takes its
	/// lock state from localUnlocks at its reward index.
	/// </summary>
	WeaponStats PickWeapon() {
		WeaponStats chosenStats = defaultWeapon;
		weaponLocked = false;
		if (GameStorage.GetValue("LatestUnlock3", 0) > 0) {
			if (unlockMan.questArray[GameStorage.GetValue("LatestUnlock3", 0)].rewardCategory == 1) {
				chosenStats = unlockMan.rewardGameObjects[GameStorage.GetValue("LatestUnlock3", 0)].GetComponent<WeaponStats>();
				GameStorage.SetValue("LatestUnlock3", 0);
			}
		} else if (GameStorage.GetValue("LatestUnlock2", 0) > 0) {
			if (unlockMan.questArray[GameStorage.GetValue("LatestUnlock2", 0)].rewardCategory == 1) {
				chosenStats = unlockMan.rewardGameObjects[GameStorage.GetValue("LatestUnlock2", 0)].GetComponent<WeaponStats>();
				GameStorage.SetValue("LatestUnlock2", 0);
			}
		} else if (GameStorage.GetValue("LatestUnlock1", 0) > 0) {
			if (unlockMan.questArray[GameStorage.GetValue("LatestUnlock1", 0)].rewardCategory == 1) {
				chosenStats = unlockMan.rewardGameObjects[GameStorage.GetValue("LatestUnlock1", 0)].GetComponent<WeaponStats>();
				GameStorage.SetValue("LatestUnlock1", 0);
			}
		} else {
			weaponPosition = UnityEngine.Random.Range(0, weaponList.Count);
			chosenStats = weaponList[weaponPosition].GetComponent<WeaponStats>();
			while (chosenStats.descriptionKey == currentWeapon.descriptionKey) {
				weaponPosition = UnityEngine.Random.Range(0, weaponList.Count);
				chosenStats = weaponList[weaponPosition].GetComponent<WeaponStats>();
			}
			int index = Array.IndexOf(unlockMan.rewardGameObjects, chosenStats.gameObject);
			DLog.Log("Weapon: " + chosenStats.gameObject.name + " found at index: " + index);
			DLog.Log("False if this is locked- " + unlockMan.localUnlocks[index]);
			if (unlockMan.localUnlocks[index] == true) {
				weaponLocked = false;
			} else {
				weaponLocked = true;
			}
		}

		return chosenStats;
	}

	/// <summary>
	/// Same choice rules as PickAbility, for rewardCategory 2 and potions. The random branch
	/// rerolls while the pick has inventoryPickupCode 5.
	/// </summary>
	PickupStats PickPotion() {
		PickupStats chosenStats = defaultPotion;
		potionLocked = false;
		if (GameStorage.GetValue("LatestUnlock3", 0) > 0) {
			if (unlockMan.questArray[GameStorage.GetValue("LatestUnlock3", 0)].rewardCategory == 2) {
				chosenStats = unlockMan.rewardGameObjects[GameStorage.GetValue("LatestUnlock3", 0)].GetComponent<PickupStats>();
				GameStorage.SetValue("LatestUnlock3", 0);
			}
		} else if (GameStorage.GetValue("LatestUnlock2", 0) > 0) {
			if (unlockMan.questArray[GameStorage.GetValue("LatestUnlock2", 0)].rewardCategory == 2) {
				chosenStats = unlockMan.rewardGameObjects[GameStorage.GetValue("LatestUnlock2", 0)].GetComponent<PickupStats>();
				GameStorage.SetValue("LatestUnlock2", 0);
			}
		} else if (GameStorage.GetValue("LatestUnlock1", 0) > 0) {
			if (unlockMan.questArray[GameStorage.GetValue("LatestUnlock1", 0)].rewardCategory == 2) {
				chosenStats = unlockMan.rewardGameObjects[GameStorage.GetValue("LatestUnlock1", 0)].GetComponent<PickupStats>();
				GameStorage.SetValue("LatestUnlock1", 0);
			}
		} else {
			potionPosition = UnityEngine.Random.Range(0, potionList.Count);
			chosenStats = potionList[ potionPosition ].GetComponent<PickupStats>();
			while (chosenStats.inventoryPickupCode == 5) {
				potionPosition = UnityEngine.Random.Range(0, potionList.Count);
				chosenStats = potionList[potionPosition].GetComponent<PickupStats>();
			}
			// If either held slot already holds a Personal pickup and the pick is also Personal,
			// it is swapped for potionList[0] without a reroll.
			if (InventoryManager.heldItems[0] == (int)PickupType.Personal || InventoryManager.heldItems[1] == (int)PickupType.Personal)
				if (chosenStats.inventoryPickupCode == (int)PickupType.Personal) {
					chosenStats = potionList[0].GetComponent<PickupStats>();
				}
			int index = Array.IndexOf(unlockMan.rewardGameObjects, chosenStats.gameObject);
			DLog.Log("Weapon: " + chosenStats.gameObject.name + " found at index: " + index);
			DLog.Log("False if this is locked- " + unlockMan.localUnlocks[index]);
			if (unlockMan.localUnlocks[index] == true) {
				potionLocked = false;
			} else {
				potionLocked = true;
			}
		}
		return chosenStats;
	}

	/// <summary>
	/// Fills the five panels. Slot 1 (heal potion) and slot 5 (heart) are never locked. Slots 2 to
	/// 4 show either the item's sprite, price and description with a live buy button, or the locked
	/// sprite, locked button text at scale 2.6, a lock icon, an empty price and the locked
	/// description. Item names are shown either way.
	/// </summary>
	void SetupItems() {
		// All five labels first get the buy text; locked slots overwrite theirs below.
		textStrings.TryGetValue(1900, out retrievedText);

		buyLabel1.Text = retrievedText;
		buyLabel2.Text = retrievedText;
		buyLabel3.Text = retrievedText;
		buyLabel4.Text = retrievedText;
		buyLabel5.Text = retrievedText;

		itemIcon1.SpriteName = healPotion.spriteName;
		textStrings.TryGetValue(healPotion.nameKey, out retrievedText);
		itemName1.Text = retrievedText;
		textStrings.TryGetValue(healPotion.descriptionKey, out retrievedText);
		itemDesc1.Text = retrievedText;
		itemCost1.Text = healPotion.costInCoins.ToString();
		itemsLocked[0] = false;
		itemIcon5.SpriteName = heartSpriteName;
		textStrings.TryGetValue(7800, out retrievedText);
		itemName5.Text = retrievedText;
		textStrings.TryGetValue(7810, out retrievedText);
		itemDesc5.Text = retrievedText;
		itemCost5.Text = heartCoinsCost.ToString();
		itemsLocked[4] = false;


		if (!potionLocked) {
			itemsLocked[1] = false;
			itemIcon2.SpriteName = storePotion.spriteName;
			buyLabel2.Text = buyString;
			buyButton2.IsInteractive = true;
			iconButton2.IsInteractive = true;
			lockIcon2.IsVisible = false;
			buyPanel2.SpriteName = buyUnlockedString;
		} else {
			itemsLocked[1] = true;
			itemIcon2.SpriteName = lockedSpriteName;
			buyLabel2.Text = lockedButtonText;
			buyLabel2.TextScale = 2.6f;
			buyButton2.IsInteractive = false;
			iconButton2.IsInteractive = false;
			lockIcon2.IsVisible = true;
			buyPanel2.SpriteName = buyLockedString;
		}

		textStrings.TryGetValue(storePotion.nameKey, out retrievedText);
		itemName2.Text = retrievedText;
		if (!potionLocked) {
			itemCost2.Text = storePotion.costInCoins.ToString();
			textStrings.TryGetValue(storePotion.descriptionKey, out retrievedText);
		} else {
			itemCost2.Text = string.Empty;
			textStrings.TryGetValue(lockedDescriptionKey, out retrievedText);
		}

		itemDesc2.Text = retrievedText;

		if (!weaponLocked) {
			itemsLocked[2] = false;
			itemIcon3.SpriteName = storeWeapon.spriteName;
			buyLabel3.Text = buyString;
			buyButton3.IsInteractive = true;
			iconButton3.IsInteractive = true;
			lockIcon3.IsVisible = false;
			buyPanel3.SpriteName = buyUnlockedString;
		} else {
			itemsLocked[2] = true;
			itemIcon3.SpriteName = lockedSpriteName;
			buyLabel3.Text = lockedButtonText;
			buyLabel3.TextScale = 2.6f;
			buyButton3.IsInteractive = false;
			iconButton3.IsInteractive = false;
			lockIcon3.IsVisible = true;
			buyPanel3.SpriteName = buyLockedString;
		}

		textStrings.TryGetValue(storeWeapon.nameKey, out retrievedText);
		itemName3.Text = retrievedText;

		if (!weaponLocked) {
			itemCost3.Text = storeWeapon.costInCoins.ToString();
			textStrings.TryGetValue(storeWeapon.descriptionKey, out retrievedText);
		} else {
			itemCost3.Text = string.Empty;
			textStrings.TryGetValue(lockedDescriptionKey, out retrievedText);
		}
		itemDesc3.Text = retrievedText;

		DLog.Log("Just checking one more time if ability is locked: " + abilityLocked);
		if (!abilityLocked) {
			itemsLocked[3] = false;
			itemIcon4.SpriteName = storeAbility.spriteName;
			buyLabel4.Text = buyString;
			buyButton4.IsInteractive = true;
			iconButton4.IsInteractive = true;
			lockIcon4.IsVisible = false;
			buyPanel4.SpriteName = buyUnlockedString;
		} else {
			itemsLocked[3] = true;
			itemIcon4.SpriteName = lockedSpriteName;
			buyLabel4.Text = lockedButtonText;
			buyLabel4.TextScale = 2.6f;
			buyButton4.IsInteractive = false;
			iconButton4.IsInteractive = false;
			lockIcon4.IsVisible = true;
			buyPanel4.SpriteName = buyLockedString;
		}

		textStrings.TryGetValue(storeAbility.nameKey, out retrievedText);
		itemName4.Text = retrievedText;


		DLog.Log("False if ability is locked - " + abilityLocked);
		if (!abilityLocked) {
			// Abilities are priced by costInGold, but the price is still paid from the same
			// "dk_coins" balance.
			itemCost4.Text = storeAbility.costInGold.ToString();
			textStrings.TryGetValue(storeAbility.descriptionKey, out retrievedText);
		} else {
			itemCost4.Text = String.Empty;
			textStrings.TryGetValue(lockedDescriptionKey, out retrievedText);
		}
		itemDesc4.Text = retrievedText;

		//put shuffle last.
		if (!bDontShuffle) {
			ShuffleItems();
		}
	}

	/// <summary>
	/// Buys the heal potion. With too few coins the not-enough-coins panel opens. With a free
	/// inventory slot the coins are taken, the item granted and BuyResults played. With both slots
	/// full the coins are taken, the slot is marked bought and the full-inventory chooser opens to
	/// pick a slot.
	/// </summary>
	public void OnButton1Hit() //Item 1 currently assumed to be a potion.
	{
		// A bought slot shows boughtString, so comparing the label text blocks a repeat purchase.
		if (buyLabel1.Text != boughtString) {	// ensure we're not already trying to buy something
			DLog.Log("Hit the buy1 button");
			if (healPotion.costInCoins > SPrefs.GetInt("dk_coins")) {
				MasterAudio.PlaySoundAndForget(sounds.soundBuyFail);
				//continue to menu request
				NotEnoughCoins(healPotion.costInCoins, SPrefs.GetInt("dk_coins"));
			}
			else if (InventoryManager.heldItems[0] == (int)PickupType.NoItem || InventoryManager.heldItems[1] == (int)PickupType.NoItem)	{ // if there is enough space in inventory
				if (AppOptions.controls == (int)ControlScheme.Gamepad) {
					// Gamepad input is held off until BuySuccessOutDone, when the result animation
					// ends.
					InControlInputAdapter.ignoreInput = true;
				}

				DLog.Log("Starting buy success coroutine", Color.blue);
				// Coins are taken before the animation starts, so a DismissTapReceived during the
				// animation does not undo the charge.
				SPrefs.SetInt("dk_coins",SPrefs.GetInt("dk_coins") - healPotion.costInCoins);
				events.CurrencyChangedNoUpdate();
				PlayerStats.spentSessionGold += healPotion.costInCoins;

				buySuccessIcon.SpriteName = healPotion.spriteName;
				textStrings.TryGetValue(healPotion.nameKey, out retrievedText);
				buySuccessItemName.Text = retrievedText;
				// Appends a second localized line under the item name on the result scroll.
				textStrings.TryGetValue(2986, out retrievedText);
				buySuccessItemName.Text = buySuccessItemName.Text + "\n" + retrievedText;

				buyLabel1.Text = boughtString;
				buyLabel1.TextScale = 2.6f;
				buyButton1.IsInteractive = false;
				StartCoroutine(BuyResults());
				events.GainItem(healPotion.inventoryPickupCode);
				DLog.Log("Bought item");
				events.BoughtItem();

				Analytics.CustomEvent("BoughtItem", new Dictionary<string, object>()
					{
						{ "Name", healPotion.name }
					});

				FirebaseAnalytics.LogEvent(
					FirebaseAnalytics.EventSpendVirtualCurrency,
					new Parameter(FirebaseAnalytics.ParameterItemId, healPotion.name),
					new Parameter(FirebaseAnalytics.ParameterVirtualCurrencyName, "coins"),
					new Parameter(FirebaseAnalytics.ParameterValue, healPotion.costInCoins));
			}
			else {
				MasterAudio.PlaySoundAndForget(sounds.soundBuySuccess);
				buyLabel1.Text = boughtString;
				buyLabel1.TextScale = 2.6f;
				buyButton1.IsInteractive = false;
				SPrefs.SetInt("dk_coins",SPrefs.GetInt("dk_coins") - healPotion.costInCoins);
				events.CurrencyChangedNoUpdate();
				PlayerStats.spentSessionGold += healPotion.costInCoins;



				// Remembered so ReplaceItem1 or ReplaceItem2 knows which potion to place once the
				// player picks a slot.
				purchasedItem = 1; //need to save these to reference in case of a replacement
				FullInventory(1);
			}
		}
	}

	/// <summary>
	/// Buys the heart heal from slot 5. No inventory check is made because the heal goes straight
	/// to PlayerHealth.BoughtHeartHeal instead of an inventory slot.
	/// </summary>
	public void OnButton5Hit()
	{
		if (buyLabel5.Text != boughtString) {	// ensure we're not already trying to buy something
			DLog.Log("Hit the buy1 button");
			if (this.heartCoinsCost > SPrefs.GetInt("dk_coins")) {
				MasterAudio.PlaySoundAndForget(sounds.soundBuyFail);
				//continue to menu request
				NotEnoughCoins(heartCoinsCost, SPrefs.GetInt("dk_coins"));
			}
			else {
				if (AppOptions.controls == (int)ControlScheme.Gamepad) {
					InControlInputAdapter.ignoreInput = true;
				}
				DLog.Log("Starting buy success coroutine", Color.blue);
				SPrefs.SetInt("dk_coins",SPrefs.GetInt("dk_coins") - heartCoinsCost);
				events.CurrencyChangedNoUpdate();
				PlayerStats.spentSessionGold += heartCoinsCost;

				buySuccessIcon.SpriteName = heartSpriteName;
				textStrings.TryGetValue(7800, out retrievedText);
				buySuccessItemName.Text = retrievedText;
				textStrings.TryGetValue(2986, out retrievedText);
				buySuccessItemName.Text = buySuccessItemName.Text + "\n" + retrievedText;

				buyLabel5.Text = boughtString;
				buyLabel5.TextScale = 2.6f;
				buyButton5.IsInteractive = false;
				StartCoroutine(BuyResults());
				GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerHealth>().BoughtHeartHeal();
				DLog.Log("Bought item");
				events.BoughtItem();

				Analytics.CustomEvent("BoughtItem", new Dictionary<string, object>()
					{
						{ "Name", "Health Heart" }
					});

				FirebaseAnalytics.LogEvent(
					FirebaseAnalytics.EventSpendVirtualCurrency,
					new Parameter(FirebaseAnalytics.ParameterItemId, "Health Heart"),
					new Parameter(FirebaseAnalytics.ParameterVirtualCurrencyName, "coins"),
					new Parameter(FirebaseAnalytics.ParameterValue, heartCoinsCost));
			}
		}
	}

	/// <summary>
	/// Plays the purchase result in real time: fades a cover to 0.8 behind the result, opens the
	/// scroll from 60 to 288 wide over 0.5 s, waits 0.5 s, fires two fireworks 0.3 s apart, shows
	/// the item for buyHoldTime seconds, then fades the scroll and cover out and calls
	/// BuySuccessOutDone.
	/// </summary>
	IEnumerator BuyResults() {
		fullCovStore.IsVisible = true;
		// The cover sits one layer under the result panel so it dims the store but not the result.
		fullCovStore.ZOrder = buySuccessMain.ZOrder - 1;
		fullCovStore.Opacity = 0f;
		DOTween.To(()=> fullCovStore.Opacity, x=> fullCovStore.Opacity = x, 0.8f, 0.3f);
		buySuccessScroll.IsVisible = false;
		labelEquipped.IsVisible = false;
		successReturnBtn.IsVisible = false;
		MasterAudio.PlaySoundAndForget(sounds.soundBuySuccess);
		buySuccessScroll.Size = new Vector2(60f, 66f);
		buySuccessScroll.Opacity = 0f;
		DOTween.To(() => buySuccessScroll.Opacity, x => buySuccessScroll.Opacity = x,1f,0.3f);
		buySuccessScroll.IsVisible = true;
		DOTween.To(() => buySuccessScroll.Size, x => buySuccessScroll.Size = x, new Vector2(288f, buySuccessScroll.Size.y), 0.5f);
		MasterAudio.PlaySoundAndForget(scrollSound);
		float endingTime = Time.realtimeSinceStartup + 0.5f;
		while (Time.realtimeSinceStartup < endingTime)
			yield return null;
		// Random.Range with int arguments excludes the maximum, so rand is 0 or 1 and only picks
		// which side fires first.
		int rand = UnityEngine.Random.Range(0, 2);
		if (rand == 0) {
			PoolBoss.SpawnInPool(fwPrefab, fwPos[0].position, Quaternion.identity);
			MasterAudio.PlaySoundAndForget(fireworksSound);
			endingTime = Time.realtimeSinceStartup + 0.3f;
			while (Time.realtimeSinceStartup < endingTime)
				yield return null;
			PoolBoss.SpawnInPool(fwPrefab, fwPos[1].position, Quaternion.identity);
			MasterAudio.PlaySoundAndForget(fireworksSound);
		} else {
			PoolBoss.SpawnInPool(fwPrefab, fwPos[1].position, Quaternion.identity);
			MasterAudio.PlaySoundAndForget(fireworksSound);
			endingTime = Time.realtimeSinceStartup + 0.3f;
			while (Time.realtimeSinceStartup < endingTime)
				yield return null;
			PoolBoss.SpawnInPool(fwPrefab, fwPos[0].position, Quaternion.identity);
			MasterAudio.PlaySoundAndForget(fireworksSound);
		}
		DLog.Log("Item name should be coming in");
		itemNameIn.Play();
		itemIconIn.Play();
		buySuccessIcon.IsVisible = true;
		buySuccessItemName.IsVisible = true;

		endingTime = Time.realtimeSinceStartup + buyHoldTime;
		while (Time.realtimeSinceStartup < endingTime)
			yield return null;
		
		buySuccessIcon.IsVisible = false;
		buySuccessItemName.IsVisible = false;
		DOTween.To(() => buySuccessScroll.Opacity, x => buySuccessScroll.Opacity = x, 0f, 0.3f);
		DOTween.To(() => fullCovStore.Opacity, x => fullCovStore.Opacity = x, 0f, 0.3f).OnComplete(BuySuccessOutDone);
	}

	/// <summary>
	/// Ends every result animation, including one cut short by DismissTapReceived, and hands input
	/// back to the gamepad.
	/// </summary>
	void BuySuccessOutDone() {
		if (AppOptions.controls == (int)ControlScheme.Gamepad) {
			InControlInputAdapter.ignoreInput = false;
		}
		fullCovStore.IsVisible = false;
		buySuccessScroll.IsVisible = false;
	}

	/// <summary>
	/// Buys the random potion of slot 2; when locked only a whiff sound plays. Otherwise it follows
	/// the same three outcomes as OnButton1Hit, recording purchasedItem 2 for the full-inventory
	/// path.
	/// </summary>
	public void OnButton2Hit()
	{
		if (potionLocked) {
			MasterAudio.PlaySoundAndForget(pc.abilityWhiff);
		} else if (buyLabel2.Text != boughtString) {	// ensure we're not already trying to buy something
			DLog.Log("Hit the buy2 button");
			if (storePotion.costInCoins > SPrefs.GetInt("dk_coins")) {
				MasterAudio.PlaySoundAndForget(sounds.soundBuyFail);
				//continue to menu request
				NotEnoughCoins(storePotion.costInCoins, SPrefs.GetInt("dk_coins"));
			}
			else if (InventoryManager.heldItems[0] == (int)PickupType.NoItem || InventoryManager.heldItems[1] == (int)PickupType.NoItem) { // if there is enough space in inventory
				if (AppOptions.controls == (int)ControlScheme.Gamepad) {
					InControlInputAdapter.ignoreInput = true;
				}
				SPrefs.SetInt("dk_coins",SPrefs.GetInt("dk_coins") - storePotion.costInCoins);
				events.CurrencyChangedNoUpdate();
				PlayerStats.spentSessionGold += storePotion.costInCoins;

				buySuccessIcon.SpriteName = storePotion.spriteName;
				textStrings.TryGetValue(storePotion.nameKey, out retrievedText);
				buySuccessItemName.Text = retrievedText;
				textStrings.TryGetValue(2986, out retrievedText);
				buySuccessItemName.Text = buySuccessItemName.Text + "\n" + retrievedText;

				buyLabel2.Text = boughtString;
				buyLabel2.TextScale = 2.6f;
				buyButton2.IsInteractive = false;
				StartCoroutine(BuyResults());
				events.GainItem(storePotion.inventoryPickupCode);
				DLog.Log("Bought item");
				events.BoughtItem();

				Analytics.CustomEvent("BoughtItem", new Dictionary<string, object>()
					{
						{ "Name", storePotion.name }
					});

				FirebaseAnalytics.LogEvent(
					FirebaseAnalytics.EventSpendVirtualCurrency,
					new Parameter(FirebaseAnalytics.ParameterItemId, storePotion.name),
					new Parameter(FirebaseAnalytics.ParameterVirtualCurrencyName, "coins"),
					new Parameter(FirebaseAnalytics.ParameterValue, storePotion.costInCoins));
			}
			else
			{
				MasterAudio.PlaySoundAndForget(sounds.soundBuySuccess);
				buyLabel2.Text = boughtString;
				buyLabel2.TextScale = 2.6f;
				buyButton2.IsInteractive = false;
				SPrefs.SetInt("dk_coins",SPrefs.GetInt("dk_coins") - storePotion.costInCoins);
				events.CurrencyChangedNoUpdate();
				PlayerStats.spentSessionGold += storePotion.costInCoins;



				purchasedItem = 2;
				FullInventory(2);
			}
		}
	}

	/// <summary>
	/// Buys the weapon of slot 3; when locked only a whiff sound plays. Weapons need no inventory
	/// slot, so the only outcomes are not enough coins or an immediate purchase and equip.
	/// </summary>
	public void OnButton3Hit()
	{
		if (weaponLocked) {
			MasterAudio.PlaySoundAndForget(pc.abilityWhiff);
		} else if (buyLabel3.Text != boughtString) {	// ensure we're not already trying to buy something
			DLog.Log("Hit the buy3 button");
			if (storeWeapon.costInCoins > SPrefs.GetInt("dk_coins")) {
				MasterAudio.PlaySoundAndForget(sounds.soundBuyFail);
				//continue to menu request
				NotEnoughCoins(storeWeapon.costInCoins, SPrefs.GetInt("dk_coins"));
			}
			else {
				// Set before EquipWeapon so that call instantiates a copy and deactivates the old
				// weapon, and so StoreOut does not re-equip the old one.
				weaponToEquip = true;
				if (AppOptions.controls == (int)ControlScheme.Gamepad) {
					InControlInputAdapter.ignoreInput = true;
				}
				SPrefs.SetInt("dk_coins",SPrefs.GetInt("dk_coins") - storeWeapon.costInCoins);
				events.CurrencyChangedNoUpdate();
				PlayerStats.spentSessionGold += storeWeapon.costInCoins;

				buySuccessIcon.SpriteName = storeWeapon.spriteName;
				textStrings.TryGetValue(storeWeapon.nameKey, out retrievedText);
				buySuccessItemName.Text = retrievedText;
				textStrings.TryGetValue(2986, out retrievedText);
				buySuccessItemName.Text = buySuccessItemName.Text + "\n" + retrievedText;

				buyLabel3.Text = boughtString;
				buyLabel3.TextScale = 2.6f;
				buyButton3.IsInteractive = false;
				StartCoroutine(BuyResults());
				// Equips weaponList[weaponPosition], the index from PickWeapon's random branch,
				// rather than storeWeapon.
				EquipWeapon(weaponList[weaponPosition]);
				DLog.Log("Bought item");
				events.BoughtItem();

				Analytics.CustomEvent("BoughtItem", new Dictionary<string, object>()
					{
						{ "Name", weaponList[weaponPosition].name }
					});

				FirebaseAnalytics.LogEvent(
					FirebaseAnalytics.EventSpendVirtualCurrency,
					new Parameter(FirebaseAnalytics.ParameterItemId, weaponList[weaponPosition].name),
					new Parameter(FirebaseAnalytics.ParameterVirtualCurrencyName, "coins"),
					new Parameter(FirebaseAnalytics.ParameterValue, storeWeapon.costInCoins));
			}
		}
	}

	/// <summary>
	/// Buys the ability of slot 4; when locked only a whiff sound plays. On success the player's
	/// special in AppOptions becomes this ability, the special UI is redrawn and the AbilityChanged
	/// event is raised.
	/// </summary>
	public void OnButton4Hit()
	{
		if (abilityLocked) {
			MasterAudio.PlaySoundAndForget(pc.abilityWhiff);
		} else if (buyLabel4.Text != boughtString) {	// ensure we're not already trying to buy something
			DLog.Log("Hit the buy4 button");
			if (storeAbility.costInGold > SPrefs.GetInt("dk_coins")) {
				MasterAudio.PlaySoundAndForget(sounds.soundBuyFail);
				//continue to menu request
				NotEnoughCoins(storeAbility.costInGold, SPrefs.GetInt("dk_coins"));
			}
			else {
				if (AppOptions.controls == (int)ControlScheme.Gamepad) {
					InControlInputAdapter.ignoreInput = true;
				}
				SPrefs.SetInt("dk_coins",SPrefs.GetInt("dk_coins") - storeAbility.costInGold);
				events.CurrencyChangedNoUpdate();
				PlayerStats.spentSessionGold += storeAbility.costInGold;

				buySuccessIcon.SpriteName = storeAbility.spriteName;
				textStrings.TryGetValue(storeAbility.nameKey, out retrievedText);
				buySuccessItemName.Text = retrievedText;
				textStrings.TryGetValue(2986, out retrievedText);
				buySuccessItemName.Text = buySuccessItemName.Text + "\n" + retrievedText;

				buyLabel4.Text = boughtString;
				buyLabel4.TextScale = 2.6f;
				buyButton4.IsInteractive = false;
				StartCoroutine(BuyResults());
				AppOptions.playerSpecial = (int)storeAbility.abilityNumber;
				specialUI.ChangeDisplay();
				events.AbilityChanged((int)storeAbility.abilityNumber);
				DLog.Log("Bought item");
				events.BoughtItem();

				Analytics.CustomEvent("BoughtItem", new Dictionary<string, object>()
					{
						{ "Name", storeAbility.name }
					});

				FirebaseAnalytics.LogEvent(
					FirebaseAnalytics.EventSpendVirtualCurrency,
					new Parameter(FirebaseAnalytics.ParameterItemId, storeAbility.name),
					new Parameter(FirebaseAnalytics.ParameterVirtualCurrencyName, "coins"),
					new Parameter(FirebaseAnalytics.ParameterValue, storeAbility.costInGold));
			}
		}
	}


	/// <summary>
	/// Slot (1 or 2) that opened the full-inventory chooser; CancelPurchase uses it to reset the
	/// right buy button.
	/// </summary>
	int fullItemID;

	/// <summary>
	/// Pays the revive price computed by DeathIAP. On success it flags the revive in PlayerHealth,
	/// stops it waiting, stores resIcon's size before resGrow enlarges it, takes the coins and
	/// closes the panel through DeathIAPOut, which also raises the next price.
	/// </summary>
	public void DeathIAPPurchase()
	{
		DLog.Log("Hit the deathIAP buy button");
		int cost = deathIAPCost;
		if (cost > SPrefs.GetInt("dk_coins")) {
			MasterAudio.PlaySoundAndForget(this.sounds.soundBuyFail);
			IAPNotEnoughCoins(cost, SPrefs.GetInt("dk_coins"));
		} else {
			MasterAudio.PlaySoundAndForget(this.sounds.soundBuySuccess);
			PlayerHealth.IAPres = true;
			DLog.Log("IAP setting to false");
			PlayerHealth.waitingForIAP = false;

			DLog.Log("Storing icon size from: " + resIcon.Size + " to: " + resSize, Color.yellow);
			resSize = resIcon.Size;
			resGrow.Play();

			SPrefs.SetInt("dk_coins", SPrefs.GetInt("dk_coins") - cost);
			events.CurrencyChangedNoUpdate();
			PlayerStats.spentSessionGold += deathIAPCost;
			Analytics.CustomEvent("DeathIAPBought", new Dictionary<string, object>());

			FirebaseAnalytics.LogEvent(
				FirebaseAnalytics.EventSpendVirtualCurrency,
				new Parameter(FirebaseAnalytics.ParameterItemId, "deathIAP"),
				new Parameter(FirebaseAnalytics.ParameterVirtualCurrencyName, "coins"),
				new Parameter(FirebaseAnalytics.ParameterValue, deathIAPCost));
			DeathIAPOut();
		}
	}

	//trips an event to turn on the store. This is the same for both of the store enables.
	public void StoreButton()
	{
		DLog.Log("Storebutton");
		MasterAudio.PlaySoundAndForget(this.sounds.soundButtonClickMajor);
		//setting the bool here.
		//if unlock is up, set bool true, else set default store bool
		if (this.abilityM.unlockUp || this.onDeathIAP) {
			this.gs.iapZorder = this.IAPnotEnoughGold.ZOrder;
			DLog.Log("ability unlockup. IAP zorder = " + iapZorder);
		} 
		else if (this.questSkipNotEnough) {
			DLog.Log("called from quest skip");
			this.gs.calledFromQuestSkip = true;
		}
		else {
			DLog.Log("Called from store", Color.green);
			this.gs.calledFromStore = true;
		}
		DLog.Log("calling store enable in goldstore", Color.blue);
		this.gs.StoreEnable();
	}

	//called from quitting quest skip, resetting it back to normal.
	public void UndoSkipReorder() {
		gs.calledFromQuestSkip = false;
		this.questSkipNotEnough = false;
	}

	/// <summary>
	/// Shows the item store's not-enough-coins panel with its cover one layer below it, and logs
	/// the shortfall: a 400 coin item with 150 coins logs needs = 250.
	/// </summary>
	void NotEnoughCoins(int cost, int available) {
		DLog.Log("Not enough coins");
		notEnoughCoins = true;
		notEnoughGold.enabled = true;
		notEnoughGold.IsVisible = true;
		fullCovStore.IsVisible = true;
		fullCovStore.ZOrder = notEnoughGold.ZOrder - 1;
		brokeIn.Play();
		covStoreIn.Play();

		Analytics.CustomEvent("NotEnoughCoins", new Dictionary<string, object>());
		FirebaseAnalytics.LogEvent(
			"not_enough_coins",
			"needs", cost - available
		);
	}

	/// <summary>
	/// Plays the out tweens; StoreCoverOutTweenDone and NotEnoughCashTweenDone finish the close.
	/// </summary>
	public void ExitNotEnoughCoinsMenu()
	{
		notEnoughCoins = false;
		MasterAudio.PlaySoundAndForget(sounds.soundButtonClickMinor);
		covStoreOut.Play();
		brokeOut.Play();
	}

	public void StoreCoverOutTweenDone() {
		this.fullCovStore.IsVisible = false;
		this.fullCovStore.IsInteractive = false;
		this.notEnoughGold.IsVisible = false;
		this.notEnoughGold.enabled = false;
	}

	/// <summary>
	/// Once the panel is in, the menu state moves to ItemStoreNotEnough and its buttons are readied
	/// for the gamepad.
	/// </summary>
	public void NotEnoughCashTweenInDone() {
		MenuState.UpdateMenuState(ActiveMenu.ItemStoreNotEnough, previousControl);
		events.ReadyButtons(ActiveMenu.ItemStoreNotEnough);
	}

	/// <summary>
	/// Picks which menu gets focus after the not-enough-coins panel closes. Checks run in order:
	/// back to the item store (scrolled to the top) unless the previous menu was one of the listed
	/// ones or a death or mode panel is open; then the death offer; then mode unlock; then revert
	/// the stack if no ad, quest skip or unlock sprite is showing; then ability unlock; otherwise
	/// quest skip.
	/// </summary>
	public void NotEnoughCashTweenDone() {
		if(AppOptions.controls == (int)ControlScheme.Gamepad) {
			InControlInputAdapter.ignoreInput = false;
		}
		DLog.Log("Calling NotEnoughCashTweenDone() with previous menu: " + MenuState.previousMState);
		fullCover.IsVisible = false;
		notEnoughGold.IsVisible = false;
		notEnoughGold.enabled = false;

		if (MenuState.previousMState != ActiveMenu.NotEnoughCoins 
		    && MenuState.previousMState != ActiveMenu.ItemStore
		    && MenuState.previousMState != ActiveMenu.DeathIAP	
			&& !deathIAP.IsVisible
			&& !modeSelectIAP
			&& MenuState.previousMState != ActiveMenu.QuestSkip
		    && MenuState.previousMState != ActiveMenu.GoldStore) {
			
			DLog.Log("joysticklog: Calling some stuff on item store");
			DOTween.To(() => this.scrollPanel.ScrollPosition, 
			           x => this.scrollPanel.ScrollPosition = x, 
			           new Vector2(0, 0),
			           0.2f).SetOptions(AxisConstraint.Y, true).SetId("scrollupexit");
				
			MenuState.UpdateMenuState(ActiveMenu.ItemStore, null);
			
			events.ReadyButtons(ActiveMenu.ItemStore);
		} else if (MenuState.previousMState == ActiveMenu.DeathIAP
			|| this.deathIAP.IsVisible) {
			DLog.Log("joysticklog: Calling deathIAP stuff");
			MenuState.UpdateMenuState(ActiveMenu.DeathIAP, null);
			IAPCostButton.Focus();
		} else if (modeSelectIAP) {
			modeSelectIAP = false;
			MenuState.UpdateMenuState(ActiveMenu.ModeUnlock, null);
			events.ReadyButtons(ActiveMenu.ModeUnlock);
		} else if (!adManager.showingAd && !questSkipPanel.IsVisible && !abilityM.unlockSprite.IsVisible) {
			DLog.Log("Showing ad was false so reverting", Color.green);
			MenuState.RevertMenuState();
		} else if (abilityM.unlockSprite.IsVisible) {
			DLog.Log("unlock sprite visible", Color.green);
			MenuState.UpdateMenuState(ActiveMenu.AbilityUnlock, null);
			events.ReadyButtons(ActiveMenu.AbilityUnlock);
		} else {
			DLog.Log("Stack: Setting quest skip menu");
			MenuState.UpdateMenuState(ActiveMenu.QuestSkip, null);
			events.ReadyButtons(ActiveMenu.QuestSkip);
		}
	}

	/// <summary>
	/// Marks the ad as coming from the not-enough-coins panel so AdManager can return here, and
	/// moves the menu to EndAd with the video button as the control to restore.
	/// </summary>
	public void VideoButtonPress() {
		MenuState.UpdateMenuState(ActiveMenu.EndAd, notEnoughCoinsVidBtn);
		adManager.fromNotEnoughCoins = true;
		adManager.showingAd = true;
		MasterAudio.PlaySoundAndForget(sounds.soundButtonClickMajor);
		//do ad stuff
		adManager.ShowIncentivizedAd();
	}

	/// <summary>
	/// Plays the three out tweens; ThanksOutTweenDone hides the panels when they end.
	/// </summary>
	public void ThankYouReturn() {
		MasterAudio.PlaySoundAndForget(sounds.soundButtonClickMinor);
		thanksOut.Play();
		brokeOut.Play();
		coverOut.Play();
		
	}


	public void ThanksOutTweenDone() {
		fullCover.ZOrder = coverZOrder;
		fullCover.IsVisible = false;
		thankYou.IsVisible = false;
		notEnoughGold.IsVisible = false;
	}

	/// <summary>
	/// Opens the chooser for a potion bought with both slots full, showing the two held items. Held
	/// codes map to potionList by code minus one, so code 3 shows potionList[2].
	/// </summary>
	public void FullInventory(int item) {
		fullItemID = item;
		PickupStats potion1 = potionList[InventoryManager.heldItems[0] - 1].GetComponent<PickupStats>();
		PickupStats potion2 = potionList[InventoryManager.heldItems[1] - 1].GetComponent<PickupStats>();
		textStrings.TryGetValue(potion1.nameKey, out retrievedText);
		fullInvenItemName1.Text = retrievedText;
		textStrings.TryGetValue(potion2.nameKey, out retrievedText);
		fullInvenItemName2.Text = retrievedText;
		fullInvenItem1.SpriteName = potion1.spriteName;
		fullInvenItem2.SpriteName = potion2.spriteName;
		textStrings.TryGetValue(1970, out retrievedText);
		labelFullInventory.Text = retrievedText;
		textStrings.TryGetValue(1980, out retrievedText);
		labelItemPick.Text = retrievedText;
		textStrings.TryGetValue(1990, out retrievedText);
		labelCancelPurchase.Text = retrievedText;
		textStrings.TryGetValue(920, out retrievedText);
		fullInCancelLabel.Text = retrievedText;
		fullInventoryMain.IsVisible = true;
		fullCovStore.IsVisible = true;
		fullCovStore.ZOrder = fullInventoryMain.ZOrder - 1;
		fullInventoryIn.Play();
		fullCover.IsVisible = true;
		coverIn.Play();
	}

	/// <summary>
	/// Puts the pending potion into inventory slot 0 (ReplaceItem2 uses slot 1); purchasedItem 1
	/// stores the heal potion as PickupType.Health, anything else stores the store potion's code.
	/// Shows the result through buySuccessIn, separate from BuyResults.
	/// </summary>
	public void ReplaceItem1() {
		MasterAudio.PlaySoundAndForget(sounds.soundButtonClickMajor);
		if (purchasedItem == 1) {
			im.ReplaceItem(0, (int)PickupType.Health);
			buySuccessIcon.SpriteName = healPotion.spriteName;
			textStrings.TryGetValue(healPotion.nameKey, out retrievedText);
			buySuccessItemName.Text = retrievedText;
		}
		else {
			im.ReplaceItem(0,storePotion.inventoryPickupCode);
			buySuccessIcon.SpriteName = storePotion.spriteName;
			textStrings.TryGetValue(storePotion.nameKey, out retrievedText);
			buySuccessItemName.Text = retrievedText;
		}
		fullInventoryOut.Play();
		buySuccessMain.IsVisible = true;
		buySuccessIn.Play();
		DLog.Log("Bought item");
		events.BoughtItem();
	}

	public void ReplaceItem2() {
		MasterAudio.PlaySoundAndForget(sounds.soundButtonClickMajor);
		if (purchasedItem == 1) {
			im.ReplaceItem(1,(int)PickupType.Health);
			buySuccessIcon.SpriteName = healPotion.spriteName;
			textStrings.TryGetValue(healPotion.nameKey, out retrievedText);
			buySuccessItemName.Text = retrievedText;
		}
		else {
			im.ReplaceItem(1,storePotion.inventoryPickupCode);
			buySuccessIcon.SpriteName = storePotion.spriteName;
			textStrings.TryGetValue(storePotion.nameKey, out retrievedText);
			buySuccessItemName.Text = retrievedText;
		}
		fullInventoryOut.Play();
		buySuccessMain.IsVisible = true;
		buySuccessIn.Play();
		DLog.Log("Bought item");
		events.BoughtItem();
	}

	/// <summary>
	/// Closes the chooser and makes the pending slot's buy button usable again; bCancelPurchase
	/// tells FullInventoryTweenOutDone to hide the panels.
	/// </summary>
	public void CancelPurchase() {
		MasterAudio.PlaySoundAndForget(sounds.soundButtonClickMinor);
		bCancelPurchase = true;
		coverOut.Play();
		fullInventoryOut.Play();


		//reset item to purchase


		if (fullItemID == 1) {
			buyLabel1.Text = buyString;
			buyLabel1.TextScale = defaultTextScale;
			buyButton1.IsInteractive = true;
		}
		else if (fullItemID == 2) {
			buyLabel2.Text = buyString;
			buyLabel2.TextScale = defaultTextScale;
			buyButton2.IsInteractive = true;
		}
	}

	/// <summary>
	/// After a replacement the cover stays up; BuySuccessTweenOutDone hides it once the result
	/// panel leaves.
	/// </summary>
	public void FullInventoryTweenOutDone() {
		if (bCancelPurchase) {
			bCancelPurchase = false;
			fullCover.IsVisible = false;
			fullInventoryMain.IsVisible = false;
			fullCovStore.IsVisible = false;
		}
	}

	/// <summary>
	/// Result panel dismiss for the replacement path; BuySuccessTweenOutDone completes it.
	/// </summary>
	public void BuySuccessDone() {
		buySuccessIcon.IsVisible = false;
		buySuccessItemName.IsVisible = false;
		buySuccessOut.Play();
		coverOut.Play();

	}

	public void BuySuccessTweenOutDone() {
		fullCovStore.IsVisible = false;
		buySuccessMain.IsVisible = false;
		fullCover.IsVisible = false;
	}

	/// <summary>
	/// Attaches a weapon to the player. The old weapon is found by tag and its rotation stopped
	/// first. When weaponToEquip is set, the given prefab is instantiated and the old weapon
	/// deactivated; otherwise the given object itself, the current weapon on the StoreOut path, is
	/// re-parented and keeps running.
	/// </summary>
	public void EquipWeapon(GameObject weapon) {
		GameObject weaponToRemove = GameObject.FindGameObjectWithTag("Weapon");
		weaponToRemove.GetComponent<RotateSword>().rotating = false;

		GameObject newWeapon = weapon;
		WeaponStats statsObject = newWeapon.GetComponent<WeaponStats>();

		Transform playerPrefab = GameObject.FindGameObjectWithTag("Player").transform;

		if (weaponToEquip) {
			newWeapon = Instantiate(newWeapon);
		}
		newWeapon.transform.parent = playerPrefab;
		// Placed at the weapon's own offset from the player and turned 180 degrees about z.
		newWeapon.transform.localPosition = Vector3.zero + statsObject.offset;
		DLog.Log("offset: " + statsObject.offset + " New localpos: " + newWeapon.transform.localPosition);
		newWeapon.transform.localRotation = Quaternion.Euler(0,0,180);
		rs = newWeapon.GetComponent<RotateSword>();
		if (weaponToEquip) {
			weaponToRemove.SetActive(false);
		}
		rs.blockSprite = GameObject.FindGameObjectWithTag("BlockSprite").GetComponent<SpriteRenderer>();
		rs.radius = statsObject.radius;
		// Clockwise spin negates the speed: a defaultSpin of 200 gives OrbitSpeed -200.
		if (AppOptions.spinClockwise) {
			rs.OrbitSpeed = -statsObject.defaultSpin;
		} else {
			rs.OrbitSpeed = statsObject.defaultSpin;
		}
		rs.rotating = true;
		events.WeaponChanged(statsObject.specialAbility);
	}

	//death IAP stuffs



	//setting up buttons, etc for the next IAP window
	public void DeathIAP()
	{
		Heyzap.HZIncentivizedAd.Fetch();
		textStrings = GameObject.FindGameObjectWithTag("Dict").GetComponent<DialogContainer>().dialog;
		deathIAPCost = 
			PlayerHealth.deathIAPcost 
				+ (250 * deathIAPCount);
		deathCostLabel.Text = deathIAPCost
			.ToString();
		textStrings.TryGetValue(3320, out retrievedText);
		deathHeader.Text = retrievedText;

		DLog.Log("IAP Count: " + deathIAPCount.ToString()
			+ " Ad available: " + Heyzap.HZIncentivizedAd.IsAvailable());

		if (deathIAPCount == 0  && Heyzap.HZIncentivizedAd.IsAvailable() && DKUnityIAP.hasPremium) {
			DLog.Log("Inside first branch");
			this.deathIAPCost = 0;
			Analytics.CustomEvent("ResIAPOffer", new Dictionary<string, object>());
			DLog.Log("Analytics call done");
			adManager.resAd = true;
			textStrings.TryGetValue(3331, out retrievedText);
			deathDescription.Text = retrievedText;
			this.IAPCostButton.IsVisible = false;
			this.IAPCostButton.IsInteractive = false;
			this.IAPVidButton.IsVisible = true;
			this.IAPVidButton.IsInteractive = true;
			this.IAPVidButton.Invalidate();
			deathIAPvid = true;
		} else {
			textStrings.TryGetValue(3330, out retrievedText);
			this.deathDescription.Text = retrievedText;
			this.IAPCostButton.IsVisible = true;
			this.IAPCostButton.IsInteractive = true;
			this.IAPVidButton.IsVisible = false;
			this.IAPVidButton.IsInteractive = false;
			this.IAPCostButton.Invalidate();
			deathIAPvid = false;
		}
		DLog.Log("Firebase call going out");
		FirebaseAnalytics.LogEvent(
			FirebaseAnalytics.EventPresentOffer,
			new Parameter(FirebaseAnalytics.ParameterQuantity, 1),
			new Parameter(FirebaseAnalytics.ParameterItemId, "deathIAP"),
			new Parameter(FirebaseAnalytics.ParameterItemCategory, "deathIAP"),
			new Parameter(FirebaseAnalytics.ParameterPrice, deathIAPCost)
		);
		DLog.Log("Firebase call done");
		IAPExitButton.IsInteractive = true;
		IAPExitButton.Invalidate();
		uiCop.DisablePointers();

		this.deathIAP.IsVisible = true;
		this.deathIAP.IsInteractive = true;
		this.deathIAPcover.IsVisible = true;
		// Layered just above the HUD root so the offer covers the HUD.
		this.deathIAP.ZOrder = hudRoot.ZOrder + 1;
		DOTween.To(() => this.deathIAPcover.Opacity,
		           x => this.deathIAPcover.Opacity = x,
		           0.9f,
		           0.3f);
		resIcon.Size = resSize;
		this.unlockMan.CopyCurrencyDisplay(true);
		deathIn.Play();
	}

	/// <summary>
	/// Closes the revive offer once per opening: hides the copied coin display, counts the offer so
	/// the next costs 250 more, releases PlayerHealth from waiting, and fades the cover over 1 s.
	/// DeathOutTweenDone clears the guard.
	/// </summary>
	public void DeathIAPOut()
	{
		if (!deathInProg) {
			this.unlockMan.DismissCopiedCurrencyDisplay();
			deathInProg = true;
			IAPExitButton.IsInteractive = false;
			deathIAPCount++;
			DLog.Log("IAP setting to false");
			PlayerHealth.waitingForIAP = false;
			this.onDeathIAP = false;
			DOTween.To(() => this.deathIAPcover.Opacity,
		           x => this.deathIAPcover.Opacity = x,
		           0f,
		           1f);
			deathOut.Play();
		}
	
	}

	/// <summary>
	/// On gamepad, focuses the visible button, video or cost, once the offer has slid in.
	/// </summary>
	public void DeathInTweenDone() {
		if (AppOptions.controls == (int)ControlScheme.Gamepad) {
			MenuState.UpdateMenuState(ActiveMenu.DeathIAP, null);
			//if deathIAPvid is true, focus on that btn instead
			if (this.deathIAPvid) {
				IAPVidButton.Focus();
			} else {
				IAPCostButton.Focus();
			}
		}

		if (AppOptions.enableBotStat) {
			events.BotWasIncremented(ActiveMenu.DeathIAP);
		}
	}


	/// <summary>
	/// Tween callback: hides the offer, restores the icon size and clears deathInProg so the next
	/// DeathIAPOut can run.
	/// </summary>
	public void DeathOutTweenDone() {
		uiCop.EnablePointers();
		this.deathIAPcover.IsVisible = false;
		resIcon.Size = resSize;
		this.deathIAP.IsInteractive = false;
		this.deathIAP.IsVisible = false;
		this.deathInProg = false;
	}

	/// <summary>
	/// Shows the IAP not-enough-coins panel above whatever asked for it, checked in order: quest
	/// skip, death offer, mode select, ability unlock, else two layers below the gold store sprite.
	/// The cover always sits one layer below the panel.
	/// </summary>
	public void IAPNotEnoughCoins(int cost, int available) {
		MenuState.UpdateMenuState(ActiveMenu.NotEnoughCoins, null);
		FirebaseAnalytics.LogEvent(
			"not_enough_coins",
			"needs", cost - available
		);
		DLog.Log("Not enough coins");
		notEnoughCoins = true;
		this.IAPnotEnoughGold.gameObject.SetActive(true);
		this.IAPnotEnoughGold.enabled = true;
		if (this.questSkipNotEnough) {
			this.IAPnotEnoughGold.ZOrder = this.unlockMan.questSkipPanel.ZOrder + 2;
			this.gs.calledFromQuestSkip = true;
		} else if (this.onDeathIAP) {
			DLog.Log("Not enough coins Death IAP");
			this.IAPnotEnoughGold.ZOrder = this.deathIAP.ZOrder + 2;
		} else if (this.modeSelectIAP) {
			DLog.Log("Not enough coins modeSelectIAP", Color.green);
			this.IAPnotEnoughGold.ZOrder = this.modeUnlockSprite.ZOrder + 2;
			this.gs.modeSelectIAP = true;
			this.gs.iapZorder = this.IAPnotEnoughGold.ZOrder;
		} else if (this.abilityUnlocks) {
			this.IAPnotEnoughGold.ZOrder = this.abilityM.unlockMenuZorder + 2;
		} else {
			IAPnotEnoughGold.ZOrder = gs.GetComponent<dfSprite>().ZOrder - 2;
		}
		this.IAPnotEnoughGold.IsVisible = true;
		this.IAPfullCovStore.gameObject.SetActive(true);
		this.IAPfullCovStore.IsVisible = true;
		//set proper zorder
		IAPfullCovStore.ZOrder = IAPnotEnoughGold.ZOrder - 1;
		IAPbrokeIn.Play();
		IAPcovStoreIn.Play();
		Analytics.CustomEvent("NotEnoughCoins", new Dictionary<string, object>());
	}

	//so we don't accidentally turn on the goldstore screen? not sure what this was needed for.
	public void ModeIAPDone() {
		this.modeSelectIAP = false;
		this.gs.modeSelectIAP = false;
	}

	/// <summary>
	/// Closes the IAP not-enough-coins panel. On gamepad, unless the gold store was the previous
	/// menu, the menu stack is reverted; otherwise quest skip, mode unlock, then ability or
	/// telekinesis unlock get focus, in that order. Gamepad input stays off until
	/// IAPNotEnoughCashTweenDone.
	/// </summary>
	public void IAPExitNotEnoughCoinsMenu()
	{
		if (AppOptions.controls == (int)ControlScheme.Gamepad) {
			InControlInputAdapter.ignoreInput = true;
		}
		notEnoughCoins = false;
		MasterAudio.PlaySoundAndForget(sounds.soundButtonClickMinor);
		IAPcovStoreOut.Play();
		IAPbrokeOut.Play();
		DLog.Log("Is unlock state active? " + this.unlockMan.unlockStateActive);
		DLog.Log("Previous menu state: " + MenuState.previousMState);
		DLog.Log("Is mode unlock panel visible? " + this.modeUnlockSprite.IsVisible, Color.magenta);
		if (AppOptions.controls == (int)ControlScheme.Gamepad && MenuState.previousMState != ActiveMenu.GoldStore) {
			DLog.Log("Reverting menu state with stack");
			MenuState.RevertMenuState();
		} else {
			DLog.Log("NOT reverting menu state with stack");
			if (MenuState.previousMState == ActiveMenu.QuestSkip) {
				MenuState.UpdateMenuState(ActiveMenu.QuestSkip, null);
				events.ReadyButtons(ActiveMenu.QuestSkip);
			} else if (this.modeUnlockSprite.IsVisible) { //revert back to the previous menu here. Is it mode unlock?
				DLog.Log("ModeUnlockSprite was visible", Color.green);
				MenuState.UpdateMenuState(ActiveMenu.ModeUnlock, null);
				events.ReadyButtons(ActiveMenu.ModeUnlock);
			} else if (this.abilUnlockSprite.IsVisible) {
				if (this.premiumSprite.IsVisible) { //it's the telekinsis.
					MenuState.UpdateMenuState(ActiveMenu.TeleUnlock, null);
					events.ReadyButtons(ActiveMenu.TeleUnlock);
				} else {
					MenuState.UpdateMenuState(ActiveMenu.AbilityUnlock, null);
					events.ReadyButtons(ActiveMenu.AbilityUnlock);
				}
			}
		}

		// While the unlock state is active, the quest skip panel is shown and tweened back in.
		if (this.unlockMan.unlockStateActive) { //if we're in unlock state then we need to re-enable the quest skip button.
			this.unlockMan.questSkipPanel.IsVisible = true;
			this.unlockMan.skipPanelIn.Play();
			this.unlockMan.questSkipPanel.IsInteractive = true;
		}
	}

	public void IAPStoreCoverOutTweenDone() {
		this.IAPfullCovStore.IsVisible = false;
		this.IAPfullCovStore.IsInteractive = false;
		this.IAPnotEnoughGold.IsVisible = false;
		this.IAPnotEnoughGold.enabled = false;
		this.IAPnotEnoughGold.gameObject.SetActive(false);
		this.IAPfullCovStore.gameObject.SetActive(false);

	}

	/// <summary>
	/// Re-enables gamepad input, hides the panel and, when the death offer was the previous menu,
	/// returns focus to its cost button.
	/// </summary>
	public void IAPNotEnoughCashTweenDone() {
		if (AppOptions.controls == (int)ControlScheme.Gamepad) {
			InControlInputAdapter.ignoreInput = false;
		}
		IAPfullCovStore.IsVisible = false;
		IAPnotEnoughGold.IsVisible = false;
		IAPnotEnoughGold.enabled = false;
		DLog.Log("IAPNotEnoughCashTweenDone()");
		if (MenuState.previousMState == ActiveMenu.DeathIAP) {
			MenuState.UpdateMenuState(ActiveMenu.DeathIAP, null);
			DLog.Log("Focusing IAP Cost button: " + dfGUIManager.ActiveControl.name);
			this.IAPCostButton.Focus();
			DLog.Log("AFTER focusing IAP Cost button: " + dfGUIManager.ActiveControl.name);
		}
	}

	/// <summary>
	/// Pays for an unlock from coins; success goes through DeathIAPOut, which also counts an offer
	/// and clears onDeathIAP, and failure opens the IAP not-enough-coins panel.
	/// </summary>
	public void UnlockPurchase(int unlockNum, int cost) {
		DLog.Log("purchasing an unlock");
		if (cost > SPrefs.GetInt("dk_coins")) {
			MasterAudio.PlaySoundAndForget(sounds.soundBuyFail);
			IAPNotEnoughCoins(cost, SPrefs.GetInt("dk_coins"));
		} else {
			MasterAudio.PlaySoundAndForget(sounds.soundBuySuccess);
			SPrefs.SetInt("dk_coins",SPrefs.GetInt("dk_coins") - cost);
			events.CurrencyChangedNoUpdate();
			PlayerStats.spentSessionGold += cost;
			DeathIAPOut();
		}
	}

	/// <summary>
	/// Cuts the result animation short: stopping every coroutine on this component also ends any
	/// ScrollHack or BringInStore still waiting, then the same fade-out as BuyResults runs and ends
	/// in BuySuccessOutDone.
	/// </summary>
	public void DismissTapReceived() {
		this.StopAllCoroutines();
		buySuccessIcon.IsVisible = false;
		buySuccessItemName.IsVisible = false;
		DOTween.To(() => buySuccessScroll.Opacity, x => buySuccessScroll.Opacity = x, 0f, 0.3f);
		DOTween.To(() => fullCovStore.Opacity, x => fullCovStore.Opacity = x, 0f, 0.3f).OnComplete(BuySuccessOutDone);
	}

	/// <summary>
	/// Entries follow ShuffleItems' display order; the list holds four entries when the heart slot
	/// is hidden and five otherwise.
	/// </summary>
	public void JoystickButton1() {
		previousControl = joystickBtn1;
		this.joystickButtonMethods[0].Invoke();
	}

	public void JoystickButton2() {
		previousControl = joystickBtn2;
		this.joystickButtonMethods[1].Invoke();
	}

	public void JoystickButton3() {
		previousControl = joystickBtn3;
		this.joystickButtonMethods[2].Invoke();
	}

	public void JoystickButton4() {
		previousControl = joystickBtn4;
		this.joystickButtonMethods[3].Invoke();
	}

	public void JoystickButton5() {
		previousControl = joystickBtn5;
		this.joystickButtonMethods[4].Invoke();
	}

	/// <summary>
	/// Maps buy button control names to their handlers; any other name does nothing.
	/// </summary>
	public void ConsumeButtonHandler(string name) {
		switch (name) {
		case "Button-Buy1":
			OnButton1Hit();
			break;
		case "Button-Buy2":
			OnButton2Hit();
			break;
		case "Button-Buy3":
			OnButton3Hit();
			break;
		case "Button-Buy4":
			OnButton4Hit();
			break;
		case "Button-Buy5":
			OnButton5Hit();
			break;
		}
	}
}
