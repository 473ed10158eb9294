/*
 * Applies consumable potion effects to the player, the orbiting weapon and health, and reports
 * their use to quest tracking. ReceiveButtonPress maps an item number to a Use method. The timed
 * effects (reach, spin, invulnerability) run as coroutines that apply a change, count down by
 * frame time, then restore the base value and despawn their pooled effect. The sword reference and
 * its base orbit speed are fetched in Start and again on each weapon change. Kill events are
 * counted while invulnerability or mayhem is active, and the resurrection label text is reloaded
 * whenever the language changes.
 */
using UnityEngine;
using System.Collections;
using InControl;
using DarkTonic.MasterAudio;
using System.Collections.Generic;
using DG.Tweening;
using Prime31;
using Debug = UnityEngine.DLog;

public class PowerUpManager : MonoBehaviour
{
    public QuestCompletionListener qcl;
    public int spinPotionCount = 0;
    public int reachPotionCount = 0;
    /// <summary>
    /// Invulnerability and mayhem counts are private and not changed anywhere here, unlike the
    /// public spin and reach counts.
    /// </summary>
    int invulnPotionCount = 0;
    int mayhemPotionCount = 0;
    public MayhemTest mayhem;
    public RotateSword sword;
    public GameObject player;
    public float swordExtendValue = 2f;
    public float reachTimer = 10f;
    public int spinChange = 550;
    public float invulnerabilityTimer = 10f;
    public float spinTimer = 10f;
    public float minSpeed = 10f;
    public float maxSpeed = 15f;
    public bool doubleRes;
    /// <summary>
    /// Static, so it is shared by every instance and readable without a reference; it is set and
    /// cleared only inside the Invulnerability coroutine.
    /// </summary>
    public static bool isInvulnerable = false;
    /// <summary>
    /// Base orbit speed that spin potions offset from and that SpinTimer restores to; it is
    /// refreshed in Start and on each weapon change.
    /// </summary>
    float currentSpin;
    float newSpin;
    bool windDown = false;
    float reachBaseRadius;
    /// <summary>
    /// Number of reach coroutines still running, so overlapping reach potions restore the radius
    /// only once, when the last one ends.
    /// </summary>
    int reachActive = 0;
    public float curSpeed;
    public GameObject mayhemCollider;
    Vector3 reflection;
    public GameObject mayhemGuide;
    public GameObject weapon;
    public Transform parent;
    public InventoryManager inventory;
    public HealthScript hscript;
    public dfPanel healthPanel;
    public GameObject healthFX;
    public GameObject invulnFX;
    public GameObject spinFX;
    public GameObject reachFX;
    /// <summary>
    /// Bit mask with only bit 10 set, so CheckForCollisions raycasts hit colliders on layer 10
    /// alone.
    /// </summary>
    int layerMask = 1 << 10;
    public Transform healFX;
    public Transform spinFXtransform;
    public Transform weaponFXAttach;
    public int spinBonus = 600;
    public dfGUIManager manager;
    public dfLabel resNotification;
    public dfTweenFloat resFlash;
    bool resFlashing = false;
    /// <summary>
    /// Guards StopInvulnSounds so the loop fade starts once per invulnerability run;
    /// Invulnerability clears it at each start.
    /// </summary>
    bool invulnWindDown = false;
    /// <summary>
    /// Delay between the activation sound and the start of the looping invulnerability sound.
    /// </summary>
    public float invulnTime = 1.4f; // sound timer
    
    string resUseText;
    string resDoubleText;
    Dictionary<int, string> textStrings;
    string retrievedText;
    int invulnMonsterKills;
    int mayhemMonsterKills;

    [SoundGroup]
    public string soundInvulnLoop;
    [SoundGroup]
    public string soundInvulnActivate;
    [SoundGroup]
    public string soundSpinStart;
    [SoundGroup]
    public string soundSpinStop;
    [SoundGroup]
    public string soundReachStart;
    [SoundGroup]
    public string soundReachStop;
    [SoundGroup]
    public string soundHealthPotion;

    void OnEnable()
    {
        // Subscriptions are paired with the removals in OnDisable, so a disabled manager stops
        // reacting to weapon, score and language events.
        GameEvents.weaponChangeEvent += HandleWeaponChange;
        GameEvents.monsterScore += HandlemonsterScore;
        GameEvents.changedLanguage += GetStrings;
    }

