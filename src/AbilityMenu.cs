/*
 * Drives the main-menu ability picker: it tweens six ability icons in and out, stores the chosen
 * ability in AppOptions and SPrefs, and runs a looping demo of that ability with pooled enemies
 * around a UI copy of the player. BringInAbilities starts the chain BringIn →
 * SetupDemos/SetupDemosCo → TweenUp, and a button handler (OnXHit) then locks the selection and
 * calls DoDemo, whose DoDemoCor waits for demoReady before starting one demo coroutine. A locked
 * ability shows a disabled overlay whose handler opens the unlock panel through UnlockMenuIn;
 * DismissUnlock and RegisterQuests bring unlocked abilities back. AbilitiesOut stops every
 * coroutine, clears demo enemies and moves on to controls, gameplay or level select.
 * GamplayWithUnlocks separately plays the quest presentation and drops the in-game character.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DG.Tweening;

public enum abilityMenuState {
	intro,
	outro,
	demo
}

/// <summary>
/// Records which locked ability's unlock panel is open; each Disabled* handler stores its value in
/// selectedAbility before calling UnlockMenuIn.
/// </summary>
public enum AbilitySelection{
	Teleport,
	Shot,
	Dash,
	Block,
	Bomb
}

public class AbilityMenu : MonoBehaviour {

	
	public dfSprite skillInputBlocker;
	public dfLabel skillNameLabel;

	public float gameplayScaleAdjust = 0.66f;
	/// <summary>
	/// Seconds Dismiss waits after starting the unlock panel's out tweens before it restores the
	/// back and forward buttons and hides the panel.
	/// </summary>
	public float charWaitTime = 1f;
	/// <summary>
	/// Seconds GamplayWithUnlocks lets the quest panel run before the tap-to-dismiss label fades
	/// in, unless a double tap sets skipQuests first.
	/// </summary>
	public float questWaitTime = 3.0f;

	public HUDIntro hud;
	public dfPanel hudRoot;
	public CoinDoublerScript cds;

	public dfSprite mmRootSprite;
	public dfSprite skillSpriteRoot;
	public dfSprite blockSprite;
	public dfSprite boltSprite;
	public dfSprite bombSprite;
	public dfSprite shotSprite;
	public dfSprite dashSprite;
	public dfSprite teleportSprite;

	/// <summary>
	/// Sprite names put on the static ability icons: TweenUp uses the Dis names for abilities whose
	/// unlock flag is false, and SetupDemosCo uses the En names when a purchase returns to a
	/// selection.
	/// </summary>
	public string shotDisStr;
	public string dashDisStr;
	public string teleDisStr;
	public string bombDisStr;
	public string blockDisStr;
	public string shotEnStr;
	public string dashEnStr;
	public string teleEnStr;
	public string bombEnStr;
	public string blockEnStr;
	/// <summary>
	/// Overlays shown in place of a locked ability's button. LockDownSelection reads their
	/// visibility as the lock state, so an overlay must be hidden before its button can be shown.
	/// </summary>
	public dfSprite shotDisabled;
	public dfSprite dashDisabled;
	public dfSprite teleportDisabled;
	public dfSprite bombDisabled;
	public dfSprite blockDisabled;

	public dfSprite darkBackground;
	public dfSprite characterSelect;
	public dfSprite femaleKnight;
	public dfSprite maleKnight;
	public dfButton backButton;
	public dfButton fwdButton;

	public dfButton blockButton;
	public dfButton boltButton;
	public dfButton bombButton;
	public dfButton shotButton;
	public dfButton dashButton;
	public dfButton teleportButton;
	public dfButton unlockExitBtn;
	public dfButton unlockTeleExitBtn;
	public dfLabel chooseLabel;
	public dfLabel skillsLabel;

	public dfTweenVector3 scrollBarIn;
	public dfTweenVector3 scrollBarOut;
	public dfTweenVector3 contButtonIn;
	public dfTweenFloat darkIn;
	public dfTweenFloat darkOut;

	public GameObject UICharIntro;
	public GameObject gameCharIntro;
	public Vector3 dropCharOrigPos;
	public Vector3 gameShadowOffset;
	public PlayerSpriteSwap gameReskin;
	/// <summary>
	/// buttonScaleUpTime is the length of each icon's scale tween; buttonDelayTime is the stagger
	/// between icons in TweenUp and TweenDown.
	/// </summary>
	public float buttonScaleUpTime;
	public float buttonDelayTime;
	public Transform UIPlayer;
	/// <summary>
	/// Set by SetupDemos. The OnXHit handlers call SetupDemos only while this is false;
	/// AbilitiesOut and UnlockMenuIn clear it so the next selection rebuilds the demo scene.
	/// </summary>
	bool bDemoStarted = false;
	public Transform demoStart;
	public Transform initialPlacement;

	public Transform abilityTarget1;
	public Transform abilityTarget2;
	public Transform abilityTarget3;
	public Transform boltPrefab;
	public Transform boltFXforUI;
	public Transform bombPrefab;
	public Transform dashFXforUI;
	public Transform teleportFX;
	public Transform teleportFX2;
	public Transform [] shotTargets;
	/// <summary>
	/// Static, so it can be read without an instance. ShotDemo first sets it to the slime's chosen
	/// landing point, then to the slime's actual position just before it spawns the shot.
	/// </summary>
	public static Vector3 shotTarget;
	public Transform shotPrefab;
	public Transform shotSpawnFX;
	public Transform shotTrailFX;
	public Sprite right;
	public Sprite left;
	public float swordNudgeAmount;
	public float darkInDelay;

	public UnlockManager unlockMan;
	public CharSelectMenu controlsMenu;
	public MainMenuScript mmScript;

	GameplayManager gm;
	public RotateSword sword;
	public RotateSword mainSword;

	public DisableRendering dr;
	public DisableRendering gameDr;
	public PlayerSpriteSwap reskinScript;
	public PlayerSpriteSwap demoReskinScript;
	public StoreScript store;


	/// <summary>
	/// True once the continue button's in-tween has played. BringInAbilities clears it, so the
	/// tween plays at most once per visit to the menu.
	/// </summary>
	public bool contButton;

	public Animator charAnim;
	public Animator gameCharAnim;
	public dfSprite unlockSprite;
	public dfSprite premiumBtnSprite;
	public dfButton premiumBtn;
	public dfButton buyButton;
	public dfButton buyButtonCenter;
	public dfLabel buyButtonPrice;
	public dfLabel buyButtonCenterPrice;
	public dfTweenFloat unlockIn;
	public dfTweenFloat unlockOut;
	public AbilitySelection selectedAbility;
	public dfLabel unlockLabel;
	public dfLabel unlockLabel2;
	public dfLabel abilityNameLabel;
	public dfLabel unlockQuestionLabel;
	public dfSprite abilityUnlockSprite;


	public float iTweenTime;
	public float doTweenTime;
	Vector3 uiCharPos;

	public float UICharRevealTime;
	public Vector3 teleNudgeAmount;
	public Vector3 UICharOffset;
	public Vector3 bombNudgeAmount;
	public SpriteRenderer uiCharBlockSprite;

	/// <summary>
	/// Gate for DoDemoCor and for every demo coroutine. SetupDemosCo sets it false at the start and
	/// true 0.2 s after the character reveal finishes.
	/// </summary>
	bool demoReady = false;

	internal bool launchCoinStore = false;
	MainMenuSounds sounds;
	PlayerControl pc;
	/// <summary>
	/// True while the unlock panel is up. UnlockMenuIn sets it, and BringInAbilities and
	/// AbilitiesOut clear it.
	/// </summary>
	public bool unlockUp;
	int unlockZorder;

	public dfSprite fullCover;
	public FullScreenFaderUI fullCoverScript;
	/// <summary>
	/// Every SpriteRenderer under UIPlayer, cached in Awake. DisableRendering and EnableRendering
	/// switch them all together.
	/// </summary>
	SpriteRenderer[] srs;

	public dfSprite scrollBar;
	/// <summary>
	/// When true, AbilitiesOut hides UIPlayer and skips the scroll-bar tween and all menu
	/// navigation, and the Invisible* methods leave the static icons hidden.
	/// </summary>
	public bool restarting;
	Vector2 originalCharScale;

	/// <summary>
	/// touchCount counts taps while skippable is true, and the second tap sets skipQuests, which
	/// ends the timed wait in GamplayWithUnlocks early (see DetectTouch).
	/// </summary>
	int touchCount = 0;
	bool skippable = false;
	bool skipQuests = false;
	public dfSprite inputBlocker;
	/// <summary>
	/// ZOrder given to the unlock panel by UnlockMenuIn, one above the HUD root.
	/// </summary>
	internal int unlockMenuZorder;
	internal bool dropAnimPlaying;
	/// <summary>
	/// True while a demo coroutine started by DoDemoCor is meant to be running. DoDemoCor starts a
	/// new demo only while it is false, so a second demo cannot start in the same loop.
	/// </summary>
	bool demoRunning = false;
	/// <summary>
	/// Set by Dismiss when the unlock panel closes. SetupDemosCo then restarts the current
	/// ability's demo and reselects it, and RegisterQuests selects a just-bought ability.
	/// </summary>
	internal bool purchaseOut = false;

	/// <summary>
	/// DoDemoCor keeps looping only while this is false.
	/// </summary>
	public bool changeDemo;
	bool animRunning;
	public bool waitingForAd = false;
	/// <summary>
	/// Tracks whether the HUD's top-right element has been brought in, so UnlockMenuIn and
	/// UnlockInDone call TopRightIn once and Dismiss reverses it once.
	/// </summary>
	bool topRightIn = false;
	/// <summary>
	/// Uses the playerSpecial numbering (1 block, 3 shot, 4 bomb, 5 dash, 6 teleport).
	/// RegisterQuests compares against it and then resets it to 0.
	/// </summary>
	internal int boughtAbilityID;

	/// <summary>
	/// Set outside this class. GamplayWithUnlocks waits on it to end the quest presentation and
	/// clears it afterwards.
	/// </summary>
	internal bool skipQuestPresentation = false;
	public Transform introShadow;
	Vector2 shadowScale;
	public Vector3 introShadowScale;
	public Vector3 shadowOffset;

	public Transform uiSlime;
	public Transform uiDarkNut;
	public Transform uiDumbNut;
	public Transform[] uiSpawns;
	public Transform[] uiSpawnTargets;
	public Transform[] horizTargets;

	/// <summary>
	/// Pooled enemies spawned by the demos. Each demo adds its spawn without duplicates and removes
	/// it once that enemy's part of the loop is over.
	/// </summary>
	public List<Transform> spawnedList;

	/// <summary>
	/// Localized ability names, filled by GetText and typed out by Typewriter when the ability is
	/// selected.
	/// </summary>
	string boltStr;
	string blockStr;
	string bombStr;
	string shotStr;
	string dashStr;
	string teleStr;
	/// <summary>
	/// Set outside this class. BlockDemo waits until it is true, then clears it and plays one
	/// shield raise.
	/// </summary>
	public bool raiseShield = false;
	/// <summary>
	/// True while a BombDemo move tween runs. MovementBool clears it when the tween completes, and
	/// BombDemo waits on it before dropping each bomb.
	/// </summary>
	bool playerMoving;
	public UIBlockTrigger uibt;

	public dfSprite textBanner;
	public dfTweenFloat bannerIn;
	public dfTweenFloat bannerOut;

	/// <summary>
	/// OnXHit plays the major click only while this is true, and then clears it. TweenUp sets it
	/// just before its automatic selection.
	/// </summary>
	bool skipSound = false;
	GoldStoreScript gs;
	
	/// <summary>
	/// Typewriter state: abilityName is the text, x is the next character index, curTime is the
	/// time since the last character, and typeName is true while characters remain to be typed.
	/// </summary>
	String abilityName;
	bool typeName = false;
	int x;
	float curTime = 0.0f;
	public float waitTime;

	bool abilitiesIn = false;
	/// <summary>
	/// touchTime sums the seconds the cheat input has been held without a break. unlocksCheated
	/// makes UnlockAll run at most once.
	/// </summary>
	float touchTime = 0;
	bool unlocksCheated = false;

	internal bool movingMenu = false;
	public Ease tweenEase;

	 
	/// <summary>
	/// Shared localized dialog table, keyed by integer id. TryGetValue leaves retrievedText null
	/// when an id is missing.
	/// </summary>
	Dictionary<int, string> textStrings;
	string retrievedText;
	
	
	/// <summary>
	/// Puts the menu into its hidden state: every icon, button, overlay and label is invisible and
	/// non-interactive, and the UI character waits at the demo start offset. It caches scene
	/// objects found by tag. FindGameObjectWithTag returns null when no object carries the tag, so
	/// a missing tagged object throws here.
	/// </summary>
	void Awake () 
	{
		movingMenu = false;
		skillNameLabel.Text = string.Empty;
		skillInputBlocker.enabled = false;
		animRunning = false;
		demoRunning = false;
		inputBlocker.gameObject.SetActive(false);
		// Kept so GameReset can undo the scale changes made to the intro character.
		originalCharScale = UICharIntro.transform.localScale;

		demoReady = false;
		launchCoinStore = false;

		blockSprite.IsVisible = false;
		boltSprite.IsVisible = false;
		bombSprite.IsVisible = false;
		shotSprite.IsVisible = false;
		dashSprite.IsVisible = false;
		teleportSprite.IsVisible = false;

		blockButton.IsVisible = false;
		boltButton.IsVisible = false;
		bombButton.IsVisible = false;
		shotButton.IsVisible = false;
		dashButton.IsVisible = false;
		teleportButton.IsVisible = false;

		blockButton.IsInteractive = false;
		boltButton.IsInteractive = false;
		bombButton.IsInteractive = false;
		shotButton.IsInteractive = false;
		dashButton.IsInteractive = false;
		teleportButton.IsInteractive = false;
		chooseLabel.IsVisible = false;
		skillsLabel.IsVisible = false;

		darkBackground.IsVisible = false;
		dashDisabled.IsVisible = false;
		shotDisabled.IsVisible = false;
		teleportDisabled.IsVisible = false;
		blockDisabled.IsVisible = false;
		bombDisabled.IsVisible = false;
		touchCount = 0;
		shadowScale = introShadow.localScale;
		introShadow.gameObject.SetActive(false);
		// Same offset start point SetupDemosCo tweens the character from, so the first reveal
		// starts where later ones do.
		UICharIntro.transform.position = demoStart.position + UICharOffset;
		sounds = GameObject.FindGameObjectWithTag("MMRoot").GetComponent<MainMenuSounds>();
		pc = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControl>();
		gm = GameObject.FindGameObjectWithTag("Scripts2").GetComponent<GameplayManager>();
		gs = GameObject.FindGameObjectWithTag("GoldStore").GetComponent<GoldStoreScript>();
		unlockZorder = unlockSprite.ZOrder;
		srs = UIPlayer.gameObject.GetComponentsInChildren<SpriteRenderer>();
		spawnedList = new List<Transform>();

		// Local position the in-game drop animation starts from; GamplayWithUnlocks restores it
		// before each drop.
		dropCharOrigPos = gameCharIntro.transform.localPosition;

		// Hides the UI player's renderers until SetupDemosCo reveals them.
		DisableRendering();
	}

	/// <summary>
	/// Loads the localized ability names. The same method also runs again on every language change.
	/// </summary>
	void Start() {
		GetText();
	}

	/// <summary>
	/// Reads the six ability names from the shared dialog table. A missing id leaves that name
	/// null.
	/// </summary>
	void GetText() {
		textStrings = GameObject.FindGameObjectWithTag("Dict").GetComponent<DialogContainer>().dialog;

		textStrings.TryGetValue(1392, out retrievedText);
		boltStr = retrievedText;
		textStrings.TryGetValue(1391, out retrievedText);
		blockStr = retrievedText;
		textStrings.TryGetValue(1395, out retrievedText);
		bombStr = retrievedText;
		textStrings.TryGetValue(1393, out retrievedText);
		shotStr = retrievedText;
		textStrings.TryGetValue(1396, out retrievedText);
		dashStr = retrievedText;
		textStrings.TryGetValue(1394, out retrievedText);
		teleStr = retrievedText;
	}
	
	/// <summary>
	/// Subscribes to reset and language events while enabled. OnDisable removes the same handlers,
	/// so a disabled menu gets no callbacks.
	/// </summary>
	void OnEnable() {
		GameEvents.gameReset += GameReset;
		GameEvents.changedLanguage += GetText;
	}
	
	void OnDisable() {
		GameEvents.gameReset -= GameReset;
		GameEvents.changedLanguage -= GetText;
	}

	/// <summary>
	/// Clears the menu flags and restores the drop character's position and the intro character's
	/// scale after a game reset.
	/// </summary>
	void GameReset() {
		gameCharIntro.transform.position = dropCharOrigPos;
		skillInputBlocker.enabled = false;
		movingMenu = false;
		animRunning = false;
		demoRunning = false;
		UICharIntro.transform.localScale = originalCharScale;
	}
	
	/// <summary>
	/// Marks one ability as selected. All static icons are hidden, and every ability whose disabled
	/// overlay is hidden gets its live button back. The chosen ability's button is then swapped for
	/// its static sprite, which is how the selection shows. Example: with bomb locked, choosing
	/// shot shows the block, bolt, dash and teleport buttons, leaves bomb's overlay up, and shows
	/// the shot sprite.
	/// </summary>
	public void LockDownSelection(dfButton selectedButton, dfSprite selectedSprite){

		blockSprite.IsVisible = false;
		boltSprite.IsVisible = false;
		bombSprite.IsVisible = false;
		shotSprite.IsVisible = false;
		dashSprite.IsVisible = false;
		teleportSprite.IsVisible = false;
		if (!blockDisabled.IsVisible){
			blockButton.IsVisible = true;
			blockButton.IsInteractive = true;
		}
		// Bolt has no disabled overlay, so its button is always shown and enabled here.
		boltButton.IsVisible = true;
		if (!bombDisabled.IsVisible){
			bombButton.IsVisible = true;
			bombButton.IsInteractive = true;
		}
		if (!shotDisabled.IsVisible){
			shotButton.IsVisible = true;
			shotButton.IsInteractive = true;
		}
		if (!dashDisabled.IsVisible){
			dashButton.IsVisible = true;
			dashButton.IsInteractive = true;
		}
		if (!teleportDisabled.IsVisible){
			teleportButton.IsVisible = true;
			teleportButton.IsInteractive = true;
		}

		boltButton.IsInteractive = true;
		// Hiding the button after the loop above overrides the general enable for the chosen
		// ability.
		selectedButton.IsVisible = false;
		selectedButton.IsInteractive = false;
		selectedSprite.IsVisible = true;

		// When AppOptions.controls is 1, focus moves to the selected sprite.
		if (AppOptions.controls == 1){
			selectedSprite.Focus();
		}

		if (AppOptions.enableBotStat){
			store.events.BotWasIncremented(ActiveMenu.Ability);
		}
	}
	
	/// <summary>
	/// Entry point for showing the menu. It resets the per-visit flags and shows UIPlayer, then
	/// runs BringIn, which ends by building the demo and tweening the icons up.
	/// </summary>
	public void BringInAbilities(){
		movingMenu = false;
		abilitiesIn = true;
		contButton = false;
		UnityEngine.DLog.Log("BringInAbilities() called in AbilityMenu.cs", Color.magenta);
		UIPlayer.gameObject.SetActive(true);
		restarting = false;
		unlockUp = false;
		mainSword.rotating = false;
		// Sets each icon's scale to 2 so the From() tweens in TweenUp grow them from zero back to
		// that scale.
		ScaleSpritesDown();
		skillSpriteRoot.IsVisible = true;
		StartCoroutine(BringIn ());
	}
	
	/// <summary>
	/// Leaves the menu. contPress chooses where to go: false goes back to controls, and true starts
	/// the game or, for premium outside endless mode, goes to level select. Coroutines are stopped
	/// first so no demo keeps spawning. The UI player is then snapped to initialPlacement, and
	/// outside gameplay all non-menu enemies are damaged away.
	/// </summary>
	public void AbilitiesOut(bool contPress){
		skillInputBlocker.enabled = false;
		movingMenu = true;
		abilitiesIn = false;
		UnityEngine.DLog.Log("AbilitiesOut and in game? " + GameplayManager.inGame, Color.magenta);
		unlockUp = false;
		UnityEngine.DLog.Log("Stop all coroutines called", Color.magenta);
		// Also stops any running demo, typewriter-free coroutines and DoDemoCor, so CleanUp must
		// be started after this call.
		StopAllCoroutines();
		StartCoroutine(CleanUp(initialPlacement.position));

		bDemoStarted = false;
		demoRunning = false;

		DLog.Log("Player position before: " + UIPlayer.position, Color.yellow);
		UIPlayer.position = initialPlacement.position;
		DLog.Log("Player position after: " + UIPlayer.position, Color.yellow);
		introShadow.position = initialPlacement.position + shadowOffset;

		// When restarting, the UI player is hidden and the navigation below is skipped.
		if (restarting){
			UIPlayer.gameObject.SetActive(false);
		}

		// Damage(5) is applied only to enemies with a HealthScript and without IsMenuMonster.
		// During gameplay enemies are left alone.
		if (!GameplayManager.inGame){
			UnityEngine.DLog.Log("Should be killing all enemies", Color.magenta);
			GameObject [] Monsters = GameObject.FindGameObjectsWithTag("Enemy");
			foreach(GameObject Monster in Monsters){
				if (Monster.GetComponent<IsMenuMonster>() == null && Monster.GetComponent<HealthScript>() != null){
					Monster.GetComponent<HealthScript>().Damage(5);
				}
			}
		} else {
			UnityEngine.DLog.Log("Should NOT be killing all enemies", Color.magenta);
		}

		DisableRendering();
		StartCoroutine(TweenDown());

		if (!restarting){
			scrollBarOut.Play();
		}
		
		chooseLabel.IsVisible = false;
		skillsLabel.IsVisible = false;

		UnityEngine.DLog.Log("Abilities out. Restarting? " + restarting);

		// Navigation runs only when not restarting: back to the controls menu, straight into
		// gameplay, or to level select.
		if (!restarting){
			if (!contPress){
				darkOut.Play();
				controlsMenu.moveToControls = true;
			} else {
				if (!DKUnityIAP.hasPremium || AppOptions.endless){
					gm.StartGame();
				} else {
					darkOut.Play();
					mmScript.mmState = mainMenuState.level;
				}
			}
		}
	}

	/// <summary>
	/// Sets the menu state, shows the labels and scroll bar, and after half a second builds the
	/// demo scene and starts the icon tweens.
	/// </summary>
	IEnumerator BringIn(){
		
		MenuState.UpdateMenuState(ActiveMenu.Ability, null);
		UnityEngine.DLog.Log("BringIn() in abilities menu.cs", Color.magenta);
		demoReady = false;
		chooseLabel.IsVisible = true;
		skillsLabel.IsVisible = true;
		scrollBarIn.Play();

		textStrings.TryGetValue(1880, out retrievedText);
		skillsLabel.Text = retrievedText;

		
		yield return new WaitForSeconds(0.5f);
		SetupDemos();
		StartCoroutine(TweenUp());
	}
	
	/// <summary>
	/// Grows the six icons in one after another (bolt, block, bomb, shot, dash, teleport), each
	/// buttonDelayTime apart, with a tween-up sound. Each tween's OnComplete replaces the static
	/// icon with its button or disabled overlay. It then selects the saved ability, or bolt if none
	/// is set. Example: with buttonDelayTime 0.1 and buttonScaleUpTime 0.3, teleport starts at 0.65
	/// s and the selection happens at 0.95 s.
	/// </summary>
	IEnumerator TweenUp(){
		int abilityNum = 0;

		if (AppOptions.bAbilitySet){
			abilityNum = AppOptions.playerSpecial;
		} else {
			abilityNum = 2;
		}

		MakeInteractive();

		// Tween bolt
		yield return new WaitForSeconds(0.15f);

		// From() animates from zero to the scale ScaleSpritesDown set, so the icon grows in.
		boltSprite.transform.DOScale(Vector3.zero, buttonScaleUpTime).From().OnComplete(VisibleBolt);
		boltSprite.IsVisible = true;
		MasterAudio.PlaySoundAndForget (sounds.soundMenuTweenUp);
		yield return new WaitForSeconds(buttonDelayTime);
		// Tween block
		if (!AbilityLocked("BlockUnlock")){
			DLog.Log("Block sprite locked");
			blockSprite.SpriteName = blockDisStr;
		}
		blockSprite.transform.DOScale(Vector3.zero, buttonScaleUpTime).From().OnComplete(VisibleBlock);
		blockSprite.IsVisible = true;
		MasterAudio.PlaySoundAndForget (sounds.soundMenuTweenUp);
		yield return new WaitForSeconds(buttonDelayTime);

		// Tween bomb
		if (!AbilityLocked("BombUnlock")){
			bombSprite.SpriteName = bombDisStr;
		}
		bombSprite.transform.DOScale(Vector3.zero, buttonScaleUpTime).From().OnComplete(VisibleBomb);
		
		bombSprite.IsVisible = true;
		MasterAudio.PlaySoundAndForget (sounds.soundMenuTweenUp);
		yield return new WaitForSeconds(buttonDelayTime);
		// Tween shot
		if (!AbilityLocked("ShotUnlock")){
			shotSprite.SpriteName = shotDisStr;
		}
		shotSprite.transform.DOScale(Vector3.zero, buttonScaleUpTime).From().OnComplete(VisibleShot);
		shotSprite.IsVisible = true;
		MasterAudio.PlaySoundAndForget (sounds.soundMenuTweenUp);
		yield return new WaitForSeconds(buttonDelayTime);
		// Tween dash
		if (!AbilityLocked("DashUnlock")){
			dashSprite.SpriteName = dashDisStr;
		}
		dashSprite.transform.DOScale(Vector3.zero, buttonScaleUpTime).From().OnComplete(VisibleDash);
		dashSprite.IsVisible = true;
		MasterAudio.PlaySoundAndForget (sounds.soundMenuTweenUp);
		yield return new WaitForSeconds(buttonDelayTime);
		// Tween teleport
		if (!AbilityLocked("TeleUnlock")){
			teleportSprite.SpriteName = teleDisStr;
		}
		teleportSprite.transform.DOScale(Vector3.zero, buttonScaleUpTime).From().OnComplete(VisibleTeleport);
		teleportSprite.IsVisible = true;
		MasterAudio.PlaySoundAndForget (sounds.soundMenuTweenUp);

		// Waits for the last icon's scale tween before selecting, so every OnComplete has already
		// set the button states LockDownSelection reads.
		yield return new WaitForSeconds(buttonScaleUpTime);

		UnityEngine.DLog.Log("Is ability set? " + AppOptions.bAbilitySet,Color.magenta);

		// playerSpecial ids map as 1 block, 2 bolt, 3 shot, 4 bomb, 5 dash, 6 teleport. Any other
		// value selects nothing, but the continue button still appears.
		if (AppOptions.bAbilitySet){
			UnityEngine.DLog.Log("Playerspecial: " + AppOptions.playerSpecial, Color.magenta);
			skipSound = true;
			switch (AppOptions.playerSpecial){
			case 1:
				OnBlockHit();
				break;
			case 2:
				OnBoltHit();
				break;
			case 3:
				OnShotHit();
				break;
			case 4:
				OnBombHit();
				break;
			case 5:
				OnDashHit();
				break;
			case 6:
				OnTeleportHit();
				break;
			}
			if (!contButton){
				contButtonIn.Play();
				contButton = true;
			}
		} else {
			skipSound = true;
			OnBoltHit();
			if (!contButton){
				contButtonIn.Play();
				contButton = true;
			}
		}
		backButton.Invalidate(); 
		yield return null;
	}
	
	/// <summary>
	/// Reverse of TweenUp: after one delay, each ability in turn (teleport first, bolt last) loses
	/// its button and overlay, shows its static icon unless restarting, and shrinks to zero.
	/// </summary>
	IEnumerator TweenDown(){
		yield return new WaitForSeconds(buttonDelayTime);

		// Tween teleport
		InvisibleTeleport();
		teleportSprite.transform.DOScale(Vector3.zero, buttonScaleUpTime);
		MasterAudio.PlaySoundAndForget (sounds.soundMenuTweenDown);
		yield return new WaitForSeconds(buttonDelayTime);
		// Tween dash
		InvisibleDash();
		dashSprite.transform.DOScale(Vector3.zero, buttonScaleUpTime);
		MasterAudio.PlaySoundAndForget (sounds.soundMenuTweenDown);
		yield return new WaitForSeconds(buttonDelayTime);
		// Tween shot
		InvisibleShot();
		shotSprite.transform.DOScale(Vector3.zero, buttonScaleUpTime);
		MasterAudio.PlaySoundAndForget (sounds.soundMenuTweenDown);
		yield return new WaitForSeconds(buttonDelayTime);
		// Tween bomb
		InvisibleBomb();
		bombSprite.transform.DOScale(Vector3.zero, buttonScaleUpTime);
		MasterAudio.PlaySoundAndForget (sounds.soundMenuTweenDown);
		yield return new WaitForSeconds(buttonDelayTime);
		// Tween block
		InvisibleBlock();
		blockSprite.transform.DOScale(Vector3.zero, buttonScaleUpTime);
		MasterAudio.PlaySoundAndForget (sounds.soundMenuTweenDown);
		yield return new WaitForSeconds(buttonDelayTime);
		// Tween bolt
		InvisibleBolt();
		boltSprite.transform.DOScale(Vector3.zero, buttonScaleUpTime);
		MasterAudio.PlaySoundAndForget (sounds.soundMenuTweenDown);
		yield return new WaitForSeconds(buttonDelayTime);
		// Done
		DLog.Log ("Tween down done");
	}

	/// <summary>
	/// Enables every ability button and the back button. Invalidate makes each control redraw with
	/// its new state.
	/// </summary>
	void MakeInteractive(){
		blockButton.IsInteractive = true;
		boltButton.IsInteractive = true;
		bombButton.IsInteractive = true;
		shotButton.IsInteractive = true;
		dashButton.IsInteractive = true;
		teleportButton.IsInteractive = true;
		blockButton.Invalidate();
		boltButton.Invalidate();
		bombButton.Invalidate();
		shotButton.Invalidate();
		dashButton.Invalidate();
		teleportButton.Invalidate();
		backButton.IsInteractive = true;
		backButton.Invalidate();
	}

	/// <summary>
	/// OnComplete for block's scale tween. It shows the live button or the disabled overlay
	/// according to the unlock flag, then hides the static icon it grew from.
	/// </summary>
	void VisibleBlock(){
		
		// Array.IndexOf gives -1 when the key is not in rewardStorageKeys, and indexing
		// localUnlocks with -1 throws.
		int index = Array.IndexOf(unlockMan.rewardStorageKeys, "BlockUnlock");

		if (unlockMan.localUnlocks[(int)index]){
			DLog.Log("Block button should be visible");
			blockButton.IsVisible = true;
			blockDisabled.IsVisible = false;
		} else {
			blockDisabled.IsVisible = true;
			blockButton.IsVisible = false;
			DLog.Log("Block button should not be visible: " + blockButton.IsVisible);
		}
		blockSprite.IsVisible = false;

	}
	
	/// <summary>
	/// Bolt has no lock check, so its button always replaces the icon.
	/// </summary>
	void VisibleBolt(){
		boltButton.IsVisible = true;
		boltSprite.IsVisible = false;
	}
	
	void VisibleBomb(){

		int index = Array.IndexOf(unlockMan.rewardStorageKeys, "BombUnlock");

		if (unlockMan.localUnlocks[(int)index]){
			bombButton.IsVisible = true;
			bombDisabled.IsVisible = false;
		} else {
			bombDisabled.IsVisible = true;
			bombButton.IsVisible = false;
		}
		bombSprite.IsVisible = false;
	}
	
	void VisibleShot(){
		shotSprite.IsVisible = false;

		int index = Array.IndexOf(unlockMan.rewardStorageKeys, "ShotUnlock");

		if (unlockMan.localUnlocks[(int)index]){
			shotButton.IsVisible = true;
			shotDisabled.IsVisible = false;
		} else {
			shotDisabled.IsVisible = true;
			shotButton.IsVisible = false;
		}
	}
	
	void VisibleDash(){
		dashSprite.IsVisible = false;

		int index = Array.IndexOf(unlockMan.rewardStorageKeys, "DashUnlock");

		if (unlockMan.localUnlocks[(int)index]){
			dashButton.IsVisible = true;
			dashDisabled.IsVisible = false;
		} else {
			dashDisabled.IsVisible = true;
			dashButton.IsVisible = false;
		}
	}
	
	/// <summary>
	/// Teleport counts as available when its unlock flag is set or when DKUnityIAP.hasPremium is
	/// true.
	/// </summary>
	void VisibleTeleport(){
		teleportSprite.IsVisible = false;
		

		int index = Array.IndexOf(unlockMan.rewardStorageKeys, "TeleUnlock");
		UnityEngine.DLog.Log("Teleport unlocked: " + unlockMan.localUnlocks[index] + " at index: " + index, Color.yellow);
		if (unlockMan.localUnlocks[(int)index] || DKUnityIAP.hasPremium){
			teleportButton.IsVisible = true;
			teleportDisabled.IsVisible = false;
		} else {
			teleportDisabled.IsVisible = true;
			teleportButton.IsVisible = false;
		}
		
	}

	/// <summary>
	/// Looks up the stored unlock flag for a reward key and returns it directly, so true means
	/// unlocked. A key not in rewardStorageKeys gives index -1 and the lookup throws.
	/// </summary>
	bool AbilityLocked(string storageKey){
		int index = Array.IndexOf(unlockMan.rewardStorageKeys, storageKey);

		return unlockMan.localUnlocks[index];
	}
	
	/// <summary>
	/// Used by TweenDown: removes block's button and overlay and leaves the static icon to shrink,
	/// kept hidden when restarting. The other Invisible* methods do the same for their ability.
	/// </summary>
	void InvisibleBlock(){
		blockDisabled.IsVisible = false;
		blockButton.IsVisible = false;
		blockButton.IsInteractive = false;
		blockSprite.IsVisible = restarting ? false : true;
	}
	
	void InvisibleBolt(){
		boltButton.IsVisible = false;
		boltButton.IsInteractive = false;
		boltSprite.IsVisible = restarting ? false : true;
	}
	
	void InvisibleBomb(){
		bombDisabled.IsVisible = false;
		bombButton.IsVisible = false;
		bombButton.IsInteractive = false;
		bombSprite.IsVisible = restarting ? false : true;
	}
	
	void InvisibleShot(){
		shotDisabled.IsVisible = false;
		shotButton.IsVisible = false;
		shotButton.IsInteractive = false;
		shotSprite.IsVisible = restarting ? false : true;
	}
	
	void InvisibleDash(){
		dashDisabled.IsVisible = false;
		dashButton.IsVisible = false;
		dashButton.IsInteractive = false;
		dashSprite.IsVisible = restarting ? false : true;
	}

	void InvisibleTeleport(){
		teleportDisabled.IsVisible = false;
		teleportButton.IsVisible = false;
		teleportButton.IsInteractive = false;
		teleportSprite.IsVisible = restarting ? false : true;
	}
	
	/// <summary>
	/// Resets every icon to scale (2,2,1) and hides all icons, buttons, overlays, labels and the
	/// dark background. This sets the end value for TweenUp's From() tweens and a blank starting
	/// point for them.
	/// </summary>
	void ScaleSpritesDown(){
		UnityEngine.DLog.Log("ScaleSpritesDown()");
		Vector3 scaleTo = new Vector3(2f,2f,1);
		
		blockSprite.IsVisible = false;
		blockSprite.transform.localScale = scaleTo;
		boltSprite.IsVisible = false;
		boltSprite.transform.localScale = scaleTo;
		bombSprite.IsVisible = false;
		bombSprite.transform.localScale = scaleTo;
		shotSprite.IsVisible = false;
		shotSprite.transform.localScale = scaleTo;
		dashSprite.IsVisible = false;
		dashSprite.transform.localScale = scaleTo;
		teleportSprite.IsVisible = false;
		teleportSprite.transform.localScale = scaleTo;
		
		blockSprite.IsVisible = false;
		boltSprite.IsVisible = false;
		bombSprite.IsVisible = false;
		shotSprite.IsVisible = false;
		dashSprite.IsVisible = false;
		teleportSprite.IsVisible = false;
		
		blockButton.IsVisible = false;
		boltButton.IsVisible = false;
		bombButton.IsVisible = false;
		shotButton.IsVisible = false;
		dashButton.IsVisible = false;
		teleportButton.IsVisible = false;

		blockButton.IsInteractive = false;
		boltButton.IsInteractive = false;
		bombButton.IsInteractive = false;
		shotButton.IsInteractive = false;
		dashButton.IsInteractive = false;
		teleportButton.IsInteractive = false;
		chooseLabel.IsVisible = false;
		skillsLabel.IsVisible = false;


		darkBackground.IsVisible = false;
		dashDisabled.IsVisible = false;
		shotDisabled.IsVisible = false;
		teleportDisabled.IsVisible = false;
		blockDisabled.IsVisible = false;
		bombDisabled.IsVisible = false;
	}
	
	/// <summary>
	/// Shows the dark background and the rotating sword, clears any shield hijack, and starts the
	/// character reveal in SetupDemosCo. The bDemoStarted flag it sets stops the OnXHit handlers
	/// from repeating this setup.
	/// </summary>
	public void SetupDemos(){

		UnityEngine.DLog.Log("SetupDemos", Color.magenta);
		bDemoStarted = true;

		darkBackground.IsVisible = true;
		sword.GetComponent<SpriteRenderer>().enabled = true;
		sword.rotating = true;	
		sword.hijackBlockButton = false;
		backButton.Invalidate();
		UnityEngine.DLog.Log("Unlock menu zorder: " + unlockSprite.ZOrder);
		StartCoroutine(SetupDemosCo());
	}

	/// <summary>
	/// Plays the quest panel before gameplay and then drops the in-game character onto the gameplay
	/// shadow. It waits up to questWaitTime seconds, or less if a double tap sets skipQuests, then
	/// fades in the tap-to-dismiss label and waits until skipQuestPresentation is set elsewhere.
	/// </summary>
	public IEnumerator GamplayWithUnlocks(){
		UnityEngine.DLog.Log("Ability menu setting up gameplay");
		int[] excludes = new int[]{99};

		// Kills tweens targeting this GameObject and all iTween animations so nothing left from
		// the menu moves during the drop.
		DOTween.Kill(this.gameObject);
		iTween.Stop();
		
		// Reskin char in gameplay
		if (AppOptions.bGlobalIsMale){
			gameReskin.LoadSprites("MaleIntro");
			DLog.Log("Should be male");
		} else {
			gameReskin.LoadSprites("FemaleIntro");
			DLog.Log("Should be female");
		}
		// Raises the quest background's ZOrder by one each time this runs, before the unlock
		// panels come in.
		unlockMan.questStartBackground.ZOrder++;
		yield return null;
		unlockMan.BringInStartUnlocks();
		
		
		// Example: with questWaitTime 3 the loop runs about 3 s of frames, or stops on the frame
		// skipQuests or skipQuestPresentation turns true.
		float timer = questWaitTime;
			skippable = true;
		while (timer >= 0 && !skipQuests && !skipQuestPresentation){
			timer -= Time.deltaTime;
			yield return null;
		}
		
		unlockMan.tapToDismissLabel.Opacity = 0.0f;
		unlockMan.tapToDismissLabel.IsVisible = true;
		// The label stays at opacity 0 when the wait was skipped or AppOptions.controls is 1.
		if (!skipQuests && !skipQuestPresentation && AppOptions.controls != 1){
			// The lambda's x is its own parameter, not the typewriter index field. The tween id 43
			// lets DOTween.Complete below finish the fade at once.
			DOTween.To(()=> unlockMan.tapToDismissLabel.Opacity, x=> unlockMan.tapToDismissLabel.Opacity = x, 1.0f, 0.3f).SetId(43);
		}
		while (!skipQuestPresentation) {
			yield return null;
		}
		// Completes the fade-in before the fade-out is started, so the two tweens do not fight
		// over the opacity.
		DOTween.Complete(43);
		if (unlockMan.tapToDismissLabel.Opacity > 0){
			DOTween.To(()=> unlockMan.tapToDismissLabel.Opacity, x=> unlockMan.tapToDismissLabel.Opacity = x, 0, 0.3f);
		}
		UnityEngine.DLog.Log("Loop done");
		skippable = false;
		inputBlocker.IsVisible = false;
		inputBlocker.gameObject.SetActive(false);
		if (!skipQuestPresentation){
			yield return new WaitForSeconds(2.5f);
		}
		// The gameplay shadow comes in half a second before the unlock panels leave and the
		// character drops.
		gm.ShadowIn();
		yield return new WaitForSeconds(0.5f);
		skipQuestPresentation = false;
		unlockMan.StartUnlocksOut();
		
		// Resets the drop character to its captured start, shows it and triggers its intro
		// animation, and hides the menu's UIPlayer so only one character is visible.
		gameCharIntro.transform.localPosition = dropCharOrigPos;
		gameCharIntro.SetActive(true);
		gameDr.EnableRenderer();
		gameCharAnim.SetTrigger("Intro");
		UIPlayer.gameObject.SetActive(false);
		
		UnityEngine.DLog.Log("In game? " + GameplayManager.inGame);
		// Tweens the character's world position onto the gameplay shadow plus gameShadowOffset
		// over doTweenTime, using tweenEase.
		DOTween.To(() => gameCharIntro.transform.position, x => gameCharIntro.transform.position = x, gm.shadow.transform.position + gameShadowOffset, doTweenTime)
			.SetEase(tweenEase);
	}
	
	/// <summary>
	/// Reveals the UI character. It is reskinned for the chosen gender, placed at demoStart plus
	/// UICharOffset and moved onto demoStart over iTweenTime while its shadow grows from zero.
	/// After UICharRevealTime the real UIPlayer takes over at demoStart with the shadow parented to
	/// it, and 0.2 s later demoReady opens. When returning from the unlock panel it also restarts
	/// and reselects the current ability.
	/// </summary>
	IEnumerator SetupDemosCo(){
		UnityEngine.DLog.Log("SetupDemosCo()", Color.magenta);
		demoReady = false;
		
		UnityEngine.DLog.Log("Calling reskin with " + AppOptions.bGlobalIsMale);
		if (AppOptions.bGlobalIsMale){
			reskinScript.LoadSprites("MaleIntro");
			DLog.Log("Should be male");
		} else {
			reskinScript.LoadSprites("FemaleIntro");
			DLog.Log("Should be female");
		}
		UICharIntro.transform.position = demoStart.position + UICharOffset;
		UICharIntro.SetActive(true);
		introShadow.gameObject.SetActive(true);
		introShadow.position = demoStart.position + shadowOffset;
		introShadow.localScale = Vector3.zero;
		introShadow.GetComponent<SpriteRenderer>().enabled = true;

		// Both branches enable the renderers. Returning from a purchase also hides the sword's
		// SpriteRenderer.
		if (purchaseOut){
			dr.EnableRenderer();
			SpriteRenderer sr = sword.GetComponent<SpriteRenderer>();
			sr.enabled = false;
		} else {
			dr.EnableRenderer();
		}

		animRunning = true;
		charAnim.SetTrigger("Intro");
		iTween.MoveTo(UICharIntro, demoStart.position, iTweenTime);
		DOTween.To(() => introShadow.localScale, x => introShadow.localScale = x, introShadowScale, iTweenTime);

		darkIn.Play();
		UnityEngine.DLog.Log("yielding for charRevealTime - " + UICharRevealTime);

		// The intro animation and the move run during this wait; UIPlayer is placed only after it.
		yield return new WaitForSeconds(UICharRevealTime);
		UnityEngine.DLog.Log("Done yielding");

		UIPlayer.transform.position = demoStart.position;
		// Parenting the shadow to UIPlayer makes it follow the player through the demos. Its scale
		// goes back to the value cached in Awake.
		introShadow.parent = UIPlayer;
		introShadow.position = UIPlayer.position + shadowOffset;
		introShadow.localScale = shadowScale;
		EnableRendering();
		
		UnityEngine.DLog.Log("yielding for .5f");
		yield return new WaitForSeconds(0.2f);
		UnityEngine.DLog.Log("Setting demo ready to true");
		// Releases DoDemoCor and any demo coroutine waiting on this flag.
		demoReady = true;

		if (purchaseOut){
			ButtonsInteractive();
			UnityEngine.DLog.Log("Coming out of purchase menu and playerspecial: " + AppOptions.playerSpecial, Color.magenta);
			purchaseOut = false;
			// DefaultAbility uses its own order (0 block, 1 bolt, 2 bomb, 3 shot, 4 dash, 5
			// teleport), unlike playerSpecial, and each OnXHit handler writes the same pair.
			switch(AppOptions.playerSpecial){
			case 1:
				StartCoroutine(BlockDemo());
				SPrefs.SetInt("DefaultAbility", 0);
				blockSprite.SpriteName = blockEnStr;
				LockDownSelection(blockButton,blockSprite);
				Typewriter(blockStr);
				break;
			case 2:
				StartCoroutine(BoltDemo());
				SPrefs.SetInt("DefaultAbility", 1);
				LockDownSelection(boltButton,boltSprite);
				Typewriter(boltStr);
				break;
			case 3:
			StartCoroutine(ShotDemo());
				SPrefs.SetInt("DefaultAbility", 3);
				shotSprite.SpriteName = shotEnStr;
				LockDownSelection(shotButton,shotSprite);
				Typewriter(shotStr);
				break;
			case 4:
				StartCoroutine(BombDemo());
				SPrefs.SetInt("DefaultAbility", 2);
				bombSprite.SpriteName = bombEnStr;
				LockDownSelection(bombButton,bombSprite);
				Typewriter(bombStr);
				break;
			case 5:
				StartCoroutine(DashDemo());
				SPrefs.SetInt("DefaultAbility", 4);
				dashSprite.SpriteName = dashEnStr;
				LockDownSelection(dashButton,dashSprite);
				Typewriter(dashStr);
				break;
			case 6:
				StartCoroutine(TeleportDemo());
				SPrefs.SetInt("DefaultAbility", 5);
				teleportSprite.SpriteName = teleEnStr;
				LockDownSelection(teleportButton,teleportSprite);
				Typewriter(teleStr);
				break;
			}
		}
	}
	
	/// <summary>
	/// Runs only outside gameplay. It checks the unlock cheat while the icons are in and advances
	/// the typewriter one character at a time.
	/// </summary>
	void Update(){

		if (!GameplayManager.inGame) {
			if (abilitiesIn && !unlocksCheated){
				// More than two touches, or holding E, must last an unbroken 3 s. Any frame
				// without the input resets touchTime to 0. Example: holding E for 2.9 s,
				// releasing, then holding again needs another full 3 s.
				if (Input.touchCount > 2 || Input.GetKey("e")){
					DLog.Log("E detected");
					touchTime += Time.deltaTime;
					if (touchTime >= 3f){
						unlocksCheated = true;
						UnlockAll();
					}
				} else {
					touchTime = 0;
				}
			}

			// curTime keeps growing while nothing is typing. Typewriter resets it, so the first
			// character waits a full waitTime.
			curTime += Time.deltaTime;
			if (typeName){

				// Adds one character each time curTime reaches waitTime. Example: waitTime 0.05
				// and a four-letter name finish in about 0.2 s, and the next frame with x equal to
				// the length stops typing.
				if (curTime >= waitTime && x < abilityName.Length){
					skillNameLabel.Text += abilityName[x];
					x += 1;
					curTime = 0;
				} else if (x == (abilityName.Length)){
					x = 0;
					typeName = false;
				}
			}
		}
	}

	/// <summary>
	/// Runs RegisterQuests in cheat mode, which treats every ability as unlocked for the menu's
	/// buttons.
	/// </summary>
	void UnlockAll(){
		RegisterQuests(true);
	}

	/// <summary>
	/// Block button handler. It reports continue-available, saves block as the default and current
	/// ability, locks the selection, types its name, makes sure the demo scene exists, and restarts
	/// the demo loop. The other OnXHit handlers follow the same sequence with their own ids and
	/// strings.
	/// </summary>
	public void OnBlockHit(){

		gm.events.ContinueAvailable(ActiveMenu.Ability);

		// Plays the click only while skipSound is set; TweenUp sets it just before its automatic
		// selection.
		if (skipSound){
			MasterAudio.PlaySoundAndForget (sounds.soundButtonClickMajor);
		}
		skipSound = false;
		SPrefs.SetInt("DefaultAbility", 0);
		AppOptions.playerSpecial = 1;
		AppOptions.bAbilitySet = true;

		LockDownSelection(blockButton,blockSprite);
		Typewriter(blockStr);

		// Builds the demo scene only the first time; later selections reuse it and just switch the
		// demo.
		if (!bDemoStarted){
			SetupDemos();
		}

		DoDemo();
		
		if (!contButton){
			contButtonIn.Play();
			contButton = true;
		}
	}
	
	public void OnBoltHit(){

		gm.events.ContinueAvailable(ActiveMenu.Ability);

		if (skipSound){
			MasterAudio.PlaySoundAndForget (sounds.soundButtonClickMajor);
		}
		skipSound = false;
		SPrefs.SetInt("DefaultAbility", 1);
		AppOptions.playerSpecial = 2;
		AppOptions.bAbilitySet = true;
		
		LockDownSelection(boltButton,boltSprite);
		Typewriter(boltStr);

		DLog.Log("bDemoStarted? " + bDemoStarted);
		if (!bDemoStarted){
			SetupDemos();
		}
		DoDemo();

		if (!contButton){
			contButtonIn.Play();
			contButton = true;
		}
	}
	
	public void OnBombHit(){

		gm.events.ContinueAvailable(ActiveMenu.Ability);

		UnityEngine.DLog.Log("Bomb button hit");
		if (skipSound){
			MasterAudio.PlaySoundAndForget (sounds.soundButtonClickMajor);
		}
		skipSound = false;
		SPrefs.SetInt("DefaultAbility", 2);
		AppOptions.playerSpecial = 4;
		AppOptions.bAbilitySet = true;
		LockDownSelection(bombButton,bombSprite);
		Typewriter(bombStr);
		if (!bDemoStarted){
			SetupDemos();
		}
		
		DoDemo();
		
		if (!contButton){
			contButtonIn.Play();
			contButton = true;
		}
	}
	
	public void OnShotHit(){

		gm.events.ContinueAvailable(ActiveMenu.Ability);

		if (skipSound){
			MasterAudio.PlaySoundAndForget (sounds.soundButtonClickMajor);
		}
		skipSound = false;
		SPrefs.SetInt("DefaultAbility", 3);
		AppOptions.playerSpecial = 3;
		AppOptions.bAbilitySet = true;
		LockDownSelection(shotButton,shotSprite);
		Typewriter(shotStr);
		if (!bDemoStarted){
			SetupDemos();
		}
		DoDemo();

		if (!contButton){
			contButtonIn.Play();
			contButton = true;
		}
	}
	
	public void OnDashHit(){

		gm.events.ContinueAvailable(ActiveMenu.Ability);

		if (skipSound){
			MasterAudio.PlaySoundAndForget (sounds.soundButtonClickMajor);
		}
		skipSound = false;
		SPrefs.SetInt("DefaultAbility", 4);
		AppOptions.playerSpecial = 5;
		AppOptions.bAbilitySet = true;
		LockDownSelection(dashButton,dashSprite);
		Typewriter(dashStr);
		if (!bDemoStarted){
			SetupDemos();
		}
		DoDemo();

		if (!contButton){
			contButtonIn.Play();
			contButton = true;
		}
	}
	
	public void OnTeleportHit(){

		gm.events.ContinueAvailable(ActiveMenu.Ability);

		if (skipSound){
			MasterAudio.PlaySoundAndForget (sounds.soundButtonClickMajor);
		}
		skipSound = false;
		SPrefs.SetInt("DefaultAbility", 5);
		AppOptions.playerSpecial = 6;
		AppOptions.bAbilitySet = true;
		LockDownSelection(teleportButton,teleportSprite);
		Typewriter(teleStr);

		if (!bDemoStarted){
			SetupDemos();
		}
		DoDemo();

		if (!contButton){
			contButtonIn.Play();
			contButton = true;
		}
	}

	/// <summary>
	/// Stops every coroutine on this component, including any demo and DoDemoCor.
	/// </summary>
	public void StopAll(){
		UnityEngine.DLog.Log("Stop all coroutines called", Color.magenta);
		StopAllCoroutines();
	}

	/// <summary>
	/// Restarts the demo loop for the current ability. If a demo was flagged as running, every
	/// coroutine on this component is stopped first, including SetupDemosCo and CleanUp if they are
	/// still going. DoDemoCor is started by name.
	/// </summary>
	void DoDemo(){

		UnityEngine.DLog.Log("Do demo");
		if (!demoRunning){
			UnityEngine.DLog.Log("No demo running");
			StartCoroutine("DoDemoCor");
		} else {
			UnityEngine.DLog.Log("Demo was running so setting changedemo to true");
			UnityEngine.DLog.Log("Stop all coroutines called", Color.magenta);
			StopAllCoroutines();
			demoRunning = false;
			StartCoroutine("DoDemoCor");
		}
	}

	/// <summary>
	/// Waits for demoReady, then once per second starts the demo for AppOptions.playerSpecial if
	/// demoRunning is false. Since it sets demoRunning, only one demo starts per run of this loop.
	/// The loop lasts until changeDemo turns true.
	/// </summary>
	IEnumerator DoDemoCor(){
		UnityEngine.DLog.Log("DoDemoCor started");
		

		while (!demoReady){
			yield return null;
		}
		
		UnityEngine.DLog.Log("DoDemoCor started");
		while (!changeDemo){
			if (!demoRunning ){
				demoRunning = true;
				switch(AppOptions.playerSpecial){
				case 1:
					StartCoroutine(BlockDemo());
					break;
				case 2:
					StartCoroutine(BoltDemo());
					break;
				case 3:
					StartCoroutine(ShotDemo());
					break;
				case 4:
					StartCoroutine(BombDemo());
					break;
				case 5:
					StartCoroutine(DashDemo());
					break;
				case 6:
					StartCoroutine(TeleportDemo());
					break;
				}
			}
			yield return new WaitForSeconds(1.0F);
		}
	}
	
	/// <summary>
	/// Returns the demo scene to a neutral state before a demo starts or the menu closes. It resets
	/// the UI trigger, flags and the sword, kills menu-spawned enemies and every DOTween tween, and
	/// brings UIPlayer back to startPos. If the player is more than 0.05 units away it glides there
	/// in 0.5 s, waits 0.5 s more and snaps if still off. Otherwise it takes 0.5 s.
	/// </summary>
	IEnumerator CleanUp(Vector3 startPos){

		uibt.dState = demoState.none;
		playerMoving = false;
		raiseShield = false;
		animRunning = false;
		if (sword.hijackBlockButton){
			sword.hijackBlockButton = false;
			sword.gameObject.GetComponent<SpriteRenderer>().enabled = true;
		}
		sword.rotating = true;
		KillDemoEnemies();
		// DOTween.KillAll stops every running DOTween tween, not only this menu's.
		DOTween.KillAll();
		UIPlayer.GetComponent<SpriteRenderer>().DOColor(Color.white, 0.1f);
		sword.gameObject.GetComponent<Renderer>().material.color = Color.white;
		if (Vector3.Distance(startPos, UIPlayer.position) > 0.05f){
			UIPlayer.transform.DOMove(startPos, 0.5f);
			yield return new WaitForSeconds(0.5f);	
		}
		yield return new WaitForSeconds(0.5f);
		if (Vector3.Distance(startPos, UIPlayer.position) > 0.05f){
			UIPlayer.position = startPos;
		}
	}
	
	/// <summary>
	/// Applies Damage(5) to each tagged enemy that has a HealthScript and is not marked
	/// IsMenuMonster.
	/// </summary>
	void KillDemoEnemies(){
		
		GameObject [] Monsters = GameObject.FindGameObjectsWithTag("Enemy");
		foreach(GameObject Monster in Monsters){
			if (Monster.GetComponent<HealthScript>() != null && Monster.GetComponent<IsMenuMonster>() == null){
				Monster.GetComponent<HealthScript>().Damage(5);
			}
		}
	}

	/// <summary>
	/// Block demo. After CleanUp at demoStart it spawns one enemy at the first horizontal target.
	/// Each time raiseShield is set, it shows the shield for 0.5 s: the sword is hidden and
	/// hijackBlockButton is set, then both are restored. The loop runs until the coroutine is
	/// stopped.
	/// </summary>
	IEnumerator BlockDemo(){
		// If demoReady is still false, this waits one 0.25 s step and then opens the gate itself.
		// The other demos use the same step.
		while (!demoReady){
			yield return new WaitForSeconds(0.25f);
			demoReady = true;
		}
		yield return StartCoroutine(CleanUp(demoStart.position));
		uibt.dState = demoState.block;
		sword.gameObject.GetComponent<SpriteRenderer>().material.color = Color.white;

		bool darknutSpawned = false;
		// Placeholder value; spawned is replaced by the pooled enemy on the first pass.
		Transform spawned = transform;
		
		while (true){
			if (!darknutSpawned){
				spawned = PoolBoss.SpawnInPool(uiDarkNut, horizTargets[0].position, Quaternion.identity);
				BikeAI a = spawned.gameObject.GetComponent<BikeAI>();
				spawned.localScale = new Vector3(0.65f, 0.65f,1f);
				darknutSpawned = true;
				if (!spawnedList.Contains(spawned)){
					spawnedList.Add(spawned);
				}
			}

			while (!raiseShield){
				yield return null;
			}

			raiseShield = false;
			uiCharBlockSprite.color = Color.white;
			sword.hijackBlockButton = true;
			MasterAudio.PlaySoundAndForget(pc.soundBlockActivate);
			sword.gameObject.GetComponent<SpriteRenderer>().enabled = false;
			yield return new WaitForSeconds(0.5f);
			sword.hijackBlockButton = false;
			sword.gameObject.GetComponent<SpriteRenderer>().enabled = true;

			yield return null;
		}
	}
	
	/// <summary>
	/// Bolt demo. It repeatedly spawns a slime at a random spawn point aimed at a random target,
	/// waits for its jump plus 1.5 s, and fires a bolt from UIPlayer toward it with a spawn effect.
	/// </summary>
	IEnumerator BoltDemo(){
		UnityEngine.DLog.Log("Bolt demo!");
		while (!demoReady){
			UnityEngine.DLog.Log("Waiting for demo ready");
			yield return new WaitForSeconds(0.25f);
			demoReady = true;
		}

		yield return StartCoroutine(CleanUp(demoStart.position));

		yield return new WaitForSeconds(0.5f);	
		while(true){
			Transform spawned = PoolBoss.SpawnInPool(uiSlime, uiSpawns[UnityEngine.Random.Range(0,uiSpawns.Length)].position, Quaternion.identity);
			if (!spawnedList.Contains(spawned)){
				spawnedList.Add(spawned);
			}
			CinemaSlime cslime = spawned.gameObject.GetComponent<CinemaSlime>();
			cslime.abilitySlime = true;
			cslime.initialJumpPos = uiSpawnTargets[UnityEngine.Random.Range(0,uiSpawnTargets.Length)].position;
			// Waits for the slime's own waitTime plus 1.5 s so the bolt fires after the slime has
			// landed.
			yield return new WaitForSeconds(cslime.waitTime + 1.5f);
			MasterAudio.PlaySoundAndForget (pc.soundBoltFire);
			Vector3 dir = (spawned.position - UIPlayer.position).normalized;
			// Aim angle in degrees from the direction to the slime, plus the player's angleFix.
			// Example: a slime straight above gives atan2 = 90°, and the bolt is rotated 90° +
			// angleFix.
			float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg + pc.angleFix;
			Transform bolt = PoolBoss.SpawnInPool(boltPrefab, UIPlayer.transform.position, Quaternion.Euler(0f, 0f, angle));
			bolt.localScale = new Vector3(0.65f, 0.6f, 1f);
			PoolBoss.SpawnInPool(boltFXforUI, bolt.transform.position, bolt.transform.localRotation);
			// Sets the bolt onto layer 12.
			bolt.gameObject.layer = 12;
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 1f));
			spawnedList.Remove(spawned);
		}
	}
	
	/// <summary>
	/// OnComplete for BombDemo's move tweens; clearing playerMoving lets the demo drop its next
	/// bomb.
	/// </summary>
	void MovementBool(){
		UnityEngine.DLog.Log("MovementBool()", Color.magenta);
		playerMoving = false;
	}
	
	/// <summary>
	/// Bomb demo. After CleanUp the player moves between abilityTarget3 and abilityTarget2. Before
	/// each bomb a slime is sent to jump at the spot the player is heading to, raised by 0.25. When
	/// the move completes and 0.5 s pass, a bomb drops at the player plus bombNudgeAmount and the
	/// player moves on.
	/// </summary>
	IEnumerator BombDemo(){
		
		while (!demoReady){
			yield return new WaitForSeconds(0.25f);
			demoReady = true;
		}
		Transform spawned = transform;
		CinemaSlime cslime1 = null;
		CinemaSlime cslime2 = null;
		Vector3 offset = new Vector3(0f, 0.25f, 0f);
		
		yield return StartCoroutine(CleanUp(demoStart.position));

		yield return new WaitForSeconds(0.5f);
		playerMoving = true;
		// The ids 54–56 tag the three move tweens.
		UIPlayer.DOMove(abilityTarget3.position, 0.5f).OnComplete(MovementBool).SetId(54);
		
		while (true){
			spawned = PoolBoss.SpawnInPool(uiSlime, uiSpawns[UnityEngine.Random.Range(0,uiSpawns.Length)].position, Quaternion.identity);
			if (!spawnedList.Contains(spawned)){
				spawnedList.Add(spawned);
			}
			if (spawned != null){
				cslime1 = spawned.gameObject.GetComponent<CinemaSlime>();
				cslime1.abilitySlime = true;
				cslime1.initialJumpPos = (Vector3)abilityTarget3.position + offset;
			}
			// Waits for the move tween to complete (MovementBool clears the flag) before the bomb
			// timing starts.
			while (playerMoving){
				yield return null;
			}
			
			yield return new WaitForSeconds(0.5f);
			MasterAudio.PlaySoundAndForget (pc.soundBombDrop);
			spawned = PoolBoss.SpawnInPool(bombPrefab, UIPlayer.transform.position + bombNudgeAmount, Quaternion.identity);
			spawned.localScale = new Vector3(0.65f, 0.65f,1f);
			playerMoving = true;
			UIPlayer.DOMove(abilityTarget2.position, 0.8f).OnComplete(MovementBool).SetId(55);
			if (cslime1 != null && spawnedList.Contains(cslime1.transform)){
				spawnedList.Remove(cslime1.transform);
			}
			
			spawned = PoolBoss.SpawnInPool(uiSlime, uiSpawns[UnityEngine.Random.Range(0,uiSpawns.Length)].position, Quaternion.identity);
			if (!spawnedList.Contains(spawned)){
				spawnedList.Add(spawned);
			}
			cslime2 = spawned.gameObject.GetComponent<CinemaSlime>();
			cslime2.abilitySlime = true;
			cslime2.initialJumpPos = (Vector3)abilityTarget2.position + offset;
			
			while (playerMoving){
				yield return null;
			}
			yield return new WaitForSeconds(0.5f);
			MasterAudio.PlaySoundAndForget (pc.soundBombDrop);
			spawned = PoolBoss.SpawnInPool(bombPrefab, UIPlayer.transform.position + bombNudgeAmount, Quaternion.identity);
			spawned.localScale = new Vector3(0.65f, 0.65f,1f);
			playerMoving = true;
			UIPlayer.DOMove(abilityTarget3.position, 0.8f).OnComplete(MovementBool).SetId(56);
			if (spawnedList.Contains(cslime2.transform)){
				spawnedList.Remove(cslime2.transform);
			}
		}
	}
	
	/// <summary>
	/// Shot demo. Each pass spawns a slime aimed at a random target, waits for its jump plus 1.25
	/// s, updates shotTarget to where the slime actually is, and spawns a shot at UIPlayer. It then
	/// waits one frame.
	/// </summary>
	IEnumerator ShotDemo(){
		
		while (!demoReady){
			yield return new WaitForSeconds(0.25f);
			demoReady = true;
		}
		
		yield return StartCoroutine(CleanUp(demoStart.position));
		uibt.dState = demoState.shot;

		Transform spawned = transform;
		CinemaSlime cslime = null;
		while (true){
			spawned = PoolBoss.SpawnInPool(uiSlime, uiSpawns[UnityEngine.Random.Range(0,uiSpawns.Length)].position, Quaternion.identity);
			if (!spawnedList.Contains(spawned)){
				spawnedList.Add(spawned);
			}
			cslime = spawned.gameObject.GetComponent<CinemaSlime>();
			cslime.abilitySlime = true;
			// shotTarget is written before the jump so it holds a sensible point during the wait,
			// then overwritten with the real position before the shot spawns.
			shotTarget = uiSpawnTargets[UnityEngine.Random.Range(0,uiSpawnTargets.Length)].position;
			cslime.initialJumpPos = shotTarget;
			yield return new WaitForSeconds(cslime.waitTime + 1.25f);
			shotTarget = cslime.transform.position;
			MasterAudio.PlaySoundAndForget (pc.soundShotFire);
			PoolBoss.SpawnInPool(shotPrefab, UIPlayer.transform.position, Quaternion.identity);
			if (spawnedList.Contains(spawned)){
				spawnedList.Remove(spawned);
			}
			yield return null;
		}
	}
	
	/// <summary>
	/// Dash demo. After CleanUp at abilityTarget2, the player dashes between abilityTarget2 and
	/// abilityTarget3, with an enemy waiting at the far end each time. For each dash the rotating
	/// sword is frozen, placed at the weapon radius toward the target, and a 0.5 s eased move and a
	/// trail effect parented to the player follow.
	/// </summary>
	IEnumerator DashDemo(){
		
		while (!demoReady){
			yield return new WaitForSeconds(0.25f);
			demoReady = true;
		}
		
		yield return StartCoroutine(CleanUp(abilityTarget2.position));
		uibt.dState = demoState.dash;
		SpriteRenderer sr = UIPlayer.GetComponent<SpriteRenderer>();
		GameObject UIweapon = sword.gameObject;
		WeaponStats ws = UIweapon.GetComponent<WeaponStats>();
		Vector3 dir = new Vector3(0f,0f,0f);
		float angle = 0f;
		Vector3 newPos = new Vector3(0f,0f,0f);

		Transform spawned = PoolBoss.SpawnInPool(uiDumbNut, abilityTarget3.position, Quaternion.identity);
		spawned.GetComponent<BikeAI>().anim.SetInteger("Direction",2);
		if (!spawnedList.Contains(spawned)){
			spawnedList.Add(spawned);
		}
		
		while (true){
			yield return new WaitForSeconds(1.0f);
			sword.rotating = false;
			sr.sprite = right;
			dir = (abilityTarget3.position - UIPlayer.position).normalized;
			// Subtracting 90° gives a rotation whose local up points at the target. Example:
			// target straight to the right gives dir (1,0), atan2 0°, angle −90°, sin −1 and cos
			// 0, so newPos is the player plus (radius, 0), with the sword in front.
			angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90;
			newPos = new Vector3(UIPlayer.position.x - ws.radius * Mathf.Sin(angle * Mathf.Deg2Rad),
			                     UIPlayer.position.y + ws.radius * Mathf.Cos(angle * Mathf.Deg2Rad),
			                     UIPlayer.position.z);
			UIweapon.transform.position = newPos;
			UIweapon.transform.localEulerAngles = new Vector3(0f, 0f, angle);
			MasterAudio.PlaySoundAndForget (pc.soundDash);
			iTween.MoveTo(UIPlayer.gameObject, iTween.Hash("position", abilityTarget3.position, "time", 0.5f, "easetype", iTween.EaseType.easeInOutSine));
			Transform dfx = PoolBoss.SpawnInPool(dashFXforUI, UIPlayer.transform.position, Quaternion.Euler(0f, 0f, angle));
			dfx.parent = UIPlayer.transform;
			yield return new WaitForSeconds(0.5f);
			sword.rotating = true;
			spawnedList.Remove(spawned);

			spawned = PoolBoss.SpawnInPool(uiDumbNut, abilityTarget2.position, Quaternion.identity);
			spawned.GetComponent<BikeAI>().anim.SetInteger("Direction",4);
			if (!spawnedList.Contains(spawned)){
				spawnedList.Add(spawned);
			}

			yield return new WaitForSeconds(1.5f);
			sword.rotating = false;
			sr.sprite = left;
			dir = (abilityTarget2.position - UIPlayer.position).normalized;
			angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90;
			newPos = new Vector3(UIPlayer.position.x - ws.radius * Mathf.Sin(angle * Mathf.Deg2Rad),
			                     UIPlayer.position.y + ws.radius * Mathf.Cos(angle * Mathf.Deg2Rad),
			                     UIPlayer.position.z);
			UIweapon.transform.position = newPos;
			UIweapon.transform.localEulerAngles = new Vector3(0f, 0f, angle);
			MasterAudio.PlaySoundAndForget (pc.soundDash);
			iTween.MoveTo(UIPlayer.gameObject, iTween.Hash("position", abilityTarget2.position, "time", 0.5f, "easetype", iTween.EaseType.easeInOutSine));
			// Clears the particles of the previous trail's children before a new trail is spawned.
			foreach (Transform t in dfx){
				t.gameObject.GetComponent<ParticleSystem>().Clear();
			}
			dfx = PoolBoss.SpawnInPool(dashFXforUI, UIPlayer.transform.position, Quaternion.Euler(0f, 0f, angle));
			dfx.parent = UIPlayer.transform;
			yield return new WaitForSeconds(0.5f);
			sword.rotating = true;
			spawnedList.Remove(spawned);

			spawned = PoolBoss.SpawnInPool(uiDumbNut, abilityTarget3.position, Quaternion.identity);
			spawned.GetComponent<BikeAI>().anim.SetInteger("Direction",2);
			if (!spawnedList.Contains(spawned)){
				spawnedList.Add(spawned);
			}

			yield return new WaitForSeconds(0.5f);
			foreach (Transform t in dfx){
				t.gameObject.GetComponent<ParticleSystem>().Clear();
			}
			yield return null;
		}
	}
	
	/// <summary>
	/// Teleport demo. After CleanUp at abilityTarget2 the player fades to black and then to clear,
	/// kills the enemy at the far point, appears there, fades back to white, and a new enemy spawns
	/// at the point just left. i alternates 0/1 to pick the direction. Example: on the first pass i
	/// becomes 1, so the player goes to abilityTarget3, the new enemy appears at abilityTarget2 and
	/// gets Direction 4.
	/// </summary>
	IEnumerator TeleportDemo(){
		while (!demoReady){
			yield return new WaitForSeconds(0.25f);
			demoReady = true;
		}
		
		yield return StartCoroutine(CleanUp(abilityTarget2.position));
		int i = 0;
		SpriteRenderer uiPlayerSR = UIPlayer.gameObject.GetComponent<SpriteRenderer>();
		Vector2 portTarget = Vector2.zero;
		Vector3 enemyTarget = Vector3.zero;
		Transform spawned = PoolBoss.SpawnInPool(uiDumbNut, abilityTarget3.position, Quaternion.identity);
		spawned.GetComponent<BikeAI>().anim.SetInteger("Direction", 2);
		HealthScript hs= spawned.gameObject.GetComponent<HealthScript>();
		if (!spawnedList.Contains(spawned)){
			spawnedList.Add(spawned);
		}
		
		yield return new WaitForSeconds(1f);
		while (true){
			if (i == 0){
				i++;
				portTarget = abilityTarget3.position;
				enemyTarget = (Vector3)abilityTarget2.position;
			} else {
				i--;
				portTarget = abilityTarget2.position;
				enemyTarget = (Vector3)abilityTarget3.position;
			}
			MasterAudio.PlaySoundAndForget (pc.soundTeleportOut);
			PoolBoss.SpawnInPool(teleportFX, UIPlayer.transform.position, Quaternion.identity);
			PoolBoss.SpawnInPool(teleportFX2, UIPlayer.transform.position + teleNudgeAmount, Quaternion.identity);
			uiPlayerSR.DOColor(Color.black, 0.5f);
			yield return new WaitForSeconds(0.5f);
			uiPlayerSR.DOColor(Color.clear, 0.5f);
			// The enemy at the destination is damaged while the player is hidden, just before the
			// player arrives there.
			hs.Damage(5);
			if (spawnedList.Contains(spawned)){
				spawnedList.Remove(spawned);
			}

			UIPlayer.transform.position = portTarget;
			MasterAudio.PlaySoundAndForget (pc.soundTeleportIn);
			PoolBoss.SpawnInPool(teleportFX, UIPlayer.transform.position, Quaternion.identity);
			PoolBoss.SpawnInPool(teleportFX2, UIPlayer.transform.position + teleNudgeAmount, Quaternion.identity);
			uiPlayerSR.DOColor(Color.white, 0.5f);
			yield return new WaitForSeconds(0.5f);
			
			spawned = PoolBoss.SpawnInPool(uiDumbNut, enemyTarget, Quaternion.identity);
			if (i == 0){
				spawned.GetComponent<BikeAI>().anim.SetInteger("Direction",2);
			} else {
				spawned.GetComponent<BikeAI>().anim.SetInteger("Direction",4);
			}
			if (!spawnedList.Contains(spawned)){
				spawnedList.Add(spawned);
			}
			hs = spawned.gameObject.GetComponent<HealthScript>();
			
			yield return new WaitForSeconds(1.5f);
			yield return null;
		}
	}

	/// <summary>
	/// Handler for the teleport disabled overlay: locks the back and forward buttons and opens the
	/// unlock panel with id 1. The other Disabled* handlers do the same with ids 2 shot, 3 dash, 4
	/// block, 5 bomb.
	/// </summary>
	public void DisabledTeleport(){
		backButton.IsInteractive = false;
		fwdButton.IsInteractive = false;
		backButton.Invalidate();
		fwdButton.Invalidate();

		selectedAbility = AbilitySelection.Teleport;
		UnlockMenuIn(1);
	}

	public void DisabledShot(){
		backButton.IsInteractive = false;
		fwdButton.IsInteractive = false;
		backButton.Invalidate();
		fwdButton.Invalidate();

		selectedAbility = AbilitySelection.Shot;
		UnlockMenuIn(2);
	}
	
	public void DisabledDash(){
		backButton.IsInteractive = false;
		fwdButton.IsInteractive = false;
		backButton.Invalidate();
		fwdButton.Invalidate();

		UnityEngine.DLog.Log("Disabled dash hit");
		selectedAbility = AbilitySelection.Dash;
		UnlockMenuIn(3);
	}
	
	public void DisabledBlock(){
		backButton.IsInteractive = false;
		fwdButton.IsInteractive = false;
		backButton.Invalidate();
		fwdButton.Invalidate();

		selectedAbility = AbilitySelection.Block;
		UnlockMenuIn(4);
	}
	
	public void DisabledBomb(){
		backButton.IsInteractive = false;
		fwdButton.IsInteractive = false;
		backButton.Invalidate();
		fwdButton.Invalidate();

		UnityEngine.DLog.Log("Disabled bomb hit");
		selectedAbility = AbilitySelection.Bomb;
		UnlockMenuIn(5);
	}

	/// <summary>
	/// Opens the unlock panel for ability id i (1 teleport, 2 shot, 3 dash, 4 block, 5 bomb). It
	/// brings in the HUD corner, hides the UI character, stops every coroutine and demo, and fills
	/// localized labels. It shows the skip price from skipPrices at the ability's quest level, then
	/// tweens the panel in. Teleport alone uses the side buy button with a premium option and its
	/// own exit button; the others use the centered buy button.
	/// </summary>
	void UnlockMenuIn(int i){

		// Input is ignored while the panel tweens in when AppOptions.controls is 1; UnlockInDone
		// turns it back on.
		if (AppOptions.controls == 1){
			InControlInputAdapter.ignoreInput = true;
		}

		if (!topRightIn){
			hud.gameObject.SetActive(true);
			topRightIn = true;
			hud.TopRightIn();
		}

		if (UICharIntro.activeSelf){
			UICharIntro.SetActive(false);
		}

		KillDemoEnemies();
		demoRunning = false;

		textStrings.TryGetValue(3611, out retrievedText);
		unlockMan.unlockLabel1.Text = retrievedText;
		textStrings.TryGetValue(3620, out retrievedText);
		unlockMan.unlockLabel2.Text = retrievedText;
		
		textStrings.TryGetValue(1960, out retrievedText);
		unlockMan.returnLabel.Text = retrievedText;
		// The panel sits one above the HUD root and the full cover one below it, so the cover
		// blocks the menu behind while the HUD stays usable.
		unlockSprite.ZOrder = hudRoot.ZOrder + 1;
		unlockMenuZorder = unlockSprite.ZOrder;
		store.abilityUnlocks = true;
		unlockUp = true;
		unlockMan.abilityRewardSection.IsVisible = false;
		unlockMan.abilityBuySection.IsVisible = true;
		unlockMan.abilityBuySection.Opacity = 1f;
		fullCover.gameObject.SetActive(true);
		fullCover.IsVisible = true;
		fullCover.IsInteractive = true;
		fullCover.ZOrder = hudRoot.ZOrder - 1;
		fullCoverScript.inTween.Play();
		UnityEngine.DLog.Log("Stop all coroutines called", Color.magenta);
		// Also stops any running demo loop; bDemoStarted is cleared so the next selection rebuilds
		// the demo scene.
		StopAllCoroutines();

		bDemoStarted = false;

		UIPlayer.position = initialPlacement.position;
		DisableRendering();

		MasterAudio.PlaySoundAndForget(sounds.soundButtonClickMajor);

		launchCoinStore = true;
		// Teleport gets a different menu state and label text and swaps which exit button is live.
		if (i == 1){
			MenuState.UpdateMenuState(ActiveMenu.TeleUnlock, null);
			textStrings.TryGetValue(2390, out retrievedText);
			unlockExitBtn.IsVisible = false;
			unlockExitBtn.IsInteractive = false;
			unlockTeleExitBtn.IsVisible = true;
			unlockTeleExitBtn.IsInteractive = true;
		} else {
			MenuState.UpdateMenuState(ActiveMenu.AbilityUnlock, null);
			textStrings.TryGetValue(1026, out retrievedText);
			unlockExitBtn.IsVisible = true;
			unlockExitBtn.IsInteractive = true;
			unlockTeleExitBtn.IsVisible = false;
			unlockTeleExitBtn.IsInteractive = false;
		}
		unlockLabel.Text = retrievedText;

		textStrings.TryGetValue(6410, out retrievedText);
		unlockQuestionLabel.Text = retrievedText;
		unlockLabel2.Text = retrievedText;

		int index = 0;
		switch(i){
		case 1: 
			MenuState.UpdateMenuState(ActiveMenu.AbilityUnlock, teleportDisabled);
			index = Array.IndexOf(unlockMan.rewardStorageKeys, "TeleUnlock");
			UnityEngine.DLog.Log("Index: " + index);
			UnityEngine.DLog.Log("unlockman quest level: " + unlockMan.questArray[index].questLevel);
			UnityEngine.DLog.Log("Unlock man quest price: " + unlockMan.skipPrices[unlockMan.questArray[index].questLevel]);
			// Price lookup: quest index for the reward key, then that quest's questLevel, then
			// skipPrices at that level. A missing key gives index -1 and throws.
			buyButtonPrice.Text = unlockMan.skipPrices[unlockMan.questArray[index].questLevel].ToString();
			abilityUnlockSprite.SpriteName = "gui_skills_40x44_0000";
			textStrings.TryGetValue(1490, out retrievedText);
			abilityNameLabel.Text = retrievedText;
			premiumBtnSprite.IsVisible = true;
			buyButton.IsVisible = true;
			buyButtonCenter.IsVisible = false;
			break;
		case 2: 
			MenuState.UpdateMenuState(ActiveMenu.AbilityUnlock, shotDisabled);
			index = Array.IndexOf(unlockMan.rewardStorageKeys, "ShotUnlock");
			buyButtonCenterPrice.Text = unlockMan.skipPrices[unlockMan.questArray[index].questLevel].ToString();
			abilityUnlockSprite.SpriteName = "gui_skills_40x44_0002";
			textStrings.TryGetValue(1430, out retrievedText);
			abilityNameLabel.Text = retrievedText;
			premiumBtnSprite.IsVisible = false;
			buyButton.IsVisible = false;
			buyButtonCenter.IsVisible = true;
			break;
		case 3: 
			MenuState.UpdateMenuState(ActiveMenu.AbilityUnlock, dashDisabled);
			index = Array.IndexOf(unlockMan.rewardStorageKeys, "DashUnlock");
			buyButtonCenterPrice.Text = unlockMan.skipPrices[unlockMan.questArray[index].questLevel].ToString();
			abilityUnlockSprite.SpriteName = "gui_skills_40x44_0003";
			textStrings.TryGetValue(1470, out retrievedText);
			abilityNameLabel.Text = retrievedText;
			premiumBtnSprite.IsVisible = false;
			buyButton.IsVisible = false;
			buyButtonCenter.IsVisible = true;
			break;
		case 4: 
			MenuState.UpdateMenuState(ActiveMenu.AbilityUnlock, blockDisabled);
			index = Array.IndexOf(unlockMan.rewardStorageKeys, "BlockUnlock");
			buyButtonCenterPrice.Text = unlockMan.skipPrices[unlockMan.questArray[index].questLevel].ToString();
			abilityUnlockSprite.SpriteName = "gui_skills_40x44_0004";
			textStrings.TryGetValue(1390, out retrievedText);
			abilityNameLabel.Text = retrievedText;
			premiumBtnSprite.IsVisible = false;
			buyButton.IsVisible = false;
			buyButtonCenter.IsVisible = true;
			break;
		case 5: 
			MenuState.UpdateMenuState(ActiveMenu.AbilityUnlock, bombDisabled);
			index = Array.IndexOf(unlockMan.rewardStorageKeys, "BombUnlock");
			buyButtonCenterPrice.Text = unlockMan.skipPrices[unlockMan.questArray[index].questLevel].ToString();
			abilityUnlockSprite.SpriteName = "gui_skills_40x44_0005";
			textStrings.TryGetValue(1410, out retrievedText);
			abilityNameLabel.Text = retrievedText;
			premiumBtnSprite.IsVisible = false;
			buyButton.IsVisible = false;
			buyButtonCenter.IsVisible = true;
			break;
		}

		unlockSprite.gameObject.SetActive(true);
		unlockSprite.IsVisible = true;
		unlockIn.Play();
	}

	/// <summary>
	/// Called when the unlock panel has finished coming in. When AppOptions.controls is 1 it
	/// readies the panel's buttons and turns input back on. It repeats the HUD and demo shutdown
	/// from UnlockMenuIn.
	/// </summary>
	public void UnlockInDone(){

		if (AppOptions.controls == 1){
			mmScript.events.ReadyButtons(ActiveMenu.AbilityUnlock);
			InControlInputAdapter.ignoreInput = false;
		}

		if (!topRightIn){
			hud.gameObject.SetActive(true);
			topRightIn = true;
			hud.TopRightIn();
		}

		if (UICharIntro.activeSelf){
			UICharIntro.SetActive(false);
		}

		KillDemoEnemies();
		demoRunning = false;
	}

	/// <summary>
	/// Opens the gold store flagged as coming from the teleport unlock and the main menu.
	/// </summary>
	public void PremiumTeleportButton(){
		gs.calledFromTeleportUnlock = true;
		gs.calledFromMain = true;
		gs.StoreEnable();
	}

	/// <summary>
	/// Closes the unlock panel and returns the menu state to Ability. The back sound plays only
	/// when the store was not opened from the teleport unlock.
	/// </summary>
	public void DismissUnlock(){

		store.abilityUnlocks = false;
		MenuState.UpdateMenuState(ActiveMenu.Ability, null);
		UnityEngine.DLog.Log("Unlock menu zorder: " + unlockSprite.ZOrder);
		if (!gs.calledFromTeleportUnlock){
			MasterAudio.PlaySoundAndForget(sounds.soundMenuBack);
		}
		StartCoroutine(Dismiss());
	}

	/// <summary>
	/// Takes the HUD corner back out, marks purchaseOut, rechecks unlocks through RegisterQuests
	/// and tweens the cover and panel out. After charWaitTime it restores navigation, parks the
	/// panel at ZOrder 26 and deactivates it. Unless the store came from the teleport unlock,
	/// SetupDemos then rebuilds the demo, and SetupDemosCo sees purchaseOut and restarts the
	/// current ability.
	/// </summary>
	IEnumerator Dismiss(){

		if (topRightIn){
			hud.gameObject.SetActive(true);
			topRightIn = false;
			StartCoroutine(hud.TopRightVis());
		}

		gs.calledFromMain = false;
		purchaseOut = true;
		RegisterQuests(false);

		store.abilityUnlocks = false;
		UnityEngine.DLog.Log("Unlock menu zorder: " + unlockSprite.ZOrder);

		UnityEngine.DLog.Log("Ability unlock menu state before cover out: " + MenuState.mState);
		fullCover.IsInteractive = false;
		fullCoverScript.outTween.Play();
		unlockOut.Play();
		unlockSprite.IsInteractive = false;
		
		yield return new WaitForSeconds(charWaitTime);
		backButton.IsInteractive = true;
		fwdButton.IsInteractive = true;
		backButton.Invalidate();
		fwdButton.Invalidate();


		UnityEngine.DLog.Log("Unlock menu zorder: " + unlockSprite.ZOrder);
		unlockSprite.ZOrder = 26;
		unlockSprite.IsVisible = false;
		unlockSprite.gameObject.SetActive(false);
		if (!gs.calledFromTeleportUnlock){
			SetupDemos();
		}
		
	}

	public void CoverTweenOutDone(){
	}

	/// <summary>
	/// Grants premium through the unlock manager. If the main menu is on the ability screen,
	/// teleport's button replaces its overlay and an open unlock panel is dismissed.
	/// </summary>
	public void BoughtPremium(){
		UnityEngine.DLog.Log("Reward premium function called", Color.yellow);
		unlockMan.RewardPremium();
		if (mmScript.mmState == mainMenuState.ability){
			teleportDisabled.IsVisible = false;
			teleportButton.IsVisible = true;
			if (unlockSprite.IsVisible){
				DismissUnlock();
			}
		}
	}

	/// <summary>
	/// Places UIPlayer at the demo start and turns its renderers back on.
	/// </summary>
	public void MoveUICharacter(){
		UnityEngine.DLog.Log("MoveUICharacter and is unlockUp? " + unlockUp, Color.cyan);
		UIPlayer.position = demoStart.position;
        EnableRendering();
	}

	/// <summary>
	/// Hides every cached renderer under UIPlayer and the intro shadow. A pending shield hijack is
	/// cleared first so the sword's own renderer is turned back on.
	/// </summary>
	public void DisableRendering(){
		if (sword.hijackBlockButton){
			sword.hijackBlockButton = false;
			sword.gameObject.GetComponent<SpriteRenderer>().enabled = true;
		}
		UnityEngine.DLog.Log("DisableRendering", Color.cyan);
		foreach (SpriteRenderer s in srs){
			s.enabled = false;
		}
		introShadow.GetComponent<SpriteRenderer>().enabled = false;
	}
	
	/// <summary>
	/// Turns the player's renderers back on at full white, except the one on the object named
	/// BlockSprite, which is left as it is.
	/// </summary>
	void EnableRendering(){
		foreach (SpriteRenderer s in srs){
			if (s.gameObject.name != "BlockSprite"){
				s.enabled = true;
				s.color = new Color(1f, 1f, 1f, 1f);
			}
		}
		introShadow.GetComponent<SpriteRenderer>().enabled = true;
		
	}

	/// <summary>
	/// Hides the static icons, scroll bar, both knight sprites and the dark background.
	/// </summary>
	public void ClearMenuRendering(){
		blockSprite.IsVisible = false;
		boltSprite.IsVisible = false;
		bombSprite.IsVisible = false;
		shotSprite.IsVisible = false;
		dashSprite.IsVisible = false;
		teleportSprite.IsVisible = false;

		scrollBar.IsVisible = false;
		femaleKnight.IsVisible = false;
		maleKnight.IsVisible = false;
		darkBackground.IsVisible = false;
	}

	/// <summary>
	/// For each ability that is unlocked, or for all of them when cheat is true, the disabled
	/// overlay is hidden and the live button shown. When returning from a purchase of that ability
	/// (boughtAbilityID in playerSpecial numbering), it is also selected. boughtAbilityID is then
	/// reset to 0, so each purchase selects once.
	/// </summary>
	public void RegisterQuests(bool cheat = false){
		if (unlockMan.localUnlocks[unlockMan.GetQuestIndex("BlockUnlock")] || cheat){
			blockDisabled.IsVisible = false;
			blockDisabled.IsInteractive = false;
			// A visible static icon means this ability is the current selection, so its button
			// stays hidden.
			if (!blockSprite.IsVisible){
				blockButton.IsVisible = true;
				blockButton.IsInteractive = true;
			}
			if (purchaseOut && boughtAbilityID == 1){
				LockDownSelection(blockButton, blockSprite);
			}
		}
		
		if (unlockMan.localUnlocks[unlockMan.GetQuestIndex("BombUnlock")] || cheat){
			bombDisabled.IsVisible = false;
			bombDisabled.IsInteractive = false;
			if (!bombSprite.IsVisible){
				bombButton.IsVisible = true;
				bombButton.IsInteractive = true;
			}
			if (purchaseOut && boughtAbilityID == 4){
				LockDownSelection(bombButton, bombSprite);
			}
		}
		
		if (unlockMan.localUnlocks[unlockMan.GetQuestIndex("ShotUnlock")] || cheat){
			shotDisabled.IsVisible = false;
			shotDisabled.IsInteractive = false;
			if (!shotSprite.IsVisible){
				shotButton.IsVisible = true;
				shotButton.IsInteractive = true;
			}
			if (purchaseOut && boughtAbilityID == 3){
				LockDownSelection(shotButton, shotSprite);
			}
		}
		
		if (unlockMan.localUnlocks[unlockMan.GetQuestIndex("DashUnlock")] || cheat){
			dashDisabled.IsVisible = false;
			dashDisabled.IsInteractive = false;
			if (!dashSprite.IsVisible){
				dashButton.IsVisible = true;
				dashButton.IsInteractive = true;
			}
			if (purchaseOut && boughtAbilityID == 5){
				LockDownSelection(dashButton, dashSprite);
			}
		}
		
		if (unlockMan.localUnlocks[unlockMan.GetQuestIndex("TeleUnlock")] || cheat){
			teleportDisabled.IsVisible = false;
			teleportDisabled.IsInteractive = false;
			if (!teleportSprite.IsVisible){
				teleportButton.IsVisible = true;
				teleportButton.IsInteractive = true;
			}
			if (purchaseOut && boughtAbilityID == 6){
				LockDownSelection(teleportButton, teleportSprite);
			}
		}

		boughtAbilityID = 0;
	}

	/// <summary>
	/// Enables or disables every ability button and disabled overlay together. Bolt has no overlay,
	/// so it only has its button.
	/// </summary>
	public void AnimationInteractiveSwitch(bool result){
		UnityEngine.DLog.Log("Are buttons interactive?: " + result);
		teleportDisabled.IsInteractive = result;
		teleportButton.IsInteractive = result;
		shotButton.IsInteractive = result;
		shotDisabled.IsInteractive = result;
		dashButton.IsInteractive = result;
		dashDisabled.IsInteractive = result;
		bombButton.IsInteractive = result;
		bombDisabled.IsInteractive = result;
		boltButton.IsInteractive = result;
		blockDisabled.IsInteractive = result;
		blockButton.IsInteractive = result;
	}

	/// <summary>
	/// Tap counter for skipping the quest panel. The first tap while skippable only counts; the
	/// second sets skipQuests and resets the count. Example: count 0 → tap → 1 → tap → skip, back
	/// to 0. Taps while not skippable do nothing.
	/// </summary>
	public void DetectTouch(){
		UnityEngine.DLog.Log("Detected score touch && touchcount: " + touchCount);
		if (skippable && touchCount > 0){
			UnityEngine.DLog.Log("Stopping sequence");
			skipQuests = true;
			skippable = false;
			touchCount = 0;
		}

		if (skippable){
			touchCount++;
		}
	}

	/// <summary>
	/// Starts typing name into skillNameLabel from an empty string; Update adds one character every
	/// waitTime seconds.
	/// </summary>
	void Typewriter(String name){
		abilityName = name;
		skillNameLabel.Text = string.Empty;
		x = 0;
		curTime = 0;
		typeName = true;
	}

	/// <summary>
	/// ButtonsInteractive and ButtonsNonInteractive switch the skill input blocker that covers the
	/// ability buttons.
	/// </summary>
	public void ButtonsInteractive(){
		UnityEngine.DLog.Log("Buttons are interactive!", Color.cyan);
		skillInputBlocker.enabled = false;
	}

	public void ButtonsNonInteractive(){
		skillInputBlocker.enabled = true;
		UnityEngine.DLog.Log("Buttons are NOT interactive!", Color.cyan);
	}
}
