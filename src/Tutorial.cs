/*
 * Runs a scripted tutorial: StartTutorial prepares the screen and starts TutorialCoro, which moves
 * the camera and player, spawns the store character and slimes, and advances from one dialog to
 * the next. Most pauses wait both for a fixed delay and for okToProceed, a flag set outside this
 * class, or for tutorialAdvance to be raised, and the code resets the flag to false after each
 * step. TutorialCoro ends by tweening the camera, and that tween's completion callback starts
 * TutorialPart2Coro. Part 2 types out the control, ability and exit buttons and then keeps
 * spawning slimes while inTutorial stays true. GameEvents handlers count kills and react to item
 * pickups, the button handlers cycle controls and abilities behind a one-second lock, and the exit
 * path stops the coroutines and later despawns every pooled object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DG.Tweening;
using Firebase.Analytics;
using InControl;
using UnityEngine;

public class Tutorial : MonoBehaviour
{
	/// <summary>
	/// Half-width of the horizontal band the player must leave before the first movement step
	/// counts as done; with 0.5 and the player at x = 3, the wait ends once x drops below 2.5 or
	/// rises above 3.5.
	/// </summary>
	public float positionRange = 0.5f;

	/// <summary>
	/// Set by each button handler and cleared by BlockFastChange one second later, so repeated
	/// presses inside that second are ignored.
	/// </summary>
	private bool blocked;

	public UIIndicatorCop uicop;

	public GameplayManager gm;

	public CinemaBars cb;

	public ScoreCalculator score;

	public LogoRotateTweens lrt;

	public GiftTimer gift;

	public HUDIntro hud;

	public CharSelectMenu controlMenu;

	public int tutorialStage;

	public EnemySpawner spawner;

	private Animator anim;

	private Transform manager;

	private Transform player;

	private Transform store;

	private IntroOldManStore ioms;

	public GameEvents events;

	public float cameraTweenTime;

	public float cameraTweenWait;

	public float talkTime;

	public float talkTime2;

	public float talkTime3 = 4f;

	public float afterSlimeTime;

	public float dialogHitTime;

	public float recoverTime;

	public float dialog5Time;

	public float tutorialEndTime;

	/// <summary>
	/// A single WaitForSeconds is created once and reused by every BlockFastChange run.
	/// </summary>
	private WaitForSeconds oneSecWait = new WaitForSeconds(1f);

	/// <summary>
	/// Raised outside this class; TutorialCoro waits for it to reach 1, then 2, before each
	/// scripted scene resumes.
	/// </summary>
	public int tutorialAdvance = 0;

	/// <summary>
	/// Static so other code can check whether the tutorial is active. The event handlers only react
	/// while it is true, and the free-play spawn loop runs until AfterExitOut clears it.
	/// </summary>
	public static bool inTutorial;

	/// <summary>
	/// Static flag set outside this class and read after each practice kill to pick the "hit"
	/// dialog branch. The first check clears it; the second check reads it without clearing it.
	/// </summary>
	public static bool playerHit = false;

	public Transform thrownSword;

	public Transform thrownSwordTarget;

	public GameObject spinPotion;

	public float thrownSwordTime = 1f;

	public float swordWait1;

	public float swordWait2;

	public float swordWait3;

	public float swordThrowTime;

	public Transform defaultSlime;

	public Transform spawn1;

	public Transform spawn2;

	public Transform spawn3;

	/// <summary>
	/// Seconds the free-play loop waits after each slime it spawns.
	/// </summary>
	public float monsterSpawnPause = 1f;

	/// <summary>
	/// Counts every monster killed while inTutorial is true; TutorialCoro waits on it reaching 3.
	/// </summary>
	private int monsterKills;

	/// <summary>
	/// Number of free-play slimes the spawn loop believes are alive. Part 2 sets it to 4 after
	/// spawning its four slimes, and kills only lower it once endLoop is true.
	/// </summary>
	private int monsterNum;

	/// <summary>
	/// Once true, each kill decrements monsterNum so the free-play loop replaces the slime.
	/// </summary>
	private bool endLoop;

	/// <summary>
	/// The free-play loop spawns only while monsterNum is below this value.
	/// </summary>
	public int maxSlimes;

	public Transform endSpawn1;

	public Transform endSpawn2;

	public Transform endSpawn3;

	public Transform endSpawn4;

	public dfSprite abilitySprite;

	public dfSprite vpadHelp;

	public dfSprite tiltHelp;

	public dfSprite joyHelp;

	public dfSprite itemArrow;

	public dfSprite exitArrow;

	public dfSprite abilityArrow;

	public dfSprite exitButtonHolder;

	public dfButton controlButton;

	public dfButton abilityButton;

	public dfButton exitButton;

	public dfTweenFloat controlIn;

	public dfTweenFloat controlOut;

	public dfTweenFloat abilityIn;

	public dfTweenFloat abilityOut;

	public dfTweenFloat exitIn;

	public dfTweenFloat exitOut;

	public dfLabel controlLabel;

	public dfLabel abilityLabel;

	public dfLabel exitLabel;

	public dfLabel joyExitLabel;

	public dfLabel lbLabel;

	public dfLabel rbLabel;

	private string tiltStr;

	private string vpadStr;

	private string joyStr;

	private string shotStr;

	private string teleStr;

	private string bombStr;

	private string boltStr;

	private string blockStr;

	private string dashStr;

	private string vpadBtnStr;

	private string tiltBtnStr;

	private string joyBtnStr;

	private string controlStr;

	private string abilityStr;

	private string exitStr;

	private string spinStr;

	private string reachStr;

	private string invulnStr;

	public dfLabel joyHelpLabel;

	public dfLabel tiltHelpLabel;

	public dfLabel vpadHelpLabel;

	public dfLabel endControlLabel;

	public dfTweenFloat vpadHelpIn;

	public dfTweenFloat tiltHelpIn;

	public dfTweenFloat joyHelpIn;

	public dfTweenFloat itemArrowIn;

	public dfTweenFloat abilityArrowIn;

	public dfTweenFloat exitArrowIn;

	public dfTweenFloat endLabelIn;

	public dfTweenFloat endLabelOut;

	private bool dialogOut;

	private string shotDescrip;

	private string teleDescrip;

	private string bombDescrip;

	private string boltDescrip;

	private string blockDescrip;

	private string dashDescrip;

	public dfLabel abilityDescripLabel;

	public dfSprite abilityDescBackground;

	public dfTweenFloat abilityDescripIn;

	public dfTweenFloat abilityDescripOut;

	/// <summary>
	/// Seconds the ability description stays up before AbilityDescripOut plays the fade-out tween.
	/// </summary>
	public float abilityDescTimer = 4f;

	/// <summary>
	/// True while an AbilityDescripOut countdown is pending, so AbilityDescription knows to restart
	/// it rather than start a second one.
	/// </summary>
	private bool timerRunning;

	public string swordAwaySound;

	public string swordBackSound;

	public iTweenPath itweenpath;

	/// <summary>
	/// Handshake flag for dialog steps: set true outside this class and reset to false here right
	/// after each wait, so a stale true cannot skip the next step.
	/// </summary>
	internal bool okToProceed;

	public MayhemTest mayhem;

	public Transform item1;

	public Transform item2;

	public Transform item3;

	public Transform spawnFX;

	public Transform itemSpawn1;

	public Transform itemSpawn2;

	public Transform itemSpawn3;

	/// <summary>
	/// Marks that the next AbilityDescription call comes from a potion pickup rather than an
	/// ability change. It stops OnAbilityBtnHit from cycling the ability and is cleared once the
	/// item text is shown.
	/// </summary>
	private bool itemPickup;

	/// <summary>
	/// Picks the pickup description: 1 spin, 2 reach, 3 invulnerability, matching the three gain
	/// handlers.
	/// </summary>
	private int itemNum;

	public GameObject shadow;

	public SpriteRenderer shadowSR;

	/// <summary>
	/// The shadow colour captured in Start, reapplied by StartTutorial so each run begins with the
	/// same shadow tint.
	/// </summary>
	private Color shadowColor;

	private float textScale;

	/// <summary>
	/// Base text scale for the label TestScale last measured. It is restored before each new
	/// measurement so repeated shrinking does not compound.
	/// </summary>
	private float origTextScale;

	private dfLabel lastLabel;

    public dfSprite tutorialButtonsRoot;

	[MasterAudio.SoundGroupAttribute]
	public string potionSpawn;

	/// <summary>
	/// Localized text table looked up by integer keys. It is reloaded on every language change.
	/// </summary>
	private Dictionary<int, string> textStrings;

	private string retrievedText;

	/// <summary>
	/// Resets the counters and static flags on load, the same values GameReset restores later.
	/// </summary>
	private void Awake()
	{
		monsterKills = 0;
		inTutorial = false;
		tutorialAdvance = 0;
	}

	/// <summary>
	/// Hides every tutorial widget until the coroutines bring them in, and loads the localized
	/// strings before anything displays them.
	/// </summary>
	private void Start()
	{
		shadowColor = shadowSR.color;
		abilityDescripLabel.IsVisible = true;
		abilityDescBackground.IsVisible = false;
		GetStrings();
		controlButton.IsVisible = false;
		abilityButton.IsVisible = false;
		vpadHelp.IsVisible = false;
		joyHelp.IsVisible = false;
		tiltHelp.IsVisible = false;
		exitButtonHolder.IsVisible = false;
		joyExitLabel.IsVisible = false;
		lbLabel.IsVisible = false;
		rbLabel.IsVisible = false;
		// Only the first joystick entry is checked; a non-empty name switches AppOptions.controls
		// to 1, the mode that uses the joystick help and button strings.
		string[] joystickNames = Input.GetJoystickNames();
		DLog.Log("Controllers length = " + joystickNames.Length);
		if (joystickNames.Length > 0 && joystickNames[0] != string.Empty)
		{
			DLog.LogWarning("Controller detected: " + joystickNames[0]);
			AppOptions.controls = 1;
		}
	}

	/// <summary>
	/// Subscribes to game events. OnDisable removes the same six handlers, so a disabled tutorial
	/// receives none of them.
	/// </summary>
	private void OnEnable()
	{
		GameEvents.gameReset += GameReset;
		GameEvents.monsterKilled += HandlemonsterKilled;
		GameEvents.invulnGained += HandleinvulnGained;
		GameEvents.spinGained += HandlespinGained;
		GameEvents.reachGained += HandlereachGained;
		GameEvents.changedLanguage += GetStrings;
	}

	/// <summary>
	/// Copies each localized string into its field with TryGetValue. A key missing from the table
	/// leaves retrievedText at null, so that field, or the label text built from it, gets null or
	/// just the brackets.
	/// </summary>
	private void GetStrings()
	{
		// The table comes from a DialogContainer on the object tagged "Dict"; without that object
		// this line throws.
		textStrings = GameObject.FindGameObjectWithTag("Dict").GetComponent<DialogContainer>().dialog;
		textStrings.TryGetValue(2356, out retrievedText);
		vpadStr = retrievedText;
		textStrings.TryGetValue(2357, out retrievedText);
		tiltStr = retrievedText;
		textStrings.TryGetValue(2358, out retrievedText);
		joyStr = retrievedText;
		textStrings.TryGetValue(2382, out retrievedText);
		controlStr = retrievedText;
		textStrings.TryGetValue(2383, out retrievedText);
		abilityStr = retrievedText;
		textStrings.TryGetValue(2384, out retrievedText);
		exitStr = retrievedText;
		textStrings.TryGetValue(1392, out retrievedText);
		boltStr = retrievedText;
		textStrings.TryGetValue(1393, out retrievedText);
		shotStr = retrievedText;
		textStrings.TryGetValue(1396, out retrievedText);
		dashStr = retrievedText;
		textStrings.TryGetValue(1394, out retrievedText);
		teleStr = retrievedText;
		textStrings.TryGetValue(1395, out retrievedText);
		bombStr = retrievedText;
		textStrings.TryGetValue(1391, out retrievedText);
		blockStr = retrievedText;
		textStrings.TryGetValue(1330, out retrievedText);
		vpadBtnStr = retrievedText;
		textStrings.TryGetValue(1300, out retrievedText);
		tiltBtnStr = retrievedText;
		textStrings.TryGetValue(3230, out retrievedText);
		joyBtnStr = retrievedText;
		textStrings.TryGetValue(1345, out retrievedText);
		endControlLabel.Text = retrievedText;
		textStrings.TryGetValue(3001, out retrievedText);
		blockDescrip = retrievedText;
		textStrings.TryGetValue(3002, out retrievedText);
		boltDescrip = retrievedText;
		textStrings.TryGetValue(3006, out retrievedText);
		bombDescrip = retrievedText;
		textStrings.TryGetValue(3004, out retrievedText);
		dashDescrip = retrievedText;
		textStrings.TryGetValue(3003, out retrievedText);
		shotDescrip = retrievedText;
		textStrings.TryGetValue(3005, out retrievedText);
		teleDescrip = retrievedText;
		textStrings.TryGetValue(3007, out retrievedText);
		spinStr = retrievedText;
		textStrings.TryGetValue(3008, out retrievedText);
		reachStr = retrievedText;
		textStrings.TryGetValue(3009, out retrievedText);
		invulnStr = retrievedText;
		textStrings.TryGetValue(1690, out retrievedText);
		joyExitLabel.Text = "(" + retrievedText + ")";
		textStrings.TryGetValue(1330, out retrievedText);
		lbLabel.Text = "(" + retrievedText + ")";
	}

	/// <summary>
	/// Each gain handler marks a pickup, sets itemNum for the description, shows it through
	/// OnAbilityBtnHit, and five seconds later respawns a potion. Reach respawns item2, spin
	/// respawns item3 and invulnerability respawns item1.
	/// </summary>
	private void HandlereachGained(int num)
	{
		if (inTutorial)
		{
			itemPickup = true;
			itemNum = 2;
			OnAbilityBtnHit();
			StartCoroutine(SpawnReplacement(2));
		}
	}

	private void HandlespinGained(int num)
	{
		if (inTutorial)
		{
			itemPickup = true;
			itemNum = 1;
			OnAbilityBtnHit();
			StartCoroutine(SpawnReplacement(3));
		}
	}

	private void HandleinvulnGained(int num)
	{
		if (inTutorial)
		{
			itemPickup = true;
			itemNum = 3;
			OnAbilityBtnHit();
			StartCoroutine(SpawnReplacement(1));
		}
	}

	/// <summary>
	/// Waits five seconds, then spawns the requested potion and a spawn effect at its fixed spawn
	/// point. Any value other than 1 to 3 spawns nothing.
	/// </summary>
	private IEnumerator SpawnReplacement(int item)
	{
		DLog.Log("Waiting to spawn replacement");
		yield return new WaitForSeconds(5f);
		DLog.Log("Done waiting");
		switch (item)
		{
		case 1:
			PoolBoss.SpawnInPool(item1, itemSpawn1.position, Quaternion.identity);
			PoolBoss.SpawnInPool(spawnFX, itemSpawn1.position, Quaternion.identity);
			break;
		case 2:
			PoolBoss.SpawnInPool(item2, itemSpawn2.position, Quaternion.identity);
			PoolBoss.SpawnInPool(spawnFX, itemSpawn2.position, Quaternion.identity);
			break;
		case 3:
			PoolBoss.SpawnInPool(item3, itemSpawn3.position, Quaternion.identity);
			PoolBoss.SpawnInPool(spawnFX, itemSpawn3.position, Quaternion.identity);
			break;
		}
	}

	/// <summary>
	/// Mirrors OnEnable so that no static GameEvents subscription outlives this component while it
	/// is disabled.
	/// </summary>
	private void OnDisable()
	{
		GameEvents.monsterKilled -= HandlemonsterKilled;
		GameEvents.gameReset -= GameReset;
		GameEvents.invulnGained -= HandleinvulnGained;
		GameEvents.spinGained -= HandlespinGained;
		GameEvents.reachGained -= HandlereachGained;
		GameEvents.changedLanguage -= GetStrings;
	}

	/// <summary>
	/// Kills outside the tutorial are ignored. Kills made before endLoop is set raise monsterKills
	/// but leave monsterNum unchanged.
	/// </summary>
	private void HandlemonsterKilled(int num)
	{
		if (inTutorial)
		{
			monsterKills++;
			if (endLoop)
			{
				monsterNum--;
			}
		}
	}

	/// <summary>
	/// Clears the tutorial counters and static flag when the game resets.
	/// </summary>
	private void GameReset()
	{
		monsterKills = 0;
		inTutorial = false;
		tutorialAdvance = 0;
	}

	/// <summary>
	/// Blocks InControl input and restores the shadow before the coroutine starts. okToProceed is
	/// cleared so a leftover true from an earlier run cannot skip the first dialog.
	/// </summary>
	public void StartTutorial()
	{
		// InControlInputAdapter.ignoreInput is set true here and not reset anywhere in this class.
		InControlInputAdapter.ignoreInput = true;
		FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventTutorialBegin);
		shadowSR.color = shadowColor;
		shadow.SetActive(true);
		shadowSR.enabled = true;
		okToProceed = false;
		StartCoroutine(TutorialCoro());
	}

	/// <summary>
	/// The main scripted sequence. It covers the intro, a movement lesson, a first kill, an ability
	/// lesson with a thrown sword, an item lesson and a three-kill fight. It ends by handing off to
	/// TutorialPart2Coro through a camera tween callback.
	/// </summary>
	public IEnumerator TutorialCoro()
	{
		endControlLabel.gameObject.SetActive(true);
		BoxCollider2D box;
		box = gm.swordSR.gameObject.GetComponent<BoxCollider2D>();
		player = GameObject.FindGameObjectWithTag("Player").transform;
		manager = GameObject.FindGameObjectWithTag("UIManager").transform;
		anim = player.GetComponent<Animator>();
		spawner = GameObject.FindGameObjectWithTag("Spawner").GetComponent<EnemySpawner>();
		// levelChange.tutorial follows the inverse of AppOptions.TutorialSkip.
		if (!AppOptions.TutorialSkip)
		{
			gm.levelChange.tutorial = true;
		}
		else
		{
			gm.levelChange.tutorial = false;
		}
		LogoRotateTweens.menuOn = false;
		gm.WhiteOutScreen();
		// iTween fades the character UI from 1 to 0 over two seconds, calling FadeOutChar on each
		// update and CompleteUIFade at the end; the two-second yield below matches this fade.
		iTween.ValueTo(gm.UICharObj, iTween.Hash("time", 2f, "from", 1f, "to", 0f, "onupdatetarget", base.gameObject, "onupdate", "FadeOutChar", "oncompletetarget", base.gameObject, "oncomplete", "CompleteUIFade"));
		gm.abilityMenu.StopAll();
		yield return new WaitForSeconds(2f);
		gift.giftSprite.IsVisible = false;
		gm.spawner.worldToStartWith = 1;
		gm.spawner.levelNumber = gm.lsm.forestNum;
		gm.levelChange.GameplayReset();
		iTween.CameraFadeDestroy();
		gm.mainMenuRoot.IsVisible = false;
		gm.btnBack.IsVisible = false;
		gm.btnContinue.IsVisible = false;
		gm.StopCoros();
		gm.mcp.Stop();
		// The camera starts one unit left of the start position and is tweened one unit right over
		// two seconds once the white-out plays.
		Camera.main.transform.position = new Vector3(gm.startPos.position.x - 1f, gm.startPos.position.y, -10f);
		gm.camSmooth.rounding = true;
		StopCoroutine("CameraPosition");
		yield return new WaitForSeconds(0.1f);
		iTween.Stop();
		gm.whiteOut.Play();
		gm.whiteCover2Out.Play();
		iTween.MoveTo(Camera.main.gameObject, new Vector3(gm.startPos.position.x, gm.startPos.position.y, -10f), 2f);
		MasterAudio.UnmuteBus("SFX");
		MasterAudio.UnmuteBus("ENMNorm");
		MasterAudio.UnmuteBus("ENMDeath");
		inTutorial = true;
		// If god mode was already on, preserveGodMode records that before god mode is forced on
		// for the tutorial; OnExitBtnHit later turns it off.
		if (AppOptions.isGodMode)
		{
			gm.preserveGodMode = true;
		}
		AppOptions.isGodMode = true;
		yield return new WaitForSeconds(1f);
		// The "SkipTutorial" preference is saved as soon as the tutorial is underway, not at its
		// end.
		SPrefs.SetInt("SkipTutorial", 1);
		gm.tutorial = true;
		// Holds tutorial objects for GameplayManager; only slots 0 (store character) and 1
		// (current intro slime) are filled here.
		gm.tutorialObjs = new Transform[4];
		if (!cb.gameObject.activeSelf)
		{
			cb.gameObject.SetActive(true);
		}
		cb.MoveIn();
		box = gm.swordSR.gameObject.GetComponent<BoxCollider2D>();
		box.enabled = false;
		GameObject[] array = GameObject.FindGameObjectsWithTag("Enemy");
		foreach (GameObject gameObject in array)
		{
			gameObject.SetActive(false);
		}
		player.position = gm.playerSpawnPos.position;
		gm.charSR.enabled = true;
		gm.swordSR.enabled = true;
		gm.rs.rotating = true;
		gm.shadow.SetActive(false);
		iTween.MoveTo(player.gameObject, gm.playerTargetPos.position, 0.75f);
		MasterAudio.PlaySoundAndForget(gm.pc.soundDash);
		yield return new WaitForSeconds(0.5f);
		store = PoolBoss.SpawnInPool(gm.storeGuy, gm.storeSpawnPos.position, Quaternion.identity);
		gm.tutorialObjs[0] = store;
		store.GetComponent<TargetMod>().target = gm.storeTargetPos;
		ioms = store.GetComponent<IntroOldManStore>();
		// Waits frame by frame until the store character reports it has reached its intro spot.
		while (!ioms.atIntroSpot)
		{
			yield return null;
		}
		yield return new WaitForSeconds(talkTime);
		Transform slime = PoolBoss.SpawnInPool(gm.introSlime, gm.slimeSpawnPos.position, Quaternion.identity);
		slime.GetComponent<CinemaSlime>().initialJumpPos = gm.slimeTargetPos.position;
		gm.tutorialObjs[1] = slime;
		yield return new WaitForSeconds(afterSlimeTime);
		// Dialog pattern used throughout: play a line, wait a minimum time, wait for okToProceed,
		// then reset it to false.
		while (!okToProceed)
		{
			yield return null;
		}
		yield return new WaitForSeconds(0.5f);
		ioms.PlayDialog(2);
		// Reset after the wait so the next loop waits for a fresh signal.
		okToProceed = false;
		yield return new WaitForSeconds(2f);
		DLog.Log("Waiting for oktoproceed true. Current: " + okToProceed);
		while (!okToProceed)
		{
			DLog.Log("Looping for oktoproceed true. Current: " + okToProceed);
			yield return null;
		}
		DLog.Log("Last Check: " + okToProceed);
		okToProceed = false;
		ioms.PlayDialog(3);
		yield return new WaitForSeconds(3f);
		while (!okToProceed)
		{
			yield return null;
		}
		okToProceed = false;
		ioms.ContractSpeech();
		ioms.ResetToDown();
		DLog.Log("Camera wait: " + cameraTweenWait);
		// Pans the camera to the player's current position, keeping its z; the control help
		// appears cameraTweenWait seconds later.
		Hashtable args = iTween.Hash("position", new Vector3(player.position.x, player.position.y, Camera.main.transform.position.z), "time", cameraTweenTime, "easetype", iTween.EaseType.easeInOutQuad);
		iTween.MoveTo(Camera.main.gameObject, args);
		yield return new WaitForSeconds(cameraTweenWait);
		DLog.Log("Bringing in control graphic: " + AppOptions.controls);
		// Mode 1 uses the joy widgets, 2 the tilt widgets and 3 the vpad widgets. Any other value
		// shows no help, and the matching hide step below does nothing.
		switch (AppOptions.controls)
		{
		case 1:
			joyHelp.gameObject.SetActive(true);
			joyHelp.IsVisible = true;
			joyHelpIn.Play();
			joyHelpLabel.Text = joyStr;
			break;
		case 2:
			tiltHelp.gameObject.SetActive(true);
			tiltHelp.IsVisible = true;
			tiltHelpIn.Play();
			tiltHelpLabel.Text = tiltStr;
			break;
		case 3:
			vpadHelp.gameObject.SetActive(true);
			vpadHelp.IsVisible = true;
			vpadHelpIn.Play();
			vpadHelpLabel.Text = vpadStr;
			break;
		}
		cb.MoveOut();
		box.enabled = true;
		gm.followCamera.tracking = true;
		gm.pc.EnableControls();
		if (AppOptions.enableBotStat)
		{
			events.BotWasIncremented(ActiveMenu.Null);
		}
		// The first movement check depends on the mode: mode 3 waits for any touch unless the bot
		// stat is on, modes 1 and 2 wait for the player to leave the positionRange band, and other
		// modes skip the wait.
		if (AppOptions.controls == 3)
		{
			if (!AppOptions.enableBotStat)
			{
				while (TouchManager.TouchCount == 0)
				{
					yield return null;
				}
			}
		}
		else if (AppOptions.controls == 1 || AppOptions.controls == 2)
		{
			// The band is fixed around the x position at this moment; only horizontal movement
			// ends the wait.
			float playerPosX = player.position.x;
			float playerBreakRangeP = playerPosX + positionRange;
			float playerBreakRangeN = playerPosX - positionRange;
			DLog.Log("PlayerbreakN: " + (player.position.x < playerBreakRangeN));
			DLog.Log("PlayerbreakP: " + (player.position.x > playerBreakRangeP));
			while (player.position.x >= playerBreakRangeN && player.position.x <= playerBreakRangeP)
			{
				DLog.Log("PlayerbreakN: " + (player.position.x < playerBreakRangeN));
				DLog.Log("PlayerbreakP: " + (player.position.x > playerBreakRangeP));
				yield return null;
			}
		}
		// Hides whichever help graphic was shown for the current mode.
		switch (AppOptions.controls)
		{
		case 1:
			joyHelp.IsVisible = false;
			joyHelp.gameObject.SetActive(false);
			break;
		case 2:
			tiltHelp.IsVisible = false;
			tiltHelp.gameObject.SetActive(false);
			break;
		case 3:
			vpadHelp.IsVisible = false;
			vpadHelp.gameObject.SetActive(false);
			break;
		}
		// tutorialAdvance is raised outside this class; the sequence continues only once it
		// reaches 1.
		while (tutorialAdvance < 1)
		{
			yield return null;
		}
		yield return new WaitForSeconds(1f);
		// Controls are disabled and the camera stops following before the player is dashed back to
		// the target spot and the camera returns to the start view.
		gm.pc.DisableControls(false);
		gm.followCamera.tracking = false;
		iTween.MoveTo(player.gameObject, gm.playerTargetPos.position, 0.75f);
		MasterAudio.PlaySoundAndForget(gm.pc.soundDash);
		args = iTween.Hash("position", new Vector3(gm.startPos.position.x, gm.startPos.position.y, -10f), "time", cameraTweenTime, "easetype", iTween.EaseType.easeInOutQuad);
		iTween.MoveTo(Camera.main.gameObject, args);
		yield return new WaitForSeconds(0.75f);
		cb.MoveIn();
		yield return new WaitForSeconds(0.5f);
		ioms.SpawnSpeech();
		yield return new WaitForSeconds(0.5f);
		// Both branches send the same analytics event with a different "hit" value and both end by
		// setting the ability to 2 and showing the ability HUD; only the dialogs differ.
		if (playerHit)
		{
			UnityEngine.Analytics.Analytics.CustomEvent("TutorialFirstKill", new Dictionary<string, object>
			{
				{ "Hit", true }
			});
			FirebaseAnalytics.LogEvent("TutorialFirstKill", "hit", "true");
			playerHit = false;
			ioms.PlayHitDialog(1);
			yield return new WaitForSeconds(talkTime2);
			while (!okToProceed)
			{
				yield return null;
			}
			okToProceed = false;
			ioms.PlayHitDialog(2);
			yield return new WaitForSeconds(talkTime3);
			while (!okToProceed)
			{
				yield return null;
			}
			okToProceed = false;
			// The ability is set to 2 directly and announced through AbilityChanged so listeners
			// update before the HUD slides in.
			AppOptions.playerSpecial = 2;
			events.AbilityChanged(2);
			hud.AbilityIn();
		}
		else
		{
			UnityEngine.Analytics.Analytics.CustomEvent("TutorialFirstKill", new Dictionary<string, object>
			{
				{ "Hit", false }
			});
			FirebaseAnalytics.LogEvent("TutorialFirstKill", "hit", "false");
			ioms.PlayDialog(7);
			// The minimum wait here is shorter than in the hit branch; with talkTime2 = 3 it is 2
			// seconds.
			yield return new WaitForSeconds(talkTime2 / 1.5f);
			while (!okToProceed)
			{
				yield return null;
			}
			okToProceed = false;
			AppOptions.playerSpecial = 2;
			events.AbilityChanged(2);
			hud.AbilityIn();
		}
		ioms.PlayDialog(8);
		slime = PoolBoss.SpawnInPool(gm.introSlime, gm.slimeSpawnPos.position, Quaternion.identity);
		slime.GetComponent<CinemaSlime>().initialJumpPos = gm.slimeTargetPos.position;
		gm.tutorialObjs[1] = slime;
		yield return new WaitForSeconds(talkTime3);
		while (!okToProceed)
		{
			yield return null;
		}
		okToProceed = false;
		ioms.PlayDialog(9);
		yield return new WaitForSeconds(talkTime2 / 2f);
		while (!okToProceed)
		{
			yield return null;
		}
		okToProceed = false;
		// The held sword is hidden and its collider turned off. A separate thrownSword object
		// copies its position and rotation and flies to thrownSwordTarget.
		gm.swordSR.enabled = false;
		box.enabled = false;
		thrownSword.gameObject.SetActive(true);
		thrownSword.position = gm.swordSR.transform.position;
		thrownSword.localRotation = gm.swordSR.transform.localRotation;
		MasterAudio.PlaySoundAndForget(swordAwaySound);
		iTween.MoveTo(thrownSword.gameObject, thrownSwordTarget.position, thrownSwordTime);
		// Dialog 10 starts halfway through talkTime, then the full talkTime must pass before
		// okToProceed is checked.
		yield return new WaitForSeconds(talkTime / 2f);
		ioms.PlayDialog(10);
		yield return new WaitForSeconds(talkTime);
		while (!okToProceed)
		{
			yield return null;
		}
		okToProceed = false;
		abilityArrow.gameObject.SetActive(true);
		abilityArrow.IsVisible = true;
		abilityArrowIn.Play();
		ioms.ContractSpeech();
		ioms.ResetToDown();
		args = iTween.Hash("position", new Vector3(player.position.x, player.position.y, Camera.main.transform.position.z), "time", cameraTweenTime, "easetype", iTween.EaseType.easeInOutQuad);
		iTween.MoveTo(Camera.main.gameObject, args);
		yield return new WaitForSeconds(cameraTweenWait);
		cb.MoveOut();
		gm.pc.EnableControls();
		gm.followCamera.tracking = true;
		// Runs on its own, so the ability arrow disappears two seconds later while this coroutine
		// goes on waiting.
		StartCoroutine(AbilityArrowOut());
		// With the bot stat on, the slime takes 10 damage at once, without waiting for the player.
		if (AppOptions.enableBotStat)
		{
			slime.GetComponent<Damage>().ReceiveDamage(10, false);
		}
		// Waits for tutorialAdvance to reach 2, raised outside this class.
		while (tutorialAdvance < 2)
		{
			yield return null;
		}
		yield return new WaitForSeconds(1f);
		gm.pc.DisableControls(false);
		gm.followCamera.tracking = false;
        // DOTween moves the player back, and StopMotion zeroes the Rigidbody2D velocity when the
        // tween ends so the player does not drift.
        player.DOMove(gm.playerTargetPos.position, 0.75f).OnComplete(StopMotion);
		MasterAudio.PlaySoundAndForget(gm.pc.soundDash);
		args = iTween.Hash("position", new Vector3(gm.startPos.position.x, gm.startPos.position.y, -10f), "time", cameraTweenTime, "easetype", iTween.EaseType.easeInOutQuad);
		iTween.MoveTo(Camera.main.gameObject, args);
		yield return new WaitForSeconds(cameraTweenWait);
		cb.MoveIn();
		yield return new WaitForSeconds(0.5f);
		ioms.SpawnSpeech();
		yield return new WaitForSeconds(0.5f);
		// Unlike the first check, playerHit is not cleared in this branch.
		if (playerHit)
		{
			UnityEngine.Analytics.Analytics.CustomEvent("TutorialBoltKill", new Dictionary<string, object>
			{
				{ "Hit", true }
			});
			FirebaseAnalytics.LogEvent("TutorialBoltKill", "hit", "true");
			ioms.PlayHitDialog(3);
		}
		else
		{
			UnityEngine.Analytics.Analytics.CustomEvent("TutorialBoltKill", new Dictionary<string, object>
			{
				{ "Hit", false }
			});
			FirebaseAnalytics.LogEvent("TutorialBoltKill", "hit", "false");
			ioms.PlayDialog(11);
		}
		yield return new WaitForSeconds(swordWait1);
		while (!okToProceed)
		{
			yield return null;
		}
		okToProceed = false;
		// Rotation stops and the animator plays "Catch" before the sword returns.
		gm.rs.rotating = false;
		anim.enabled = true;
		anim.SetTrigger("Catch");
		yield return new WaitForSeconds(swordWait2);
		thrownSword.localEulerAngles = Vector3.zero;
		// The sword's local rotation is zeroed and it flies to a fixed world point over
		// swordThrowTime, keeping its own z.
		iTween.MoveTo(thrownSword.gameObject, new Vector3(-1.368f, 1.146f, thrownSword.position.z), swordThrowTime);
		// swordWait3 is split into thirds: with 1.5, the return sound plays after 1 s and the real
		// sword reappears 0.5 s later.
		yield return new WaitForSeconds(swordWait3 / 3f * 2f);
		MasterAudio.PlaySoundAndForget(swordBackSound);
		yield return new WaitForSeconds(swordWait3 / 3f);
		thrownSword.gameObject.SetActive(false);
		gm.swordSR.enabled = true;
		box.enabled = true;
		gm.rs.rotating = true;
		ioms.PlayDialog(12);
		// Pointers are turned off and okToEngage is cleared before the three practice slimes
		// spawn, and each slime's own pointer is disabled; engagement is turned back on once the
		// player has used the item.
		uicop.DisablePointers();
		EnemySpawner.okToEngage = false;
		Transform slime2 = PoolBoss.SpawnInPool(defaultSlime, spawn1.position, Quaternion.identity);
		slime2.GetComponent<UIindicator>().enablePointer = false;
		yield return new WaitForSeconds(0.25f);
		slime2 = PoolBoss.SpawnInPool(defaultSlime, spawn2.position, Quaternion.identity);
		slime2.GetComponent<UIindicator>().enablePointer = false;
		yield return new WaitForSeconds(0.25f);
		slime2 = PoolBoss.SpawnInPool(defaultSlime, spawn3.position, Quaternion.identity);
		slime2.GetComponent<UIindicator>().enablePointer = false;
		// Two seconds after the item HUD comes in, the spin potion appears at the store character
		// and flies along the iTweenPath nodes copied into DOTween's path.
		hud.ItemsIn();
		yield return new WaitForSeconds(2f);
		spinPotion.SetActive(true);
		spinPotion.transform.position = ioms.transform.position;
		spinPotion.GetComponent<SpriteRenderer>().sortingLayerName = "Top";
		// The nodes are copied into a new array of exactly nodeCount entries because DOPath takes
		// a Vector3 array.
		Vector3[] array2 = new Vector3[itweenpath.nodeCount];
		for (int i = 0; i < itweenpath.nodeCount; i++)
		{
			array2[i] = itweenpath.nodes[i];
		}
        spinPotion.transform.DOPath(array2, 1.5f, PathType.CubicBezier, PathMode.Full3D, 10, Color.blue);
		yield return new WaitForSeconds(2f);
		spinPotion.SetActive(false);
		// After the potion flight, the inventory object tagged "Inventory" receives DemoItem(3).
		GameObject.FindGameObjectWithTag("Inventory").GetComponent<InventoryManager>().DemoItem(3);
		while (!okToProceed)
		{
			yield return null;
		}
		okToProceed = false;
		ioms.PlayDialog(13);
		yield return new WaitForSeconds(3f);
		while (!okToProceed)
		{
			yield return null;
		}
		okToProceed = false;
		args = iTween.Hash("position", new Vector3(player.position.x, player.position.y, Camera.main.transform.position.z), "time", cameraTweenTime, "easetype", iTween.EaseType.easeInOutQuad);
		iTween.MoveTo(Camera.main.gameObject, args);
		yield return new WaitForSeconds(0.5f);
		ioms.ContractSpeech();
		ioms.ResetToDown();
		yield return new WaitForSeconds(0.5f);
		itemArrow.gameObject.SetActive(true);
		itemArrow.IsVisible = true;
		itemArrowIn.Play();
		// Waits until the first held item slot reads 0, which is how this step detects that the
		// item was used.
		while (InventoryManager.heldItems[0] != 0)
		{
			yield return null;
		}
		UnityEngine.Analytics.Analytics.CustomEvent("TutorialUsedItem", new Dictionary<string, object>());
		FirebaseAnalytics.LogEvent("TutorialUsedItem");
		itemArrow.IsVisible = false;
		itemArrow.gameObject.SetActive(false);
		cb.MoveOut();
		gm.pc.EnableControls();
		gm.followCamera.tracking = true;
		// Opens the fight; the wait below ends on three kills or when mayhem.mayhemSequence turns
		// false, whichever comes first.
		EnemySpawner.okToEngage = true;
		DLog.Log(string.Concat("First: ", monsterKills, " ", mayhem.mayhemActivated));
		while (monsterKills < 3 && mayhem.mayhemSequence)
		{
			yield return null;
		}
		DLog.Log(string.Concat("Post loop: ", monsterKills, " ", mayhem.mayhemActivated));
		yield return new WaitForSeconds(1f);
		// WaitForSeconds uses scaled time, so this loop also waits for any slowdown or pause to
		// end before the fight is closed.
		while (Time.timeScale < 1f)
		{
			yield return null;
		}
		// Stops enemy engagement and player control before the closing move so nothing changes
		// during the handoff.
		EnemySpawner.okToEngage = false;
		gm.pc.DisableControls(false);
		gm.followCamera.tracking = false;
		yield return new WaitForSeconds(0.25f);
        player.DOMove(gm.playerTargetPos.position, 0.75f);
		MasterAudio.PlaySoundAndForget(gm.pc.soundDash);
        // TutorialCoro ends here; Part 2 starts only when this camera tween completes and calls
        // CameraMoveComplete.
        Camera.main.transform.DOMove(new Vector3(gm.startPos.position.x, gm.startPos.position.y, -10f), cameraTweenTime).OnComplete(CameraMoveComplete);
	}

	/// <summary>
	/// Tween completion callback that launches the second half of the tutorial.
	/// </summary>
	private void CameraMoveComplete()
	{
		StartCoroutine(TutorialPart2Coro());
	}

	/// <summary>
	/// Ends the tutorial: it spawns four slimes and three potions, shows the control, ability and
	/// exit buttons with typed labels, and then runs an endless spawn loop until inTutorial is
	/// cleared.
	/// </summary>
	private IEnumerator TutorialPart2Coro()
	{
		cb.MoveIn();
		yield return new WaitForSeconds(0.5f);
		ioms.SpawnSpeech();
		yield return new WaitForSeconds(0.5f);
		ioms.PlayDialog(15);
		yield return new WaitForSeconds(1.5f);
		while (!okToProceed)
		{
			yield return null;
		}
		okToProceed = false;
		// UI pointers return here after being off since the practice slimes spawned.
		uicop.EnablePointers();
		ioms.PlayDialog(16);
		yield return new WaitForSeconds(1f);
		PoolBoss.SpawnInPool(defaultSlime, endSpawn1.position, Quaternion.identity);
		yield return new WaitForSeconds(0.25f);
		PoolBoss.SpawnInPool(defaultSlime, endSpawn2.position, Quaternion.identity);
		yield return new WaitForSeconds(0.25f);
		PoolBoss.SpawnInPool(defaultSlime, endSpawn3.position, Quaternion.identity);
		yield return new WaitForSeconds(0.25f);
		PoolBoss.SpawnInPool(defaultSlime, endSpawn4.position, Quaternion.identity);
		// Counts the four slimes just spawned so the free-play loop starts from that total.
		monsterNum = 4;
		yield return new WaitForSeconds(1f);
		while (!okToProceed)
		{
			yield return null;
		}
		okToProceed = false;
		ioms.PlayDialog(17);
		yield return new WaitForSeconds(2.5f);
		while (!okToProceed)
		{
			yield return null;
		}
		okToProceed = false;
		ioms.ContractSpeech();
		ioms.ResetToDown();
		// Each potion spawns with its effect and sound, 0.3 s apart.
		PoolBoss.SpawnInPool(item1, itemSpawn1.position, Quaternion.identity);
		PoolBoss.SpawnInPool(spawnFX, itemSpawn1.position, Quaternion.identity);
		MasterAudio.PlaySoundAndForget(potionSpawn);
		yield return new WaitForSeconds(0.3f);
		PoolBoss.SpawnInPool(item2, itemSpawn2.position, Quaternion.identity);
		PoolBoss.SpawnInPool(spawnFX, itemSpawn2.position, Quaternion.identity);
		MasterAudio.PlaySoundAndForget(potionSpawn);
		yield return new WaitForSeconds(0.3f);
		PoolBoss.SpawnInPool(item3, itemSpawn3.position, Quaternion.identity);
		PoolBoss.SpawnInPool(spawnFX, itemSpawn3.position, Quaternion.identity);
		MasterAudio.PlaySoundAndForget(potionSpawn);
		// The "PlayedTutorial" preference is saved once all three potions have spawned.
		SPrefs.SetInt("PlayedTutorial", 1);
		yield return new WaitForSeconds(0.5f);
		ioms.SpawnSpeech();
		yield return new WaitForSeconds(0.5f);
		ioms.PlayDialog(18);
		DLog.Log("Last dialog yield");
		yield return new WaitForSeconds(3f);
		while (!okToProceed)
		{
			yield return null;
		}
		okToProceed = false;
		ioms.ContractSpeech();
		ioms.ResetToDown();
		// Both buttons appear but stay non-interactive until the end of the sequence. Their labels
		// are emptied first so the typewriter can fill them.
		tutorialButtonsRoot.IsVisible = true;
		controlButton.gameObject.SetActive(true);
		controlButton.IsInteractive = false;
		controlButton.IsVisible = true;
		controlLabel.Text = string.Empty;
		// false updates only the sprites; the control text is typed below from GetControlString.
		SwitchControlButton(false);
		controlIn.Play();
		abilityButton.gameObject.SetActive(true);
		abilityButton.IsInteractive = false;
		abilityButton.IsVisible = true;
		abilityLabel.Text = string.Empty;
		abilityIn.Play();
		endControlLabel.IsVisible = true;
		endLabelIn.Play();
		DLog.Log("End label yield");
		yield return new WaitForSeconds(3f);
		endLabelOut.Play();
		yield return new WaitForSeconds(0.3f);
		// Both strings are read before typing. GetAbilityString also turns a playerSpecial of 0
		// into 2.
		string controlString = GetControlString();
		string abilityString = GetAbilityString();
		// Yielding the started coroutine waits for the whole text to type out before the next
		// label begins.
		yield return StartCoroutine(Typewriter(controlString, controlLabel));
		// In mode 1 the small input labels fade in from 0 to full opacity over 0.3 s after each
		// button text is typed.
		if (AppOptions.controls == 1)
		{
			lbLabel.IsVisible = true;
			lbLabel.Opacity = 0f;
            DOTween.To(() => lbLabel.Opacity, delegate(float x)
            {
                lbLabel.Opacity = x;
            }, 1f, 0.3f);
		}
		yield return null;
		yield return StartCoroutine(Typewriter(abilityString, abilityLabel));
		if (AppOptions.controls == 1)
		{
			rbLabel.IsVisible = true;
			rbLabel.Opacity = 0f;
            DOTween.To(() => rbLabel.Opacity, delegate(float x)
            {
                rbLabel.Opacity = x;
            }, 1f, 0.3f);
		}
		DLog.Log("Typewriter yield");
		yield return new WaitForSeconds(0.75f);
		exitButtonHolder.gameObject.SetActive(true);
		exitButtonHolder.IsVisible = true;
		exitButton.IsInteractive = true;
		exitButton.Invalidate();
		exitLabel.Text = string.Empty;
		exitIn.Play();
		endControlLabel.IsVisible = false;
		endControlLabel.gameObject.SetActive(false);
		yield return StartCoroutine(Typewriter(exitStr, exitLabel));
		if (AppOptions.controls == 1)
		{
			joyExitLabel.IsVisible = true;
			joyExitLabel.Opacity = 0f;
            DOTween.To(() => joyExitLabel.Opacity, delegate(float x)
            {
                joyExitLabel.Opacity = x;
            }, 1f, 0.3f);
		}
		yield return null;
		DLog.Log("Typewriter yield 2");
		yield return new WaitForSeconds(0.5f);
		// From here on, kills lower monsterNum, which lets the free-play loop replace slimes.
		endLoop = true;
		ioms.ContractSpeech();
		ioms.ResetToDown();
		DLog.Log("Contract speech yield");
		yield return new WaitForSeconds(1f);
		// The store character leaves toward storeDest, and the exit arrow shows for one second.
		ioms.Leave(gm.storeDest, true);
		exitArrow.gameObject.SetActive(true);
		exitArrow.IsVisible = true;
		exitArrowIn.Play();
		DLog.Log("exit arrow yield");
		yield return new WaitForSeconds(1f);
		exitArrow.IsVisible = false;
		exitArrow.gameObject.SetActive(false);
		cb.MoveOut();
		// Both buttons become interactive only now; Invalidate makes dfGUI redraw them in their
		// new state.
		abilityButton.IsInteractive = true;
		controlButton.IsInteractive = true;
		abilityButton.Invalidate();
		controlButton.Invalidate();
		gm.followCamera.tracking = true;
		EnemySpawner.okToEngage = true;
		gm.pc.EnableControls();
		gm.playedTutorial = true;
		UnityEngine.Analytics.Analytics.CustomEvent("TutorialFreePlay", new Dictionary<string, object>());
		FirebaseAnalytics.LogEvent("TutorialFreePlay");
		if (AppOptions.enableBotStat)
		{
			events.BotWasIncremented(ActiveMenu.EndAd);
		}
		// Free-play loop. Each pass with monsterNum below maxSlimes spawns one slime at a random
		// spawner and then pauses monsterSpawnPause seconds. It ends when AfterExitOut clears
		// inTutorial or when StopAllCoroutines runs.
		while (inTutorial)
		{
			if (monsterNum < maxSlimes)
			{
				// For example, with maxSlimes 6 and monsterNum 4 after the opening slimes, two
				// slimes spawn here, then one more after each kill.
				Vector3 spawnPoint = PickSafeSpawnPoint();
				PoolBoss.SpawnInPool(defaultSlime, spawnPoint, Quaternion.identity);
				monsterNum++;
				yield return new WaitForSeconds(monsterSpawnPause);
			}
			yield return null;
		}
	}

	/// <summary>
	/// Hides the ability arrow two seconds after it is shown.
	/// </summary>
	private IEnumerator AbilityArrowOut()
	{
		yield return new WaitForSeconds(2f);
		abilityArrow.IsVisible = false;
		abilityArrow.gameObject.SetActive(false);
	}

	/// <summary>
	/// Picks a random spawner position, from ghostSpawners when ghost is true, and places a spawn
	/// tester object there to check whether the spot is blocked.
	/// </summary>
	private Vector3 PickSafeSpawnPoint(bool ghost = false)
	{
		Vector3 result = spawner.spawners[UnityEngine.Random.Range(0, spawner.spawners.Length)].position;
		if (ghost)
		{
			result = spawner.ghostSpawners[UnityEngine.Random.Range(0, spawner.ghostSpawners.Length)].position;
		}
		Transform transform = PoolBoss.SpawnInPool(spawner.spawnTester, result, Quaternion.identity);
		PlayerSpawnTester component = transform.GetComponent<PlayerSpawnTester>();
		int num = 0;
		// Tries new random spawners while the tester reports blocked, at most 30 retries; after
		// that the last position is returned even if it is blocked.
		while (component.blocked)
		{
			result = ((!ghost) ? spawner.spawners[UnityEngine.Random.Range(0, spawner.spawners.Length)].position : spawner.ghostSpawners[UnityEngine.Random.Range(0, spawner.ghostSpawners.Length)].position);
			transform.position = result;
			num++;
			if (num >= 30)
			{
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Fits text to a label: it measures the text with the label's renderer and shrinks TextScale
	/// so the text fits the label's size. It leaves the label empty and visible at the fitted
	/// scale, ready for Typewriter.
	/// </summary>
	public IEnumerator TestScale(string text, dfLabel dialog)
	{
		DLog.Log("TS text: " + text + " Dialog lab: " + dialog.name);
		// The base scale is read fresh the first time or for a different label; for the same label
		// it is restored first, so fitting always starts from the unshrunk size.
		if (origTextScale == 0f || dialog != lastLabel)
		{
			origTextScale = dialog.TextScale;
		}
		else
		{
			dialog.TextScale = origTextScale;
		}
		// Hidden while the full text is set for measuring, so it never flashes on screen.
		dialog.IsVisible = false;
		dialog.Text = text;
		using (dfFontRendererBase dfFontRendererBase2 = dialog.obtainRenderer())
		{
			Vector2 vector = dfFontRendererBase2.MeasureString(text).RoundToInt();
			Vector2 vector2 = new Vector2(vector.x, vector.y);
			float num = 0f;
			// Each overflowing dimension sets the ratio of the available size to the measured
			// size; a text 250 wide in a 200-wide label gives 0.8.
			if (vector2.x > dialog.Size.x)
			{
				num = dialog.Size.x / vector2.x;
			}
			if (vector2.y > dialog.Size.y)
			{
				num = dialog.Size.y / vector2.y;
			}
			// The scale is snapped down to a whole font pixel size: font 18, scale 1 and ratio 0.8
			// give floor(14.4) = 14, so the ratio becomes 14/18 and TextScale about 0.778.
			if (num != 0f)
			{
				int num2 = Mathf.FloorToInt((float)dialog.Font.FontSize * dialog.TextScale * num);
				num = (float)num2 / ((float)dialog.Font.FontSize * dialog.TextScale);
				dialog.TextScale *= num;
			}
		}
		DLog.Log("Final text scale: " + dialog.TextScale);
		textScale = dialog.TextScale;
		dialog.Text = string.Empty;
		// Turning off text scale mode keeps the computed TextScale from being changed again.
		dialog.TextScaleMode = dfTextScaleMode.None;
		dialog.IsVisible = true;
		dialog.TextScale = textScale;
		yield return null;
	}

	/// <summary>
	/// Fits the label first, then appends one character every 0.03 s; a 40-character text takes
	/// about 1.2 s plus frame time.
	/// </summary>
	private IEnumerator Typewriter(string text, dfLabel label)
	{
		yield return StartCoroutine(TestScale(text, label));
		char[] array = text.ToCharArray();
		char[] array2 = array;
		foreach (char c in array2)
		{
			// Appends to whatever the label holds, so callers empty the label before starting.
			label.Text += c;
			yield return new WaitForSeconds(0.03f);
		}
		yield return null;
	}

	/// <summary>
	/// After half a second, clears the label and types either the bolt string (1) or the string for
	/// the current control mode (2); other values leave it empty.
	/// </summary>
	private IEnumerator ChangeLabel(dfLabel label, int stringInt)
	{
		yield return new WaitForSeconds(0.5f);
		label.Text = string.Empty;
		switch (stringInt)
		{
		case 1:
			StartCoroutine(Typewriter(boltStr, label));
			break;
		case 2:
			if (AppOptions.controls == 3)
			{
				StartCoroutine(Typewriter(vpadStr, label));
			}
			else if (AppOptions.controls == 2)
			{
				StartCoroutine(Typewriter(tiltStr, label));
			}
			else
			{
				StartCoroutine(Typewriter(joyStr, label));
			}
			break;
		}
	}

	/// <summary>
	/// Returns the control button text for modes 1 to 3, or an empty string for any other mode.
	/// </summary>
	private string GetControlString()
	{
		string empty = string.Empty;
		switch (AppOptions.controls)
		{
		case 1:
			empty = joyBtnStr;
			break;
		case 2:
			empty = tiltBtnStr;
			break;
		case 3:
			empty = vpadBtnStr;
			break;
		}
		return empty;
	}

	/// <summary>
	/// A playerSpecial of 0 is stored as 2 before the lookup, so that the ability state itself
	/// changes, not just the text returned.
	/// </summary>
	private string GetAbilityString()
	{
		// Values 1 to 6 map to the six ability strings; anything else returns an empty string.
		if (AppOptions.playerSpecial == 0)
		{
			AppOptions.playerSpecial = 2;
		}
		string empty = string.Empty;
		switch (AppOptions.playerSpecial)
		{
		case 1:
			empty = blockStr;
			break;
		case 2:
			empty = boltStr;
			break;
		case 3:
			empty = shotStr;
			break;
		case 4:
			empty = bombStr;
			break;
		case 5:
			empty = dashStr;
			break;
		case 6:
			empty = teleStr;
			break;
		}
		return empty;
	}

	/// <summary>
	/// Sets the control button's normal and pressed sprites for the current mode and, unless
	/// typeText is false, types that mode's button text; other modes change nothing.
	/// </summary>
	private void SwitchControlButton(bool typeText = true)
	{
		switch (AppOptions.controls)
		{
		case 1:
			controlButton.BackgroundSprite = "gui_controlselect_btn-joyEnabled";
			controlButton.PressedSprite = "gui_controlselect_btn-pa-04";
			controlLabel.Text = string.Empty;
			if (typeText)
			{
				StartCoroutine(Typewriter(joyBtnStr, controlLabel));
			}
			break;
		case 2:
			controlButton.BackgroundSprite = "gui_controlselect_btn-tilt_full";
			controlButton.PressedSprite = "gui_controlselect_btn-ti-02";
			controlLabel.Text = string.Empty;
			if (typeText)
			{
				StartCoroutine(Typewriter(tiltBtnStr, controlLabel));
			}
			break;
		case 3:
			controlButton.BackgroundSprite = "gui_controlselect_btn-virtu";
			controlButton.PressedSprite = "gui_controlselect_btn-vi-02";
			controlLabel.Text = string.Empty;
			if (typeText)
			{
				StartCoroutine(Typewriter(vpadBtnStr, controlLabel));
			}
			break;
		}
	}

	/// <summary>
	/// Starts a sprite and label change for the current ability, 1 to 6; other values do nothing.
	/// </summary>
	private void SwitchAbilityButton()
	{
		switch (AppOptions.playerSpecial)
		{
		case 1:
			StartCoroutine(ChangeAbilitySprite("gui_skills_40x44_0004", blockStr));
			break;
		case 2:
			StartCoroutine(ChangeAbilitySprite("gui_skills_40x44_0001", boltStr));
			break;
		case 3:
			StartCoroutine(ChangeAbilitySprite("gui_skills_40x44_0002", shotStr));
			break;
		case 4:
			StartCoroutine(ChangeAbilitySprite("gui_skills_40x44_0005", bombStr));
			break;
		case 5:
			StartCoroutine(ChangeAbilitySprite("gui_skills_40x44_0003", dashStr));
			break;
		case 6:
			StartCoroutine(ChangeAbilitySprite("gui_skills_40x44_0000", teleStr));
			break;
		}
	}

	private void PlayAbilityDialog()
	{
		switch (AppOptions.playerSpecial)
		{
		case 1:
			ioms.PlayDialog(19);
			break;
		case 2:
			ioms.PlayDialog(20);
			break;
		case 3:
			ioms.PlayDialog(21);
			break;
		case 4:
			ioms.PlayDialog(22);
			break;
		case 5:
			ioms.PlayDialog(23);
			break;
		case 6:
			ioms.PlayDialog(24);
			break;
		}
	}

	/// <summary>
	/// Hides the ability icon until the button is no longer pressed, then shows the new sprite and
	/// types the new text.
	/// </summary>
	private IEnumerator ChangeAbilitySprite(string spriteName, string descrip)
	{
		abilitySprite.IsVisible = false;
		// Polled each frame; the swap waits as long as the button is held.
		while (abilityButton.State == dfButton.ButtonState.Pressed)
		{
			yield return null;
		}
		abilitySprite.IsVisible = true;
		abilitySprite.SpriteName = spriteName;
		abilityLabel.Text = string.Empty;
		StartCoroutine(Typewriter(descrip, abilityLabel));
	}

	/// <summary>
	/// Public so the ability button can call it; the item gain handlers also call it to show a
	/// pickup description.
	/// </summary>
	public void OnAbilityBtnHit()
	{
		if (!blocked)
		{
			blocked = true;
			StartCoroutine(BlockFastChange());
			// A pickup skips cycling and only shows the description, since AbilityDescription
			// reads itemPickup first.
			if (!itemPickup)
			{
				int num = AppOptions.playerSpecial;
				// Cycles through 1 to 6: from 6 the next value is 1, and from 0 it is also 1.
				num++;
				if (num > 6)
				{
					num = 1;
				}
				AppOptions.playerSpecial = num;
				events.AbilityChanged(num);
				SwitchAbilityButton();
			}
			// Runs for both presses and pickups, but not while blocked is set.
			AbilityDescription();
		}
	}

	/// <summary>
	/// Releases the button lock after one second.
	/// </summary>
	private IEnumerator BlockFastChange()
	{
		yield return oneSecWait;
		blocked = false;
	}

	/// <summary>
	/// Shows the description panel and restarts its hide timer. It chooses ability or pickup text
	/// from itemPickup and clears that flag after use.
	/// </summary>
	private void AbilityDescription()
	{
		// The coroutine is started by name so StopCoroutine with the same name can cancel it,
		// restarting the full abilityDescTimer on each call.
		if (!timerRunning)
		{
			DLog.Log("Timer is running = false");
			StartCoroutine("AbilityDescripOut");
		}
		else
		{
			DLog.Log("Timer is running = true");
			StopCoroutine("AbilityDescripOut");
			StartCoroutine("AbilityDescripOut");
		}
		// Three cases: if the panel is hidden it is shown and faded in; if the fade-in is still
		// running it restarts from 0 opacity; if the fade-out is running it is stopped at full
		// opacity and the timer restarted.
		if (!abilityDescBackground.IsVisible)
		{
			DLog.Log("ability background is not visible");
			abilityDescBackground.IsVisible = true;
			abilityDescBackground.Opacity = 1f;
			abilityDescripIn.Play();
		}
		else if (abilityDescripIn.IsPlaying)
		{
			DLog.Log("ability d in is playing");
			abilityDescripIn.Stop();
			abilityDescBackground.Opacity = 0f;
			abilityDescripIn.Play();
		}
		else if (abilityDescripOut.IsPlaying)
		{
			DLog.Log("Ability d out is playing");
			abilityDescripOut.Stop();
			abilityDescBackground.Opacity = 1f;
			StopCoroutine("AbilityDescripOut");
			StartCoroutine("AbilityDescripOut");
		}
		// Ability text follows playerSpecial 1 to 6, and pickup text follows itemNum 1 to 3; other
		// values keep the previous text.
		if (!itemPickup)
		{
			switch (AppOptions.playerSpecial)
			{
			case 1:
				abilityDescripLabel.Text = blockDescrip;
				break;
			case 2:
				abilityDescripLabel.Text = boltDescrip;
				break;
			case 3:
				abilityDescripLabel.Text = shotDescrip;
				break;
			case 4:
				abilityDescripLabel.Text = bombDescrip;
				break;
			case 5:
				abilityDescripLabel.Text = dashDescrip;
				break;
			case 6:
				abilityDescripLabel.Text = teleDescrip;
				break;
			}
		}
		else
		{
			// Cleared here so the next button press cycles the ability again.
			itemPickup = false;
			switch (itemNum)
			{
			case 1:
				abilityDescripLabel.Text = spinStr;
				break;
			case 2:
				abilityDescripLabel.Text = reachStr;
				break;
			case 3:
				abilityDescripLabel.Text = invulnStr;
				break;
			}
		}
	}

	/// <summary>
	/// Marks the timer as running, waits abilityDescTimer seconds, then plays the fade-out;
	/// AbilityDescTweenDone finishes the hide.
	/// </summary>
	private IEnumerator AbilityDescripOut()
	{
		DLog.Log("AbilityDescripOut running: " + abilityDescTimer);
		timerRunning = true;
		yield return new WaitForSeconds(abilityDescTimer);
		DLog.Log("AbilityTimerOut timer over");
		timerRunning = false;
		abilityDescripOut.Play();
	}

	/// <summary>
	/// Public, with no caller in this class. It restores label opacity and hides the panel so the
	/// next AbilityDescription call takes the "not visible" path.
	/// </summary>
	public void AbilityDescTweenDone()
	{
		abilityDescripLabel.Opacity = 1f;
		abilityDescBackground.IsVisible = false;
	}

	/// <summary>
	/// Cycles controls 1 → 2 → 3. Past 3 it wraps to 1 if controlMenu reports a controller,
	/// otherwise to 2, so mode 1 is skipped without one. Choosing mode 2 without calibration opens
	/// calibration.
	/// </summary>
	public void OnControlBtnHit()
	{
		if (!blocked)
		{
			blocked = true;
			StartCoroutine(BlockFastChange());
			int num = AppOptions.controls;
			num++;
			DLog.Log("X: " + num);
			// For example, controls 3 becomes 4 here, which wraps to 1 or 2 depending on the
			// controller check.
			if (num > 3)
			{
				if (controlMenu.CheckForController())
				{
					num = 1;
				}
				else
				{
					num = 2;
				}
			}
			AppOptions.controls = num;
			DLog.Log("Appoptions controls: " + AppOptions.controls);
			SwitchControlButton();
			// Pointers are turned off while calibration runs; CalibrationWait turns them back on.
			if (num == 2 && !controlMenu.calibrated)
			{
				uicop.DisablePointers();
				StartCoroutine(CalibrationWait());
			}
		}
	}

	/// <summary>
	/// Pauses the game while the calibration menu is open and resumes it once controlMenu reports
	/// calibrated.
	/// </summary>
	private IEnumerator CalibrationWait()
	{
		// This wait comes before the pause because a WaitForSeconds would not elapse at time scale
		// 0; after that, only per-frame yields are used.
		yield return new WaitForSeconds(0.3f);
		Time.timeScale = 0f;
		GC.Collect();
		controlMenu.BringInCalibrate();
		while (!controlMenu.calibrated)
		{
			yield return null;
		}
		uicop.EnablePointers();
		Time.timeScale = 1f;
	}

	/// <summary>
	/// Leaves the tutorial: god mode off, analytics sent, HUD outro played, main menu restart
	/// flagged, buttons faded out.
	/// </summary>
	public void OnExitBtnHit()
	{
		if (!blocked)
		{
			blocked = true;
			StartCoroutine(BlockFastChange());
			uicop.DisablePointers();
			AppOptions.isGodMode = false;
			UnityEngine.Analytics.Analytics.CustomEvent("TutorialExit", new Dictionary<string, object>());
			FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventTutorialComplete);
			// Also stops the BlockFastChange just started, so blocked stays true and later button
			// presses are ignored; the free-play loop stops here too.
			StopAllCoroutines();
			hud.tutorial = true;
			hud.HUDOutro();
			AppOptions.RestartingMainMenu = true;
			// Started after StopAllCoroutines so it survives, hiding the small input labels three
			// seconds later.
			StartCoroutine(WaitOnTutorialExit());
			abilityOut.Play();
			exitOut.Play();
			abilityDescripOut.Play();
			lrt.tutorialBack = true;
			score.MainMenuButtonPressed();
			tutorialButtonsRoot.IsVisible = false;
		}
	}

	/// <summary>
	/// Hides the small input labels once the exit animations have had three seconds to play.
	/// </summary>
	private IEnumerator WaitOnTutorialExit()
	{
		yield return new WaitForSeconds(3f);
		joyExitLabel.IsVisible = false;
		lbLabel.IsVisible = false;
		rbLabel.IsVisible = false;
	}

	/// <summary>
	/// Public, with no caller in this class. It runs only once per tutorial because it clears
	/// inTutorial, then hides the tutorial buttons and schedules the pool despawn.
	/// </summary>
	public void AfterExitOut()
	{
		if (inTutorial)
		{
			lrt.HideButtons();
			exitButtonHolder.gameObject.SetActive(false);
			abilityDescBackground.gameObject.SetActive(false);
			abilityButton.gameObject.SetActive(false);
			controlButton.gameObject.SetActive(false);
			inTutorial = false;
			StartCoroutine(DespawnAllTutorial());
		}
	}

	/// <summary>
	/// Two seconds after exit, despawns every pooled prefab, including the slimes, potions and
	/// store character.
	/// </summary>
	private IEnumerator DespawnAllTutorial()
	{
		yield return new WaitForSeconds(2f);
		DLog.Log("Despawning all prefabs");
		PoolBoss.DespawnAllPrefabs();
	}

	/// <summary>
	/// DOTween completion callback that zeroes the player's Rigidbody2D velocity after the scripted
	/// move.
	/// </summary>
	private void StopMotion()
	{
		player.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
	}
}
