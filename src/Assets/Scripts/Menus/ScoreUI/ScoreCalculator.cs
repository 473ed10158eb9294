/*
 * Keeps a running score and per-category tallies for a run. It subscribes to game events in
 * OnEnable and adds per-event point values into the static scoreHolder, which Update copies to the
 * on-screen label whenever scoreChanged is set. At the end of a run, CalcScores calls
 * CalculateFinal and then LoadLabels to build the eight-entry scoreAmounts array and the localized
 * labels. It then starts the campaign ScoreSequence or the EndlessScoreSequence coroutine by name;
 * these reveal rows one at a time, total them, award a new record and finish in CheckRating. A
 * touch during the reveal stops the named coroutine and runs a Fast variant, which uses movedLabel
 * to finish only the rows not yet revealed. The end buttons lead to FadeAndRestart or
 * FadeAndBackToMenu; both call events.ResetGame, and HandleReset, subscribed to the reset event,
 * restores layout and re-runs Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;
using System;
using DG.Tweening;

public class ScoreCalculator : MonoBehaviour
{
	/// <summary>
	/// Stops LoadingCoroutine from starting twice for one return to the menu; cleared in
	/// CalculateFinal and at the end of FadeAndBackToMenu.
	/// </summary>
	private bool dropPlayed;

	/// <summary>
	/// Local position of the intro character captured in Start and restored before every intro drop
	/// in LoadingCoroutine.
	/// </summary>
	private Vector3 dropCharOrigPos;

	/// <summary>
	/// Starts transparent and inactive (Awake), is activated by FadeAndBackToMenu, serves as the
	/// target position of the intro character tween and is deactivated again by FinalActiveOutDone.
	/// </summary>
	public dfSprite finalActiveCover;
	public dfTweenFloat finalActiveCoverIn, finalActiveCoverOut;
	public ActiveUIControl auic;
	public pauseButton pb;

	/// <summary>
	/// Static running score shared by every instance; event handlers add to it, Start sets it back
	/// to 0, and Update mirrors it to scoreLabel only on frames after scoreChanged was set.
	/// </summary>
	public static int scoreHolder = 0;
	/// <summary>
	/// Seconds LoadingCoroutine waits before dropping the intro character in.
	/// </summary>
	public float loadWait = 1.0f;
	public float scoreRevealTime = 0.25f;
	/// <summary>
	/// secondMoveUp is the height added to scoreBackground for every revealed row, in both the
	/// animated and the instant reveal paths.
	/// </summary>
	public int firstMoveUp = 5, secondMoveUp = 15;
	/// <summary>
	/// Distance each score holder slides down when revealed; paired with secondMoveUp so the
	/// background grows as the row drops into it.
	/// </summary>
	public int textDropAmount = 45;
	/// <summary>
	/// Pause after each campaign row, and the delay the Fast variants wait when the scroll was
	/// already in so in-flight tweens can settle.
	/// </summary>
	public float scoreInterval = 0.5f;
	/// <summary>
	/// Duration of each row's grow and drop tweens and of the share panel tweens; the campaign
	/// reveal waits this plus 0.2 s before adding the row's value.
	/// </summary>
	public float scoreInternalInterval = 0.3f;
	/// <summary>
	/// Endless reveal: wait between starting a row's drop and starting its count-up.
	/// </summary>
	public float scoreDropInterval = 0.1f;
	/// <summary>
	/// Endless reveal: pause used for a row whose value is zero instead of counting.
	/// </summary>
	public float scoreZeroTime = 0.3f;
	/// <summary>
	/// Vertical amplitude of the total label shake; ShakeComplete puts the label back at scorePos
	/// afterwards.
	/// </summary>
	public float scoreShakeAmount = 0.25f;
	/// <summary>
	/// The share panel moves down by this amount while scoreBackground moves up by shareMoveUp /
	/// 1.5, so with 54 the background rises 36.
	/// </summary>
	public int shareMoveUp = 54;
	/// <summary>
	/// Slide-in offset for the end buttons: SetupButtons starts the back button at its position
	/// plus offset and the forward button at its position minus offset, so they enter from opposite
	/// sides.
	/// </summary>
	public Vector3 offset;
	/// <summary>
	/// Seconds between the last row and the record check, then the duration of the award tween, its
	/// text tween and the pause before the final sound.
	/// </summary>
	public float timeBeforeAward = 1.0f;
	public float timeForAward = 1.0f, timeForAwardText = 1.0f, timeAfterAward = 1.0f;
	public int constantRotSpeed = 100, constantRotSpeed2 = 360;
	public float spinTimer = 1.0f;

	[Tooltip("Endless Score")]
	/// <summary>
	/// Endless Score Variables
	/// </summary>
	public dfSprite endlessScoreRoot;
	public dfTweenFloat restartLogoOut, restartBgOut;

	public dfFontBase metal, paper;

	public dfSprite backgroundSpinner, fullScreenCover, scoreBackground, sharePanel, newRecordAward;
	public dfTweenVector3 scoreBackgroundIn, scrollMoveUp, shareDown;
	public dfTweenVector2 scoreSize;
	public dfTweenFloat coverIn, coverOut, scoreIn, introTextIn, introTextOut, finalTextLabelIn, finalScoreNumIn, totalTextIn, newRecordIn, levelIn;
	public dfLabel newRecordLabel, levelLabel;
	public dfTweenVector3 fwdBtnIn, backBtnIn;
	public dfButton fwdBtn, backBtn, genfwdBtn, genbackBtn;
	public dfSprite finalCover, inputBlocker;
	public dfLabel endlessLevel, endlessMonsters;
	public dfTweenFloat finalCoverIn, finalCoverOut;
	/// <summary>
	/// Button positions captured by SetupButtons and used as the end values of the slide-in tweens.
	/// </summary>
	private Vector3 backButtonOrigPos, contButtonOrigPos;
	public float scoreAddTime;
	public FullScreenFaderUI cover;
	public Camera uiCamera;
	public UIIndicatorCop uicop;
	public GameplayManager gm;
	public dfGUIManager manager;
	public AppOptions options;
	public LogoRotateTweens lrt;
	public int[] scoreTextKeys;
	/// <summary>
	/// Eight values revealed row by row. Campaign order: monsters, trophies, objects, traps, items,
	/// hearts, resurrections, bosses (points). Endless order: slime, dash, shot, charge, garg,
	/// ghost, magic, boss kills (counts). Index i matches the holder and endlessLabels arrays, so
	/// those arrays can hold at most eight entries.
	/// </summary>
	private int [] scoreAmounts;
	public dfLabel[] endScoreLabels;
	public dfTweenFloat[] endScoreTweens;
	public dfSprite[] scoreHolders, endlessHolders;
	/// <summary>
	/// One flag per row, set when the animated reveal starts moving that row, so the Fast variants
	/// skip rows that already dropped; reallocated with eight entries in Start.
	/// </summary>
	private bool[] movedLabel;
	/// <summary>
	/// Endless holder positions captured in Start and restored by HandleReset.
	/// </summary>
	private Vector3[] endlessScorePos;

	public int realFinalScore;

	public AchievementManager am;

	/// <summary>
	/// Local position of the total label saved before any shake so ShakeComplete can restore it
	/// exactly.
	/// </summary>
	private Vector3 scorePos;
	private bool cameraSpinActive;

	public dfLabel scoreLabel;
	/// <summary>
	/// Dirty flag so Update rebuilds the label text only after a change, not every frame.
	/// </summary>
	private bool scoreChanged;

	public SocialSharing social;

	private int touchCount;
	/// <summary>
	/// skippable gates DetectTouch; the campaign reveal allows skipping at once, the endless one
	/// only after its first 0.75 s.
	/// </summary>
	private bool skippable;
	/// <summary>
	/// Becomes true once the scroll-in has been played; the Fast variants use it to decide between
	/// snapping the background into place and waiting for it.
	/// </summary>
	private bool scoreDown;

	/// <summary>
	/// Row index shared by the reveal coroutines and the Fast variants; each reveal loop resets it
	/// to 0 and the Fast variants advance it for every row they move.
	/// </summary>
	private int i;

	public dfSprite mainMenuHolderTEMP;

	public AbilityMenu abilityMenu;

	#region Review
	/// <summary>
	/// hasRated comes from the "AppRated" pref; otherwise ratingAskRate is the number of plays
	/// between prompts and lastRatingAsk the play count at the last prompt.
	/// </summary>
	private bool hasRated;
	private int ratingAskRate;
	private int lastRatingAsk;
	public RatingsPanel ratingPanel;
	#endregion

	#region Score
	/// <summary>
	/// Score Variables
	/// </summary>

	#region finalStatSlots
	public int monsterKillScore;

	/// <summary>
	/// Per-event point values set in the inspector; used both for live scoring and, multiplied by
	/// the counts, in CalculateFinal.
	/// </summary>
	public int breakScore;

	public int trapKillScore;

	public int itemUsedScore;

	public int resScore;

	public int heartGainScore;

	public int bossKillScore;

	public int timeBonusScore;

	public int trophyScore;
	#endregion

	#region SC
	/// <summary>
	/// Per-run tallies, cleared by HandleReset and multiplied by the point values in
	/// CalculateFinal.
	/// </summary>
	internal int monsterKills;
	internal int objectBreaks;
	internal int trapKills;
	internal int itemsUsed;
	internal int heartsGained;
	internal int bossKills;
	internal int resNumber;
	internal int trophiesPicked;
	private float timerForScore;
	#endregion

	#region finalScore

	/// <summary>
	/// Campaign sum of the eight category scores; the reveal coroutines compute their own total
	/// from scoreAmounts.
	/// </summary>
	internal int finalScore;
	internal int monsterFinalScore;
	internal int bossFinalScore;
	internal int objectFinalScore;
	internal int trapsFinalScore;
	internal int itemsFinalScore;
	internal int heartsFinalScore;
	internal int resFinalScore;
	internal int timeFinalScore;
	internal int trophiesFinal;
	#endregion
	#region labels

	public dfLabel monsterKillsLabel, bossKillsLabel, objectBreaksLabel, trapKillsLabel, itemsUsedLabel, heartsGainedLabel, resNumberLabel, trophiesLabel;

	public dfLabel monsterKillsQuant, bossKillsQuant, objectsQuant, trapsQuant, itemsQuant, heartsQuant, resQuant, trophiesQuant;

	public dfLabel monsterFinalLabel, bossFinalLabel, objectsFinalLabel, trapsFinalLabel, itemsFinalLabel, heartsFinalLabel, resFinalLabel, trophiesFinalLabel, comboFinalLabel;

	public dfLabel pointsLabel, textTotalLabel, finalScoreLabel, finalScoreTextLabel;

	public dfLabel shareLabel;

	public dfButton buttonShare, buttonTryAgain,buttonReturn;

	public dfTweenVector3 introTween;

	public dfTweenFloat fadeOutUITween;

	public dfSpriteAnimation scrollAnim;
	#endregion
	#region Combo
	/// <summary>
	/// Seconds a combo stays open after each scoring hit; comboTimer counts it down in ComboTimer
	/// and every hit during the combo refills it.
	/// </summary>
	public float comboTime;
		/// <summary>
		/// Remaining combo time, refilled to comboTime by each combo hit.
		/// </summary>
		private float comboTimer;
		/// <summary>
		/// True while ComboTimer runs; the kill handlers check it to choose between a base award
		/// and a bonus award.
		/// </summary>
		public bool comboEngaged;
		/// <summary>
		/// Hits scored during the current combo. The bonus for a hit is floor(base * kill * 0.1),
		/// and ComboTimer clears it when the combo ends.
		/// </summary>
		private int kill;
	public dfLabel ptBonusLabel;
	public dfLabel chainLabel, chainLabelRed;

	#endregion
	#endregion

	#region LocalizationScore

	/// <summary>
	/// Localized dialog dictionary keyed by integer ids, fetched by GetStrings; TryGetValue on a
	/// missing key yields null, which then becomes the label text.
	/// </summary>
	private Dictionary<int, string> textStrings;
	private string retrievedText;

	/// <summary>
	/// Inspector timing values kept with the localization fields.
	/// </summary>
	public float menuWait1, menuWait2, menuWait3, scoreAdditionWaitTime;

	public int scoreThreshholdToWait;

	public LevelSelectMenu levelMenu;

	private Vector3 positionForReset;

	/// <summary>
	/// Set by the game-won event; LoadLabels uses it to choose which heading key the final score
	/// title shows.
	/// </summary>
	private bool gameWon;

	public GameEvents events;

	private EnemySpawner spawner;

	private EndlessSpawner endSpawner;

	private UIIndicatorCop uiCop;

	public dfSprite whiteCover;

	public bool testingScore;

	public ScoreSounds sounds;
	#endregion

	public LogoRotateTweens lrtRestart;

	/// <summary>
	/// UI camera size saved before the restart zoom and written back once the screen is covered.
	/// </summary>
	private float originalCamSize;

	/// <summary>
	/// Set when a reveal finds a new record; cleared at the start of FadeAndRestart.
	/// </summary>
	private bool highScore;

	/// <summary>
	/// While true, both fade coroutines wait frame by frame before doing anything.
	/// </summary>
	public bool waitingForRating;

	public float delayTime;

	/// <summary>
	/// Level number copied from EnemySpawner when a campaign run is scored.
	/// </summary>
	private int levelOnDeath;

	[HideInInspector]
	private Vector3 mainPositionOrig;
	[HideInInspector]
	private Vector2 mainSizeOrig;
	private bool initialSet;
	/// <summary>
	/// Campaign holder positions recaptured in each Start; HandleReset moves the holders back
	/// before calling Start, so the recaptured values are the start positions.
	/// </summary>
	private Vector3[] holderPosOrig;
	/// <summary>
	/// Share panel position captured once alongside the background and restored by HandleReset.
	/// </summary>
	private Vector3 sharePosOrig;

	public LevelLabel lvlLabel;

	private PlayerHealth ph;

	public dfLabel[] endlessLabels;
	public Sprite[] endlessScoreSprites;
	private int[] endlessKillTally;

	//ENDLESS just for replay
	[Header("Endless")]
	public dfLabel bossTextLabel;
	public dfLabel slimeText, dashText, shotText, chargeText, gargText, ghostText, magicText;
	/// <summary>
	/// Boss kills per boss type, counted in both modes by HandleBossKill.
	/// </summary>
	internal int bossSlimeNum, bossKnightNum, bossLichNum;
	/// <summary>
	/// Endless kill counts per monster type, filled by HandleMonsterKill and used as the endless
	/// scoreAmounts.
	/// </summary>
	internal int slimeNum, dashNum, shotNum, chargeNum, gargNum, ghostNum, magicNum;
	public dfLabel bossNumLabel;
	public dfLabel slimeNumLabel, dashNumLabel, shotNumLabel, chargeNumLabel, gargNumLabel, ghostNumLabel, magicNumLabel;
	public dfLabel tapToShareLabel;

	/// <summary>
	/// Seconds an endless row's count-up aims to last; the per-frame step is floor(amount / (60 *
	/// scoreIncrementTimer)), assuming about 60 frames a second.
	/// </summary>
	public float scoreIncrementTimer;
	/// <summary>
	/// Time display text copied in CalculateFinal and appended under the level line by the
	/// affirmation methods.
	/// </summary>
	private string statsTimer;
	PlaylistController plc;
	public TextboxEvents tbe;

	public bool forceRate;

	/// <summary>
	/// Play count loaded from and saved to the "TimesPlayed" pref in CalcScores; CheckRating
	/// compares it with the rating schedule.
	/// </summary>
	private int timesPlayed;

	#region JoystickButtons
	public dfButton joystickBtn, joystickBtnEnd;
	#endregion

	/// <summary>
	/// Makes sure the bot ScoreEnd event is sent only once per run; cleared by HandleReset.
	/// </summary>
	private bool botEventSent;

#region Reskin
	public GameObject gameCharIntro;
	public PlayerSpriteSwap reskinScript;
	public DisableRendering gameDr;
	public Animator gameCharAnim;
	/// <summary>
	/// World position of the intro character captured in Start and restored at the end of
	/// FadeAndBackToMenu.
	/// </summary>
	private Vector3 originalIntroPos;
	#endregion

	/// <summary>
	/// Finds shared scene components by tag. If a tag has no object, FindGameObjectWithTag returns
	/// null and the chained GetComponent throws. Both spawner components are read from the same
	/// tagged object.
	/// </summary>
	private void Awake()
	{
		dropPlayed = false;
		lrtRestart = GameObject.FindGameObjectWithTag("Restart").GetComponent<LogoRotateTweens>();
		plc = GameObject.FindGameObjectWithTag("PLC").GetComponent<PlaylistController>();
		lrt = GameObject.FindGameObjectWithTag("MMRoot").GetComponent<LogoRotateTweens>();
		ph = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerHealth>();
		options = GameObject.FindGameObjectWithTag("Options").GetComponent<AppOptions>();
		spawner = GameObject.FindGameObjectWithTag("Spawner").GetComponent<EnemySpawner>();
		endSpawner = GameObject.FindGameObjectWithTag("Spawner").GetComponent<EndlessSpawner>();

		// Keeps the active cover hidden until FadeAndBackToMenu switches it on.
		finalActiveCover.Opacity = 0.0f;
		finalActiveCover.gameObject.SetActive(false);
	}

	/// <summary>
	/// Runs once from Unity and again from HandleReset after every game reset, so each step here
	/// has to be safe to repeat.
	/// </summary>
	private void Start()
	{
		// Rated players are never scheduled. Otherwise a stored rate of 0 means no rate was saved
		// and the default of 4 is used, so with LastRatingAsk at 0 the first prompt comes on the
		// fourth play.
		if (GameStorage.GetValue ("AppRated", false)) {
			hasRated = true;
		} else {
			if (GameStorage.GetValue ("RatingAskRate", 0) == 0) {
				ratingAskRate = 4;
			} else {
				ratingAskRate = GameStorage.GetValue ("RatingAskRate", 0);
			}
			lastRatingAsk = GameStorage.GetValue ("LastRatingAsk", 0);
		}

		// The background and share panel get moved and resized during a reveal, so their originals
		// are taken only on the very first Start.
		if (!initialSet) {
			mainPositionOrig = scoreBackground.Position;
			mainSizeOrig = scoreBackground.Size;
			sharePosOrig = sharePanel.Position;
			initialSet = true;
		}
		holderPosOrig = new Vector3[scoreHolders.Length];
		int holderPosCount = 0;
		foreach (dfSprite holder in scoreHolders) {
			holderPosOrig [holderPosCount] = holder.Position;
			holderPosCount++;
		}
		endlessScorePos = new Vector3[endlessHolders.Length];
		holderPosCount = 0;
		foreach (dfSprite holder in endlessHolders) {
			endlessScorePos[holderPosCount] = holder.Position;
			holderPosCount++;
		}

		dropCharOrigPos = gameCharIntro.transform.localPosition;
		scoreDown = false;
		// Clears the per-row reveal flags so a new reveal animates every row again.
		movedLabel = new bool[8];
		touchCount = 0;
		inputBlocker.gameObject.SetActive(false);
		scoreHolder = 0;
		newRecordAward.IsVisible = false;
		backgroundSpinner.IsVisible = false;
		scoreBackground.IsVisible = false;
		scoreLabel.Text = "0";
		positionForReset = transform.position;

		// Reads the current button positions; after a reset the slide-in tweens have ended at
		// those same positions, so repeating this keeps the same start and end values.
		SetupButtons();
		backBtn.IsVisible = false;
		backBtn.IsInteractive = false;
		fwdBtn.IsVisible = false;
		fwdBtn.IsInteractive = false;

		joystickBtn.IsVisible = false;
		joystickBtn.IsInteractive = false;
		joystickBtnEnd.IsVisible = false;
		joystickBtnEnd.IsInteractive = false;

		originalIntroPos = gameCharIntro.transform.position;

		// Looked up lazily so a value assigned in the inspector is kept.
		if (uiCop == null)
		{
			uiCop = GameObject.FindGameObjectWithTag("Scripts2").GetComponent<UIIndicatorCop>();
		}
	}

	/// <summary>
	/// Every subscription here has a matching removal in OnDisable, so the static events never call
	/// a disabled component.
	/// </summary>
	private void OnEnable()
	{
		GameEvents.objBroken += HandleBrokeObject;
		GameEvents.monsterKilled += HandleMonsterKill;
		GameEvents.trapKilledEvent += HandleTrapKill;
		GameEvents.itemUsedEvent += HandleItemUsed;
		GameEvents.heartGainEvent += HandleHeartGain;
		GameEvents.playerResEvent += HandleResurrection;
		GameEvents.bossKillEvent += HandleBossKill;
		GameEvents.trophyGainedEvent += HandleTrophyGain;
		GameEvents.monsterScore += HandleMonsterScore;
		GameEvents.gameWon += HandleGameWon;
		GameEvents.gameReset += HandleReset;
		GameEvents.changedLanguage += GetStrings;
	}

	private void OnDisable()
	{
		GameEvents.objBroken -= HandleBrokeObject;
		GameEvents.monsterKilled -= HandleMonsterKill;
		GameEvents.trapKilledEvent -= HandleTrapKill;
		GameEvents.itemUsedEvent -= HandleItemUsed;
		GameEvents.heartGainEvent -= HandleHeartGain;
		GameEvents.playerResEvent -= HandleResurrection;
		GameEvents.bossKillEvent -= HandleBossKill;
		GameEvents.trophyGainedEvent -= HandleTrophyGain;
		GameEvents.monsterScore -= HandleMonsterScore;
		GameEvents.gameWon -= HandleGameWon;
		GameEvents.gameReset -= HandleReset;
		GameEvents.changedLanguage -= GetStrings;
	}

	/// <summary>
	/// Undoes the reveal layout (label visibility, background size and position, share panel, total
	/// label font, holder positions), clears the run tallies, then re-runs Start to reset the
	/// remaining UI state and scoreHolder.
	/// </summary>
	private void HandleReset() {
		botEventSent = false;
		newRecordLabel.IsVisible = false;
		levelLabel.IsVisible = false;
		scoreBackground.Size = mainSizeOrig;
		scoreBackground.Position = mainPositionOrig;
		sharePanel.Position = sharePosOrig;
		finalScoreLabel.Font = paper;
		finalScoreLabel.Shadow = false;
		int holderPosCount = 0;
		foreach (dfSprite holder in scoreHolders) {
			holder.IsVisible = false;
			holder.Position = holderPosOrig [holderPosCount];
			holderPosCount++;
		}
		holderPosCount = 0;
		foreach (dfSprite holder in endlessHolders) {
			holder.IsVisible = false;
			holder.Position = endlessScorePos [holderPosCount];
			holderPosCount++;
		}
		// Campaign tallies go back to zero before the next run starts counting.
		objectBreaks = 0;
		monsterKills = 0;
		trapKills = 0;
		itemsUsed = 0;
		trophiesPicked = 0;
		heartsGained = 0;
		resNumber = 0;
		bossKills = 0;

		//endless
		slimeNum = 0;
		dashNum = 0;
		shotNum = 0;
		chargeNum = 0;
		gargNum = 0;
		ghostNum = 0;
		magicNum = 0;
		// Start is called directly so its initialization repeats after every reset.
		Start ();
	}

	private void HandleGameWon() {
		gameWon = true;
	}

	private void Update()
	{
		// Copies the static score to the label only when a handler has flagged a change.
		if(scoreChanged)
		{
			score_s = scoreHolder.ToString();
			scoreLabel.Text = score_s; 
			scoreChanged = false;
		}
	}

	/// <summary>
	/// Adds a random multiple of ten: Range(500, 4000) excludes 4000, so the amount falls between
	/// 5000 and 39990.
	/// </summary>
	public void RandomScore()
	{
		scoreChanged = true;
		int randomScore = UnityEngine.Random.Range(500, 4000) * 10;
		scoreHolder += randomScore;
		events.ScoredChanged (randomScore);
	}

	/// <summary>
	/// Checks the threshold on every call, so once scoreHolder reaches scoreCheevoAmt (1,000,000 by
	/// default) MillionPoints is called on each later change as well.
	/// </summary>
	public void ChangeScore(int amount)
	{
		scoreHolder += amount;
		scoreChanged = true;
		if (scoreHolder >= scoreCheevoAmt) { 
			am.MillionPoints ();
		}
	}

	public int scoreCheevoAmt = 1000000;

	/// <summary>
	/// Breaks are counted only outside the tutorial but score only during campaign gameplay; the id
	/// and position arguments are not used.
	/// </summary>
	private void HandleBrokeObject(int num, Vector3 pos)
	{
		if(!Tutorial.inTutorial){
			objectBreaks++;	
		}
		if (GameplayManager.inGame && !AppOptions.endless)
		{
			scoreHolder += breakScore;
			scoreChanged = true;
			events.ScoredChanged(breakScore);
		}
	}

	/// <summary>
	/// Only counts kills; points for monsters come from HandleMonsterScore. Types 1 to 7 also bump
	/// the endless per-type count and a Play Games event, while any other type only adds to
	/// monsterKills.
	/// </summary>
	private void HandleMonsterKill(int num)
	{
		if(!Tutorial.inTutorial){
			monsterKills++;
			switch (num)
			{
			case 1:
				slimeNum++;
				DLog.Log("Submitting slime kill");
				GooglePlayGames.PlayGamesPlatform.Instance.Events.IncrementEvent ("EVENT_ID_KILL_SLIME", 1);
				break;
			case 2:
				chargeNum++;
				GooglePlayGames.PlayGamesPlatform.Instance.Events.IncrementEvent ("EVENT_ID_KILL_CENTAUR", 1);
				break;
			case 3:
				gargNum++;
				GooglePlayGames.PlayGamesPlatform.Instance.Events.IncrementEvent ("EVENT_ID_KILL_ESCORT", 1);
				break;
			case 4:
				ghostNum++;
				GooglePlayGames.PlayGamesPlatform.Instance.Events.IncrementEvent ("EVENT_ID_KILL_GHOST", 1);
				break;
			case 5:
				dashNum++;
				GooglePlayGames.PlayGamesPlatform.Instance.Events.IncrementEvent ("EVENT_ID_KILL_CULTIST", 1);
				break;
			case 6:
				shotNum++;
				GooglePlayGames.PlayGamesPlatform.Instance.Events.IncrementEvent ("EVENT_ID_KILL_SKELETON", 1);
				break;
			case 7:
				magicNum++;
				GooglePlayGames.PlayGamesPlatform.Instance.Events.IncrementEvent ("EVENT_ID_KILL_SORC", 1);
				break;
			}
		}
	}

	/// <summary>
	/// A zero argument scores nothing. In endless every kill adds exactly 1 point; in the campaign,
	/// ScoredChanged always reports the base value, even when a combo bonus is added.
	/// </summary>
	private void HandleMonsterScore(int num, Vector3 pos)
	{
		if(num != 0)
		{
			if (!AppOptions.endless)
			{
				scoreChanged = true;
				events.ScoredChanged(monsterKillScore);
				// Outside a combo a monster gives the plain base value; this handler never opens a
				// combo itself, because only HandleTrapKill and HandleBossKill start ComboTimer.
				if (!comboEngaged)
				{
					scoreHolder += monsterKillScore;
				}
				else
				{
					// Inside a combo, for example with monsterKillScore 100 and kill rising to 2,
					// the bonus is floor(100 * 0.2) = 20, so 120 is added and the combo window is
					// refilled.
					comboTimer = comboTime;
					kill++;
					KillsUI();
					int newCombo = Mathf.FloorToInt(monsterKillScore * (kill * 0.1f));
					scoreHolder += monsterKillScore + newCombo;
				}
			}
			else
			{
				scoreChanged = true;
				events.ScoredChanged(1);
				scoreHolder++;
			}
		}
	}

	/// <summary>
	/// Trap kills are counted in both modes and inside the tutorial; points and combos apply only
	/// in the campaign.
	/// </summary>
	private void HandleTrapKill(int num, Vector3 pos)
	{
		trapKills++;
		if(!AppOptions.endless){
			DLog.Log ("Trap killed! Now: " + trapKills);
			scoreChanged = true;
			events.ScoredChanged (trapKillScore);
			// The first trap kill scores the base value and opens a combo. ComboTimer sets
			// comboEngaged before StartCoroutine returns, so a second kill in the same frame
			// already takes the bonus branch.
			if (!comboEngaged) {
				scoreHolder += trapKillScore;
				comboTimer = comboTime;
				StartCoroutine (ComboTimer ());
			} else {
				// With trapKillScore 250, the first combo hit (kill 1) adds floor(250 * 0.1) = 25
				// on top, 275 in total.
				comboTimer = comboTime;
				kill++;
				KillsUI();
				int newCombo = Mathf.FloorToInt (trapKillScore * (kill * 0.1f));
				scoreHolder += trapKillScore + newCombo;
			}
		}
	}

	/// <summary>
	/// Items are counted only outside the tutorial and score only in the campaign.
	/// </summary>
	private void HandleItemUsed(int num)
	{
		if(!Tutorial.inTutorial){
			itemsUsed++;
			if(!AppOptions.endless){
				DLog.Log ("Item used! Now: " + itemsUsed);
				scoreChanged = true;
				scoreHolder += itemUsedScore;
				events.ScoredChanged (itemUsedScore);
			}
		}
	}

	/// <summary>
	/// Trophies, hearts and resurrections are both counted and scored only in the campaign; in
	/// endless they leave the tallies untouched.
	/// </summary>
	private void HandleTrophyGain(Vector3 pos)
	{
		if(!AppOptions.endless){
			trophiesPicked++;
			scoreChanged = true;
			scoreHolder += trophyScore;
			events.ScoredChanged (trophyScore);
		}
	}

	private void HandleHeartGain()
	{
		if(!AppOptions.endless){
			heartsGained++;
			DLog.Log ("Heart gained! Now: " + heartsGained);
			scoreChanged = true;
			scoreHolder += heartGainScore;
			events.ScoredChanged (heartGainScore);
		}
	}

	public void HandleResurrection()
	{
		if(!AppOptions.endless){
			resNumber++;
			DLog.Log ("Resurrected! Now: " + resNumber);
			scoreChanged = true;
			scoreHolder += resScore;
			events.ScoredChanged (resScore);
		}
	}

	/// <summary>
	/// In the campaign a boss kill is counted per type and scored with the same combo rules as a
	/// trap kill; in endless it is only counted, and types outside 1 to 3 add only to bossKills.
	/// </summary>
	private void HandleBossKill(int num, Vector3 pos)
	{
		if(!AppOptions.endless){
			bossKills++;
			DLog.Log ("Boss killed! Now: " + bossKills);
			scoreChanged = true;
			events.ScoredChanged (bossKillScore);
			switch (num) {
			case 1:
				bossSlimeNum++;
                break;
			case 2:
				bossKnightNum++;
                break;
			case 3:
				bossLichNum++;
                break;
			default:
				break;
			}
			if (!comboEngaged) {
				scoreHolder += bossKillScore;
				comboTimer = comboTime;
				StartCoroutine (ComboTimer ());
			} else {
				comboTimer = comboTime;
				kill++;
				KillsUI();
				int newCombo = Mathf.FloorToInt (bossKillScore * (kill * 0.1f));
				scoreHolder += bossKillScore + newCombo;
			}
		}else{
			bossKills++;
			switch (num) {
			case 1:
				bossSlimeNum++;
                break;
			case 2:
				bossKnightNum++;
                break;
			case 3:
				bossLichNum++;
                break;
			default:
				break;
			}
		}
	}

	/// <summary>
	/// Runs while comboTimer is at or above zero. Each combo hit refills comboTimer, so the combo
	/// lasts until comboTime passes with no scoring hit; after that kill resets and the next kill
	/// opens a fresh combo.
	/// </summary>
	private IEnumerator ComboTimer()
	{
		comboEngaged = true;
		while (comboTimer >= 0)
		{
			comboTimer -= Time.deltaTime;
			yield return null;
		}
		kill = 0;
		KillsUI();
		comboEngaged = false;
		yield return null;
	}

	private void KillsUI()
	{
	}

	/// <summary>
	/// Fills scoreAmounts for the reveal and refreshes textStrings. In the campaign each entry is
	/// count times point value, e.g. 10 monsters at 100 plus 2 bosses at 1000 gives 1000 + 2000 =
	/// 3000. In endless the entries are raw kill counts and finalScore stays 0.
	/// </summary>
	public void CalculateFinal()
	{
		dropPlayed = false;
		finalScore = 0;
		// Reads the run time text from the GameStats component on the object tagged "Scripts".
		GameStats gs = GameObject.FindGameObjectWithTag ("Scripts").GetComponent<GameStats> ();
		statsTimer = gs.timeDisplay.Text;
		// LoadLabels reads textStrings right after this, so the dictionary has to be fetched
		// first.
		GetStrings ();
		if (!AppOptions.endless)
		{
			// Campaign mode hides the endless rows so only the campaign holders get revealed.
			for (int i = 0; i < endlessHolders.Length; i++) {
				endlessHolders [i].IsVisible = false;
			}
			levelOnDeath = EnemySpawner.currentLevelNumber;
			monsterFinalScore = monsterKills * monsterKillScore;
			bossFinalScore = bossKills * bossKillScore;
			objectFinalScore = objectBreaks * breakScore;
			trapsFinalScore = trapKills * trapKillScore;
			itemsFinalScore = itemsUsed * itemUsedScore;
			heartsFinalScore = heartsGained * heartGainScore;
			resFinalScore = resNumber * resScore;
			trophiesFinal = trophiesPicked * trophyScore;
			scoreAmounts = new int [8] {monsterFinalScore, trophiesFinal, objectFinalScore, trapsFinalScore, itemsFinalScore, heartsFinalScore, resFinalScore, bossFinalScore};
			for (int i = 0; i != scoreAmounts.Length; i++) {
				finalScore += scoreAmounts [i];
			}
			// Randomized runs add 50000 to finalScore and skip the analytics event; every other
			// campaign run logs its score and level.
			if (AppOptions.isRandomized) {
				finalScore += 50000;
			} else {
				int levelForAnalytic = 0;
				// If the level label does not parse as a whole number, TryParse leaves the level
				// at 0.
				int.TryParse (lvlLabel.levelLabel.Text, out levelForAnalytic);
				Firebase.Analytics.FirebaseAnalytics.LogEvent(Firebase.Analytics.FirebaseAnalytics.EventPostScore,
					new Firebase.Analytics.Parameter[] {
						new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterScore, (long)finalScore),
						new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterLevel, (long)levelForAnalytic),
						new Firebase.Analytics.Parameter("is_endless", AppOptions.endless.ToString()),
					});
			}
			DLog.Log ("Final Score: " + finalScore, Color.yellow);
		} else {
			// Endless mode zeroes its row labels before they count up and hides the campaign rows.
			for (int i = 0; i < endlessLabels.Length; i++) {
				endlessLabels [i].Text = "0";
			}
			for (int i = 0; i < scoreHolders.Length; i++) {
				scoreHolders [i].IsVisible = false;
			}
			scoreAmounts = new int [8] {slimeNum, dashNum, shotNum, chargeNum, gargNum, ghostNum, magicNum, bossKills};
		}
	}

	/// <summary>
	/// Order matters: CalculateFinal builds scoreAmounts and textStrings, which LoadLabels then
	/// uses. The sequences are started by name so that StopCoroutine with the same name, in
	/// SkipTouch and DetectTouch, can stop them.
	/// </summary>
	public void CalcScores()
	{
		CalculateFinal ();
		LoadLabels ();
		iTween.ScaleFrom (backgroundSpinner.gameObject, Vector3.zero, 0.3f);
		backgroundSpinner.IsVisible = true;
		scoreBackground.IsVisible = false;
		DLog.Log ("Score is disabling pointers");
		uicop.DisablePointers ();
		uicop.bShowIndicators = false;
		// The play count is incremented and saved before the reveal so CheckRating at the end
		// compares against this run.
		timesPlayed = GameStorage.GetValue ("TimesPlayed", 0);
		timesPlayed++;
		GameStorage.SetValue ("TimesPlayed", timesPlayed);
		social.gifButtonBlock.IsInteractive = true;
		if (!AppOptions.endless) {
			StartCoroutine ("ScoreSequence");
		} else {
			StartCoroutine ("EndlessScoreSequence");
		}
	}

	/// <summary>
	/// Fills every stat with random values and runs the campaign reveal without a real game. The
	/// trophy value is a raw random number, and finalScore here leaves trophies out.
	/// </summary>
	public void TestScoring()
	{
		DLog.Log ("Testing scoring");
		GetStrings ();
		monsterFinalScore = UnityEngine.Random.Range(1, 10000) * 10;
		bossFinalScore = UnityEngine.Random.Range(1, 10000) * 10;
		objectFinalScore = UnityEngine.Random.Range(1, 10000) * 10;
		trapsFinalScore = UnityEngine.Random.Range(1, 10000) * 10;
		itemsFinalScore = UnityEngine.Random.Range(1, 10000) * 10;
		trophiesFinal = UnityEngine.Random.Range(1, 100);
		heartsFinalScore = UnityEngine.Random.Range(1, 10000) * 10;
		resFinalScore = UnityEngine.Random.Range(1, 10000) * 10;
		timeFinalScore = UnityEngine.Random.Range(10, 10000) * 10;
		trophiesPicked = UnityEngine.Random.Range(1, 100);

		monsterKills = UnityEngine.Random.Range(1, 100);
		objectBreaks = UnityEngine.Random.Range(1, 100);
		trapKills = UnityEngine.Random.Range(1, 100);
		itemsUsed = UnityEngine.Random.Range(1, 100);
		heartsGained = UnityEngine.Random.Range(1, 100);
		bossKills = UnityEngine.Random.Range(1, 100);
		resNumber = UnityEngine.Random.Range(1, 100);

		finalScore = monsterFinalScore + bossFinalScore + objectFinalScore + trapsFinalScore + itemsFinalScore + heartsFinalScore + resFinalScore;
		DLog.Log ("Final Score: " + finalScore, Color.yellow);
		scoreAmounts = new int [8] {monsterFinalScore, trophiesFinal, objectFinalScore, trapsFinalScore, itemsFinalScore, heartsFinalScore, resFinalScore, bossFinalScore};
		LoadLabels ();
		iTween.ScaleFrom (backgroundSpinner.gameObject, Vector3.zero, 0.75f);
		backgroundSpinner.IsVisible = true;
		scoreBackground.IsVisible = false;
		uicop.DisablePointers ();
		uicop.bShowIndicators = false;

		StartCoroutine ("ScoreSequence");
	}

	/// <summary>
	/// Used by both reveals when testingScore is set: random counts are multiplied by fixed point
	/// values (100, 1000, 250, 200 and so on), and a campaign-order scoreAmounts is built before
	/// the labels are loaded.
	/// </summary>
	void TestScores()
	{
		GetStrings ();
		timeFinalScore = UnityEngine.Random.Range (10, 5000) * 10;
		trophiesPicked = UnityEngine.Random.Range(1,100);
		monsterKills = UnityEngine.Random.Range(1,300);
		objectBreaks = UnityEngine.Random.Range(1,100);
		trapKills = UnityEngine.Random.Range(1,25);
		itemsUsed = UnityEngine.Random.Range(1,100);
		heartsGained = UnityEngine.Random.Range(1,10);
		bossKills = UnityEngine.Random.Range(1,3);
		resNumber = UnityEngine.Random.Range(1,3);
		monsterFinalScore = monsterKills * 100;
		bossFinalScore = bossKills * 1000;
		objectFinalScore = objectBreaks * 100;
		trapsFinalScore = trapKills * 250;
		itemsFinalScore = itemsUsed * 200;
		trophiesFinal = trophiesPicked * 100;
		heartsFinalScore = heartsGained * 200;
		resFinalScore = resNumber * 500;
		scoreAmounts = new int [8] {monsterFinalScore, trophiesFinal, objectFinalScore, trapsFinalScore, itemsFinalScore, heartsFinalScore, resFinalScore, bossFinalScore};
		LoadLabels ();
	}

	/// <summary>
	/// Hides the total until the reveal shows it, then fills the count, points and name labels.
	/// </summary>
	private void LoadLabels()
	{
		textTotalLabel.IsVisible = false;
		finalScoreLabel.IsVisible = false;
		// In Chinese the count labels are emptied. Each name label moves onto its count label's
		// position and gets 55 units wider, and the count is put into the text further down.
		if (AppOptions.gLanguage != gameLanguage.chinese) {
			monsterKillsQuant.Text = monsterKills.ToString ();
			bossKillsQuant.Text = bossKills.ToString ();
			objectsQuant.Text = objectBreaks.ToString ();
			trapsQuant.Text = trapKills.ToString ();
			itemsQuant.Text = itemsUsed.ToString ();
			heartsQuant.Text = heartsGained.ToString ();
			resQuant.Text = resNumber.ToString ();
			trophiesQuant.Text = trophiesPicked.ToString ();
		} else {
			monsterKillsQuant.Text = string.Empty;
			bossKillsQuant.Text = string.Empty;
			objectsQuant.Text = string.Empty;
			trapsQuant.Text = string.Empty;
			itemsQuant.Text = string.Empty;
			heartsQuant.Text = string.Empty;
			resQuant.Text = string.Empty;
			trophiesQuant.Text = string.Empty;
			monsterKillsLabel.Position = monsterKillsQuant.Position;
			monsterKillsLabel.Width = monsterKillsLabel.Width + 55;
			bossKillsLabel.Position = bossKillsQuant.Position;
			bossKillsLabel.Width = bossKillsLabel.Width + 55;
			objectBreaksLabel.Position = objectsQuant.Position;
			objectBreaksLabel.Width = objectBreaksLabel.Width + 55;
			trapKillsLabel.Position = trapsQuant.Position;
			trapKillsLabel.Width = trapKillsLabel.Width + 55;
			itemsUsedLabel.Position = itemsQuant.Position;
			itemsUsedLabel.Width = itemsUsedLabel.Width + 55;
			heartsGainedLabel.Position = heartsQuant.Position;
			heartsGainedLabel.Width = heartsGainedLabel.Width + 55;
			resNumberLabel.Position = resQuant.Position;
			resNumberLabel.Width = resNumberLabel.Width + 55;
			trophiesLabel.Position = trophiesQuant.Position;
			trophiesLabel.Width = trophiesLabel.Width + 55;
		}
			// Point labels are filled the same way in every language.
			monsterFinalLabel.Text = monsterFinalScore.ToString();
			bossFinalLabel.Text = bossFinalScore.ToString();
			objectsFinalLabel.Text = objectFinalScore.ToString();
			trapsFinalLabel.Text = trapsFinalScore.ToString();
			itemsFinalLabel.Text = itemsFinalScore.ToString();
			heartsFinalLabel.Text = heartsFinalScore.ToString();
			resFinalLabel.Text = resFinalScore.ToString();
			trophiesFinalLabel.Text = trophiesFinal.ToString();

		// Name labels come from fixed dialog ids; a missing id leaves the label text null.
		textStrings.TryGetValue (1090, out retrievedText);
		monsterKillsLabel.Text = retrievedText;
		textStrings.TryGetValue (1100, out retrievedText);
		bossKillsLabel.Text = retrievedText;
		textStrings.TryGetValue (1110, out retrievedText);
		objectBreaksLabel.Text = retrievedText;
		textStrings.TryGetValue (1120, out retrievedText);
		trapKillsLabel.Text = retrievedText;
		textStrings.TryGetValue (1130, out retrievedText);
		itemsUsedLabel.Text = retrievedText;
		textStrings.TryGetValue (1140, out retrievedText);
		heartsGainedLabel.Text = retrievedText;
		textStrings.TryGetValue (1150, out retrievedText);
		resNumberLabel.Text = retrievedText;
		textStrings.TryGetValue (1640, out retrievedText);
		trophiesLabel.Text = retrievedText;
		textStrings.TryGetValue (1180, out retrievedText);
		textTotalLabel.Text = retrievedText;
			// The endless row captions are filled in both modes, so switching mode needs no extra
			// load.
			textStrings.TryGetValue (3240, out retrievedText);
			slimeText.Text = retrievedText;
			textStrings.TryGetValue (3250, out retrievedText);
			chargeText.Text = retrievedText;
			textStrings.TryGetValue (3260, out retrievedText);
			gargText.Text = retrievedText;
			textStrings.TryGetValue (3270, out retrievedText);
			ghostText.Text = retrievedText;
			textStrings.TryGetValue (3280, out retrievedText);
			dashText.Text = retrievedText;
			textStrings.TryGetValue (3290, out retrievedText);
			shotText.Text = retrievedText;
			textStrings.TryGetValue (3300, out retrievedText);
			magicText.Text = retrievedText;
			textStrings.TryGetValue (3310, out retrievedText);
			bossTextLabel.Text = retrievedText;

		textStrings.TryGetValue (6110, out retrievedText);
		tapToShareLabel.Text = retrievedText;

		// The heading under the total uses one dialog id after a won game and another otherwise.
		if (!gameWon) {
			textStrings.TryGetValue (1080, out retrievedText);
			finalScoreTextLabel.Text = retrievedText;
		} else {
			textStrings.TryGetValue (2680, out retrievedText);
			finalScoreTextLabel.Text = retrievedText;
		}

		textStrings.TryGetValue (1190, out retrievedText);
		newRecordLabel.Text = retrievedText;

		// Chinese texts hold an "X" that is replaced by the count; the resurrection text instead
		// gets the count put in front of it.
		if (AppOptions.gLanguage == gameLanguage.chinese) {
			monsterKillsLabel.Text = monsterKillsLabel.Text.Replace("X", monsterKills.ToString());
			bossKillsLabel.Text = bossKillsLabel.Text.Replace("X", bossKills.ToString());
			objectBreaksLabel.Text = objectBreaksLabel.Text.Replace("X", objectBreaks.ToString());
			trapKillsLabel.Text = trapKillsLabel.Text.Replace("X", trapKills.ToString());
			itemsUsedLabel.Text = itemsUsedLabel.Text.Replace("X", itemsUsed.ToString());
			heartsGainedLabel.Text = heartsGainedLabel.Text.Replace("X", heartsGained.ToString());
			resNumberLabel.Text = resNumber.ToString() + resNumberLabel.Text;
			trophiesLabel.Text = trophiesLabel.Text.Replace("X", trophiesPicked.ToString());
		}
	}

	/// <summary>
	/// Update callback for the background height tweens, called by name through iTween; it keeps
	/// the width and sets only the height.
	/// </summary>
	public void SizeValueTo(float val)
	{
		Vector2 temp = new Vector2(scoreBackground.Size.x, val);
		scoreBackground.Size = temp;
	}

	/// <summary>
	/// Only logs the value and holder name; no layout changes.
	/// </summary>
	public void DropText(float val, dfSprite sprite)
	{
		DLog.Log ("Val: " + val + " Holder: " + sprite.name);
	}

	/// <summary>
	/// Starts a single 2-second tween that grows the background height by 27 through SizeValueTo.
	/// </summary>
	IEnumerator SizeTest()
	{
		iTween.ValueTo (scoreBackground.gameObject, iTween.Hash (
			"from", scoreBackground.Size.y,
			"to", scoreBackground.Size.y + 27,
			"time", 2f,
			"onupdate", "SizeValueTo",
			"onupdatetarget", gameObject
		));
		yield return null;
	}

	/// <summary>
	/// Endless reveal: intro, then one row per holder in which each kill count counts up while the
	/// running total follows it, then the record check, affirmation, share panel and CheckRating.
	/// Touch input can stop it only after the first 0.75 s wait.
	/// </summary>
	private IEnumerator EndlessScoreSequence()
	{
		DLog.Log ("Endless scoring");
		scoreDown = false;
		this.skippable = false;
		this.touchCount = 0;
		inputBlocker.gameObject.SetActive(true);
		inputBlocker.IsVisible = true;
		// Joystick controls (controls == 1) need the score menu registered and its button readied
		// so the reveal can be skipped without touch.
		if (AppOptions.controls == 1) {
			DLog.Log ("should be readying joystick button", Color.cyan);
			joystickBtn.IsVisible = true;
			joystickBtn.IsInteractive = true;
			MenuState.UpdateMenuState (ActiveMenu.Score, null);
			events.ReadyButtons (ActiveMenu.Score);
		}
		if (testingScore) {
			TestScores ();
		}
		cover.PlayIn ();
		int scoreTemp = 0;
		finalScoreLabel.Text = scoreTemp.ToString ();
		MasterAudio.PlaySoundAndForget (sounds.soundScoreInitial, 1);
		yield return new WaitForSeconds (0.75f);
		skippable = true;
		backgroundSpinner.gameObject.GetComponent<dfSpriteAnimation> ().Play ();
		scoreBackground.IsVisible = true;
		textTotalLabel.IsVisible = true;
		finalScoreLabel.IsVisible = true;
		scoreBackgroundIn.Play ();
		DLog.Log ("PLaying scroll in");
		yield return new WaitForSeconds (1f);
		// From here on the scroll has been played, so a skip waits instead of snapping the
		// background.
		scoreDown = true;
		i = 0;
		scorePos = finalScoreLabel.transform.localPosition;
		int newScoreTemp = 0;
		foreach (dfSprite holder in endlessHolders) {
			DLog.Log ("Sequence Holder.name: " + holder.name);
			holder.IsVisible = true;
			scrollAnim.Play ();
			MasterAudio.PlaySoundAndForget (sounds.soundScoreMoveUp, 1);
			// Grows the background and drops the holder over the same time, so each row slides
			// into space that is opening up.
			iTween.ValueTo (scoreBackground.gameObject, iTween.Hash (
				"from", scoreBackground.Size.y,"to", scoreBackground.Size.y + secondMoveUp,
				"time", scoreInternalInterval,"onupdate", "SizeValueTo","onupdatetarget", gameObject));

			iTween.ValueTo (holder.gameObject, iTween.Hash (
				"from", holder.Position.y,"to", holder.Position.y - textDropAmount,
				"time", scoreInternalInterval,"onupdate", (System.Action<System.Object>)((newX) => {
					holder.Position = new Vector3 (holder.Position.x, (float) newX, 0);
				}),"onupdatetarget", gameObject));
			// Marked as moved as soon as its tweens start, so a skip from here does not move this
			// row a second time.
			movedLabel [i] = true;
			yield return new WaitForSeconds (scoreDropInterval);
			DLog.Log("Number: " + scoreAmounts[i]);
			if (scoreAmounts [i] != 0) {
				float timer = 0;
				int check = 0;
				// Step per frame: with a count of 30 and scoreIncrementTimer 0.5, floor(30 / 30) =
				// 1; a count of 10 gives floor(10 / 30) = 0, which is raised to 1 so the loop
				// still advances.
				int increment = Mathf.FloorToInt (scoreAmounts [i] / (60 * scoreIncrementTimer));
				if (increment <= 0) {
					increment = 1;
				}
				// Stops when the time budget is spent or the count passes the amount, so the shown
				// value may stop short or step past it before the exact value is written below.
				while (timer <= scoreIncrementTimer && check <= scoreAmounts [i]) {
					timer += Time.deltaTime;
					DLog.Log("Timer: " + timer + " vs. scoreincrement: " + scoreIncrementTimer);
					endlessLabels [i].Text = check.ToString ();
					check += increment;
					finalScoreLabel.Text = (newScoreTemp + check).ToString ();
					yield return null;
				}
				// The running total and row label are set to the exact amount, correcting any
				// overshoot or early stop of the count-up.
				newScoreTemp += scoreAmounts [i];
				endlessLabels [i].Text = scoreAmounts [i].ToString ();
				finalScoreLabel.Text = newScoreTemp.ToString ();
			} else {
				yield return new WaitForSeconds (scoreZeroTime);
			}
			// The eighth row (boss kills) closes the tally: the total shakes and switches to the
			// metal font with a shadow.
			if (i == 7) {
				iTween.ShakePosition (finalScoreLabel.gameObject, iTween.Hash ("amount", new Vector3 (0, scoreShakeAmount, 0),
					"time", 0.2f, "oncomplete", "ShakeComplete", "oncompletetarget", gameObject));
				yield return new WaitForSeconds (0.1f);
				finalScoreLabel.Font = metal;
				finalScoreLabel.Shadow = true;
			}
			i++;
		}
		yield return new WaitForSeconds (timeBeforeAward);
		// A new record is judged against the stored "EndlessHighScore"; the total here is the sum
		// of kill counts.
		if (GameStorage.GetValue ("EndlessHighScore", 0) < newScoreTemp) {
			highScore = true;
			AwardHighScore (newScoreTemp, true);
		}
		RandomAffirmation ();
		yield return new WaitForSeconds (timeAfterAward);
		MasterAudio.PlaySoundAndForget (sounds.soundFinalScore, 1);
		inputBlocker.IsVisible = false;
		inputBlocker.gameObject.SetActive(false);
		// With GIF sharing on, the share panel slides down by shareMoveUp while the background
		// rises by shareMoveUp / 1.5 to make room.
		if (AppOptions.gifSharingStat) {
			sharePanel.IsVisible = true;
			iTween.ValueTo (sharePanel.gameObject, iTween.Hash (
				"from", sharePanel.Position.y, "to", sharePanel.Position.y - shareMoveUp,
				"time", scoreInternalInterval, "onupdate", (System.Action<System.Object>)((newX) => {
					sharePanel.Position = new Vector3 (sharePanel.Position.x, (float) newX, 0);
				}), "onupdatetarget", gameObject));
			iTween.ValueTo (scoreBackground.gameObject, iTween.Hash (
				"from", scoreBackground.Position.y, "to", scoreBackground.Position.y + shareMoveUp/1.5, "time", scoreInternalInterval,
				"onupdate", (System.Action<System.Object>)((newX) => {
					scoreBackground.Position = new Vector3 (scoreBackground.Position.x, (float) newX, 0);
				}), "onupdatetarget", gameObject));
		}
		// The rating check comes last; it either brings in the rate prompt or slides in the end
		// buttons.
		CheckRating ();
	}

	/// <summary>
	/// Campaign reveal: each row drops in, its points are added to the total with a shake, and then
	/// come the record check, affirmation, share panel and CheckRating. It can be skipped from the
	/// very first frame.
	/// </summary>
	private IEnumerator ScoreSequence()
	{
		DLog.Log ("Campaign scoring");
		scoreDown = false;
		this.skippable = true;
		this.touchCount = 0;
		inputBlocker.gameObject.SetActive(true);
		inputBlocker.IsVisible = true;
		if (AppOptions.controls == 1) {
			DLog.Log ("should be readying joystick button", Color.cyan);
			joystickBtn.IsVisible = true;
			joystickBtn.IsInteractive = true;
			MenuState.UpdateMenuState (ActiveMenu.Score, null);
			events.ReadyButtons (ActiveMenu.Score);
		}
		// Lets an automated player know the score screen is up when the bot stat is on.
		if (AppOptions.enableBotStat) {
			events.BotWasIncremented (ActiveMenu.Score);
		}
		if (testingScore) {
			TestScores ();
		}
		cover.PlayIn ();
		int scoreTemp = 0;
		finalScoreLabel.Text = scoreTemp.ToString ();
		MasterAudio.PlaySoundAndForget (sounds.soundScoreInitial, 1);
		yield return new WaitForSeconds (0.3f);
		backgroundSpinner.gameObject.GetComponent<dfSpriteAnimation> ().Play ();
		scoreBackground.IsVisible = true;
		textTotalLabel.IsVisible = true;
		finalScoreLabel.IsVisible = true;
		scoreBackgroundIn.Play ();
		yield return new WaitForSeconds (0.5f);
		scoreDown = true;
		i = 0;
		scorePos = finalScoreLabel.transform.localPosition;
		foreach (dfSprite holder in scoreHolders) {
			DLog.Log ("Sequence Holder.name: " + holder.name);
			holder.IsVisible = true;
			scrollAnim.Play ();
			MasterAudio.PlaySoundAndForget (sounds.soundScoreMoveUp, 1);
			iTween.ValueTo (scoreBackground.gameObject, iTween.Hash (
				"from", scoreBackground.Size.y,"to", scoreBackground.Size.y + secondMoveUp,
				"time", scoreInternalInterval,"onupdate", "SizeValueTo","onupdatetarget", gameObject));

			iTween.ValueTo (holder.gameObject, iTween.Hash (
				"from", holder.Position.y,"to", holder.Position.y - textDropAmount,
				"time", scoreInternalInterval,"onupdate", (System.Action<System.Object>)((newX) => {
					holder.Position = new Vector3 (holder.Position.x, (float) newX, 0);
					}),"onupdatetarget", gameObject));
			movedLabel [i] = true;
				// Waits for the row's tweens plus 0.2 s so the total changes only after the row
				// has landed.
				yield return new WaitForSeconds (scoreInternalInterval + 0.2f);
			// Rows worth 0 are skipped quietly, except the eighth, which always runs so the total
			// still gets its shake and final font.
			if (scoreAmounts [i] != 0 || i == 7) {
				scoreTemp += scoreAmounts [i];
				MasterAudio.PlaySoundAndForget (sounds.soundScoreAdd, 1);
				iTween.ShakePosition (finalScoreLabel.gameObject, iTween.Hash ("amount", new Vector3 (0, scoreShakeAmount, 0),
					"time", 0.2f, "oncomplete", "ShakeComplete", "oncompletetarget", gameObject));
				yield return new WaitForSeconds (0.1f);
				finalScoreLabel.Text = scoreTemp.ToString ();
				DLog.Log ("Final score? I should be 7: " + i);
				if (i == 7) {
					finalScoreLabel.Font = metal;
					finalScoreLabel.Shadow = true;
				}
			}
			i++;
			yield return new WaitForSeconds(scoreInterval);
		}
		yield return new WaitForSeconds (timeBeforeAward);
		// A new record is judged against the stored campaign "HighScore" using the total summed
		// here.
		if (GameStorage.GetValue ("HighScore", 0) < scoreTemp) {
			highScore = true;
			AwardHighScore (scoreTemp, false);
		}
		RandomAffirmation ();
		yield return new WaitForSeconds (timeAfterAward);
		MasterAudio.PlaySoundAndForget (sounds.soundFinalScore, 1);
		inputBlocker.IsVisible = false;
		inputBlocker.gameObject.SetActive(false);
		if (AppOptions.gifSharingStat) {
			sharePanel.IsVisible = true;
			iTween.ValueTo (sharePanel.gameObject, iTween.Hash (
				"from", sharePanel.Position.y, "to", sharePanel.Position.y - shareMoveUp,
				"time", scoreInternalInterval, "onupdate", (System.Action<System.Object>)((newX) => {
					sharePanel.Position = new Vector3 (sharePanel.Position.x, (float) newX, 0);
				}), "onupdatetarget", gameObject));
			iTween.ValueTo (scoreBackground.gameObject, iTween.Hash (
				"from", scoreBackground.Position.y, "to", scoreBackground.Position.y + shareMoveUp/1.5, "time", scoreInternalInterval,
				"onupdate", (System.Action<System.Object>)((newX) => {
					scoreBackground.Position = new Vector3 (scoreBackground.Position.x, (float) newX, 0);
				}), "onupdatetarget", gameObject));
			DLog.Log ("ScoreSequence: HasRated? " + hasRated + " or forceRate? " + forceRate, Color.cyan);
		}
		CheckRating ();
	}

	/// <summary>
	/// Unrated players are prompted when the play count reaches lastRatingAsk + ratingAskRate (for
	/// example 0 + 4 on the fourth play), and forceRate prompts every time; in any other case the
	/// end buttons slide in directly.
	/// </summary>
	private void CheckRating() {
		if (!hasRated || forceRate) {
			DLog.Log ("How many times played? " + timesPlayed, Color.cyan);
			if (timesPlayed == lastRatingAsk + ratingAskRate || forceRate) {
				GameStorage.SetValue ("LastRatingAsk", timesPlayed);
				GameStorage.SetValue ("RatingAskRate", ratingAskRate++);
				tbe.BringInRateApp();
			} else {
				FinalButtonPos ();
			}
		} else {
			FinalButtonPos ();
		}
	}

	/// <summary>
	/// Instant finish for the endless reveal. It hides the input blocker, puts the background in
	/// place or waits for it, then fills every row label and the total from scoreAmounts, moving
	/// and growing only for rows the animated reveal had not reached.
	/// </summary>
	IEnumerator EndScoreSequenceFast()
	{
		inputBlocker.IsVisible = false;
		inputBlocker.gameObject.SetActive(false);
		// If the scroll tween had not played yet, it is stopped and the background is set straight
		// to its end position.
		if (!scoreDown) {
			DLog.Log("Score not down");
			scoreDown = false;
			scoreBackground.IsVisible = true;
			textTotalLabel.IsVisible = true;
			finalScoreLabel.IsVisible = true;
			scoreBackgroundIn.Stop ();
			scoreBackground.RelativePosition = scoreBackgroundIn.EndValue;
		}
		else {
			yield return new WaitForSeconds(scoreInterval);
		}
		int scoreTemp = 0;
		finalScoreLabel.Text = scoreTemp.ToString ();

		scorePos = finalScoreLabel.transform.localPosition;
		int loopClip = 0;
		// The total covers all eight rows, but each move is applied only to unmoved rows, so rows
		// that already dropped are not shifted twice.
		foreach (dfSprite holder in endlessHolders) {
			DLog.Log ("Score amount Y: " + scoreAmounts [loopClip]);
			scoreTemp += scoreAmounts [loopClip];
			endlessLabels [loopClip].Text = scoreAmounts [loopClip].ToString ();
			if (!movedLabel [loopClip]) {
				DLog.Log ("Holder.name: " + holder.name);
				holder.IsVisible = true;
				DLog.Log ("Should be paused");
				scoreBackground.Size = new Vector2 (scoreBackground.Size.x, scoreBackground.Size.y + secondMoveUp);
				holder.Position = new Vector3 (holder.Position.x, holder.Position.y - textDropAmount, holder.Position.z);
				finalScoreLabel.Text = scoreTemp.ToString ();
				i++;
			} else {
				DLog.Log ("Skipped holder: " + holder.name);
			}
			if (loopClip == 7) {
				finalScoreLabel.Font = metal;
				finalScoreLabel.Shadow = true;
			}
			loopClip++;
		}
		RandomAffirmationFast ();
		// The record check and save use the total computed here.
		if (GameStorage.GetValue ("EndlessHighScore", 0) < scoreTemp) {
			highScore = true;
			AwardHighScoreFast (scoreTemp, true);
		}
		// Share panel and background take the same offsets as the animated path, applied at once.
		if (AppOptions.gifSharingStat) {
			sharePanel.IsVisible = true;
			sharePanel.Position = new Vector3 (sharePanel.Position.x, sharePanel.Position.y - shareMoveUp, sharePanel.Position.z);
			scoreBackground.Position = new Vector3 (scoreBackground.Position.x, scoreBackground.Position.y + shareMoveUp/1.5f, scoreBackground.Position.z);
		}
		MasterAudio.PlaySoundAndForget (sounds.soundFinalScore, 1);
		yield return new WaitForSeconds (0.1f);
		DLog.Log ("EndScoreSeqFast: HasRated? " + hasRated + " or forceRate? " + forceRate, Color.cyan);
		CheckRating ();
	}

	/// <summary>
	/// Instant finish for the campaign reveal, the same as EndScoreSequenceFast but with the
	/// campaign holders and the "HighScore" key, and without per-row labels.
	/// </summary>
	IEnumerator ScoreSequenceFast()
	{
		inputBlocker.IsVisible = false;
		inputBlocker.gameObject.SetActive(false);
		if (!scoreDown) {
			DLog.Log("Score not down");
			scoreDown = false;
			scoreBackground.IsVisible = true;
			textTotalLabel.IsVisible = true;
			finalScoreLabel.IsVisible = true;
			scoreBackgroundIn.Stop ();
			scoreBackground.RelativePosition = scoreBackgroundIn.EndValue;
		}
		else {
			yield return new WaitForSeconds(scoreInterval);
		}
		int scoreTemp = 0;
		finalScoreLabel.Text = scoreTemp.ToString ();

		scorePos = finalScoreLabel.transform.localPosition;
		int loopClip = 0;
		foreach (dfSprite holder in scoreHolders) {
			DLog.Log ("Y: " + loopClip + " I: " + i);
			scoreTemp += scoreAmounts [loopClip];
			// The total label is updated only for rows moved here, so if every row had already
			// been moved by the animated reveal the label can still read "0" when the last row
			// comes.
			if (!movedLabel [loopClip]) {
				DLog.Log ("Holder.name: " + holder.name);
				holder.IsVisible = true;
				DLog.Log ("Should be paused");
				scoreBackground.Size = new Vector2 (scoreBackground.Size.x, scoreBackground.Size.y + secondMoveUp);
				holder.Position = new Vector3 (holder.Position.x, holder.Position.y - textDropAmount, holder.Position.z);
				finalScoreLabel.Text = scoreTemp.ToString ();
				i++;
			} else {
				DLog.Log ("Skipped holder: " + holder.name);
			}
			if (loopClip == 7) {
				// Catches that case by summing all eight amounts again and writing the total.
				if (finalScoreLabel.Text == "0") {
					scoreTemp = 0;
					for (int i = 0; i < 8; i++) {
						scoreTemp += scoreAmounts [i];
					}
					finalScoreLabel.Text = scoreTemp.ToString ();
				}
				finalScoreLabel.Font = metal;
				finalScoreLabel.Shadow = true;
			}
			loopClip++;
		}
		RandomAffirmationFast ();
		if (GameStorage.GetValue ("HighScore", 0) < scoreTemp) {
			highScore = true;
			AwardHighScoreFast (scoreTemp, false);
		}
		if (AppOptions.gifSharingStat) {
			sharePanel.IsVisible = true;
			sharePanel.Position = new Vector3 (sharePanel.Position.x, sharePanel.Position.y - shareMoveUp, sharePanel.Position.z);
			scoreBackground.Position = new Vector3 (scoreBackground.Position.x, scoreBackground.Position.y + shareMoveUp/1.5f, scoreBackground.Position.z);
		}
		MasterAudio.PlaySoundAndForget (sounds.soundFinalScore, 1);
		yield return new WaitForSeconds (0.1f);
		DLog.Log ("ScoreSequenceFast: HasRated? " + hasRated + " or forceRate? " + forceRate, Color.cyan);
		CheckRating ();
	}

	/// <summary>
	/// Shows and enables the end buttons. Each slide-in plays only when it is not already playing,
	/// so a repeated call does not restart a slide that is underway.
	/// </summary>
	public void FinalButtonPos()
	{
		DLog.Log ("FinalButtonPos()");
		fwdBtn.IsVisible = true;
		fwdBtn.IsInteractive = true;
		backBtn.IsVisible = true;
		backBtn.IsInteractive = true;
		if (!backBtnIn.IsPlaying) {
			backBtn.ZOrder = 45;
			backBtnIn.Play ();
		}
		if (!fwdBtnIn.IsPlaying) {
			fwdBtn.ZOrder = 46;
			fwdBtnIn.Play ();
		}
	}

	/// <summary>
	/// Both wrappers start the record coroutine so the award can play out over several frames while
	/// the caller continues.
	/// </summary>
	void AwardHighScore(int score, bool endless)
	{
		StartCoroutine (HighScore (score, endless));
	}

	void AwardHighScoreFast(int score, bool endless)
	{
		StartCoroutine (HighScoreFast (score, endless));
	}

	/// <summary>
	/// Captures the buttons' resting positions and points their slide-in tweens from the offset
	/// positions back to them.
	/// </summary>
	void SetupButtons()
	{
		backButtonOrigPos = backBtn.Position;
		contButtonOrigPos = fwdBtn.Position;
		backBtnIn.StartValue = backButtonOrigPos + offset;
		backBtnIn.EndValue = backButtonOrigPos;
		fwdBtnIn.StartValue = contButtonOrigPos - offset;
		fwdBtnIn.EndValue = contButtonOrigPos;
	}

	/// <summary>
	/// Sets the level line to the dialog text, the level label text, "!", a line break and the run
	/// time; for example level text "5" and time "01:20" give the text followed by " 5!" and
	/// "01:20" on the next line. Unlike RandomAffirmation, it has no move tween.
	/// </summary>
	void RandomAffirmationFast()
	{
		DLog.Log ("Spawner level number: " + spawner.levelNumber);
		textStrings.TryGetValue (3100, out retrievedText);
		if (AppOptions.endless) {
			levelLabel.Text = retrievedText + " " +lvlLabel.levelLabel.Text + "!\n" + statsTimer;
		} else {
			levelLabel.Text = retrievedText + " " + lvlLabel.levelLabel.Text + "!\n" + statsTimer;
		}
		levelLabel.TextAlignment = TextAlignment.Center;
		DLog.Log ("Affirmation! " + retrievedText);
		levelIn.Play();
		levelLabel.IsVisible = true;
	}

	/// <summary>
	/// Same text as RandomAffirmationFast, plus a move-in from one unit below over
	/// timeForAwardText.
	/// </summary>
	void RandomAffirmation()
	{
		DLog.Log ("Affirmation!");
		textStrings.TryGetValue (3100, out retrievedText);
		if (AppOptions.endless) {
			levelLabel.Text = retrievedText + " " + lvlLabel.levelLabel.Text + "!\n" + statsTimer;
		} else {
			levelLabel.Text = retrievedText + " " + lvlLabel.levelLabel.Text + "!\n" + statsTimer;
		}
		levelLabel.TextAlignment = TextAlignment.Center;
		DLog.Log ("Affirmation! " + retrievedText);
		iTween.MoveFrom (levelLabel.gameObject, levelLabel.transform.position + Vector3.down, timeForAwardText);
		levelIn.Play();
		levelLabel.IsVisible = true;
	}

	/// <summary>
	/// After 0.3 s it shows the award sliding in from an offset of (1, -1), saves the record under
	/// the mode's key and reports it to the matching leaderboard only when internet reachability is
	/// verified; the report callback ignores its result.
	/// </summary>
	IEnumerator HighScoreFast(int score, bool endless)
	{
		yield return new WaitForSeconds(0.3f);
		DLog.Log ("Tweening new record AWARD");
		newRecordAward.IsVisible = true;

		iTween.MoveFrom (newRecordAward.gameObject, iTween.Hash (
			"position", newRecordAward.transform.position + new Vector3 (1, -1, 0),
			"time", timeForAward, "oncompletetarget", gameObject,
			"oncomplete", "PlayAnimation"));
		MasterAudio.PlaySoundAndForget (sounds.soundScoreNewHigh, 1);
		newRecordIn.Play();
		newRecordLabel.IsVisible = true;
		if (!endless) {
			GameStorage.SetValue ("HighScore", score);
		} else {
			GameStorage.SetValue ("EndlessHighScore", score);
		}
		bool netVerified = (InternetReachabilityVerifier.Instance.status == InternetReachabilityVerifier.Status.NetVerified);
		if (netVerified) {
			if (!endless) {
				Social.ReportScore (score, "LEADERBOARD_ID_CAMPAIGN", (bool success) => {
				});
			} else {
				Social.ReportScore (score, "LEADERBOARD_ID_ENDLESS", (bool success) => {
				});
			}
		}
		MasterAudio.PlaySoundAndForget (sounds.awardHit, 1);
	}

	/// <summary>
	/// Animated award: it staggers the award hit and record sounds 0.3 s apart, slides the record
	/// label in from one unit above, then saves and reports the score.
	/// </summary>
	IEnumerator HighScore(int score, bool endless)
	{
		yield return new WaitForSeconds(0.3f);
		DLog.Log ("Tweening new record AWARD");
		newRecordAward.IsVisible = true;

		iTween.MoveFrom (newRecordAward.gameObject, iTween.Hash (
			"position", newRecordAward.transform.position + new Vector3 (1, -1, 0),
			"time", timeForAward, "oncompletetarget", gameObject,
			"oncomplete", "PlayAnimation"));
		yield return new WaitForSeconds(0.3f);
		MasterAudio.PlaySoundAndForget (sounds.awardHit, 1);
		yield return new WaitForSeconds(0.3f);
		MasterAudio.PlaySoundAndForget (sounds.soundScoreNewHigh, 1);
		iTween.MoveFrom (newRecordLabel.gameObject, iTween.Hash (
			"position", new Vector3 (newRecordLabel.Position.x, newRecordLabel.Position.y + 1, newRecordLabel.Position.z),
			"time", timeForAwardText, "islocal", true));
		newRecordIn.Play();
		newRecordLabel.IsVisible = true;
		if (!endless) {
			GameStorage.SetValue ("HighScore", score);
		} else {
			GameStorage.SetValue ("EndlessHighScore", score);
		}

		bool netVerified = (InternetReachabilityVerifier.Instance.status == InternetReachabilityVerifier.Status.NetVerified);
		if (netVerified) {
			if (!AppOptions.endless) {
				Social.ReportScore (score, "LEADERBOARD_ID_CAMPAIGN", (bool success) => {
				});
			} else {
				Social.ReportScore (score, "LEADERBOARD_ID_ENDLESS", (bool success) => {
				});
			}
		}
		yield return null;
	}

	/// <summary>
	/// Called by name when the award's move tween completes, so the award animation starts once it
	/// has landed.
	/// </summary>
	public void PlayAnimation()
	{
		dfSpriteAnimation anim = newRecordAward.gameObject.GetComponent<dfSpriteAnimation> ();
		anim.Play ();
	}

	/// <summary>
	/// Shake tweens can leave the label off its spot, so it is put back at the position saved
	/// before shaking.
	/// </summary>
	public void ShakeComplete()
	{
		finalScoreLabel.transform.localPosition = scorePos;
	}

	public void ShareFBButtonPressed()
	{
		MasterAudio.PlaySoundAndForget (sounds.soundButtonClickMajor, 1);
		social.ShareScreenshotFB ();
		DLog.Log ("Share button pressed");
	}

	public void ShareTwitterButtonPressed()
	{
		MasterAudio.PlaySoundAndForget (sounds.soundButtonClickMajor, 1);
		social.ShareScreenshotTwitter ();
		DLog.Log ("Share button pressed");
	}

	/// <summary>
	/// Disables the GIF button block first so it cannot be used during the restart fade.
	/// </summary>
	public void TryAgainButtonPressed()
	{
		MasterAudio.PlaySoundAndForget (sounds.soundRetry, 1);
		social.gifButtonBlock.IsInteractive = false;
		StartCoroutine (FadeAndRestart ());
	}

	public void MainMenuButtonPressed()
	{
		MasterAudio.PlaySoundAndForget (sounds.soundBackToMain, 1);
		social.gifButtonBlock.IsInteractive = false;
		AppOptions.RestartingMainMenu = true;
		StartCoroutine (FadeAndBackToMenu ());
	}

	/// <summary>
	/// Restart sequence: wait for any rating flow, zoom the UI camera in and fade out the music,
	/// cover the screen, despawn pointers and pooled prefabs, restore the camera, reset via
	/// events.ResetGame, start a new game, then fade out the restart logo and turn pointers back
	/// on.
	/// </summary>
	IEnumerator FadeAndRestart()
	{
		while (waitingForRating) {
			yield return null;
		}
		highScore = false;
		GameplayManager.inGame = false;
		originalCamSize = uiCamera.orthographicSize;

		options.skipMainMenu = true;
		options.skipTutorial = true;
		AppOptions.skipMainMenuStatic = true;
		AppOptions.RestartingMainMenu = true;
		// The player's gender is saved as 0 for male and 1 otherwise so the restart can use it.
		if (AppOptions.bGlobalIsMale) {
			SPrefs.SetInt ("RestartGender", 0);
		} else {
			SPrefs.SetInt ("RestartGender", 1);
		}
		fullScreenCover.transform.localScale = new Vector3 (5, 5, 5);
		options.skipTutorial = true;
		// Zooms the UI camera toward size 0.001 over 2 s through CameraZoom.
		iTween.ValueTo (gameObject, iTween.Hash (
			"from", uiCamera.orthographicSize, "to", 0.001f, "time", 2f,
			"onupdate", "CameraZoom", "onupdatetarget", gameObject));
		lrtRestart.WhiteBackground ();
		MasterAudio.FadeAllPlaylistsToVolume(0,1);
		yield return new WaitForSeconds (1);
		MasterAudio.StopEverything ();
		finalCover.IsVisible = true;
		finalCoverIn.Play ();
		yield return new WaitForSeconds (0.5f);
		uiCop.DespawnPointers ();
		yield return new WaitForSeconds (1f);
		DLog.LogWarning ("Calling rotate tween");
		backBtn.IsVisible = false;
		fwdBtn.IsVisible = false;
		// With the screen covered, the camera rotation and size are put back before the restart
		// tweens play.
		uiCamera.transform.rotation = Quaternion.identity;
		uiCamera.orthographicSize = originalCamSize;
		gm.startingGame = false;
		lrtRestart.StartRestartTweens ();
		finalCoverOut.Play ();
		yield return new WaitForSeconds (1f);
		DLog.LogWarning ("Despawning all prefabs");
		PoolBoss.DespawnAllPrefabs ();
		DLog.Log ("controls before restart: " + AppOptions.controls);
		DLog.Log ("Ability before restart: " + AppOptions.playerSpecial);
		// Stops all running iTweens before the reset so none of them keeps moving reset objects.
		iTween.Stop ();
		yield return new WaitForSeconds(0.3f);
		auic.restarting = true;
		auic.OnGameRestart();
		DLog.Log ("Calling game reset");
		events.ResetGame ();
		gm.pc.controlsEnabled = false;
		gm.StartGame ();
		// Music volume comes back from the saved "MusicVol" setting after StopEverything and the
		// fade to 0.
		plc.PlaylistVolume = SPrefs.GetFloat ("MusicVol");
		yield return new WaitForSeconds (1f);
		yield return new WaitForSeconds (0.75f);
		DLog.Log ("Fading logo?");
		restartBgOut.Play();
		restartLogoOut.Play();
		SpriteRenderer psr = GameObject.FindGameObjectWithTag ("Player").GetComponent<SpriteRenderer> ();
		psr.enabled = false;
		yield return new WaitForSeconds(1.5f);
		uicop.EnablePointers ();
		DLog.Log("End of Restart");
	}

	/// <summary>
	/// Back-to-menu sequence: wait for any rating flow, cover the screen, stop music and tracking,
	/// reset the player and pointers, raise the reset event, rebuild the main menu, drop the intro
	/// character in and wait for its animation before uncovering.
	/// </summary>
	IEnumerator FadeAndBackToMenu()
	{
		while (waitingForRating) {
			yield return null;
		}
		finalActiveCover.gameObject.SetActive(true);
		finalActiveCoverIn.Play();
		auic.OnMainEnableRestart ();
		gm.pc.controlsEnabled = false;
		GameplayManager.inGame = false;
		gm.moreThan1stTime = true;
		originalCamSize = uiCamera.orthographicSize;
		DLog.Log ("Fade and Back Ending - " + AppOptions.bGlobalIsMale);
		if(AppOptions.bGlobalIsMale){
			SPrefs.SetInt ("RestartGender", 0);
		}else{
			SPrefs.SetInt ("RestartGender", 1);
		}
		fullScreenCover.transform.localScale = new Vector3 (5, 5, 5);
		// The ability menu is marked as restarting, sent out and cleared so it does not render
		// over the menu.
		abilityMenu.restarting = true;
		abilityMenu.AbilitiesOut (false);
		abilityMenu.ClearMenuRendering ();
		DLog.Log("Bringing in final cover");
		finalCover.IsVisible = true;
		finalCoverIn.Play ();
		MasterAudio.FadeAllPlaylistsToVolume(0,1);
		Camera.main.GetComponent<FollowCamera> ().tracking = false;
		ph.ResetPosition ();
		uiCop.DespawnPointers ();
		yield return new WaitForSeconds (1f);
		MasterAudio.StopEverything ();
		DLog.LogWarning ("Calling rotate tween");
		backBtn.IsVisible = false;
		fwdBtn.IsVisible = false;
		uiCamera.transform.rotation = Quaternion.identity;
		uiCamera.orthographicSize = originalCamSize;
		yield return new WaitForSeconds (1f);
		gm.startingGame = false;
		// The game manager is told it is going back to the menu before the reset event fires.
		gm.backToMenu = true;
		DLog.Log ("controls before restart: " + AppOptions.controls);
		DLog.Log ("Ability before restart: " + AppOptions.playerSpecial);
		iTween.Stop ();
		AppOptions.skipMainMenuStatic = false;
		DLog.Log("Calling reset game event", Color.yellow);
		events.ResetGame ();
		pb.HandleReset ();
		plc.PlaylistVolume = SPrefs.GetFloat ("MusicVol");
		// The player sprite and its "shadow1" child are hidden now and again after the reset, so
		// the menu shows only the intro character.
		SpriteRenderer psr = GameObject.FindGameObjectWithTag ("Player").GetComponent<SpriteRenderer> ();
		psr.enabled = false;
		psr.transform.Find ("shadow1").GetComponent<SpriteRenderer> ().enabled = false;
		lrt.RestartMainMenu ();
		levelMenu.ClearMenuRendering ();
		yield return new WaitForSeconds (1.0f);

		// Called directly after the menu rebuild so the intro drop starts while the cover is still
		// up.
		FinalActiveInDone();

		yield return new WaitForSeconds (0.5f);
		DLog.Log("Final cover out", Color.magenta);
		finalCoverOut.Play ();
		SpriteRenderer psr2 = GameObject.FindGameObjectWithTag ("Player").GetComponent<SpriteRenderer> ();
		psr2.enabled = false;
		psr2.transform.Find ("shadow1").GetComponent<SpriteRenderer> ().enabled = false;
		yield return new WaitForSeconds (0.5f);
		uicop.EnablePointers ();
		InControlInputAdapter.ignoreInput = false;

		// The active cover stays up until the intro character's render animation reports it is
		// done, then fades out; the character position and dropPlayed are reset for the next
		// return.
		while(!gameDr.animDone){
			yield return null;
		}

		finalActiveCoverOut.Play();
		gameCharIntro.transform.position = originalIntroPos;
		dropPlayed = false;
	}

	/// <summary>
	/// Starts the intro drop only when the menu state is not MainMenu and it has not already played
	/// for this return.
	/// </summary>
	public void FinalActiveInDone()
	{
		DLog.Log("Dropping - FinalActiveInDone. mState: " + MenuState.mState);
		if(MenuState.mState != ActiveMenu.MainMenu && !dropPlayed){
			dropPlayed = true;
			DLog.Log("Dropping - loading coroutine");
			StartCoroutine(LoadingCoroutine());
		}
	}

	/// <summary>
	/// After loadWait it resets the character's local position, loads the intro sprites for the
	/// saved gender, enables rendering, fires the "Intro" trigger and tweens the character onto the
	/// active cover using the ability menu's time and ease.
	/// </summary>
	IEnumerator LoadingCoroutine()
	{
		yield return new WaitForSeconds(loadWait);
		DLog.Log("Dropping - loading coroutine part 2");
		//load reskin here
		gameCharIntro.transform.localPosition = dropCharOrigPos;
		gameCharIntro.SetActive(true);
		if (AppOptions.bGlobalIsMale) {
			reskinScript.LoadSprites("MaleIntro");
			DLog.Log("Should be male");
        } else {
			reskinScript.LoadSprites("FemaleIntro");
			DLog.Log("Should be female");
		}
		gameDr.EnableRenderer();
		gameCharAnim.SetTrigger("Intro");

		DOTween.To(() => gameCharIntro.transform.position, x => gameCharIntro.transform.position = x,
			finalActiveCover.transform.position, abilityMenu.doTweenTime).SetEase(abilityMenu.tweenEase);
	}

	public void FinalActiveOutDone()
	{
		finalActiveCover.gameObject.SetActive(false);
	}

	/// <summary>
	/// Stops every running iTween.
	/// </summary>
	private void GameOver()
	{
		iTween.Stop();
	}

	/// <summary>
	/// Once the cover has faded out, both cover sprites are hidden.
	/// </summary>
	public void CoverOutDone()
	{
		fullScreenCover.IsVisible = false;
		finalCover.IsVisible = false;
	}

	/// <summary>
	/// Update callback for the restart zoom; it sets manager.controlCamSize before each size
	/// change.
	/// </summary>
	private void CameraZoom(float value)
	{
		manager.controlCamSize = true;
		uiCamera.orthographicSize = value;
	}

	/// <summary>
	/// Skips the reveal no matter whether skippable is set, stopping the named coroutine for the
	/// current mode and starting its Fast variant.
	/// </summary>
	public void SkipTouch(){
		if (AppOptions.enableBotStat) {
			DLog.Log ("Bot is trying to press skiptouch");
		}
		if (AppOptions.endless) {
			StopCoroutine ("EndlessScoreSequence");
			StartCoroutine (EndScoreSequenceFast ());
		} else {
			StopCoroutine ("ScoreSequence");
			StartCoroutine (ScoreSequenceFast ());
		}
	}

	public void DetectTouch()
	{
		DLog.Log ("Detected score touch && touchcount: " + touchCount);
		// Skips only when skipping is allowed, and clears skippable right away so a second touch
		// cannot start a second Fast coroutine.
		if (skippable)
		{
			DLog.Log ("Stopping sequence");
			if (AppOptions.endless) {
				StopCoroutine ("EndlessScoreSequence");
				StartCoroutine (EndScoreSequenceFast ());
			} else {
				StopCoroutine ("ScoreSequence");
				StartCoroutine (ScoreSequenceFast ());
			}
			skippable = false;
			touchCount = 0;
		}
		if(skippable)
		{
			touchCount++;
		}
	}

	/// <summary>
	/// When the final cover is fully in, the award, spinner and score background are hidden behind
	/// it.
	/// </summary>
	public void FinalCoverInDone()
	{
		newRecordAward.IsVisible = false;
		backgroundSpinner.IsVisible = false;
		scoreBackground.IsVisible = false;
	}

	/// <summary>
	/// With joystick controls, input is ignored while the end button shrinks from 1.5 times its
	/// scale to one over 0.3 s, and SizeTweenDone turns input back on. The bot event is sent once
	/// per run.
	/// </summary>
	public void ScoreButtonsTweenComplete()
	{
		if (AppOptions.controls == 1) {
			InControlInputAdapter.ignoreInput = true;
			joystickBtnEnd.transform.localScale = new Vector2(joystickBtnEnd.transform.localScale.x * 1.5f, joystickBtnEnd.transform.localScale.y * 1.5f);
			joystickBtnEnd.IsVisible = true;
			joystickBtnEnd.Focus ();
			DOTween.To (() => joystickBtnEnd.transform.localScale, x => joystickBtnEnd.transform.localScale = x, Vector3.one, 0.3f).OnComplete(SizeTweenDone);
		}
		if (AppOptions.enableBotStat && !botEventSent) {
			events.BotWasIncremented (ActiveMenu.ScoreEnd);
			botEventSent = true;
		}
	}

	private void SizeTweenDone()
	{
		InControlInputAdapter.ignoreInput = false;
	}

	/// <summary>
	/// Takes the current dialog dictionary from the object tagged "Dict"; it runs on every language
	/// change and before each scoring pass, so labels use the current language.
	/// </summary>
	private void GetStrings()
	{
		textStrings = GameObject.FindGameObjectWithTag ("Dict").GetComponent<DialogContainer> ().dialog;
	}

	/// <summary>
	/// Score text cached by Update and rebuilt only after a change; starts as "0" to match the
	/// label set in Start.
	/// </summary>
	private string score_s = "0";
}
