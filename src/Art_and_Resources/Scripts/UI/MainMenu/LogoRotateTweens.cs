/*
 * Runs the main menu's intro, button and exit animations and sends each main-menu button press to
 * the right path. On first start (or a restart), RotationTween plays the splash crossfade and
 * scales up and flashes the logo. It then starts ButtonTweens, which pops each button in by
 * swapping a placeholder sprite for the live dfButton. A play press runs ButtonUntweens and
 * MainMoveOut together: the buttons shrink away and the logo slides off. ComingBack later replays
 * the entry. The restarting, fastStartBtn, tutorialPress and tutorialBack flags are shared between
 * these coroutines and pick which branch each takes, so their set and clear order matters.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine.Analytics;
using UnityEngine.SocialPlatforms;
using Firebase.Analytics;
using GooglePlayGames;

public class LogoRotateTweens : MonoBehaviour
{
	/// <summary>
	/// Elastic overshoot settings used with period for the DOTween OutElastic ease when the logo
	/// springs back in ComingBack.
	/// </summary>
	public float amplitude = 1.7f;
	public float period;
	public dfSprite finalActiveCover;
	public dfTweenFloat finalActiveIn;
	public dfTweenFloat finalActiveOut;
	public ActiveUIControl auic;
	public HUDIntro hud;
	public bool usePremiumIndicators;

	public bool useITween;
	public dfSprite premiumHasSprite, premiumGetSprite;

	public Vector3 androidOffset;
	/// <summary>
	/// True from RestartMainMenu until the end of ButtonTweens; makes RotationTween call ComingBack
	/// instead of ButtonTweens and changes how ComingBack moves the logo.
	/// </summary>
	bool restarting;
	public bool tutorialBack;

	public static bool bGoingForward;
	public static bool bGoingBack = false;

	public float delayTime;
	public float logoTime = 2.0f;
	public float rotationAmount;
	public int tooFarRotationAmount;
	public float logoRotationTime;
	public float scaleTime;
	public GameObject parent;
	public GameObject whiteLogo;
	public dfSprite whiteLogoSprite;
	public dfSprite logoSprite;
	public dfSprite mainRootSprite;
	public dfSprite questRootSprite;


	public GameObject spriteTwitter;
	public GameObject spriteFB;
	public GameObject spriteStore;
	public GameObject spritePlay;
	public GameObject spriteSettings;
	public GameObject spritePlayFast;
	public GameObject spriteScores;
	public GameObject spriteGoogQuests;

	/// <summary>
	/// Placeholder sprites shown while each button scales in or out; the matching dfButton is only
	/// made visible once the scale tween completes.
	/// </summary>
	dfSprite dfspriteTwit;
	dfSprite dfspriteFB;
	dfSprite dfspriteStore;
	dfSprite dfspritePlay;
	dfSprite dfspriteSettings;
	dfSprite dfspritePlayFast;
	dfSprite dfspriteScores;
	dfSprite dfspriteGoogQuests;

	public dfButton btnTwitter;
	public dfButton btnFB;
	public dfButton btnStore;
	public dfButton btnPlay;
	public dfButton btnSettings;
	public dfButton btnPlayFast;
	public dfButton btnScores;
	public dfButton btnGoogQuests;
	public dfLabel noInternetLabel;

	//For white boarder
	public float whiteFlashTimeUp;
	public Vector3 scaleAmount;
	public float flashSoundDelay = 0.5f;
	/// <summary>
	/// Logo transform position saved when MainMoveOut starts, so ComingBack can tween back to
	/// exactly where the logo was.
	/// </summary>
	Vector3 logoOrigPos;
	public float rotateBackTime;
	public float scaleUpTime;
	public float buttonInitialDelay;
	public float buttonScaleUpTime;
	public float buttonDelayTime;
	public float logoOutRightTime;
	public float logoOutLeftTime;

	public float labelTime = 1.0f;

	public RotateTween rt;
	public LogoInTweenHelper logoTween;
	public CharSelectMenu charMenu;
	public GenericButtonPositions menuButtons;
	public GiftTimer giftTimer;
	public GameplayManager gm;
	public Tutorial tutorial;
	public dfSprite mainBackground;
	public MainMenuScript mmScript;
	public RotateTween rotateT;
	public GameEvents events;
	public LevelSelectMenu lsm;
	public ModeMenu modeMenu;
	private EnemySpawner spawner;
	private Vector3 initialRot;
	/// <summary>
	/// Set once the fast-play button has been shown, so ButtonUntweens knows to shrink it as well.
	/// </summary>
	private bool playfastVisible;
	public bool fastStartBtn;
	public static bool fastforward;
	public static bool menuOn;

	public dfLabel welcomeLabel, levelNameLabel;

	public dfSprite splashLogo, splashNcLogo, splashBack;
	public dfTweenFloat opacIn, opacOut, logoIn, logoOut, bgCoverOut, bgCoverIn, coverOut;
	public dfSprite bgCover;

	public MenuCameraPosition mcp;

	//Options related
	public Transform optionsMenu, optionsCover;
	public OptionsMenu options;
	public dfTweenFloat optionsIn, optionsOut, optCoverIn, optCoverOut;
	public static bool enableMenuMinions;
	dfGUIManager manager;
	Transform cover;

	public dfSprite whiteCover;
	public dfTweenFloat whiteCoverIn, whiteCoverOut;

	MainMenuSounds sounds;
	public bool optionsFromPause;

	/// <summary>
	/// Only the instance with this set caches the placeholder sprites, hides the labels and plays
	/// the intro; other instances only cache positions and managers.
	/// </summary>
	public bool realStartObject;

	public dfTweenFloat backOut, restartLogoOut;

	public Transform centerSprite;
	public dfSprite parentSprite;

	/// <summary>
	/// Positions captured in Awake and written back after every move-out and restart, so repeated
	/// slide animations start from the same layout.
	/// </summary>
	Vector3 mainBackgroundPos;
	Vector3 logoPos;
	public dfButton premiumButton;
	/// <summary>
	/// Counts presses on the premium button in debug builds; reset to zero in Awake and
	/// RestartMainMenu.
	/// </summary>
	int premiumPresses;
	/// <summary>
	/// Set when play starts the tutorial, so ButtonUntweens skips opening the mode menu or starting
	/// a game.
	/// </summary>
	bool tutorialPress;
	public dfSprite skillButtons;
	public dfLabel mmStoreLabel, mmPlayLabel, mmFastLabel;

	public QuestCompletionListener qcl; 
	public pauseButton pb;
	private GoldStoreScript gs;
	public TweeningFunctionsWhiteFlash tfwf;

	/// <summary>
	/// Caching stuff
	/// </summary>
	private Dictionary<int, string> textStrings;
	/// <summary>
	/// Shared out-target for the dictionary lookups in GetStrings; a missing key leaves it at null,
	/// and that null is written to the label.
	/// </summary>
	string retrievedText;

	void Awake(){
		FirebaseAnalytics.LogEvent("AppOpened");

		premiumPresses = 0;
		gs = GameObject.FindGameObjectWithTag ("GoldStore").GetComponent<GoldStoreScript> ();

		sounds = GameObject.FindGameObjectWithTag ("MMRoot").GetComponent<MainMenuSounds> ();
		// Stored so RestartMainMenu can rotate the logo back to its starting angle.
		initialRot = transform.localEulerAngles;

		if (realStartObject){
			mmStoreLabel.IsVisible = false;
			mmPlayLabel.IsVisible = false;
			mmFastLabel.IsVisible = false;

			optionsFromPause = false;
			dfspriteFB = spriteFB.GetComponent<dfSprite> ();
			dfspritePlay = spritePlay.GetComponent<dfSprite> ();
			dfspriteSettings = spriteSettings.GetComponent<dfSprite> ();
			dfspriteStore = spriteStore.GetComponent<dfSprite> ();
			dfspriteTwit = spriteTwitter.GetComponent<dfSprite> ();
			dfspritePlayFast = spritePlayFast.GetComponent<dfSprite> ();
			dfspriteScores = spriteScores.GetComponent<dfSprite> ();
			dfspriteGoogQuests = spriteGoogQuests.GetComponent<dfSprite> ();

			premiumGetSprite.IsVisible = false;
			premiumHasSprite.IsVisible = false;

			enableMenuMinions = false;
			// -1 is Unity's never-sleep value, so the screen does not dim while the game is
			// running.
			Screen.sleepTimeout = -1;
		}
		// dfControl positions are cached here, before any tween moves them, as the reset targets
		// for MoveOutComplete and RestartMainMenu.
		mainBackgroundPos = mainBackground.Position;
		logoPos = logoSprite.Position;

		events = GameObject.FindGameObjectWithTag ("Scripts2").GetComponent<GameEvents> ();

		manager = GameObject.FindGameObjectWithTag ("UIManager").GetComponent<dfGUIManager> ();
	}

	void Start(){
		// Runs again through RestartMainMenu, so everything below also resets the menu for a
		// second entry.
		skillButtons.IsVisible = false;
		skillButtons.IsInteractive = false;
		auic.OnMainEnable ();


		noInternetLabel.Opacity = 0.0f;
		if (realStartObject){
			MasterAudio.StartPlaylist ("Title Playlist");
			menuOn = false;
			DLog.Log("Start in logorotate");
		// When the menu is skipped, only the splash sprites are hidden and no intro coroutine
		// runs.
		if (!AppOptions.skipMainMenuStatic){
				menuOn = true;
				whiteCover.IsVisible = false;
				logoSprite.IsVisible = true;
				// The logo parent starts at zero scale; RotationTween later scales it up to
				// scaleAmount.
				parent.transform.localScale = Vector3.zero;
				StartCoroutine (RotationTween ());
			} else {
				splashBack.IsVisible = false;
				splashLogo.IsVisible = false;
				splashNcLogo.IsVisible = false;
			}
		}
	}


	/// <summary>
	/// Called on the changedLanguage event to refill the menu labels from the dialog dictionary by
	/// numeric key.
	/// </summary>
	void GetStrings(){
		textStrings = GameObject.FindGameObjectWithTag("Dict").GetComponent<DialogContainer>().dialog;
		textStrings.TryGetValue(7910, out retrievedText);
		mmPlayLabel.Text = retrievedText;
		textStrings.TryGetValue(7920, out retrievedText);
		mmFastLabel.Text = retrievedText;
		textStrings.TryGetValue(730, out retrievedText);
		mmStoreLabel.Text = retrievedText;
		textStrings.TryGetValue(3170, out retrievedText);
		noInternetLabel.Text = retrievedText;
	}

	/// <summary>
	/// Puts the menu back into its pre-intro state and calls Start again. Because restarting is now
	/// true, RotationTween takes its restart branches: the camera changes level, the logo rotates
	/// in frame steps, and ComingBack brings the buttons in.
	/// </summary>
	public void RestartMainMenu(){
		TurnOffLevelLabel ();
		premiumPresses = 0;
		DLog.Log("Restarting mainmenu on object: " + gameObject.name);
		restarting = true;
		mainBackground.gameObject.SetActive(true);
		logoSprite.gameObject.SetActive(true);
		mainBackground.IsVisible = false;
		mainBackground.Position = mainBackgroundPos;
		logoSprite.Position = logoPos;
		hud.GameResetHUD ();

		// 0.2s rotation back to the angle stored in Awake, undoing any tilt left from the previous
		// run.
		transform.DORotate (initialRot, 0.2f);
		mainRootSprite.IsVisible = true;
		Start();
	}



	/// <summary>
	/// Intro timeline, about 2.95s of fixed waits before the logo appears: 0.1s, a 0.5s crossfade
	/// from one splash logo to the other, 1s, the final cover fades in, 1s, menu systems start,
	/// 0.85s, the cover fades out, then 0.15s before the splash objects are deactivated.
	/// </summary>
	public IEnumerator RotationTween(){
		DLog.Log ("Starting Rotation Tween in LRT");
		splashBack.IsVisible = true;
		splashLogo.IsVisible = true;
		splashLogo.Opacity = 0.0f;
		splashNcLogo.IsVisible = true;
		splashNcLogo.Opacity = 1.0f;
		// Keeps the second splash logo drawn above the first so the crossfade reads as one logo
		// replacing the other.
		splashNcLogo.ZOrder = splashLogo.ZOrder + 1;
		yield return new WaitForSeconds (0.1f);
		DOTween.To(()=>splashNcLogo.Opacity,x=> splashNcLogo.Opacity = x, 0f, 0.5f);
		DOTween.To(()=>splashLogo.Opacity,x=> splashLogo.Opacity = x, 1f, 0.5f);
		yield return new WaitForSeconds (1.0f);
		logoOut.Play ();
		finalActiveCover.gameObject.SetActive(true);
		finalActiveIn.Play ();
		yield return new WaitForSeconds (1.0f);

		opacOut.Play ();

		rotateT.StartMenu ();
		mmScript.MenuIntro ();
		DLog.Log("Starting MCP");
		// On restart the camera is moved to a new level before StartMCP runs again.
		if (restarting){
			mcp.ChangeLevel ();
		}
		mcp.StartMCP ();
		enableMenuMinions = true;
		yield return new WaitForSeconds (0.85f);
		finalActiveOut.Play ();

		yield return new WaitForSeconds (0.15f);
		splashLogo.gameObject.SetActive(false);
		splashBack.gameObject.SetActive(false);
		splashNcLogo.gameObject.SetActive(false);

		MasterAudio.PlaySoundAndForget (sounds.logoIn);
		if (!logoSprite.IsVisible){
			logoSprite.IsVisible = true;
		}

		// Scales the parent up from the zero scale set in Start, while WhiteFlash runs alongside
		// it.
		parent.transform.DOScale(scaleAmount,scaleTime);
		StartCoroutine (WhiteFlash ());

		// A test switch that makes the menu behave as if it had been opened from a notification,
		// which also stops the gift timer moving in here.
		if (giftTimer.testingNoteStart){
			GiftTimer.openedFromNotification = true;
		}
		if (!GiftTimer.openedFromNotification){
			DLog.Log ("Moving in gift timer");
			giftTimer.MoveIn ();
		}
		// First entry: the logo rotates past its rest angle to tooFarRotationAmount while the
		// buttons pop in at the same time.
		if (!restarting){
			transform.DORotate(new Vector3(0f,0f,tooFarRotationAmount),logoRotationTime);
			StartCoroutine(ButtonTweens());
		} else {
			DLog.LogWarning ("MainMenuIssue: Comingback() on object: " + gameObject.name);
			ComingBack();
		}
		yield return new WaitForSeconds(scaleTime);
		if (!restarting){
			
			logoTween.TweenIn(scaleUpTime);
			yield return new WaitForSeconds(logoRotationTime);
		} else {
			DLog.Log ("Restart logo moving in?", Color.yellow);
			logoTween.TweenIn(scaleUpTime);
			// Spreads the remaining rotation evenly over six frames; for example, with
			// tooFarRotationAmount 30 and the current z at 0, the logo turns 5 degrees per frame.
			float totalRot = tooFarRotationAmount - transform.localEulerAngles.z;
			int i = 0;
			while (i < 6){
				transform.localEulerAngles = new Vector3(0f,0f,
					transform.localEulerAngles.z + totalRot/6.0f);
				i++;
				yield return null;
			}
		} 
		// Runs after the overshoot in both branches and settles the logo back at zero rotation.
		transform.DORotate (Vector3.zero, rotateBackTime);
	}




	/// <summary>
	/// Main menu tweens, in button order.
	/// </summary>
	/// <returns>The tweens.</returns>
	IEnumerator ButtonTweens(){
		// Also starts Google Play sign-in, whose callback loads achievements only on success. Each
		// button then follows the same step: DOScale From zero grows the placeholder to its
		// current scale, its OnComplete swaps in the live button, and the next one waits
		// buttonDelayTime. For example, with buttonInitialDelay 0.5 and buttonDelayTime 0.1, the
		// buttons start at 0.5s, 0.6s, 0.7s and so on.
		PlayGamesPlatform.Activate ();
		Social.localUser.Authenticate ((bool success) => {
			DLog.Log("Google Play sign-in success: " + success);
			if (success)
			{
				gm.achMan.LoadGoogleAchievements();
			}
		});
		bgCover.gameObject.SetActive (true);
		bgCover.IsVisible = true;
		bgCoverIn.Play ();


		yield return new WaitForSeconds(buttonInitialDelay);

		// From() treats zero as the start value and the current scale as the end, so the scale
		// must not already be zero; ComingBack calls ResetSpriteScale first for this reason.
		spriteTwitter.transform.DOScale (Vector3.zero, buttonScaleUpTime).From()
			.OnComplete (VisibleTwitter);

		MasterAudio.PlaySoundAndForget (sounds.soundMenuTweenUp);
		dfspriteTwit.IsVisible = true;
		yield return new WaitForSeconds(buttonDelayTime);


		spriteFB.transform.DOScale (Vector3.zero, buttonScaleUpTime).From()
			.OnComplete (VisibleFB);
		MasterAudio.PlaySoundAndForget (sounds.soundMenuTweenUp);
		dfspriteFB.IsVisible = true;
		yield return new WaitForSeconds(buttonDelayTime);

		spriteScores.transform.DOScale (Vector3.zero, buttonScaleUpTime).From()
			.OnComplete (VisibleScores);
		dfspriteScores.IsVisible = true;
		MasterAudio.PlaySoundAndForget (sounds.soundMenuTweenUp);
		yield return new WaitForSeconds(buttonDelayTime);



		spriteStore.transform.DOScale (Vector3.zero, buttonScaleUpTime).From()
			.OnComplete (VisibleStore);
		MasterAudio.PlaySoundAndForget (sounds.soundMenuTweenUp);
		dfspriteStore.IsVisible = true;
		yield return new WaitForSeconds(buttonDelayTime);

		spritePlay.transform.DOScale (Vector3.zero, buttonScaleUpTime).From()
			.OnComplete (VisiblePlay);
		dfspritePlay.IsVisible = true;
		MasterAudio.PlaySoundAndForget (sounds.soundMenuTweenUp);
		yield return new WaitForSeconds(buttonDelayTime);
		// The fast-play button appears only if the tutorial is skipped or has already been played.
		if (AppOptions.TutorialSkip || SPrefs.HasKey("PlayedTutorial")){
			playfastVisible = true;
			MasterAudio.PlaySoundAndForget (sounds.soundMenuTweenUp);
			spritePlayFast.transform.DOScale (Vector3.zero, buttonScaleUpTime).From()
				.OnComplete(VisiblePlayFast);
			dfspritePlayFast.IsVisible = true;
			
			yield return new WaitForSeconds (buttonDelayTime);
			// The fast-play hint label fades in only once ever; the ShownFastPlayText key is saved
			// before the fade so it is not shown again.
			if (AppOptions.showMainMenuTxt && !SPrefs.HasKey("ShownFastPlayText")){
				SPrefs.SetInt("ShownFastPlayText", 1);
				mmFastLabel.IsVisible = true;
				mmFastLabel.Opacity = 0.0f;
				DOTween.To (() => mmFastLabel.Opacity, x => mmFastLabel.Opacity = x, 1f, 0.4f);
			}

		}
		spriteSettings.transform.DOScale (Vector3.zero, buttonScaleUpTime).From()
			.OnComplete (VisibleSettings);
		dfspriteSettings.IsVisible = true;
		MasterAudio.PlaySoundAndForget (sounds.soundMenuTweenUp);

		// Exactly one premium indicator fades in over 0.3s: the "get" sprite, which can be
		// pressed, when premium is not owned, and the "has" sprite otherwise.
		if (usePremiumIndicators){
			if (!DKUnityIAP.hasPremium){
				premiumGetSprite.IsVisible = true;
				premiumGetSprite.IsInteractive = true;
				premiumGetSprite.Opacity = 0.0f;
				DOTween.To (() => premiumGetSprite.Opacity, x => premiumGetSprite.Opacity = x, 1f, 0.3f);
				premiumHasSprite.IsVisible = false;
			} else {
				premiumGetSprite.IsVisible = false;
				premiumGetSprite.IsInteractive = false;
				premiumHasSprite.Opacity = 0.0f;
				premiumHasSprite.IsVisible = true;
				DOTween.To (() => premiumHasSprite.Opacity, x => premiumHasSprite.Opacity = x, 1f, 0.3f);
			}
		}

		yield return new WaitForSeconds (buttonDelayTime);
		// Clearing restarting here ends the restart path, since ComingBack also ends by starting
		// this coroutine.
		restarting = false;	

		if (AppOptions.showMainMenuTxt){
			yield return new WaitForSeconds (labelTime);
			DOTween.To (() => mmFastLabel.Opacity, x => mmFastLabel.Opacity = x, 0f, 0.4f);
			DOTween.To (() => mmPlayLabel.Opacity, x => mmPlayLabel.Opacity = x, 0f, 0.4f);
			// After labelTime all three hint labels fade out over 0.4s, and the last fade hides
			// them.
			DOTween.To (() => mmStoreLabel.Opacity, x => mmStoreLabel.Opacity = x, 0f, 0.4f).OnComplete(InvisibleLabels);
		}
	}
		
	void InvisibleLabels(){
		mmFastLabel.IsVisible = false;
		mmPlayLabel.IsVisible = false;
		mmStoreLabel.IsVisible = false;
	}
	/// <summary>
	/// Fades the white logo overlay in over whiteFlashTimeUp and then passes control to
	/// tfwf.SecondFlash; the flash sound plays flashSoundDelay after the fade starts.
	/// </summary>
	IEnumerator WhiteFlash(){
		DOTween.To (() => whiteLogoSprite.Opacity, x => whiteLogoSprite.Opacity = x, 1f, whiteFlashTimeUp)
			.OnComplete(tfwf.SecondFlash);
		yield return new WaitForSeconds (flashSoundDelay);
		MasterAudio.PlaySoundAndForget (sounds.logoFlash);
	}

	void VisibleTwitter(){
		// Raises the logo parent's ZOrder when the first button finishes.
		parent.GetComponent<dfSprite> ().ZOrder = 2;
		btnTwitter.IsVisible = true;
		btnTwitter.IsInteractive = true;
		dfspriteTwit.IsVisible = false;

	}


	void VisibleFB(){
		btnFB.IsVisible = true;
		btnFB.IsInteractive = true;
		dfspriteFB.IsVisible = false;
	}

	void VisibleScores(){
		btnScores.IsVisible = true;
		btnScores.IsInteractive = true;
		dfspriteScores.IsVisible = false;
	}
	void VisibleGoog(){
		btnGoogQuests.IsVisible = true;
		btnGoogQuests.IsInteractive = true;
		dfspriteGoogQuests.IsVisible = false;
	}
	void VisibleStore(){
		btnStore.IsVisible = true;
		btnStore.IsInteractive = true;
		dfspriteStore.IsVisible = false;
	}
	/// <summary>
	/// Last step of the button-in run for the play button. Player controls stay off while on the
	/// menu. A notification-opened menu brings in the gift; otherwise menu buttons are readied only
	/// for controls mode 1 (the mode FasterPlayButtonPressed picks when a joystick is found) or
	/// when enableBotStat is set.
	/// </summary>
	void VisiblePlay(){
		btnPlay.IsVisible = true;
		btnPlay.IsInteractive = true;

		dfspritePlay.IsVisible = false;
		gm.pc.controlsEnabled = false;
		if (GiftTimer.openedFromNotification){
			giftTimer.BringInNotificationGift();
		} else if (AppOptions.controls == 1 || AppOptions.enableBotStat){
			events.ReadyButtons (ActiveMenu.MainMenu);
		}
	}

	void VisiblePlayFast(){
		btnPlayFast.IsVisible = true;
		btnPlayFast.IsInteractive = true;
		dfspritePlayFast.IsVisible = false;
	}
	void VisibleSettings(){
		btnSettings.IsVisible = true;
		btnSettings.IsInteractive = true;
		dfspriteSettings.IsVisible = false;
	}
	/// <summary>
	/// When the player leaves the menu while the gift is available or locked, it increments the
	/// saved TimesGiftPresented counter and logs it to both Firebase and Unity Analytics; for
	/// example, a stored 2 is saved and logged as 3.
	/// </summary>
	void CollectGiftAnalytics(){
		if (giftTimer.gState == giftState.available || giftTimer.gState == giftState.locked){
			int timesPresented = SPrefs.GetInt ("TimesGiftPresented", 0);
			timesPresented++;
			SPrefs.SetInt ("TimesGiftPresented", timesPresented);
			FirebaseAnalytics.LogEvent("gift_ignored", "timesPresented", timesPresented);
			Analytics.CustomEvent ("gift_ignored", new Dictionary<string, object> (){
				{ "timesPresented", timesPresented }
			});
		}
	}
	public void PlayButtonPressed(){
		CollectGiftAnalytics ();
		MasterAudio.PlaySoundAndForget (sounds.soundButtonClickPlay);
		DLog.Log ("Appoptions.tutorialskip: " + AppOptions.TutorialSkip + " and have you played tutorial? " + SPrefs.HasKey("PlayedTutorial"));
		// First real play with no tutorial skip: it logs a first-time event, starts the tutorial
		// and sets tutorialPress so ButtonUntweens does not open the mode menu as well.
		if (!AppOptions.TutorialSkip && !SPrefs.HasKey("PlayedTutorial")){
			
			Analytics.CustomEvent ("FirstTimePlay", new Dictionary<string, object> ());
			FirebaseAnalytics.LogEvent ("first_time_play", "first", "true");

			Tutorial.inTutorial = true;
			DLog.Log ("Not skipping tutorial");
			bgCoverOut.Play ();
			tutorialPress = true;

			StartCoroutine(ButtonUntweens());
			tutorial.StartTutorial ();
		} else {
			Analytics.CustomEvent ("playButtonPressed", new Dictionary<string, object> ());
			FirebaseAnalytics.LogEvent ("playButtonPressed");
			if (AppOptions.controls == 1){
				// With controls mode 1, further input presses are blocked while the menu animates
				// out.
				InControlInputAdapter.blockPresses = true;
				DLog.Log ("block presses set to: " + InControlInputAdapter.blockPresses, Color.cyan);
			}
			DLog.Log("Mainmoveout 1");
			// Untweening buttons and moving the logo out run as two coroutines at the same time.
			StartCoroutine(ButtonUntweens());
			StartCoroutine (MainMoveOut ());
		}
	}

	/// <summary>
	/// Only the first joystick name is checked: an empty first entry counts as no controller, even
	/// when later entries are not empty.
	/// </summary>
	bool CheckForController(){
		bool controllerflag;
		var controllers = Input.GetJoystickNames ();
		if (controllers.Length > 0) {
			if (controllers [0] != string.Empty) {
				DLog.Log ("Controllers detected length: " + controllers.Length);
				foreach (var item in controllers) {
					DLog.Log ("Controller: " + item);
				}
				controllerflag = true;
			} else {
				DLog.Log ("Just kidding there's no controller");
				controllerflag = false;
			}
		} else {
			DLog.Log ("No controllers detected");
			controllerflag = false;
		}
		return controllerflag;
	}
	/// <summary>
	/// Starts a game straight away from saved defaults, skipping the mode and setup menus. It fills
	/// the AppOptions mode, gender, controls and ability, and the spawner's world and level, then
	/// sets fastStartBtn so ButtonUntweens calls StartGame instead of opening the mode menu.
	/// </summary>
	public void FasterPlayButtonPressed(){
		CollectGiftAnalytics ();
		Analytics.CustomEvent ("fastPlayButtonPressed", new Dictionary<string, object> ());
		FirebaseAnalytics.LogEvent ("fastPlayButtonPressed");
		if (AppOptions.controls == 1){
			InControlInputAdapter.blockPresses = true;
			DLog.Log ("block presses set to: " + InControlInputAdapter.blockPresses);
		}
		DLog.Log ("FasterPlayButtonPressed");
		mmScript.mmState = mainMenuState.game;
		MenuState.UpdateMenuState (ActiveMenu.Null, null); 
		MasterAudio.PlaySoundAndForget (sounds.soundButtonClickFasterPlay);
		spawner = GameObject.FindGameObjectWithTag ("Spawner").GetComponent<EnemySpawner> ();
		fastStartBtn = true;
		fastforward = true;
		DLog.Log ("Default mode in logo rotate: " + SPrefs.GetInt ("DefaultMode", 0));
		// DefaultMode 1 gives mode 2 (not endless), 2 gives mode 1 (endless) and 3 gives mode 3
		// (endless and advanced). Any other saved value leaves all three options as they were, and
		// no saved key clears endless and advanced but leaves mode unchanged.
		if (SPrefs.HasKey ("DefaultMode")) {
			if (SPrefs.GetInt ("DefaultMode") == 1) {
				AppOptions.endless = false;
				AppOptions.advanced = false;
				AppOptions.mode = 2;
			} else if (SPrefs.GetInt ("DefaultMode") == 2) {
				AppOptions.endless = true;
				AppOptions.advanced = false;
				AppOptions.mode = 1;
			} else if (SPrefs.GetInt ("DefaultMode") == 3) {
				AppOptions.endless = true;
				AppOptions.advanced = true;
				AppOptions.mode = 3;
			}

		} else {
			AppOptions.endless = false;
			AppOptions.advanced = false;
		}
		//Default gender
		if (SPrefs.HasKey("DefaultGender")){
			// Only a saved 1 selects female; any other value, or no key, sets male. Both branches
			// mark the gender as set.
			if (SPrefs.GetInt ("DefaultGender") == 1){//female
				AppOptions.bGlobalIsMale = false;
				AppOptions.bGenderSet = true;
			} else {//male//stick
				AppOptions.bGlobalIsMale = true;
				AppOptions.bGenderSet = true;
			}
		} else {
			AppOptions.bGlobalIsMale = true;
			AppOptions.bGenderSet = true;
		}
		events.GenderChanged (1);
		//Default controls
		if (CheckForController ()) {
			AppOptions.controls = 1;
		} else if (SPrefs.HasKey ("DefaultControls")) {
			switch (SPrefs.GetInt ("DefaultControls")) {
				case 0:
					AppOptions.controlsSet = true;
					if (CheckForController ()) {
						AppOptions.controls = 1;
					} else {
						AppOptions.controls = 3;
					}
					break;
				case 1:
					AppOptions.controlsSet = true;
					AppOptions.controls = 2;
					break;
				case 2:
					AppOptions.controlsSet = true;
					AppOptions.controls = 3;
					break;
			}
		} else {
			AppOptions.controlsSet = true;
			AppOptions.controls = 3;
		}
		//Default ability
		if (SPrefs.HasKey ("DefaultAbility")) {
			switch (SPrefs.GetInt ("DefaultAbility")) {
			case 0:
				AppOptions.playerSpecial = 1;
				break;
			case 1:
				AppOptions.playerSpecial = 2;
				break;
			case 2:
				AppOptions.playerSpecial = 4;
				break;
			case 3:
				AppOptions.playerSpecial = 3;
				break;
			case 4:
				AppOptions.playerSpecial = 5;
				break;
			case 5:
				AppOptions.playerSpecial = 6;
				break;
			}
		} else {
			AppOptions.playerSpecial = 2;
		}
		events.AbilityChanged (AppOptions.playerSpecial);
		//Default level
		if (SPrefs.HasKey ("DefaultLevel")) {
			switch (SPrefs.GetInt ("DefaultLevel")) {
			case 1:
				spawner.worldToStartWith = 1;
				spawner.levelNumber = lsm.forestNum;
				break;
			case 2:
				spawner.worldToStartWith = 2;
				spawner.levelNumber = lsm.townNum;
				break;
			case 3:
					spawner.worldToStartWith = 3;
					spawner.levelNumber = lsm.dungeonNum;
				break;
			case 4:
					spawner.worldToStartWith = 4;
					spawner.levelNumber = lsm.throneNum;
				break;
			}
		} else {
			spawner.worldToStartWith = 1;
			spawner.levelNumber = lsm.forestNum;
		}
		StartCoroutine(ButtonUntweens());
		DLog.Log("Mainmoveout 2");
		StartCoroutine (MainMoveOut ());
	}

	/// <summary>
	/// Opens the options menu over whatever is showing. Any earlier cover is despawned first so
	/// covers do not pile up. A fresh pooled cover is spawned under the UI manager and handed to
	/// OptionsMenu along with the out tween and menu.
	/// </summary>
	public void OptionsButton(){
		if (cover != null){
			PoolBoss.Despawn (cover);
		}

		MasterAudio.PlaySoundAndForget (sounds.soundButtonClickMajor);
		optionsMenu.gameObject.SetActive(true);

		cover = PoolBoss.Spawn (optionsCover, manager.transform.position, Quaternion.identity, manager.transform);

		// Order matters: the cover's first dfTweenFloat fades it in (used here and in
		// UnhideOptionsCoro) and the second fades it out (used in DisableOptions and HideOptions).
		dfTweenFloat[] tweens = cover.GetComponents<dfTweenFloat>();
		cover.GetComponent<dfSprite> ().IsVisible = true;
		options.cover = cover;
		options.optionsOut = optionsOut;
		options.optionsMenu = optionsMenu;
		options.Initialize ();
		optionsIn.Play();

		if (!optionsFromPause){
			// The menu goes two ZOrder steps above its reference and the cover one below the menu,
			// so the cover sits between the screen and the menu. For example, with btnScores at
			// 10, the menu is 12 and the cover 11. From pause, the quest root is the reference
			// instead.
			optionsMenu.GetComponent<dfSprite> ().ZOrder = btnScores.ZOrder + 2;
			cover.GetComponent<dfSprite> ().ZOrder = optionsMenu.GetComponent<dfSprite> ().ZOrder - 1;
			DLog.Log ("Zorders of options menu: " + optionsMenu.GetComponent<dfSprite> ().ZOrder + " QuestRoot: " + questRootSprite.ZOrder);
		} else {
			DLog.Log ("Zorders of options menu: " + optionsMenu.GetComponent<dfSprite> ().ZOrder + " QuestRoot: " + questRootSprite.ZOrder);
			optionsMenu.GetComponent<dfSprite> ().ZOrder = questRootSprite.ZOrder + 2;
			cover.GetComponent<dfSprite> ().ZOrder = optionsMenu.GetComponent<dfSprite> ().ZOrder - 1;
		}
		tweens[0].Play();
		dfSprite opSprite = optionsMenu.GetComponent<dfSprite> ();
		opSprite.IsEnabled = true;
		opSprite.IsVisible = true;
		opSprite.IsInteractive = true;
		options.ClearHighlights ();
		// When opened from pause, the pause options button is passed to the menu state along with
		// the change.
		if (MenuState.mState == ActiveMenu.Pause){
			DLog.Log ("Previous menu was pause");
			MenuState.UpdateMenuState (ActiveMenu.Options, pb.optionsBtn);
		} else {
			DLog.Log ("Previous menu was not pause");
			MenuState.UpdateMenuState (ActiveMenu.Options, null);
		}
		events.ReadyButtons (ActiveMenu.Options);
	}
	public void UnhideOptions(){
		StartCoroutine (UnhideOptionsCoro ());
	}
	/// <summary>
	/// Reuses the cover kept by HideOptions; the menu becomes visible at once but only takes input
	/// after 0.6s, once the fade-in has had time to run.
	/// </summary>
	IEnumerator UnhideOptionsCoro(){
		dfTweenFloat[] covertweens = cover.GetComponents<dfTweenFloat>();
		dfSprite opSprite = optionsMenu.GetComponent<dfSprite> ();
		opSprite.IsEnabled = true;
		covertweens [0].Play ();
		optionsIn.Play ();
		opSprite.IsVisible = true;

		yield return new WaitForSeconds (0.6f);
		opSprite.IsInteractive = true;

	}

	public void ExitOptions(){
		StartCoroutine (DisableOptions ());
	}
	/// <summary>
	/// Plays both out tweens and waits 0.6s before disabling the menu and returning the cover to
	/// the pool. The next OptionsButton then despawns this same cover reference again.
	/// </summary>
	IEnumerator DisableOptions(){
		dfTweenFloat[] covertweens = cover.GetComponents<dfTweenFloat>();
		covertweens [1].Play();
		optionsOut.Play ();
		yield return new WaitForSeconds (0.6f);

		dfSprite opSprite = optionsMenu.GetComponent<dfSprite> ();

		opSprite.IsVisible = false;
		opSprite.IsInteractive = false;
		opSprite.IsEnabled = false;
		PoolBoss.Despawn (cover);
	}

	/// <summary>
	/// Hides the menu at once and keeps the cover spawned, so UnhideOptions can bring the same
	/// cover back.
	/// </summary>
	public void HideOptions(){
		dfTweenFloat[] covertweens = cover.GetComponents<dfTweenFloat>();
		covertweens [1].Play();
		optionsOut.Play ();
		dfSprite opSprite = optionsMenu.GetComponent<dfSprite> ();

		opSprite.IsVisible = false;
		opSprite.IsInteractive = false;
		opSprite.IsEnabled = false;
	}

	/// <summary>
	/// Mirror of ButtonTweens in the same order. Each live button is swapped back to its
	/// placeholder sprite, which iTween then shrinks to zero. ResetSpriteScale later restores those
	/// scales.
	/// </summary>
	IEnumerator ButtonUntweens(){
		yield return new WaitForSeconds(buttonInitialDelay);

		InvisibleTwitter();
		MasterAudio.PlaySoundAndForget (sounds.soundMenuTweenDown);
		iTween.ScaleTo(spriteTwitter, iTween.Hash("scale", Vector3.zero,
			"time", buttonScaleUpTime));
		yield return new WaitForSeconds(buttonDelayTime);

		InvisibleFB();
		MasterAudio.PlaySoundAndForget (sounds.soundMenuTweenDown);
		iTween.ScaleTo(spriteFB, iTween.Hash("scale", Vector3.zero,
			"time", buttonScaleUpTime));
		yield return new WaitForSeconds(buttonDelayTime);

		InvisibleScores();
		MasterAudio.PlaySoundAndForget (sounds.soundMenuTweenDown);
		iTween.ScaleTo(spriteScores, iTween.Hash("scale", Vector3.zero,
			"time", buttonScaleUpTime));
		yield return new WaitForSeconds(buttonDelayTime);

		InvisibleStore();
		MasterAudio.PlaySoundAndForget (sounds.soundMenuTweenDown);
		iTween.ScaleTo(spriteStore, iTween.Hash("scale", Vector3.zero,
			"time", buttonScaleUpTime));
		yield return new WaitForSeconds(buttonDelayTime);

		InvisiblePlay();
		MasterAudio.PlaySoundAndForget (sounds.soundMenuTweenDown);
		iTween.ScaleTo(spritePlay, iTween.Hash("scale", Vector3.zero,
			"time", buttonScaleUpTime));
		if (playfastVisible){
			InvisiblePlayFast();
			MasterAudio.PlaySoundAndForget (sounds.soundMenuTweenDown);
			iTween.ScaleTo(spritePlayFast, iTween.Hash("scale", Vector3.zero,
				"time", buttonScaleUpTime));
		}
		// Only the indicator that is showing fades out over 0.3s; PremiumIndicatorOutDone hides it
		// afterwards.
		if (usePremiumIndicators){
			if (premiumGetSprite.IsVisible){
				DOTween.To (() => premiumGetSprite.Opacity, x => premiumGetSprite.Opacity = x, 0f, 0.3f).OnComplete(PremiumIndicatorOutDone);
			} else if (premiumHasSprite.IsVisible){
				DOTween.To (() => premiumHasSprite.Opacity, x => premiumHasSprite.Opacity = x, 0f, 0.3f).OnComplete(PremiumIndicatorOutDone);
			}
		}
		yield return new WaitForSeconds(buttonDelayTime);
		InvisibleSettings();
		// After the buttons, a normal play opens the mode menu. A fast play clears fastStartBtn
		// and starts the game instead, and a tutorial press does neither.
		if (!tutorialPress){
			if (!fastStartBtn){
				modeMenu.ModeSelectIn ();
				menuButtons.SetUpMainMenuButtons ();
			} else {
				fastStartBtn = false;
				gm = GameObject.FindGameObjectWithTag ("Scripts2").GetComponent<GameplayManager> ();
				gm.StartGame ();
			}
		}
		tutorialPress = false;
		iTween.ScaleTo(spriteSettings, iTween.Hash("scale", Vector3.zero,
			"time", buttonScaleUpTime));
		yield return new WaitForSeconds(buttonDelayTime);
	}

	void PremiumIndicatorOutDone(){
		if (premiumGetSprite.IsVisible){
			premiumGetSprite.IsInteractive = false;
			premiumGetSprite.IsVisible = false;
		} else if (premiumHasSprite.IsVisible) {
			premiumHasSprite.IsVisible = false;
		}
	}

	void InvisibleTwitter(){
		btnTwitter.IsVisible = false;
		btnTwitter.IsInteractive = false;
		dfspriteTwit.IsVisible = true;
	}
	void InvisibleFB(){
		btnFB.IsVisible = false;
		btnFB.IsInteractive = false;
		dfspriteFB.IsVisible = true;
	}
	void InvisibleScores(){
		btnScores.IsVisible = false;
		btnScores.IsInteractive = false;
		dfspriteScores.IsVisible = true;
	}
	void InvisibleGoogQuests(){
		btnGoogQuests.IsVisible = false;
		btnGoogQuests.IsInteractive = false;
		dfspriteGoogQuests.IsVisible = true;
	}
	void InvisibleStore(){
		btnStore.IsVisible = false;
		btnStore.IsInteractive = false;
		dfspriteStore.IsVisible = true;
	}
	void InvisiblePlay(){
		btnPlay.IsVisible = false;
		btnPlay.IsInteractive = false;
		dfspritePlay.IsVisible = true;
	}
	void InvisiblePlayFast(){
		btnPlayFast.IsVisible = false;
		btnPlayFast.IsInteractive = false;
		dfspritePlayFast.IsVisible = true;
	}
	void InvisibleSettings(){
		btnSettings.IsVisible = false;
		btnSettings.IsInteractive = false;
		dfspriteSettings.IsVisible = true;
	}

	/// <summary>
	/// Hides seven of the buttons but leaves their interactive flags as they are.
	/// </summary>
	public void HideButtons(){
		btnTwitter.IsVisible = false;
		btnFB.IsVisible = false;
		btnPlay.IsVisible = false;
		btnPlayFast.IsVisible = false;
		btnScores.IsVisible = false;
		btnSettings.IsVisible = false;
		btnStore.IsVisible = false;
	}
	/// <summary>
	/// Returns every placeholder to scale one and hides it, undoing ButtonUntweens' shrink to zero
	/// so ButtonTweens' From-zero tweens grow to full size again.
	/// </summary>
	void ResetSpriteScale(){
		DLog.Log ("Resetting sprite scale");
		Vector3 vScale = Vector3.one;
		dfspriteFB.IsVisible = false;
		spriteFB.transform.localScale = vScale;
		dfspriteTwit.IsVisible = false;
		spriteTwitter.transform.localScale = vScale;
		dfspriteStore.IsVisible = false;
		spriteStore.transform.localScale = vScale;
		dfspritePlay.IsVisible = false;
		spritePlay.transform.localScale = vScale;
		dfspriteSettings.IsVisible = false;
		spriteSettings.transform.localScale = vScale;
		dfspriteScores.IsVisible = false;
		spriteScores.transform.localScale = vScale;
		dfspritePlayFast.IsVisible = false;
		spritePlayFast.transform.localScale = vScale;
	}

	/// <summary>
	/// Logo exit: it nudges 0.25 units right over logoOutRightTime, then the gift timer leaves and
	/// the logo moves 5 units left from the nudged spot (net 4.75 left of its start). On fast start
	/// the background also rises 5 units; otherwise the rotate tween handles its own exit.
	/// </summary>
	IEnumerator MainMoveOut(){
		premiumButton.gameObject.SetActive(false);
		DLog.Log ("Main move out");
		MasterAudio.PlaySoundAndForget (sounds.soundMenuConfirm);
		logoOrigPos = transform.position;
		transform.DOMove (new Vector3(transform.position.x + 0.25f, transform.position.y, transform.position.z), logoOutRightTime)
			.SetEase (Ease.InCirc);
		yield return new WaitForSeconds (logoOutRightTime);
		giftTimer.MoveOut ();
		if (fastStartBtn){
			mainBackground.transform.DOMove (new Vector3(mainBackground.transform.position.x, 
				mainBackground.transform.position.y + 5.0f, mainBackground.transform.position.z), logoOutRightTime)
				.SetEase(Ease.InCirc);
		} else {
			rt.MainMoveOut ();
		}
		transform.DOMove (new Vector3(transform.position.x - 5.0f, transform.position.y, transform.position.z), logoOutLeftTime)
			.SetEase(Ease.InCirc).OnComplete (MoveOutComplete);
	}

	/// <summary>
	/// Hides the logo and resets dfControl positions to the Awake values. The background is hidden
	/// only on fast start, the only case where it was moved away.
	/// </summary>
	public void MoveOutComplete(){
		if (fastStartBtn){
			mainBackground.IsVisible = false;
		}
		logoSprite.IsVisible = false;
		mainBackground.Position = mainBackgroundPos;
		logoSprite.Position = logoPos;
	}
	/// <summary>
	/// Brings the main menu back after a move-out or a restart. Without tutorialBack or restarting,
	/// the logo jumps 5 units left and springs elastically to logoOrigPos while the rotate tween
	/// moves in. A restart springs without the jump. Either way the placeholders are reset and
	/// ButtonTweens runs again.
	/// </summary>
	public void ComingBack(){
		DLog.Log ("Setting menu state to main menu");
		mmScript.mmState = mainMenuState.logo;
		MenuState.UpdateMenuState (ActiveMenu.MainMenu, null);
		MasterAudio.PlaySoundAndForget (sounds.mainLogoBackSound);
		DLog.Log ("logosprite pos: " + logoSprite.Position);
		if (!tutorialBack){
			if (!restarting){
				transform.position = new Vector3 (transform.position.x - 5.0f, transform.position.y, transform.position.z);
			}
		}
		DLog.Log ("logosprite pos: " + logoSprite.Position);
		logoSprite.IsVisible = true;
		if (!tutorialBack){
			if (!restarting){
				DOTween.To (() => transform.position, x => transform.position = x, logoOrigPos, 0.5f)
					.SetEase (Ease.OutElastic, amplitude, period);
				rt.MainMoveIn ();
			} else {
				DOTween.To (() => transform.position, x => transform.position = x, logoOrigPos, 0.5f)
					.SetEase (Ease.OutElastic, amplitude, period);
			}
		}
		// Cleared after each return, so one tutorial exit affects only one ComingBack.
		tutorialBack = false;
		giftTimer.MoveIn ();
		ResetSpriteScale ();
		StartCoroutine(ButtonTweens());
	}

	public void StoreButton(){
		DLog.Log ("Store button hit in LRT", Color.magenta);
		MasterAudio.PlaySoundAndForget (sounds.soundButtonClickMajor);
		// Tells the gold store it was opened from here and should return to the main menu when
		// closed.
		gs.calledFromMain = true;
		gs.backToMain = true;
		gs.StoreEnable ();
	}

	public void LeaderboardsBtn(){
		// Only a NetVerified reachability status counts as online; in that case it repeats the
		// sign-in before showing the leaderboard, and otherwise shows the no-internet notice.
		bool isInternetConnected = InternetReachabilityVerifier.Instance.status == InternetReachabilityVerifier.Status.NetVerified;
		if (isInternetConnected) {
			Social.localUser.Authenticate ((bool success) => {
				DLog.Log ("Google Play sign-in success: " + success);
				if (success) {
					gm.achMan.LoadGoogleAchievements ();
				}
			});
			MasterAudio.PlaySoundAndForget (sounds.soundButtonClickMinor);
			Social.ShowLeaderboardUI (); 
		} else {
			StartCoroutine (NoInternetInOut ());
		}
	}

	/// <summary>
	/// The notice fades in over 0.3s, stays for 3s, fades out over 0.3s, and is then deactivated by
	/// NoInternetDone.
	/// </summary>
	IEnumerator NoInternetInOut(){
		noInternetLabel.gameObject.SetActive(true);
		noInternetLabel.IsVisible = true;
		noInternetLabel.Opacity = 0.0f;
		DOTween.To (() => noInternetLabel.Opacity, x => noInternetLabel.Opacity = x, 1f, 0.3f);
		yield return new WaitForSeconds (3f);
		DOTween.To (() => noInternetLabel.Opacity, x => noInternetLabel.Opacity = x, 0f, 0.3f)
			.OnComplete(NoInternetDone);
	}

	public void NoInternetDone(){
		noInternetLabel.IsVisible = false;
		noInternetLabel.gameObject.SetActive(false);
	}

	/// <summary>
	/// Puts the white cover at the back and fades it in; RotationTweenRestart fades it out again at
	/// its end.
	/// </summary>
	public void WhiteBackground(){
		whiteCover.ZOrder = 0;
		whiteCover.IsVisible = true;
		optCoverIn.Play ();
	}

	//Restarting stuff now
	public void StartRestartTweens(){
		// Parent and self are activated first because Unity cannot start a coroutine on an
		// inactive object.
		transform.parent.gameObject.SetActive(true);
		gameObject.SetActive(true);
		StartCoroutine (RotationTweenRestart());
	}

	/// <summary>
	/// Restart version of the intro without the splash. The logo parent is placed one screen width
	/// plus 200 to the left and slides to centerSprite in 1s. The flash starts at 0.6s, followed by
	/// the same overshoot rotation and settle, and the white cover fades out 0.5s after the settle
	/// begins.
	/// </summary>
	public IEnumerator RotationTweenRestart(){
		DLog.Log ("MainMenuIssue: RotationTweenRestart on object: " + gameObject.name);
		parentSprite.Opacity = 1.0f;
		mainBackground.Opacity = 1.0f;
		logoSprite.Opacity = 1.0f;
		parentSprite.Position = new Vector3 (-Screen.width - 200f, parentSprite.Position.y, parentSprite.Position.z);
		logoSprite.IsVisible = true;
		mainBackground.IsVisible = true;
		parent.transform.DOMove (centerSprite.position, 1f);

		yield return new WaitForSeconds(0.6f);
		StartCoroutine (WhiteFlashRestart ());

		yield return new WaitForSeconds(scaleTime);
		transform.DORotate(new Vector3(0f,0f,tooFarRotationAmount),logoRotationTime);
		logoTween.TweenIn(scaleUpTime);
		yield return new WaitForSeconds(logoRotationTime);
		// Waits one extra frame after the rotation time before starting the restart menu and the
		// rotation back.
		yield return null;
		rotateT.StartMenuRestart ();
		transform.DORotate (Vector3.zero, rotateBackTime);


		yield return new WaitForSeconds(0.5f);
		optCoverOut.Play ();
	}

	public void FadeOutRestart(){
		DLog.Log ("FadeOutRestart");
		rotateT.GrowAndFadeOut ();
	}
	/// <summary>
	/// Opacity is reset to zero first so the flash is visible again on a restart, and the sound
	/// comes at half the usual delay; for example, 0.5s becomes 0.25s.
	/// </summary>
	IEnumerator WhiteFlashRestart(){
		whiteLogoSprite.Opacity = 0.0f;
		DOTween.To (() => whiteLogoSprite.Opacity, x => whiteLogoSprite.Opacity = x, 1f, 
			whiteFlashTimeUp).OnComplete (tfwf.SecondFlash);
		yield return new WaitForSeconds (flashSoundDelay/2f);
		MasterAudio.PlaySoundAndForget (sounds.logoFlash);
	}

	/// <summary>
	/// Opens the fixed page in the system browser through Application.OpenURL.
	/// </summary>
	public void ButtonFB(){
		Application.OpenURL("https://www.facebook.com/ExampleGamePage/");
	}

	public void ButtonTweet(){
		Application.OpenURL("https://twitter.com/ExampleGamePage");
	}

	public void ButtonGoog(){
			ViewQuests ();
	}

	public void PremiumButtonPressed(){
		// Works only in debug builds. From the third press on, if premium is not owned, it sets
		// the premium flag, saves PlayedTutorial and shows confirmation text on the button.
		if (!Debug.isDebugBuild){
			return;
		}
		premiumPresses++;
		if (premiumPresses > 2){
			if (!DKUnityIAP.hasPremium){
				DKUnityIAP.hasPremium = true;
				SPrefs.SetInt("PlayedTutorial", 1);
				StartCoroutine (PremiumDebugText());

			}
		}
	}

	/// <summary>
	/// Sends an accept request through Google Play Games quests; the callback only logs success or
	/// failure.
	/// </summary>
	void AcceptQuest(GooglePlayGames.BasicApi.Quests.IQuest toAccept) {
		Debug.Log("Accepting Quest: " + toAccept);
		PlayGamesPlatform.Instance.Quests.Accept(toAccept, (GooglePlayGames.BasicApi.Quests.QuestAcceptStatus status, GooglePlayGames.BasicApi.Quests.IQuest quest) => {
			if (status == GooglePlayGames.BasicApi.Quests.QuestAcceptStatus.Success) {
				DLog.Log ("Quest Accepted: " + quest.Name);
			} else {
				DLog.Log ("Quest Accept Failed: " + status);
			}
		});
	}

	// This method assumes the quest is complete and
	// ready to be claimed.
	void ClaimMilestone(GooglePlayGames.BasicApi.Quests.IQuestMilestone toClaim) {
		Debug.Log("Claiming Milestone: " + toClaim);
		// On success, the milestone's reward bytes are decoded with the system default encoding
		// and passed with the quest name to the completion listener for display.
		PlayGamesPlatform.Instance.Quests.ClaimMilestone(toClaim, ((status, quest, milestone) => {
			if (status == GooglePlayGames.BasicApi.Quests.QuestClaimMilestoneStatus.Success) {
				qcl.googleRewardString = System.Text.Encoding.Default.GetString(milestone.CompletionRewardData);
				qcl.googleQuestName = quest.Name;
				qcl.DisplayCompletedQuest(6);
				DLog.Log ("Milestone Claimed and reward: " + qcl.googleRewardString);
			} else {
				DLog.Log ("Milestone Claim Failed: " + status);
			}
		}));
	}

	//This exists just for visual confirmation of my success
	IEnumerator PremiumDebugText(){
		// Shows the confirmation text for 1s and then clears the button text.
		premiumButton.Text = "PREMIUM GRANTED";
		yield return new WaitForSeconds (1f);
		premiumButton.Text = string.Empty;
	}

	public void CoverOut(){
		bgCoverOut.Play ();
	}
	/// <summary>
	/// Hides the background cover; ButtonTweens activates and shows it again the next time the menu
	/// comes in.
	/// </summary>
	public void CoverOutDone(){
		bgCover.IsVisible = false;
	}

	void OnEnable (){
		// These are static events, so each subscription is removed in OnDisable; otherwise a
		// disabled or destroyed menu would still receive them.
		GameEvents.boughtPremium += HandlePremiumBought;
		GameEvents.changedLanguage += GetStrings;
	}
	void OnDisable(){
		GameEvents.boughtPremium -= HandlePremiumBought;
		GameEvents.changedLanguage -= GetStrings;

	}
	/// <summary>
	/// Swaps the indicators only on the start instance and only while the "get" indicator is
	/// showing; if no indicator is showing, nothing changes.
	/// </summary>
	void HandlePremiumBought(){
		if (realStartObject){
			if (premiumGetSprite.IsVisible) {
				premiumGetSprite.IsInteractive = false;
				premiumGetSprite.IsVisible = false;
				premiumHasSprite.IsVisible = true;
			}
		}
	}

	/// <summary>
	/// Shows the quest UI. Of the callback results, only quest acceptance and milestone claim
	/// requests are acted on, each passed to its own helper.
	/// </summary>
	public void ViewQuests(){
		Debug.Log ("clicked:ViewQuests");
		PlayGamesPlatform.Instance.Quests.ShowAllQuestsUI((result, quest, mile) => {
			if(result == GooglePlayGames.BasicApi.Quests.QuestUiResult.UserRequestsQuestAcceptance){
				DLog.Log ("User Requests Quest Acceptance");
				AcceptQuest(quest);
			}
			if(result == GooglePlayGames.BasicApi.Quests.QuestUiResult.UserRequestsMilestoneClaiming){
				Debug.Log ("User Requests Milestone Claim");
				ClaimMilestone(mile);
			}
		});
	}

	/// <summary>
	/// Hides the welcome and level name labels; RestartMainMenu calls this first.
	/// </summary>
	public void TurnOffLevelLabel(){
		welcomeLabel.IsVisible = false;
		levelNameLabel.IsVisible = false;
	}

}
