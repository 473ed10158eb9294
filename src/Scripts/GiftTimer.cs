/*
 * Runs a timed gift shown on the main menu, plus the Android local notifications that advertise
 * it, quest unlocks and returning to the game. Start picks a giftState from the stored LastGift
 * and AwardTime values, and Update counts the timer down until the gift becomes available. A click
 * then reveals the gift: ChooseGift picks a reward and stores it, and ApplyGift grants it and
 * starts the next timer. ScheduleLocalNotifications cancels all pending notifications and
 * reschedules them from gState, dt and the quests' unlock times. A launch from a gift notification
 * sets the static openedFromNotification flag, and the gift is then opened through a separate
 * full-screen sequence.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DarkTonic.MasterAudio;
using DG.Tweening;

public class GiftTimer : MonoBehaviour {
    public bool testingNotifications = false;
    public bool testingNoteStart = false;
    private bool giftChosen = false;
    public string noteLargeIcon;
    public string noteSmallIcon;
    public string noteSound;

    private bool inited = false;
    public UnlockManager unlockMan;
    public LogoRotateTweens lrt;
    public giftState gState;
    public dfSprite giftSprite;
    /// <summary>
    /// Vertical distance added to the gift sprite's on-screen position in Start, giving the
    /// off-screen point where moveIn starts and moveOut ends.
    /// </summary>
    public int offset;
    public MainMenuScript mm;
    public dfSprite soundSprite;

	public dfSprite openingBaseSprite;
	public dfSprite fillSprite;
	public dfSprite loadingSprite;
	public dfSprite availableSprite;
	public dfSprite openingSprite;
  
	public dfSprite rewardSprite;
	public dfSprite bubbleSprite;
    public dfSprite caratSprite;
	public dfLabel timeRemainingLabel;
	public dfLabel speechBubbleLabel;
	public dfTweenGroup rotateIn;
	public dfTweenVector3 moveIn;
	public dfTweenVector3 moveOut;
	public dfSpriteAnimation openingAnim;
	public dfTweenPlayableBase giftAnimTweenBase;
	private TimeSpan timeToAward;
	private bool giftAvailable = false;
	private bool giftChecked = false;
	public float bubbleOutTime = 3f;
	/// <summary>
	/// Hours between applying one gift and the next becoming available, passed to AddHours in
	/// CheckForGift, ApplyGift and ScheduleLocalNotifications. Update scales the fill bar against a
	/// fixed five hours, whatever this value is.
	/// </summary>
	public float giftInterval = 5f;
	private string timeText = "0";
	/// <summary>
	/// Absolute time the pending gift unlocks. It is read back from the AwardTime key, which holds
	/// this value's ToString text.
	/// </summary>
	private DateTime dt;
    [SoundGroup]
    public string availableSound;
    [SoundGroup]
    public string openSound;
    bool firstTime = false;
	private InventoryManager im;
	public GameObject[] goldRewards;
	public GameObject initialGoldReward;
	private string rewardName;
	public GameEvents events;
	public StoreScript store;
	public GameplayManager gm;
    [SoundGroup]
    public string notificationInSound = "GUI - BuySuccess1";
    [SoundGroup]
    public string giftSlideSound = "Enemy - Hit 02";

    /// <summary>
    /// Set when a gift is revealed and cleared in ApplyGift, so other classes can read it without a
    /// reference to this component.
    /// </summary>
    public static bool startWithGift = false;
	/// <summary>
	/// True only while the app was launched from a gift notification and that gift has not been
	/// dismissed. It is cleared in Awake and in DismissNoteGiftDone.
	/// </summary>
	public static bool openedFromNotification = false;
	public static bool giftOpened = false;
	private GameObject rewardObj;
	/// <summary>
	/// Reward type of the current gift, mirroring the stored RewardKey: 1 is a potion, 2 is gold
	/// and 3 is a weapon. ApplyGift and SetupGift switch on it.
	/// </summary>
	private int rewardKey;
	public bool forceAwardDebug = false;
	public bool clearGiftInfoDebug = false;
	public bool giftImminentDebug = false;

    private bool giftNotificationScheduled = false;
    private bool questNotificationScheduled = false;

// Notification Perm Window
    public dfSprite mainPermSprite;
    public dfSprite permGiftSprite;
    public dfSprite giftBackSprite;
    public dfSprite permBanner;
    public dfLabel permHeaderLabel;
    public dfLabel permDescripLabel;
    public dfLabel topLabel;
    public dfButton permExitBtn;
    public dfButton permOkButton;
    private bool waitingForPerms = false;

    public dfSprite fullScreenCover;
    public dfTweenFloat coverIn;
    public dfTweenFloat coverOut;
    public dfButton joystickBtn;


    /// <summary>
    /// Localized strings keyed by numeric id, loaded by GetStrings. A missing id leaves
    /// retrievedText null, since TryGetValue assigns default on failure.
    /// </summary>
    Dictionary<int, string> textStrings;
    string retrievedText;

    string localNote1;
    string localNote2;
    string questNote1;
    string noteTitleGift;
    string noteTitleQuest;
    string noteTitleRet;

    string retNote1;
    string retNote2;
    string retNote3;
    string retNote4;
    string retNote5;

    Vector3 initialBubbleScale;
	/// <summary>
	/// Counts how many times the available chime has played. GiftSounds stops playing it after four
	/// plays, and HandlegameReset sets it back to zero.
	/// </summary>
	public int soundPlays;
	private dfGUIManager manager;
	private bool pausedForPerms;

	public void CancelAllNotificationsGoogle()
	{
		DLog.Log ("Canceling google notifications");
		SA.Common.Pattern.Singleton<AndroidNotificationManager>.Instance.CancelAllLocalNotifications();
	}

	private void Awake()
	{
		// Statics outlive scene reloads, so the notification flag is reset before
		// OnNotificationIdLoaded can set it again during this load.
		openedFromNotification = false;
	}

    void Start()
    {
        // Pending notifications are dropped at launch. CheckForGift and the later scheduling calls
        // rebuild the ones that still apply.
        SA.Common.Pattern.Singleton<AndroidNotificationManager>.Instance.CancelAllLocalNotifications();
        // The OnNotificationIdLoaded handler is attached in OnEnable, which Unity runs before
        // Start, so any id reported by this call reaches the handler.
        SA.Common.Pattern.Singleton<AndroidNotificationManager>.Instance.LocadAppLaunchNotificationId();

        mainPermSprite.IsVisible = false;
        permGiftSprite.IsVisible = false;
        giftBackSprite.IsVisible = false;
        permHeaderLabel.IsVisible = false;
        permDescripLabel.IsVisible = false;
        permOkButton.IsVisible = false;
        permBanner.IsVisible = false;
        topLabel.IsVisible = false;

        gState = giftState.setup;
		availableSprite.IsVisible = false;
		availableSprite.IsInteractive = false;
		openingSprite.IsVisible = false;
		rewardSprite.IsVisible = false;
		loadingSprite.IsVisible = false;
		timeRemainingLabel.IsVisible = false;
		openingSprite.IsVisible = false;
		giftSprite.IsVisible = false;
		manager = GameObject.FindGameObjectWithTag ("UIManager").GetComponent<dfGUIManager> ();
		im = GameObject.FindGameObjectWithTag ("Inventory").GetComponent<InventoryManager> ();
        GetStrings();
		initialBubbleScale = bubbleSprite.transform.localScale;

		if(clearGiftInfoDebug)
		{
			ClearInfo ();
		}

		giftChecked = false;
		bubbleSprite.IsVisible = false;

		// The sprite's authored position is the on-screen resting point. It becomes the end of
		// moveIn and the start of moveOut before the sprite is pushed off screen.
		moveIn.EndValue = giftSprite.Position;
		moveOut.StartValue = giftSprite.Position;

		// Example: a sprite at y 100 with offset 200 moves to y 300, so moveIn tweens from 300 to
		// 100 and moveOut from 100 to 300.
		giftSprite.Position = new Vector3 (giftSprite.Position.x, giftSprite.Position.y + offset, giftSprite.Position.z);

		moveIn.StartValue = giftSprite.Position;
		moveOut.EndValue = giftSprite.Position;

		if (!forceAwardDebug) 
		{
			CheckForGift ();
		}
		else 
		{
			DebugForceAward ();
		}

		// NoteRegister is written by DismissNotificationPermWindow, so notification setup runs at
		// launch only once that window has been dismissed in an earlier session.
		if (GameStorage.GetValue ("NoteRegister", false))
		{
			NoteSetup ();
		}

    }

	private void OnEnable()
	{
        GameEvents.gameReset += HandlegameReset;
        GameEvents.changedLanguage += GetStrings;
        SA.Common.Pattern.Singleton<AndroidNotificationManager>.Instance.OnNotificationIdLoaded += OnNotificationIdLoaded;
    }

    private void OnDisable()
    {
        GameEvents.gameReset -= HandlegameReset;
        GameEvents.changedLanguage -= GetStrings;

    }

    /// <summary>
    /// Maps the launching notification id to an analytics label. Ids 1 and 2 are gift notes, 3 is
    /// the quest note and 6 to 10 are the retention notes scheduled in this class. An id with no
    /// case, such as 5, is logged with an empty label. An id of 0 or below means a normal launch
    /// and logs nothing.
    /// </summary>
    private void OnNotificationIdLoaded(int notificationid)
    {
        DLog.Log("App was launched with notification id: " + notificationid);

        string loggedNote = string.Empty;

        if (notificationid > 0)
        {
            switch (notificationid)
            {
                case 1:
                    loggedNote = "gift1";
                    break;
                case 2:
                    loggedNote = "gift2";
                    break;
                case 3:
                    loggedNote = "quest1";
                    break;
                case 4:
                    loggedNote = "quest2";
                    break;
                case 6:
                    loggedNote = "retention1";
                    break;
                case 7:
                    loggedNote = "retention2";
                    break;
                case 8:
                    loggedNote = "retention3";
                    break;
                case 9:
                    loggedNote = "retention4";
                    break;
                case 10:
                    loggedNote = "retention5";
                    break;
            }
            Firebase.Analytics.FirebaseAnalytics.LogEvent("notification_launch", "notification", loggedNote);
            UnityEngine.Analytics.Analytics.CustomEvent("notification_launch", new Dictionary<string, object> { { "notification", loggedNote } });
        }

        // this occurs when a gift notification launches the app
        if (
            (notificationid > 0 && notificationid < 3 && gState == giftState.available)
             || ((notificationid > 0 && notificationid < 3 && gState == giftState.first)) || testingNoteStart)
        {
            // NoteOpen is set here and cleared only in ApplyGift, so one gift can trigger the
            // notification-open path only once, even across relaunches before it is applied.
            if (!GameStorage.GetValue("NoteOpen", false))
            {
                openedFromNotification = true;
                GameStorage.SetValue("NoteOpen", true);
            }
        }
    }

    /// <summary>
    /// Caches every localized string this class uses, including the permission window labels. It is
    /// also subscribed to changedLanguage, so a language switch refreshes the cached strings.
    /// Notifications that are already scheduled keep their old text until they are rescheduled.
    /// </summary>
    void GetStrings()
    {
        textStrings = GameObject.FindGameObjectWithTag("Dict").GetComponent<DialogContainer>().dialog;
        textStrings.TryGetValue(2690, out retrievedText);
        localNote1 = retrievedText;
        textStrings.TryGetValue(2700, out retrievedText);
        localNote2 = retrievedText;
        textStrings.TryGetValue(2715, out retrievedText);
        questNote1 = retrievedText;

        textStrings.TryGetValue(7000, out retrievedText);
        retNote1 = retrievedText;
        textStrings.TryGetValue(7010, out retrievedText);
        retNote2 = retrievedText;
        textStrings.TryGetValue(7020, out retrievedText);
        retNote3 = retrievedText;
        textStrings.TryGetValue(7030, out retrievedText);
        retNote4 = retrievedText;
        textStrings.TryGetValue(7040, out retrievedText);
        retNote5 = retrievedText;

        textStrings.TryGetValue(2716, out retrievedText);
        noteTitleGift = retrievedText;
        textStrings.TryGetValue(2717, out retrievedText);
        noteTitleQuest = retrievedText;
        textStrings.TryGetValue(2718, out retrievedText);
        noteTitleRet = retrievedText;

        textStrings.TryGetValue(7210, out retrievedText);
        permDescripLabel.Text = retrievedText;
        textStrings.TryGetValue(7200, out retrievedText);
        topLabel.Text = retrievedText;
        textStrings.TryGetValue(7220, out retrievedText);
        permHeaderLabel.Text = retrievedText;
    }

    /// <summary>
    /// Lets the available chime in GiftSounds play again after a game reset.
    /// </summary>
    void HandlegameReset()
    {
        soundPlays = 0;
    }

    /// <summary>
    /// With both keys empty, the next CheckForGift treats the player as never having had a gift and
    /// offers the first-time gift.
    /// </summary>
    void ClearInfo()
	{
		DLog.Log ("Clearing gift info");
		GameStorage.SetValue ("AwardTime", string.Empty);
		GameStorage.SetValue ("LastGift", string.Empty);
		clearGiftInfoDebug = false;
	}

	/// <summary>
	/// Slides the gift onto the main menu and restores the visuals for the current gState. The
	/// joystick button is shown only when controls is 1.
	/// </summary>
	public void MoveIn()
	{
		if (AppOptions.controls == 1) 
		{
            joystickBtn.IsVisible = true;
            joystickBtn.IsInteractive = true;
		}
		else
		{
            joystickBtn.IsVisible = false;
            joystickBtn.IsInteractive = false;
        }

		DLog.Log ("gift state: " + gState.ToString());
		// A clicked gift keeps its bubble as it is. In every other state the bubble is hidden and
		// its scale restored, because BubbleOut leaves it scaled to zero.
		if (gState != giftState.clicked) 
		{
			bubbleSprite.IsVisible = false;
			bubbleSprite.transform.localScale = initialBubbleScale;
		}

		if(gState == giftState.timer)
		{
			// dt is reloaded from storage so the countdown in Update uses the persisted award
			// time, not a stale field.
			dt = Convert.ToDateTime (GameStorage.GetValue ("AwardTime", string.Empty));
			timeRemainingLabel.IsVisible = true;
		}
		StartCoroutine (GiftSounds());
		moveIn.Play ();
		giftSprite.IsVisible = true;

		if (gState == giftState.available || gState == giftState.first)
		{
			StartCoroutine (GiftAnimation ());
		}
		DLog.Log ("Is anim playing? " + giftAvailAnim.IsPlaying);

	}

	/// <summary>
	/// Waits half a second so the slide-in can progress, then activates the animation's parent
	/// object and plays the gift-available tween.
	/// </summary>
	IEnumerator GiftAnimation()
	{
		DLog.Log ("Giftanimation()", Color.magenta);
		yield return new WaitForSeconds (0.5f);
		DLog.Log ("Is thing active? " + giftAvailAnim.gameObject.activeSelf);
		DLog.Log ("Is anim playing? " + giftAvailAnim.IsPlaying);
		DLog.Log ("Is parent active? " + giftAvailAnim.transform.parent.gameObject.activeSelf + " and " + giftAvailAnim.transform.parent.gameObject.activeInHierarchy);
		giftAvailAnim.transform.parent.gameObject.SetActive (true);

		giftAnimTweenBase.Play ();
	}

	/// <summary>
	/// Checks every frame, while the main menu sits on the logo and no game, click or tutorial
	/// interrupts, whether the looping available animation is on frame giftAvailable_10. The chime
	/// plays on each frame that matches. Because the check allows soundPlays values 0 to 3, the
	/// chime plays at most four times until a game reset.
	/// </summary>
	IEnumerator GiftSounds()
	{
		DLog.Log ("GiftSounds() and state " + MenuState.mState);
		if (gState == giftState.available || gState == giftState.first) 
		{
            DLog.Log("mm: " + mm.mmState.ToString());
			while (GameplayManager.inGame != true && mm.mmState == mainMenuState.logo && gState != giftState.clicked && !Tutorial.inTutorial) 
			{
				if (availableSprite.SpriteName == "giftAvailable_10" && soundPlays <= 3) 
				{
					MasterAudio.PlaySoundAndForget (availableSound);
					soundPlays++;
				}
				yield return null;
			}
		}
	}

	public void MoveOut()
	{
		moveOut.Play ();
	}

	/// <summary>
	/// Drives the countdown only in the timer state. The label shows the Hours, Minutes and Seconds
	/// components: 1 h 5 min 3 s shows as 1:05:03.
	/// </summary>
	private void Update()
	{
		if (gState == giftState.timer) 
		{
			timeToAward = dt - DateTime.Now;
			timeText = String.Format ("{0:D1}:{1:D2}:{2:D2}", timeToAward.Hours, timeToAward.Minutes, timeToAward.Seconds);
			timeRemainingLabel.Text = timeText;

			// The fill is the elapsed share of five hours, rounded to two decimals. Example: 2 h
			// remaining gives 1 − 2/5 = 0.6.
			float fillFactor = 1 - ((float)timeToAward.TotalMilliseconds / (float)TimeSpan.FromHours (5).TotalMilliseconds);

			fillSprite.FillAmount = Mathf.Round ((fillFactor * 100)) / 100;

			// Once the award time has passed, the state moves to available. From then on MoveIn,
			// GiftSounds and GiftClick treat the gift as collectable.
			if (timeToAward.TotalSeconds <= 0) 
			{
				gState = giftState.available;
				DLog.Log ("GIFT AVAILABLE");
				giftAvailable = true;
				availableSprite.IsVisible = true;
				availableSprite.IsInteractive = true;
				openingSprite.IsVisible = false;
				rewardSprite.IsVisible = false;
				loadingSprite.IsVisible = false;
				timeRemainingLabel.IsVisible = false;
			}
		}
	}

    /// <summary>
    /// Schedules retention notes with ids 6 to 9 at 2, 5, 7 and 14 days, which is 172800, 432000,
    /// 604800 and 1209600 seconds. A fifth note at 30 days, id 10, is added only when the Monetized
    /// flag is stored. Each delay is the difference between a future date and now, passed in
    /// seconds.
    /// </summary>
    public void ScheduleNotificationRetention()
    {
        DateTime dtRet = DateTime.Now.AddDays(2);
        TimeSpan tsRetention = dtRet - DateTime.Now;
        SendNotification(noteTitleGift, retNote1, (int)tsRetention.TotalSeconds, 6);
        dtRet = DateTime.Now.AddDays(5);
        tsRetention = dtRet - DateTime.Now;
        SendNotification(noteTitleGift, retNote2, (int)tsRetention.TotalSeconds, 7);
        dtRet = DateTime.Now.AddDays(7);
        tsRetention = dtRet - DateTime.Now;
        SendNotification(noteTitleGift, retNote3, (int)tsRetention.TotalSeconds, 8);
        dtRet = DateTime.Now.AddDays(14);
        tsRetention = dtRet - DateTime.Now;
        SendNotification(noteTitleGift, retNote4, (int)tsRetention.TotalSeconds, 9);
        if (GameStorage.GetValue("Monetized", false))
        {
            dtRet = DateTime.Now.AddDays(30);
            tsRetention = dtRet - DateTime.Now;
            SendNotification(noteTitleGift, retNote5, (int)tsRetention.TotalSeconds, 10);
        }
    }

    /// <summary>
    /// For a gift date, schedules id 1 at the date and id 2 eighteen hours later. For a quest date,
    /// schedules id 3 only if the date is more than 30 minutes away.
    /// </summary>
    public void ScheduleNotification(DateTime date, bool gift)
	{
        if (!giftNotificationScheduled && gift)
        {
            TimeSpan startDif = date - DateTime.Now;
            SendNotification(noteTitleGift, localNote1, (int)startDif.TotalSeconds, 1);
            startDif = date.AddHours(18) - DateTime.Now;
            SendNotification(noteTitleGift, localNote2, (int)startDif.TotalSeconds, 2);

        }
        else if (!questNotificationScheduled && !gift)
        {
            TimeSpan questDif = date - DateTime.Now;
            TimeSpan minQuestTime = TimeSpan.FromMinutes(30);
            if (questDif > minQuestTime)
            {
                SendNotification(noteTitleQuest, questNote1, (int)questDif.TotalSeconds, 3);
            }
        }
    }

	private void CancelNotifications()
	{
        SA.Common.Pattern.Singleton<AndroidNotificationManager>.Instance.CancelAllLocalNotifications();
    }

	/// <summary>
	/// Chooses the starting gift state. An empty LastGift means the first-time gift. A gift chosen
	/// but not yet applied is rebuilt by SetupGift. A stored AwardTime gives available or timer
	/// depending on whether it has passed. With no AwardTime, a new timer starts giftInterval hours
	/// from now and is persisted.
	/// </summary>
	public void CheckForGift()
	{
		if (GameStorage.GetValue ("LastGift", string.Empty) == string.Empty) 
		{
			CancelNotifications ();
			DLog.Log ("First time gift");
			gState = giftState.first;

			DLog.Log ("FIRST TIME GIFT AVAILABLE! Gift opened? " + giftOpened,Color.red);
			availableSprite.IsVisible = true;
			availableSprite.IsInteractive = true;
			openingSprite.IsVisible = false;
			rewardSprite.IsVisible = false;
			loadingSprite.IsVisible = false;
			timeRemainingLabel.IsVisible = false;
		}
		else
		{
			DLog.Log ("Not first time gift, check for other states");

			// gState is clicked here only if ChooseGift already ran on this component. SetupGift
			// then relies on the rewardKey and rewardObj it left behind.
			if (gState == giftState.clicked) 
			{
				DLog.Log ("Gift opened is true",Color.red);
				SetupGift ();
			} 
			else 
			{
                DLog.Log("Gift state is not clicked. Checking for imminent debug.");
				// Debug path: the award time is stored one minute ahead, so the countdown can be
				// watched quickly.
				if(giftImminentDebug)
				{
                    DLog.Log("Imminent debug.");
					TimeSpan oneMinute = TimeSpan.FromMinutes (1);
					DateTime testNow = DateTime.Now + oneMinute;
					GameStorage.SetValue ("AwardTime", testNow.ToString());
					gState = giftState.timer;
				}
				else if (GameStorage.GetValue ("AwardTime", string.Empty) != string.Empty) {
					DLog.Log("Award time found: " + GameStorage.GetValue("AwardTime", string.Empty));
					dt = Convert.ToDateTime (GameStorage.GetValue ("AwardTime", string.Empty));
					timeToAward = dt - DateTime.Now;
					timeText = String.Format ("{0:D2}:{1:D2}:{2:D2}", timeToAward.Hours, timeToAward.Minutes, timeToAward.Seconds);
					DLog.Log ("Time to award is: " + timeText,Color.red);
					// Example: an AwardTime five minutes in the past gives a negative span, so the
					// gift shows as available immediately.
					if (timeToAward.TotalMilliseconds <= 0) {
						DLog.Log ("GIFT AVAILABLE! Gift opened? " + giftOpened,Color.red);
						gState = giftState.available;
						availableSprite.IsVisible = true;
						availableSprite.IsInteractive = true;
						openingSprite.IsVisible = false;
						rewardSprite.IsVisible = false;
						loadingSprite.IsVisible = false;
						timeRemainingLabel.IsVisible = false;	
					} else {
						gState = giftState.timer;
						DLog.Log ("Gift not available. Setting state to timer;",Color.red);

						availableSprite.IsVisible = false;
						availableSprite.IsInteractive = false;
						loadingSprite.IsVisible = true;
						openingSprite.IsVisible = false;
						rewardSprite.IsVisible = false;
						timeRemainingLabel.IsVisible = true;
					}

				}
				else
				{
					DLog.Log ("Does not have award key",Color.red);
					gState = giftState.timer;
					dt = DateTime.Now;
					dt = dt.AddHours (giftInterval);
					GameStorage.SetValue ("AwardTime", dt.ToString ());
					DLog.Log("Award time: " + dt.ToString());
					timeToAward = dt - DateTime.Now;
					timeText = String.Format ("{0:D2}:{1:D2}:{2:D2}", timeToAward.Hours, timeToAward.Minutes, timeToAward.Seconds);

					availableSprite.IsVisible = false;
					availableSprite.IsInteractive = false;
					loadingSprite.IsVisible = true;
					openingSprite.IsVisible = false;
					rewardSprite.IsVisible = false;
					DLog.Log ("!gamestorage, timeremaining = true");
					timeRemainingLabel.IsVisible = true;
				}
			}
		}

		DLog.Log ("At the end, giftstate is set to: " + gState.ToString());
		giftChecked = true;
		return;
	}

	/// <summary>
	/// Opens the gift when it is available or first-time. ChooseGift, called inside GiftReveal,
	/// moves the state to clicked, so later clicks only reach the controller branch.
	/// </summary>
	public void GiftClick()
	{
        DLog.Log("Gift Click function");
        // With controller input, clicking an already opened gift reopens its reward bubble.
        if (AppOptions.controls == 1 && gState == giftState.clicked)
        {
            BackgroundClick();
        }

        if (gState == giftState.available || gState == giftState.first)
        {
            // Sends the stored presentation count to both analytics services, then resets it for
            // the next gift.
            Firebase.Analytics.FirebaseAnalytics.LogEvent("giftCollected", "timesPresented", SPrefs.GetInt("TimesGiftPresented"));
            UnityEngine.Analytics.Analytics.CustomEvent("giftCollected", new Dictionary<string, object>
            {
                { "timesPresented", SPrefs.GetInt("TimesGiftPresented") }
            });
            SPrefs.SetInt("TimesGiftPresented", 0);
            MasterAudio.PlaySoundAndForget(openSound);
            StartCoroutine(GiftReveal());
		}

        if (AppOptions.controls == 1)
        {
            joystickBtn.Focus();
        }
    }

	/// <summary>
	/// Shows the opening animation and picks the reward at once. Because StartCoroutine runs this
	/// body up to its first yield, rewardKey and the reward text are set before the caller
	/// continues.
	/// </summary>
	IEnumerator GiftReveal()
	{
		openingSprite.IsVisible = true;
		rewardSprite.IsVisible = true;
		availableSprite.IsVisible = false;
		availableSprite.IsInteractive = false;
		openingBaseSprite.IsVisible = true;
		openingAnim.Play ();
		startWithGift = true;
		giftOpened = true;
		DLog.Log ("Gift opened: " + giftOpened);
		ChooseGift ();
		yield return new WaitForSeconds (1f);
        // Clear Notifications
        CancelNotifications();
        SA.Common.Pattern.Singleton<AndroidNotificationManager>.Instance.CancelAllLocalNotifications();

		ScheduleLocalNotifications ();

		// A gift opened from a notification is shown by the full-screen sequence, so the menu
		// bubble is skipped.
		if (!openedFromNotification)
		{
			bubbleSprite.IsVisible = true;
			rotateIn.Play ();
			coverOut.Play ();
			iTween.ScaleFrom (bubbleSprite.gameObject, Vector3.zero, 0.3f);
			StartCoroutine ("BubbleOutWait");
		}
	}

	/// <summary>
	/// Hides the reward bubble three seconds after it appears, unless BubbleOut stops this
	/// coroutine first.
	/// </summary>
	IEnumerator BubbleOutWait()
	{
		yield return new WaitForSeconds (3f);
		BubbleClick ();
	}

	/// <summary>
	/// Reopens the reward bubble if it is hidden. ScaleTo is used because BubbleOut left the bubble
	/// at zero scale.
	/// </summary>
	public void BackgroundClick()
	{
		DLog.Log ("Background Click");
		if (bubbleSprite.IsVisible == false) 
		{
			DLog.Log ("Background Click inside if");
			bubbleSprite.IsVisible = true;
			rotateIn.Play ();
			coverOut.Play ();
			iTween.ScaleTo (bubbleSprite.gameObject, initialBubbleScale, 0.3f);
			StartCoroutine ("BubbleOutWait");
		}
	}

	public void BubbleClick()
	{
		DLog.Log ("BubbleClick()");
		StartCoroutine (BubbleOut ());
	}

	/// <summary>
	/// StopCoroutine by name works only because BubbleOutWait is always started with its string
	/// name. Waiting 0.35 s lets the 0.3 s shrink finish before the bubble is hidden.
	/// </summary>
	IEnumerator BubbleOut()
	{
		StopCoroutine ("BubbleOutWait");
		DLog.Log ("BubbleOut");
		iTween.ScaleTo (bubbleSprite.gameObject, Vector3.zero, 0.3f);
		yield return new WaitForSeconds (0.35f);
		bubbleSprite.IsVisible = false;
	}

	public void AcceptNotifications()
	{
	}

	/// <summary>
	/// Only the visuals and giftAvailable change here; gState keeps the value Start gave it.
	/// </summary>
	void DebugForceAward()
	{
		DLog.Log ("GIFT AVAILABLE From DEBUG");
		giftAvailable = true;
		availableSprite.IsVisible = true;
		availableSprite.IsInteractive = true;
		openingSprite.IsVisible = false;
		rewardSprite.IsVisible = false;
		loadingSprite.IsVisible = false;
		timeRemainingLabel.IsVisible = false;
		return;
	}

	/// <summary>
	/// Picks the reward once per gift and persists it under GiftChosen, RewardKey and
	/// RewardInnerKey. A relaunch before ApplyGift then restores the same reward through the else
	/// branch.
	/// </summary>
	void ChooseGift()
	{
		DLog.Log ("Gift chosen? " + GameStorage.GetValue("GiftChosen","No"));
		DLog.Log ("Reward Key: " + GameStorage.GetValue ("RewardKey", "None"));
		DLog.Log ("Inner Key: " + GameStorage.GetValue ("RewardInnerKey", "None"));
		if (GameStorage.GetValue ("GiftChosen", false) == false)
		{
			// Random.Range with int bounds excludes the upper bound, so the roll is 1 to 7. Roll 1
			// gives the fixed initial gold reward, roll 2 a random potion, and rolls 3 to 7 a
			// random gold amount: 5 chances in 7.
			int giftCategory = UnityEngine.Random.Range (1, 8);
			DLog.Log ("Gift Category: " + giftCategory);
			// The first-time gift always takes the fixed initial gold reward.
			if (gState == giftState.first)
			{
				DLog.Log ("First time random number applied");
				giftCategory = 1;
				firstTime = false;
			}

			if (giftCategory == 1)
			{
				GameStorage.SetValue ("RewardKey", 2);
				rewardKey = 2;
				rewardObj = initialGoldReward;
				// When the gift is opened from a notification, the full-screen sprite and name
				// label are filled here as well, ready for OpenGiftFromNotification to fade them
				// in.
				if (openedFromNotification) 
				{
					noteGiftReward.SpriteName = rewardObj.GetComponent<GoldRewardAmount> ().spriteName;
                    DLog.Log("reward sprite name: " + rewardObj.GetComponent<GoldRewardAmount>().spriteName);
                    DLog.Log("gift sprite name: " + noteGiftReward.SpriteName);
				}
				rewardSprite.SpriteName = rewardObj.GetComponent<GoldRewardAmount> ().spriteName;
				rewardSprite.Size = new Vector2 (34f, 38f);
				DLog.Log ("Applying gift string key: " + rewardObj.GetComponent<GoldRewardAmount> ().nameKey, Color.magenta);
				textStrings.TryGetValue (rewardObj.GetComponent<GoldRewardAmount>().nameKey, out retrievedText);
				if (openedFromNotification) 
				{
					noteItemNameLbl.Text = retrievedText;
				}
				rewardName = retrievedText;
			}
			else if (giftCategory < 3)
			{
				GameStorage.SetValue ("RewardKey", 1);
				rewardKey = 1;
				int randomPotionIndex = UnityEngine.Random.Range (0,store.potionList.Count);
				GameStorage.SetValue ("RewardInnerKey", randomPotionIndex);
				rewardObj = store.potionList [randomPotionIndex]; 
				if (openedFromNotification) 
				{
					noteGiftReward.SpriteName = rewardObj.GetComponent<PickupStats> ().spriteName;
				}

				rewardSprite.SpriteName = rewardObj.GetComponent<PickupStats> ().spriteName;
				rewardSprite.Size = new Vector2 (40f, 44f);
				textStrings.TryGetValue (rewardObj.GetComponent<PickupStats>().nameKey, out retrievedText);
				if (openedFromNotification) 
				{
					noteItemNameLbl.Text = retrievedText;
				}
				rewardName = retrievedText;
				DLog.Log ("Potion reward key: " + rewardObj.GetComponent<PickupStats> ().nameKey);
				DLog.Log ("Potion reward name: " + rewardName);
			}
			else if (giftCategory < 8)
			{
				GameStorage.SetValue ("RewardKey", 2);
				rewardKey = 2;
				int randomGoldIndex = UnityEngine.Random.Range (0, goldRewards.Length);
				GameStorage.SetValue ("RewardInnerKey", randomGoldIndex);
				rewardObj = goldRewards [randomGoldIndex]; 
				if (openedFromNotification) 
				{
					noteGiftReward.SpriteName = rewardObj.GetComponent<GoldRewardAmount> ().spriteName;
				}
				rewardSprite.SpriteName = rewardObj.GetComponent<GoldRewardAmount> ().spriteName;
				textStrings.TryGetValue (rewardObj.GetComponent<GoldRewardAmount>().nameKey, out retrievedText);
				if (openedFromNotification) 
				{
					noteItemNameLbl.Text = retrievedText;
				}
				rewardName = retrievedText;

				}
			else if (giftCategory == 8)
			{
				GameStorage.SetValue ("RewardKey", 3);
				rewardKey = 3;
				int randomIndex = UnityEngine.Random.Range (0,store.potionList.Count);
				GameStorage.SetValue ("RewardInnerKey", randomIndex);
				rewardObj = store.weaponList [randomIndex]; 
				if (openedFromNotification) 
				{
					noteGiftReward.SpriteName = rewardObj.GetComponent<WeaponStats> ().spriteName;
				}
				rewardSprite.SpriteName = rewardObj.GetComponent<WeaponStats> ().spriteName;
				textStrings.TryGetValue (rewardObj.GetComponent<WeaponStats>().nameKey, out retrievedText);
				if (openedFromNotification) 
				{
					noteItemNameLbl.Text = retrievedText;
				}
				rewardName = retrievedText;
			}

			// The bubble text is the two localized halves around the reward name, with dfLabel
			// color markup highlighting the name in red.
			textStrings.TryGetValue (2230, out retrievedText);
			string firstString = retrievedText;
			textStrings.TryGetValue (2240, out retrievedText);
			string secondString = retrievedText;
			speechBubbleLabel.Text = firstString + " [color red]" + rewardName + "[color]" + secondString;
			gState = giftState.clicked;
			// Marking the gift as chosen stops a relaunch from rolling a different reward.
			// ApplyGift clears this flag.
			GameStorage.SetValue ("GiftChosen", true);
		} 
		else 
		{
			// Rebuilds the stored reward from its type and index. A missing RewardInnerKey
			// defaults to index 0.
			switch(GameStorage.GetValue ("RewardKey",1))
			{
			case 1:
				rewardKey = 1;
				rewardObj = store.potionList [GameStorage.GetValue ("RewardInnerKey", 0)];
				if (openedFromNotification) 
				{
					noteGiftReward.SpriteName = rewardObj.GetComponent<PickupStats> ().spriteName;
				}
				rewardSprite.SpriteName = rewardObj.GetComponent<PickupStats> ().spriteName;
				rewardSprite.Size = new Vector2 (40f, 44f);
				textStrings.TryGetValue (rewardObj.GetComponent<PickupStats>().nameKey, out retrievedText);
				if (openedFromNotification) 
				{
					noteItemNameLbl.Text = retrievedText;
				}
				rewardName = retrievedText;
				DLog.Log ("Potion reward key: " + rewardObj.GetComponent<PickupStats> ().nameKey);
				DLog.Log ("Potion reward name: " + rewardName);
				break;
			case 2:
				rewardKey = 2;
				rewardObj = goldRewards [GameStorage.GetValue ("RewardInnerKey", 0)];
				if (openedFromNotification) 
				{
					noteGiftReward.SpriteName = rewardObj.GetComponent<GoldRewardAmount> ().spriteName;
				}
				rewardSprite.SpriteName = rewardObj.GetComponent<GoldRewardAmount> ().spriteName;
				textStrings.TryGetValue (rewardObj.GetComponent<GoldRewardAmount>().nameKey, out retrievedText);
				if (openedFromNotification) 
				{
					noteItemNameLbl.Text = retrievedText;
				}
				rewardName = retrievedText;
				break;
			case 3:
				rewardKey = 3;
				rewardObj = store.weaponList [GameStorage.GetValue ("RewardInnerKey", 0)];
				if (openedFromNotification) 
				{
					noteGiftReward.SpriteName = rewardObj.GetComponent<WeaponStats> ().spriteName;
				}
				rewardSprite.SpriteName = rewardObj.GetComponent<WeaponStats> ().spriteName;
				textStrings.TryGetValue (rewardObj.GetComponent<WeaponStats>().nameKey, out retrievedText);
				if (openedFromNotification) 
				{
					noteItemNameLbl.Text = retrievedText;
				}
				rewardName = retrievedText;
				break;
			}

			textStrings.TryGetValue (2230, out retrievedText);
			string firstString = retrievedText;
			textStrings.TryGetValue (2240, out retrievedText);
			string secondString = retrievedText;
			speechBubbleLabel.Text = firstString + " [color red]" + rewardName + "[color]" + secondString;
			gState = giftState.clicked;
		}
	}

	/// <summary>
	/// Restores the opened-gift visuals after a reload, using the rewardKey and rewardObj left by
	/// ChooseGift, and fills the bubble text the same way.
	/// </summary>
	void SetupGift()
	{
		timeRemainingLabel.IsVisible = false;
		openingSprite.IsVisible = true;
		rewardSprite.IsVisible = true;
		availableSprite.IsVisible = false;
		availableSprite.IsInteractive = false;
		openingAnim.Play ();
		startWithGift = true;
		giftOpened = true;

		bubbleSprite.IsVisible = true;
		switch (rewardKey) 
		{
		case 1:
			DLog.Log ("case 1");
			textStrings.TryGetValue (rewardObj.GetComponent<PickupStats>().nameKey, out retrievedText);
			rewardName = retrievedText;
			rewardSprite.SpriteName = rewardObj.GetComponent<PickupStats> ().spriteName;
			break;
		case 2:
			DLog.Log ("case 2");
			textStrings.TryGetValue (rewardObj.GetComponent<GoldRewardAmount>().nameKey, out retrievedText);
			rewardName = retrievedText;
			rewardSprite.SpriteName = rewardObj.GetComponent<GoldRewardAmount> ().spriteName;
			DLog.Log ("Sprite should be: " + rewardObj.GetComponent<GoldRewardAmount> ().spriteName);
			break;
		case 3:
			DLog.Log ("case 3");
			textStrings.TryGetValue (rewardObj.GetComponent<WeaponStats>().nameKey, out retrievedText);
			rewardName = retrievedText;
			rewardSprite.SpriteName = rewardObj.GetComponent<WeaponStats> ().spriteName;
			break;
		}

		textStrings.TryGetValue (2230, out retrievedText);
		string firstString = retrievedText;
		textStrings.TryGetValue (2240, out retrievedText);
		string secondString = retrievedText;
		speechBubbleLabel.Text = firstString + " [color red]" + rewardName + "[color]" + secondString;

	}

	/// <summary>
	/// Grants the current reward and restarts the cycle. LastGift is written first, so later
	/// CheckForGift calls never return to the first-time path.
	/// </summary>
	public void ApplyGift()
	{
        DLog.Log ("Calling apply gift");
		GameStorage.SetValue ("LastGift", DateTime.Now.ToString());
		DLog.Log ("Last gift? : " + GameStorage.GetValue("LastGift",string.Empty),Color.red);
		switch(rewardKey)
		{
		case 1:
			DLog.Log ("applying gift 1 (potion)");
			// A potion becomes an inventory item through its pickup code.
			im.AddItem (rewardObj.GetComponent<PickupStats> ().inventoryPickupCode);
			DLog.Log ("Inventory should hold : " + InventoryManager.heldItems [1]);
			break;
		case 2:
			DLog.Log ("applying gift 2 (gold)");
			int goldBefore = SPrefs.GetInt ("dk_coins");
			DLog.Log ("Player gold before award: " + goldBefore);
			DLog.Log ("Reward obj name: " + rewardObj.name);
			int giftAmount = rewardObj.GetComponent<GoldRewardAmount> ().amount;
			// Gold is added straight to the stored coin total, then the currency event fires and
			// the earned amount goes to analytics.
			SPrefs.SetInt ("dk_coins", SPrefs.GetInt ("dk_coins") + giftAmount);
			events.CurrencyChangedNoUpdate ();
            Firebase.Analytics.FirebaseAnalytics.LogEvent(Firebase.Analytics.FirebaseAnalytics.EventEarnVirtualCurrency, new Firebase.Analytics.Parameter[]
            {
                new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterVirtualCurrencyName, "coins"),
                new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterValue, (long)giftAmount),
            });
            break;
		case 3:
			DLog.Log("applying gift 3 (weapon)");
			// A weapon reward is handed over as the starting weapon for the next run.
			gm.startingWeapon = rewardObj;
				break;

		}
		rewardObj = new GameObject ();
		giftAvailable = false;
		giftOpened = false;
		availableSprite.IsVisible = false;
		availableSprite.IsInteractive = false;
		loadingSprite.IsVisible = true;
		openingSprite.IsVisible = false;
		rewardSprite.IsVisible = false;
		timeRemainingLabel.IsVisible = false;
		gState = giftState.timer;
		// dt still holds the previous award time here. When that time is not later than now,
		// ScheduleLocalNotifications falls back to now plus giftInterval, the same time dt is
		// given just below.
		ScheduleLocalNotifications ();
		dt = DateTime.Now;
		DLog.Log ("Now: " + dt.ToString());
		dt = dt.AddHours (giftInterval);
		DLog.Log ("Now + interval(" + giftInterval + "): " + dt.ToString());
		GameStorage.SetValue ("AwardTime", dt.ToString());
		DLog.Log ("DT scheduled: " + dt.ToString());
		timeToAward = dt - DateTime.Now;
		DLog.Log ("timeToAward: " + timeToAward.ToString());
		timeText = String.Format ("{0:D2}:{1:D2}:{2:D2}", timeToAward.Hours, timeToAward.Minutes, timeToAward.Seconds);
		DLog.Log ("Applying gift and next gift in : " + timeText);

		bubbleSprite.IsVisible = true;
		bubbleSprite.transform.localScale = initialBubbleScale;
		startWithGift = false;
		// Clearing these flags lets the next gift roll a new reward and lets a later gift
		// notification open it again through the notification path.
		GameStorage.SetValue ("GiftChosen", false);
		GameStorage.SetValue ("NoteOpen", false);

	}

    /// <summary>
    /// Runs at launch once notifications are registered. Retention notes are scheduled only when
    /// the retNotes option is on.
    /// </summary>
    void NoteSetup()
    {
        ScheduleLocalNotifications();
        if (AppOptions.retNotes)
        {
            ScheduleNotificationRetention();
        }
    }

    /// <summary>
    /// Grows the permission window out of the gift sprite's spot. It starts at 32 by 32 and tweens
    /// back to its authored size and position over 0.4 s. The cover and window are placed one and
    /// two steps above the scores button. The banner and labels then fade in, staggered by 0.25 s
    /// steps.
    /// </summary>
    IEnumerator NoteRegister()
    {
        fullScreenCover.ZOrder = lrt.btnScores.ZOrder + 1;
        mainPermSprite.ZOrder = lrt.btnScores.ZOrder + 2;
        waitingForPerms = true;
        fullScreenCover.IsVisible = true;
        coverIn.Play();
        Vector2 permOrigSize = mainPermSprite.Size;
        mainPermSprite.Size = new Vector2(32, 32);
        Vector3 permOrigPos = mainPermSprite.Position;
        mainPermSprite.Position = giftSprite.Position;
        float bannerOrigSize = permBanner.Width;
        permBanner.Width = 50;

        permBanner.Opacity = 0f;
        permBanner.IsVisible = true;
        mainPermSprite.Opacity = 0f;
        mainPermSprite.IsVisible = true;
        giftBackSprite.Opacity = 0f;
        giftBackSprite.IsVisible = true;

        DOTween.To(() => mainPermSprite.Opacity, x => mainPermSprite.Opacity = x, 1f, 0.4f);
        DOTween.To(() => mainPermSprite.Size, x => mainPermSprite.Size = x, permOrigSize, 0.4f);
        DOTween.To(() => mainPermSprite.Position, x => mainPermSprite.Position = x, permOrigPos, 0.4f);

        permHeaderLabel.Opacity = 0f;
        permHeaderLabel.IsVisible = true;
        permGiftSprite.Opacity = 0f;
        permGiftSprite.IsVisible = true;
        topLabel.Opacity = 0f;
        topLabel.IsVisible = true;
        DOTween.To(() => giftBackSprite.Opacity, x => giftBackSprite.Opacity = x, 1f, 0.4f);
        DOTween.To(() => permGiftSprite.Opacity, x => permGiftSprite.Opacity = x, 1f, 0.4f);

        DOTween.To(() => topLabel.Opacity, x => topLabel.Opacity = x, 1f, 0.4f);
        DOTween.To(() => permBanner.Opacity, x => permBanner.Opacity = x, 1f, 0.25f);
        yield return new WaitForSeconds(.25f);
        DOTween.To(() => permBanner.Width, x => permBanner.Width = x, bannerOrigSize, 0.4f);
        DOTween.To(() => permHeaderLabel.Opacity, x => permHeaderLabel.Opacity = x, 1f, 0.4f);
        yield return new WaitForSeconds(.25f);
        permDescripLabel.Opacity = 0f;
        permDescripLabel.IsVisible = true;
        permOkButton.Opacity = 0f;
        permOkButton.IsVisible = true;
        DOTween.To(() => permDescripLabel.Opacity, x => permDescripLabel.Opacity = x, 1f, 0.4f);
        DOTween.To(() => permOkButton.Opacity, x => permOkButton.Opacity = x, 1f, 0.4f);
    }

    private void OnApplicationFocus()
    {
    }

    /// <summary>
    /// Storing NoteRegister makes Start run NoteSetup on later launches. All pending notifications
    /// are then rebuilt, and the reward bubble is shown as it is after a normal reveal.
    /// </summary>
    public void DismissNotificationPermWindow()
    {
        GameStorage.SetValue("NoteRegister", true);
        DOTween.To(() => mainPermSprite.Opacity, x => mainPermSprite.Opacity = x, 0f, 0.4f);
        CancelNotifications();
        ScheduleLocalNotifications();
        bubbleSprite.IsVisible = true;
        rotateIn.Play();
        coverOut.Play();
        iTween.ScaleFrom(bubbleSprite.gameObject, Vector3.zero, 0.3f);
        StartCoroutine("BubbleOutWait");
		waitingForPerms = false;
    }

    public void CoverOutDone()
    {
        fullScreenCover.IsVisible = false;
    }

	private void ClearBadges()
	{
    }

	/// <summary>
	/// Cancels every pending local notification, then reschedules the gift pair and the quest note
	/// from the current state, so the same ids are never scheduled twice.
	/// </summary>
	public void ScheduleLocalNotifications()
	{
		bool forceNotes = false;
		forceNotes = true;

		if (GameStorage.GetValue ("NoteRegister", false) || forceNotes) 
		{
			DLog.Log("Gift - ScheduleLocalNotifications()");
			DLog.Log ("Gift - Canceling all notifications - Google");
			CancelAllNotificationsGoogle ();

            // The gift notes are rescheduled only while the timer runs. Example: dt three hours
            // ahead gives id 1 in 10800 s and id 2 in 75600 s, which is 21 hours.
            if (gState == giftState.timer)
            {
                // Refresh gift notifications
                DateTime noteDt = dt > DateTime.Now ? dt : DateTime.Now.AddHours(giftInterval);
                TimeSpan tsBetweenGifts = noteDt - DateTime.Now;

				DLog.Log ("Gift - Note timespan seconds: " + tsBetweenGifts.Seconds.ToString());
				DLog.Log ("Gift - Note timespan total seconds: " + tsBetweenGifts.TotalSeconds.ToString());
				DLog.Log ("Gift - When? " + (DateTime.Now + tsBetweenGifts).ToString());
                                SendNotification(noteTitleGift, localNote1, (int)tsBetweenGifts.TotalSeconds, 1);
                                tsBetweenGifts = noteDt.AddHours(18) - DateTime.Now;
                                SendNotification(noteTitleGift, localNote2, (int)tsBetweenGifts.TotalSeconds, 2);
            }
            // Check for unlock quests
            List<DateTime> dts = new List<DateTime>();
            if (unlockMan.availableQuests[0].locked && unlockMan.availableQuests[0].unlockDT > DateTime.Now)
            {
				DLog.Log ("Quest 1 locked in clean up dupes");
                dts.Add(unlockMan.availableQuests[0].unlockDT);
				 }
            else
            {
				DLog.Log ("Quest 1 apparently not locked");
				DLog.Log ("Locked? " + unlockMan.availableQuests [0].locked);
				DLog.Log ("unlockDT: " + unlockMan.availableQuests [0].unlockDT + " Now: " + DateTime.Now);
				DLog.Log (">? " + (unlockMan.availableQuests [0].unlockDT > DateTime.Now ));
            }
            if (unlockMan.availableQuests[1] != null && unlockMan.availableQuests[1].locked && unlockMan.availableQuests[1].unlockDT > DateTime.Now)
            {
				DLog.Log ("Quest 2 locked in clean up dupes");
				dts.Add(unlockMan.availableQuests[1].unlockDT);

            }
            if (unlockMan.availableQuests[2] != null && unlockMan.availableQuests[2].locked && unlockMan.availableQuests[2].unlockDT > DateTime.Now)
            {
				DLog.Log ("Quest 3 locked in clean up dupes");
                dts.Add(unlockMan.availableQuests[2].unlockDT);
            }

            DateTime min = DateTime.MinValue;
            DLog.Log("dts count: " + dts.Count);
            if (dts.Count > 0)
            {
                // If quests are locked then schedule notifications for the next
                // one that unlocks
                if (dts.Count > 1)
                {
                    // The earliest unlock time wins, so only the next quest to unlock gets a
                    // notification.
                    min = dts.Min();
                }
                else if (dts.Count == 1)
                {
                    min = dts[0];
                }

                DLog.Log("min: " + min);
                if (min > DateTime.Now)
                {
                    TimeSpan questDif = min - DateTime.Now;
                    TimeSpan minQuestTime = TimeSpan.FromMinutes(30);
                    // A quest unlocking within 30 minutes gets no notification.
                    if (questDif > minQuestTime)
                    {
                        SendNotification(noteTitleQuest, questNote1, (int)questDif.TotalSeconds, 3);
                    }
                }
            }
        }
    }

	/// <summary>
	/// Re-enables both play buttons after 1.5 seconds.
	/// </summary>
	IEnumerator Wait()
	{
		yield return new WaitForSeconds (1.5f);
		lrt.btnPlay.IsInteractive = true;
		lrt.btnPlayFast.IsInteractive = true;
	}

    /// <summary>
    /// Test delays come from a persisted counter that grows by 30 on every call: 30, 60, 90 and so
    /// on. Each test notification therefore fires 30 seconds after the previous one, even across
    /// launches.
    /// </summary>
    int GenerateQuickNotes()
    {
        int lastValue = GameStorage.GetValue("LastNoteTime", 0);
        lastValue += 30;
        GameStorage.SetValue("LastNoteTime", lastValue);
        return lastValue;

    }

    /// <summary>
    /// Schedules one notification with the given id and a delay in seconds, using the icons and
    /// sound configured in the inspector. When testingNotifications is on, the delay is replaced by
    /// the quick test delay.
    /// </summary>
    void SendNotification(string title, string message, int delay, int id)
    {
        if (testingNotifications)
        {
            delay = GenerateQuickNotes();
        }

        AndroidNotificationBuilder notificationBuilder = new AndroidNotificationBuilder(id, title, message, delay);
        notificationBuilder.SetLargeIcon(noteLargeIcon);

        notificationBuilder.SetIconName(noteSmallIcon);
        notificationBuilder.SetVibration(true);
        notificationBuilder.SetSoundName(noteSound);

        SA.Common.Pattern.Singleton<AndroidNotificationManager>.Instance.ScheduleLocalNotification(notificationBuilder);
    }

	public dfSprite backgroundHolder;
	public dfSprite headerBanner;
	public dfSprite giftAvailSprite;
	public dfSprite giftOpeningSprite;
	public dfSprite giftOpenCover;
	public dfSprite fromNoteGiftBase;
	public dfSprite noteGiftBackground;
	public dfSprite noteGiftReward;
	public dfSprite noteGiftSeqBase;
	public dfSpriteAnimation giftAvailAnim;
	public dfSpriteAnimation giftOpeningAnim;
	public dfLabel noteTopLabel;
	public dfLabel noteItemNameLbl;
	public dfLabel noteStartLabel;
	public float xOffset;


	/// <summary>
	/// Starts the full-screen presentation of a gift opened from a notification. The presentation
	/// count is reported to analytics and reset. Controller input stays blocked until the gift has
	/// slid in.
	/// </summary>
	public void BringInNotificationGift()
	{
		Firebase.Analytics.FirebaseAnalytics.LogEvent("giftCollected", "timesPresented", SPrefs.GetInt("TimesGiftPresented"));
		UnityEngine.Analytics.Analytics.CustomEvent("giftCollected", new Dictionary<string, object>
        {
            { "timesPresented", SPrefs.GetInt("TimesGiftPresented") }
        });
		SPrefs.SetInt("TimesGiftPresented", 0);
		if(AppOptions.controls == 1)
		{
			InControlInputAdapter.blockPresses = true;
			InControlInputAdapter.ignoreInput = true;
		}

		MenuState.UpdateMenuState(ActiveMenu.NotificationGift, null);

		fromNoteGiftBase.enabled = true;
		giftOpeningSprite.IsVisible = false;
		backgroundHolder.enabled = true;
		backgroundHolder.IsVisible = true;
		backgroundHolder.Opacity = 0f;
		giftOpenCover.IsVisible = true;
		giftOpenCover.Opacity = 0f;
		noteGiftBackground.IsVisible = false;
		headerBanner.IsVisible = true;
		headerBanner.Opacity = 0f;
		noteTopLabel.Text = string.Empty;
		noteStartLabel.Opacity = 0f;
		noteItemNameLbl.Opacity = 0f;
		StartCoroutine (MidNoteGiftSeq ());
	}

	/// <summary>
	/// Fades the cover to 0.9, waits half a second, then fades the gift panel in. The panel slides
	/// in from its left anchor: with From, the tween starts at its position offset by xOffset and
	/// ends where it already sits.
	/// </summary>
	IEnumerator MidNoteGiftSeq()
	{
		MasterAudio.PlaySoundAndForget (notificationInSound);

		giftAvailSprite.IsVisible = true;
		noteGiftSeqBase.IsVisible = true;
		noteGiftSeqBase.Opacity = 0f;
		Vector3 pos = noteGiftSeqBase.Position;
		noteGiftSeqBase.Anchor = dfAnchorStyle.Left;
		DOTween.To(() => giftOpenCover.Opacity, x => giftOpenCover.Opacity = x, 0.9f, 0.3f);
		yield return new WaitForSeconds (0.5f);
		DOTween.To(() => noteGiftSeqBase.Opacity, x => noteGiftSeqBase.Opacity = x, 1f, 0.3f);
		DOTween.To(()=> noteGiftSeqBase.Position, x=> noteGiftSeqBase.Position =x, pos + new Vector3(xOffset,0,0), 0.5f).From ().SetEase (Ease.OutQuad);
		yield return new WaitForSeconds (0.1f);
		MasterAudio.PlaySoundAndForget (giftSlideSound);
		if(AppOptions.controls == 1)
		{
			events.ReadyButtons (ActiveMenu.NotificationGift);
			InControlInputAdapter.blockPresses = false;
			InControlInputAdapter.ignoreInput = false;
		}
	}

	/// <summary>
	/// Reveals the text one character per 0.01 s wait. Each wait ends on a frame, so a 40-character
	/// line takes at least 0.4 s.
	/// </summary>
	public IEnumerator Typewriter(string text, dfLabel label)
	{
		label.Text = string.Empty;
		DLog.Log ("Text: " + text);
		foreach (char letter in text.ToCharArray())
		{
			label.Text += letter;
			yield return new WaitForSeconds (0.01f);
		}
		yield return null;
	}

	/// <summary>
	/// The first tap opens the gift, and that opening makes noteGiftBackground visible. A second
	/// tap therefore dismisses the gift. Input is blocked in both cases until the matching tween
	/// finishes.
	/// </summary>
	public void TappedNoteAvailableGift()
	{
		if (!noteGiftBackground.IsVisible) 
		{		
			if(AppOptions.controls == 1)
			{
				InControlInputAdapter.blockPresses = true;
				InControlInputAdapter.ignoreInput = true;
			}
			StartCoroutine (OpenGiftFromNotification ());
		} else 
		{
			if(AppOptions.controls == 1)
			{
				InControlInputAdapter.blockPresses = true;
				InControlInputAdapter.ignoreInput = true;
			}
			DismissNoteGift ();
		}
	}

	IEnumerator OpenGiftFromNotification()
	{
		// GiftReveal runs ChooseGift before its first yield. The reward sprite, name label and
		// rewardKey used below are therefore already set.
		StartCoroutine (GiftReveal ());
		giftAvailSprite.IsVisible = false;
		giftOpeningSprite.IsVisible = true;
		MasterAudio.PlaySoundAndForget (openSound);
		giftOpeningAnim.Play ();
		noteGiftBackground.IsVisible = true;

		textStrings.TryGetValue (2230, out retrievedText);

		StartCoroutine (Typewriter(retrievedText,noteTopLabel));
		yield return new WaitForSeconds (0.5f);
		noteGiftReward.ZOrder = 3;
		DOTween.To(() => headerBanner.Opacity, x => headerBanner.Opacity = x, 1f, 0.3f);
		DOTween.To(()=> headerBanner.Size, x => headerBanner.Size = x, new Vector2(65f,headerBanner.Size.y),0.3f).From ();
		DOTween.To(() => backgroundHolder.Opacity, x => backgroundHolder.Opacity = x, 1f, 0.5f);
		yield return new WaitForSeconds (0.2f);
		DOTween.To(() => noteItemNameLbl.Opacity, x => noteItemNameLbl.Opacity = x, 1f, 0.3f);
		yield return new WaitForSeconds (0.3f);
		// Gold rewards get a different closing line from other reward types.
		if (rewardKey == 2) 
		{
			textStrings.TryGetValue (871, out retrievedText);
		} 
		else 
		{
			textStrings.TryGetValue (2241, out retrievedText);
		}
		noteStartLabel.Text = retrievedText;
		// Controller input is released only after the last fade completes.
		DOTween.To (() => noteStartLabel.Opacity, x => noteStartLabel.Opacity = x, 1f, 0.3f).OnComplete(NotificationGiftPresentationDone);
	}

	void NotificationGiftPresentationDone()
	{
		if (AppOptions.controls == 1) 
		{
			InControlInputAdapter.blockPresses = false;
			InControlInputAdapter.ignoreInput = false;
		}
	}

	/// <summary>
	/// Slides the normal gift back onto the menu and fades the full-screen sequence out. The
	/// DismissNoteGiftDone callback then clears the notification flag and returns to the main menu
	/// state.
	/// </summary>
	void DismissNoteGift()
	{
		MasterAudio.PlaySoundAndForget ("GUI - StoreOut");
		MoveIn ();
		DOTween.To (() => fromNoteGiftBase.Opacity, x => fromNoteGiftBase.Opacity = x, 0f, 0.3f).OnComplete (DismissNoteGiftDone);
	}

	void DismissNoteGiftDone()
	{
		openedFromNotification = false;
		giftOpenCover.IsVisible = false;
		fromNoteGiftBase.enabled = false;
		DLog.Log ("Setting menu state to main menu");
		MenuState.UpdateMenuState(ActiveMenu.MainMenu, null);
		if (AppOptions.controls == 1) 
		{
			InControlInputAdapter.blockPresses = false;
			InControlInputAdapter.ignoreInput = false;
			events.ReadyButtons (ActiveMenu.MainMenu);
		}
	}

}
