/*
 * Tracks the player's hit points as HUD hearts, with two HP per heart, applies enemy contact
 * damage behind a short cooldown, and runs the death sequence. Update watches the HealthScript's
 * dead flag and starts the Death coroutine, which takes one of three paths. It resurrects for free
 * when item 6 is held or demo mode is on. Otherwise it offers a store purchase and waits until
 * another script clears the static waitingForIAP flag, then reads IAPres. Without a purchase it
 * plays the final death, sends analytics, may show an interstitial, and presents quest results.
 * Game events hook in through OnEnable, and ResetGame rebuilds state before calling Start with the
 * restarted and resetGame flags set, so that Start skips its lookups and heart building.
 */
using UnityEngine;
using System.Collections;
using System;
using DarkTonic.MasterAudio;
using UnityEngine.Analytics;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;

public class PlayerHealth : MonoBehaviour {
	/// <summary>
	/// HUD heart slots. Slot i shows HP 2i+1 and 2i+2, and enabledHearts always takes its entries
	/// from the same indices here, so this length caps how many hearts can be enabled.
	/// </summary>
	public dfSprite[] hearts = new dfSprite[8];
	/// <summary>
	/// Contact-damage cooldown in seconds, loaded into baseTime after each hit or blocked contact.
	/// </summary>
	public float delay = 0.1f;
	public ScreenCapture screenCap;
    public CaptureMethod capMethod;
	/// <summary>
	/// Multiplies the weapon's right vector to give the iTween.MoveTo target when the weapon is
	/// thrown on final death; throwTime is that move's duration.
	/// </summary>
	public int throwForce = 5000;
	public float throwTime = 0.5f;
	/// <summary>
	/// Scaled seconds between the death explosion and the time-scale slowdown; resSoundWaitTime is
	/// the real-time gap between the resurrection chime and start sounds.
	/// </summary>
	public float resWaitTime = 0.5f;
	public float resSoundWaitTime = 0.5f;
    /// <summary>
    /// Copied into the static deathIAPcost in Start, so the inspector value wins over the static
    /// initializer.
    /// </summary>
    public int deathCostExternal = 3000;
    public ActiveUIControl auic;
    /// <summary>
    /// Set true when Update starts Death; cleared by Start, ResetGame and the free resurrection
    /// path.
    /// </summary>
    public static bool playerIsDead;
	private PlayerControl pc;
    private UIIndicatorCop uiCop;
	public HealthScript hscript;
	public UnlockManager unlockMan;
	/// <summary>
	/// The first hp/2 entries of hearts; HealthAdd grows it by one.
	/// </summary>
	public dfSprite[] enabledHearts;
    public dfPanel healthPanel;
	/// <summary>
	/// Snapshot of hscript.hp when hearts are built; HealthAdd changes hscript.maxHP, not this
	/// field.
	/// </summary>
	public int maxHP;
	private InventoryManager im;
	// for delaying hit so you don't get hit twice.
	private float baseTime;
	/// <summary>
	/// Material color read once in Start; FlashRed and FlashYellow blend back to it.
	/// </summary>
	private Color startColor;
	/// <summary>
	/// Set on damage and cleared by FlashRed about half a second later; while true, Update pulses
	/// the sprite red.
	/// </summary>
	public bool hit;
	/// <summary>
	/// Local latch so that Death starts only once per death; hscript.dead is the source that
	/// triggers it.
	/// </summary>
	private bool dead;
	public Animator anim;
    /// <summary>
    /// Keeps Update from starting a second FlashYellow while one is running.
    /// </summary>
    private bool invulnerableFlash;
	/// <summary>
	/// Static so other scripts can request a redraw; Update consumes it and redraws the hearts as a
	/// loss.
	/// </summary>
	public static bool healthChange;
	public AudioClip hitSound;
	public Transform resurrectFX;
	public dfSprite uiItem1, uiItem2;
	public Transform shadow;
	public SpriteRenderer shadowSR;
	private GameEvents events;
	private ScoreCalculator score;
	public GameObject deathsplosion, resDeathSplosion;
	public GameObject deathsplodeHalf;
	public Transform deathFX;
	public SpriteRenderer sr;
	public FadeObjectInOut fade;
	public HUDIntro hud;
	/// <summary>
	/// Chosen in Update when item 6 is held or demo mode is on; selects the free-resurrection
	/// branch of Death.
	/// </summary>
	public bool resurrected;
	public Transform bombTrigger;
	private GameplayManager gm;
	public GameObject baseWeapon;
	public string killName;
	public HealthMod healthMod;
	public GameStats gs;
	private bool bWonGame;
	public Transform gainFX;
	public float heartSizeX;
	public float heartSizeY;
	public bool projectileHit;
	/// <summary>
	/// Dialog key used in Death to fill killName when projectileHit is set.
	/// </summary>
	public int killNameKey;
    public Transform startPoint;
    private SpawnCop sc;
    /// <summary>
    /// Set by ResetGame so that Awake and Start skip re-caching components.
    /// </summary>
    private bool restarted;
    /// <summary>
    /// Death spins while this is true after calling store.DeathIAP; IAPres, read afterward, picks
    /// resurrection or final death.
    /// </summary>
    public static bool waitingForIAP;
    public static bool IAPres;
	/// <summary>
	/// QuestResultsPresentation waits for another script to set this, then clears it for the next
	/// run.
	/// </summary>
	public bool questResultsOver;
	/// <summary>
	/// Drag captured in Start; Death raises drag to 10 and ResetDrag or resurrection restores this
	/// value.
	/// </summary>
	private float originalDrag;
    private StoreScript store;
    private GameObject scriptsHolder;
    /// <summary>
    /// Makes the next Start skip building hearts, since ResetGame has already rebuilt them.
    /// </summary>
    private bool resetGame;
    private Dictionary<int, string> textStrings;
    private string retrievedText;
    [SoundGroup]
    public string playerDamageSound;
    [SoundGroup]
    public string playerDeathSound;
    [SoundGroup]
    public string playerDeathVoice;
    [SoundGroup]
    public string playerHitVoice;
    [SoundGroup]
    public string playerFemaleDeathVoice;
    [SoundGroup]
    public string playerFemaleHitVoice;
    private PlaylistController plc;
    private Color shadowColor;
    /// <summary>
    /// Bus volumes saved before muting, in the order ENMNorm, Boss, ENMDeath, SFX; both
    /// resurrection paths restore them by index.
    /// </summary>
    public float[] busVolumes;
    public static int deathIAPcost = 3000;
    public Moments.Recorder gifRecorder;
    public SocialSharing sharing;
    /// <summary>
    /// Death screenshot; Start destroys any previous texture so a new run does not keep the old one
    /// alive.
    /// </summary>
    public Texture2D snapshot;
    [SoundGroup]
    public string soundResurrectionStart, soundResurrectionStop, soundResurrectionChime, soundResurrectionFX;

