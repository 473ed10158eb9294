/*
 * Drives the player character. FixedUpdate turns the input scheme selected by AppOptions.controls
 * into Rigidbody2D forces, with speed clamped on each axis; the scheme is a bot target, the active
 * InControl device, accelerometer tilt or the on-screen touch stick. Update maps controller
 * buttons to SpecialButton and to tutorial actions. SpecialButton fires the ability chosen by
 * AppOptions.playerSpecial, clears specialAvailable, records that ability's delay, and hands
 * block, dash and teleport to coroutines. The inputDevice field is written in FixedUpdate and read
 * when aiming. Dash and teleport clear controlsEnabled to stop steering and set it again when they
 * finish.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;
using InControl;

public class PlayerControl : MonoBehaviour
{
    /// <summary>
    /// Degrees added to the bolt's aim angle in SpecialButton. With the default 45, aiming straight
    /// along +x spawns the bolt rotated 45 degrees.
    /// </summary>
    public int angleFix = 45;
    private bool touchAvailable;
    private Vector2 stickVal;
    private Vector3 mousePos;
    private float mouseDistanceX;
    private float mouseDistanceY;
    public RotateSword rs;
    public GameObject mayhemGuide;
    /// <summary>
    /// Found by the Weapon tag in Start and refreshed on weapon change. Dash reads its RotateSword
    /// and WeaponStats components, so it must point at the current weapon.
    /// </summary>
    private GameObject weapon;
    private GameObject weaponSwap;
    public WeaponList wl;

    public GameObject storeUI;

    /// <summary>
    /// Cleared by every ability branch of SpecialButton. While false, pressing the special button
    /// only plays the whiff sound.
    /// </summary>
    public bool specialAvailable = true;
    /// <summary>
    /// Seconds the weapon stays hidden during a block, compared against the accumulated curTime in
    /// BlockButton.
    /// </summary>
    public float blockTimer;
    public float abilityDelay;
    /// <summary>
    /// Accumulates block time across frames in BlockButton and is reset to zero when the block
    /// ends. Dash uses a local variable with the same name instead.
    /// </summary>
    private float curTime;
    /// <summary>
    /// Set to the selected ability's delay both by SetSpecial and each time an ability fires in
    /// SpecialButton.
    /// </summary>
    public float abilityEnableTimer;

    public float dashForce = 100f;
    public float dashTime = 0.5f;
    public float dashRecoverTime = 0.5f;

    #region Special Ability variables
    public Transform bombPrefab;
    public Transform playerShotPrefab;
    /// <summary>
    /// Static, so it can be read without a reference to this component. The bolt and shot abilities
    /// set it to a point one unit from the player in the aim direction, or to the nearest enemy's
    /// position.
    /// </summary>
    public static Vector3 shotTarget;
    public Transform lightningBolt;
    private Transform player;
    /// <summary>
    /// Supplies the teleportArea rectangle used for random teleport points. It is looked up again
    /// on level change, since the GameField object is found anew.
    /// </summary>
    private WizardTeleportArea field;
    public dfGUIManager manager;
    public Camera uiCam;
    #endregion


    public float abilityQuotient;
    private bool speedChanged;
    private float originalMoveForce;

    public GameObject teleFX;

    public GameObject teleCollider;

    public CircleCollider2D mainCollider;

    public bool controlsEnabled = true;

    public float moveForce = 365f;
    public float moveForceTouch = 365f;
    public float maxSpeed = 5f;


    #region Tilt Controls
    private float h;
    private float v;
    public float accelSmoothingFactor = 0.05f;
    /// <summary>
    /// Resting accelerometer readings averaged by TiltCalibration and subtracted in tilt mode, so
    /// the angle the device was held at counts as neutral.
    /// </summary>
    public static float xCalibration = 0f;
    public static float yCalibration = 0f;
    public float TiltSpeed = 5f;
    public float verticalTiltBias = 1.5f;
    #endregion

    #region Ability Timer variables
    //Ability timers
    public float blockDelay = 3f;
    public float boltDelay = 3f;
    public float lightningDelay = 2f;
    public float shotDelay = 3f;
    public float dashDelay = 5f;
    public float teleDelay = 5f;
    public float bombDelay = 5f;
    #endregion

    #region Teleportation Variables
    public Transform teleportTrigger;
    public Transform teleportFX;
    public Transform teleportFX2;
    public Transform bombFX;
    public Transform dashFX;
    public Transform boltFX;
    public Transform poolBoss;
    public FollowCamera cameraScript;
    public GameObject teleportTarget;
    /// <summary>
    /// True only while BlockButton keeps the weapon hidden.
    /// </summary>
    public static bool blockButton = false;
    #endregion

    private Vector2 touchPos;
    private float tapTimer;
    public float tapTimerDefault = 0.1f;
    /// <summary>
    /// Scale stick input before it becomes force. With the defaults, a full-right stick gives h =
    /// 0.6 and a full-up stick gives v = 0.7.
    /// </summary>
    public float stickDamperMultX = 0.6f;
    public float stickDamperMultY = 0.7f;

    public Vector2 vel;

    #region SFX Variables
    [SoundGroup]
    public string soundBoltFire;
    [SoundGroup]
    public string soundBlockActivate;
    [SoundGroup]
    public string soundBlockHit;
    [SoundGroup]
    public string soundShotFire;
    [SoundGroup]
    public string soundBombDrop;
    [SoundGroup]
    public string soundTeleportOut;
    [SoundGroup]
    public string soundTeleportIn;
    [SoundGroup]
    public string soundDash;
    #endregion
    /// <summary>
    /// Camera smoothing used while teleporting. Telefrag applies it to both axes and restores 8
    /// afterwards.
    /// </summary>
    public float telefragSmooth = 2f;

    [SoundGroup]
    public string abilityWhiff;

    #region InControl variables
    public InControl.TouchManager tm;
    public GameObject stick;
    /// <summary>
    /// Assigned only in FixedUpdate, in controller and touch modes. SpecialButton and Dash read its
    /// Direction to aim.
    /// </summary>
    InputDevice inputDevice;

    public SpecialAbilityUI specialUI;

    public TouchStickControl ts;

    public float sensitivityMult = 1f;

    public Tutorial tutorial;
    #endregion

    public static bool calibratedTilt = false;
    /// <summary>
    /// Set true when a dash starts. Cleared when the Dash coroutine ends, or when the weapon or
    /// ability changes.
    /// </summary>
    public static bool isDashing;

    /// <summary>
    /// Static flags persist across scene loads, so they are reset here first. Scene objects are
    /// then cached by tag, and the initial ability delay is set.
    /// </summary>
    void Start()
    {
        isDashing = false;
        touchAvailable = false;
        blockButton = false;
        DLog.Log("Controls: " + AppOptions.controls);

        originalMoveForce = moveForce;

        player = GameObject.FindGameObjectWithTag("Player").transform;
        weapon = GameObject.FindGameObjectWithTag("Weapon");
        tm = GameObject.FindGameObjectWithTag("InControl").GetComponent<TouchManager>();
        // Takes the second child of the TouchManager object as the on-screen stick. The stick
        // stays visible only in touch mode (controls 3).
        stick = tm.gameObject.transform.GetChild(1).gameObject;
        SetSpecial();
        field = GameObject.FindGameObjectWithTag("GameField").GetComponent<WizardTeleportArea>();
        if (AppOptions.controls != 3)
        {
            stick.SetActive(false);
        }
    }

    /// <summary>
    /// Blocks all steering and ability input gated on controlsEnabled. The touch stick is hidden
    /// only when the caller asks for invisibility and touch mode is active.
    /// </summary>
    public void DisableControls(bool visible)
    {
        controlsEnabled = false;
        if (!visible && AppOptions.controls == 3)
        {
            stick.SetActive(false);
        }
    }


    /// <summary>
    /// Also clears PlayerHealth.playerIsDead, so calling this marks the player alive again. The
    /// stick's visibility is re-derived from the control mode.
    /// </summary>
    public void EnableControls()
    {
        PlayerHealth.playerIsDead = false;
        DLog.Log("Controls enabled");
        if (AppOptions.controls == 3)
        {
            stick.SetActive(true);
        }
        else
        {
            stick.SetActive(false);
        }
        controlsEnabled = true;
    }

    /// <summary>
    /// Subscriptions are paired with OnDisable. The events are static, so unsubscribing stops them
    /// from holding and calling a disabled component.
    /// </summary>
    void OnEnable()
    {
        GameEvents.weaponChangeEvent += HandleWeaponChange;
        GameEvents.abilityChangeEvent += HandleAbilityChange;
        GameEvents.levelChangeTo += HandleLevelChange;
    }

    void OnDisable()
    {
        GameEvents.weaponChangeEvent -= HandleWeaponChange;
        GameEvents.abilityChangeEvent -= HandleAbilityChange;
        GameEvents.levelChangeTo -= HandleLevelChange;
    }

    /// <summary>
    /// Refreshes the cached weapon so Dash acts on the newly equipped object rather than the old
    /// one.
    /// </summary>
    void HandleWeaponChange(int specialNum)
    {
        isDashing = false;
        weapon = GameObject.FindGameObjectWithTag("Weapon");
    }

    void HandleAbilityChange(int specialNum)
    {
        isDashing = false;
        DLog.Log("PlayerControl.cs handling ability change");
        SetSpecial();
    }

    /// <summary>
    /// Maps playerSpecial 1 to 6 onto block, bolt, shot, bomb, dash and teleport delays. Any other
    /// value leaves both timers unchanged.
    /// </summary>
    public void SetSpecial()
    {
        switch (AppOptions.playerSpecial)
        {
            case 1:
                abilityDelay = blockDelay;
                abilityEnableTimer = blockDelay;
                break;

            case 2:
                abilityDelay = boltDelay;
                abilityEnableTimer = boltDelay;
                break;

            case 3:
                abilityDelay = shotDelay;
                abilityEnableTimer = shotDelay;
                break;

            case 4:
                abilityDelay = bombDelay;
                abilityEnableTimer = bombDelay;
                break;

            case 5:
                abilityDelay = dashDelay;
                abilityEnableTimer = dashDelay;
                break;

            case 6:
                abilityDelay = teleDelay;
                abilityEnableTimer = teleDelay;
                break;
        }
    }

    public void CalibrateTiltInput()
    {
        StartCoroutine(TiltCalibration());
    }

    /// <summary>
    /// Samples the normalized accelerometer once per frame for 10 frames, then stores the averages.
    /// For example, x readings summing to 1.5 give xCalibration = 0.15, which tilt mode subtracts
    /// from every later reading.
    /// </summary>
    public IEnumerator TiltCalibration()
    {
        DLog.Log("x: " + Input.acceleration.normalized.x + " y: " + Input.acceleration.normalized.y);
        int i = 0;
        float[] x = new float[10];
        float[] y = new float[10];
        float xSum = 0;
        float ySum = 0;
        while (i < 10)
        {
            x[i] = Input.acceleration.normalized.x;
            y[i] = Input.acceleration.normalized.y;
            i++;
            yield return null;
        }

        for(int j = 0; j < 10; j++)
        {
            xSum += x[j];
            ySum += y[j];
        }
        xCalibration = xSum / 10;
        yCalibration = ySum / 10;
        DLog.Log("Avg x: " + xCalibration + " Avg y: " + yCalibration);
        yield return null;
    }


    /// <summary>
    /// Button handling here is for controller mode only; touch and tilt modes trigger abilities
    /// elsewhere.
    /// </summary>
    void Update()
    {
        #region Button controls for console
        if (AppOptions.controls == 1 && controlsEnabled)
        {
            // Action1 or RightTrigger fires the ability during unpaused play, and RightTrigger
            // alone also does so in the tutorial. While a button is held, SpecialButton is called
            // every frame; once the ability is spent, further calls just play the whiff sound.
            if (((InputControl)InputManager.ActiveDevice.GetControl(InputControlType.Action1) && GameplayManager.inGame && !pauseButton.isPaused)
                || ((InputControl)InputManager.ActiveDevice.GetControl(InputControlType.RightTrigger) && GameplayManager.inGame && !pauseButton.isPaused)
                || ((InputControl)InputManager.ActiveDevice.GetControl(InputControlType.RightTrigger) && Tutorial.inTutorial))
            {
                DLog.Log("Fire1 pressed");
                SpecialButton();
            }
            else if((InputControl)InputManager.ActiveDevice.GetControl(InputControlType.RightBumper) && Tutorial.inTutorial)
            {
                if(tutorial.abilityButton.IsVisible)
                {
                    tutorial.OnAbilityBtnHit();
                }
            }
            else if((InputControl)InputManager.ActiveDevice.GetControl(InputControlType.Command) && Tutorial.inTutorial)
            {
                if(tutorial.exitButton.IsVisible)
                {
                    tutorial.OnExitBtnHit();
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Linear scan keeping the closest object tagged Enemy. With no enemies, it returns a point
    /// about one unit from the player in a random direction, so callers always get a target.
    /// </summary>
    Vector3 PickNearestEnemy()
    {
        DLog.Log("Picking nearest enemy");
        GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
        GameObject nearestEnemy = null;
        float distance = Mathf.Infinity;
        if (enemies.Length > 0)
        {
            foreach (GameObject e in enemies)
            {
                float unitDist = Vector3.Distance(e.transform.position, this.transform.position);
                if (unitDist < distance)
                {
                    nearestEnemy = e;
                    distance = unitDist;
                }
            }
            return nearestEnemy.transform.position;
        }
        else
        {
            DLog.Log("No enemies nearby");
            return transform.position + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0).normalized;
        }
    }

    public void AbilityWhiff()
    {
        MasterAudio.PlaySoundAndForget(abilityWhiff);
    }

    /// <summary>
    /// Aiming for bolt and shot takes the first available source: stick direction (not in tilt
    /// mode), then current velocity, then the nearest enemy. Directions are converted into the
    /// player's local space before being normalized.
    /// </summary>
    public void SpecialButton()
    {
        DLog.Log("Pressing special button with special case: " + AppOptions.playerSpecial);
        if (!specialAvailable)
        {
            DLog.Log("Special not available");
            MasterAudio.PlaySoundAndForget(abilityWhiff);
        }
        else
        {
            switch (AppOptions.playerSpecial)
            {
                case 1:
                    DLog.Log("Block button");
                    MasterAudio.PlaySoundAndForget(soundBlockActivate);
                    specialAvailable = false;
                    StartCoroutine(BlockButton());
                    abilityEnableTimer = blockDelay;
                    specialUI.AbilityToggle();
                    break;

                case 2:
                    DLog.Log("Case 2");
                    specialAvailable = false;
                    // Tilt mode skips the stick check because its inputDevice is never assigned.
                    if (AppOptions.controls != 2)
                    {
                        //If there's a direction to shoot to (touch input and keyboard only), shoot in that direction
                        if (inputDevice.Direction.X != 0 || inputDevice.Direction.Y != 0)
                        {
                            Vector2 dir = new Vector2(inputDevice.Direction.X, inputDevice.Direction.Y);
                            //Versus Gyro, joystick and keyboard direction is based on transform.
                            dir = (Vector2)this.transform.InverseTransformDirection(dir);
                            // Target is one unit from the player along the aim direction.
                            shotTarget = transform.position + (Vector3)dir.normalized;
                        }
                        //Else (gyro said works off rigidbody velocity), based on direction the player is moving in
                        else if (GetComponent<Rigidbody2D>().velocity != Vector2.zero)
                        {
                            Vector2 dir = GetComponent<Rigidbody2D>().velocity;
                            dir = this.transform.InverseTransformDirection(dir);
                            shotTarget = transform.position + (Vector3)dir.normalized;
                        }
                        //Else, based on closest enemy
                        else
                        {
                            shotTarget = PickNearestEnemy();
                        }
                    }
                    //Gyro movement = shoot in newtonian motion direction
                    else
                    {
                        if (GetComponent<Rigidbody2D>().velocity != Vector2.zero)
                        {
                            Vector2 dir = GetComponent<Rigidbody2D>().velocity;
                            dir = this.transform.InverseTransformDirection(dir);
                            shotTarget = transform.position + (Vector3)dir.normalized;
                        }
                        //Else, based on closest enemy
                        else
                        {
                            shotTarget = PickNearestEnemy();
                        }
                    }
                    // Aim angle from the player toward the target. For example, a target due north
                    // gives atan2 = 90 degrees, so the bolt is rotated 90 + angleFix.
                    Vector3 diff = (shotTarget - player.position).normalized;
                    float angleL = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg + angleFix;
                    // The bolt and its effect are parented to the player, so they move with it.
                    Transform lightning = PoolBoss.Spawn(lightningBolt, transform.position, Quaternion.Euler(0f, 0f, angleL), transform);
                    MasterAudio.PlaySoundAndForget(soundBoltFire);
                    PoolBoss.Spawn(boltFX, lightning.transform.position, lightning.transform.localRotation, transform);
                    abilityEnableTimer = boltDelay;
                    specialUI.AbilityToggle();
                    break;

                case 3:
                    specialAvailable = false;
                    if (AppOptions.controls != 2)
                    {
                        //If there's a direction to shoot to (touch input and keyboard only), shoot in that direction
                        if (inputDevice.Direction.X != 0 || inputDevice.Direction.Y != 0)
                        {
                            Vector2 dir = new Vector2(inputDevice.Direction.X, inputDevice.Direction.Y);
                            //Versus Gyro, joystick and keyboard direction is based on transform.
                            dir = (Vector2)this.transform.InverseTransformDirection(dir);
                            shotTarget = transform.position + (Vector3)dir.normalized;
                        }
                        //Else (gyro said works off rigidbody velocity), based on direction the player is moving in
                        else if (GetComponent<Rigidbody2D>().velocity != Vector2.zero)
                        {
                            Vector2 dir = GetComponent<Rigidbody2D>().velocity;
                            dir = this.transform.InverseTransformDirection(dir);
                            shotTarget = transform.position + (Vector3)dir.normalized;
                        }
                        //Else, based on closest enemy
                        else
                        {
                            shotTarget = PickNearestEnemy();
                        }
                    }
                    //Gyro movement = shoot in newtonian motion direction
                    else
                    {
                        if (GetComponent<Rigidbody2D>().velocity != Vector2.zero)
                        {
                            Vector2 dir = GetComponent<Rigidbody2D>().velocity;
                            dir = this.transform.InverseTransformDirection(dir);
                            shotTarget = transform.position + (Vector3)dir.normalized;
                        }
                        //Else, based on closest enemy
                        else
                        {
                            shotTarget = PickNearestEnemy();
                        }
                    }
                    abilityEnableTimer = shotDelay;
                    MasterAudio.PlaySoundAndForget(soundShotFire);
                    // The shot spawns unrotated at the player; its heading is available only
                    // through the static shotTarget.
                    PoolBoss.SpawnInPool(playerShotPrefab, transform.position, Quaternion.identity);
                    specialUI.AbilityToggle();
                    break;

                case 4:
                    specialAvailable = false;
                    abilityEnableTimer = bombDelay;
                    MasterAudio.PlaySoundAndForget(soundBombDrop);
                    // Effect and bomb both spawn at the player's current position.
                    PoolBoss.SpawnInPool(bombFX, transform.position, Quaternion.identity);
                    PoolBoss.SpawnInPool(bombPrefab, transform.position, Quaternion.identity);
                    specialUI.AbilityToggle();
                    break;

                case 5:
                    // Set here before the coroutine starts; the Dash coroutine clears it when it
                    // finishes.
                    isDashing = true;
                    specialAvailable = false;
                    abilityEnableTimer = dashDelay;
                    MasterAudio.PlaySoundAndForget(soundDash);
                    StartCoroutine(Dash(dashForce));
                    specialUI.AbilityToggle();
                    break;

                case 6:
                    specialAvailable = false;
                    abilityEnableTimer = teleDelay;
                    // Telefrag disables controls and collision for about 1.8 seconds.
                    StartCoroutine(Telefrag());
                    specialUI.AbilityToggle();
                    break;
            }
        }
    }

    /// <summary>
    /// Hides the weapon's sprite and collider until curTime passes blockTimer, then restores both.
    /// The weapon is looked up again here, so a recent weapon change is respected.
    /// </summary>
    IEnumerator BlockButton()
    {
        blockButton = true;
        weapon = GameObject.FindGameObjectWithTag("Weapon");
        SpriteRenderer sr = weapon.GetComponent<SpriteRenderer>();
        BoxCollider2D box = weapon.GetComponent<BoxCollider2D>();
        sr.enabled = false;
        box.enabled = false;
        DLog.Log("Weapon name: " + weapon.name + " SR enabled: " + sr.enabled + " Box enabled: " + box.enabled);
        // Time is counted per frame with Time.deltaTime, so the block lasts about blockTimer
        // seconds regardless of frame rate.
        while (curTime <= blockTimer)
        {
            curTime += Time.deltaTime;
            yield return null;
        }
        sr.enabled = true;
        box.enabled = true;
        curTime = 0;
        blockButton = false;
    }

    /// <summary>
    /// Teleports to a chosen point. Fade to black (0.5 s), fade to clear while the camera pans to
    /// the target (0.3 s), move the player there, then fade back to white (1 s). Steering and the
    /// main collider stay off for the whole sequence.
    /// </summary>
    IEnumerator Telefrag()
    {
        Vector2 portTarget = PickTeleportPoint();
        teleportTarget.transform.position = portTarget;
        controlsEnabled = false;
        cameraScript.xSmooth = telefragSmooth;
        cameraScript.ySmooth = telefragSmooth;
        // With the collider off, the player cannot be hit or pushed while invisible. Zeroing the
        // velocity stops any drift before the move.
        mainCollider.enabled = false;
        GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
        MasterAudio.PlaySoundAndForget(soundTeleportOut);
        PoolBoss.SpawnInPool(teleportFX, transform.position, Quaternion.identity);
        PoolBoss.SpawnInPool(teleportFX2, transform.position, Quaternion.identity);
        iTween.ColorTo(this.gameObject, iTween.Hash("color", Color.black, "time", 0.5f, "includechildren", false));
        yield return new WaitForSeconds(0.5f);
        iTween.ColorTo(this.gameObject, iTween.Hash("color", Color.clear, "time", 0.5f, "includechildren", false));
        cameraScript.ChangeTarget(teleportTarget.transform);
        // The wait is shorter than the 0.5 s fade, so the move happens while the fade to clear is
        // still running.
        yield return new WaitForSeconds(0.3f);
        // The trigger is placed at the destination, the same point the player lands on.
        PoolBoss.SpawnInPool(teleportTrigger, portTarget, Quaternion.identity);
        transform.position = portTarget;
        MasterAudio.PlaySoundAndForget(soundTeleportIn);
        PoolBoss.SpawnInPool(teleportFX, transform.position, Quaternion.identity);
        PoolBoss.SpawnInPool(teleportFX2, transform.position, Quaternion.identity);
        Hashtable ht1 = new Hashtable();
        ht1.Add("x", 0.25f);
        ht1.Add("y", 0.25f);
        ht1.Add("time", 1f);
        iTween.ColorTo(this.gameObject, iTween.Hash("color", Color.white, "time", 1f, "includechildren", false));
        yield return new WaitForSeconds(1f);
        // Restores tight camera following on the player before handing control back.
        cameraScript.xSmooth = 8;
        cameraScript.ySmooth = 8;
        cameraScript.ChangeTarget(this.transform);
        controlsEnabled = true;
        mainCollider.enabled = true;
        yield return null;
    }

    /// <summary>
    /// The weapon stops rotating and is snapped to point at the dash target. The body is then
    /// driven toward a point two units along the aim direction, or toward the nearest enemy, for up
    /// to dashTime seconds. Afterwards the particles fade, and rotation and controls are restored.
    /// </summary>
    IEnumerator Dash(float dashForce)
    {
        RotateSword rs = weapon.GetComponent<RotateSword>();
        WeaponStats ws = weapon.GetComponent<WeaponStats>();
        rs.rotating = false;
        controlsEnabled = false;
        Vector3 dashTarget = Vector3.zero;
        if (AppOptions.controls != 2)
        {
            //If there's a direction to dash to (touch input and keyboard only), dash in that direction
            if (inputDevice.Direction.X != 0 || inputDevice.Direction.Y != 0)
            {
                Vector2 moveDir = new Vector2(inputDevice.Direction.X, inputDevice.Direction.Y);
                //Versus Gyro, joystick and keyboard direction is based on transform.
                moveDir = (Vector2)transform.InverseTransformDirection(moveDir);
                // Dash target is two units along the normalized aim direction.
                dashTarget = transform.position + (Vector3)moveDir.normalized * 2;
            }
            //Else (gyro said works off rigidbody velocity), based on direction the player is moving in
            else if (GetComponent<Rigidbody2D>().velocity != Vector2.zero)
            {
                Vector2 moveDir = GetComponent<Rigidbody2D>().velocity;
                moveDir = transform.InverseTransformDirection(moveDir);
                dashTarget = transform.position + (Vector3)moveDir.normalized * 2;
            }
            //Else, based on closest enemy
            else
            {
                dashTarget = PickNearestEnemy();
            }
        }
        //Gyro movement = dash in newtonian motion direction
        else
        {
            if (GetComponent<Rigidbody2D>().velocity != Vector2.zero)
            {
                Vector2 moveDir = GetComponent<Rigidbody2D>().velocity;
                moveDir = transform.InverseTransformDirection(moveDir);
                dashTarget = transform.position + (Vector3)moveDir.normalized * 2;
            }
            //Else, based on closest enemy
            else
            {
                dashTarget = PickNearestEnemy();
            }
        }
        Vector3 dir = (dashTarget - player.position).normalized;
        // Subtracting 90 degrees makes the weapon's local up face the target. For example, aiming
        // along +x gives -90 degrees, so newPos = (px + r, py): the weapon sits radius r to the
        // right at z = -1.
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90;
        Vector3 newPos = new Vector3(player.position.x - ws.radius * Mathf.Sin(angle * Mathf.Deg2Rad), player.position.y + ws.radius * Mathf.Cos(angle * Mathf.Deg2Rad), -1);
        weapon.transform.position = newPos;
        weapon.transform.localEulerAngles = new Vector3(0, 0, angle);
        GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
        // Heading is taken from the weapon's right vector after the snap, so RotateSword is synced
        // to the new orientation.
        float heading = Mathf.Atan2(weapon.transform.right.y, weapon.transform.right.x) * Mathf.Rad2Deg;
        rs.CheckHeading(heading);
        // The trail is parented to the player, so it follows the dash.
        Transform dfx = PoolBoss.Spawn(dashFX, transform.position, Quaternion.Euler(0f, 0f, angle), transform);
        float curTime = 0;
        while (curTime <= dashTime)
        {
            // Velocity is proportional to the remaining distance. For example, 2 units away with
            // dashForce 100 gives 200 units per second, easing off as the player nears the target.
            GetComponent<Rigidbody2D>().velocity = (dashTarget - transform.position) * dashForce;
            curTime += Time.deltaTime;

            // Zero velocity means the player is exactly on the target, so the dash ends early.
            if (GetComponent<Rigidbody2D>().velocity == Vector2.zero)
            {
                break;
            }

            yield return null;
        }

        // The recovery wait applies only when the dash ran out of time while the player was still
        // moving.
        if (GetComponent<Rigidbody2D>().velocity != Vector2.zero)
        {
            yield return new WaitForSeconds(dashRecoverTime);
        }
        StartCoroutine(KillParticles(dfx));
        rs.rotating = true;
        controlsEnabled = true;
        isDashing = false;
        yield return null;

    }

    /// <summary>
    /// After 0.1 s, and for as long as controls stay disabled, this pushes the body opposite to dir
    /// at a quarter of dashForce whenever it has come to rest.
    /// </summary>
    IEnumerator KeepDashing(Vector3 dir)
    {
        yield return new WaitForSeconds(0.1f);
        while (!controlsEnabled)
        {
            if (GetComponent<Rigidbody2D>().velocity == Vector2.zero)
            {
                DLog.Log("Zero");
                GetComponent<Rigidbody2D>().AddForce(-dir * dashForce * 0.25f);
            }
            yield return null;
        }
    }

    /// <summary>
    /// Stops emission so live particles can finish over 3 seconds instead of vanishing. The object
    /// is then detached from the player back under poolBoss.
    /// </summary>
    IEnumerator KillParticles(Transform fx)
    {
        ParticleSystem[] ps = fx.GetComponentsInChildren<ParticleSystem>();

        for (int i = 0; i < ps.Length; i++)
        {
            ps[i].enableEmission = false;
        }

        yield return new WaitForSeconds(3);

        fx.parent = poolBoss;

        for (int j = 0; j < ps.Length; j++)
        {
            // Emission is turned back on before despawning, so the pooled object emits when it is
            // spawned again.
            ps[j].enableEmission = true;
        }

        PoolBoss.Despawn(fx.transform);
    }

    /// <summary>
    /// Picks one of three equally likely modes: a random enemy, a random object tagged Breakable,
    /// or a random point in the teleport area. Either tag mode falls back to a random point when
    /// none are found.
    /// </summary>
    Vector3 PickTeleportPoint()
    {
        // The integer overload excludes the upper bound, so cond is 0, 1 or 2.
        int cond = Random.Range(0, 3);
        Vector3 pos = Vector3.zero;
        switch (cond)
        {
            case 0:
                DLog.Log("Teleporting to enemy");
                GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
                if (enemies.Length == 0)
                {
                    pos = PickRandomPoint();
                    break;
                }
                else
                {
                    pos = enemies[Random.Range(0, enemies.Length)].transform.position;
                    break;
                }

            case 1:
                DLog.Log("Teleporting to breakable");
                GameObject[] breakables = GameObject.FindGameObjectsWithTag("Breakable");
                if (breakables.Length == 0)
                {
                    pos = PickRandomPoint();
                    break;
                }
                else
                {
                    pos = breakables[Random.Range(0, breakables.Length)].transform.position;
                    break;
                }
            case 2:
                DLog.Log("Teleporting to random");
                pos.x = Random.Range(field.teleportArea.xMin, field.teleportArea.xMax);
                pos.y = Random.Range(field.teleportArea.yMin, field.teleportArea.yMax);
                pos.z = -1f;
                break;
        }

        return pos;
    }

    /// <summary>
    /// Uniform point inside field.teleportArea at z = -1, the depth the player uses elsewhere.
    /// </summary>
    Vector3 PickRandomPoint()
    {
        Vector3 pos = Vector3.zero;
        pos.x = Random.Range(field.teleportArea.xMin, field.teleportArea.xMax);
        pos.y = Random.Range(field.teleportArea.yMin, field.teleportArea.yMax);
        pos.z = -1f;
        return pos;
    }

    /// <summary>
    /// Each level supplies its own GameField, so the teleport area is looked up again.
    /// </summary>
    void HandleLevelChange(int id)
    {
        field = GameObject.FindGameObjectWithTag("GameField").GetComponent<WizardTeleportArea>();
    }

    //Moved calculations into here so that the speed is better enforced.
    void FixedUpdate()
    {
        // Only one mode runs per step. The bot flag takes precedence over AppOptions.controls.
        if (controlsEnabled)
        {
            if (AppOptions.enableBotStat)
            {
                if (TestingBot.enemyTarget != null)
                {
                    mousePos = TestingBot.targetPoint;
                    mousePos.z = -1f;
                    mouseDistanceX = mousePos.x - transform.position.x;
                    mouseDistanceY = mousePos.y - transform.position.y;
                    Rigidbody2D rb = GetComponent<Rigidbody2D>();
                    // Steers toward the bot's target point, with force proportional to distance.
                    // For example, 10 units to the right gives h = 2.
                    h = mouseDistanceX / 5;
                    v = mouseDistanceY / 4;

                    // Force is added only while input times velocity is below maxSpeed. Opposing
                    // input always pushes, and with h = 0.5 and velocity.x = 12 the product is 6,
                    // so no force is added.
                    if (h * rb.velocity.x < maxSpeed)
                        rb.AddForce(Vector2.right * h * moveForceTouch * sensitivityMult);

                    if (v * rb.velocity.y < maxSpeed)
                        rb.AddForce(Vector2.up * v * moveForceTouch * sensitivityMult);

                    // Hard clamp per axis, keeping the sign. For example, velocity.x = -7 with
                    // maxSpeed 5 becomes -5.
                    if (Mathf.Abs(rb.velocity.x) > maxSpeed)
                        rb.velocity = new Vector2(Mathf.Sign(rb.velocity.x) * maxSpeed, rb.velocity.y);

                    if (Mathf.Abs(rb.velocity.y) > maxSpeed)
                        rb.velocity = new Vector2(rb.velocity.x, Mathf.Sign(rb.velocity.y) * maxSpeed);
                }
            }
            else if (AppOptions.controls == 1)
            {
                // When the active device is the touch device, this returns, leaving the body
                // coasting, because touch input is handled in controls mode 3.
                inputDevice = InputManager.ActiveDevice;

                //If the active device is touch input don't do anything.
                if (inputDevice == TouchManager.Device)
                {
                    return;
                }
                h = inputDevice.Direction.X * stickDamperMultX;
                v = inputDevice.Direction.Y * stickDamperMultY;

                if (h * GetComponent<Rigidbody2D>().velocity.x < maxSpeed)
                    GetComponent<Rigidbody2D>().AddForce(Vector2.right * h * moveForce * sensitivityMult);

                if (v * GetComponent<Rigidbody2D>().velocity.y < maxSpeed)
                    GetComponent<Rigidbody2D>().AddForce(Vector2.up * v * moveForce * sensitivityMult);

                if (Mathf.Abs(GetComponent<Rigidbody2D>().velocity.x) > maxSpeed)
                    GetComponent<Rigidbody2D>().velocity = new Vector2(Mathf.Sign(GetComponent<Rigidbody2D>().velocity.x) * maxSpeed, GetComponent<Rigidbody2D>().velocity.y);

                if (Mathf.Abs(GetComponent<Rigidbody2D>().velocity.y) > maxSpeed)
                    GetComponent<Rigidbody2D>().velocity = new Vector2(GetComponent<Rigidbody2D>().velocity.x, Mathf.Sign(GetComponent<Rigidbody2D>().velocity.y) * maxSpeed);
            }
            else if (AppOptions.controls == 2)
            {
                // Tilt input is measured relative to the calibrated rest position.
                h = Input.acceleration.normalized.x - xCalibration;
                v = Input.acceleration.normalized.y - yCalibration;

                // Inside FixedUpdate, Time.deltaTime is the fixed step. For example, a 0.2 tilt
                // gives 0.2 × 0.02 × 5 = 0.02 horizontally, and vertical input is further
                // multiplied by verticalTiltBias (1.5).
                h *= Time.deltaTime;
                h *= TiltSpeed;
                v *= Time.deltaTime;
                v *= TiltSpeed;
                v *= verticalTiltBias;


                if (h * GetComponent<Rigidbody2D>().velocity.x < maxSpeed)
                    GetComponent<Rigidbody2D>().AddForce(Vector2.right * h * moveForce * sensitivityMult);

                if (v * GetComponent<Rigidbody2D>().velocity.y < maxSpeed)
                    GetComponent<Rigidbody2D>().AddForce(Vector2.up * v * moveForce * sensitivityMult);

                if (Mathf.Abs(GetComponent<Rigidbody2D>().velocity.x) > maxSpeed)
                    GetComponent<Rigidbody2D>().velocity = new Vector2(Mathf.Sign(GetComponent<Rigidbody2D>().velocity.x) * maxSpeed, GetComponent<Rigidbody2D>().velocity.y);

                if (Mathf.Abs(GetComponent<Rigidbody2D>().velocity.y) > maxSpeed)
                    GetComponent<Rigidbody2D>().velocity = new Vector2(GetComponent<Rigidbody2D>().velocity.x, Mathf.Sign(GetComponent<Rigidbody2D>().velocity.y) * maxSpeed);
            }
            else if (AppOptions.controls == 3)
            {
                
                // Touch mode reads the on-screen stick device directly, whichever device is
                // active.
                inputDevice = (TouchManager.Device);

                h = inputDevice.Direction.X * stickDamperMultX;
                v = inputDevice.Direction.Y * stickDamperMultY;

                if (h * GetComponent<Rigidbody2D>().velocity.x < maxSpeed)
                    GetComponent<Rigidbody2D>().AddForce(Vector2.right * h * moveForce * sensitivityMult);

                if (v * GetComponent<Rigidbody2D>().velocity.y < maxSpeed)
                    GetComponent<Rigidbody2D>().AddForce(Vector2.up * v * moveForce * sensitivityMult);

                if (Mathf.Abs(GetComponent<Rigidbody2D>().velocity.x) > maxSpeed)
                    GetComponent<Rigidbody2D>().velocity = new Vector2(Mathf.Sign(GetComponent<Rigidbody2D>().velocity.x) * maxSpeed, GetComponent<Rigidbody2D>().velocity.y);

                if (Mathf.Abs(GetComponent<Rigidbody2D>().velocity.y) > maxSpeed)
                    GetComponent<Rigidbody2D>().velocity = new Vector2(GetComponent<Rigidbody2D>().velocity.x, Mathf.Sign(GetComponent<Rigidbody2D>().velocity.y) * maxSpeed);
            }
        }
    }
}
