/*
 * Drives a boss enemy's arrival and wires its AI. Awake caches scene objects by tag and registers
 * the state objects in two AITransitionTables handed to logic: one for normal states and one for
 * the got-hit event. When spawned, OnSpawned gathers the player, the weapon collider, the dialog
 * text and the intro label, then runs one of two intro coroutines depending on spawner.finalLevel.
 * The regular intro sounds an alarm, types a message, freezes the player and camera, picks a free
 * spot near the player with a pooled spawn tester, drops the boss in with tweens and sound, and
 * then releases everything it locked. EnemySpawner.okToEngage stays false from spawn until the
 * regular intro finishes, and endless mode skips the text, camera moves and control lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;

public class BossKnight : Enemy
{
    // Mods - Modules containing all the behaviours the AI will use
    public HealthMod healthMod;
    public AttackMod attackMod;
    public TargetMod targetMod;
    public LineOfSightMod losMod;
    public PathFindMod pathFindMod;
    public AttackableMod attackableMod;
    public MoveToTargetMod moveToTargetMod;
    // Logic
    public AILogic logic;
    // States
    public BossKnightAttackState attackState;
    public BossKnightSearchState searchState;
    public BossKnightPatrolState patrolState;
    public BossKnightPursueState pursueState;
    public BossKnightDieState dieState;
    public BossKnightGotHitState gotHitState;
    // State Transition Tables
    public AITransitionTable stateTransitionTable;
    public AITransitionTable aiEventTransitionTable;
    public SpriteRenderer sr;
    public Animator anim;
    public Transform breakerVol;
    public CircleCollider2D colCir2d;
    public CircleCollider2D trigCir2d;
    public GameObject shadow;
    public Transform spawnFX;
    public HealthMod healthscript;
    private PlayerControl pc;
    public GameObject spriteObj;
    public Hover hover;
    public dfLabel bossIntroLabel;
    private float textScale;
    /// <summary>
    /// Holds the label's TextScale as first measured, with zero meaning not yet recorded; later
    /// runs restore it before measuring, so the shrinking does not compound.
    /// </summary>
    private float origTextScale;
    private dfLabel lastLabel;
    public dfTweenFloat bossLabelOut;
    public UIindicator pointer;
    public FollowCamera follow;
    public Transform cameraPoint;
    public Transform spawnTester;
    /// <summary>
    /// Spawn positions relative to the player, shuffled in place before each regular intro and then
    /// tried in order.
    /// </summary>
    public Vector3[] offsets;
    public Transform player;
    private EnemySpawner spawner;
    public bool spawnDone;
    public bool playerDead;
    private GameplayManager gm;
    internal EnemySounds sounds;
    public float alarmWait;
    private PlaylistController plc;
    private GameObject weapon;
    /// <summary>
    /// Only one of weaponBox and weaponCirc is used: the circle collider is looked up only when the
    /// weapon has no box collider.
    /// </summary>
    private BoxCollider2D weaponBox;
    private CircleCollider2D weaponCirc;

    // endless related
    EndlessSpawner endSpawner;

    /// <summary>
    /// Variables related to enemy chatter.
    /// </summary>
    Dictionary<int, string> textStrings;
    private string retrievedText;

    /// <summary>
    /// Paired with OnDisable, so a disabled or despawned boss stops receiving player-death events.
    /// </summary>
    void OnEnable()
    {
        GameEvents.playerDead += HandlePlayerDeath;
    }

    void OnDisable()
    {
        GameEvents.playerDead -= HandlePlayerDeath;
    }

    public void HandlePlayerDeath()
    {
        DLog.Log("Dead player");
        // Read by the patrol criteria, which stop changing state once it is set.
        playerDead = true;
    }

    void Awake()
    {
        plc = GameObject.FindGameObjectWithTag("PLC").GetComponent<PlaylistController>();

        sounds = GetComponent<EnemySounds>();

        follow = Camera.main.GetComponent<FollowCamera>();
        player = GameObject.FindGameObjectWithTag("Player").transform;
        spawner = GameObject.FindGameObjectWithTag("Spawner").GetComponent<EnemySpawner>();
        gm = GameObject.FindGameObjectWithTag("Scripts2").GetComponent<GameplayManager>();

        // Both tables are built here, so the state components must already be assigned before
        // Awake runs.
        SetupNormalStates();
        SetupEventStates();
    }

    void OnSpawned()
    {
        // In endless mode the endless spawner counts this boss, records its type and switches to
        // the boss music.
        if (AppOptions.endless)
        {
            endSpawner = GameObject.FindGameObjectWithTag("Spawner").GetComponent<EndlessSpawner>();
            endSpawner.bossCount += 1;
            endSpawner.bossSpawns.Add((int)EnemyNames.bossKnight);
            endSpawner.PlayBossSoundtrack();
        }

        // Held false during the intro; BossIntro sets it back to true just before starting the AI.
        EnemySpawner.okToEngage = false;

        weapon = GameObject.FindGameObjectWithTag("Weapon");

        if (weapon != null)
        {
            weaponBox = weapon.GetComponent<BoxCollider2D>();
        }

        if (weapon != null && weaponBox == null)
        {
            weaponCirc = weapon.GetComponent<CircleCollider2D>();
        }

        pointer.enablePointer = false;

        pc = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControl>();

        textStrings = GameObject.FindGameObjectWithTag("Dict").GetComponent<DialogContainer>().dialog;
        bossIntroLabel = GameObject.FindGameObjectWithTag("BossLabel").GetComponent<dfLabel>();
        bossLabelOut = bossIntroLabel.GetComponent<dfTweenFloat>();

        if (spawner.finalLevel)
        {
            StartCoroutine(FinalBossIntro());
        }
        else
        {
            StartCoroutine(BossIntro());
        }
    }

    IEnumerator BossIntro()
    {
        if (!AppOptions.endless)
        {
            // The music fades to zero over one second while the alarm starts, and then all
            // playlists stop.
            MasterAudio.FadeAllPlaylistsToVolume(0, 1);

            yield return new WaitForSeconds(1);

            // Started by name, so the later StopCoroutine call with the same string can end the
            // endless loop in AlarmSound.
            StartCoroutine("AlarmSound");

            yield return new WaitForSeconds(1);
            MasterAudio.StopAllPlaylists();
            gm.swarmLabelUp = true;

            // Display text, maybe with a typewriter effect
            textStrings.TryGetValue(2330, out retrievedText);
            string introText = retrievedText;

            bossIntroLabel.Text = string.Empty;
            bossIntroLabel.IsVisible = true;
            bossIntroLabel.Opacity = 1;

            yield return StartCoroutine(Typewriter(introText));
            yield return new WaitForSeconds(1);

            // Set controls to false, god mode to true, tracking to false
            pc.controlsEnabled = false;
            if (weaponBox != null)
            {
                weaponBox.enabled = false;
            }
            else if (weaponCirc != null)
            {
                weaponCirc.enabled = false;
            }
            AppOptions.isGodMode = true;
            follow.tracking = false;

            yield return new WaitForSeconds(1);

            StopCoroutine("AlarmSound");
        }
        else
        {
            StartCoroutine("AlarmSound");
            yield return new WaitForSeconds(2.5f);
            StopCoroutine("AlarmSound");
        }

        // ---- Find a place to spawn for the boss ----
        // 1. Randomize the offsets for the player 
        offsets = ShuffleArray(offsets);

        // 2. Spawn a spawn tester at that offset position from player
        Transform tester = PoolBoss.SpawnInPool(spawnTester, player.position + offsets[0], Quaternion.identity);

        // 3. While the spawn tester is blocked, move on to the next offset in the array
        int spawnOffset = 0;
        SpawnTester testScr = tester.GetComponent<SpawnTester>();
        // The tester needs a physics step to report overlaps before blocked can be trusted.
        yield return new WaitForSeconds(0.1f);   // Wait for the tester to try Enter/Stays

        while (testScr.blocked)
        {
            spawnOffset++;

            // 4. If we ran out of offsets, give up on finding a safe spot
            if (spawnOffset == offsets.Length)
            {
                DLog.Log("Can't find a safe spot");
                break;
            }
            else
            {
                // blocked is cleared before the move, so only an overlap at the new position can
                // set it again.
                testScr.blocked = false;
                tester.position = player.position + offsets[spawnOffset];
                yield return new WaitForEndOfFrame();
            }
        }

        // 5. Move the boss to the tester's position
        transform.position = tester.position;
        PoolBoss.Despawn(tester);
        // ---- End spot finding ----

        // Camera to boss
        if (!AppOptions.endless)
        {

            // Pans the camera to the boss over one second while keeping the camera's own z.
            DOTween.To(() => Camera.main.transform.position, x => Camera.main.transform.position = x, new Vector3(transform.position.x, transform.position.y, Camera.main.transform.position.z), 1);
            yield return new WaitForSeconds(1);

            bossLabelOut.Play();
        }

        MasterAudio.PlaySoundAndForget(sounds.bossDropSound);

        shadow.SetActive(true);
        // From makes the shadow grow from zero to its current scale over 0.6 seconds.
        DOTween.From(shadow.transform.DOScale(Vector3.zero, 0.6f));
        sr.enabled = true;
        sr.color = Color.white;
        // The sprite child drops from its offset to the boss origin with an accelerating ease, and
        // SpriteCorrect then snaps it to exactly zero.
        spriteObj.transform.DOLocalMove(Vector3.zero, 0.6f).SetEase(Ease.InExpo).OnComplete(SpriteCorrect);

        // The 0.25 and 0.35 second waits add up to the 0.6 second drop, so the breaker volume
        // appears mid-fall and the landing sound, shake and colliders line up with touchdown.
        yield return new WaitForSeconds(0.25f);
        PoolBoss.SpawnInPool(breakerVol, transform.position, Quaternion.identity);

        yield return new WaitForSeconds(0.35f);
        gm.swarmLabelUp = false;
        MasterAudio.PlaySound3DAtTransformAndForget(sounds.bossLandSound, transform);

        if (!AppOptions.endless)
        {
            Camera.main.transform.DOShakePosition(0.5f, 0.25f, 10, 90);
        }

        // The colliders are switched on only at touchdown.
        colCir2d.enabled = true;
        trigCir2d.enabled = true;

        targetMod.target = GameObject.FindGameObjectWithTag("Player").transform;
        PoolBoss.SpawnInPool(spawnFX, transform.position, Quaternion.identity);

        if (!AppOptions.endless)
        {
            // Restores the music at the saved volume, since the earlier fade left the playlists at
            // zero.
            plc.PlaylistVolume = SPrefs.GetFloat("MusicVol");
            MasterAudio.StartPlaylist("Knight Playlist");

            yield return new WaitForSeconds(1.5f);

            // Undoes every lock set before the boss spawned, 1.5 seconds after landing.
            follow.tracking = true;
            pointer.enablePointer = true;
            pc.controlsEnabled = true;
            AppOptions.isGodMode = false;

            if (weaponBox != null)
            {
                weaponBox.enabled = true;
            }
            else if (weaponCirc != null)
            {
                weaponCirc.enabled = true;
            }
        }
        EnemySpawner.okToEngage = true;

        // start action!
        hover.originalPosition = spriteObj.transform.localPosition;
        logic.SwitchToState(3);
    }

    void SpriteCorrect()
    {
        spriteObj.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Final-level variant with no alarm, text or spot search: the boss drops where it already is,
    /// and the AI waits until the player's controls are enabled.
    /// </summary>
    IEnumerator FinalBossIntro()
    {
        MasterAudio.PlaySound3DAtTransformAndForget(sounds.bossDropSound, transform);

        shadow.SetActive(true);
        DOTween.From(shadow.transform.DOScale(Vector3.zero, 0.6f));

        sr.enabled = true;
        sr.color = Color.white;
        spriteObj.transform.DOLocalMove(Vector3.zero, 0.6f).SetEase(Ease.InExpo).OnComplete(SpriteCorrect);
        yield return new WaitForSeconds(0.5f);
        MasterAudio.PlaySound3DAtTransformAndForget(sounds.bossLandSound, transform);

        Camera.main.transform.DOShakePosition(0.5f, 0.25f, 10, 90);
        colCir2d.enabled = true;
        trigCir2d.enabled = true;

        targetMod.target = GameObject.FindGameObjectWithTag("Player").transform;
        PoolBoss.SpawnInPool(spawnFX, transform.position, Quaternion.identity);

        spawnDone = true;

        yield return new WaitForSeconds(0.5f);
        MasterAudio.PlaySound3DAtTransformAndForget(sounds.bossAnnounceSound, (Transform)null);
        // Polls once per frame, and the AI does not start until controlsEnabled becomes true.
        while (!pc.controlsEnabled)
        {
            yield return null;
        }

        pointer.enablePointer = true;
        hover.originalPosition = spriteObj.transform.localPosition;

        logic.SwitchToState(3);
    }

    public IEnumerator TestScale(string text, dfLabel dialog)
    {
        // Records the label's original scale on first use; otherwise it restores that scale, so
        // each measurement starts from the unshrunk size.
        if (origTextScale == 0 || dialog != lastLabel)
        {
            origTextScale = dialog.TextScale;
        }
        else
        {
            dialog.TextScale = origTextScale;
        }

        dialog.IsVisible = false;
        dialog.Text = text;

        // Measures the whole string before typing, so the scale is set once for the full text.
        using (var renderer = dialog.obtainRenderer())
        {
            Vector2 renderSize = renderer.MeasureString(text).RoundToInt();
            var size = new Vector2(renderSize.x, renderSize.y);
            var ratio = 0f;

            if (size.x > dialog.Size.x)
            {
                ratio = dialog.Size.x / size.x;
            }

            // When both width and height overflow, the height ratio replaces the width one.
            if (size.y > dialog.Size.y)
            {
                ratio = dialog.Size.y / size.y;
            }

            if (ratio != 0)
            {
                // The shrunk size is floored to whole pixels: font 32, scale 1 and ratio 0.55 give
                // 17.6, floored to 17, so the scale becomes 17/32 = 0.53125.
                var pixels = Mathf.FloorToInt(dialog.Font.FontSize * dialog.TextScale * ratio);
                ratio = ((float)pixels) / (dialog.Font.FontSize * dialog.TextScale);
                dialog.TextScale = dialog.TextScale * ratio;
            }
        }

        DLog.Log("Final text scale: " + dialog.TextScale);

        textScale = dialog.TextScale;
        dialog.Text = string.Empty;
        dialog.TextScaleMode = dfTextScaleMode.None;
        dialog.IsVisible = true;
        dialog.TextScale = textScale;

        yield return null;
    }

    IEnumerator Typewriter(string text)
    {
        yield return StartCoroutine(TestScale(text, bossIntroLabel));

        // Adds one letter and plays one typewriter sound every 0.1 seconds, so a 30-character line
        // takes about 3 seconds.
        foreach (char letter in text)
        {
            MasterAudio.PlaySoundAndForget(sounds.typewriterSound);

            bossIntroLabel.Text += letter;
            yield return new WaitForSeconds(0.1f);
        }
        yield return null;
    }

    void SetupNormalStates()
    {
        // Keys are stateEnum values cast to int, the same keys the criteria classes pass to
        // logic.SwitchToState.
        stateTransitionTable = new AITransitionTable();
        stateTransitionTable.AddState((int)stateEnum.attack, attackState);
        stateTransitionTable.AddState((int)stateEnum.search, searchState);
        stateTransitionTable.AddState((int)stateEnum.patrol, patrolState);
        stateTransitionTable.AddState((int)stateEnum.pursue, pursueState);
        stateTransitionTable.AddState((int)stateEnum.die, dieState);

        logic.dieState = dieState;
        logic.stateTransitionTable = stateTransitionTable;
    }

    // Create an transition table and start it off with a state
    // Every event should have its own state
    void SetupEventStates()
    {
        aiEventTransitionTable = new AITransitionTable();
        aiEventTransitionTable.AddState((int)stateEnum.gotHit, gotHitState);

        logic.eventTransitionTable = aiEventTransitionTable;
    }

    Vector3[] ShuffleArray<Vector3>(Vector3[] arr)
    {
        for (int i = arr.Length - 1; i > 0; i--)
        {
            // Integer Random.Range excludes its max, so r runs from 0 to i-1 and each position
            // swaps with an earlier one; a one-element array comes back unchanged.
            int r = UnityEngine.Random.Range(0, i);
            Vector3 tmp = arr[i];
            arr[i] = arr[r];
            arr[r] = tmp;
        }

        return arr;
    }

    /// <summary>
    /// Loops until it is stopped by name and never ends on its own.
    /// </summary>
    IEnumerator AlarmSound()
    {
        while (true)
        {
            MasterAudio.PlaySoundAndForget(sounds.bossAlarmSound);
            yield return new WaitForSeconds(alarmWait);
        }
    }

    void OnTriggerEnter2D(Collider2D coll)
    {
        // bSpawnItem is switched off only for this hit and then restored, so the break runs with
        // it false and the breakable keeps its own setting.
        if (coll.transform.tag == "Breakable")
        {
            BreakableScript breakable = coll.gameObject.GetComponent<BreakableScript>();
            bool tempBool = breakable.bSpawnItem;
            breakable.bSpawnItem = false;
            breakable.Damage(coll.transform.position, 100);
            breakable.bSpawnItem = tempBool;
        }
    }
}