    void Awake()
    {
        // restarted is false on the first Awake, so these tag lookups run once; later resets reuse
        // the cached references.
        if (!restarted)
        {
            plc = GameObject.FindGameObjectWithTag("PLC").GetComponent<PlaylistController>();
            pc = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControl>();
            uiCop = GameObject.FindGameObjectWithTag("Scripts2").GetComponent<UIIndicatorCop>();
            gs = GameObject.FindGameObjectWithTag("Scripts").GetComponent<GameStats>();
            store = GameObject.FindGameObjectWithTag("StoreUI").GetComponent<StoreScript>();
            im = GameObject.FindGameObjectWithTag("Inventory").GetComponent<InventoryManager>();
            scriptsHolder = GameObject.FindGameObjectWithTag("Scripts2");
        }
    }

    // Use this for initialization
    void Start () {
		playerIsDead = false;
		originalDrag = GetComponent<Rigidbody2D>().drag;
		questResultsOver = false;
        deathIAPcost = deathCostExternal;

        waitingForIAP = false;
        IAPres = false;
        if (snapshot != null)
        {
            Destroy(snapshot);
        }
        if (!restarted)            
        {
            gm = scriptsHolder.GetComponent<GameplayManager>();
            score = scriptsHolder.GetComponent<ScoreCalculator>();
            events = scriptsHolder.GetComponent<GameEvents>();
            sc = scriptsHolder.GetComponent<SpawnCop>();
            startColor = GetComponent<Renderer>().material.color;
            shadowColor = shadow.GetComponent<SpriteRenderer>().color;
        }
        
        
        if (!resetGame)
        {
            maxHP = hscript.hp;

            // Integer division gives one heart per two HP; for example, hp 6 enables hearts 0 to
            // 2, and hp 7 also gives three hearts.
            int evenesdropper = hscript.hp / 2;
            enabledHearts = new dfSprite[evenesdropper];
            for (int i = 0; i < evenesdropper; i++)
            {
                hearts[i].IsVisible = true;
                enabledHearts[i] = hearts[i];
            }
            // Positive redraw, so hit is not set at startup.
            HealthChange(true);
        }
        else
        {
            // The flag only suppresses this one Start call.
            resetGame = false;
        }
        anim.enabled = false;

        restarted = false;
    }
	

    /// <summary>
    /// Subscribed here and removed in OnDisable as a pair, so a disabled player gets no heart, win
    /// or reset events.
    /// </summary>
    void OnEnable()
    {
        GameEvents.pickupHeart += HandleHeartPickup;
        GameEvents.gameWon += GameWon;
        GameEvents.gameReset += ResetGame;
    }

    void OnDisable()
    {
        GameEvents.pickupHeart -= HandleHeartPickup;
        GameEvents.gameWon -= GameWon;
        GameEvents.gameReset -= ResetGame;
    }

    /// <summary>
    /// Sets resetGame and restarted before calling Start, so Start clears the static flags without
    /// rebuilding hearts or repeating lookups. StopAllCoroutines cancels a Death in progress,
    /// including its purchase wait loop.
    /// </summary>
    void ResetGame()
    {
        resetGame = true;
        playerIsDead = false;
        questResultsOver = false;

        IAPres = false;
        waitingForIAP = false;

        restarted = true;
        StopAllCoroutines();
        dead = false;
        hit = false;
        // ignoretimescale lets the fade run even while a death sequence has left Time.timeScale at
        // or near zero.
        iTween.FadeTo(gameObject, iTween.Hash("alpha", 1f, "time", 0.25f, "includechildren", false, "ignoretimescale", true));
        shadow.GetComponent<SpriteRenderer>().material.color = shadowColor;
        shadow.GetComponent<SpriteRenderer>().color = shadowColor;
        // Restores HP to the base maximum, undoing hearts added by HealthAdd during the run.
        hscript.maxHP = hscript.baseMaxHP;
        hscript.hp = hscript.baseMaxHP;

        // All slots are shown first; ResetHealthChange then marks the slots past the enabled count
        // as covered.
        for (int i = 0; i < hearts.Length; i++)
        {
            if (hearts[i] != null)
                hearts[i].IsVisible = true;
        }

        maxHP = hscript.hp;

        int evenesdropper = hscript.hp / 2;
        enabledHearts = new dfSprite[evenesdropper];
        for (int i = 0; i < evenesdropper; i++)
        {
            hearts[i].IsVisible = true;
            enabledHearts[i] = hearts[i];
        }
        // Sets sprite names for every slot before Start and HealthChange run.
        ResetHealthChange();
        Start();
        pc.EnableControls();
        GetComponent<Rigidbody2D>().drag = originalDrag;
        HealthChange(true);
        gameObject.GetComponent<CircleCollider2D>().enabled = true;
        sr.color = Color.white;
        deathsplosion.SetActive(false);
        // Clears the per-environment heart flags that HealthAdd sets.
        sc.forestHeart = false;
        sc.townHeart = false;
        sc.dungHeart = false;
        sc.throneHeart = false;
    }