    void OnDisable()
    {
        GameEvents.weaponChangeEvent -= HandleWeaponChange;
        GameEvents.monsterScore -= HandlemonsterScore;
        GameEvents.changedLanguage -= GetStrings;
    }

    // Sets up variables for power up manipulation
    void HandleWeaponChange(int specialNum)
    {
        // The sword is looked up by tag because the weapon object is replaced, and the new orbit
        // speed becomes the baseline for later spin potions.
        sword = GameObject.FindGameObjectWithTag("Weapon").GetComponent<RotateSword>();
        currentSpin = sword.OrbitSpeed;
        weaponFXAttach = sword.transform.GetChild(0);
    }

    // Checks for kills during effects
    void HandlemonsterScore(int num, Vector3 pos)
    {
        // Kills only add up while the effect stays active, because any kill scored while the
        // effect is off resets the count to zero.
        if (isInvulnerable)
        {
            invulnMonsterKills++;
        }
        else
        {
            invulnMonsterKills = 0;
        }
        if (mayhem.mayhemActivated == true)
        {
            mayhemMonsterKills++;
            Debug.Log("Mayhem Kill: " + mayhemMonsterKills);
            // For example, three kills during one mayhem activation give counts of 1, 2 and 3, and
            // the third sets the quest flag.
            if (mayhemMonsterKills >= 3)
            {
                qcl.mayhemQuestDone = true;
            }
        }
        else
        {
            mayhemMonsterKills = 0;
        }
    }

	void Start () {
        invulnWindDown = false;

        sword = GameObject.FindGameObjectWithTag("Weapon").GetComponent<RotateSword>();
        weaponFXAttach = sword.transform.GetChild(0);
        currentSpin = sword.OrbitSpeed;

        GetStrings();
	}

    void GetStrings()
    {
        textStrings = GameObject.FindGameObjectWithTag("Dict").GetComponent<DialogContainer>().dialog;
        // TryGetValue leaves retrievedText null when a key is missing, so the label text would
        // then be null.
        textStrings.TryGetValue(2170, out retrievedText);
        resUseText = retrievedText;
        textStrings.TryGetValue(3080, out retrievedText);
        resDoubleText = retrievedText;
    }

    void Update ()
    {
        // Use item 1
        if (InputManager.ActiveDevice.GetControl(InputControlType.Action2))
        {
            // Checked every frame, so input is read continuously rather than through an event.
            inventory.OnPressItem1();
        }

        // Use item 2
        if (InputManager.ActiveDevice.GetControl(InputControlType.Action3))
        {
            inventory.OnPressItem2();
        }
    }

    #region Item Uses

    // Usable Power up effects ---------------
    void UseMayhem()
    {
        qcl.TrackItemCount((int)ItemType.mayhem);
        // The mayhem effect itself runs as a coroutine owned by the MayhemTest component, for five
        // seconds.
        StartCoroutine(mayhem.MayhemCinematic(5f));
    }
    void UseReach()
    {
        sword = GameObject.FindGameObjectWithTag("Weapon").GetComponent<RotateSword>();
        qcl.TrackItemCount((int)ItemType.reach);

        StartCoroutine(ReachTimer(reachTimer));
    }

    void UseSpin()
    {
        sword = GameObject.FindGameObjectWithTag("Weapon").GetComponent<RotateSword>();
        qcl.TrackItemCount((int)ItemType.speedUp);

        if (AppOptions.spinClockwise == false)
        {
            // Spin direction sets the sign. With a base speed of 200 and spinChange 550,
            // counter-clockwise gives 750 and clockwise gives -350.
            newSpin = currentSpin + spinChange;
        }
        else
        {
            newSpin = currentSpin - spinChange;
        }
        spinPotionCount--;

        MasterAudio.PlaySoundAndForget(soundSpinStart);

        if (sword != null)
        {
            // Lerp with t = 1 returns its end value, so the speed jumps straight to newSpin
            // instead of easing.
            sword.OrbitSpeed = Mathf.Lerp(currentSpin, newSpin, 1);
            // The effect is parented to the weapon's first child and zeroed locally, so it follows
            // the weapon tip.
            Transform spawnEffect = PoolBoss.Spawn(spinFX.transform, weaponFXAttach.position, Quaternion.identity, weaponFXAttach);
            spawnEffect.localPosition = Vector3.zero;
            StartParticles(spawnEffect.gameObject);

            StartCoroutine(SpinTimer(spinTimer, spawnEffect));
        }
    }

