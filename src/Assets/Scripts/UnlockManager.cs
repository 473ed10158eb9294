/*
 * Runs the quest screens of the menu. It fills up to three quest slots per session from the Quest
 * components on this GameObject and from random quests supplied by rqd, and applies per-quest time
 * locks. It shows the slots with tweened panels and a typewriter effect, lets the player skip an
 * unlocked quest for coins or lift a time lock by watching a rewarded ad, and reveals completed
 * quests with their rewards after a run. Persistent state lives in GameStorage keys (slot flags,
 * per-quest unlock times, the completed list and counters), and coins live in SPrefs "dk_coins".
 * Start caches UI arrays and calls GetStrings, which calls QuestDataSetup, which calls
 * LoadAvailableQuests; GetStrings runs again on a language change, and QuestDataSetup runs again
 * on a game reset. Tween completion handlers such as Quest1InDone or UnlockSectionInDone continue
 * the sequences started by BringInStartUnlocks, SkipQuest and BringInResults.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Text;
using DarkTonic.MasterAudio;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using DigitalOpus.MB.Core;
using Firebase.Analytics;
using UnityEngine.Analytics;
using InControl;

public class UnlockManager : MonoBehaviour
{
	/// <summary>
	/// Index into questArray below which standard quests are not offered; LoadAvailableQuests only
	/// considers entries with i &gt;= questToStartWith for new slots.
	/// </summary>
	public int questToStartWith;
	public bool enableRandomQuests;
	/// <summary>
	/// When true, every slot LoadAvailableQuests fills at or past questToStartWith gets a random
	/// quest from rqd instead of a standard one.
	/// </summary>
	public bool forceRandomQuests;
	public bool cheatAllQuests;
	/// <summary>
	/// Makes QuestDataSetup mark every reward in rewardStorageKeys as owned in localUnlocks,
	/// whatever is stored.
	/// </summary>
	public bool unlockEverything;
	
	/// <summary>
	/// Fetched from the "Scripts2" object in Start; LoadAvailableQuests asks it to reschedule local
	/// notifications after the slots are refreshed.
	/// </summary>
	private GiftTimer giftTimer;

	public dfSprite questRootSprite;
	public static bool unlockAdvancedMode;
	/// <summary>
	/// When true, QuestDataSetup keeps the in-memory completed list instead of reloading it from
	/// storage; Start sets it false.
	/// </summary>
	public bool repeatSession;
	public StoreScript store;
	public pauseButton pb;
	public ScoreCalculator score;
	public AbilityMenu abilityM;
	public ModeMenu modeM;
	public HUDIntro hud;
	public int advancedCost;
	public int latestQuest;
	public RandomQuestData rqd;
	
	/// <summary>
	/// Filled in Start from the Quest components on this GameObject, in GetComponents order.
	/// BuySkipAbility and BuyModeUnlock index it with positions found in rewardStorageKeys, so both
	/// arrays are read in the same order.
	/// </summary>
	public Quest[] questArray;
	/// <summary>
	/// The three visible slots. An entry stays null when too few quests qualify, and later code
	/// checks slots 1 and 2 for null before using them.
	/// </summary>
	public Quest[] availableQuests;
	public Quest[] randomQuests;
	/// <summary>
	/// Coin prices indexed by a quest's questLevel, shared by quest skips, ability purchases and
	/// mode unlocks.
	/// </summary>
	public int[] skipPrices;
	public int[] unlockIDs;

	public string[] unlockStrings;
	public dfSprite questStartBackground;
	public dfSprite[] questTypes;
	public dfLabel[] questText;

	/// <summary>
	/// Reward sprite names indexed by questID, used for the skip reward and the results icons.
	/// </summary>
	public string[] rewardSpriteStrings;
	/// <summary>
	/// Dialog keys for reward names, indexed by questID in RevealCompletedQuests.
	/// </summary>
	public int[] rewardNameKeys;
	/// <summary>
	/// GameStorage key per reward; a stored value of 1 means the reward is owned. Looked up by
	/// questID and by name through Array.IndexOf.
	/// </summary>
	public string[] rewardStorageKeys;

	public GameObject[] rewardGameObjects;
	/// <summary>
	/// Cached owned flags parallel to rewardStorageKeys, rebuilt by QuestDataSetup; it must be at
	/// least as long as rewardStorageKeys.
	/// </summary>
	public bool[] localUnlocks;

	//tween named container variables
	public  dfTweenVector3 startIn;
	public  dfTweenVector3 startOut;
	public  dfTweenFloat quest1In;
	public  dfTweenFloat quest2In;
	public  dfTweenFloat quest3In;
	public  dfTweenFloat questResult1In;
	public  dfTweenFloat questResult2In;
	public  dfTweenFloat questResult3In;
	public  dfTweenFloat[] startFloatOuts;

	/// <summary>
	/// Text per slot, either the quest description or a countdown. The typewriter handlers read it.
	/// </summary>
	public string[] questStrings;
	public bool unlockStateActive;
	public Vector3 shakeAmount;
	private Vector2 originalAwardSize;
	private Vector3[] rewardCoverOrigLoc;
	public dfSprite unlockAnim;
	public string unlock1;
	public string unlock2;
	public string unlock3;
	public string unlock4;
	public string unlock5;
	public string unlock6;
	public string unlock7;
	public string unlock8;
	/// <summary>
	/// Slot whose time lock UnlockTimeQuest lifts once a rewarded ad finishes.
	/// </summary>
	int questToAdSkip;
	/// <summary>
	/// Quest IDs completed this run, one per slot, with -1 meaning nothing completed in that slot.
	/// Start and HandlegameReset reset all three to -1.
	/// </summary>
	internal int[] completedQuestSession;
	public dfLabel altCurrency;
	public dfSprite rewardNameBanner;
	public dfTweenFloat bannerIn;
	/// <summary>
	/// IDs of completed standard quests, saved as the pipe-joined "CompletedQuests" value by
	/// StoreCompletedQuests.
	/// </summary>
	public List<int> allCompletedQuests;
	public string questTypeGoal;
	public string questTypeKill;
	public string questTypeItem;
	public string questTypeScore;
	public string questTypeTimeLock;
	public string goalFill;
	public string killFill;
	public string itemFill;
	public string scoreFill;
	public string timeLockFill;

	/// <summary>
	/// Lock lengths in hours, chosen by timerUnlockCount in CheckQuestTimer: the first lock uses
	/// hoursForQuestUnlock1, counts 1–4 use hoursForQuestUnlock2, and counts 5–8 use
	/// hoursForQuestUnlock3.
	/// </summary>
	public int hoursForQuestUnlock1 = 1;
	public int hoursForQuestUnlock2 = 3;
	public int hoursForQuestUnlock3 = 4;
	public float sequenceWait1 = 0.5f;
	public float sequenceWait2 = 0.25f;
	/// <summary>
	/// Frames waited between typed characters; SoundPause waits twice this.
	/// </summary>
	public int typewriterFrames = 1;
	public float shakeTime = 0.25f;
	public int animFramesToWait = 1;
	/// <summary>
	/// Frame count used for the longer pauses in AnimateSprite and PlayUnlockAnimation;
	/// animFramesToWait is used between sprite steps.
	/// </summary>
	public int animTimeToWait = 60;
	public int vibrato = 10;
	public float randomness = 90f;
	public float revealWait = 3f;
	public float punchTime = 0.25f;
	public int punchVibrato = 10;
	public float punchElastic = 1f;
	public float resPunchTime = 0.25f;
	public int resPunchVibrato = 10;
	public float resPunchElastic = 1f;
	public float questRevealWaitTime = 0.5f;
	public float questIntervalTime = 0.5f;

	/// <summary>
	/// The "unlock now" labels for slots 0–2, shown while a slot is time-locked.
	/// </summary>
	private dfLabel[] unlockNows;

	//text label container variables
	public  dfSprite questSkipPanel;
	public  dfSprite buySection;
	public  dfSprite unlockSection;
	public  dfSprite rewardSprite;

	public  dfSprite checkBox1;
	public  dfSprite checkBox2;
	public  dfSprite checkBox3;
	public dfSpriteAnimation checkBoxAnim1;
	public dfSpriteAnimation checkBoxAnim2;
	public dfSpriteAnimation checkBoxAnim3;

	public  dfButton button1;
	public  dfButton button2;
	public  dfButton button3;
	public  dfButton joyButton1;
	public  dfButton joyButton2;
	public  dfButton joyButton3;
	public  dfButton exitButton;
	public dfButton modeExitBtn;
	/// <summary>
	/// Slot-indexed copies of button1–3 and skip1–3Label, built in Start so loops can address them
	/// by slot number.
	/// </summary>
	private dfButton[] questButtons;
	private dfLabel[] questSkipLabels;

	//joystick button controls
	public string playButtonStrUp;
	public string playButtonStrDown;
	public string xButtonStrUp;
	public string xButtonStrDown;

	
	//tween interpolators
	public  dfTweenFloat skipPanelIn;
	public  dfTweenFloat skipPanelOut;
	public  dfTweenFloat buySectionIn;
	public  dfTweenFloat buySectionOut;
	public  dfTweenFloat unlockSectionIn;
	public  dfTweenFloat unlockSectionOut;
	public  dfTweenFloat rewardSpriteIn;
	public  dfTweenFloat buttonOut1;
	public  dfTweenFloat buttonOut2;
	public  dfTweenFloat buttonOut3;

	//Quest skip
	public dfLabel skipPriceLabel;
	public  dfLabel questLine;
	public  dfLabel unlockedLabel;
	public  dfLabel storeLabel;
	public  dfLabel rewardNameLabel;
	public dfLabel skipQuestLabel;
	public dfSlicedSprite skipQuestType;
	/// <summary>
	/// Slot being skipped. SkipQuest1–3 set it, and BuySkipQuest, SkipQuest and PlayUnlockAnimation
	/// read it.
	/// </summary>
	private int currentQuestIndex;
	private string rewardNameStr;
	public dfTweenFloat animOut;
	public dfTweenFloat unlockedLabelIn;
	public dfTweenFloat storeLabelIn;
	
	//prefabs and objects
	public Transform plankFXbig;
	public Transform plankFXsmall;
	public dfGUIManager manager;
	
	//mastaudio variables
	[SoundGroup]
	public string woodHit;
	[SoundGroup]
	public string woodDestroy;
	[SoundGroup]
	public string questSuccess;
	[SoundGroup]
	public string unfurl;
	[SoundGroup]
	public string questComplete;
	[SoundGroup]
	public string questFail;
	public MainMenuSounds sounds;
	public StoreSounds storesounds;
	public float tweenTime;
	
	public Vector3 strength;
	/// <summary>
	/// Kept alive with SetAutoKill(false) so that AnimateSprite can pause the shake and replay it
	/// several times.
	/// </summary>
	DG.Tweening.Tween shakeTween;
	/// <summary>
	/// DialogSound starts the typewriter sound only while this is false; SoundPause clears it after
	/// a gap.
	/// </summary>
	bool playSound;

	//Quest results
	public dfTweenFloat abilityBuyOut;
	public dfTweenFloat abilityRewardIn;
	/// <summary>
	/// Number of slots with a completed quest this run. It sets the reveal delay and decides
	/// whether the results panel shakes.
	/// </summary>
	private int completedQuestCount;
	public dfLabel skip1Label;
	public dfLabel skip2Label;
	public dfLabel skip3Label;
	public dfLabel recordingUnavailLabel;
	private UIIndicatorCop uicop;
	public dfSprite resultsRootSprite;
	public dfTweenVector3 resultsIn;
	public dfTweenVector3 resultsOut;
	public dfSprite[] questTypesResults;
	public dfSprite[] resultsLockPanels;
	public dfSprite[] resultsRewardIcons;
	public dfLabel[] resultsQuestLabels;
	public dfSprite[] resultsCheckSprites;
	public dfSpriteAnimation[] resultCheckAnims;

	public dfLabel resultsNameLabel;
	public dfLabel resultsWhereToFindLabel;
	public dfTweenFloat whereToFindIn;
	public Vector3 punchDir;
	public Vector3 resPunchDir;
	public QuestCompletionListener qcl;
	public dfLabel questHeaderLabel;
	public dfLabel resultsHeaderLabel;
	private AdManager adMan;
	/// <summary>
	/// TestScale stores the fitted scale here and a baseline in origTextScale; lastLabel is
	/// compared against to decide which of the two applies.
	/// </summary>
	private float textScale;
	private float origTextScale;
	private dfLabel lastLabel;
	private Vector3 originalQuestPos;
	public dfSprite[] questStartControls;
	public dfTweenFloat[] questBackgroundTweens;
	public dfTweenVector3 questInTween;
	public dfTweenVector3 questOutTween;
	public dfSprite skipQuestCover;
	public dfButton tapIn;
	public dfButton tapOut;
	/// <summary>
	/// Guards QuestIn against running twice; PauseQuestsOut clears it when it stops the coroutine.
	/// </summary>
	private bool questInRunning;
	public Transform coverPool;
	private dfSprite coverSprite;
	/// <summary>
	/// When set, StartUnlocksOut skips the startOut tween and clears the flag.
	/// </summary>
	public bool fromCDS;
	private bool lastQuestRandom;
	private bool randomQuestAvailable;
	/// <summary>
	/// Set by LoadAvailableQuests when the completion threshold asks for a random quest, and
	/// consumed in the same iteration.
	/// </summary>
	private bool pickRandomQuest;
	internal bool timeLockQuest0;
	internal bool timeLockQuest1;
	internal bool timeLockQuest2;
	/// <summary>
	/// Mirror the stored "Slot{n}IsRandom" flags read at the top of LoadAvailableQuests.
	/// </summary>
	private bool randomQuest0;
	private bool randomQuest1;
	private bool randomQuest2;
	/// <summary>
	/// Mirror the stored "Slot{n}IsLocked" flags read at the top of LoadAvailableQuests.
	/// </summary>
	private bool standardQuest0;
	private bool standardQuest1;
	private bool standardQuest2;
	/// <summary>
	/// Time remaining until each slot's quest unlocks, computed in LoadAvailableQuests for locked
	/// slots.
	/// </summary>
	internal TimeSpan dtAward0;
	internal TimeSpan dtAward1;
	internal TimeSpan dtAward2;
	private string timeUnlockString;
	private string unlockNowString;
	/// <summary>
	/// Reward chosen by rqd.PickReward. It is kept across coroutine steps of the skip animation and
	/// the results reveal, and it is overwritten on each pick.
	/// </summary>
	private RewardData randReward;
	private bool[] questSlotIsRandom;
	/// <summary>
	/// Working copy of the slot-random flags. LoadAvailableQuests clears each one after restoring
	/// that slot from rqd.
	/// </summary>
	public bool[] rands;
	public int questsCompleted;
	/// <summary>
	/// Persisted as "RandStage"; it counts how many random quests the completion threshold has
	/// triggered.
	/// </summary>
	private int randStage;
	/// <summary>
	/// Records whether the skipped quest is random; UnlockSectionInDone passes it to
	/// PlayUnlockAnimation.
	/// </summary>
	private bool skipIsRandom;
	
	//Ability Unlocks
	public dfSprite abilityBuySection;
	public dfSprite abilityRewardSection;
	
	public dfLabel unlockLabel1;
	public dfLabel unlockLabel2;
	public dfLabel returnLabel;

	public bool advancedMode;
	public bool buyingEndlessMode;
	public dfSprite rewardNameBackScroll;
	public dfTweenFloat rewardBackIn;
	public dfTweenFloat rewardBackOut;
	public dfLabel unlockModePrice;
	public dfLabel joystickPlayLabel;
	public dfButton joystickPlayBtn;
	/// <summary>
	/// Set when a skip panel opens. CopyCurrencyDisplay acts on it only while paused and clears it.
	/// </summary>
	private bool skippingQuestCurrency;
	public CurrencyDisplay currDisplay;
	public dfLabel descriptionLabel;
	public dfLabel advUnlockLabel;
	public dfLabel advHeaderLabel;
	private string unlockedString;
	private string advUnlockSuccess;
	private string headerLockedStr;
	private string endHeaderLockedStr;
	private string endBottomUnlocked;
	public dfSprite advRootSprite;
	public dfSprite hiddenAnim;
	public dfSprite visibleNonAnim;
	public dfSprite advRewardSprite;
	public dfTweenFloat advOut;
	public dfTweenFloat advRewardIn;
	private string headerAdvancedLocked;
	private string headerEndlessLocked;
	public string advancedRewardIconStr;
	public string endlessRewardIconStr;
	private Vector3 originalLockPos;
	public PlayerHealth ph;
	private Vector3 unlockAnimOrigPos;
	private string unlockAnimOrigSprite;
	/// <summary>
	/// CheckForTimeUnlocks writes countdowns straight into the labels only when this is set, and it
	/// clears the flag at the end of every call.
	/// </summary>
	internal bool inFromPause;
	private DateTime unlockTime;
	public dfLabel unlockNow1;
	public dfLabel unlockNow2;
	public dfLabel unlockNow3;
	private string lessThanMinStr;
	/// <summary>
	/// Persisted "TimerUnlocks" count of newly assigned time locks that were still pending when
	/// assigned; it selects the lock length.
	/// </summary>
	private int timerUnlockCount;

	public void SkipQuestPresentationButtonHit()
	{
		// Outside pause this skips the quest presentation through AbilityMenu and disables the two
		// full-width catchers. While paused it closes the pause quest panel instead.
		DLog.Log("Am I paused? " + pauseButton.isPaused);
		if (!pauseButton.isPaused)
		{
			abilityM.skipQuestPresentation = true;
			skipButton1.IsInteractive = false;
			skipButton2.IsInteractive = false;
		}else{
			PauseQuestsTapOut();
		}
	}
	
	private IEnumerator SkipButtonsInteractive()
	{
		// WaitForSeconds uses scaled time, so this waits the length of the startIn tween before
		// enabling the four full-screen skip catchers. Invalidate makes each button redraw with
		// its new state.
		yield return new WaitForSeconds(startIn.Length);
		skipButton1.IsInteractive = true;
		skipButton2.IsInteractive = true;
		skipButton3.IsInteractive = true;
		skipButton4.IsInteractive = true;
		
		skipButton1.Invalidate();
		skipButton2.Invalidate();
		skipButton3.Invalidate();
		skipButton4.Invalidate();
	}

	
	#region START / SETUP

	/// <summary>
	/// Full-screen tap catchers sized in Start: 1 and 2 span the width, 3 spans the height, and 4
	/// covers both.
	/// </summary>
	public  dfButton skipButton1;
	public  dfButton skipButton2;
	public  dfButton skipButton3;
	public  dfButton skipButton4;
	public dfLabel tapToDismissLabel;
	public dfSprite questsExitButton;
	public dfButton questsExitActualBtn;

	public dfLabel noAdHeader;
	public dfLabel noAdDescrip;
	public dfLabel adLoadingLabel;
	public dfSprite noAdHolderSprite;
	public dfSprite adLoadingCover;
	public dfSprite noInternetCover;

	/// <summary>
	/// Order matters here: questButtons, questSkipLabels, unlockNows and questArray must exist
	/// before GetStrings runs, because GetStrings ends in LoadAvailableQuests, which indexes all of
	/// them.
	/// </summary>
	void Start () {
		DG.Tweening.DOTween.Init();
		questsExitButton.IsVisible = false;
		// Saved so HandlegameReset can return the start panel to its starting position.
		originalQuestPos = startIn.StartValue;
		skipButton1.Width = Screen.width;
		skipButton2.Width = Screen.width;
		skipButton3.Height = Screen.height;
		skipButton4.Height = Screen.height;
		skipButton4.Width = Screen.width;

		skipButton1.IsInteractive = false;
		skipButton2.IsInteractive = false;
		skipButton3.IsInteractive = false;
		skipButton4.IsInteractive = false;
		skip1Label.IsVisible = false;
		skip2Label.IsVisible = false;
		skip3Label.IsVisible = false;
		
		tapIn.IsInteractive = false;
		tapOut.IsInteractive = false;
		tapToDismissLabel.IsVisible = false;

		questButtons = new dfButton[3];
		questButtons[0] = button1;
		questButtons[1] = button2;
		questButtons[2] = button3;

		questSkipLabels = new dfLabel[3];
		questSkipLabels[0] = skip1Label;
		questSkipLabels[1] = skip2Label;
		questSkipLabels[2] = skip3Label;
		uicop = GameObject.FindGameObjectWithTag("Scripts2").GetComponent<UIIndicatorCop>();

		giftTimer = GameObject.FindGameObjectWithTag("Scripts2").GetComponent<GiftTimer>();
		// Fixed at three entries, so resultsLockPanels may hold at most three panels.
		rewardCoverOrigLoc = new Vector3[3];
		for(int i = 0; i < resultsLockPanels.Length; i++){
			rewardCoverOrigLoc[i] = resultsLockPanels[i].Position;
		}
		originalAwardSize = rewardNameBackScroll.Size;
		randStage = GameStorage.GetValue("RandStage", 0);
		rands = new bool[3];
		checkBox1.IsVisible 		= false;
		checkBox2.IsVisible 		= false;
		checkBox3.IsVisible 		= false;
		unlockedLabel.IsVisible 	= false;
		rewardNameLabel.IsVisible 	= false;
		rewardNameBanner.IsVisible 	= false;
		rewardNameLabel.Text 		= string.Empty;
		storeLabel.IsVisible 		= false;
		rewardSprite.IsVisible 		= false;
		rewardSprite.IsInteractive 	= false;
		advUnlockLabel.IsVisible 	= false;
		skipIsRandom 				= false;
		altCurrency.IsVisible	 	= false; 
		
		unlockAnimOrigPos 			= unlockAnim.Position;
		unlockAnimOrigSprite 		= unlockAnim.SpriteName;
		questsCompleted 			= GameStorage.GetValue("QuestsCompleted", 0);
		unlockStateActive 			= false;
		questStrings 				= new string[3];
		availableQuests 			= new Quest[3];
		completedQuestSession 		= new int[3];
		completedQuestSession[0]	= -1;
		completedQuestSession[1]	= -1;
		completedQuestSession[2]	= -1;
		// startIn slides the panel from its authored start to the panel's layout position and
		// startOut does the reverse. The panel is then parked at the start point, hidden.
		startIn.EndValue 			= questStartBackground.Position;
		startOut.StartValue			= questStartBackground.Position;
		startOut.EndValue 			= startIn.StartValue;
		questStartBackground.IsVisible 		= false;
		questStartBackground.Position 		= startIn.StartValue;
		questSkipPanel.IsVisible 	= false;
		questSkipPanel.IsInteractive= false;
		// The results panel starts one screen height off its layout position on y; resultsIn
		// brings it to the layout position and resultsOut returns it.
		resultsIn.StartValue = new Vector3(resultsRootSprite.Position.x,
		                                   resultsRootSprite.Position.y + Screen.height,
		                                   resultsRootSprite.Position.z);
		resultsIn.EndValue = resultsRootSprite.Position;
		resultsOut.StartValue = resultsRootSprite.Position;
		resultsOut.EndValue = resultsIn.StartValue;
		resultsRootSprite.IsVisible 	= false;
		resultsRootSprite.Position 		= resultsIn.StartValue;
		questSkipPanel.IsVisible 	= false;
		questSkipPanel.IsInteractive= false;
		adMan = GameObject.FindGameObjectWithTag ("Scripts2").GetComponent<AdManager> ();
		
		unlockNows 					= new dfLabel[3];
		unlockNows[0]				= unlockNow1;
		unlockNows[1] 				= unlockNow2;
		unlockNows[2] 				= unlockNow3;
		unlockNow1.IsVisible 		= false;
		unlockNow2.IsVisible 		= false;
		unlockNow3.IsVisible 		= false;
		timerUnlockCount			= GameStorage.GetValue("TimerUnlocks", 0);
		// Collects every Quest component on this object.
		var tempArray 					= gameObject.GetComponents<Quest>();
		questArray = new Quest[tempArray.Length];
		for(int i = 0; i < tempArray.Length; i++){
			questArray[i]				= tempArray[i];
		}
		repeatSession 				= false;
		GetStrings();

	}
	
	/// <summary>
	/// Loads localized text from the DialogContainer tagged "Dict". TryGetValue sets retrievedText
	/// to null for a missing key, so that label or string becomes null.
	/// </summary>
	void GetStrings(){
		textStrings 			= GameObject.FindGameObjectWithTag("Dict").GetComponent<DialogContainer>().dialog;
		textStrings.TryGetValue(3600, out retrievedText);
		skipQuestLabel.Text 	= retrievedText;
		textStrings.TryGetValue(3610, out retrievedText);
		unlockedLabel.Text 		= retrievedText;
		textStrings.TryGetValue(3620, out retrievedText);
		storeLabel.Text 		= retrievedText;
		textStrings.TryGetValue(1256, out retrievedText);
		advUnlockSuccess 		= retrievedText;
		textStrings.TryGetValue(3611, out retrievedText);
		unlockedString			= retrievedText;
		textStrings.TryGetValue(1257, out retrievedText);
		headerAdvancedLocked 	= retrievedText;
		textStrings.TryGetValue(6500, out retrievedText);
		lessThanMinStr 			= retrievedText;
		textStrings.TryGetValue(1258, out retrievedText);
		headerEndlessLocked		= retrievedText;
		textStrings.TryGetValue(1026, out retrievedText);
		descriptionLabel.Text	= retrievedText;
		textStrings.TryGetValue(1259, out retrievedText);
		endBottomUnlocked		= retrievedText;
		textStrings.TryGetValue(1027, out retrievedText);
		questsStr				= retrievedText;
		questHeaderLabel.Text 	= retrievedText;
		textStrings.TryGetValue(7300, out retrievedText); //tap for quests
		tapForQuestsStr 		= retrievedText;
		textStrings.TryGetValue(7310, out retrievedText); //tap to dismiss
		tapToDismissStr 		= retrievedText;
		tapToDismissLabel.Text	= retrievedText;
		textStrings.TryGetValue(6400, out retrievedText);
		// The trailing space separates this prefix from the hours and minutes appended in
		// LoadAvailableQuests and CheckForTimeUnlocks.
		timeUnlockString		= retrievedText + " ";
		textStrings.TryGetValue(6410, out retrievedText);
		unlockNow1.Text 		= retrievedText;
		unlockNow2.Text 		= retrievedText;
		unlockNow3.Text 		= retrievedText;

		textStrings.TryGetValue(3601, out retrievedText);
		skip1Label.Text = retrievedText;
		skip2Label.Text = retrievedText;
		skip3Label.Text = retrievedText;

		textStrings.TryGetValue(7910, out retrievedText); //play
		joystickPlayLabel.Text = retrievedText;
		
		// Runs after the strings because LoadAvailableQuests reads textStrings, lessThanMinStr and
		// timeUnlockString.
		QuestDataSetup();
	}
	
	void QuestDataSetup(){
		// Only when the "CompletedQuest" flag is 1 is the completed list reloaded from storage.
		// Each listed ID then has its reward marked owned, because a quest ID doubles as the
		// reward index.
		if(GameStorage.GetValue("CompletedQuest", 0) == 1){
			if(!repeatSession){
				allCompletedQuests 						= GetIntArray("CompletedQuests").ToList();
				foreach(int ident in allCompletedQuests){
					GameStorage.SetValue(rewardStorageKeys[ident], 1);
				}
			}
		}
		int j = 0;
		foreach(string awardOwned in rewardStorageKeys)
		{
			// A reward counts as owned if its stored flag is 1, if unlockEverything is set, or if
			// its key is "BoltUnlock", which is owned by default.
			if(GameStorage.GetValue(awardOwned, 0) == 1 || unlockEverything || awardOwned == "BoltUnlock")
			{
				localUnlocks[j] = true;
			}
			else
			{
				localUnlocks[j] = false;
			}
			j++;
		}
		// Slots are chosen only after localUnlocks and allCompletedQuests are current.
		LoadAvailableQuests();
	}

	#endregion
	public void LoadAvailableQuests(){

		// The first pass fills slots in order 0, 1, 2 using availableIndex. The second pass reuses
		// the same counter to build each slot's text and icons.
		int availableIndex = 0;
		if(GameStorage.GetValue("Slot0IsRandom", false) == true){
			randomQuest0 = true;
		}
		else{
			randomQuest0 = false;
		}
		if(GameStorage.GetValue("Slot1IsRandom", false) == true){
			randomQuest1 = true;
		}
		else{
			randomQuest1 = false;
		}
		if(GameStorage.GetValue("Slot2IsRandom", false) == true){
			randomQuest2 = true;
		}
		else{
			randomQuest2 = false;
		}
		rands[0] = randomQuest0;
		rands[1] = randomQuest1;
		rands[2] = randomQuest2;
		if(GameStorage.GetValue("Slot0IsLocked", false) == true){
			standardQuest0 = true;
		}
		else{
			standardQuest0 = false;
		}
		if(GameStorage.GetValue("Slot1IsLocked", false) == true){
			standardQuest1 = true;
		}
		else{
			standardQuest1 = false;
		}
		if(GameStorage.GetValue("Slot2IsLocked", false) == true){
			standardQuest2 = true;
		}
		else{
			standardQuest2 = false;
		}

		// Each iteration fills at most one slot. A slot saved as random is rebuilt through
		// rqd.LoadRandomQuest instead of from questArray[i] in that iteration.
		for(int i = 0; i < questArray.Length; i++){
			Quest tempQuest = questArray[i];
			if(rands[availableIndex]){
				tempQuest = rqd.LoadRandomQuest(availableIndex);
				CheckQuestTimer(tempQuest);
				availableQuests[availableIndex] = tempQuest;
				rands[availableIndex] = false;
				availableIndex++;
			}
			else{
				if(i >= questToStartWith){
					// A random quest is due once completions outrun the stage, or for any index
					// past 18. Example: with randStage 0 and questsCompleted 3, 1 > 0 holds, so
					// this slot is random and randStage becomes 1. The next random quest then
					// needs questsCompleted − 2 > 3, that is 6 completions.
					if((questsCompleted - 2) > (randStage * 3) || i > (18)){
						pickRandomQuest = true;
						randStage++;
						GameStorage.SetValue("RandStage", randStage);
					}
					if(pickRandomQuest || forceRandomQuests){
						pickRandomQuest = false;
						tempQuest = rqd.ReturnRandomQuest(availableIndex);
						CheckQuestTimer(tempQuest);
						availableQuests[availableIndex] = tempQuest;
						switch(availableIndex){
						case 0:
							// Both flags are stored so the next load restores this random quest
							// instead of picking a new one.
							GameStorage.SetValue("Slot0IsRandom", true);
							GameStorage.SetValue("Slot0IsLocked", true);
							break;
						case 1:
							GameStorage.SetValue("Slot1IsRandom", true);
							GameStorage.SetValue("Slot1IsLocked", true);
							break;
						case 2:
							GameStorage.SetValue("Slot2IsRandom", true);
							GameStorage.SetValue("Slot2IsLocked", true);
							break;
						}
						availableIndex++;
						randomQuestAvailable = true;
					}
					else{
						pickRandomQuest = false;
						// A standard quest already in allCompletedQuests is skipped and does not
						// use up a slot.
						if(!(allCompletedQuests.Contains(tempQuest.questID))){
							CheckQuestTimer(tempQuest);
							availableQuests[availableIndex] = tempQuest;
							switch(availableIndex){
							case 0:
								GameStorage.SetValue("Slot0IsRandom", false);
								GameStorage.SetValue("Slot0IsLocked", true);
								break;
							case 1:
								GameStorage.SetValue("Slot1IsRandom", false);
								GameStorage.SetValue("Slot2IsLocked", true);
								break;
							case 2:
								GameStorage.SetValue("Slot2IsRandom", false);
								GameStorage.SetValue("Slot2IsLocked", true);
								break;
							}
						
							availableIndex++;
						}

					}
				}
			}
			// Stop once three slots are filled.
			if(availableIndex > 2){
				break;
			}
		}
		
		availableIndex = 0;
		foreach(Quest aQuest in availableQuests){
			if(aQuest != null){
				if(aQuest.locked){
					questSkipLabels[availableIndex].IsVisible = false;
					// A locked slot hides its skip label and stores the time remaining until
					// unlock for the countdown below.
					DateTime ct = DateTime.Now;
					switch(availableIndex){
					case 0:
						dtAward0 = aQuest.unlockDT.Subtract(ct);
						break;
					case 1:
						dtAward1 = aQuest.unlockDT.Subtract(ct);
						break;
					case 2:
						dtAward2 = aQuest.unlockDT.Subtract(ct);
						break;
					}
				}
				else{
					questSkipLabels[availableIndex].IsVisible = true;
				}
				
				TimeSpan[] dtAward = new TimeSpan[3];
				dtAward[0] = dtAward0;
				dtAward[1] = dtAward1;
				dtAward[2] = dtAward2;
				string dtString = string.Empty;
				if(aQuest.locked){
					string dtHours = string.Empty;
					string dtMin = string.Empty;
					dtHours = string.Format("{0}H", dtAward[availableIndex].Hours);
					dtMin = string.Format("{0}MIN", dtAward[availableIndex].Minutes);
					// Countdown example: 1 h 5 min left gives timeUnlockString + "1H 5MIN", and
					// under a minute shows lessThanMinStr. TimeSpan.Hours holds only the hours
					// component, without days.
					if(dtAward[availableIndex].Hours == 0 && dtAward[availableIndex].Minutes == 0){
						questStrings[availableIndex] = lessThanMinStr;
					}
					else{
						questStrings[availableIndex] = timeUnlockString + dtHours + " " + dtMin;
					}
					unlockNows[availableIndex].IsVisible = true;
				}
				else if(aQuest.isRandom){
					questStrings[availableIndex] = aQuest.randString;
				}
				else{
					textStrings.TryGetValue(aQuest.stringID, out retrievedText);
					questStrings[availableIndex] = retrievedText;
				}

				// Clearing questText lets Quest{n}InDone retype it, since those handlers only type
				// into an empty label.
				questTypes[availableIndex].IsVisible = false;
				questText[availableIndex].Text = string.Empty;
				if(!aQuest.locked){
					questSkipLabels[availableIndex].IsVisible = true;
					// Unlocked quests get the icon for their type, with questType.level using the
					// goal sprites. skipQuestType ends up with the last processed slot's sprite,
					// and SkipQuest sets it again for the chosen slot.
					switch(aQuest.type)
					{
					case questType.item:
						questTypes[availableIndex].SpriteName = questTypeItem;
						questTypesResults[availableIndex].SpriteName = itemFill;
						skipQuestType.SpriteName = itemFill;
						break;
					case questType.kill:
						questTypes[availableIndex].SpriteName = questTypeKill;
						questTypesResults[availableIndex].SpriteName = killFill;
						skipQuestType.SpriteName = killFill;
						break;
					case questType.level:
						questTypes[availableIndex].SpriteName = questTypeGoal;
						questTypesResults[availableIndex].SpriteName = goalFill;
						skipQuestType.SpriteName = goalFill;
						break;
					case questType.score:
						questTypes[availableIndex].SpriteName = questTypeScore;
						questTypesResults[availableIndex].SpriteName = scoreFill;
						skipQuestType.SpriteName = scoreFill;
						break;
					}
				}
				else{
					// Locked slots show the time-lock icon and switch the slot button to the play
					// sprites used for the ad unlock.
					questTypes[availableIndex].SpriteName = questTypeTimeLock;
					questTypesResults[availableIndex].SpriteName = timeLockFill;
					skipQuestType.SpriteName = timeLockFill;
					questButtons[availableIndex].BackgroundSprite = playButtonStrUp;
					questButtons[availableIndex].PressedSprite = playButtonStrDown;
				}
				availableIndex++;
				
			}
			else{
				// An empty slot hides its results lock panel and reward icon.
				resultsLockPanels[availableIndex].IsVisible = false;
				resultsRewardIcons[availableIndex].IsVisible = false;
			}
		}
		// Called after all slots, including new lock times, are settled.
		giftTimer.ScheduleLocalNotifications();
	}
	
	/// <summary>
	/// Assigns or restores a quest's unlock time. On first sight (no stored value) the lock length
	/// comes from timerUnlockCount, and the time is stored with DateTime.ToString; later calls read
	/// it back with DateTime.Parse, and both use the current culture. The stored time stays after
	/// unlocking, so a quest offered again later parses a past time and arrives unlocked.
	/// </summary>
	void CheckQuestTimer(Quest q, bool forceUnlock = false){
		bool newlyAssigned = false;
		//unlock time of quest is not assigned yet
		if(!forceUnlock && GameStorage.GetValue(q.questID.ToString(), string.Empty) == string.Empty){
			if(timerUnlockCount < 1){
				unlockTime = DateTime.Now.AddHours(hoursForQuestUnlock1);
			}
			else if(timerUnlockCount < 5){
				unlockTime = DateTime.Now.AddHours(hoursForQuestUnlock2);
			}
			else if(timerUnlockCount < 9){
				unlockTime = DateTime.Now.AddHours(hoursForQuestUnlock3);
			}
			GameStorage.SetValue(q.questID.ToString(), unlockTime.ToString());
			q.unlockDT = unlockTime;
			newlyAssigned = true;
		}
		//previously locked -> reassign stored time value to datetime format 
		else{
			string unlockDT = GameStorage.GetValue(q.questID.ToString(), string.Empty);
			if(unlockDT != string.Empty){
				q.unlockDT = DateTime.Parse(unlockDT);
			}
			else{
				// A force-unlock without a stored time falls back to now.
				q.unlockDT = DateTime.Now;
			}
		}
		//if quest is first 3 one OR time is after unlock time , unlock
		if(q.questID < 3 || System.DateTime.Now >= q.unlockDT || forceUnlock){
			q.locked = false;
		}
		else{
			// Only a freshly assigned lock that is still pending raises the count. Example: the
			// count is 0 on the first lock, which uses hoursForQuestUnlock1, and becomes 1, so the
			// next uses hoursForQuestUnlock2.
			if(newlyAssigned){
				timerUnlockCount++;
				GameStorage.SetValue("TimerUnlocks", timerUnlockCount);
			}
			q.locked = true;
		}
	}
	
	/// <summary>
	/// Each locked slot gets an interactive button and its "unlock now" label, so the player can
	/// start the rewarded ad from it.
	/// </summary>
	void CheckButtonsForAds(){
		if(availableQuests[0].locked){
			button1.IsVisible = true;
			button1.IsInteractive = true;
			button1.Invalidate();
			unlockNow1.IsVisible = true;
		}
		if(availableQuests[1] != null && availableQuests[1].locked){
			button2.IsVisible = true; 
			button2.IsInteractive = true;
			button2.Invalidate();
			unlockNow2.IsVisible = true;
			
		}
		if(availableQuests[2] != null && availableQuests[2].locked){
			button3.IsVisible = true; 
			button3.IsInteractive = true;
			button3.Invalidate();
			unlockNow3.IsVisible = true;
			
		}
	}
	
	/// <summary>
	/// Clearing both flags makes the next LoadAvailableQuests refill this slot rather than restore
	/// the previous quest.
	/// </summary>
	public void ClearCompletedQuest(int index){
		switch(index){
		case 0:
			GameStorage.SetValue("Slot0IsRandom", false);
			GameStorage.SetValue("Slot0IsLocked", false);
			break;
		case 1:
			GameStorage.SetValue("Slot1IsRandom", false);
			GameStorage.SetValue("Slot1IsLocked", false);
			break;
		case 2:
			GameStorage.SetValue("Slot2IsRandom", false);
			GameStorage.SetValue("Slot2IsLocked", false);
			break;
		}

	}
	
	#region MAIN QUEST UNLOCK LOOP
	
	/// <summary>
	/// Called at the start of InSequence, InSequenceResults and ShowQuestsOnPause so each
	/// presentation reflects locks that expired since the slots were loaded.
	/// </summary>
	public void CheckForTimeUnlocks(){
		DLog.Log("QuestUnlock: Checkfortimeunlocks");
		for(int i = 0; i < availableQuests.Length; i++){
			if(availableQuests[i] != null && availableQuests[i].locked == true){
				// An expired lock turns the slot into a normal quest: quest text, X-button
				// sprites, skip label and type icon, mirroring UnlockTimeQuest.
				if(System.DateTime.Now >= availableQuests[i].unlockDT){
					DLog.Log("QuestUnlock: Unlocking because datetime.now > times");
					availableQuests[i].locked = false;
					unlockNows[i].IsVisible = false;
					questButtons[i].BackgroundSprite = xButtonStrUp;
					questButtons[i].PressedSprite = xButtonStrDown;
					unlockNows[i].IsVisible = false;
					if(!availableQuests[i].isRandom){
						textStrings.TryGetValue(availableQuests[i].stringID, out retrievedText);
						questStrings[i] = retrievedText;
						questText[i].Text = retrievedText;
					}
					else{
						questStrings[i] = availableQuests[i].randString;
						questText[i].Text = availableQuests[i].randString;
					}
					questButtons[i].BackgroundSprite = xButtonStrUp;
					questButtons[i].PressedSprite = xButtonStrDown;
					questSkipLabels[i].IsVisible = true;
					switch (availableQuests[i].type) {
					case questType.item:
						questTypes[i].SpriteName = questTypeItem;
						questTypesResults[i].SpriteName = itemFill;
						skipQuestType.SpriteName = itemFill;
						break;
					case questType.kill:
						questTypes[i].SpriteName = questTypeKill;
						questTypesResults[i].SpriteName = killFill;
						skipQuestType.SpriteName = killFill;
						break;
					case questType.level:
						questTypes[i].SpriteName = questTypeGoal;
						questTypesResults[i].SpriteName = goalFill;
						skipQuestType.SpriteName = goalFill;
						break;
					case questType.score:
						questTypes[i].SpriteName = questTypeScore;
						questTypesResults[i].SpriteName = scoreFill;
						skipQuestType.SpriteName = scoreFill;
						break;
					}
				 
				}
				else{
					DLog.Log("QuestUnlock: Datetime now > times (else)");
					// Still locked: rebuild the countdown. Unlike LoadAvailableQuests, the hours
					// part is dropped when it is zero, e.g. 0 h 12 min gives timeUnlockString +
					// "12MIN".
					TimeSpan dt = availableQuests[i].unlockDT - DateTime.Now;
					string dtHours = string.Format("{0}H", dt.Hours);
					string dtMin = string.Format("{0}MIN", dt.Minutes);

					if(dt.Minutes == 0 && dt.Hours == 0){
						questStrings[i] = lessThanMinStr;
					}
					else if(dt.Hours == 0){
						questStrings[i] = timeUnlockString + dtMin;
					}
					else{
						questStrings[i] = timeUnlockString + dtHours + " " + dtMin;
					}
					// Outside the pause path the labels are filled later by the typewriter from
					// questStrings.
					if(inFromPause){
						questText[i].Text = questStrings[i];
					}
					unlockNows[i].IsVisible = true;
				}
			}
		}
		inFromPause = false;
	}
	#endregion
	
	/// <summary>
	/// Slot 18 of the reward tables is the premium reward. RevealCompletedQuests treats a completed
	/// quest 18 as random while hasPremium is set.
	/// </summary>
	public void RewardPremium(){
		DKUnityIAP.hasPremium = true;
		GameStorage.SetValue(rewardStorageKeys[18], 1);
		localUnlocks[18] = true;
	}
	#region Game State Handler
	void OnEnable()
	{
		// Subscribed here and removed in OnDisable, so a disabled manager ignores resets and
		// language changes.
		GameEvents.gameReset += HandlegameReset;
		GameEvents.changedLanguage += GetStrings;
	}
	
	void OnDisable()
	{
		GameEvents.gameReset -= HandlegameReset;
		GameEvents.changedLanguage -= GetStrings;
	}
	
	/// <summary>
	/// Returns every panel, banner and lock sprite to its starting state and reloads slot data.
	/// completedQuestSession is reset after QuestDataSetup.
	/// </summary>
	void HandlegameReset()
	{
		skippingQuestCurrency = false;
	    questHeaderLabel.Text = questsStr;
		questStartBackground.Position = originalQuestPos;
		rewardNameBackScroll.IsVisible = false;
		rewardNameBackScroll.Size = originalAwardSize;
		randStage = GameStorage.GetValue("RandStage", 0);
		questInRunning = false;
		unlockStateActive = false;
		skipIsRandom = false;
		for(int i = 0; i < resultsLockPanels.Length; i++){
			resultsLockPanels[i].SpriteName = unlock1;
		}
		for(int i = 0; i < resultsLockPanels.Length; i++){
			resultsLockPanels[i].Position = rewardCoverOrigLoc[i];
		}
		QuestDataSetup();
		completedQuestSession[0] = -1;
		completedQuestSession[1] = -1;
		completedQuestSession[2] = -1;
	}
	
	#endregion
	#region Start In

	//1st called
	public void BringInStartUnlocks()
	{
		// Shows the quest start panel. The joystick play button appears only under joystick
		// controls. The panel restarts from its offscreen start; SkipButtonsInteractive and
		// InSequence then run side by side.
		unlockStateActive = true;
		if(!questRootSprite.gameObject.activeSelf){
			questRootSprite.gameObject.SetActive(true);
		}
		questStartBackground.IsVisible = true;
		if(AppOptions.controls == (int)Controls.Joystick){
			joystickPlayBtn.IsVisible = true;
			joystickPlayBtn.IsInteractive = true;
		}
		else{
			joystickPlayBtn.IsInteractive = false;
			joystickPlayBtn.IsVisible = false;
		}
		questStartBackground.Position = startIn.StartValue;
		startIn.Play();
		MasterAudio.PlaySoundAndForget(sounds.startUnlockIn);
		StartCoroutine(SkipButtonsInteractive());
		StartCoroutine(InSequence());
	}
	//after start in tween
	public void StartInTweenDone(){
		// Under joystick controls, menu state, input and focus pass to the play button once the
		// slide-in ends.
		if(AppOptions.controls == (int)Controls.Joystick){
			pauseQuestsBase = false;
			MenuState.UpdateMenuState(ActiveMenu.QuestsPresent);
			InControlInputAdapter.blockPresses = false;
			joystickPlayBtn.Focus();
		}
		if(AppOptions.enableBotStat){
			store.events.BotWasIncremented(ActiveMenu.QuestsPresent);
		}
	}
	//2nd called
	private IEnumerator InSequence(){
		// Slot icons are revealed one by one. Slots 1 and 2 appear only if filled.
		CheckForTimeUnlocks();
		questTypes[0].IsVisible = false;
		questTypes[1].IsVisible = false;
		questTypes[2].IsVisible = false;
		checkBox1.IsVisible = false;
		checkBox2.IsVisible = false;
		checkBox3.IsVisible = false;
		button1.IsVisible = true;
		button2.IsVisible = true;
		button3.IsVisible = true;
		button1.Opacity = 1;
		button2.Opacity = 1;
		button3.Opacity = 1;
		button1.IsInteractive = true;
		button2.IsInteractive = true;
		button3.IsInteractive = true;
		button1.Invalidate();
		button2.Invalidate();
		button3.Invalidate();
		CheckButtonsForAds();
		// The waits poll realtimeSinceStartup instead of WaitForSeconds, so the sequence continues
		// while Time.timeScale is 0, which SkipQuest sets.
		float endingTime = Time.realtimeSinceStartup + sequenceWait1;
		while(Time.realtimeSinceStartup < endingTime){
			yield return null;
		}
		questTypes[0].IsVisible = true;
		quest1In.Play();
		MasterAudio.PlaySoundAndForget(sounds.questIn);
		if(availableQuests[1] != null){
			endingTime = Time.realtimeSinceStartup + sequenceWait2;
			while(Time.realtimeSinceStartup < endingTime){
				yield return null;
			}
			questTypes[1].IsVisible = true;
			quest2In.Play();
			MasterAudio.PlaySoundAndForget(sounds.questIn);
		}
		if(availableQuests[2] != null){
			endingTime = Time.realtimeSinceStartup + sequenceWait2;
			while(Time.realtimeSinceStartup < endingTime){
				yield return null;
			}
			questTypes[2].IsVisible = true;
			quest3In.Play();
			MasterAudio.PlaySoundAndForget(sounds.questIn);
		}
	}
	
	#endregion
	#region Start Out
	
	public void StartUnlocksOut()
	{
		// Disables the full-screen catchers so taps stop reaching the hidden panel.
		unlockStateActive = false;
		if(!fromCDS){
			startOut.Play();
		}else{
			fromCDS = false;
		}
		skipButton1.IsInteractive 	= false;
		skipButton2.IsInteractive 	= false;
		skipButton3.IsInteractive 	= false;
		skipButton4.IsInteractive 	= false;
		
		skipButton1.Invalidate();
		skipButton2.Invalidate();
		skipButton3.Invalidate();
		skipButton4.Invalidate();
		MasterAudio.PlaySoundAndForget(sounds.startUnlockOut);
	}
	
	public void StartOutDone()
	{
		questStartBackground.IsVisible = false;
	}

	//3rd called
	public void Quest1InDone()
	{
		// Types only into an empty label, so replaying the slot tween does not append the text a
		// second time.
		if(questText[0].Text.Length == 0){
			StartCoroutine(Typewriter(questText[0], questStrings[0]));
		}
	}
	
	public void Quest2InDone()
	{
		if(questText[1].Text.Length == 0){
			StartCoroutine(Typewriter(questText[1], questStrings[1]));
		}
	}
	
	public void Quest3InDone()
	{
		if(questText[2].Text.Length == 0){
			StartCoroutine(Typewriter(questText[2], questStrings[2]));
		}
	}
	
	#region Dotween Results In
	public void Quest1ResultsInDone()
	{
		// No empty check here; BringInResults clears the result labels first.
		StartCoroutine(Typewriter(resultsQuestLabels[0], questStrings[0]));
	}
	
	public void Quest2ResultsInDone()
	{
		StartCoroutine(Typewriter(resultsQuestLabels[1], questStrings[1]));
	}
	
	public void Quest3ResultsInDone()
	{
		StartCoroutine(Typewriter(resultsQuestLabels[2], questStrings[2]));
	}
	#endregion
	
	#endregion
		
	#region UNLOCK PRESSES

	/// <summary>
	/// Reward for a finished ad. Storing now as the quest's unlock time means later loads parse a
	/// past time and keep the quest unlocked. The slot's visuals then switch the same way as in
	/// CheckForTimeUnlocks.
	/// </summary>
	public void UnlockTimeQuest()
	{
		availableQuests[questToAdSkip].locked 	= false;
		availableQuests[questToAdSkip].unlockDT = System.DateTime.Now;
		GameStorage.SetValue(availableQuests[questToAdSkip].questID.ToString(), System.DateTime.Now.ToString());
		
		int dismissIndex = questToAdSkip;
		availableQuests[questToAdSkip].locked 	= false;
		unlockNows[dismissIndex].IsVisible = false;
		if(!availableQuests[dismissIndex].isRandom){
			textStrings.TryGetValue(availableQuests[dismissIndex].stringID, out retrievedText);
			questStrings[dismissIndex] = retrievedText;
			questText[dismissIndex].Text = retrievedText;
		}else{
			questStrings[dismissIndex] = availableQuests[dismissIndex].randString;
			questText[dismissIndex].Text = availableQuests[dismissIndex].randString;
		}
		questButtons[dismissIndex].BackgroundSprite = xButtonStrUp;
		questButtons[dismissIndex].PressedSprite = xButtonStrDown;
		questSkipLabels[dismissIndex].IsVisible = true;
		switch (availableQuests[dismissIndex].type) {
		case questType.item:
			questTypes[dismissIndex].SpriteName = questTypeItem;
			questTypesResults[dismissIndex].SpriteName = itemFill;
			skipQuestType.SpriteName = itemFill;
			break;
		case questType.kill:
			questTypes[dismissIndex].SpriteName = questTypeKill;
			questTypesResults[dismissIndex].SpriteName = killFill;
			skipQuestType.SpriteName = killFill;
			break;
		case questType.level:
			questTypes[dismissIndex].SpriteName = questTypeGoal;
			questTypesResults[dismissIndex].SpriteName = goalFill;
			skipQuestType.SpriteName = goalFill;
			break;
		case questType.score:
			questTypes[dismissIndex].SpriteName = questTypeScore;
			questTypesResults[dismissIndex].SpriteName = scoreFill;
			skipQuestType.SpriteName = scoreFill;
			break;
		}
		// Clears the wait flag set by SkipQuest1–3 before the ad.
		abilityM.waitingForAd = false;
	}
		

	
	public void SkipQuest1()
	{	
		// An unlocked slot opens the coin skip panel. A locked slot goes to the rewarded-ad path,
		// which first checks connectivity and ad availability.
		if(availableQuests[0].locked == false)
		{
			skippingQuestCurrency = true;
			DLog.Log("No time lock found on 1");
			ResetSkipQuestDialog();
			MasterAudio.PlaySoundAndForget(sounds.soundButtonClickMajor);
			// Brings the top-right HUD in when it is moving out or in state 0, so the coin total
			// is visible during the skip.
			if(hud.trHUDs == trHUDstate.movingout || (int)hud.trHUDs == 0){
				hud.TopRightIn();
			}
			currentQuestIndex = 0;
			SkipQuest(0);

		}
		else{//availableQuests[0].locked == true
			bool abilitySet			= false;
			bool netVerified		= InternetReachabilityVerifier.Instance.status == InternetReachabilityVerifier.Status.NetVerified;
			if(!netVerified){
				NoInternetForAds();
			}
			else if(!Heyzap.HZIncentivizedAd.IsAvailable() && !abilitySet){
				Heyzap.HZIncentivizedAd.Fetch();
				StartCoroutine(LoadingGraphic());
			}
			else{
				DLog.Log("Time lock found on 1");
				questToAdSkip = 0;
				abilityM.waitingForAd = true;
				adMan.questAd = true;
				adMan.ShowIncentivizedAd();
			}
		}
	}
	
	IEnumerator LoadingGraphic(){
		// Fades a cover to 0.75 over 0.3 s, then cycles one to three dots every 0.3 s until
		// AdManager reports an ad or a failed fetch. Success shows the ad and hides the cover
		// after 0.5 s; failure opens the no-ad notice.
		adLoadingCover.IsVisible = true;
		adLoadingCover.Opacity = 0f;
		DOTween.To(()=> adLoadingCover.Opacity, x=> adLoadingCover.Opacity = x, 0.75f, 0.3f);
		while(!AdManager.incAdAvailable && !AdManager.incAdFetchFailed){
			yield return new WaitForSeconds(0.3f);
			adLoadingLabel.Text = ".";
			yield return new WaitForSeconds(0.3f);
			adLoadingLabel.Text = ". .";
			yield return new WaitForSeconds(0.3f);
			adLoadingLabel.Text = ". . .";
		}
		if(!AdManager.incAdFetchFailed){
			adMan.ShowIncentivizedAd();
			yield return new WaitForSeconds(0.5f);
			adLoadingCover.IsVisible = false;
		}
		else{
			NoInternetForAds();
		}
	}
	
	public void DismissNoAdLoaded()
	{
		// Fades the notice and its cover out together; DismissNoAdDone finishes the cleanup after
		// the notice tween completes.
		MasterAudio.PlaySound(sounds.soundMenuBack);
		DOTween.To(()=> noAdHolderSprite.Opacity, x=> noAdHolderSprite.Opacity = x, 0f, 0.3f).OnComplete(DismissNoAdDone);
		DOTween.To(()=> noInternetCover.Opacity, x=> noInternetCover.Opacity = x, 0f, 0.3f);

	}
	
	private void DismissNoAdDone(){
		noAdHolderSprite.IsVisible = false;
		noAdHolderSprite.Opacity = 0f;
		noInternetCover.IsVisible = false;
		noInternetCover.Opacity = 0f;
		noInternetCover.enabled = false;
		// Returns the menu state to the quest screen and, under joystick controls, readies its
		// buttons.
		MenuState.UpdateMenuState(ActiveMenu.QuestsPresent);
		if(AppOptions.controls == (int)Controls.Joystick){
			store.events.ReadyButtons(ActiveMenu.QuestsPresent);
		}
	}
	
	private void NoInternetForAds(){
		DLog.Log("NoInternetForAds()");
		MasterAudio.PlaySound(sounds.soundButtonClickMinor);
		noInternetCover.enabled = true;
		// The cover sits at z 2 and the notice at z 3, so the notice draws above the dimming
		// cover.
		noInternetCover.ZOrder = 2;
		noAdHolderSprite.ZOrder = 3;
		noInternetCover.IsVisible = true;
		noInternetCover.Opacity = 0f;
		noAdHolderSprite.IsVisible = true;
		noAdHolderSprite.Opacity = 0f;
		// Text depends on whether a fetch failed or there is no connection. The failure flag is
		// cleared so the next attempt starts clean.
		if(AdManager.incAdFetchFailed){
			noAdHeader.Text = string.Empty;
			textStrings.TryGetValue(3060, out retrievedText);
			noAdDescrip.Text = retrievedText;
			AdManager.incAdFetchFailed = false;
		}
		else{
			textStrings.TryGetValue(3170, out retrievedText);
			noAdHeader.Text = retrievedText;
			textStrings.TryGetValue(3181, out retrievedText);
			noAdDescrip.Text = retrievedText;
		}
		DOTween.To(()=> noAdHolderSprite.Opacity, x=> noAdHolderSprite.Opacity = x, 1f, 0.3f).OnComplete(NoAdsInDone);
		DOTween.To(()=> noInternetCover.Opacity, x=> noInternetCover.Opacity = x, 0.75f, 0.3f);
	}

	private void NoAdsInDone(){
		MenuState.UpdateMenuState(ActiveMenu.NoAdAvailable);
		
		if(AppOptions.controls == (int)Controls.Joystick){
			store.events.ReadyButtons(MenuState.mState);
		}
	}
	
	public void SkipQuest2()
	{
		// Unlike SkipQuest1, the locked branch goes straight to the ad without connectivity or
		// availability checks.
		if(availableQuests[1].locked == false)
		{
			skippingQuestCurrency = true;
			DLog.Log("No time lock found on 2");
			ResetSkipQuestDialog();
			MasterAudio.PlaySoundAndForget(sounds.soundButtonClickMajor);
			if(hud.trHUDs == trHUDstate.movingout || (int)hud.trHUDs == 0){
				hud.TopRightIn();
			}
			currentQuestIndex = 1;
			SkipQuest(1);
		}
		else{//availableQuests[1].locked == true
			DLog.Log("Time lock found on 2");
			questToAdSkip = 1;
			abilityM.waitingForAd = true;
			adMan.questAd = true;
			adMan.ShowIncentivizedAd();
		}
	}

	public void SkipQuest3()
	{
		if(availableQuests[2].locked == false)
		{
			skippingQuestCurrency = true;
			DLog.Log("No time lock found on 3");
			ResetSkipQuestDialog();
			MasterAudio.PlaySoundAndForget(sounds.soundButtonClickMajor);
			if(hud.trHUDs == trHUDstate.movingout || (int)hud.trHUDs == 0){
				hud.TopRightIn();
			}
			currentQuestIndex = 2;
			SkipQuest(2);
		}
		else{//availableQuests[2].locked == true
			DLog.Log("Time lock found on 3");
			questToAdSkip = 2;
			abilityM.waitingForAd = true;
			adMan.questAd = true;
			adMan.ShowIncentivizedAd();
		}
	}

	public void CopyCurrencyDisplay(bool force = false){
		// Copies the coin display's world position and text onto altCurrency at ZOrder 99 so coins
		// stay visible above the pause overlay. It runs once per skip because the flag is cleared,
		// unless forced.
		if((skippingQuestCurrency && pauseButton.isPaused) || force){
			altCurrency.gameObject.SetActive(true);
			DLog.Log("altquestcurrency display");
			skippingQuestCurrency = false;
			DLog.Log("altcurr pos: " + altCurrency.Position + " altcurr relpos: " + 
			         altCurrency.RelativePosition + " curr pos: " + currDisplay.display.Position + " curr pos: " + currDisplay.display.Position);
			altCurrency.transform.position = currDisplay.display.transform.position;
			altCurrency.ZOrder = 99;
			altCurrency.Text = currDisplay.display.Text;
			altCurrency.IsVisible = true;
		}
	}
	
	public void DismissCopiedCurrencyDisplay(){
		altCurrency.IsVisible = false;
		altCurrency.gameObject.SetActive(false);
	}

	private void ResetSkipQuestDialog(){
		unlockedLabel.IsVisible 	= false;
		rewardNameLabel.IsVisible 	= false;
		rewardNameBanner.IsVisible 	= false;
		rewardNameLabel.Text 		= string.Empty;
		storeLabel.IsVisible 		= false;
		rewardSprite.IsVisible 		= false;
		// The buy section fades back in only if an earlier purchase faded it out.
		if(buySection.Opacity == 0){
			buySectionIn.Play();
			buySection.IsInteractive = true;
		}
		if(unlockSection.IsVisible){
			unlockSection.IsVisible = false;
			unlockSectionOut.Play();
		}
	}
	
	void SkipQuest(int index)
	{
		// Freezes game time while the skip panel is open; ExitSkipQuest restores it outside pause.
		Time.timeScale = 0;
		switch (availableQuests[index].type) {
		case questType.item:
			skipQuestType.SpriteName = itemFill;
			break;
		case questType.kill:
			skipQuestType.SpriteName = killFill;
			break;
		case questType.level:
			skipQuestType.SpriteName = goalFill;
			break;
		case questType.score:
			skipQuestType.SpriteName = scoreFill;
			break;
		}
		questLine.Text = questStrings[currentQuestIndex];
		if(availableQuests[index].isRandom){
			skipIsRandom = true;
		}
		else{
			skipIsRandom = false;
		}
		// Example: a quest with questLevel 2 shows skipPrices[2].
		skipPriceLabel.Text = skipPrices[availableQuests[index].questLevel].ToString();
		// The panel draws two layers above the quest root and the tap-blocking cover one layer
		// below the panel.
		questSkipPanel.ZOrder = questRootSprite.ZOrder + 2;
		skipQuestCover.ZOrder = questSkipPanel.ZOrder - 1;
		skipQuestCover.IsVisible = true;
		skipQuestCover.IsInteractive = true;
		
		questSkipPanel.IsVisible = true;
		questSkipPanel.IsInteractive = true;
		unlockSection.IsVisible = false;
		buySection.IsVisible = true;
		
		MasterAudio.PlaySoundAndForget(sounds.startUnlockIn);
		skipPanelIn.Play();

		abilityM.inputBlocker.IsVisible = false;
		abilityM.inputBlocker.gameObject.SetActive(false);
		// Joystick focus goes to the button of the slot being skipped.
		switch(index){
		case 0:
			MenuState.UpdateMenuState(ActiveMenu.QuestSkip, joyButton1); 
			break;
		case 1:
			MenuState.UpdateMenuState(ActiveMenu.QuestSkip, joyButton2);
			break;
		case 2:
			MenuState.UpdateMenuState(ActiveMenu.QuestSkip, joyButton3);
			break;
			
		}
		if(AppOptions.controls == (int)Controls.Joystick){
			store.events.ReadyButtons(ActiveMenu.QuestSkip);
		}
		GameObject.FindGameObjectWithTag("Scripts2").GetComponent<GameEvents>().ReadyButtons(ActiveMenu.QuestSkip);
	}
	
	public void BuySkipQuest()
	{
		// Not enough coins hands off to the store's not-enough flow and locks the panel. Otherwise
		// the price is deducted.
		if(skipPrices[availableQuests[currentQuestIndex].questLevel] > SPrefs.GetInt("dk_coins"))
		{
			//Show effect that indicates player hasn't got enough funds to purchase selected item
			MasterAudio.PlaySoundAndForget(storesounds.soundBuyFail);
			store.questSkipNotEnough = true;
			store.IAPNotEnoughCoins(skipPrices[availableQuests[currentQuestIndex].questLevel], SPrefs.GetInt("dk_coins"));
			questSkipPanel.IsInteractive = false;
		}
		else
		{
			// The plank sprite is reset to its original frame and position, because a previous
			// AnimateSprite run moved it and changed its frames.
			unlockAnim.Opacity 			= 1;
			unlockAnim.Position 		= unlockAnimOrigPos;
			unlockAnim.SpriteName 		= unlockAnimOrigSprite;
			SPrefs.SetInt("dk_coins", SPrefs.GetInt("dk_coins") - skipPrices[availableQuests[currentQuestIndex].questLevel]);
			store.events.CurrencyChangedNoUpdate();
			// Exit and slot buttons stay disabled until PlayUnlockAnimation finishes.
			exitButton.IsInteractive = false;
			button1.IsInteractive = false;
			button2.IsInteractive = false;
			button3.IsInteractive = false;
			if(!availableQuests[currentQuestIndex].isRandom){
				MasterAudio.PlaySoundAndForget(storesounds.soundBuySuccess);
				// A standard quest's own reward is marked owned by questID, and "NewUnlock"
				// records that ID. A random quest draws its reward from rqd.
				GameStorage.SetValue(rewardStorageKeys[availableQuests[currentQuestIndex].questID], 1);
				GameStorage.SetValue("NewUnlock", availableQuests[currentQuestIndex].questID);
				rewardSprite.SpriteName = rewardSpriteStrings[availableQuests[currentQuestIndex].questID];
			}
			else{
				randReward = rqd.PickReward();
				rewardSprite.SpriteName = randReward.rewardIcon;
			}
			buySectionOut.Play();
			buySection.IsInteractive = false;
			// The unlock section replaces the buy section; UnlockSectionInDone starts the reveal
			// animation.
			unlockSection.IsVisible = true;
			unlockSectionIn.Play();
			// The purchase is logged to both Unity Analytics and Firebase, with the quest ID and
			// the coin amount.
			Analytics.CustomEvent("QuestSkipBought", new Dictionary<string, object>{
				{ "ID", availableQuests[currentQuestIndex].questID }
			});
			Firebase.Analytics.FirebaseAnalytics.LogEvent(Firebase.Analytics.FirebaseAnalytics.EventSpendVirtualCurrency,
			                                              new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterItemId, "Quest " + availableQuests[currentQuestIndex].questID),
			                                              new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterVirtualCurrencyName, "coins"),
			                                              new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterValue, skipPrices[availableQuests[currentQuestIndex].questLevel]));
		}
	}

	public void BuySkipAbility()
	{
		int index = 0;
		string abName = string.Empty;
		// Maps the selected ability to its reward key and finds it in rewardStorageKeys. A missing
		// key gives -1, and the questArray lookup then throws.
		switch (abilityM.selectedAbility)
		{
		case AbilitySelection.Block:
			index = GetQuestIndex("BlockUnlock");
			abName = "Block";
			break;
		case AbilitySelection.Bomb:
			index = GetQuestIndex("BombUnlock");
			abName = "Bomb";
			break;
		case AbilitySelection.Dash:
			index = GetQuestIndex("DashUnlock");
			abName = "Dash";
			break;
		case AbilitySelection.Shot:
			index = GetQuestIndex("ShotUnlock");
			abName = "Shot";
			break;
		case AbilitySelection.Teleport:
			index = GetQuestIndex("TeleUnlock");
			abName = "Teleport";
			break;
		}
		if(skipPrices[questArray[index].questLevel] > SPrefs.GetInt("dk_coins"))
		{
			MasterAudio.PlaySoundAndForget(storesounds.soundBuyFail);
			store.IAPNotEnoughCoins(skipPrices[questArray[index].questLevel], SPrefs.GetInt("dk_coins"));
			skipPanelOut.Play();
			questSkipPanel.IsInteractive = false;
		}
		else
		{
			// The chosen ability is written as the same number to boughtAbilityID and
			// AppOptions.playerSpecial: Block 1, Shot 3, Bomb 4, Dash 5, Teleport 6. Only Block
			// also locks the selection in AbilityMenu.
			AppOptions.bAbilitySet = true;
			switch (abilityM.selectedAbility)
			{
			case AbilitySelection.Shot:
				abilityM.boughtAbilityID = 3;
				abilityM.shotDisabled.IsVisible = false;
				abilityM.shotSprite.SpriteName = abilityM.shotEnStr;
				abilityM.shotSprite.IsVisible = true;
				AppOptions.playerSpecial = 3;
				break;
			case AbilitySelection.Block:
				abilityM.boughtAbilityID = 1;
				abilityM.blockDisabled.IsVisible = false;
				abilityM.blockSprite.SpriteName = abilityM.blockEnStr;
				abilityM.blockSprite.IsVisible = true;
				abilityM.LockDownSelection(abilityM.blockButton, abilityM.blockSprite);
				AppOptions.playerSpecial = 1;
				break;
			case AbilitySelection.Bomb:
				abilityM.boughtAbilityID = 4;
				abilityM.bombDisabled.IsVisible = false;
				abilityM.bombSprite.SpriteName = abilityM.bombEnStr;
				abilityM.bombSprite.IsVisible = true;
				AppOptions.playerSpecial = 4;
				break;
			case AbilitySelection.Dash:
				abilityM.boughtAbilityID = 5;
				abilityM.dashDisabled.IsVisible = false;
				abilityM.dashSprite.SpriteName = abilityM.dashEnStr;
				abilityM.dashSprite.IsVisible = true;
				AppOptions.playerSpecial = 5;
				break;
			case AbilitySelection.Teleport:
				abilityM.boughtAbilityID = 6;
				abilityM.teleportDisabled.IsVisible = false;
				abilityM.teleportSprite.SpriteName = abilityM.teleEnStr;
				abilityM.teleportSprite.IsVisible = true;
				AppOptions.playerSpecial = 6;
				break;
			}
			SPrefs.SetInt("dk_coins", SPrefs.GetInt("dk_coins") - skipPrices[questArray[index].questLevel]);
			store.events.CurrencyChangedNoUpdate();
			abilityBuyOut.Play();
			abilityRewardSection.IsVisible = true;
			abilityRewardIn.Play();
			exitButton.IsInteractive = false;
			MasterAudio.PlaySoundAndForget(storesounds.soundBuySuccess);
			// Ownership is stored and cached in localUnlocks so the ability counts as owned right
			// away.
			GameStorage.SetValue(rewardStorageKeys[index], 1);
			GameStorage.SetValue("NewUnlock", questArray[index].questID);
			localUnlocks[index] = true;
			Analytics.CustomEvent("AbilitySkipBought", new Dictionary<string, object>{
				{ "ID", abName }
			});
			Firebase.Analytics.FirebaseAnalytics.LogEvent(Firebase.Analytics.FirebaseAnalytics.EventSpendVirtualCurrency,
			                                              new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterItemId, abName),
			                                              new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterVirtualCurrencyName, "coins"),
			                                              new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterValue, skipPrices[questArray[index].questLevel]));
		}
	}
	
	public void AbilityBuyOutDone(){
		abilityBuySection.IsVisible = false;
		abilityM.ButtonsNonInteractive();
	}

	public void BuyModeUnlock()
	{
		int index = 0;
		// Endless or Advanced is chosen by buyingEndlessMode, and the price comes from the quest
		// at that reward's index.
		if(buyingEndlessMode){
			DLog.Log("Buying Endless");
			index = Array.IndexOf(rewardStorageKeys, "EndlessUnlock");
		}
		else{
			DLog.Log("Buying Advanced");
			index = Array.IndexOf(rewardStorageKeys, "AdvancedUnlock");
		}
		if(skipPrices[questArray[index].questLevel] > SPrefs.GetInt("dk_coins"))
		{
			MenuState.UpdateMenuState(ActiveMenu.ModeUnlock);
			MasterAudio.PlaySoundAndForget(storesounds.soundBuyFail);
			store.modeSelectIAP = true;
			store.IAPNotEnoughCoins(skipPrices[questArray[index].questLevel], SPrefs.GetInt("dk_coins"));
			skipPanelOut.Play();
			questSkipPanel.IsInteractive = false;
		}
		else
		{
			SPrefs.SetInt("dk_coins", SPrefs.GetInt("dk_coins") - skipPrices[questArray[index].questLevel]);
			store.events.CurrencyChangedNoUpdate();
				advOut.Play();
			modeExitBtn.IsInteractive = false;
			MasterAudio.PlaySoundAndForget(storesounds.soundBuySuccess);
			GameStorage.SetValue(rewardStorageKeys[questArray[index].questID], 1);
			advHeaderLabel.Text = unlockedString;
			// Saved so ResetUnlockWindow can move the lock sprite back; the sprite then tweens
			// over 0.3 s to the hidden animated sprite's position.
			originalLockPos = visibleNonAnim.Position;
			visibleNonAnim.transform.DOMove(hiddenAnim.transform.position, 0.3f).OnComplete(AdvancedTweenComplete);
		}
	}
	
	public void StorePosition(){
		originalLockPos = visibleNonAnim.Position;
	}
	
	private void AdvancedTweenComplete(){
		// The static lock is swapped for the animated copy before the break animation runs on it.
		hiddenAnim.IsVisible = true;
		visibleNonAnim.IsVisible = false;
		StartCoroutine(ModeUnlockCoro());
	}
	
	private IEnumerator ModeUnlockCoro(){
		// ModeMenu is told about the purchase only after the break animation finishes.
		yield return StartCoroutine(AnimateSprite(hiddenAnim, advRewardSprite, advRewardIn));
		advUnlockLabel.IsVisible = true;
		modeExitBtn.IsInteractive = true;
		if(!buyingEndlessMode){
			modeM.AdvancedBought();
		}
		else{
			modeM.EndlessBought();
		}
	}
	
	public void UnlockSectionInDone()
	{	//start unlock animation coroutine
		// Runs the unlock animation on the shared plank sprite with the random flag captured when
		// the skip panel opened.
		StartCoroutine(PlayUnlockAnimation(unlockAnim, skipIsRandom));
	}
	#endregion
	
	#region Stop Skip Quest
	public void ExitSkipQuest()
	{
		altCurrency.IsVisible = false;
		skipQuestCover.IsVisible = false;
		skipQuestCover.IsInteractive = false;
		// Undoes the store's reordering for the skip flow, then restores game time unless the
		// pause menu is open.
		store.UndoSkipReorder();
		if(!pauseButton.isPaused){
			Time.timeScale = 1;
		}
		// && binds tighter than ||, so this reads as (moving in and not paused) or (on screen and
		// not paused).
		if(hud.trHUDs == trHUDstate.movingin && !pauseButton.isPaused || hud.trHUDs == trHUDstate.onscreen && !pauseButton.isPaused){
			StartCoroutine(hud.TopRightVis());
		}
		MasterAudio.PlaySoundAndForget(sounds.startUnlockOut);
		skipPanelOut.Play();
		// Joystick menu state goes back to the previous state when that was not the skip panel and
		// the store's skip panel is hidden. Otherwise it goes to the pause quest list when paused,
		// or to the quest screen.
		if(AppOptions.controls == (int)Controls.Joystick && MenuState.previousMState != ActiveMenu.QuestSkip &&
			!store.questSkipPanel.IsVisible){
			DLog.Log("JoystickLog: previous state was not quest skip. It was: " + MenuState.previousMState);
			MenuState.RevertMenuState();
		}
		else if(pauseButton.isPaused){
			MenuState.UpdateMenuState(ActiveMenu.PauseQuests);
			store.events.ReadyButtons(ActiveMenu.PauseQuests);
		}
		else{
			DLog.Log("JoystickLog: previous state was quest skip");
			MenuState.UpdateMenuState(ActiveMenu.QuestsPresent);
			store.events.ReadyButtons(ActiveMenu.QuestsPresent);
		}
	}
	
	public void SkipPanelExitInDone(){
		// While paused, the coin copy is placed once the panel is in.
		if(pauseButton.isPaused){
			CopyCurrencyDisplay();
		}
	}
	
	public void SkipPanelExitDone()
	{
		questSkipPanel.IsInteractive = false;
		questSkipPanel.IsVisible = false;
	}
	#endregion
	
	#region Main Quest Auto Typewriter
	public IEnumerator TestScale(string text, dfLabel dialog)
	{

		// Uses the label's current scale as the baseline when none is cached or the label differs
		// from lastLabel; otherwise it resets the label to the cached baseline first.
		if (origTextScale == 0f || dialog != lastLabel) {
				origTextScale = dialog.TextScale;
		} else {
				dialog.TextScale = origTextScale;
		}
		//quietly test scale label until fit
		dialog.IsVisible = false;
		dialog.Text = text;
		using(var renderer = dialog.obtainRenderer(false))
		{
			Vector2 dims 	= renderer.MeasureString(text).RoundToInt();
			Vector2 size 	= new Vector2(dims.x, dims.y);
			float ratio 	= 0f;
			// When the text overflows, ratio is available size over needed size. If both width and
			// height overflow, the height check runs last and its ratio wins.
			if (size.x > dialog.Size.x) {
				ratio =  dialog.Size.x	/ size.x;
			}
			if (size.y > dialog.Size.y) {
				ratio = dialog.Size.y / size.y;
			}
			if (ratio != 0f) {
				
				// Get the new text size in pixels, ensure it is an even value based
				// on the TextScale property of the control, and then compute the ratio
				// of the truncated value to the initial value.
				int pixels 		= Mathf.FloorToInt(dialog.Font.FontSize * dialog.TextScale * ratio);
				// Example: font size 20 at scale 1 with text 300 px wide in a 200 px box gives
				// ratio 0.667, floor(13.3) = 13 px, ratio 0.65, and a new TextScale of 0.65.
				ratio 			= pixels / (dialog.Font.FontSize * dialog.TextScale);
				
				// Apply the new ratio to the existing TextScale property to get an
				// even pixel value that is equal to or smaller than the single-pixel
				// text size.
				dialog.TextScale = dialog.TextScale * ratio;
			}
		}
		textScale = dialog.TextScale;
		//reset dialog to string.empty
		dialog.Text = string.Empty;
		// Auto-scaling is turned off and the fitted scale kept, so the size stays fixed while
		// characters are typed in.
		dialog.TextScaleMode = dfTextScaleMode.None;
		dialog.IsVisible		= true;
		dialog.TextScale = textScale;
		yield return null;
	}
	
	/// <summary>
	/// Shared dictionary from DialogContainer and a shared TryGetValue result; after any lookup
	/// retrievedText holds the latest value, and later code reads it.
	/// </summary>
	Dictionary<int,string> textStrings;
	string retrievedText;
	private string questSkipString;
	private string tapForQuestsStr;
	private string tapToDismissStr;
	private string questsStr;
	
	IEnumerator Typewriter(dfLabel label, string text)
	{
		// The label is fitted first; then one character is appended every typewriterFrames frames.
		yield return StartCoroutine(TestScale(text, label));
		// Started by name so that StopCoroutine with the same string can stop it when typing ends.
		StartCoroutine("DialogSound");
		foreach (var ch in text)
		{
			// Each space briefly cuts the typing sound through SoundPause.
			if(ch == ' '){
				StartCoroutine(SoundPause());
			}
			label.Text += ch;
			yield return StartCoroutine(WaitForFrames(typewriterFrames));
		}
		StopCoroutine("DialogSound");
		MasterAudio.StopAllOfSound(sounds.typewriterSound);

		yield return null;
	}
	
	/// <summary>
	/// Keeps the typing sound going: whenever SoundPause has cleared playSound, it fires the sound
	/// again.
	/// </summary>
	IEnumerator DialogSound(){
		while(true){
			if(!playSound){
				MasterAudio.PlaySoundAndForget(sounds.typewriterSound);
				playSound = true;
			}
			yield return null;
		}
	}
	
	IEnumerator SoundPause(){
		// Stops the sound and waits twice the per-character delay before letting DialogSound
		// restart it.
		MasterAudio.StopAllOfSound(sounds.typewriterSound);
		yield return StartCoroutine(WaitForFrames(typewriterFrames * 2));
		playSound = false;
	}
	
	/// <summary>
	/// Full sequence after a coin skip: label texts, the slot's button out with a check mark, the
	/// plank break, the reward name typed out, the slot slid away, then the completion saved and
	/// the slots reloaded and presented again.
	/// </summary>
	private IEnumerator PlayUnlockAnimation(dfSprite anim, bool isRandom)
	{
		if(!isRandom){
			textStrings.TryGetValue(3610, out retrievedText);
			unlockedLabel.Text 		= retrievedText;
			textStrings.TryGetValue(3620, out retrievedText);
			storeLabel.Text 		= retrievedText;
		}
		else{
			textStrings.TryGetValue(3612, out retrievedText);
			unlockedLabel.Text 		= retrievedText;
			// A random reward in category 4 uses one follow-up label text; every other category
			// uses the other.
			if(randReward.rewardCategory == 4){
				textStrings.TryGetValue(871, out retrievedText);
				storeLabel.Text = retrievedText;
			}
			else{
				textStrings.TryGetValue(870, out retrievedText);
				storeLabel.Text = retrievedText;
			}
		}
		unlockedLabel.IsVisible 	= false;
		rewardNameLabel.IsVisible 	= false;
		rewardNameBanner.IsVisible 	= false;
		rewardNameLabel.Text 		= string.Empty;
		storeLabel.IsVisible 		= false;
		switch(currentQuestIndex){
		case 0:
            buttonOut1.Play();
            checkBox1.IsVisible = true;
            checkBoxAnim1.Play();
			break;
		case 1:
			buttonOut2.Play();
			checkBox2.IsVisible = true;
			checkBoxAnim2.Play();
			break;
		case 2:
			buttonOut3.Play();
			checkBox3.IsVisible = true;
			checkBoxAnim3.Play();
			break;
		}
		// The extra frame after the wait gives the check-box animation a frame before the plank
		// animation starts.
		yield return StartCoroutine(WaitForFrames4(animTimeToWait));
		yield return null;
		yield return StartCoroutine(AnimateSprite(anim, rewardSprite, rewardSpriteIn));
		unlockedLabel.IsVisible 	= true;
		unlockedLabelIn.Play();
		if(!isRandom){
			textStrings.TryGetValue(availableQuests[currentQuestIndex].rewardKey, out retrievedText);
		}else{
			textStrings.TryGetValue(randReward.rewardKey, out retrievedText);

		}
		rewardNameStr = retrievedText;
		rewardNameLabel.IsVisible 	= true;
		rewardNameBanner.IsVisible	= true;
		bannerIn.Play();
		yield return StartCoroutine(Typewriter(rewardNameLabel, rewardNameStr));
		storeLabel.IsVisible 		= true;
		storeLabelIn.Play();
		yield return StartCoroutine(WaitForFrames4(animFramesToWait));
		startFloatOuts[currentQuestIndex].Play();
		yield return StartCoroutine(WaitForFrames4(animFramesToWait));
		// Clearing the slot text lets the next presentation fill it with the new quest.
		questStrings[currentQuestIndex] = string.Empty;

		if(!isRandom){
			// Standard quests join the completed list once, and "LastQuest" keeps the highest
			// completed quest ID.
			if(!allCompletedQuests.Contains(availableQuests[currentQuestIndex].questID)){
				allCompletedQuests.Add(availableQuests[currentQuestIndex].questID);
			}
			if(availableQuests[currentQuestIndex].questID > GameStorage.GetValue("LastQuest", 0)){
				GameStorage.SetValue("LastQuest", availableQuests[currentQuestIndex].questID);
			}
		}
		else{
			GameStorage.SetValue("CompletedRandQuest", 1);
			rqd.SaveQuestCompletions();
			rqd.questCompletions[6] = rqd.questCompletions[7] + 1;
			// Category 4 credits coins to SPrefs and logs the earning to Firebase; category 5 adds
			// an inventory item by reward index.
			if(randReward.rewardCategory == 4){
				SPrefs.SetInt("dk_coins", SPrefs.GetInt("dk_coins") + randReward.coinAmount);
				store.events.CurrencyChangedNoUpdate();
				FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventEarnVirtualCurrency
				                           , new Parameter(FirebaseAnalytics.ParameterVirtualCurrencyName, "coins")
				                           , new Parameter(FirebaseAnalytics.ParameterValue, randReward.coinAmount));
			}
			else if(randReward.rewardCategory == 5){
				GameObject.FindGameObjectWithTag("Inventory").GetComponent<InventoryManager>().AddQuestItem(randReward.index);
			}
		}
		// Completions feed the random-quest threshold in LoadAvailableQuests.
		questsCompleted++;
		GameStorage.SetValue("QuestsCompleted", questsCompleted);
		// The slot flags must be cleared before reloading, so the finished slot is refilled
		// instead of restored.
		ClearCompletedQuest(currentQuestIndex);
		LoadAvailableQuests();
		StartCoroutine(InSequence());
		exitButton.IsInteractive 	= true;
	}
	
	private IEnumerator AnimateSprite(dfSprite anim, dfSprite reward, dfTweenFloat rewardInTween)
	{
		// Shakes the plank with a wood hit and small plank effects, then steps through frames
		// unlock1–unlock8. Each frame is jolted a small distance on y; the reward and its tween
		// appear at unlock5, the break sound and big effect come at unlock6, and unlock7 drops the
		// plank 25 units down over 1 s.
		shakeTween = anim.transform.DOShakePosition(tweenTime, strength, vibrato, randomness, false).SetAutoKill(false).SetRecyclable(true);
		anim.transform.DORestart();
		shakeTween.Play();
		
		MasterAudio.PlaySoundAndForget(woodHit);
		PoolBoss.Spawn(plankFXsmall, anim.transform.position, Quaternion.identity, manager.transform);
		// Lets the first shake run for animTimeToWait frames, pauses it for one frame, then
		// replays it for a second hit.
		yield return StartCoroutine(WaitForFrames4(animTimeToWait));
		shakeTween.Pause();
		yield return StartCoroutine(WaitForFrames4(1));
		anim.transform.DORestart();
		shakeTween.Play();
		PoolBoss.Spawn(plankFXsmall, anim.transform.position, Quaternion.identity, manager.transform);
		MasterAudio.PlaySoundAndForget(woodHit);
		yield return StartCoroutine(WaitForFrames4(animFramesToWait));
		var pos = anim.transform.position;

		anim.SpriteName = unlock1;
		yield return StartCoroutine(WaitForFrames4(animFramesToWait));
		
		anim.transform.position = new Vector3(pos.x ,pos.y - 0.01f, pos.z);
		anim.SpriteName = unlock2;
		yield return StartCoroutine(WaitForFrames4(animFramesToWait));
		
		anim.transform.position = new Vector3(pos.x ,pos.y + 0.01f, pos.z);
		anim.SpriteName = unlock3;
		yield return StartCoroutine(WaitForFrames4(animFramesToWait));

		anim.transform.position = new Vector3(pos.x ,pos.y + 0.02f, pos.z);
		anim.SpriteName = unlock4;
		yield return StartCoroutine(WaitForFrames4(animFramesToWait));

		anim.transform.position = new Vector3(pos.x ,pos.y - 0.01f, pos.z);
		anim.SpriteName = unlock5;
		reward.IsVisible = true;
		rewardInTween.Play();
		yield return StartCoroutine(WaitForFrames4(animFramesToWait));
		
		MasterAudio.PlaySoundAndForget(woodDestroy);
		PoolBoss.Spawn(plankFXbig, anim.transform.position, Quaternion.identity, manager.transform);
		anim.transform.DORestart();
		shakeTween.Play();
		animOut.Play();
		// The position returns to the saved point before the drop, so the jolts do not add up.
		anim.transform.position = pos;
		anim.SpriteName = unlock6;
		yield return StartCoroutine(WaitForFrames4(animFramesToWait));

		anim.SpriteName = unlock7;
		anim.transform.DORestart();
		anim.transform.DOLocalMoveY(-25f, 1f, false);
		yield return StartCoroutine(WaitForFrames4(animFramesToWait));
		anim.SpriteName = unlock8;
		yield return StartCoroutine(WaitForFrames4(animFramesToWait));
	}
	private IEnumerator WaitForFrames(int frameCount)
	{
		// Yields once per frame for frameCount frames; a count of zero or less returns at once.
		while (frameCount > 0)
		{
			frameCount--;
			yield return null;
		}
	}
	
	private IEnumerator WaitForFrames4(int frameCount)
	{
		// Same frame wait as WaitForFrames.
		while (frameCount > 0)
		{
			frameCount--;
			yield return null;
		}
	}
	
	#endregion

	public void LoadModeUnlockLabels(bool advanced)
	{
		// Fills the mode unlock window (header, success text, reward icon and price) for Advanced
		// or Endless. The price comes from skipPrices at the level of the quest sharing that
		// reward's index.
		if(advanced){
			advHeaderLabel.Text = headerAdvancedLocked;
			advUnlockLabel.Text = advUnlockSuccess;
			advRewardSprite.SpriteName = advancedRewardIconStr;
			int index = Array.IndexOf(rewardStorageKeys, "AdvancedUnlock");
			unlockModePrice.Text = skipPrices[questArray[index].questLevel].ToString();
		}
		else{
			advHeaderLabel.Text = headerEndlessLocked;
			advUnlockLabel.Text = endBottomUnlocked;
			advRewardSprite.SpriteName = endlessRewardIconStr;
			int index = Array.IndexOf(rewardStorageKeys, "EndlessUnlock");
			unlockModePrice.Text = skipPrices[questArray[index].questLevel].ToString();
		}
		// The lock position is saved each time the window is prepared, so ResetUnlockWindow
		// restores it.
		originalLockPos = visibleNonAnim.Position;
	}
	
	public void ResetUnlockWindow(){
		// Puts the static lock back and hides the reward. The animated copy takes the static
		// sprite's frame so the next break starts from the same look.
		visibleNonAnim.Position = originalLockPos;
		visibleNonAnim.IsVisible = true;
		visibleNonAnim.transform.DORestart();
		hiddenAnim.IsVisible = false;
		hiddenAnim.transform.DORestart();
		advRewardSprite.IsVisible = false;
		advUnlockLabel.IsVisible = false;
		advRootSprite.IsVisible = true;
		advRootSprite.Opacity = 1;
		hiddenAnim.SpriteName = visibleNonAnim.SpriteName;
	}

	#region Quest Results
	private bool pauseQuestsBase;

	public void BringInResults()
	{
		// Example: completedQuestSession {4, -1, 7} gives completedQuestCount 2.
		completedQuestCount = 0;
		uicop.DisablePointers();
		score.CalculateFinal();
		for(int i = 0; i < completedQuestSession.Length; i++)
		{
			if(completedQuestSession[i] != -1){
				completedQuestCount++;
			}
		}
		// The completed list is saved before the reveal adds this run's standard quests to it.
		StoreCompletedQuests();
		textStrings.TryGetValue(1027, out retrievedText);
		resultsHeaderLabel.Text = retrievedText;
		resultsWhereToFindLabel.IsVisible = false;
		resultsNameLabel.IsVisible = false;
		for(int i = 0; i < resultsCheckSprites.Length; i++)
		{
			resultsCheckSprites[i].IsVisible = false;
			resultsRewardIcons[i].IsVisible = false;
		}
		foreach(dfLabel pl in resultsQuestLabels)
		{
			pl.Text = string.Empty;
		}
		// Clears the previous run's ticks, icons and labels before the panel slides in.
		unlockStateActive = true;
		resultsRootSprite.IsVisible = true;
		resultsIn.Play();
		MasterAudio.PlaySoundAndForget(sounds.startUnlockIn);
		StartCoroutine(InSequenceResults());
	}
	
	private IEnumerator InSequenceResults(){
		CheckForTimeUnlocks();
		questTypesResults[0].IsVisible = false;
		questTypesResults[1].IsVisible = false;
		questTypesResults[2].IsVisible = false;
		// Slot 0 is shown without a null check; slots 1 and 2 appear only if filled.
		questTypesResults[0].IsVisible = true;
		questResult1In.Play();
		MasterAudio.PlaySoundAndForget(sounds.questIn);
		if(availableQuests[1] != null){
			yield return new WaitForSeconds(sequenceWait2);
			questTypesResults[1].IsVisible = true;
			questResult2In.Play();
			MasterAudio.PlaySoundAndForget(sounds.questIn);
		}
		if(availableQuests[2] != null){
			yield return new WaitForSeconds(sequenceWait2);
			questTypesResults[2].IsVisible = true;
			questResult3In.Play();
			MasterAudio.PlaySoundAndForget(sounds.questIn);
		}
		//begin reveal routine
		StartCoroutine(RevealCompletedQuests());
	}


	
	private IEnumerator RevealCompletedQuests()
	{
		// With nothing completed the reveal waits a third of revealWait, e.g. 3 s becomes 1 s,
		// before closing.
		if(completedQuestCount == 0){
			yield return new WaitForSeconds(revealWait / 3);
		}
		else{
			yield return new WaitForSeconds(revealWait);
		}
			for(int j = 0; j < completedQuestSession.Length; j++) 
			{	
				//skip quest -1, meaning quest doesn't exist
				if(completedQuestSession[j] != -1)
				{
					bool isRandom = false;
					bool unlockRandomReward = false;
					// A quest ID at or above rqd.lowestID, or ID 18 while premium is owned, counts
					// as random and draws a random reward.
					if(completedQuestSession[j] >= rqd.lowestID || (completedQuestSession[j] == 18 && DKUnityIAP.hasPremium)){
						isRandom = true;
						randReward = rqd.PickReward();
					}
					//otherwise, if the reward is already owned...
					else if(localUnlocks[availableQuests[j].questID])
					{
						DLog.Log("The item in slot " + j + " is unlocked", Color.yellow);
						unlockRandomReward = true;
						randReward = rqd.PickReward();
					}
					else{
						unlockRandomReward = false;
					}
					DLog.Log("Rand reward assignment: " + isRandom + " unlockRandom: " + unlockRandomReward);
					if(!isRandom)
					{
						allCompletedQuests.Add(completedQuestSession[j]);
					}
					//shows result check
					resultsCheckSprites[j].IsVisible = true;
					resultCheckAnims[j].Play();
					// Each completed slot gets a tick animation, a shake of its type icon and the
					// success sound.
					questTypesResults[j].transform.DOShakePosition(punchTime, punchDir, punchVibrato, punchElastic);
					MasterAudio.PlaySoundAndForget(questSuccess);
					yield return new WaitForSeconds(questRevealWaitTime);
					if(!isRandom && !unlockRandomReward){
						resultsRewardIcons[j].SpriteName = rewardSpriteStrings[completedQuestSession[j]];
					}else{
						resultsRewardIcons[j].SpriteName = randReward.rewardIcon;
					}
					
					// The plank-break animation runs on this slot's lock panel, and the reward
					// icon's own dfTweenFloat is the reveal tween.
					yield return StartCoroutine(AnimateSprite(resultsLockPanels[j], resultsRewardIcons[j], resultsRewardIcons[j].GetComponent<dfTweenFloat>()));
					// The name banner unrolls once per reveal, growing to 450 × 70 over 0.5 s.
					if(!rewardNameBackScroll.IsVisible){
						rewardNameBackScroll.IsVisible = true;
						rewardBackIn.Play();
						DOTween.To(()=> rewardNameBackScroll.Size, x=> rewardNameBackScroll.Size = x, new Vector2(450, 70), 0.5f);
						MasterAudio.PlaySoundAndForget(unfurl);
						yield return new WaitForSeconds(0.5f);
					}
					resultsNameLabel.Text = string.Empty;
					resultsNameLabel.IsVisible = true;
					if(!isRandom && !unlockRandomReward){
						textStrings.TryGetValue(rewardNameKeys[completedQuestSession[j]], out retrievedText);
					}
					else{
						textStrings.TryGetValue(randReward.rewardKey, out retrievedText);
					}
					string typeStr = retrievedText;
					// An own reward gets a suffix string appended; a random or substitute reward
					// gets "!".
					if(!isRandom && !unlockRandomReward){
						textStrings.TryGetValue(3611, out retrievedText);
						typeStr = typeStr + " " + retrievedText;
					}
					else{
						typeStr += "!";
					}
					yield return StartCoroutine(Typewriter(resultsNameLabel, typeStr));
					//post award

					if(!isRandom && !unlockRandomReward){
						// The follow-up text depends on rewardStrType. For any other value
						// retrievedText still holds the reward name fetched above, and that is
						// what the label shows.
						if(questArray[completedQuestSession[j]].rewardStrType == 0){
							textStrings.TryGetValue(3620, out retrievedText);
						}
						else if(questArray[completedQuestSession[j]].rewardStrType == 1){
							textStrings.TryGetValue(3625, out retrievedText);
						}
					}
					else{
						if(randReward.rewardStrType == 2){
							textStrings.TryGetValue(3626, out retrievedText);
						}
						else if(randReward.rewardStrType == 3){
							textStrings.TryGetValue(3627, out retrievedText);
						}
					}
					if(isRandom || unlockRandomReward){
						DLog.Log("Rand reward category: " + randReward.rewardCategory);
						if(randReward.rewardCategory == 4){
							SPrefs.SetInt("dk_coins", SPrefs.GetInt("dk_coins") + randReward.coinAmount);
							store.events.CurrencyChangedNoUpdate();
							FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventEarnVirtualCurrency
							                           , new Parameter(FirebaseAnalytics.ParameterVirtualCurrencyName, "coins")
							                           , new Parameter(FirebaseAnalytics.ParameterValue, randReward.coinAmount));
						}
						else if(randReward.rewardCategory == 5){
							// Item rewards go to one of two stored slots. Slot 1 is used when it
							// is empty, slot 2 when slot 1 is taken and slot 2 is empty, and slot
							// 1 is overwritten when both are taken.
							if(GameStorage.GetValue("RandRewardAvailable1", 0) > 0){
								if(GameStorage.GetValue("RandRewardAvailable2", 0) > 0){
									GameStorage.SetValue("RandRewardAvailable1", randReward.index);
									DLog.Log("Writing index: " + randReward.index + " to award to slot 1");
								}
								else{
									GameStorage.SetValue("RandRewardAvailable2", randReward.index);
									DLog.Log("Writing award to slot 2");
								}
							}
							else{
								GameStorage.SetValue("RandRewardAvailable1", randReward.index);
								DLog.Log("Writing award to slot 1");
							}
						}
					}
					resultsWhereToFindLabel.Text = retrievedText;
					MasterAudio.PlaySoundAndForget(questComplete);
					if(!resultsWhereToFindLabel.IsVisible){
						resultsWhereToFindLabel.IsVisible = true;
						whereToFindIn.Play();
					}
					yield return new WaitForSeconds(questIntervalTime);
				}
			}
		// After the last reveal the panel waits 2 s and slides out. PlayerHealth is flagged once
		// the out tween plus 0.25 s has passed.
		yield return new WaitForSeconds(2f);
		resultsOut.Play();
		MasterAudio.PlaySoundAndForget(sounds.startUnlockOut);
		yield return new WaitForSeconds(resultsOut.Length + 0.25f);
		ph.questResultsOver = true;
	}
	
	public int GetQuestIndex(string storageKey)
	{
		// Returns -1 when the key is not in rewardStorageKeys.
		int index = Array.IndexOf(rewardStorageKeys, storageKey);
		return index;
	}
	
	#region Save Settings
	public static bool SetIntArray(string key, params int[] intArray)
	{
		// Joins values with "|", e.g. {3, 7, 12} becomes "3|7|12". An empty array writes nothing
		// and returns false, as does a storage exception.
		if (intArray.Length == 0) 
		{
			return false;
		}
		StringBuilder sb = new StringBuilder ();
		for (int i = 0; i < intArray.Length-1; i++) 
		{
			sb.Append(intArray[i]).Append("|");
		}
		sb.Append(intArray[intArray.Length-1]);
		
		try 
		{
			GameStorage.SetValue(key, sb.ToString());
		}
		catch(Exception)
		{
			return false;
		}
		
		return true;
	}
	
	public static int[] GetIntArray(string key)
	{
		// Reverses SetIntArray; a missing or empty value gives an empty array. Convert.ToInt32
		// throws on a non-numeric piece.
		if (GameStorage.GetValue(key, string.Empty) != string.Empty)
		{
			string[] splitArray = GameStorage.GetValue(key, string.Empty).Split(char.Parse("|"));
			int[] returnArray = new int[splitArray.Length];
			for(int i = 0; i < splitArray.Length; i++)
			{
				returnArray[i] = Convert.ToInt32(splitArray[i]);
			}
			return returnArray;
		}
		return new int[0];
	}
	#endregion
	
	void OnApplicationQuit()
	{
		// Saves the completed list and the random-quest completions on quit.
		StoreCompletedQuests();
		rqd.SaveQuestCompletions();
	}
	
	public void StoreCompletedQuests(){
		int[] allArray = new int[allCompletedQuests.Count];
		// Writes only when the "CompletedQuest" flag is 1. An empty list makes SetIntArray write
		// nothing, leaving the previous stored value.
		if(GameStorage.GetValue("CompletedQuest", 0) == 1){
			allArray = allCompletedQuests.ToArray();
			SetIntArray("CompletedQuests", allArray);
		}
	}
	
	#endregion
	
	public void ResultsInComplete()
	{
		// A run with no completions gets a shake and the fail sound one second after the panel
		// lands.
		if(completedQuestCount == 0){
			StartCoroutine(ShakeResults());
		}
	}
	
	IEnumerator ShakeResults(){
		yield return new WaitForSeconds(1f);
		resultsRootSprite.transform.DOShakePosition(resPunchTime, resPunchDir, resPunchVibrato, resPunchElastic);
		MasterAudio.PlaySoundAndForget(questFail);
	}

	public void ShowQuestsOnPause()
	{
		CheckForTimeUnlocks();
		// Controls and header start transparent, and QuestIn fades them in. It is started by name
		// so PauseQuestsOut can stop it.
		for(int i = 0; i < questStartControls.Length; i++){
			questStartControls[i].Opacity = 0f;
		}
		questHeaderLabel.Opacity = 0f;
		if(!questInRunning){
			StartCoroutine("QuestIn");
		}
	}

	IEnumerator QuestIn(){
		// With no ad cached, a fetch starts and 0.25 s passes before the ad buttons are prepared.
		if(!Heyzap.HZIncentivizedAd.IsAvailable()) {
			Heyzap.HZIncentivizedAd.Fetch();
			yield return new WaitForSeconds(0.25f);
		}
		CheckButtonsForAds();
		questInRunning = true;
		float endingTime = Time.realtimeSinceStartup + 0.3f;
		while(Time.realtimeSinceStartup < endingTime){
			yield return null;
		}
		Vector2 backgroundSize = questStartBackground.Size;
		questStartBackground.IsVisible = true;
		bool questComplete = false;
		// Slots whose quest was completed this run show a check box with the type icon, and their
		// button is hidden and disabled.
		for(int i = 0; i < availableQuests.Length; i++){
			for(int j = 0; j < completedQuestSession.Length; j++){
				if(availableQuests[i] != null && completedQuestSession[j] == availableQuests[i].questID){
					questComplete = true;
					switch(availableQuests[i].type){
					case questType.item:
						questTypes[i].SpriteName = questTypeItem;
						break;
					case questType.kill:
						questTypes[i].SpriteName = questTypeKill;
						break;
					case questType.level:
						questTypes[i].SpriteName = questTypeGoal;
						break;
					case questType.score:
						questTypes[i].SpriteName = questTypeScore;
						break;
					}
					switch(i){
					case 0:
						checkBox1.IsVisible 		= true;
						button1.IsVisible 		= false;
						button1.IsInteractive = false;
						break;
					case 1:
						checkBox2.IsVisible 		= true;
						button2.IsVisible 		= false;
						button2.IsInteractive = false;
						break;
					case 2:
						checkBox3.IsVisible 		= true;
						button3.IsVisible 		= false;
						button3.IsInteractive = false;
						break;
					}
				}
			}
		}
		// The background is parked at y -200 before its tweens play.
		questStartBackground.Position = new Vector3(questStartBackground.Position.x, -200f, questStartBackground.Position.z);
		questStartBackground.IsVisible = true;
		for(int i = 0; i < questBackgroundTweens.Length; i++){
			questBackgroundTweens[i].Play();
		}
		// The header fade carries the id "QuestInPause" so PauseQuestsOut can complete it if
		// interrupted.
		DOTween.To(()=> questHeaderLabel.Opacity, x=> questHeaderLabel.Opacity = x, 1f, 0.3f).SetId("QuestInPause");
		endingTime = Time.realtimeSinceStartup + 0.5f;
		while(Time.realtimeSinceStartup < endingTime){
			yield return null;
		}
		questInRunning = false;
	}
	
	public void PauseQuestsTapIn(){
		if(AppOptions.controls == (int)Controls.Joystick){
			pauseQuestsBase = true;
			MenuState.UpdateMenuState(ActiveMenu.PauseQuests, pb.questsBtn);
		}
		joystickPlayBtn.IsInteractive = false;
		joystickPlayBtn.IsVisible = false;
		skipButton1.IsInteractive = true;
		skipButton2.IsInteractive = true;
		// Quest UI draws two layers above the pause panel, and a pooled dimming cover sits one
		// layer below the background's parent.
		questRootSprite.ZOrder = GameObject.Find("PauseMenuPanel").GetComponent<dfPanel>().ZOrder + 2;
		Transform coverSpawn = PoolBoss.Spawn(coverPool, startIn.EndValue, Quaternion.identity, manager.transform);
		coverSprite = coverSpawn.GetComponent<dfSprite>();
		coverSprite.Opacity = 0f;
		coverSprite.ZOrder = questStartBackground.Parent.ZOrder - 1;
		// Type icons take z 0–2 and skip catchers z 3–6, so skipButton1 is topmost.
		questTypes[0].ZOrder = 0;
		questTypes[1].ZOrder = 1;
		questTypes[2].ZOrder = 2;
		questTypes[0].IsVisible = true;
		questTypes[1].IsVisible = true;
		questTypes[2].IsVisible = true;
		skipButton4.ZOrder = 3;
		skipButton3.ZOrder = 4;
		skipButton2.ZOrder = 5;
		skipButton1.ZOrder = 6;
		skipButton3.IsInteractive = true;
		skipButton4.IsInteractive = true;
		questStartBackground.IsVisible = true;
		coverSprite.IsVisible = true;
		questsExitButton.IsVisible = true;
		questsExitActualBtn.IsInteractive = true;
		questsExitButton.ZOrder = 99;
		
		DOTween.To(()=> coverSprite.Opacity, x=> coverSprite.Opacity = x, 0.75f, 0.5f);
		DOTween.To(()=> questsExitButton.Opacity, x=> questsExitButton.Opacity = x, 1f, 0.5f);
		tapIn.IsInteractive = false;

		// The background slides to the start panel's resting point over 0.5 s; TapInInteractive
		// then enables tap-out.
		DOTween.To(()=> questStartBackground.Position, x=> questStartBackground.Position = x, startIn.EndValue, 0.5f).OnComplete(TapInInteractive);
		for(int i = 0; i < questBackgroundTweens.Length; i++){
			// Copying i into controlIndex gives each lambda its own value; a for-loop variable is
			// shared across iterations, so every lambda would otherwise see the final i.
			int controlIndex = i;
			questBackgroundTweens[i].Play();
			DOTween.To(()=> questStartControls[controlIndex].Opacity, x=> questStartControls[controlIndex].Opacity = x, 1f, 1f);
		}
	}
	
	private void TapInInteractive(){
		questsExitActualBtn.Invalidate();
		DLog.Log("TapInInteractive", Color.green);
		tapOut.IsInteractive = true;
		tapOut.Invalidate();
		store.events.ReadyButtons(MenuState.mState);
	}

	public void PauseQuestsTapOut(){
		// Reverses PauseQuestsTapIn: fades the exit button and cover, despawns the cover when its
		// fade ends, and slides the background back to y -200.
		questsExitActualBtn.IsInteractive = false;
		DOTween.To(()=> questsExitButton.Opacity, x=> questsExitButton.Opacity = x, 0f, 0.5f);
		DOTween.To(()=> coverSprite.Opacity, x=> coverSprite.Opacity = x, 0f, 0.5f).OnComplete(DespawnCover);
		tapOut.IsInteractive = false;
		DOTween.To(()=> questStartBackground.Position, x=> questStartBackground.Position = x, new Vector3(questStartBackground.Position.x, -200f, questStartBackground.Position.z),
		           0.5f).OnComplete(TapOutInteractive);
	}
	
	private void TapOutInteractive(){
		DLog.Log("TapOutInteractive");
		tapIn.IsInteractive = true;
		tapIn.Invalidate();
		
		if(AppOptions.controls == (int)Controls.Joystick){
			DLog.Log("PauseQuestsBase: " + pauseQuestsBase);
			// When the quest list was opened from the joystick pause menu, closing it returns the
			// menu state to Pause.
			if(pauseQuestsBase){
				MenuState.UpdateMenuState(ActiveMenu.Pause);
			}
			store.events.ReadyButtons(MenuState.mState);
		}
	}

	private void DespawnCover(){
		questsExitButton.IsVisible = false;
		// Removes every spawned instance of the cover prefab, not just the latest one.
		PoolBoss.DespawnAllOfPrefab(coverPool);
	}
	
	public void PauseQuestsOut(){
		// Stops QuestIn mid-run and completes the header fade, so its opacity is not left partway.
		if(questInRunning){
			StopCoroutine("QuestIn");
			DG.Tweening.DOTween.Complete("QuestInPause");
			questInRunning = false;
		}
		questStartBackground.IsVisible = false;
	}

	public void InitialQuestMoveOutDone(){
		questStartBackground.IsVisible = false;
	}

	public void QuestResultsMoveOutDone(){
		resultsRootSprite.IsVisible = false;
	}
}
