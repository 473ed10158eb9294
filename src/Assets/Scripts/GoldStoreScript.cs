/*
 * Runs the gold (real-money) store screen and a separate premium upsell popup. StoreEnable sets
 * the layering for whichever menu opened the store, then calls GetStrings for localized text and
 * store prices, then SetupItems, which calls ShuffleItems to reorder the five item dialogs by
 * which non-consumables the player owns. A buy button calls SetupBuyLabels and
 * iapClass.OnPurchaseClicked, then the WaitForPurchase coroutine polls the static
 * DKUnityIAP.purchaseState and shows a success, cancel or error dialog. Tween-completion callbacks
 * (StoreInTweenDone, StoreOutTweenDone, BuySuccessTweenOutDone) finish each transition and restore
 * menu state. InControlInputAdapter.blockPresses and MenuState are shared with the rest of the
 * menus, and joystickButtonMethods maps joystick focus slots to buy handlers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using DarkTonic.MasterAudio;
using UnityEngine.Analytics;
using Firebase.Analytics;

/// <summary>
/// Start must run before ShuffleItems, because it creates joystickButtonMethods. GetStrings must
/// run before SetupItems, because it fills textStrings.
/// </summary>
public class GoldStoreScript : MonoBehaviour {
    /// <summary>
    /// Parameterless handler type, used so that each joystick slot can hold one of the OnButtonNHit
    /// methods.
    /// </summary>
    public delegate void GoldStoreMethods();
    public dfSprite mmRootSprite;
    /// <summary>
    /// When true, StoreOutTweenDone returns to the main menu whatever the previous menu state was,
    /// and then clears the flag.
    /// </summary>
    public bool backToMain;
    /// <summary>
    /// Set by buttons 3 to 5 as soon as they are pressed, before any purchase happens. The next
    /// ShuffleItems call then skips reordering once and clears the flag.
    /// </summary>
    bool boughtConsumable;
	/// <summary>
	/// Set once the both-owned layout is applied. It blocks every later reorder branch in
	/// ShuffleItems, so that layout stays fixed.
	/// </summary>
	bool ownBoth;

    public DKUnityIAP iapClass;
    public dfPanel hudHolder;
    public dfSprite storeMainSprite;
    public dfSprite storeSprite;
    public dfButton score;
    public dfTweenVector3 storeIn;
    public dfTweenVector3 storeOut;

    public dfSprite inputBlock;

    /// <summary>
    /// A true value makes every buy button refuse to start another purchase. Within this class it
    /// is only written by onUnexpectedStoreError, which clears it.
    /// </summary>
    public bool purchaseStarted = false;
    public bool purchaseSuccess = false;
    public float timer = 30f;

    //Item dialog containers
    public dfSprite itemDialog1;
    public dfSprite itemDialog2;
    public dfSprite itemDialog3;
    public dfSprite itemDialog4;
    public dfSprite itemDialog5;

    //Item Icons
    public dfSprite itemIcon1;
    public dfSprite itemIcon2;
    public dfSprite itemIcon3;
    public dfSprite itemIcon4;
    public dfSprite itemIcon5;

    //Item names
    public dfLabel itemName1;
    public dfLabel itemName2;
    public dfLabel itemName3;
    public dfLabel itemName4;
    public dfLabel itemName5;

    //Item Descriptions
    public dfLabel itemDesc1;
    public dfLabel itemDesc2;
    public dfLabel itemDesc3;
    public dfLabel itemDesc4;
    public dfLabel itemDesc5;

    //Item Cost Labels
    public dfLabel itemCost1;
    public dfLabel itemCost2;
    public dfLabel itemCost3;
    public dfLabel itemCost4;
    public dfLabel itemCost5;

    //Buy Buttons
    public dfButton buyButton1;
    public dfButton buyButton2;
    public dfButton buyButton3;
    public dfButton buyButton4;
    public dfButton buyButton5;

    //Joystick Help Buttons
    public dfButton joystickBtn1;
    public dfButton joystickBtn2;
    public dfButton joystickBtn3;
    public dfButton joystickBtn4;
    public dfButton joystickBtn5;

    //Buy Labels
    public dfLabel buyLabel1;
    public dfLabel buyLabel2;
    public dfLabel buyLabel3;
    public dfLabel buyLabel4;
    public dfLabel buyLabel5;

    public dfLabel LabelThanks;
    public dfLabel shopLabel;
    public dfLabel cancelLabel;

    public dfButton ButtonReturn;
    public dfButton ButtonReturn2;
    public dfLabel returnLabel;

    public dfSprite fullCover;
    public dfSprite thankYou;
    public dfSprite backgroundCover;
    public dfSprite screenCover;
    public dfSprite thanksIcon;
    public dfSprite softStoreSprite;
    public dfSprite buyCover;

    public dfLabel thanksItemLabel;
    public dfLabel thanksItemDescription;
    public dfLabel contactingLabel;

    string itemThanksDesc1;
    string itemThanksDesc2;
    string itemThanksDesc3;
    string thanksName1;
    string thanksName2;
    string thanksName3;
    string thanksName4;
    string thanksName5;
    string sorry1;
    string noNetTitle;
    string noNetDesc;
    string contactingString;
	string errorString;

    public dfTweenFloat coverIn;
    public dfTweenFloat coverOut;
    public dfTweenFloat backgroundIn;
    public dfTweenFloat backgroundOut;
    public dfTweenFloat thanksIn;
    public dfTweenFloat thanksOut;
    public dfTweenFloat buyCoverIn;
    public dfTweenFloat buyCoverOut;

    int coverZOrder;
    /// <summary>
    /// When true, StoreEnable skips the slide-in tween and SetupItems skips ShuffleItems. It is
    /// private and is only read here.
    /// </summary>
    bool bCancelPurchase = false;
    private bool bDontShuffle;
    
    //Buy Success Dialog Labels
    public dfLabel buySuccessItemName;
    public dfLabel labelYouPurchased;
    public dfLabel labelEquipped;

    public dfSprite buySuccessScroll;
    public dfSprite successItemIcon;

    public dfTweenFloat scrollOpacIn;
    public dfTweenFloat itemNameIn;
    public dfTweenFloat itemIconIn;

    int goldCount;

    public ActiveUIControl auic;
    public LogoRotateTweens lrt;
    public CoinDoublerScript cds;
	public UnlockManager unlockMan;
    public GameEvents events;

    public AppOptions options;

    public UIIndicatorCop uiCop;
	StoreScript storeScript;
    public AbilityMenu abilityMenu;

    private string boughtString, buyString;

    float defaultTextScale;

    /// <summary>
    /// Original positions of the five item dialogs, captured once by ShuffleItems before any move.
    /// Index n-1 holds the original slot of dialog n, so index 0 is the topmost slot.
    /// </summary>
    public List<Vector3> itemPositions;
    public List<Vector3> itemPositions2;

    private int backZorder;

    /// <summary>
    /// Set when a purchase ends in state 2 (cancel), so that BuySuccessDone skips its click sound.
    /// BuySuccessDone clears it again.
    /// </summary>
    private bool orderCanceled = false;
    /// <summary>
    /// When true, StoreEnable layers the store relative to iapZorder: the store goes two above it
    /// and the cover one above it.
    /// </summary>
    public bool modeSelectIAP = false;
    public int iapZorder = 0;

    /// <summary>
    /// calledFromStore layers the store over storeSprite. calledFromMain layers it over the score
    /// button and is cleared on use. StoreEnable checks calledFromMain first.
    /// </summary>
    public bool calledFromStore = false;
    public bool calledFromMain = false;
    
    /// <summary>
    /// Passed to Analytics.Transaction as the receipt for every successful purchase.
    /// </summary>
    string receiptData;

    public dfScrollPanel mainStorePanel;
    dfControl[] scrollControls;

    public dfScrollPanel scrollPanel;
	
	/// <summary>
	/// Localized dialog dictionary keyed by numeric text ids, fetched in GetStrings. TryGetValue
	/// sets retrievedText to null when a key is missing, and that null is written straight into the
	/// target label or field.
	/// </summary>
	Dictionary<int, string> textStrings;
	string retrievedText;
	/// <summary>
	/// This class's own state value, separate from DKUnityIAP.purchaseState, which is what the wait
	/// loop reads. It is reset to 0 after success or cancel and set to 3 by onUnexpectedStoreError.
	/// </summary>
	internal int purchaseState=0;

    public StoreSounds sounds;

    /// <summary>
    /// Z orders captured in Start. StoreEnable restores them when no caller flag or IAP mode
    /// applies.
    /// </summary>
    private int originalZMain;
    private int originalZcover;
    /// <summary>
    /// One-shot flags for the premium-only, coin-doubler-only and both-owned layouts. Each keeps
    /// its layout from being applied twice. shuffled is reset after a successful purchase so that
    /// the layout is recomputed.
    /// </summary>
    bool shuffled;
    bool shuffledCD;
	public bool shuffledBoth;
    /// <summary>
    /// Guards the single capture of itemPositions, so that later calls never record already-moved
    /// positions as originals.
    /// </summary>
    bool positionsStored = false;

    public dfLabel errorLabel;

    /// <summary>
    /// Flags set by other screens to say how the store was opened. StoreEnable reads and clears
    /// calledFromQuestSkip, and StoreOut reads and clears calledFromTeleportUnlock.
    /// </summary>
    public bool calledFromDeathIAP = false;
    public bool calledFromTeleportUnlock = false;
    public bool calledFromQuestSkip = false;

    /// <summary>
    /// Slot i is invoked by JoystickButton(i+1). ShuffleItems rebuilds it in joystick mode so that
    /// slot 0 is the dialog shown at the top. Until it is filled, calling any JoystickButtonN
    /// throws ArgumentOutOfRangeException.
    /// </summary>
    public List<GoldStoreMethods> joystickButtonMethods;

    /// <summary>
    /// Labels and sprites of the premium upsell popup. prusBase is the root, prusCover is the
    /// dimming layer and prusHolder is the panel that fades.
    /// </summary>
    public dfLabel prusHeaderLabel;
    public dfLabel prusDescripLabel;
    public dfLabel prusPriceLabel;

    public dfSprite prusHolder;
    public dfSprite prusCover;
    public dfSprite prusBase;

    public dfSpriteAnimation mmPremiumAnim;
    public dfTweenPlayableBase upsellAnim;

    /// <summary>
    /// Duration in seconds of the upsell fade-in and fade-out tweens.
    /// </summary>
    public float prusInTime = 0.5f;

    /// <summary>
    /// Set by OnButton1HitUpsell. RevealLabels and BuySuccessTweenOutDone then show the result
    /// dialog on the upsell popup instead of the store, and the flag is cleared afterwards.
    /// </summary>
    bool fromUpsell;

    void Awake()
    {
        // Needs scene objects tagged "Scripts2" and "StoreUI". If either is missing,
        // FindGameObjectWithTag returns null and the GetComponent call throws.
        uiCop = GameObject.FindGameObjectWithTag("Scripts2").GetComponent<UIIndicatorCop>();
        storeScript = GameObject.FindGameObjectWithTag("StoreUI").GetComponent<StoreScript>();
    }

	// Use this for initialization
	void Start () {
        // The input blocker starts hidden and is only shown while a purchase is pending.
        inputBlock.gameObject.SetActive(false);
        purchaseState = 0;
        Debug.Log("Initializing store");
        // Records the editor-set z orders before StoreEnable changes them, so the default branch
        // there can restore them.
        originalZcover = backgroundCover.ZOrder;
        originalZMain = storeMainSprite.ZOrder;
        // Created empty here. It stays empty until ShuffleItems runs in joystick mode.
        joystickButtonMethods = new List<GoldStoreMethods>();
    }

    void OnEnable()
    {
        // Refreshes all store text whenever the language changes while this object is enabled.
        // OnDisable removes the handler so that a disabled store does not receive the event.
        GameEvents.changedLanguage += GetStrings;
    }

    void OnDisable()
    {
        GameEvents.changedLanguage -= GetStrings;
    }

    /// <summary>
    /// Opens the store. It first picks z orders for the store panel and background cover from the
    /// caller flags, in priority order: main menu, IAP mode or unlock or death IAP, item store,
    /// quest skip, then the defaults. It then fills text and items and starts the slide-in tween.
    /// Example: with calledFromMain and a score ZOrder of 10, the store goes to 13 and the cover to
    /// 12.
    /// </summary>
    public void StoreEnable()
    {
		auic.OnGoldStoreEnable();
        timer = 30;
        
        if (calledFromMain)
        {
            DLog.Log("Calledfrommain");
            // Cleared at once so that the next open without the flag does not reuse the main-menu
            // layering.
            calledFromMain = false;
            storeMainSprite.ZOrder = score.ZOrder + 3;
            backgroundCover.gameObject.SetActive(true);
            backgroundCover.ZOrder = score.ZOrder + 2;
        }
        else if (modeSelectIAP || abilityMenu.unlockUp || storeScript.onDeathIAP)
        {
            DLog.Log("Abilitymenu.unlockup or modeselectIAP");
            storeMainSprite.ZOrder = iapZorder + 2;
            backgroundCover.gameObject.SetActive(true);
            backgroundCover.ZOrder = iapZorder + 1;
            DLog.Log("IAPZorder in gold script: " + iapZorder);
            DLog.Log("Store zorder: " + storeMainSprite.ZOrder);
        }
        else if(calledFromStore)
        {
            DLog.Log("CalledFromStore");
            storeMainSprite.ZOrder = storeSprite.ZOrder + 2;
            backgroundCover.gameObject.SetActive(true);
            backgroundCover.ZOrder = storeSprite.ZOrder + 1;
        }
        else if(calledFromQuestSkip)
        {
            // With the game paused, the store is layered over the not-enough-gold dialog that is
            // already showing. Otherwise it is layered over the HUD.
            DLog.Log("Called From Quest skip and paused? " + pauseButton.isPaused);
            if(!pauseButton.isPaused)
            {
                storeMainSprite.ZOrder = hudHolder.ZOrder + 2;
                backgroundCover.gameObject.SetActive(true);
                backgroundCover.ZOrder = hudHolder.ZOrder + 1;
            }
            else
            {
                storeMainSprite.ZOrder = storeScript.IAPnotEnoughGold.ZOrder + 2;
                backgroundCover.gameObject.SetActive(true);
                backgroundCover.ZOrder = storeScript.IAPnotEnoughGold.ZOrder + 1;
            }
            calledFromQuestSkip = false;
        }
        else
        {
            DLog.Log("Gold store no bools");
            storeMainSprite.ZOrder = originalZMain;
            backgroundCover.gameObject.SetActive(true);
            backgroundCover.ZOrder = originalZcover;
        }

        MasterAudio.PlaySoundAndForget(sounds.soundStoreEnter);
        // Saved before the adjustment below. StoreOutTweenDone puts the cover back to this value.
        backZorder = backgroundCover.ZOrder;
        
        // Captured on every open, from the first buy button. SetupButtons restores it, and
        // ShuffleItems uses twice this value for an unbought coin doubler label.
        defaultTextScale = buyButton1.TextScale;
        gameObject.SetActive(true);
        GetStrings();

        fullCover.IsVisible = false;
        backgroundCover.IsVisible = true;

        // Keeps the cover directly under the store panel. In the unlock flow the cover keeps the z
        // order chosen above.
        if (!abilityMenu.unlockUp) { backgroundCover.ZOrder = storeMainSprite.ZOrder - 1; }

        // The background fade only runs when the item store is not already showing its own
        // background.
        if (!StoreScript.storeActive)
        {
            backgroundIn.Play();
        }
        

        storeMainSprite.enabled = true;
        storeMainSprite.IsVisible = true;
        SetupItems();
        scrollPanel.Invalidate();
        // Controls mode 1 is the joystick mode. Only there are the per-item joystick help buttons
        // shown and clickable.
        if (AppOptions.controls == 1)
        {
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
        }
        else
        {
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
        DLog.Log("Updating to gold store state", Color.magenta);
        // Sets the global menu state so that shared input handling treats the gold store as the
        // active menu.
        MenuState.UpdateMenuState(ActiveMenu.GoldStore);
        if (!bDontShuffle)
        {
            storeIn.Play();
        }
    }

    void GetStrings()
    {
        // The dictionary is looked up again on every call, so a language change is picked up. Each
        // key then fills either a label directly or a string field used later by the dialogs.
        textStrings = GameObject.FindGameObjectWithTag("Dict").GetComponent <DialogContainer>().dialog;
        textStrings.TryGetValue(2540, out retrievedText);
        shopLabel.Text = retrievedText;
        textStrings.TryGetValue(2530, out retrievedText);
        boughtString = retrievedText;
        textStrings.TryGetValue(1900, out retrievedText);
        buyString = retrievedText;
        textStrings.TryGetValue(1960, out retrievedText);
        returnLabel.Text = retrievedText;

        textStrings.TryGetValue(2940, out retrievedText);
        LabelThanks.Text = retrievedText;
        textStrings.TryGetValue(2950, out retrievedText);
        itemThanksDesc1 = retrievedText;
        textStrings.TryGetValue(2990, out retrievedText);
        // Wrapped in line breaks because WaitForPurchase appends the player's coin total after it
        // for coin packs.
        itemThanksDesc2 = "\n" + retrievedText + "\n";
        textStrings.TryGetValue(2955, out retrievedText);
        itemThanksDesc3 = retrievedText;
        textStrings.TryGetValue(3000, out retrievedText);
        labelEquipped.Text = retrievedText;
        textStrings.TryGetValue(2960, out retrievedText);
        thanksName1 = retrievedText;
        textStrings.TryGetValue(2985, out retrievedText);
        thanksName2 = retrievedText;
        textStrings.TryGetValue(2970, out retrievedText);
        thanksName3 = retrievedText;
        textStrings.TryGetValue(2975, out retrievedText);
        thanksName4 = retrievedText;
        textStrings.TryGetValue(2980, out retrievedText);
        thanksName5 = retrievedText;
        textStrings.TryGetValue(1930, out retrievedText);
        sorry1 = retrievedText;

        textStrings.TryGetValue(3170, out retrievedText);
        noNetTitle = retrievedText;
        textStrings.TryGetValue(3180, out retrievedText);
        noNetDesc = retrievedText;

        textStrings.TryGetValue(3190, out retrievedText);
        contactingString = retrievedText;

        textStrings.TryGetValue(3200, out retrievedText);
        errorLabel.Text = retrievedText;

        textStrings.TryGetValue(940, out retrievedText);
        prusHeaderLabel.Text = retrievedText;

        // Uses the same key as itemThanksDesc1, so the upsell popup describes premium with the
        // premium thank-you text.
        textStrings.TryGetValue(2950, out retrievedText);
        prusDescripLabel.Text = retrievedText;

        //Setup the local currency
        itemCost1.Text = iapClass.RetrievePrice("premiumunlock");
        itemCost2.Text = iapClass.RetrievePrice("coindoubler");
        itemCost3.Text = iapClass.RetrievePrice("smallcoins");
        itemCost4.Text = iapClass.RetrievePrice("midcoins");
        itemCost5.Text = iapClass.RetrievePrice("largecoins");
    }

    /// <summary>
    /// Moves the item dialogs so that items already owned go to the bottom and are marked bought
    /// and non-clickable. In joystick mode it rebuilds the slot-to-handler list to match and moves
    /// focus. Example, premium only: dialog 2 takes slot 0, dialogs 3 to 5 take slots 1 to 3, and
    /// dialog 1 takes slot 4, so the list becomes OnButton2Hit, 3, 4, 5, 1.
    /// </summary>
    void ShuffleItems()
    {
        DLog.Log("Own prem? " + DKUnityIAP.hasPremium + 
            " Own CD? " + DKUnityIAP.hasCoinDoubler + 
            " Bought Consume? " + boughtConsumable +
            " Shuffled? " + shuffled +
            " Own Both? " + ownBoth +
            " ShuffledCD? " + shuffledCD +
            " ShuffledBoth? " + shuffledBoth);

        //This is so I can replace the position of the original items
        scrollPanel.ScrollPosition = Vector2.zero;
        if(!positionsStored)
        {
            positionsStored = true;
            itemPositions = new List<Vector3>();
            itemPositions.Add(itemDialog1.Position);
            itemPositions.Add(itemDialog2.Position);
            itemPositions.Add(itemDialog3.Position);
            itemPositions.Add(itemDialog4.Position);
            itemPositions.Add(itemDialog5.Position);
        }

        // A consumable purchase only changes coin counts, so the layout is left alone for one pass
        // and the flag is cleared in the else branch.
        if (!boughtConsumable)
        {
            if (DKUnityIAP.hasPremium && !DKUnityIAP.hasCoinDoubler && !shuffled && !ownBoth)
            {
                shuffled = true;
                DLog.Log("Shuffing because you own premium and nothing else", Color.green);
                itemDialog5.Position = itemPositions[3];
                itemDialog4.Position = itemPositions[2];
                itemDialog2.Position = itemPositions[0];
                itemDialog1.Position = itemPositions[4];
                itemDialog3.Position = itemPositions[1];
                if (AppOptions.controls == 1)
                {
                    joystickButtonMethods.Clear();
                    joystickButtonMethods.Add(OnButton2Hit);
                    joystickButtonMethods.Add(OnButton3Hit);
                    joystickButtonMethods.Add(OnButton4Hit);
                    joystickButtonMethods.Add(OnButton5Hit);
                    joystickButtonMethods.Add(OnButton1Hit);
                }
                buyLabel1.Text = boughtString;
                buyButton1.IsInteractive = false;
                // The larger bought-label scale is skipped for Russian and Chinese, whose text
                // would not fit at that size.
                if (AppOptions.gLanguage != gameLanguage.russian && AppOptions.gLanguage != gameLanguage.chinese)
                {
                    buyLabel1.TextScale = 2.6f;
                }
                if (AppOptions.controls == 1)
                {
                    DLog.Log("Focus button 2");
                    joystickBtn2.Focus();
                    // Presses were blocked while the store opened or while a purchase ran.
                    // Focusing a button is the point where joystick input resumes.
                    InControlInputAdapter.blockPresses = false;
                }
            }
            else if (DKUnityIAP.hasCoinDoubler && !DKUnityIAP.hasPremium && !shuffledCD && !ownBoth)
            {
                shuffledCD = true;
				DLog.Log("Shuffing because you own CD and nothing else", Color.green);
                // Coin doubler only: dialog 2 moves to the bottom slot, and dialog 1 keeps the top
                // slot.
                itemDialog5.Position = itemPositions[3];
                itemDialog4.Position = itemPositions[2];
                itemDialog2.Position = itemPositions[4];
                itemDialog1.Position = itemPositions[0];
                itemDialog3.Position = itemPositions[1];
                if (AppOptions.controls == 1)
                {
                    joystickButtonMethods.Clear();
                    joystickButtonMethods.Add(OnButton1Hit);
                    joystickButtonMethods.Add(OnButton3Hit);
                    joystickButtonMethods.Add(OnButton4Hit);
                    joystickButtonMethods.Add(OnButton5Hit);
                    joystickButtonMethods.Add(OnButton2Hit);
                }
                buyLabel2.Text = boughtString;
                buyButton2.IsInteractive = false;
                if (AppOptions.gLanguage != gameLanguage.russian && AppOptions.gLanguage != gameLanguage.chinese)
                {
                    buyLabel2.TextScale = 2.6f;
                }
                if (AppOptions.controls == 1)
                {
                    DLog.Log("Focus button 1, because CD own");
                    joystickBtn1.Focus();
                    InControlInputAdapter.blockPresses = false;
                }
            }
            else if (DKUnityIAP.hasCoinDoubler && DKUnityIAP.hasPremium && !shuffledBoth && !ownBoth)
            {
                shuffledBoth = true;
                DLog.Log("Shuffing because you own both!", Color.green);
                ownBoth = true;
                itemDialog1.Position = itemPositions[4];
                itemDialog2.Position = itemPositions[3];
                itemDialog3.Position = itemPositions[0];
                itemDialog4.Position = itemPositions[1];
                itemDialog5.Position = itemPositions[2];
                if (AppOptions.controls == 1)
                {
                    joystickButtonMethods.Clear();
                    joystickButtonMethods.Add(OnButton3Hit);
                    joystickButtonMethods.Add(OnButton4Hit);
                    joystickButtonMethods.Add(OnButton5Hit);
                    joystickButtonMethods.Add(OnButton2Hit);
                    joystickButtonMethods.Add(OnButton1Hit);
                }
                buyLabel1.Text = boughtString;
                buyButton1.IsInteractive = false;
                if (AppOptions.gLanguage != gameLanguage.russian && AppOptions.gLanguage != gameLanguage.chinese)
                {
                    buyLabel1.TextScale = 2.6f;
                }

                buyLabel2.Text = boughtString;
                buyButton2.IsInteractive = false;
                if (AppOptions.gLanguage != gameLanguage.russian && AppOptions.gLanguage != gameLanguage.chinese)
                {
                    buyLabel2.TextScale = 2.6f;
                }
                if (AppOptions.controls == 1)
                {
                    joystickBtn1.Focus();
                    InControlInputAdapter.blockPresses = false;
                }
            }
            else if (!ownBoth && !DKUnityIAP.hasCoinDoubler && !DKUnityIAP.hasPremium)
            {
                if (AppOptions.controls == 1)
                {
                    joystickBtn1.Focus();
                    DLog.Log("Shuffled, you own none", Color.green);
                    joystickButtonMethods.Clear();
                    joystickButtonMethods.Add(OnButton1Hit);
                    joystickButtonMethods.Add(OnButton2Hit);
                    joystickButtonMethods.Add(OnButton3Hit);
                    joystickButtonMethods.Add(OnButton4Hit);
                    joystickButtonMethods.Add(OnButton5Hit);
                }
            }
            else
            {
                DLog.Log("No conditions met so sitting tight and focusing button 1");
                if (AppOptions.controls == 1)
                {
                    joystickBtn1.Focus();
                }
            }
        }
        else
        {
            if (AppOptions.controls == 1)
            {
                joystickBtn1.Focus();
            }
            boughtConsumable = false;
            DLog.Log("Skipping shuffle because you bought a consumable", Color.green);
        }
        

        // The coin doubler label is refreshed on every pass, even when the reorder was skipped,
        // because SetupItems always resets it to the buy text.
        if(DKUnityIAP.hasCoinDoubler)
        {
            buyLabel2.Text = boughtString;
            buyButton2.IsInteractive = false;
            if (AppOptions.gLanguage != gameLanguage.russian && AppOptions.gLanguage != gameLanguage.chinese)
            {
                buyLabel2.TextScale = 2.6f;
            }
        }
        else
        {
            buyLabel2.Text = buyString;
            buyLabel2.TextScale = defaultTextScale * 2;
        }
        // Runs the scroll refresh after the moves so that the scroll panel recalculates its
        // content for the new positions.
        StartCoroutine(ScrollHack());
    }

    /// <summary>
    /// Forces the scroll panel to lay out again. It nudges the scroll to 0.1, waits 0.2 seconds of
    /// real time (which still passes while the game is paused), then restores the position,
    /// performs layout and returns to the top.
    /// </summary>
    IEnumerator ScrollHack()
    {
        Vector2 origPosition = scrollPanel.ScrollPosition;
        scrollPanel.ScrollPosition = new Vector2(0, 0.1f);
        scrollPanel.Invalidate();
        float endingTime = Time.realtimeSinceStartup + 0.2f;
        while (Time.realtimeSinceStartup < endingTime)
        {
            yield return null;
        }
        scrollPanel.ScrollPosition = origPosition;
        scrollPanel.PerformLayout();
        scrollPanel.ScrollPosition = Vector2.zero;
    }

    /// <summary>
    /// Restores all five buy labels to the buy text at the default scale captured in StoreEnable.
    /// </summary>
    void SetupButtons()
    {
        buyLabel1.Text = buyString;
        buyLabel1.TextScale = defaultTextScale;
        buyLabel2.Text = buyString;
        buyLabel2.TextScale = defaultTextScale;
        buyLabel3.Text = buyString;
        buyLabel3.TextScale = defaultTextScale;
        buyLabel4.Text = buyString;
        buyLabel4.TextScale = defaultTextScale;
        buyLabel5.Text = buyString;
        buyLabel5.TextScale = defaultTextScale;
    }

    /// <summary>
    /// Starts closing the store: it plays the exit sound and the slide-out tween and blocks input.
    /// StoreOutTweenDone finishes the close once the tween ends.
    /// </summary>
    public void StoreOut()
    {
        MasterAudio.PlaySoundAndForget(sounds.soundStoreExit);
        if(abilityMenu.launchCoinStore)
        {
            abilityMenu.launchCoinStore = false;
        }
        if(!StoreScript.storeActive)
        {
            backgroundOut.Play();
        }
        DLog.Log("Gold store cover zorder: " + backgroundCover.ZOrder);
        // The cover is dropped just under the soft store panel during the exit, and
        // StoreOutTweenDone restores it.
        backgroundCover.ZOrder = softStoreSprite.ZOrder - 1;
		DLog.Log("Gold store cover zorder: " + backgroundCover.ZOrder);
        storeOut.Play();
        InControlInputAdapter.blockPresses = true;

        if (calledFromTeleportUnlock)
        {
            // When the store was opened from the teleport unlock, the ability menu demos are set
            // up again on exit.
            calledFromTeleportUnlock = false;
            abilityMenu.SetupDemos();
        }
    }

    /// <summary>
    /// Called when the slide-in tween completes. It refreshes the scroll layout now that the panel
    /// is at its final position.
    /// </summary>
    public void StoreInTweenDone()
    {
        DLog.Log("StoreInTweenDone() GoldStoreScript.cs");
        StartCoroutine(ScrollHack());
    }

    /// <summary>
    /// Finishes the close: it restores the cover z order, hides the store, re-enables indicator
    /// pointers, and returns menu state and input to whichever menu came before.
    /// </summary>
    public void StoreOutTweenDone()
    {
        DLog.Log("Background Z order now: " + backgroundCover.ZOrder);
        DLog.Log("Original Z Order: " + backZorder);
        if (!abilityMenu.unlockUp && !StoreScript.storeActive)
        {
            backgroundCover.ZOrder = backZorder;
        }
        storeMainSprite.IsVisible = false;
        storeMainSprite.enabled = false;
        screenCover.IsVisible = false;
        uiCop.EnablePointers();
        DLog.Log("Previous menu: " + MenuState.previousMState.ToString(), Color.green);
        // Because && binds tighter than ||, backToMain alone is enough here. The
        // previous-main-menu check only counts in joystick mode. In touch mode with a main-menu
        // previous state, none of these branches apply.
        if (AppOptions.controls == 1 && MenuState.previousMState == ActiveMenu.MainMenu || backToMain)
        {
            backToMain = false;
            InControlInputAdapter.blockPresses = false;
            DLog.Log("Setting menu state to main menu");
            MenuState.UpdateMenuState(ActiveMenu.MainMenu);
            InControlInputAdapter.blockPresses = false;
            lrt.btnStore.Focus();
        }
        else if (MenuState.previousMState == ActiveMenu.ItemStore)
        {
            DLog.Log("Previous menu was Item store", Color.magenta);
            // Scrolls the item store back to the top over 0.2 seconds. The "scrollupexit" id lets
            // this tween be found or killed by id.
            DOTween.To(() => mainStorePanel.ScrollPosition, x => mainStorePanel.ScrollPosition = x, new Vector2(0, 0f), 0.2f).SetOptions(AxisConstraint.Y, true).SetId("scrollupexit");
            MenuState.UpdateMenuState(ActiveMenu.ItemStore);
            events.ReadyButtons(ActiveMenu.ItemStore);
            InControlInputAdapter.blockPresses = false;
        }
        else if (MenuState.previousMState == ActiveMenu.ItemStoreNotEnough)
        {
            calledFromStore = false;
            MenuState.UpdateMenuState(ActiveMenu.ItemStoreNotEnough);
            events.ReadyButtons(ActiveMenu.ItemStoreNotEnough);
            InControlInputAdapter.blockPresses = false;
        }
        else if (MenuState.previousMState == ActiveMenu.NotEnoughCoins || MenuState.previousMState == ActiveMenu.GoldStore)
        {
            InControlInputAdapter.blockPresses = false;
            MenuState.UpdateMenuState(ActiveMenu.NotEnoughCoins);
            events.ReadyButtons(ActiveMenu.NotEnoughCoins);
        }

        // The cover is only hidden when the item store is not still using it as its own
        // background.
        if(!StoreScript.storeActive)
        {
            backgroundCover.IsVisible = false;
        }
		
        auic.OnGoldStoreDisable();
    }

    /// <summary>
    /// Fills names, descriptions and buy labels from textStrings, which GetStrings must already
    /// have loaded, and then reorders the dialogs.
    /// </summary>
    void SetupItems()
    {
        if(DKUnityIAP.hasPremium)
        {
            buyLabel1.Text = boughtString;
        }
        else
        {
            buyLabel1.Text = buyString;
        }
        // The coin doubler label is always reset here. ShuffleItems then changes it to the bought
        // text if the player owns the coin doubler.
        buyLabel2.Text = buyString;
        buyLabel3.Text = buyString;
        buyLabel4.Text = buyString;
        buyLabel5.Text = buyString;

        textStrings.TryGetValue(940, out retrievedText);
        itemName1.Text = retrievedText;
        textStrings.TryGetValue(2550, out retrievedText);
        itemDesc1.Text = retrievedText;

        textStrings.TryGetValue(2575, out retrievedText);
        itemName2.Text = retrievedText;
        textStrings.TryGetValue(2585, out retrievedText);
        itemDesc2.Text = retrievedText;

        textStrings.TryGetValue(2560, out retrievedText);
        itemName3.Text = retrievedText;
        textStrings.TryGetValue(2580, out retrievedText);
        itemDesc3.Text = retrievedText;

        textStrings.TryGetValue(2570, out retrievedText);
        itemName4.Text = retrievedText;
        textStrings.TryGetValue(2590, out retrievedText);
        itemDesc4.Text = retrievedText;

        textStrings.TryGetValue(2577, out retrievedText);
        itemName5.Text = retrievedText;
        textStrings.TryGetValue(2576, out retrievedText);
        itemDesc5.Text = retrievedText;

        // Skipped together with the slide-in tween when bDontShuffle is set, so the existing
        // layout is kept.
        if(!bDontShuffle)
        {
            ShuffleItems();
        }
    }

    //Set up buy dialog labels to "Contacting Google.." etc
    void SetupBuyLabels()
    {
        // Prepares the thank-you dialog as a "contacting" overlay while the purchase is pending.
        // The input blocker stays active until WaitForPurchase finishes.
        inputBlock.gameObject.SetActive(true);
        // Uses a fixed high z order so that the dialog draws above the store panel.
        thankYou.ZOrder = 99;
        LabelThanks.IsVisible = false;
        thanksItemLabel.IsVisible = false;
        thanksItemDescription.IsVisible = false;
        // The return buttons stay disabled until WaitForPurchase has a result, so the pending
        // dialog cannot be closed early.
        ButtonReturn.IsInteractive = false;
        ButtonReturn2.IsVisible = false;
        thanksIcon.IsVisible = false;
        labelEquipped.IsVisible = false;
        cancelLabel.IsVisible = false;
        contactingLabel.Text = contactingString;
        contactingLabel.IsVisible = true;
        buyCover.IsVisible = true;
        buyCoverIn.Play();
        thankYou.IsVisible = true;
        thankYou.IsInteractive = true;
        thanksIn.Play();
    }

    public void OnButton1HitUpsell()
    {
        // Marks the purchase as coming from the upsell popup and loads strings first, since the
        // store itself may not have been opened.
        fromUpsell = true;
        GetStrings();
        OnButton1Hit();
    }

    public void OnButton1Hit()
    {
        // In joystick mode, a press on an item already marked bought is ignored. The text
        // comparison stands in for ownership.
        if(AppOptions.controls == 1 && buyLabel1.Text == boughtString)
        {
            return;
        }
        MasterAudio.PlaySound(sounds.soundButtonClickMinor);
        DLog.Log("Menu state in button1 hit: " + MenuState.mState.ToString(), Color.green);
        // The confirm state is set before the checks, so it holds even when the no-internet dialog
        // follows.
        MenuState.UpdateMenuState(ActiveMenu.GoldStoreConfirm);
        DLog.Log("Button 1 Hit", Color.cyan);
        // Counts as connected only once reachability is fully verified.
        bool hasConnection = (InternetReachabilityVerifier.Instance.status == InternetReachabilityVerifier.Status.NetVerified);

        // Premium additionally requires the IAP system to be initialized. Without that, the press
        // falls through to the no-internet dialog.
        if (hasConnection && !purchaseStarted && DKUnityIAP.iapInitialized)
        {
            MasterAudio.PlaySoundAndForget(sounds.soundButtonClickMajor);
            SetupBuyLabels();
            DLog.Log("Buying Premium");
            iapClass.OnPurchaseClicked("premiumunlock");
            StartCoroutine(WaitForPurchase(1));
        }
        else if (purchaseStarted)
        {
            DLog.Log("Purchase started? " + purchaseStarted);
        }
        else
        {
            NoInternet();
        }
    }

    /// <summary>
    /// Same flow as button 1 for the coin doubler, without the initialization check. Every case
    /// other than a connected, idle state shows the no-internet dialog.
    /// </summary>
    public void OnButton2Hit()
    {
        if (AppOptions.controls == 1 && buyLabel2.Text == boughtString)
        {
            return;
        }
        MasterAudio.PlaySound(sounds.soundButtonClickMinor);
        MenuState.UpdateMenuState(ActiveMenu.GoldStoreConfirm);
        DLog.Log("Button 2 Hit", Color.cyan);
        bool hasConnection = (InternetReachabilityVerifier.Instance.status == InternetReachabilityVerifier.Status.NetVerified);

        if (hasConnection && !purchaseStarted)
        {
            MasterAudio.PlaySoundAndForget(sounds.soundButtonClickMajor);
            SetupBuyLabels();
            DLog.Log("Buying coindoubler");
            iapClass.OnPurchaseClicked("coindoubler");
            StartCoroutine(WaitForPurchase(2));
        }
        else
        {
            NoInternet();
        }
    }

    public void OnButton3Hit()
    {
        // Set before the bought-label check, so even an ignored press makes the next ShuffleItems
        // skip reordering.
        boughtConsumable = true;
        if (AppOptions.controls == 1 && buyLabel3.Text == boughtString)
        {
            return;
        }
        MasterAudio.PlaySound(sounds.soundButtonClickMinor);
        MenuState.UpdateMenuState(ActiveMenu.GoldStoreConfirm);
        DLog.Log("Button 3 Hit", Color.cyan);
        bool hasConnection = (InternetReachabilityVerifier.Instance.status == InternetReachabilityVerifier.Status.NetVerified);
        if (hasConnection && !purchaseStarted)
        {
            
            MasterAudio.PlaySoundAndForget(sounds.soundButtonClickMajor);
            SetupBuyLabels();
            DLog.Log("Buying IAP 1");
            iapClass.OnPurchaseClicked("smallcoins");
            StartCoroutine(WaitForPurchase(3));
        }
        else
        {
            NoInternet();
        }
    }

    public void OnButton4Hit()
    {
        boughtConsumable = true;
        if (AppOptions.controls == 1 && buyLabel4.Text == boughtString)
        {
            return;
        }
        MasterAudio.PlaySound(sounds.soundButtonClickMinor);
        MenuState.UpdateMenuState(ActiveMenu.GoldStoreConfirm);
        DLog.Log("Button 4 Hit", Color.cyan);
        bool hasConnection = (InternetReachabilityVerifier.Instance.status == InternetReachabilityVerifier.Status.NetVerified);

        if (hasConnection && !purchaseStarted)
        {
            
            MasterAudio.PlaySoundAndForget(sounds.soundButtonClickMajor);
            SetupBuyLabels();
            DLog.Log("Buying mid IAP");
            iapClass.OnPurchaseClicked("midcoins");
            StartCoroutine(WaitForPurchase(4));
        }
        else
        {
            NoInternet();
        }
    }

    public void OnButton5Hit()
    {
        boughtConsumable = true;
        if (AppOptions.controls == 1 && buyLabel5.Text == boughtString)
        {
            return;
        }
        MasterAudio.PlaySound(sounds.soundButtonClickMinor);
        MenuState.UpdateMenuState(ActiveMenu.GoldStoreConfirm);
        DLog.Log("Button 5 Hit", Color.cyan);
        bool hasConnection = (InternetReachabilityVerifier.Instance.status == InternetReachabilityVerifier.Status.NetVerified);

        if (hasConnection && !purchaseStarted)
        {
            
            MasterAudio.PlaySoundAndForget(sounds.soundButtonClickMajor);
            SetupBuyLabels();
            DLog.Log("Buying big IAP");
            iapClass.OnPurchaseClicked("largecoins");
            StartCoroutine(WaitForPurchase(5));
        }
        else
        {
            NoInternet();
        }
    }

    /// <summary>
    /// Reuses the thank-you dialog to show the sorry and no-connection texts. It is placed one z
    /// order above the upsell popup if that is visible, or otherwise above the store.
    /// </summary>
    void NoInternet()
    {

        if (prusBase.IsVisible)
        {
            thankYou.ZOrder = prusBase.ZOrder + 1;   
        }
        else
        {
            thankYou.ZOrder = storeMainSprite.ZOrder + 1;
        }
        DLog.Log("no internet");
        LabelThanks.Text = sorry1;
        thanksItemLabel.Text = noNetTitle;
        thanksItemDescription.Text = noNetDesc;
        thanksIcon.IsVisible = false;
        labelEquipped.IsVisible = false;
        cancelLabel.IsVisible = false;
        thanksItemLabel.IsVisible = true;
        LabelThanks.IsVisible = true;

        buyCover.IsVisible = true;
        buyCoverIn.Play();

        thankYou.IsVisible = true;
        thankYou.IsInteractive = true;
        MasterAudio.PlaySound(sounds.soundBuyFail);
        thanksIn.Play();
    }

    //purchaseStatus = 0 waiting, 1= success, 2 = fail, 3 = other fail
    IEnumerator WaitForPurchase(int id)
    {
        // Input stays blocked until the result dialog finishes its tween. BuySuccessTweenInDone or
        // BuySuccessTweenOutDone unblocks it.
        InControlInputAdapter.blockPresses = true;
        buySuccessScroll.IsVisible = false;
		DLog.Log("wait for purchase id: " + id);
        // Fills in the icon and name for the item being bought. Only premium gets its description
        // here; for ids 2 to 5 the description is set after the result, further below.
        switch (id)
        {
            case 1:
                thanksIcon.SpriteName = itemIcon1.SpriteName;
                thanksItemLabel.Text = thanksName1;
                thanksItemDescription.Text = itemThanksDesc1;
                DLog.Log("Description: " + thanksItemDescription.Text);
                break;
            case 2:
                thanksIcon.SpriteName = itemIcon2.SpriteName;
                thanksItemLabel.Text = thanksName2;
                DLog.Log("Description: " + thanksItemDescription.Text);
				break;
            case 3:
                thanksIcon.SpriteName = itemIcon3.SpriteName;
                thanksItemLabel.Text = thanksName3;
                DLog.Log("Description: " + thanksItemDescription.Text);
                break;
            case 4:
                thanksIcon.SpriteName = itemIcon4.SpriteName;
                thanksItemLabel.Text = thanksName4;
                DLog.Log("Description: " + thanksItemDescription.Text);
				break;
            case 5:
                thanksIcon.SpriteName = itemIcon5.SpriteName;
                thanksItemLabel.Text = thanksName5;
                DLog.Log("Description: " + thanksItemDescription.Text);
                break;
            default:
                break;
        }


        DLog.Log("Entering purchase wait loop");
        // Polls once per frame until DKUnityIAP leaves state 0. Any other value ends the wait and
        // selects one of the branches below.
        while (DKUnityIAP.purchaseState == 0)
        {
            yield return null;
        }
        DLog.Log("Exiting purchase wait loop");

        contactingLabel.IsVisible = false;
        DLog.Log("Purchase state? " + purchaseState);
        // State 1 means success. It records the transaction with fixed USD amounts in both Unity
        // Analytics and Firebase, flags the player as monetized, and tells the game about
        // non-consumable unlocks.
        if (DKUnityIAP.purchaseState == 1)
        {
            errorLabel.IsVisible = false;
            DLog.Log("Purchase state 1");
            DLog.Log("Did I buy premium? " + DKUnityIAP.hasPremium);
            switch (id)
            {
                case 1:
                    Analytics.Transaction("premiumunlock", 1.99m, "USD", receiptData, null);
                    Parameter[] PremiumUnlock =
                    {
                        new Parameter (FirebaseAnalytics.ParameterCurrency, "USD"),
                        new Parameter (FirebaseAnalytics.ParameterValue, "1.99"),
                        new Parameter ("item", "premium")
                    };
                    FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventEcommercePurchase, PremiumUnlock);
                    SPrefs.SetInt("Monetized", 1);
                    events.BoughtPremium();
                    break;
                case 2:
                    Analytics.Transaction("coindoubler", 0.99m, "USD", receiptData, null);
                    Parameter[] CDUnlock =
                    {
                        new Parameter (FirebaseAnalytics.ParameterCurrency, "USD"),
                        new Parameter (FirebaseAnalytics.ParameterValue, "0.99"),
                        new Parameter ("item", "coindoubler")
                    };
                    FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventEcommercePurchase, CDUnlock);
                    GameStorage.SetValue("Monetized", 1);
                    cds.Purchased();
                    break;
                case 3:
                    Analytics.Transaction("smallcoins", 0.99m, "USD", receiptData, null);
                    Parameter[] SmallCoins =
                    {
                        new Parameter (FirebaseAnalytics.ParameterCurrency, "USD"),
                        new Parameter (FirebaseAnalytics.ParameterValue, "0.99"),
                        new Parameter ("item", "smallcoins")
                    };
                    FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventEcommercePurchase, SmallCoins);
                    GameStorage.SetValue("Monetized", 1);
                    break;
                case 4:
                    Analytics.Transaction("midcoins", 4.99m, "USD", receiptData, null);
                    Parameter[] MidCoins =
                    {
                        new Parameter (FirebaseAnalytics.ParameterCurrency, "USD"),
                        new Parameter (FirebaseAnalytics.ParameterValue, "4.99"),
                        new Parameter ("item", "midcoins")
                    };
                    FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventEcommercePurchase, MidCoins);
                    GameStorage.SetValue("Monetized", 1);
                    break;
                case 5:
                    Analytics.Transaction("largecoins", 9.99m, "USD", receiptData, null);
                    Parameter[] LargeCoins =
                    {
                        new Parameter (FirebaseAnalytics.ParameterCurrency, "USD"),
                        new Parameter (FirebaseAnalytics.ParameterValue, "9.99"),
                        new Parameter ("item", "largecoins")
                    };
                    FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventEcommercePurchase, LargeCoins);
                    GameStorage.SetValue("Monetized", 1);
                    break;
                default:
                    break;
            }
            // Premium also updates the ability menu, on top of the BoughtPremium event above.
            if (id == 1)
            {
                abilityMenu.BoughtPremium();
            }
            MasterAudio.PlaySoundAndForget(sounds.soundBuySuccess);
            purchaseState = 0;
            screenCover.IsVisible = true;
            RevealLabels();
            // Clearing shuffled lets ShuffleItems apply the layout for the newly owned item, which
            // moves it down and marks it bought. After a coin pack, boughtConsumable makes this
            // call skip the reorder.
            shuffled = false;
            ShuffleItems();
        }
        else if (DKUnityIAP.purchaseState == 2)
        {
            errorLabel.IsVisible = false;
            MasterAudio.PlaySound(sounds.soundBuyFail);
            DLog.Log("Purchase state 2");
            purchaseState = 0;
            orderCanceled = true;
            BuySuccessDone();
        }
        else if (DKUnityIAP.purchaseState == 3)
        {
            MasterAudio.PlaySound(sounds.soundBuyFail);
            DLog.Log("Purchase state 3");
            contactingLabel.IsVisible = false;
            LabelThanks.Text = sorry1;
            errorLabel.IsVisible = true;
            ButtonReturn2.IsVisible = true;
            ButtonReturn2.IsInteractive = true;
            ButtonReturn.IsInteractive = true;
            ButtonReturn.Invalidate();
            thanksIcon.IsVisible = false;
            labelEquipped.IsVisible = false;
            cancelLabel.IsVisible = false;
            thanksItemLabel.IsVisible = true;
            LabelThanks.IsVisible = true;

            buyCover.IsVisible = true;
            buyCoverIn.Play();

            if (!thankYou.IsVisible)
            {
                thankYou.IsVisible = true;
                thankYou.IsInteractive = true;
                thanksIn.Play();
            }
            if (AppOptions.controls == 1)
            {
                ButtonReturn2.Focus();
            }
        }
		DLog.Log("id? " + id);

        // Runs for every outcome. For coin packs the text ends with a line break and the current
        // total from "dk_coins", so a total of 1500 shows 1500 on its own line.
        if (id == 3 || id == 4 || id == 5)
        {
            thanksItemDescription.Text = itemThanksDesc2 + SPrefs.GetInt("dk_coins").ToString();
        }
        else if (id == 2)
        {
            thanksItemDescription.Text = itemThanksDesc3;
        }
        
        // Whatever the result, the input blocker goes away and both return buttons become
        // clickable.
        inputBlock.gameObject.SetActive(false);
        ButtonReturn2.IsInteractive = true;
        ButtonReturn2.Invalidate();
        ButtonReturn.IsInteractive = true;
        ButtonReturn.Invalidate();
    }

    /// <summary>
    /// For upsell purchases, moves the thank-you dialog under the upsell popup and hides the popup
    /// panel. The dialog is laid out once with top-left anchoring and then re-anchored to the
    /// centre. It then starts the reveal animation.
    /// </summary>
    void RevealLabels()
    {
        if (fromUpsell)
        {
            thankYou.gameObject.SetActive(true);
            thankYou.IsVisible = false;
            thankYou.transform.parent = prusBase.transform;
            prusHolder.IsVisible = false;
            thankYou.Pivot = dfPivotPoint.MiddleCenter;
            thankYou.Anchor = dfAnchorStyle.Left | dfAnchorStyle.Top;
            thankYou.PerformLayout();
            thankYou.Anchor = dfAnchorStyle.CenterHorizontal | dfAnchorStyle.CenterVertical;
            prusCover.ZOrder = 0;
            thankYou.ZOrder = 1;
            thankYou.PerformLayout();
            thankYou.Invalidate();
        }

        StartCoroutine(LabelReveal());
    }

    /// <summary>
    /// Success reveal sequence. The scroll starts at 60 by 66 and fades in over the length of
    /// scrollOpacIn in real time. It then widens to 288 at the same height over 0.5 seconds, and
    /// only after that are the text, icon and return button shown.
    /// </summary>
    IEnumerator LabelReveal()
    {
        successItemIcon.IsVisible = false;
        buySuccessItemName.IsVisible = false;
        labelEquipped.IsVisible = false;
        cancelLabel.IsVisible = false;
        thanksItemLabel.IsVisible = false;
        contactingLabel.IsVisible = false;

        buySuccessScroll.Size = new Vector2(60, 66);
        buySuccessScroll.IsVisible = true;
        thankYou.IsVisible = true;
        scrollOpacIn.Play();

        float endingTime = Time.realtimeSinceStartup + scrollOpacIn.Length;
        while (Time.realtimeSinceStartup < endingTime)
        {
            yield return null;
        }
        
        DOTween.To(() => buySuccessScroll.Size, x => buySuccessScroll.Size = x, new Vector2(288, buySuccessScroll.Size.y), 0.5f);

        endingTime = Time.realtimeSinceStartup + 0.5f;
        while (Time.realtimeSinceStartup < endingTime)
        {
            yield return null;
        }

        LabelThanks.IsVisible = true;
        ButtonReturn2.IsVisible = true;
        ButtonReturn2.IsInteractive = true;
        thanksItemDescription.IsVisible = true;
        successItemIcon.IsVisible = true;
        buySuccessItemName.IsVisible = true;
        itemNameIn.Play();
        itemIconIn.Play();
        LabelThanks.IsVisible = true;
        if (AppOptions.controls == 1)
        {
            ButtonReturn2.Focus();
        }
        if (!thankYou.IsVisible)
        {
            thankYou.IsVisible = true;
            thankYou.IsInteractive = true;
            thanksIn.Play();
        }
    }

    /// <summary>
    /// Closes the result dialog by starting the fade-out tweens. Presses stay blocked until
    /// BuySuccessTweenOutDone.
    /// </summary>
    public void BuySuccessDone()
    {
        InControlInputAdapter.blockPresses = true;
        if (!orderCanceled)
        {
            MasterAudio.PlaySoundAndForget(sounds.soundButtonClickMajor);
        }else{
            orderCanceled = false;
        }
        thanksOut.Play();
        buyCoverOut.Play();
        if (AppOptions.controls == 1)
        {
            joystickBtn1.Focus();
            // In joystick mode, focus and scroll go back to the first slot.
            scrollPanel.ScrollPosition = Vector2.zero;
        }
    }

    /// <summary>
    /// Runs after the result dialog has faded out. It hands control back to the gold store and
    /// hides every part of the dialog.
    /// </summary>
    public void BuySuccessTweenOutDone()
    {
        MenuState.UpdateMenuState(ActiveMenu.GoldStore);
        InControlInputAdapter.blockPresses = false;
        thankYou.IsVisible = false;
        thankYou.IsInteractive = false;
        buyCover.IsVisible = false;
        fullCover.IsVisible = false;
        cancelLabel.IsVisible = false;
        thanksItemLabel.IsVisible = false;
        thanksIcon.IsVisible = false;
        LabelThanks.IsVisible = false;

        if (fromUpsell)
        {
            // Undoes the reparenting done by RevealLabels, putting the dialog back beside the
            // store panel at its usual z order, and then closes the upsell. If premium is now
            // owned, the upsell root is also deactivated.
            thankYou.transform.parent = storeMainSprite.transform.parent;
            thankYou.ZOrder = 99;
            thankYou.Anchor = dfAnchorStyle.CenterHorizontal | dfAnchorStyle.CenterVertical;
            thankYou.PerformLayout();
            thankYou.Invalidate();
            DismissUpsell();
            fromUpsell = false;
            thankYou.gameObject.SetActive(false);
            if(DKUnityIAP.hasPremium)
            {
                prusBase.gameObject.SetActive(false);
            }
        }
        else
        {
            if (AppOptions.controls == 1)
            {
                joystickBtn1.Focus();
            }
        }
    }

    /// <summary>
    /// Called when the result dialog finishes fading in, which re-enables input.
    /// </summary>
    public void BuySuccessTweenInDone()
    {
        DLog.Log("BuySuccessTweenInDone");
        InControlInputAdapter.blockPresses = false;
    }

    /// <summary>
    /// Subtracts cost from the stored "dk_coins" total and tells listeners that currency changed.
    /// Example: a balance of 100 and a cost of 30 leaves 70.
    /// </summary>
    void UpdateGold(int cost)
    {
        SPrefs.SetInt("dk_coins", SPrefs.GetInt("dk_coins") - cost);
        events.CurrencyChangedNoUpdate();
        DLog.Log("Gold count: " + SPrefs.GetInt("dk_coins"));
    }

    /// <summary>
    /// When the IAP system finishes initializing, the UI control is told the gold store is closed.
    /// </summary>
    public void onStoreInitializeDone()
    {
        DLog.Log("Initialize done");
        	auic.OnGoldStoreDisable();
    }

    public void onMarketRefreshStarted()
    {
        DLog.Log("Refresh started");
    }

    public void onMarketRefreshFailed(string error)
    {
        DLog.Log("Refresh failed with: " + error);
    }

	/// <summary>
	/// Marks this class's state as failed (3) and clears the in-progress flag so that the buttons
	/// accept presses again. The error code is not used.
	/// </summary>
	public void onUnexpectedStoreError(int errorCode)
   {
	   purchaseState = 3;
		purchaseStarted = false;
	}

    string readIOSReceipt(string originalReceiptUrl)
    {
        string receiptData = "";

        return System.Convert.ToBase64String(System.IO.File.ReadAllBytes(receiptData));
    }

    /// <summary>
    /// Joystick entry points. Each invokes the handler for the dialog currently in that screen
    /// slot. Example: with only premium owned, JoystickButton5 calls OnButton1Hit.
    /// </summary>
    public void JoystickButton1()
    {
        DLog.Log("JoystickButton1() " + joystickButtonMethods[0].ToString());
        joystickButtonMethods[0]();
    }

    public void JoystickButton2()
    {
        joystickButtonMethods[1]();
    }
    public void JoystickButton3()
    {
        joystickButtonMethods[2]();
    }
    public void JoystickButton4()
    {
        joystickButtonMethods[3]();
    }
    public void JoystickButton5()
    {
        joystickButtonMethods[4]();

    }

    /// <summary>
    /// Maps a buy-button control name to its handler. Any other name is ignored.
    /// </summary>
    public void ConsumeButtonHandler(string name)
    {
        switch (name)
        {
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
            default:
                break;
        }
    }

    /// <summary>
    /// Shows the premium upsell popup. It activates the store object if needed, puts the popup at z
    /// order 99 and fades the cover to 0.85 and the panel to 1 over prusInTime seconds.
    /// UpsellInDone runs when the panel fade completes.
    /// </summary>
    public void PremiumUpsell()
    {
        if(!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        MasterAudio.PlaySound(sounds.soundStoreEnter);
        //Enable PUS
        prusBase.gameObject.SetActive(true);
        upsellAnim.Play();

        //Show and set alpha's to 0
        prusBase.ZOrder = 99;
        prusBase.IsVisible = true;
        prusCover.IsVisible = true;
        prusHolder.IsVisible = true;
        prusCover.Opacity = 0;
        prusHolder.Opacity = 0;
        prusHolder.IsInteractive = true;
        // The main menu premium animation pauses while the popup is open, and DismissUpsell
        // resumes it.
        mmPremiumAnim.Pause();
        MenuState.UpdateMenuState(ActiveMenu.PremiumUpsell);

        DOTween.To(() => prusCover.Opacity, x => prusCover.Opacity = x, 0.85f, prusInTime);
        DOTween.To(() => prusHolder.Opacity, x => prusHolder.Opacity = x, 1f, prusInTime).OnComplete(UpsellInDone);
    }

    /// <summary>
    /// In joystick mode, upsell buttons are only readied once the fade-in has finished.
    /// </summary>
    void UpsellInDone()
    {
        if (AppOptions.controls == 1)
        {
            events.ReadyButtons(ActiveMenu.PremiumUpsell);
        }
    }

    /// <summary>
    /// Fades the popup out and makes it non-clickable at once. Only the cover tween has a
    /// completion callback, so UpsellOutDone runs once.
    /// </summary>
    public void DismissUpsell()
    {
        MasterAudio.PlaySound(sounds.soundStoreExit);
        //Set PUS to uninteractable
        prusHolder.IsInteractive = false;

        mmPremiumAnim.Play();
        
        DOTween.To(() => prusCover.Opacity, x => prusCover.Opacity = x, 0, prusInTime).OnComplete(UpsellOutDone);
        DOTween.To(() => prusHolder.Opacity, x => prusHolder.Opacity = x, 0, prusInTime);
    }

    /// <summary>
    /// Hides the popup and deactivates the whole store object, which also unsubscribes it from
    /// language changes through OnDisable. It then returns to the main menu state.
    /// </summary>
    void UpsellOutDone()
    {
        prusBase.IsVisible = false;
        prusCover.Opacity = 0;
        prusHolder.Opacity = 0;
        prusCover.IsVisible = false;
        prusHolder.IsVisible = false;
        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
        }
        DLog.Log("Setting menu state to main menu");
        MenuState.UpdateMenuState(ActiveMenu.MainMenu);
        if (AppOptions.controls == 1)
        {
            events.ReadyButtons(ActiveMenu.MainMenu);
        }
    }
}