    void UseInvuln()
    {
        qcl.TrackItemCount((int)ItemType.iFrames);
        qcl.invulnQuestDone = true;
        StartCoroutine(Invulnerability(invulnerabilityTimer));
    }
    void UseHealth()
    {
        qcl.TrackItemCount((int)ItemType.health);
        MasterAudio.PlaySoundAndForget(soundHealthPotion);
        Transform spawnEffect = PoolBoss.SpawnInPool(healFX, player.transform.position, Quaternion.identity);

        spawnEffect.transform.parent = player.transform;

        // The low-health quest is checked against hp before healing, so it counts only a potion
        // drunk at exactly 1 hp.
        if (hscript.hp == 1)
        {
            qcl.lowHealthQuestDone = true;
        }
        hscript.Heal(4);
        qcl.healthPotionUsed = true;
    }
    void UseRes()
    {
        if (resFlashing == false)
        {
            StartCoroutine(ResLabelFlash());
        }
    }
    #endregion

    /// <summary>
    /// Numbers 1 to 6 select mayhem, reach, spin, invulnerability, health and resurrection; any
    /// other value is ignored.
    /// </summary>
    public void ReceiveButtonPress(int item)
    {
        switch (item)
        {
            case 1:
                UseMayhem();
                break;
            case 2:
                UseReach();
                break;
            case 3:
                UseSpin();
                break;
            case 4:
                UseInvuln();
                break;
            case 5:
                UseHealth();
                break;
            case 6:
                UseRes();
                break;
            default:
                break;
        }
    }

    // Resurrection potion flash text --------
    IEnumerator ResLabelFlash()
    {
        Debug.Log("res label");
        // The flag makes UseRes ignore presses while a flash is showing, so flashes never overlap.
        resFlashing = true;
        resNotification.gameObject.SetActive(true);

        if(doubleRes)
        {
            resNotification.Text = resDoubleText;
            // The double text is used once, and later flashes fall back to the single text until
            // doubleRes is set again.
            doubleRes = false;
        }
        else
        {
            resNotification.Text = resUseText;
        }

        // The layout is recomputed so the label fits the text just assigned before it becomes
        // visible.
        resNotification.PerformLayout();

        resFlash.Play();
        yield return new WaitForSeconds(1f);
        resFlash.Stop();

        resNotification.gameObject.SetActive(false);
        resFlashing = false;
    }

    // Spin effect timer ------------
    IEnumerator SpinTimer(float seconds, Transform sfx)
    {
        // Tick down
        while (seconds >= -1)
        {
            if (seconds >= 0 && windDown == false)
            {
                windDown = true;
            }
            seconds -= Time.deltaTime;
            yield return null;
        }

        // Restore speed on wind down
        if (AppOptions.spinClockwise)
        {
            while (sword.OrbitSpeed < currentSpin)
            {
                Debug.Log("Decelerating");
                MasterAudio.PlaySoundAndForget(soundSpinStop);
                sword.OrbitSpeed = Mathf.Lerp(newSpin, currentSpin, 1);
                yield return null;
            }
        }
        else
        {
            while (sword.OrbitSpeed > currentSpin)
            {
                Debug.Log("Decelerating");
                MasterAudio.PlaySoundAndForget(soundSpinStop);
                sword.OrbitSpeed = Mathf.Lerp(newSpin, currentSpin, 1);
                yield return null;
            }
        }
        // Turning off emission lets the existing particles finish, and the one-second wait gives
        // them time before the effect returns to the pool.
        StopParticles(sfx.gameObject);
        yield return new WaitForSeconds(1f);
        PoolBoss.Despawn(sfx);
        yield return null;
    }

    // Reach timer ------------
    IEnumerator ReachTimer(float seconds)
    {
        MasterAudio.PlaySoundAndForget(soundReachStart);
        WeaponStats ws = sword.GetComponent<WeaponStats>();
        // The base radius is captured only by the first active reach. Otherwise a second potion
        // used during the first would save the enlarged radius as its base.
        if (reachActive == 0)
        {
            reachBaseRadius = sword.radius;
        }
        reachActive++;
        float originalRadius = reachBaseRadius;
        StartCoroutine(ReachFX());
        sword.radius = ws.reachOffset;
        // For example, with a 10 second timer and a second potion 3 seconds later, the radius
        // stays enlarged until 13 seconds, when reachActive returns to 0.
        yield return new WaitForSeconds(seconds);
        StartCoroutine(ReachFX());
        MasterAudio.PlaySoundAndForget(soundReachStop);
        reachActive--;
        if (reachActive == 0)
        {
            sword.radius = originalRadius;
        }
        yield return null;
    }