    /// <summary>
    /// Sends the same analytics payload as the final-death branch of Death, under the same event
    /// names, when the game is won.
    /// </summary>
    void GameWon()
    {
        bWonGame = true;
        // The weapon is looked up by tag; the payload uses its GameObject name.
        GameObject weaponOut = GameObject.FindGameObjectWithTag("Weapon");
        bool premiumActive = false;
        if (DKUnityIAP.hasPremium)
            premiumActive = true;
        Analytics.CustomEvent("PlayerDeath", new Dictionary<string, object>
        {
        	{ "Session Gold", PlayerStats.sessionGold },
        	{ "Spent Gold", PlayerStats.spentSessionGold },
        	{ "Level died on", EnemySpawner.currentLevelNumber },
        	{ "Killed by", killName },
        	{ "Own Premium", premiumActive},
        	{ "Weapon", weaponOut.name },
        	{ "Times Played", AppOptions.timesPlayed },
        	{ "Time", gs.timer },
			{ "EndlessMode", AppOptions.endless},
			{ "Hearts", enabledHearts.Length}
		});
		Firebase.Analytics.Parameter[] deathParams =
		{
			new Firebase.Analytics.Parameter ("session_gold", PlayerStats.sessionGold ),
			new Firebase.Analytics.Parameter ("spent_gold", PlayerStats.spentSessionGold ),
			new Firebase.Analytics.Parameter (Firebase.Analytics.FirebaseAnalytics.ParameterLevel, EnemySpawner.currentLevelNumber ),
			new Firebase.Analytics.Parameter ("killed_by", killName ),
			new Firebase.Analytics.Parameter ("own_premium", premiumActive.ToString () ),
			new Firebase.Analytics.Parameter ("weapon", weaponOut.name ),
			new Firebase.Analytics.Parameter ("times_played", AppOptions.timesPlayed ),
			new Firebase.Analytics.Parameter ("time_in_game", gs.timer ),
			new Firebase.Analytics.Parameter ("is_endless", AppOptions.endless.ToString() ),
			new Firebase.Analytics.Parameter ("hearts", enabledHearts.Length )
		};

		Firebase.Analytics.FirebaseAnalytics.LogEvent ("DeathEvent", deathParams);
    }

	// Update is called once per frame
	void Update () {
		// Debug kill option: GetKeyDown deals 1 damage once per key press, but two or more touches
		// deal 1 damage every frame they stay down.
		if (AppOptions.doubleTouchKill)
		{
			if (Input.GetKeyDown("v") || Input.touchCount > 1)
			{
				hscript.Damage (1);
			}
		}
		// Consumes the static flag once; passing false also sets hit, which starts the red flash.
		if (healthChange) {
			healthChange = false;
			HealthChange (false);
		}
		baseTime -= Time.deltaTime;
		
		// Both flags are checked so that Death starts once; dead stays true until a resurrection
		// or reset clears it.
		if (hscript.dead && dead == false) {
            playerIsDead = true;
			// Item id 6 in either held slot, or demo mode, sets resurrected so Death takes the
			// free branch; dead is set again below for both cases.
			if (InventoryManager.heldItems[0] == 6 || InventoryManager.heldItems[1] == 6 || AppOptions.demoMode)
			{
				DLog.Log ("Resurrection");
				dead = true;
				resurrected = true;
			}
            dead = true;
            // Cancels running flashes and ResetDrag before the death sequence starts.
            StopAllCoroutines();
            StartCoroutine(Death());
		} else if (hit && dead == false) {
			projectileHit = false;
			// PingPong over 0.25 divided by 0.25 gives a 0 to 1 to 0 cycle every 0.5 s; for
			// example, t 0.35 gives 0.15/0.25 = 0.6 red.
			float lerp = Mathf.PingPong (Time.time, 0.25f) / 0.25f;
			GetComponent<Renderer> ().material.color = Color.Lerp (startColor, Color.red, lerp);
			// A new FlashRed starts every frame while hit stays true; the first one to finish
			// clears hit.
			StartCoroutine (FlashRed ());
        }
        
        // Starts one FlashYellow per invulnerability period; FlashYellow resets the flag when the
        // period ends.
        if (PowerUpManager.isInvulnerable && invulnerableFlash == false)
        {
            invulnerableFlash = true;
            StartCoroutine(FlashYellow());
        }
	}

	IEnumerator ResetDrag()
	{
		// Scaled seconds, so while Death holds timeScale near zero this waits until time runs
		// again.
		yield return new WaitForSeconds (3);

		gameObject.GetComponent<Rigidbody2D> ().drag = originalDrag;
		yield break;
	}

