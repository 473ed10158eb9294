/*
 * Runs a pooled shopkeeper who introduces the trap shop. On spawn it gathers scene references and
 * localized lines, walks to its spot, and then IntroStoreTour drives a scripted scene of camera
 * pans, speech bubble dialog and trap activation before the shopkeeper despawns itself. Typewriter
 * and EndDialog set the shared okToProceed flag when a line finishes; the tour waits on that flag
 * and clears it before the next line. SpawnSpeech must therefore run before any PlayDialog call.
 * If the scene was seen before, the talk is skipped and only the traps are enabled; on the final
 * level the ending lines play and the game ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DG.Tweening;

public class OldManStoreTraps : MonoBehaviour {

    /// <summary>
    /// Set by Typewriter after a backslash, so that a following 'n' is written as a backslash-n
    /// sequence instead of being typed as a plain letter.
    /// </summary>
    private bool escapeCharacter = false;
    /// <summary>
    /// Handshake flag. Typewriter and EndDialog set it when a line has finished; IntroStoreTour
    /// polls it and clears it before starting the next line.
    /// </summary>
    private bool okToProceed = false;
    /// <summary>
    /// Width of the pooled speech bubble, captured on its first spawn; zero means not yet captured.
    /// Later spawns restore it, because ExpandSpeech and the spawn tween change the width.
    /// </summary>
    private float originalWidth = 0;

    public bool bStoreVisited;

    public float timeAvailable = 10f;
    public int level = 1;

    public bool solid;

    public Transform indicatorPrefab;
    private dfSprite indicatorSprite;

    public storeTrigger st;
    private Transform indicator;
    private dfFollowObject followScript;

    public int walkSeconds =5;

    public dfGUIManager manager;

    public PathFindMod pathFindMod;
    public TargetMod targetMod;

    private Transform target;

    public AIController aicontrol;

    public Animator anim;

    public GameObject spawnFX;

    public bool nextWave;
    public bool introStore;
    public bool atIntroSpot;

    public Transform speechBubble;

    public dfTweenFloat flash;
    private Transform speech;
    private dfSprite speechSprite;
    private float left;
    private dfLabel dialog;

    public PlayerControl pc;
    private FollowCamera camFollow;

    public int talkSeconds = 3;

    private string dialog1; 
    private string dialog2;
    private string dialog3;
    private string dialog4;
    private string dialog5;

    private string endDialog1;
    private string endDialog2;
    private string endDialog3;

    private Transform trapCamPoint;

    public bool finalStore;

    private ScoreCalculator score;

    private GameplayManager gm;

    private EnemySpawner spawner;

    public float endTimer;

    private AnimTrigger animTrigger;

    public Vector3 offset = new Vector3(1, 0, 0);

    private bool rotateText;
    public int constantRotSpeed = 250;
    public float scaleTime = 1;
    public float waitTime = 1;

    private Transform dzkTrans;

    /// <summary>
    /// textScale holds the scale TestScale settled on. origTextScale keeps the label's starting
    /// scale, so each new measurement starts from it rather than from an already shrunk value.
    /// </summary>
    private float textScale;
    private float origTextScale;

    private dfLabel lastLabel;

    private GameEvents events;

    public float talkDelay = 0.5f;
    private Dictionary<int, string> textStrings;
    private string retrievedText;

    private bool inMap;
    private bool readyToTalk;
    private bool callPlayed;
    /// <summary>
    /// While false, DialogSound may start talkSound again. SoundPause clears it after each space,
    /// so the talk sound restarts once per word.
    /// </summary>
    private bool playSound;
    private PlaylistController plc;
    private bool playing;

    public Transform camTarget;

    /// <summary>
    /// Pool spawn callback. It resets per-spawn flags, looks up scene objects by tag on every
    /// spawn, then starts pathing and the intro coroutine.
    /// </summary>
    private void OnSpawned()
    {
        okToProceed = false;

        player = GameObject.FindGameObjectWithTag("Player").transform;

        // On the final store the title playlist starts at the saved music volume.
        if (finalStore)
        {
            plc = GameObject.FindGameObjectWithTag("PLC").GetComponent<PlaylistController>();
            plc.PlaylistVolume = SPrefs.GetFloat("MusicVol");
            MasterAudio.StartPlaylist("Title Playlist");
        }

        playSound = false;

        inMap = false;

        MasterAudio.PlaySound3DAtTransformAndForget(soundStoreSpawn, null);

        // An incentivized ad is requested only when none is already available.
        if (!AdManager.incAdAvailable)
        {
            Heyzap.HZIncentivizedAd.Fetch();
        }

        spawner = GameObject.FindGameObjectWithTag("Spawner").GetComponent<EnemySpawner>();

        // The spawner's final-level flag turns this into the final store, which switches
        // IntroStoreTour to the ending branch.
        if (spawner.finalLevel)
        {
            finalStore = true;
        }

        DLog.Log("Final store? " + finalStore);

            GameObject gos = GameObject.FindGameObjectWithTag("Scripts2");
            uiCop = gos.GetComponent<UIIndicatorCop>();

            // ScoreCalculator is only fetched for the final store.
            if (finalStore) {
                score = gos.GetComponent<ScoreCalculator>();
            }

            gm = gos.GetComponent<GameplayManager>(); 

        trapCamPoint = GameObject.FindGameObjectWithTag("TrapCamPoint").transform;

        manager = GameObject.FindGameObjectWithTag("UIManager").GetComponent<dfGUIManager>();

        pc = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControl>();
        animTrigger = GameObject.FindGameObjectWithTag("Player").GetComponent<AnimTrigger>();

        // Must run before IntroStoreTour, which plays the loaded lines.
        GetStrings();

        // Sets the animator direction, and RevertAnim puts it back to 0 after the transition.
        anim.SetInteger("Direction", 7);
        StartCoroutine(RevertAnim("Direction"));

        nextWave = false;

        pathFindMod.StartPathing();

        StartCoroutine(IntroStoreTour());

    }

    /// <summary>
    /// Loads localized lines from the tagged DialogContainer by integer key. A missing key makes
    /// TryGetValue write null, so the matching line becomes null. This also re-runs whenever the
    /// language changes.
    /// </summary>
    private void GetStrings()
    {
        textStrings = GameObject.FindGameObjectWithTag("Dict").GetComponent<DialogContainer>().dialog;

        textStrings.TryGetValue(2610, out retrievedText);
        dialog1 = retrievedText;
        textStrings.TryGetValue(2620, out retrievedText);
        dialog2 = retrievedText;
        textStrings.TryGetValue(2640, out retrievedText);
        endDialog1 = retrievedText;
        textStrings.TryGetValue(2650, out retrievedText);
        endDialog2 = retrievedText;
        textStrings.TryGetValue(2660, out retrievedText);
        endDialog3 = retrievedText;

    }


    /// <summary>
    /// Hooks GetStrings to the language-change event while enabled, so the lines follow the current
    /// language; OnDisable removes the hook so a disabled pooled instance is not called.
    /// </summary>
    void OnEnable()
    {
        GameEvents.changedLanguage += GetStrings;
    }

    void OnDisable()
    {
        GameEvents.changedLanguage -= GetStrings;
    }

    /// <summary>
    /// Coroutine for the whole visit. After each PlayDialog, the okToProceed loops hold until both
    /// the fixed delay and the end of typing have passed, whichever comes later.
    /// </summary>
    IEnumerator IntroStoreTour()
    {

        bool shouldPlayScene = false;

        // The TrapsScenePlayed key decides whether the talk plays. Returning visitors get the
        // store collider enabled at once; first-timers get it only after the talk.
        if (SPrefs.HasKey("TrapsScenePlayed"))
        {
            DLog.Log("You have seen this scene before");
            shouldPlayScene = false;
            GetComponent<CircleCollider2D>().enabled = true;
        }
        else{
            DLog.Log("You have not played this scene.");
            shouldPlayScene = true;
        }

        // The indicator appears right away only when the talk is skipped; the full intro spawns it
        // after the talk.
        if (!shouldPlayScene)
        {
            indicator = PoolBoss.SpawnInPool(indicatorPrefab, transform.position, Quaternion.identity);
            indicatorSprite = indicator.GetComponent<dfSprite>();
            flash = indicator.GetComponent<dfTweenFloat>();
            indicator.parent = manager.transform;
            indicatorSprite.enabled = true;
            indicatorSprite.IsVisible = false;
            followScript = indicator.GetComponent<dfFollowObject>();
            followScript.attach = this.gameObject;
            followScript.enabled = true;

            StartCoroutine(IndicatorVisible());
        }
        
        camFollow = Camera.main.GetComponent<FollowCamera>();
        camTarget = GameObject.FindGameObjectWithTag("TrapCamPoint").transform;

        // The shopkeeper paths toward StorePoint under TrapCamPoint, and the camera pans to the
        // same point.
        targetMod.target = camTarget.Find("StorePoint");

        yield return new WaitForSeconds(1);

        // The final store always plays its scene, even if the intro was seen. Player input, camera
        // follow and the player's box collider stay off until the scene gives them back.
        if (shouldPlayScene || finalStore)
        {
            DLog.Log("Disabling controls from traps store");

            pc.controlsEnabled = false;
            camFollow.tracking = false;
            pc.transform.GetComponentInChildren<BoxCollider2D>().enabled = false;
            iTween.MoveTo(Camera.main.gameObject, iTween.Hash(
                        "position", new Vector3(targetMod.target.position.x, targetMod.target.position.y, Camera.main.transform.position.z),
                        "time", 1f,
                        "name", "CamMove"
                        ));

            //Now pan the player

            Vector3 playerTarget = camTarget.Find("PlayerPoint").position;

            // events is only assigned here, and EndDialog calls it, so dialog 8 depends on this
            // branch having run.
            if (finalStore)
            {
                events = GameObject.FindGameObjectWithTag("Scripts2").GetComponent<GameEvents>();

                DLog.Log("Moving player", Color.green);
                player.DOMove(playerTarget, 1f);
            }
            else {

                player.DOMove(camTarget.Find("PlayerPoint").position, 1f);
            }   

            DLog.Log("Should be moving camera");

        }
        // Waits with no time limit until pathfinding reports the target reached; velocity is then
        // zeroed so the body does not drift.
        while (!pathFindMod.aiPathing.TargetReached)
        {
            yield return null;
        }

        DLog.Log("Reached spot");

        pathFindMod.StopPathing();
        GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        
        yield return new WaitForSeconds(0.5f);
        
        if (shouldPlayScene || finalStore) {

            DLog.Log("Should be playing scene");
            SpawnSpeech();

            atIntroSpot = true;

            if (!finalStore)
            {


                yield return new WaitForSeconds(0.6f);
                PlayDialog(1);
                yield return new WaitForSeconds(4.5f);

                // PlayDialog returns at once, so this loop holds the tour until typing has
                // finished. Clearing the flag afterwards keeps the next wait from passing
                // immediately.
                while (!okToProceed)
                {
                    yield return null;
                }
                okToProceed = false;

                iTween.MoveTo(Camera.main.gameObject, iTween.Hash(
                         "position", new Vector3(trapCamPoint.position.x, trapCamPoint.position.y, Camera.main.transform.position.z),
                         "time", 1f,
                         "name", "CamMove"
                         ));
                yield return new WaitForSeconds(0.25f);

                // Each trap child is activated, faded in from transparent and marked with spawnFX,
                // 0.25 s apart; for example, four traps take one second.
                gm.traps1.SetActive(true);
                foreach (Transform child in gm.traps1.transform)
                {
                    child.gameObject.SetActive(true);
                    child.GetComponent<TrapTimeOut>().EnableTrap();
                    iTween.FadeFrom(child.gameObject, 0, 1f);
                    PoolBoss.SpawnInPool(spawnFX.transform, child.position, Quaternion.identity);
                    yield return new WaitForSeconds(0.25f);
                }

                yield return new WaitForSeconds(0.5f);

                //Cam back to shopkeeper
                iTween.MoveTo(Camera.main.gameObject, iTween.Hash(
                            "position", new Vector3(targetMod.target.position.x, targetMod.target.position.y, Camera.main.transform.position.z),
                            "time", 1f,
                            "name", "CamMove"
                            ));
                yield return new WaitForSeconds(0.25f);

                PlayDialog(2);
                yield return new WaitForSeconds(4.5f);

                while (!okToProceed)
                {
                    yield return null;
                }
                okToProceed = false;

                BubbleOut();
                yield return new WaitForSeconds(0.25f);

                //Now enable player controls
                GetComponent<CircleCollider2D>().enabled = true;

                // The camera pans back to the player, and controls return one second later.
                iTween.MoveTo(Camera.main.gameObject, iTween.Hash(
                        "position", new Vector3(pc.transform.position.x, pc.transform.position.y, Camera.main.transform.position.z),
                        "time", 1f,
                        "name", "CamMove"
                        ));
                yield return new WaitForSeconds(1f);

                pc.controlsEnabled = true;
                camFollow.tracking = true;
                pc.transform.GetComponent<CircleCollider2D>().enabled = true;
                pc.transform.GetComponentInChildren<BoxCollider2D>().enabled = true;

                nextWave = true;
                
                // Same indicator setup as the skip branch, plus registering the sprite with
                // UIIndicatorCop.
                indicator = PoolBoss.SpawnInPool(indicatorPrefab, transform.position, Quaternion.identity);
                indicatorSprite = indicator.GetComponent<dfSprite>();
                uiCop.storeIndicator = indicatorSprite;
                flash = indicator.GetComponent<dfTweenFloat>();
                indicator.parent = manager.transform;
                indicatorSprite.enabled = true;
                indicatorSprite.IsVisible = false;
                followScript = indicator.GetComponent<dfFollowObject>();
                followScript.attach = this.gameObject;
                followScript.enabled = true;

                StartCoroutine(IndicatorVisible());

                // After five seconds the indicator and the shopkeeper return to the pool with a
                // spawn effect.
                yield return new WaitForSeconds(5);

                PoolBoss.SpawnInPool(spawnFX.transform, transform.position, Quaternion.identity);

                PoolBoss.Despawn(indicator);
                PoolBoss.Despawn(transform);
                SPrefs.SetInt("TrapsScenePlayed", 1);
            }
            else {

                yield return new WaitForSeconds(0.6f);
                PlayDialog(6);
                yield return new WaitForSeconds(4.0f);

                while (!okToProceed)
                {
                    yield return null;
                }
                okToProceed = false;

                PlayDialog(7);
                yield return new WaitForSeconds(4.0f);

                while (!okToProceed)
                {
                    yield return null;
                }
                okToProceed = false;


                PlayDialog(8);
                yield return new WaitForSeconds(4.0f);

                while (!okToProceed)
                {
                    yield return null;
                }
                okToProceed = false;

                BubbleOut();

                pc.rs.enabled = false;

                // The player's animation trigger fires only when the global male option is set.
                if (AppOptions.bGlobalIsMale)
                {
                    DLog.LogWarning("Triggering anim");
                    animTrigger.TriggerAnim();
                }
                
                // endTimer sets how long the ending plays before the player's end-game death
                // routine runs.
                yield return new WaitForSeconds(endTimer);

                pc.gameObject.GetComponent<PlayerHealth>().EndGameDeathCopy();

                yield return new WaitForSeconds(0.5f);

            }

        }
        else {

            // Returning visit: traps are enabled with the same stagger, and the indicator and
            // shopkeeper are pooled away after 4 s.
            nextWave = true;

            gm.traps1.SetActive(true);
            foreach (Transform child in gm.traps1.transform)
            {
                child.gameObject.SetActive(true);
                child.GetComponent<TrapTimeOut>().EnableTrap();
                iTween.FadeFrom(child.gameObject, 0, 1f);
                PoolBoss.SpawnInPool(spawnFX.transform, child.position, Quaternion.identity);
                yield return new WaitForSeconds(0.25f);
            }

            yield return new WaitForSeconds(4.0f);
            PoolBoss.Despawn(indicator);
            PoolBoss.SpawnInPool(spawnFX.transform, transform.position, Quaternion.identity);
            PoolBoss.Despawn(transform);

        }

    }

    public void ExpandSpeech(float x)
    {
        speechSprite.Width = x;
    }

    /// <summary>
    /// Makes an animator integer act as a one-shot. It waits until layer 0 has left any transition,
    /// then until the end of the frame, then sets the integer back to 0.
    /// </summary>
    IEnumerator RevertAnim(string animName)
    {
        while (anim.IsInTransition(0)) { yield return null; }
        yield return new WaitForEndOfFrame();
        anim.SetInteger(animName, 0);
    }

    /// <summary>
    /// Shrinks the label's text scale until the text fits the label. The label stays hidden while
    /// measuring and is emptied afterwards, so Typewriter can type into it.
    /// </summary>
    public IEnumerator TestScale(string text, dfLabel dialog)
    {
        // Always reset the text scale before testing; default to 1.0
        if (origTextScale == 0 || dialog != lastLabel)
            origTextScale = dialog.TextScale; // Different label keep track of this new scale and then type them in the new scale
        else
            dialog.TextScale = origTextScale;

        dialog.IsVisible = false;
        dialog.Text = text;

        // Measure the size of the text to determine how much
        // scaling is needed to make it fit within the specified text region.
        using (var renderer = dialog.obtainRenderer(false))
        {
            // Measures the full string in pixels, rounded to whole values.
            var size = renderer.MeasureString(text).RoundToInt();
            var textArea = new Vector2(size.x, size.y);
            float scale = 0;

            // If the calculated text length is greater than the alloted space,
            // set the scale to shrink the text accordingly
            if (textArea.x > dialog.Size.x)
            {
                scale = dialog.Size.x / textArea.x;
            }

            // When text overflows both ways, the height ratio replaces the width ratio, because it
            // is assigned second.
            if (textArea.y > dialog.Size.y)
            {
                scale = dialog.Size.y / textArea.y;
            }

            // If we've calculated a scale factor, apply it to get the rough 
            // size of the estimated text
            if (scale != 0)
            {
                // The ratio is snapped to a whole font size. For example, font 24 at TextScale 1
                // with ratio 0.45 gives floor(10.8) = 10, so the scale becomes 10/24 ≈ 0.417.
                var optimalSize = Mathf.FloorToInt(dialog.Font.FontSize * dialog.TextScale * scale);
                scale = (float)optimalSize / (dialog.Font.FontSize * dialog.TextScale);
                dialog.TextScale *= scale;
            }

        }

        DLog.Log("Final text scale: " + dialog.TextScale);
        textScale = dialog.TextScale;
        // The text is cleared and the scale mode set to None, so the label keeps this fixed scale
        // while Typewriter adds letters.
        dialog.Text = string.Empty;
        dialog.TextScaleMode = dfTextScaleMode.None;
        dialog.IsVisible = true;
        dialog.TextScale = textScale;

        yield return null;

    }

    /// <summary>
    /// Types text into the bubble label one character every 0.03 s while DialogSound plays the talk
    /// sound, then stops the sound and sets okToProceed.
    /// </summary>
    IEnumerator Typewriter(string text)
    {
        yield return StartCoroutine(TestScale(text, dialog));

        // Chinese text uses a fixed scale of 1.25 in place of the measured one.
        if (AppOptions.gLanguage == gameLanguage.chinese)
        {
            dialog.TextScale = 1.25f;
        }

        // Started by name so it can be stopped by name after typing.
        StartCoroutine("DialogSound");

        foreach (char letter in text)
        {
            if (letter == ' ')
            {
                // Each space briefly stops the talk sound; see SoundPause.
                StartCoroutine(SoundPause());
            }
            // A backslash is not written. If the next letter is 'n', a backslash-n sequence is
            // appended with no delay; otherwise the letter is typed normally.
            if (letter == char.Parse(@"\"))
            {
                escapeCharacter = true;
            }
            else
            {
                if (escapeCharacter && letter == char.Parse("n"))
                {
                    dialog.Text += "\\n";
                }
                else {
                    escapeCharacter = false;
                    dialog.Text += letter;
                    yield return new WaitForSeconds(0.03f);
                }
            }
        }

        StopCoroutine("DialogSound");
        MasterAudio.StopAllOfSound(talkSound);
        okToProceed = true;
        DLog.Log("Ok to proceed from typewriter");

        yield return null;
    }

    /// <summary>
    /// Plays talkSound whenever playSound is false, checking every frame until stopped.
    /// </summary>
    IEnumerator DialogSound()
    {
        while (true) { 
            if (!playSound)
            {
                MasterAudio.PlaySoundAndForget(talkSound);
                playSound = true;
            }
            yield return null;
        }
    }

    public float delaySound = 0.1f;
    /// <summary>
    /// Stops the talk sound; after delaySound seconds, DialogSound may start it again.
    /// </summary>
    IEnumerator SoundPause()
    {
        MasterAudio.StopAllOfSound(talkSound);
        yield return new WaitForSeconds(delaySound);
        playSound = false;
    }

    /// <summary>
    /// Sets the talk direction, then starts typing line num (1 to 7) or the ending animation (8)
    /// and returns at once; any other number only resets the label. Needs SpawnSpeech to have set
    /// dialog.
    /// </summary>
    public void PlayDialog(int num)
    {

        anim.SetInteger("Direction", 10);
        StartCoroutine(RevertAnim("Direction"));

        dialog.Text = string.Empty;
        dialog.TextAlignment = TextAlignment.Center;
        // The base scale comes from GameplayManager; TestScale then lowers it if the line does not
        // fit.
        dialog.TextScale = gm.OldManTextScale;

        switch(num)
        {
           case 1:
                DLog.Log("Playing d1: " + dialog1);
                StartCoroutine(Typewriter(dialog1));
                break;
            case 2:
                StartCoroutine(Typewriter(dialog2));
                break;
            case 3:
                StartCoroutine(Typewriter(dialog3));
                break;
            case 4:
                StartCoroutine(Typewriter(dialog4));
                break;
            case 5:
                StartCoroutine(Typewriter(dialog5));
                break;
            case 6:
                StartCoroutine(Typewriter(endDialog1));
                break;
            case 7:
                StartCoroutine(Typewriter(endDialog2));
                break;
            case 8:
                StartCoroutine(EndDialog());
                break;
        }

    }

    /// <summary>
    /// Final line. FinalSpeechLabel zooms from 5x to normal size over scaleTime while Update spins
    /// it. After waitTime it is swapped for FinalSpeechLabel2 and the game-end event fires.
    /// </summary>
    IEnumerator EndDialog()
    {

        dfLabel dzk = dialog.transform.Find("FinalSpeechLabel").GetComponent<dfLabel>();
        dfLabel dzk2 = dialog.transform.Find("FinalSpeechLabel2").GetComponent<dfLabel>();

        dzkTrans = dzk.transform;

        rotateText = true;

        dzk.transform.localScale = new Vector2(5,5);

        iTween.ScaleTo(dzk.gameObject, iTween.Hash(
                    "scale", Vector3.one,
                    "time", scaleTime
                    ));

        dzk.IsVisible = true;
        dzk2.IsVisible = false;

        yield return new WaitForSeconds(waitTime);

        rotateText = false;
        dzk.IsVisible = false;
        dzk2.IsVisible = true;

        events.GameEndReached();
        okToProceed = true;
    }


    /// <summary>
    /// Spins the ending label around Z; at 250 degrees per second and 60 fps, that is about 4.2
    /// degrees per frame.
    /// </summary>
    void Update() {

        if (rotateText)
        {
            dzkTrans.Rotate(0, 0, constantRotSpeed * Time.deltaTime);
        }
    }

    /// <summary>
    /// Plays only the first dfTweenFloat on the bubble, in the component order of the prefab.
    /// </summary>
    public void BubbleOut()
    {
        dfTweenFloat[] tweens = speech.GetComponents<dfTweenFloat>();

        tweens[0].Play();

    }

    /// <summary>
    /// Stops every coroutine on this component, including the tour, typing, sound and indicator
    /// watcher.
    /// </summary>
    public void DisableTutorial()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Points pathfinding at a new target and starts walking.
    /// </summary>
    public void Leave(Transform target)
    {
        targetMod.target = target;
        pathFindMod.StartPathing();
    }


    [SoundGroupAttribute]
    public string soundStoreSpawn;
    [SoundGroupAttribute]
    public string soundStoreCall;
    [SoundGroupAttribute]
    public string soundStoreDespawn;

    [SoundGroupAttribute]
    public string talkSound;

    /// <summary>
    /// Called by TalkSounds.CallSounds.
    /// </summary>
    public void PlayCallSound()
    {
        if (readyToTalk && !callPlayed)
        {
            //unity bug where normalized time is not reset next time around. use a boolean instead
            StartCoroutine(PlayCallSounds());
        }
    }

    /// <summary>
    /// Plays the call sound twice, pauses for talkDelay seconds, then plays it twice more.
    /// callPlayed is set first, so repeated calls do not overlap.
    /// </summary>
    IEnumerator PlayCallSounds()
    {
        callPlayed = true;
        yield return StartCoroutine(MasterAudio.PlaySoundAndWaitUntilFinished(soundStoreCall));
        yield return StartCoroutine(MasterAudio.PlaySoundAndWaitUntilFinished(soundStoreCall));
        yield return new WaitForSeconds(talkDelay);
        yield return StartCoroutine(MasterAudio.PlaySoundAndWaitUntilFinished(soundStoreCall));
        yield return StartCoroutine(MasterAudio.PlaySoundAndWaitUntilFinished(soundStoreCall));
    }

    public Transform player;

    /// <summary>
    /// Shows the flashing store indicator after 0.1 s. Then, every frame, it hides the indicator
    /// while the game is paused or the store UI is open and shows it again when that ends.
    /// </summary>
    IEnumerator IndicatorVisible()
    {
        yield return new WaitForSeconds(0.1f);
        indicatorSprite.IsEnabled = true;
        indicatorSprite.IsVisible = true;
        indicatorSprite.Opacity = 1;
        playing = true;
        flash.Play();

        // Pausing sets both flags, so an open store does not hide the indicator a second time, and
        // unpausing clears both at once.
        bool checkedForPause = false;
        bool checkedForStore = false;

        //Reset since it is vibrating...ugly hack
        followScript.enabled = false;
        yield return new WaitForEndOfFrame();
        followScript.enabled = true;

        while (playing)
        {
            if (pauseButton.isPaused && !checkedForPause)
            {
                checkedForPause = true;
                checkedForStore = true;
                indicatorSprite.IsVisible = false;
            }
            if (StoreScript.storeActive && !checkedForStore)
            {
                checkedForStore = true;
                indicatorSprite.IsVisible = false;
            }

            if (!pauseButton.isPaused && checkedForPause)
            {
                DLog.Log("tripped3", Color.yellow);
                checkedForPause = false;
                checkedForStore = false;
                indicatorSprite.IsVisible = true;
            }
            if (!StoreScript.storeActive && checkedForStore)
            {
                DLog.Log("tripped4", Color.magenta);
                checkedForStore = false;
                indicatorSprite.IsVisible = true;
            }

            yield return null;
        }
    }

    private UIIndicatorCop uiCop;

    /// <summary>
    /// Returns the indicator to the pool with the shopkeeper, if one was spawned.
    /// </summary>
    void OnDespawned()
    {

        if (indicator != null)
        {
            PoolBoss.Despawn(indicator);
        }
    }

    /// <summary>
    /// Spawns a bubble from the pool under the UI manager and makes it follow this shopkeeper. It
    /// stores the bubble's label in dialog and tweens the bubble width to 175 over 0.5 s.
    /// </summary>
    public void SpawnSpeech()
    {

        DLog.Log("Spawning speech bubble");

        speech = PoolBoss.Spawn(speechBubble, transform.position, Quaternion.identity, manager.transform);
        dfFollowObject f = speech.GetComponent<dfFollowObject>();
        speechSprite = speech.GetComponent<dfSprite>();

        if (originalWidth == 0)
        {
            originalWidth = speechSprite.Width;
        }
        else {
            speechSprite.Width = originalWidth;
        }

        dialog = speech.GetComponentInChildren<dfLabel>();
        dialog.TextAlignment = TextAlignment.Center;
        dialog.Width = 311;

        f.attach = this.gameObject;
        f.enabled = true;

        left = speechSprite.Position.x;

        // The bubble is shown at double scale.
        speech.localScale = new Vector3(2, 2, 1);

        speechSprite.Opacity = 1;
        speechSprite.IsVisible = true;

        DLog.Log("Speech scale: " + speech.localScale);
        DOTween.To(() => speechSprite.Size, x => speechSprite.Size = x, new Vector2(175, speechSprite.Size.y), 0.5f);
    }

    public void ExpandSpeechTween(float x)
    {
        speechSprite.Width = x;
    }

}