    IEnumerator ReachFX()
    {
        // Runs for three seconds, moving the pooled effect to the player every frame, and is
        // started both when reach begins and when it ends.
        Transform spawnEffect = PoolBoss.SpawnInPool(reachFX.transform, player.transform.position, Quaternion.identity);
        float timer = 3f;
        while (timer >= 0f)
        {
            spawnEffect.position = player.transform.position;
            timer -= Time.deltaTime;
            yield return null;
        }
        PoolBoss.Despawn(spawnEffect);
    }

    void ChangeSwordLength(float newValue)
    {
        Debug.Log("New value: " + newValue);
        Debug.Log("Changing sword length");
        // Only the Y scale changes, so the sword lengthens without widening.
        Vector3 test = sword.transform.localScale;
        test.y = newValue;
        sword.transform.localScale = test;
    }

    // Invulnerability effect timer --------
    IEnumerator Invulnerability(float time)
    {
        MasterAudio.SetGroupVolume(soundInvulnLoop, 1);
        Debug.Log("Time: " + time);
        invulnWindDown = false;
        // The sound coroutine runs independently, so the loop sound starts invulnTime seconds in,
        // even if the effect ends first.
        StartCoroutine(InvulnSounds());
        isInvulnerable = true;
        sword.EngageInvulnerability();
        bool ending = false;
        ParticleSystem[] ps;

        Transform spawnEffect = PoolBoss.Spawn(invulnFX.transform, player.transform.position, Quaternion.identity, player.transform);
        
        ps = spawnEffect.GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < ps.Length; i++)
        {
            ps[i].enableEmission = true;
        }
        // The countdown runs one second past zero. At zero it turns off the effect, emission and
        // sound once, then keeps the particles following the player while they fade.
        while (time >= -1)
        {
            if (time <= 0 && ending == false)
            {
                ending = true;
                ps = spawnEffect.GetComponentsInChildren<ParticleSystem>();
                for (int i = 0; i < ps.Length; i++)
                {
                    ps[i].enableEmission = false;
                }
                isInvulnerable = false;
                StopInvulnSounds();
                sword.EngageInvulnerability();
            }
            time -= Time.deltaTime;
            
            spawnEffect.transform.position = player.transform.position;
            yield return null;
        }
        // One more second passes before the loop sound is stopped outright and the effect is
        // despawned, giving the half-second fade time to finish.
        yield return new WaitForSeconds(1f);
        MasterAudio.StopAllOfSound(soundInvulnLoop);
        PoolBoss.Despawn(spawnEffect);
        yield return null;
    }

    void StopInvulnSounds()
    {
        if (invulnWindDown == false)
        {
            Debug.Log("Fading out invuln sound");

            MasterAudio.FadeOutAllOfSound(soundInvulnLoop, .5f);
            invulnWindDown = true;

        }
    }

    IEnumerator InvulnSounds()
    {
        MasterAudio.PlaySoundAndForget(soundInvulnActivate);
        yield return new WaitForSeconds(invulnTime);
        Debug.Log("Playing invuln sound");
        MasterAudio.PlaySoundAndForget(soundInvulnLoop);
    }

    // Mayhem collisions and raycasts ----------

    RaycastHit2D CheckForCollisions(Vector3 dir)
    {
        RaycastHit2D hit;

        // Casts 25 units from the player along dir, hitting only layer 10. The debug ray has the
        // same length only when dir has length 1.
        hit = Physics2D.Raycast(player.transform.position, dir, 25, layerMask);

        Debug.Log(player.transform.position + " Target: " + dir);
        UnityEngine.Debug.DrawRay(player.transform.position, dir * 25, Color.green, 5);

        return hit;
    }

    /// <summary>
    /// Disables emission on every particle system under the object, including the object itself, so
    /// no new particles appear while existing ones play out.
    /// </summary>
    public void StopParticles(GameObject parentObj)
    {
        ParticleSystem[] ps;
        ps = parentObj.GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < ps.Length; i++)
        {
            ps[i].enableEmission = false;
        }
    }
    public void StartParticles(GameObject parentObj)
    {
        ParticleSystem[] ps;
        ps = parentObj.GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < ps.Length; i++)
        {
            ps[i].enableEmission = true;
        }
    }
}