	/// <summary>
	/// Shared setup, then one of three endings: the free resurrection (else branch), a paid
	/// resurrection, or the final death (both inside the if branch). Waits use real time where
	/// timeScale is tweened toward zero, because scaled waits would stall there.
	/// </summary>
	IEnumerator Death()
	{
        shadowSR.color = Color.clear;
        
        events.CallDeathEvent ();

		DLog.Log ("Death!");

        uiCop.DisablePointers ();

        events.PauseTimer();

        Heyzap.HZInterstitialAd.Fetch();

        // The rewarded ad is preloaded only before the first death-purchase offer and not for a
        // free resurrection.
        if (store.deathIAPCount == 0 && !resurrected)
        {
            Heyzap.HZIncentivizedAd.Fetch();
        }

        snapshot = screenCap.GetScreenshot(capMethod);
        // For projectile kills the name comes from the dialog dictionary; TryGetValue leaves
        // retrievedText null when the key is missing, so killName becomes null.
        if (projectileHit) { 
			GameObject textHolder = GameObject.FindGameObjectWithTag ("Dict");
			textStrings = textHolder.GetComponent<DialogContainer> ().dialog;
			textStrings.TryGetValue (killNameKey, out retrievedText);

			killName = retrievedText;
		}

        // High drag stops the body from sliding during the sequence.
        gameObject.GetComponent<Rigidbody2D>().drag = 10f;
        StartCoroutine(ResetDrag());
        sr.material.color = Color.white;

        
        // Eases timeScale down to 0.25 over 0.5 s through UpdateTimeScale; the name InitialBT lets
        // the purchase branch stop it before DOTween takes over.
        iTween.ValueTo(gameObject, iTween.Hash("from", Time.timeScale, "to", 0.25f, "time", 0.5f, "onupdate", "UpdateTimeScale", "easetype", iTween.EaseType.easeInQuart, "name", "InitialBT"));
        MasterAudio.PlaySoundAndForget(playerDeathSound);
        if (AppOptions.bGlobalIsMale)
            MasterAudio.PlaySoundAndForget(playerDeathVoice);
        else
            MasterAudio.PlaySoundAndForget(playerFemaleDeathVoice);

        // Volumes are saved before the 0.1 s fade to zero; only the resurrection branches restore
        // them.
        busVolumes = new float[4];
        busVolumes[0] = MasterAudio.GrabBusByName("ENMNorm").volume;
        busVolumes[1] = MasterAudio.GrabBusByName("Boss").volume;
        busVolumes[2] = MasterAudio.GrabBusByName("ENMDeath").volume;
        busVolumes[3] = MasterAudio.GrabBusByName("SFX").volume;

        MasterAudio.FadeBusToVolume("ENMNorm", 0f, 0.1f);
        MasterAudio.FadeBusToVolume("Boss", 0f, 0.1f);
        MasterAudio.FadeBusToVolume("ENMDeath", 0f, 0.1f);
        MasterAudio.FadeBusToVolume("SFX", 0f, 0.1f);

        // Found once here and reused after every yield, including to re-enable its collider.
        GameObject weaponOut = GameObject.FindGameObjectWithTag ("Weapon");
		yield return new WaitForSeconds (0.25f);

		DLog.Log ("Checking for death skip!");
		if (!resurrected && !AppOptions.demoMode) {
			DLog.Log ("We're not skipping the iap!");
			pc.EnableControls ();
			resurrected = false;
			resDeathSplosion.SetActive (true);
			// The animator and the Top sorting layer are forced before Explode fires, so the
			// explosion plays and draws above the scene.
			if (resDeathSplosion.GetComponent<Animator> ().enabled == false) {
				resDeathSplosion.GetComponent<Animator> ().enabled = true;
			}
			if (resDeathSplosion.GetComponent<SpriteRenderer> ().sortingLayerName != "Top") {
				resDeathSplosion.GetComponent<SpriteRenderer> ().sortingLayerName = "Top";
			}
			resDeathSplosion.GetComponent<Animator> ().SetTrigger ("Explode");
			// Hides the weapon and disables whichever collider it has: the box collider if
			// present, otherwise the circle collider.
			weaponOut.GetComponent<SpriteRenderer> ().enabled = false;
			BoxCollider2D wepCollBox2d = weaponOut.GetComponent<BoxCollider2D> ();
			if (wepCollBox2d == null) {
				weaponOut.GetComponent<CircleCollider2D> ().enabled = false;
			} else {
				wepCollBox2d.enabled = false;
			}
			PoolBoss.SpawnInPool (deathFX, transform.position, Quaternion.identity);
			gameObject.GetComponent<CircleCollider2D> ().enabled = false;
			DLog.Log ("yielding for wait time");
			yield return new WaitForSeconds (resWaitTime);
			DLog.Log ("Waiting for .25f");
			yield return new WaitForSeconds (0.25f);
			DLog.Log ("Changing timescale");
            iTween.StopByName("InitialBT");
            // Id "Time" lets later DOTween.Complete("Time") calls snap this tween to its end
            // before a new tween replaces it.
            DOTween.To(() => Time.timeScale, x => Time.timeScale = x, 0f, 2f).SetId("Time");
            // Real-time wait, because timeScale is heading to zero and WaitForSeconds would stop
            // advancing.
            float endingTime = Time.realtimeSinceStartup + 0.25f;
			DLog.Log ("Starting non yield waits");
			while (Time.realtimeSinceStartup < endingTime) {
				yield return null;
			}
            DLog.Log("Saving gif");
            gifRecorder.Pause();
            gifRecorder.Save();


            endingTime = Time.realtimeSinceStartup + 1.0f;
			while (Time.realtimeSinceStartup < endingTime) {
				yield return null;
			}
            // Both flags are set before store.DeathIAP runs; the loop below only ends when another
            // script clears waitingForIAP.
            PlayerHealth.waitingForIAP = true;
            store.onDeathIAP = true;
			DLog.Log ("Timescale: " + Time.timeScale);
            
			DLog.LogWarning ("Entering IAP wait with IAP bool: " + waitingForIAP);
                pc.controlsEnabled = false;
                store.DeathIAP();
                while (waitingForIAP)
                {
                    yield return null;
                }
                DLog.LogWarning("Out of IAP wait");

                iTween.StopByName("MidBT");
                if (IAPres == true)
                {
                    // Completing snaps timeScale to the old target, 0, so the new tween climbs
                    // from 0 to 1 over 2.5 s.
                    DOTween.Complete("Time", false);
                    DLog.LogWarning("Bought an IAP resurrect");
                    StartCoroutine(ResSounds());
                    IAPres = false;
                    DOTween.To(() => Time.timeScale, x => Time.timeScale = x, 1f, 2.5f).SetId("Time");
                    resDeathSplosion.GetComponent<Animator>().enabled = true;

                    DLog.Log("Waiting for .25 again");
                    // Scaled wait while timeScale is still rising from 0, so it takes longer than
                    // 0.25 real seconds.
                    yield return new WaitForSeconds(0.25f);
                    // Clamps the player inside the teleport area before the resurrection effect
                    // spawns at that position.
                    CheckPosition();
                    PoolBoss.SpawnInPool(resurrectFX, transform.position, Quaternion.identity);
                    DLog.Log("Done waiting");
                    endingTime = Time.realtimeSinceStartup + 3.0f;
                    while (Time.realtimeSinceStartup < endingTime)
                    {
                        yield return null;
                    }
                    DLog.Log("Done waiting for second realtime");
                    // Spawns the bomb trigger at the player and grants god mode until the second
                    // half-second wait ends.
                    PoolBoss.SpawnInPool(bombTrigger, transform.position, Quaternion.identity);
                    AppOptions.isGodMode = true;
                    yield return new WaitForSeconds(0.5f);
                    // Both dead flags are cleared in the same frame; if only the local one were
                    // cleared, Update would start Death again on the next frame.
                    dead = false;
                    hscript.HeallAll();
                    hscript.dead = false;
                    weaponOut.GetComponent<SpriteRenderer>().enabled = true;
                    if (wepCollBox2d == null)
                    {
                        weaponOut.GetComponent<CircleCollider2D>().enabled = true;
                    }
                    else
                    {
                        wepCollBox2d.enabled = true;
                    }

                    StartCoroutine(KillParticles());
                    resDeathSplosion.SetActive(false);
                    pc.EnableControls();
                    shadowSR.color = shadowColor;

                    events.ResurrectSoft();
                    GetComponent<Rigidbody2D>().drag = originalDrag;
                    events.PauseTimer();
                    gameObject.GetComponent<PlayerControl>().enabled = true;
                    gameObject.GetComponent<CircleCollider2D>().enabled = true;

                    // Restores the volumes saved before the fade, by the same indices.
                    MasterAudio.SetBusVolumeByName("ENMNorm", busVolumes[0]);
                    MasterAudio.SetBusVolumeByName("Boss", busVolumes[1]);
                    MasterAudio.SetBusVolumeByName("ENMDeath", busVolumes[2]);
                    MasterAudio.SetBusVolumeByName("SFX", busVolumes[3]);

                    yield return new WaitForSeconds(0.5f);
                    AppOptions.isGodMode = false;
                    MasterAudio.PlaySoundAndForget(soundResurrectionStop);
                    uiCop.EnablePointers();
                    score.HandleResurrection();
                    DLog.Log("Ressurection done");
                }
                else
                {
                    // Picks the endless or normal spawner to unpause, matching the current mode.
                    if (AppOptions.endless)
                        GameObject.FindGameObjectWithTag("Spawner").GetComponent<EndlessSpawner>().StopPause();
                    else
                        GameObject.FindGameObjectWithTag("Spawner").GetComponent<EnemySpawner>().StopPause();
                    // Snaps the time tween to its end before timeScale is set directly below.
                    DOTween.Complete("Time", false);
                    DLog.LogWarning("Didn't buy a resurrect so dying!");

                    PoolBoss.SpawnInPool(deathFX, transform.position, Quaternion.identity);
					MasterAudio.PlaySoundAndForget (playerDeathSound);

                    if (AppOptions.bGlobalIsMale)
                        MasterAudio.PlaySoundAndForget(playerDeathVoice);
                    else
                        MasterAudio.PlaySoundAndForget(playerFemaleDeathVoice);

                    resDeathSplosion.SetActive(false);
                    deathsplosion.SetActive(true);

                    pc.DisableControls(false);

                    bool premiumActive = false;
                    // Zero health on the health mod for the final death.
                    healthMod.currentHealth = 0;
                    if (DKUnityIAP.hasPremium)
                        premiumActive = true;
                    DLog.LogWarning("Sending analytics event: " + PlayerStats.sessionGold + " " + EnemySpawner.currentLevelNumber + " " + killName + " " + premiumActive + " " + weaponOut.name + " " + AppOptions.timesPlayed + " " + gs.timer);
                    Analytics.CustomEvent("PlayerDeath", new Dictionary<string, object>
                    {
                        { "Session Gold", PlayerStats.sessionGold },
                        { "Spent Gold", PlayerStats.spentSessionGold },
                        { "Level died on", EnemySpawner.currentLevelNumber },
                        { "Killed by", killName },
                        { "Own Premium", premiumActive},
                        { "Weapon", weaponOut.name },
                        { "Times Played", AppOptions.timesPlayed },
                        { "Time", gs.timer },
                        { "EndlessMode", AppOptions.endless},
                        { "Hearts", enabledHearts.Length}
                    });
                    Firebase.Analytics.Parameter[] deathParams =
                    {
                        new Firebase.Analytics.Parameter ("session_gold", PlayerStats.sessionGold ),
                        new Firebase.Analytics.Parameter ("spent_gold", PlayerStats.spentSessionGold ),
                        new Firebase.Analytics.Parameter (Firebase.Analytics.FirebaseAnalytics.ParameterLevel, EnemySpawner.currentLevelNumber ),
                        new Firebase.Analytics.Parameter ("killed_by", killName ),
                        new Firebase.Analytics.Parameter ("own_premium", premiumActive.ToString () ),
                        new Firebase.Analytics.Parameter ("weapon", weaponOut.name ),
                        new Firebase.Analytics.Parameter ("times_played", AppOptions.timesPlayed ),
                        new Firebase.Analytics.Parameter ("time_in_game", gs.timer ),
                        new Firebase.Analytics.Parameter ("is_endless", AppOptions.endless.ToString() ),
                        new Firebase.Analytics.Parameter ("hearts", enabledHearts.Length )
                    };
                    Firebase.Analytics.FirebaseAnalytics.LogEvent ("DeathEvent", deathParams);

                    // Raised after analytics, before the fade and weapon throw.
                    events.PlayerDied();
                    if (deathsplosion.GetComponent<SpriteRenderer>().sortingLayerName != "Top")
                    {
                        deathsplosion.GetComponent<SpriteRenderer>().sortingLayerName = "Top";
                        DLog.LogWarning("Null layer on splosion");
                    }

                    // Player and shadow fade over 1 s while the explosion scales up from zero over
                    // 0.25 s.
                    gameObject.GetComponent<SpriteRenderer>().DOFade(0f, 1f);
                    shadow.GetComponent<SpriteRenderer>().DOFade(0f, 1f);
                    iTween.ScaleFrom(deathsplosion, iTween.Hash("scale", Vector2.zero, "time", 0.25f, "easetype", iTween.EaseType.easeInSine));
                    gameObject.GetComponent<CircleCollider2D>().enabled = false;
                    // The weapon is detached, its idle spin is stopped, and it is thrown along its
                    // right vector; RotateWeapon then spins it until coroutines are stopped.
                    weaponOut.transform.parent = null;
                    weaponOut.GetComponent<RotateSword>().rotating = false;
                    iTween.MoveTo(weaponOut, weaponOut.transform.right * throwForce, throwTime);
                    StartCoroutine(RotateWeapon(weaponOut));
                    hud.HUDOutro();


                    // At scale 0.1 the next 0.15 s wait lasts about 1.5 real seconds; the tween
                    // then returns time to normal over 0.25 s.
                    Time.timeScale = 0.1f;
                    yield return new WaitForSeconds(0.15f);
                    DOTween.To(() => Time.timeScale, x => Time.timeScale = x, 1f, 0.25f).SetId("Time");
                    MasterAudio.FadeAllPlaylistsToVolume(0f, 0.25f);
                    yield return new WaitForSeconds(0.25f);
                    // Shown only without premium, when an interstitial is loaded, after at least
                    // 15 s of game time, and with bot stats off; ShowAd waits until the ad clears
                    // AdManager.adPause.
                    if (!DKUnityIAP.hasPremium && Heyzap.HZInterstitialAd.IsAvailable() && gs.timer >= 15f && !AppOptions.enableBotStat)
                    {
                        Analytics.CustomEvent("InterstitialAdStarting", new Dictionary<string, object> { });
                        Firebase.Analytics.FirebaseAnalytics.LogEvent("InterstitialAdStarting");
                        DLog.Log("Showing ad", Color.red);
                        yield return StartCoroutine(ShowAd());
                    }
                    // Music volume is restored from the saved preference before the score playlist
                    // starts.
                    plc.PlaylistVolume = SPrefs.GetFloat("MusicVol");
                    MasterAudio.StartPlaylist("Score Playlist");
                    
                    // Runs in parallel; deathFX instances are despawned from the pool 2 s later.
                    StartCoroutine(QuestResultsPresentation());
                    yield return new WaitForSeconds(2.0f);
                    PoolBoss.DespawnAllOfPrefab(deathFX);
                }
				
		} else {
            DLog.Log("Starting resurrect");
            // Free resurrection: controls stay off until the player is restored.
            pc.DisableControls(false);
            events.PlayerResurrected();
            resDeathSplosion.SetActive (true);
			if (resDeathSplosion.GetComponent<SpriteRenderer> ().sortingLayerName != "Top") {
				resDeathSplosion.GetComponent<SpriteRenderer> ().sortingLayerName = "Top";
			}
			resDeathSplosion.GetComponent<Animator> ().SetTrigger ("Explode");
			weaponOut.GetComponent<SpriteRenderer> ().enabled = false;
			BoxCollider2D wepCollBox2d = weaponOut.GetComponent<BoxCollider2D> ();
			if (wepCollBox2d == null) {
				weaponOut.GetComponent<CircleCollider2D> ().enabled = false;
			} else {
				wepCollBox2d.enabled = false;
			}
			PoolBoss.SpawnInPool (deathFX, transform.position, Quaternion.identity);
			gameObject.GetComponent<CircleCollider2D> ().enabled = false;
			DLog.Log ("yielding for wait time");
			yield return new WaitForSeconds (resWaitTime);
			DLog.Log ("Waiting for .25f");
			yield return new WaitForSeconds (0.25f);
			DLog.Log ("Changing timescale");

            DOTween.To(() => Time.timeScale, x => Time.timeScale = x, 0f, 2f).SetId("Time");
           
            DLog.Log ("Starting non yield waits");
			// Real-time wait because the DOTween above drives timeScale toward zero.
			float endingTime = Time.realtimeSinceStartup + 2.0f;
			while (Time.realtimeSinceStartup < endingTime) {
				yield return null;
			}
			DLog.Log ("done waiting for first realtime");

			DLog.Log ("Spawn res FX");
			// The inventory's Resurrect is called except in demo mode, where no item was needed.
			if (!AppOptions.demoMode)
				im.Resurrect ();
			PoolBoss.SpawnInPool (resurrectFX, transform.position, Quaternion.identity);
			MasterAudio.PlaySoundAndForget ("Item - HealthGain");
			MasterAudio.PlaySoundAndForget ("Item - ResFX");
			DLog.Log ("Done waiting");
			endingTime = Time.realtimeSinceStartup + 1.50f;
			while (Time.realtimeSinceStartup < endingTime) {
				yield return null;
			}
            DLog.Log("Done waiting for second realtime");
            PoolBoss.SpawnInPool (bombTrigger, transform.position, Quaternion.identity);
			AppOptions.isGodMode = true;
			// Snaps the slowdown to its end, then brings timeScale back to 1 over 0.5 s.
			DOTween.Complete ("Time", false);
            DOTween.To(() => Time.timeScale, x => Time.timeScale = x, 1f, 0.5f).SetId("Time");
			dead = false;
			hscript.HeallAll ();
			hscript.dead = false;
			weaponOut.GetComponent<SpriteRenderer> ().enabled = true;
			if (wepCollBox2d == null) 
			{
				weaponOut.GetComponent<CircleCollider2D> ().enabled = true;
			} 
			else 
			{
				wepCollBox2d.enabled = true;
			}
            shadowSR.color = shadowColor;
			
			StartCoroutine (KillParticles ());
			// Unlike the paid branch, this one clears playerIsDead and sets controlsEnabled
			// directly.
			playerIsDead = false;
			pc.EnableControls ();
            pc.controlsEnabled = true;
			events.ResurrectSoft ();
			GetComponent<Rigidbody2D> ().drag = originalDrag;
			events.PauseTimer ();
			gameObject.GetComponent<PlayerControl> ().enabled = true;
			gameObject.GetComponent<CircleCollider2D> ().enabled = true;
            MasterAudio.SetBusVolumeByName("ENMNorm", busVolumes[0]);
            MasterAudio.SetBusVolumeByName("Boss", busVolumes[1]);
            MasterAudio.SetBusVolumeByName("ENMDeath", busVolumes[2]);
            MasterAudio.SetBusVolumeByName("SFX", busVolumes[3]);
            yield return new WaitForSeconds(0.5f);
            AppOptions.isGodMode = false;
            MasterAudio.PlaySoundAndForget(soundResurrectionStop);
            uiCop.EnablePointers();

            // Cleared so the next death asks again, unless Update finds item 6 held once more.
            resurrected = false;
			DLog.Log ("Ressurection done");
        }
	}

