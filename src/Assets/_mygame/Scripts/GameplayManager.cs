/*
 * Runs the move from the title menu into live play and keeps a few per-session flags around it.
 * Start looks up scene objects and either starts play at once or waits for StartGame, which hides
 * the player and hands off to the GameStartCo coroutine. That coroutine fades the menu, picks the
 * starting world, moves the camera, waits on calibration, the coin-doubler offer and unlock
 * screens, then shows the player and turns on spawning. The static flags pregame and inGame mark
 * the setup phase and live play for other classes, while reset, backToMenu and moreThan1stTime
 * decide which fade and HUD intro the next start uses. A polling coroutine switches control
 * schemes when a joystick appears or disappears, and two helper coroutines fit dialogue text to
 * its label and type it out.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine.Analytics;
using Heyzap;
using DG.Tweening;
using Moments;
using SA.iOS.GameKit;
using SA.Analytics.Google;
using Firebase.Analytics;

public class GameplayManager : MonoBehaviour {

	/// <summary>
	/// Counts StartGame calls since this object woke; it is reported once, from OnApplicationQuit.
	/// </summary>
	public int timesPlayedSession;
	public float OldManTextScale = 0.92f;
	public ActiveUIControl auic;
	public LogoRotateTweens lrt;
	public LevelIntroBanner lib;
	public GameObject startingWeapon;
	/// <summary>
	/// Static so other classes can test it without a reference; it is set true only at the end of
	/// GameStartCo, once the player can move and spawning has begun.
	/// </summary>
	public static bool inGame;
	public CoinDoublerScript cds;
	public dfSprite whiteCover2;
	public dfTweenFloat whiteCover2Out;
	public UnlockManager unlockMan;
	public AbilityMenu abilityMenu;
	public HUDIntro hudIntro;
	public PlayerControl pc;
	public SocialSharing socialSharing;
	public RotateSword rs;
	public GameStats stats;
	public GiftTimer gift;
	public MenuCameraPosition mcp;
	public FullScreenFaderUI faderUI;
	public TestCameraMovement camSmooth;
	public dfSprite whiteCover;
	public dfSprite blackCover;
	public dfSprite mainMenuRoot;
	public dfButton btnBack;
	public dfButton btnContinue;
	public dfTweenFloat whiteIn;
	public dfTweenFloat whiteOut;
	public dfTweenFloat blackIn;
	public dfTweenFloat blackOut;
	public SpriteRenderer UICharacterSR;
	public GameObject UICharObj;
	public SpriteRenderer UISwordSR;
	public GameObject UISwordObj;
	public SpriteRenderer UIBlockSR;
	public SpriteRenderer charSR;
	public SpriteRenderer swordSR;
	public SpriteRenderer shadowSR;
	public EnemySpawner spawner;
	public EndlessSpawner endSpawner;
	public bool endlessMode;
	
	/// <summary>
	/// World position of the menu character, saved in Start so CompleteUIFade can put it back after
	/// the fade.
	/// </summary>
	private Vector3 UICharOrig;
	
	public float HUDIntroWaitTime = 0.5f;
	public float enablePlayerWaitTime = 0.5f;
	public float enableControlsTime = 1f;
	
	public Transform player;
	public Transform startPos;
	public GameObject shadow;
	public Vector3 shadowNudge;
	public GameObject playerMoveFX;
	public FollowCamera followCamera;
	
	IntroOldManStore ioms;
	
	public Transform OldManStore;
	
	public Transform spawnPoint;
	public Transform[] destPoints;
	public StoreScript storeScript;
	
	public GameEvents events;
	
	public GameObject traps1;
	public GameObject traps2;
	
	public Transform trapTarget1;
	public Transform trapTarget2;
	public Transform storeDest;
	public Transform playerSpawnPos;
	public Transform playerDespawnPos;
	public Transform playerTargetPos;
	public Transform slimeSpawnPos;
	public Transform slimeTargetPos;
	public Transform storeSpawnPos;
	public Transform storeTargetPos;
	public Transform storeGuy;
	public Transform introSlime;
	public float cameraTweenTime;
	public float cameraTweenWait;
	
	public float talkTime = 3f;
	public float afterSlimeTime = 3f;
	public float dialog2Time = 1f;
	public float dialogHitTime = .5f;
	public float recoverTime = 2f;
	public float dialog5Time = 2f;
	public float dialogControlsTime = 2f;
	public Transform tutorialLabel;
	public Transform[] tutorialObjs;
	public TileFadeOut levelChange;
	internal bool tutorial;
	public Tutorial tutScript;
	public float tutorialEndTime = 3f;
	Transform manager;
	
	public dfTweenFloat opacIn;
	public dfTweenFloat opacOut;
	
	public bool solid;
	public bool earlyTutEnd;
	public bool playedTutorial;
	
	public bool playerDead, startingGame;
	
	public bool connected;
	internal InControl.TouchManager tm;
	internal GameObject stick;
	public CharSelectMenu controlMenu;
	
	public float yOffset = -.9f;
	public dfTweenFloat logoOut;
	public dfTweenFloat controllerIn;
	public dfTweenFloat controllerOut;
	public dfLabel controllerLabel;
	bool controllerFlash;
	public bool enableTestController, simulateController;
	/// <summary>
	/// Control scheme that was active before a controller forced scheme 1; it is restored on
	/// disconnect.
	/// </summary>
	int revertControls;
	
	public Transform invulnHitEffect;
	public Transform projHitEffect;
	
	public bool levelLabelUp;
	public bool swarmLabelUp;
	
	public PlaylistController titlePlaylist;
	
	Transform store;
	
	internal bool preserveGodMode;
	
	public bool waitingForCalibration;
	
	public GameObject defaultWeapon;
	
	/// <summary>
	/// Set by GameReset so the next GameStartCo skips the white fade and its 2 s wait, and takes
	/// the reset branch of the HUD intro.
	/// </summary>
	public bool reset;
	
	public Transform charStartPoint;
	public LevelSelectMenu lsm;
	public bool moreThan1stTime;
	public bool backToMenu;
	public bool endless;
	/// <summary>
	/// True from early in GameStartCo until the player gets control; GameReset also clears it.
	/// </summary>
	public static bool pregame;
	/// <summary>
	/// Shadow tint read in Start, because StartGame clears the shadow to transparent and
	/// GameStartCo puts this tint back.
	/// </summary>
	Color shadowColor;
	PlayerHealth ph;
	InventoryManager im;
	public Recorder gifRecorder;
	public QuestCompletionListener qcl;
	public AchievementManager achMan;
	float textScale;
	/// <summary>
	/// Text scale a label had before TestScale first shrank it, paired with lastLabel so repeated
	/// fits on one label don't compound.
	/// </summary>
	float origTextScale;
	dfLabel lastLabel;
	bool firstPlay;

	// Use this for initialization
	void Awake(){
        // Any non-skipped start mutes three buses here, and GameStartCo unmutes them once the menu
        // has faded out.
        timesPlayedSession = 0;
		pregame = false;
		waitingForCalibration = false;
		inGame = false;
		Time.timeScale = 1f;
		if (!AppOptions.skipMainMenuStatic) {
			DLog.Log("Muting busses");
			MasterAudio.MuteBus("SFX");
			MasterAudio.MuteBus("ENMNorm");
			MasterAudio.MuteBus("ENMDeath");
		}
		
		startingGame = false;
		
		//Check if the key already exists
		if(SPrefs.HasKey("TimesPlayed")){
			// Counts how many times this object has woken, across runs. The ad coroutines show ads
			// only when it is above 2, so the first two stay ad-free.
			SPrefs.SetInt("TimesPlayed",SPrefs.GetInt("TimesPlayed")+1);
		}
		else{
			SPrefs.SetInt("TimesPlayed",1);
		}
		
		// Falls back to the object tagged "Spawner" when none is set in the inspector; this throws
		// if no such object exists.
		if(spawner == null){
			spawner = GameObject.FindGameObjectWithTag("Spawner").GetComponent<EnemySpawner>();
		}
	}
	
	/// <summary>
	/// The events are static, so they hold this instance's handlers; OnDisable removes the same
	/// three so a disabled object is no longer called.
	/// </summary>
	void OnEnable(){
		GameEvents.playerDead += HandlePlayerDeath;
		GameCenterManager.OnAuthFinished += OnAuthFinished;
		GameEvents.gameReset += GameReset;	
	}
	 
    void OnDisable(){
		GameEvents.playerDead -= HandlePlayerDeath;
		GameCenterManager.OnAuthFinished -= OnAuthFinished;
		GameEvents.gameReset -= GameReset;
	}

	/// <summary>
	/// Puts the default weapon back and sets reset, so the next GameStartCo takes the shorter
	/// restart path.
	/// </summary>
	void GameReset(){
		pregame = false;
		
		EquipWeapon(defaultWeapon);
		
		reset = true;
	}
	
	void OnAuthFinished (SA.Common.Models.Result res) { 
		if(res.IsSucceeded) {
			
			FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventLogin);
			
			//Send request to load achievements we've completed (in case we lost our progress locally)
			GameCenterManager.LoadAchievements();
			
			DLog.Log("Player Authored ID: " + GameCenterManager.Player.Id + "\nAlias: " + GameCenterManager.Player.Alias);
		} else {
			DLog.Log ("Game Center: Player auth failed");
		}
	}
	
	public void HandlePlayerDeath(){
		playerDead = true;
	}
	void Start () {
		im = GameObject.FindGameObjectWithTag("Inventory").GetComponent<InventoryManager>();
		ph = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerHealth>();
		
		shadowColor = shadowSR.color;
		
		DLog.Log (Input.GetJoystickNames()+"");
		
		UICharOrig = UICharObj.transform.position;
		
		// First run stores 1, the next Start turns it to 0, and it stays 0 from then on.
		if(SPrefs.HasKey("FirstTime")){
			if(SPrefs.GetInt("FirstTime") == 1){
				SPrefs.SetInt("FirstTime",0);
			}
		}
		else{
			SPrefs.SetInt("FirstTime",1);
		}
		
		GameCenterManager.Init();
		
		tm = GameObject.FindGameObjectWithTag("InControl").GetComponent<InControl.TouchManager>();
		// Child 1 of the touch manager is the on-screen stick; it stays hidden until
		// EnableControls is called with control scheme 3.
		stick = tm.transform.GetChild(1).gameObject;
		stick.SetActive(false);
		
		// The skip-menu option plays the logo exit and begins play at once, before the manager
		// lookup and controller polling below.
		if(AppOptions.skipMainMenuStatic){
			logoOut.Play();
			StartGame();
		}
		
		manager = GameObject.FindGameObjectWithTag("UIManager").transform;
		StartCoroutine(ControllerListener());
	}
	
	public void StartGame(){
		timesPlayedSession++;
		shadowSR.color = Color.clear;
		
		DLog.LogWarning("Starting game");
		
        Analytics.CustomEvent("GameplayStarted", new Dictionary<string, object>{});
		FirebaseAnalytics.LogEvent("GameplayStarted");
		
        PlayerStats.sessionGold = 0;
		
		startingGame = true;
		
		// The player's body and sword stay hidden during the menu fade; GameStartCo turns them
		// back on after moving the player to startPos.
		charSR.enabled = false;
		swordSR.enabled = false;
		playerMoveFX.SetActive(false);
		
		StartCoroutine(GameStartCo());
	}
	
	public void WhiteOutScreen(){
		lrt.rotateT.lockRotation = true;
		DLog.Log("Whiting out screen");
		whiteCover.IsVisible = true;
		// The 500 px margin lets the cover still fill the view when it is offset or scaled by its
		// tween.
		whiteCover.Width = Screen.width + 500;
		whiteCover.Height = Screen.height + 500;
		whiteIn.Play();
	}
	
	public void BlackOutScreen(){
		faderUI.SizeUp();
		blackCover.Width = Screen.width + 5000;
		blackCover.Height = Screen.height + 5000;
		blackCover.IsVisible = true;
		blackIn.Play();
	}
	
	public IEnumerator GameStartCo(){
		
		// Asks for a rewarded ad now so one can be ready by the time the ability menu or the coin
		// doubler offers it.
		if(!HZIncentivizedAd.IsAvailable()){
			HZIncentivizedAd.Fetch();
		}
		
		lrt.CoverOut();
		
		// Puts back the bus volumes stored on the player's health, in the order normal enemies,
		// boss, enemy deaths, SFX.
		if(ph.busVolumes.Length > 1){
			MasterAudio.SetBusVolumeByName("ENMNorm",ph.busVolumes[0]);
			MasterAudio.SetBusVolumeByName("Boss",ph.busVolumes[1]);
			MasterAudio.SetBusVolumeByName("ENMDeath",ph.busVolumes[2]);
			MasterAudio.SetBusVolumeByName("SFX",ph.busVolumes[3]);
		}
		
		DLog.Log("Gamestartcoro");
		
		pregame = true;
		
		if(!AppOptions.TutorialSkip){
			levelChange.tutorial = true;
		}
		else{
			levelChange.tutorial = false;
		}
		
		LogoRotateTweens.menuOn = false;
		
		if(GiftTimer.startWithGift){
			gift.ApplyGift();
		}
		
		DLog.Log("Rand reward retrieval for slot 1: " + GameStorage.GetValue("RandRewardAvailable1",0));
		
		//First randomchest reward
		if(GameStorage.GetValue("RandRewardAvailable1",0) > 0){
			DLog.Log("Rand reward available in slot 1");
			im.AddItem(GameStorage.GetValue("RandRewardAvailable1",0));
			GameStorage.SetValue("RandRewardAvailable1",0);
		}
		else{
			DLog.Log("No rand reward in slot 1");
		}
		
		//Second randomchest
		if(GameStorage.GetValue("RandRewardAvailable2",0) > 0){
			DLog.Log("Rand reward available in slot 2");
			im.AddItem(GameStorage.GetValue("RandRewardAvailable2",0));
			GameStorage.SetValue("RandRewardAvailable2",0);
			
		}
		else{
			DLog.Log("No rand reward in slot 2");
		}
		
		// On a fresh start or a return to the menu the screen goes white, and the 2 s wait below
		// matches the 2 s character fade, so the world swap happens under full cover.
		if(!reset || backToMenu){
			WhiteOutScreen();	
		}
		
		DLog.Log("UI Char scale: " + UICharObj.transform.localScale);
		// Tweens a value from 1 to 0 over 2 s; FadeOutChar applies it as sprite alpha each frame,
		// and CompleteUIFade runs when it ends.
		iTween.ValueTo(UICharObj,
			iTween.Hash("time",2f,
						"from",1f,
						"to",0f,
						"onupdatetarget",this.gameObject,
						"onupdate","FadeOutChar",
						"oncompletetarget",this.gameObject,
						"oncomplete","CompleteUIFade")
			);
						
		//Stop menu banners
		abilityMenu.StopAll();
		
		if(!reset || backToMenu){
			yield return new WaitForSeconds(2f);
		}
		
		auic.EnableGameplayUI();
		
		// A saved DefaultLevel of 1 to 4 picks forest, town, dungeon or throne, with the level
		// number taken from the level-select menu. Any other saved value leaves the spawner's
		// world and level as they were.
		if(SPrefs.HasKey("DefaultLevel") && !AppOptions.endless){
			DLog.Log("Found a default level");
			switch(SPrefs.GetInt("DefaultLevel")){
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
		}
		else{
			DLog.Log("No default level");
			// Without a saved level, mode 3 starts in the throne world. Otherwise the forest is
			// used unless the world is hijacked, in which case the spawner's preset world is kept.
			if(AppOptions.mode == 3){
				DLog.Log("Choosing throne level because it's advanced mode",Color.green);
				spawner.worldToStartWith = 4;
				spawner.levelNumber = lsm.throneNum;
			}
			else if(!AppOptions.hijackWorld){
				DLog.Log("Choosing forest level");
				spawner.worldToStartWith = 1;
				spawner.levelNumber = lsm.forestNum;
			}
			else{
				DLog.Log("World hijacked, starting with: " + spawner.worldToStartWith,Color.cyan);
			}
			
		}
		
		DLog.Log("Test game log");
		
		//Get rid of tiles / reset tiles if in gameplay
		levelChange.GameplayReset();
		
		DLog.Log("Test game log2");
		DOTween.Clear(false);
		followCamera.tracking = false;
		
		iTween.CameraFadeDestroy();
		
		mainMenuRoot.IsVisible = false;
		
		btnBack.IsVisible = false;
		btnContinue.IsVisible = false;
		
		StopCoros();
		mcp.Stop();
		
		// Places the camera one unit left of the start position, so the 2 s DOMove below slides it
		// right onto startPos.
		Camera.main.transform.position = new Vector3(startPos.position.x-1f,startPos.position.y,-10);
		
		camSmooth.rounding = true;
		StopCoroutine("CameraPosition");
		// The one-frame-plus wait gives stopped coroutines and tweens time to settle before every
		// iTween is halted.
		yield return new WaitForSeconds(.1f);
		iTween.Stop();
		
		backToMenu = false;
		
		whiteOut.Play();
		whiteCover2Out.Play();
		
		iTween.Stop(Camera.main.gameObject);
		
		Camera.main.transform.DOMove(new Vector3(startPos.position.x,startPos.position.y,-10f),2f).SetId<Tween>(99);
		
		MasterAudio.UnmuteBus("SFX");
		MasterAudio.UnmuteBus("ENMNorm");
		MasterAudio.UnmuteBus("ENMDeath");
		
		DLog.Log("Old tutorial code");
		DLog.Log("Done with old tutorial code");
		
		LogoRotateTweens.fastforward = false;
		player.GetComponent<HealthScript>().hp = player.GetComponent<HealthScript>().maxHP;
		
		DLog.Log("yielding");
		yield return new WaitForSeconds(1f);
		
		DLog.Log("Starting weapon");
		if(startingWeapon != null){
			EquipWeapon(startingWeapon);
		}
		
		// Scheme 2 without calibration brings in the calibration screen and checks once per frame
		// until waitingForCalibration turns false.
		if(AppOptions.controls == 2 && !lrt.charMenu.calibrated){
			DLog.Log("Calibration needed");
			waitingForCalibration = true;
			controlMenu.BringInCalibrate();
			while(waitingForCalibration){
				yield return null;
			}
		}
		
		bool cdsOffer = cds.OfferSingleDoubler();
		
		if(AppOptions.controls == 1){
			InControlInputAdapter.blockPresses = false;
		}
		
		// While the doubler offer is up, player control is off; the 0.25 s pauses on each side
		// keep it apart from the transitions around it.
		if(cdsOffer){
			pc.controlsEnabled = false;
			yield return new WaitForSeconds(.25f);
			cds.OfferIn();
			while(cds.offerVisible){
				yield return null;
			}
			yield return new WaitForSeconds(.25f);
		}
		
		while(abilityMenu.waitingForAd){
			yield return null;
		}
		
		DLog.Log("Out of calibration loop; Starting Unlocks.");
		// Runs the ability menu's unlock sequence to its end before the HUD comes in.
		yield return StartCoroutine(abilityMenu.GamplayWithUnlocks());
		DLog.Log("Done with Unlocks");
		
		yield return new WaitForSeconds(HUDIntroWaitTime);
		DLog.Log("HUD intro called");
		// After a reset or a return, the HUD is either fully enabled, if the tutorial has just
		// been played, or has its tweens reset. Both flags are then cleared so the following start
		// counts as fresh.
		if(reset || moreThan1stTime){
			
			DLog.Log("Reset HUD",Color.magenta);
			if(playedTutorial){
				DLog.Log("Enable HUD because tutorial",Color.magenta);
				playedTutorial = false;
				hudIntro.EnableHUD();
			}
			else{
				DLog.Log("Reset HUD because no tutorial",Color.magenta);
				hudIntro.ResetHUDTweens();
			}
			
			reset = false;
			moreThan1stTime = false;
			
		}
		else{
			DLog.Log("Enable HUD",Color.magenta);
			hudIntro.EnableHUD();
		}
		
		DLog.Log("Playerpos changing");
		player.position = startPos.position;
		yield return new WaitForSeconds(enablePlayerWaitTime);
		
		charSR.enabled = true;
		swordSR.enabled = true;
		rs.rotating = true;
		shadow.SetActive(false);
		shadowSR.color = shadowColor;
		shadowSR.enabled = true;
		
		player.GetComponent<CircleCollider2D>().enabled = true;
		
		followCamera.tracking = true;
		
		yield return new WaitForSeconds(enableControlsTime);
		
		DLog.Log("Enabling controls");
		playerMoveFX.SetActive(true);
		
		pc.enabled = true;
		pc.EnableControls();
		
		// Randomized mode fills in a random score, a coin total from 5000 to 24990 in steps of 10
		// (Range 500 to 2499 times 10), and a timer from 300 to 1999.
		if(AppOptions.isRandomized){
			GameObject.FindGameObjectWithTag("Scripts2").GetComponent<ScoreCalculator>().RandomScore();
			SPrefs.SetInt("dk_coins",UnityEngine.Random.Range(500,2500) * 10);
			events.CurrencyChangedNoUpdate();
			stats.timer = UnityEngine.Random.Range(300,2000);
		}
		
		stats.timeStarted = true;
		
		mainMenuRoot.IsInteractive = false;
		mainMenuRoot.IsVisible = false;
		DLog.Log("Setting in game to true");
		// Setup is over here: pregame goes false and inGame goes true only once the player can
		// move.
		pregame = false;
		inGame = true;
		
		// Normal play starts the level spawner; endless mode starts the endless spawner and
		// reports its level number instead.
		if(!AppOptions.endless){
			spawner.enableSpawning = true;
			
			events.GameStart(spawner.levelNumber);
			
			spawner.Spawn();
		}
		else{
			endSpawner.endlessSpawn = true;
			events.GameStart(endSpawner.levelNumber);
			endSpawner.StartEndless();
		}
		
		if(AppOptions.enableBotStat){
			events.BotWasIncremented(ActiveMenu.InGame);
		}
		
		if(AppOptions.gifSharingStat){
			DLog.Log("Starting gif recording");
			gifRecorder.Record();
		}
		else{
			DLog.Log("Not starting gif recording");
		}
		
		qcl.StartListener();
		
		// The level banner shows the world chosen above, even in endless mode.
		lib.MoveIn(spawner.worldToStartWith);
	}
	
	public void StopCoros(){
		iTween.Stop();
		
		StopCoroutine("CameraPosition");
	}
	
	public void ShadowIn(){
		shadow.SetActive(true);
		
		//shadow at start position + y nudge
		shadow.transform.position = startPos.position + shadowNudge;
	}
	
	/// <summary>
	/// From the third wake on, shows an interstitial, sets the shared ad-pause flag and holds until
	/// something clears it; earlier it yields just one frame.
	/// </summary>
	IEnumerator ShowInterstitialAd(){
		if(SPrefs.GetInt("TimesPlayed") > 2){
			Heyzap.HZInterstitialAd.Show();
			
			AdManager.adPause = true;
			yield return StartCoroutine(Pause());
		}
		else{
			yield return null;
		}
	}
	
	IEnumerator ShowVideoAd(){
		if(SPrefs.GetInt("TimesPlayed") > 2){
			Heyzap.HZInterstitialAd.Show();
			
			AdManager.adPause = true;
			yield return StartCoroutine(Pause());
		}
		else{
			yield return null;
		}
	}
	
	/// <summary>
	/// Called by the iTween value tween with the alpha (1 down to 0); the block sprite fades only
	/// while its object is active.
	/// </summary>
	void FadeOutChar(float val){
		UISwordSR.color = new Color(1f,1f,1f,val);
		UICharacterSR.color = new Color(1f,1f,1f,val);
		if(UIBlockSR.gameObject.activeSelf){
			UIBlockSR.color = new Color(1f,1f,1f,val);
		}
	}
	
	void CompleteUIFade(){
		UICharObj.transform.position = UICharOrig;
	}
	
	/// <summary>
	/// Creates the weapon as a child of the player, at the prefab's offset. The rs and swordSR
	/// references are pointed at the new copy, so later steps such as GameStartCo act on it. The
	/// sword sprite starts hidden, and GameStartCo shows it once the player is placed.
	/// </summary>
	public void EquipWeapon(GameObject weapon){
		
		rs.rotating = false;
		
		GameObject newWeaponPrefab = weapon;
		WeaponStats ws = newWeaponPrefab.GetComponent<WeaponStats>();
		GameObject buttonObj = GameObject.FindGameObjectWithTag("Weapon");
		Transform player = GameObject.FindGameObjectWithTag("Player").transform;
		GameObject newWeapon = Instantiate(newWeaponPrefab) as GameObject;
		newWeapon.transform.parent = player;
		newWeapon.transform.localPosition = Vector3.zero + ws.offset;
		rs = newWeapon.GetComponent<RotateSword>();
		buttonObj.SetActive(false);
	
		rs.blockSprite = GameObject.FindGameObjectWithTag("BlockSprite").GetComponent<SpriteRenderer>();
		
		rs.radius = ws.radius;
		
		// The clockwise option flips the sign of the prefab's default spin; for example a spin of
		// 180 becomes an orbit speed of -180.
		if(AppOptions.spinClockwise){
			rs.OrbitSpeed = -ws.defaultSpin;
		}
		else{
			rs.OrbitSpeed = ws.defaultSpin;
		}
		
		swordSR = newWeapon.GetComponent<SpriteRenderer>();
		swordSR.enabled = false;
		
		events.WeaponChanged(ws.specialAbility);

		DLog.Log("End of weapon equip function",Color.magenta);
		
	}
	
	public void DisableControls(){
		if(AppOptions.controls == 3){
			stick.SetActive(false);
		}
	}
	
	public void EnableControls(){
		if(AppOptions.controls == 3){
			stick.SetActive(true);
		}
	}
	
	/// <summary>
	/// Checks joystick names once per second. A new connection saves the current scheme, forces
	/// scheme 1 and turns off touch input. Losing every joystick restores the saved scheme and
	/// turns touch back on. The connected flag makes each change fire once, and the popup label
	/// shows only when the menu is not up.
	/// </summary>
	IEnumerator ControllerListener(){
		while(!enableTestController){
			string[] controllers = Input.GetJoystickNames();
			if(!connected && controllers.Length > 0){
				connected = true;
				revertControls = AppOptions.controls;
				AppOptions.controls = 1;
				InControl.TouchManager.ControlsEnabled = false;
				
				if(controlMenu.controlMenuUp){
					controlMenu.ControllerConnected();
				}
				
				if(!LogoRotateTweens.menuOn){
					StartCoroutine(ControllerLabel(true));
				}
				
				DLog.Log("Controller Connected");
			}
			else if(connected && controllers.Length == 0){
				connected = false;
				DLog.Log("Controller Disconnected");
				
				InControl.TouchManager.ControlsEnabled = true;
				
				AppOptions.controls = revertControls;
				
				if(controlMenu.controlMenuUp){
					controlMenu.ControllerDisconnected();
				}
				if(!LogoRotateTweens.menuOn){
					StartCoroutine(ControllerLabel(false));
				}
			}
			
			yield return new WaitForSeconds(1f);
		}
	}
	
	/// <summary>
	/// Works like ControllerListener, but the simulateController flag stands in for real joysticks,
	/// touch input is left alone, and the label always shows.
	/// </summary>
	IEnumerator TestControllerListener(){
		while(enableTestController){
			
			if(!connected && simulateController){
				connected = true;
				revertControls = AppOptions.controls;
				AppOptions.controls = 1;
				
				if(controlMenu.controlMenuUp){
					controlMenu.ControllerConnected();
				}
				
				StartCoroutine(ControllerLabel(true));
				DLog.Log("Controller Connected");
			}
			else if(connected && !simulateController){
				connected = false;
				DLog.Log("Controller Disconnected");
				AppOptions.controls = revertControls;
				
				if(controlMenu.controlMenuUp){
					controlMenu.ControllerDisconnected();	
				}
				StartCoroutine(ControllerLabel(false));
			}
			
			yield return new WaitForSeconds(1f);
		}
	}
	
	/// <summary>
	/// Fills the popup with the connect or disconnect text, lays it out, tweens it in, and starts
	/// the out tween one second later. ControllerOutDone then deactivates it.
	/// </summary>
	IEnumerator ControllerLabel(bool connecting){
		DLog.Log("Controller label");
		controllerFlash = true;
		controllerLabel.gameObject.SetActive(true);
		
		if(connecting){
			controllerLabel.Text = controlMenu.controllerConnect;
		}
		else{
			controllerLabel.Text = controlMenu.controllerDisconnect;
		}
		controllerLabel.IsVisible = true;
		controllerLabel.PerformLayout();
		
		controllerIn.Play();
		
		yield return new WaitForSeconds(1f);
		
		controllerOut.Play();
	}
	
	/// <summary>
	/// Waits one frame at a time while the shared ad-pause flag is set.
	/// </summary>
	IEnumerator Pause(){
		while(AdManager.adPause){
			yield return null;
		}
	}
	
	public void ControllerOutDone(){
		controllerLabel.gameObject.SetActive(false);
	}
	
	void Update () {
	
	}
	
	//--------------------------------------------
    // Scales a dfLabel down so that it fits inside
    // the bounds of the control.
	//--------------------------------------------
    public IEnumerator TestScale( string text, dfLabel dialog )
    {
        // On the first call, or with a new label, the label's current scale is stored as the
        // original. On a repeat call with the same label, that original is restored first, so each
        // fit starts from the unshrunk size.
        if( origTextScale == 0 || dialog != lastLabel )
            origTextScale = dialog.TextScale;
        else
            dialog.TextScale = origTextScale;

        lastLabel = dialog; 
        
        // Render the string invisibly
        dialog.IsVisible = false;
        dialog.Text = text;

        using( var renderer = dialog.obtainRenderer( false ) )
        {
            // How much space does the entire string need?
            var textExtents = renderer.MeasureString( text ).RoundToInt();

            Vector2 extents = new Vector2( textExtents.x, textExtents.y );
            float scale = 0f;

            // Text is too wide; need to shrink it horizontally
            if( extents.x > dialog.Size.x )
            {
                // Fit ratio of the available size to the measured text; if the text is also too
                // tall, the height ratio assigned next replaces this one.
                scale = dialog.Size.x / extents.x;
            }

            // Text is too tall; need to shrink it vertically
            if( extents.y > dialog.Size.y )
            {
                scale = dialog.Size.y / extents.y;
            }

            // Adjust the TextScale proportional to the scaling
            // required to make the text fit, then truncate and
            // normalize to a "friendly" value

            if( scale != 0f )
            {
                // Rounds down to a whole font size and recomputes the ratio. For example, a 32 px
                // font at scale 1 with a ratio of 0.8 gives floor(25.6) = 25, so the ratio becomes
                // 25/32 = 0.78125 and TextScale becomes 0.78125.
                var newFontSize = Mathf.FloorToInt( dialog.Font.FontSize * dialog.TextScale * scale );
                scale = newFontSize / (float)( dialog.Font.FontSize * dialog.TextScale );
    
                dialog.TextScale *= scale;
            }

        }

        DLog.Log( "Final text scale: " + dialog.TextScale );
		// Kept so the scale can be applied again after the scale mode is changed below.
		textScale = dialog.TextScale;

        // Allow the control to return to normal
        dialog.Text = string.Empty;
        // With the scale mode set to None, the label keeps the fitted scale rather than rescaling
        // on its own.
        dialog.TextScaleMode = dfTextScaleMode.None;
        dialog.IsVisible = true;

        // Reapply text scale after changing scaling mode
        dialog.TextScale = textScale;

        yield return null;
    }
	
	/// <summary>
	/// Fits the text to the label first, then adds one character per 0.01 s wait. Each wait lasts
	/// at least a frame, so at 60 fps a 50-character line takes about 0.8 s.
	/// </summary>
	public IEnumerator Typewriter(string text, dfLabel label){
		
		yield return StartCoroutine(TestScale(text, label));
		label.Text = string.Empty;
		
		DLog.Log("Text: " + text);
		
		foreach(char letter in text){
			label.Text += letter;
			yield return new WaitForSeconds(.01f);
		}
		
		yield return null;
		
	}
	
	void OnApplicationFocus(bool hasFocus){
		DLog.Log("Menu state: " + MenuState.mState + " hasFocus: " + hasFocus);
		
		// Coming back to the app during gif sharing returns from the share flow; any other regain
		// of focus logs an app-open event.
		if(MenuState.mState == ActiveMenu.GifShare){
			if(hasFocus){
				socialSharing.GifOutFromShare();
			}
		}
		else{
			if(hasFocus){
				FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventAppOpen);
			}
		}
	}
	void OnApplicationQuit(){
        // Sends the session's start count to both analytics services as the app quits.
        FirebaseAnalytics.LogEvent("times_played_session","timesPlayed",timesPlayedSession);
        Analytics.CustomEvent("times_played_session", new Dictionary<string, object>
			{
				{  "timesPresented", timesPlayedSession }
	        });
    }
}