	/// <summary>
	/// Pulls the player 0.5 units inside any edge of the teleport area it lies outside; for
	/// example, with xMin -5, x -6 becomes -4.5.
	/// </summary>
	void CheckPosition()
	{
		WizardTeleportArea wta = GameObject.FindGameObjectWithTag ("GameField").GetComponent<WizardTeleportArea> ();
		if (transform.position.x < wta.teleportArea.xMin)
		{
			transform.position = new Vector3(wta.teleportArea.xMin + 0.5f, transform.position.y, transform.position.z);
		}
		if (transform.position.x > wta.teleportArea.xMax)
		{
			transform.position = new Vector3(wta.teleportArea.xMax - 0.5f, transform.position.y, transform.position.z);
		}
		if (transform.position.y < wta.teleportArea.yMin)
		{
			transform.position = new Vector3(transform.position.x, wta.teleportArea.yMin + 0.5f, transform.position.z);
		}
		if (transform.position.y > wta.teleportArea.yMax)
		{
			transform.position = new Vector3(transform.position.x, wta.teleportArea.yMax - 0.5f, transform.position.z);
		}
	}

    /// <summary>
    /// Moves the player and the tagged weapon together to the start point.
    /// </summary>
    public void ResetPosition()
    {
        GameObject weaponOut = GameObject.FindGameObjectWithTag("Weapon");
        transform.position = startPoint.position;
        weaponOut.transform.position = startPoint.position;

    }

	IEnumerator RotateWeapon (GameObject weap)
	{
		while (true)
		{
			// 1440 degrees per scaled second, four turns per second; it loops until coroutines are
			// stopped.
			weap.transform.Rotate (new Vector3 (0, 0, 1440 * Time.deltaTime));
			yield return null;
		}
	}

    /// <summary>
    /// Shows the score UI and results, then waits for questResultsOver before calculating scores.
    /// </summary>
    IEnumerator QuestResultsPresentation()
    {
        
        DLog.Log("Quests available");
        auic.OnScoreEnable();
        unlockMan.BringInResults();
        
        DLog.Log("Waiting for quest results over");
        while (questResultsOver == false)
        {
            yield return null;

        }
        // One extra frame passes before scores are calculated.
        yield return null;
        score.CalcScores();
        // Cleared so the next presentation waits again.
        questResultsOver = false;
    }

	IEnumerator KillParticles ()
	{
		yield return null;
	}

	IEnumerator MoveResFX (Transform fx)
	{
		yield return null;
	}

	/// <summary>
	/// Named as iTween's onupdate callback by string in Death, so renaming it breaks the slowdown
	/// tween.
	/// </summary>
	void UpdateTimeScale (float value)
	{
		Time.timeScale = value;
	}

	IEnumerator FlashRed ()
	{
		// Wait uses scaled deltaTime, so this half second stretches when time slows.
		yield return StartCoroutine (Wait (0.5f));
		hit = false;
		// Blends 35% of the way back to startColor, then snaps to white after another 0.5 s.
		GetComponent<Renderer> ().material.color = Color.Lerp (GetComponent<Renderer> ().material.color, startColor, 0.35f);
		yield return new WaitForSeconds (0.5f);
		GetComponent<Renderer> ().material.color = Color.white;
	}

    IEnumerator FlashYellow()
    {
        // Alternates yellow and startColor every 0.1 s plus a frame until invulnerability ends,
        // then re-arms the flag for Update.
        while (PowerUpManager.isInvulnerable)
        {
            GetComponent<Renderer>().material.color = Color.yellow;
            yield return new WaitForSeconds(0.1f);
            GetComponent<Renderer>().material.color = startColor;
            yield return new WaitForSeconds(0.1f);
            yield return null;
        }
        invulnerableFlash = false;
        yield return null;
    }

	IEnumerator Wait (float duration)
	{
		// Accumulates scaled frame time, so a duration of zero or less returns without yielding.
		for (float timer = 0; timer < duration; timer += Time.deltaTime)
		{
			yield return null;
		}
	}


	void OnCollisionEnter2D (Collision2D coll)
	{
		// Contacts whose otherCollider is tagged Weapon are ignored, so the player's own weapon
		// contacts never cause damage.
		if (coll.contacts [0].otherCollider.tag != null && coll.contacts [0].otherCollider.tag != "Weapon") 
		{
			// Blocking or invulnerability takes no damage but still restarts the cooldown, so the
			// next delay seconds of contact are also safe.
			if (PlayerControl.blockButton == true || PowerUpManager.isInvulnerable == true)
			{
				baseTime = delay;
			} 
			else if (coll.contacts [0].collider.tag != null && baseTime <= 0 && coll.contacts [0].collider.tag == "Enemy"  && MayhemTest.inMayhem == false)
			{
				if (Tutorial.inTutorial)
				{
					Tutorial.playerHit = true;
				}
				// Cooldown is restarted before damage, so one collision burst costs only 1 HP.
				baseTime = delay;
				hscript.Damage (1);
				MasterAudio.PlaySoundAndForget (playerDamageSound);
                if(AppOptions.bGlobalIsMale)
				    MasterAudio.PlaySoundAndForget (playerHitVoice);
                else
                    MasterAudio.PlaySoundAndForget(playerFemaleHitVoice);

                // While alive, health is mirrored to the health mod; on a lethal hit the killer's
                // name is taken from its NameHolder, and any failure is logged to Firebase
                // instead.
                if (hscript.hp > 0)
                {
                    healthMod.currentHealth = hscript.hp;
                }
                else if (coll.contacts[0].collider.transform.GetComponent<NameHolder>() != null)
                {
                    DLog.Log("Killer is: " + coll.contacts[0].collider.transform.GetComponent<NameHolder>().retrievedName);
                    try
                    {
                        killName = coll.contacts[0].collider.transform.GetComponent<NameHolder>().retrievedName;
                    }
                    catch (Exception e)
                    {
                        DLog.Log("Exception caught: " + e);
                        Firebase.Analytics.FirebaseAnalytics.LogEvent("ExceptionCaught", "Value", coll.contacts[0].collider.name);
                    }
                }
				// Update redraws the hearts next frame from the static flag.
				healthChange = true;
				hit = true;
			}
		}
	}

	/// <summary>
	/// Heart i uses threshold 2(i+1): full when hp is at or above it, half when hp is one below,
	/// otherwise hidden. For example, hp 5 with 3 hearts gives full, full, half.
	/// </summary>
	void HealthChange (bool positive)
	{
		// Only a loss marks the player as hit, which starts the red flash.
		if (positive != true) {
			hit = true;
		}

		for (int i = 0; i < enabledHearts.Length; i++) 
		{
			int thresholdHP = (i + 1) * 2;
			if (hscript.hp > thresholdHP - 1) 
			{
				enabledHearts [i].SpriteName = "gui_hud_heart_full";
				enabledHearts [i].IsVisible = true;
			}
			else if (hscript.hp == thresholdHP - 1) 
			{
				DLog.Log ("EnabledH: Changing " + enabledHearts [i].gameObject.name + "to half");
				enabledHearts [i].SpriteName = "gui_hud_heart_half";
				enabledHearts [i].IsVisible = true;
			} 
			else 
			{
				DLog.Log ("EnabledH: Changing " + enabledHearts [i].gameObject.name + "to invisible");
				enabledHearts [i].IsVisible = false;
			}
		}
	}

	/// <summary>
	/// The first enabledHearts.Length slots get the full sprite and later ones the covered sprite;
	/// with 3 enabled of 8, slots 0 to 2 are full and 3 to 7 are covered. Null slots still use up
	/// the count.
	/// </summary>
	void ResetHealthChange ()
	{
		int leHeart = enabledHearts.Length;

		for (int i = 0; i < hearts.Length; i++) 
		{
			DLog.Log ("EnabledH: " + leHeart);
			if (leHeart <= 0 && hearts [i] != null) 
			{
				DLog.Log ("EnabledH changing " + hearts [i].gameObject.name + " to covered");
				hearts [i].SpriteName = "gui_hud_heart_0";
			}
			else if (hearts [i] != null) 
			{
				hearts [i].SpriteName = "gui_hud_heart_full";
			}
			leHeart--;
		}
	}

	/// <summary>
	/// Adds one heart. The current environment number 1 to 4 sets the matching SpawnCop flag, and
	/// any other value sets none.
	/// </summary>
	public void HealthAdd ()
	{
		events.HeartGain ();
		switch (TileFadeOut.currentEnviron)
		{
		case 1:
			sc.forestHeart = true;
			break;
		case 2:
			sc.townHeart = true;
			break;
		case 3:
			sc.dungHeart = true;
			break;
		case 4:
			sc.throneHeart = true;
			break;
		default:
			break;
		}

		int origLength = enabledHearts.Length;

        // The array grows by one and its new last entry is the next slot from hearts, so a player
        // with 3 hearts gains slot 3.
        System.Array.Resize (ref enabledHearts, origLength + 1);

		int newLength = enabledHearts.Length - 1;

		enabledHearts [newLength] = hearts [newLength];

		// Raises the maximum by one heart and heals fully; for example, maxHP 6 becomes 8 and hp
		// becomes 8.
		hscript.maxHP += 2;
		hscript.hp = hscript.maxHP;

		HealthChange (true);

		// Set after HealthChange so the new heart shows full.
		enabledHearts [newLength].SpriteName = "gui_hud_heart_full";

		// The gain effect is offset from the new heart by heartSizeX right and heartSizeY down.
		PoolBoss.SpawnInPool (gainFX, new Vector3 (enabledHearts [newLength].transform.position.x + heartSizeX, enabledHearts [newLength].transform.position.y - heartSizeY, enabledHearts [newLength].transform.position.z), Quaternion.identity);

		DLog.Log ("HP changed to: " + maxHP + " out of max " + maxHP);
	}

	/// <summary>
	/// Adds value and clamps to maxHP; for example, hp 5, max 6 and value 2 gives 6.
	/// </summary>
	void HandleHeartPickup (int value)
	{
		hscript.hp += value;
		if (hscript.hp > hscript.maxHP) 
		{
			hscript.hp = hscript.maxHP;
		}
		HealthChange (true);
	}

    /// <summary>
    /// Heals one heart (2 HP), clamped to maxHP.
    /// </summary>
    public void BoughtHeartHeal()
    {
        hscript.hp += 2;
        if (hscript.hp > hscript.maxHP)
        {
            hscript.hp = hscript.maxHP;
        }
        HealthChange(true);
    }

    /// <summary>
    /// Sets adPause after showing the ad, then waits until another script clears it.
    /// </summary>
    IEnumerator ShowAd()
    {
        Heyzap.HZInterstitialAd.Show();
        AdManager.adPause = true;
        yield return StartCoroutine(Pause());
    }

    IEnumerator Pause()
    {
        while (AdManager.adPause)
        {
            yield return null;
        }
        yield break;
    }

	/// <summary>
	/// Real-time wait, so the start sound follows the chime even while timeScale is near zero.
	/// </summary>
	public IEnumerator ResSounds()
    {
        MasterAudio.PlaySoundAndForget(soundResurrectionChime);
        float endingTime = Time.realtimeSinceStartup + resSoundWaitTime;
        while (Time.realtimeSinceStartup < endingTime)
        {
            yield return null;
        }
        MasterAudio.PlaySoundAndForget(soundResurrectionStart);
    }

	/// <summary>
	/// End-of-run sequence without the death effects, analytics or ad: it stops the game timer,
	/// zeroes health, detaches and spins the weapon without throwing it, then starts the score
	/// music and quest results.
	/// </summary>
	public void EndGameDeathCopy ()
	{
		GameObject weaponOut = GameObject.FindGameObjectWithTag ("Weapon");
		// Local lookup that shadows the gs field for this method.
		GameStats gs = GameObject.FindGameObjectWithTag ("Scripts").GetComponent<GameStats> ();
		gs.timeStarted = false;
		pc.DisableControls (false);
		healthMod.currentHealth = 0;
		gameObject.GetComponent<CircleCollider2D> ().enabled = false;
		weaponOut.transform.parent = null;
		weaponOut.GetComponent<RotateSword> ().rotating = false;
		StartCoroutine (RotateWeapon(weaponOut));
		hud.HUDOutro ();
        plc.PlaylistVolume = SPrefs.GetFloat("MusicVol");
        MasterAudio.StartPlaylist("Score Playlist");
		
		StartCoroutine (QuestResultsPresentation ());
	}
}
