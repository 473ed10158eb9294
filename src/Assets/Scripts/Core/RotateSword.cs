/*
 * Orbits this object around its parent character and picks the character's sprite from the orbit
 * angle. Start caches the parent's SpriteRenderer, spin speed and radius from WeaponStats and
 * loads a gender sprite sheet; each Update while rotating turns the object about the character,
 * eases it to the set radius, computes heading and calls CheckHeading, which chooses one of
 * sixteen direction sprites in normal, blocking or invulnerable form. LateUpdate then swaps that
 * sprite for the same-named one in the loaded sheet. Static gender and weapon events, subscribed
 * while enabled, reload the sheet or the WeaponStats reference.
 */
using System.Collections;
using UnityEngine;

public class RotateSword : MonoBehaviour
{
    /// <summary>
    /// Cleared by testRotation when its turn finishes.
    /// </summary>
    public bool testRotate = true;
    /// <summary>
    /// When true, each OnEnable reloads the gender sprite sheet.
    /// </summary>
    public bool checkOnEnable;

    /// <summary>
    /// Degrees per second passed to RotateAround in Update; Start overwrites it from ws.defaultSpin
    /// when that is positive, negated when AppOptions.spinClockwise is set.
    /// </summary>
    public float OrbitSpeed;

    protected GameObject character;
    protected SpriteRenderer sr;

    /// <summary>
    /// Sixteen direction sprites for the normal and blocking states; the half variants cover the
    /// in-between 22.5° steps, sitting nearer the first-named direction, so uprighthalf lies
    /// between up and upright.
    /// </summary>
    public Sprite up;
    public Sprite upright;
    public Sprite right;
    public Sprite downright;
    public Sprite down;
    public Sprite downleft;
    public Sprite left;
    public Sprite upleft;
    public Sprite downrighthalf;
    public Sprite rightdownhalf;
    public Sprite rightuphalf;
    public Sprite uprighthalf;
    public Sprite uplefthalf;
    public Sprite leftuphalf;
    public Sprite leftdownhalf;
    public Sprite downlefthalf;

    /// <summary>
    /// Overlay sprites for blockSprite, matched one-to-one with the plain set and shown only in the
    /// blocking branch of CheckHeading.
    /// </summary>
    public Sprite upS;
    public Sprite uprightS;
    public Sprite rightS;
    public Sprite downrightS;
    public Sprite downS;
    public Sprite downleftS;
    public Sprite leftS;
    public Sprite upleftS;
    public Sprite downrighthalfS;
    public Sprite rightdownhalfS;
    public Sprite rightuphalfS;
    public Sprite uprighthalfS;
    public Sprite uplefthalfS;
    public Sprite leftuphalfS;
    public Sprite leftdownhalfS;
    public Sprite downlefthalfS;

    /// <summary>
    /// Invulnerable sprites used when AppOptions.bGlobalIsMale is true.
    /// </summary>
    public Sprite upI;
    public Sprite uprightI;
    public Sprite rightI;
    public Sprite downrightI;
    public Sprite downI;
    public Sprite downleftI;
    public Sprite leftI;
    public Sprite upleftI;

    /// <summary>
    /// Female counterparts of the invulnerable set, used when AppOptions.bGlobalIsMale is false.
    /// </summary>
    public Sprite upIF;
    public Sprite uprightIF;
    public Sprite rightIF;
    public Sprite downrightIF;
    public Sprite downIF;
    public Sprite downleftIF;
    public Sprite leftIF;
    public Sprite upleftIF;

    public Sprite downrighthalfI;
    public Sprite rightdownhalfI;
    public Sprite rightuphalfI;
    public Sprite uprighthalfI;
    public Sprite uplefthalfI;
    public Sprite leftuphalfI;
    public Sprite leftdownhalfI;
    public Sprite downlefthalfI;

    public Sprite downrighthalfIF;
    public Sprite rightdownhalfIF;
    public Sprite rightuphalfIF;
    public Sprite uprighthalfIF;
    public Sprite uplefthalfIF;
    public Sprite leftuphalfIF;
    public Sprite leftdownhalfIF;
    public Sprite downlefthalfIF;

    /// <summary>
    /// Gates all motion and sprite selection in Update.
    /// </summary>
    public bool rotating;
    /// <summary>
    /// Angle of transform.right from world +x in degrees, -180 to 180, refreshed on each rotating
    /// frame and by testRotation.
    /// </summary>
    public float heading;
    /// <summary>
    /// Target distance from the character; Start takes it from ws.radius unless that is zero.
    /// </summary>
    public float radius;
    /// <summary>
    /// Units per second at which Update moves the object toward radius.
    /// </summary>
    public float radiusSpeed = 0.5f;
    Vector3 desiredPosition;

    public float blockTimer;
    float curTime;
    public float angularSpeed;

    /// <summary>
    /// Angle used by testRotation, kept as heading + 180 so it runs from 0 to 360.
    /// </summary>
    float currentRotationAngle;
    Transform rotationPivotTransform;
    Vector3 rotationAxis;
    public WeaponStats ws;
    /// <summary>
    /// Forces the blocking visuals in CheckHeading even when PlayerControl.blockButton is not held.
    /// </summary>
    public bool hijackBlockButton;

    public int counterSpin;
    
    /// <summary>
    /// Separate renderer for the block overlay; enabled only in the blocking branch of
    /// CheckHeading.
    /// </summary>
    public SpriteRenderer blockSprite;
    Vector3 flippedScale = new Vector3(-1f, -1f, 1f);

    /// <summary>
    /// Toggled by EngageInvulnerability; when true it takes priority over blocking in CheckHeading.
    /// </summary>
    public bool isInvulnerable;
    public string spriteSheetName;
    /// <summary>
    /// Sprites loaded from Resources under Characters/ plus the sheet name; LateUpdate looks up
    /// sr.sprite's name here.
    /// </summary>
    private Sprite[] subSprites;

    /// <summary>
    /// MasterAudio sound group name, played by CheckHeading as the normal spin passes the up band.
    /// </summary>
    [DarkTonic.MasterAudio.SoundGroup]
    public string ambientSpinSound;
    
    // Use this for initialization
    void Start()
    {
        // Puts the overlay on the sorting layer named Top, which sets its draw order against the
        // character.
        blockSprite.GetComponent<SpriteRenderer>().sortingLayerName = "Top";
        
        // A zero ws.radius keeps the inspector radius.
        if (ws.radius != 0)
        {
            radius = ws.radius;
        }
        blockSprite.enabled = false;
        // Requires a parent: the orbit centre and the SpriteRenderer that CheckHeading and
        // LateUpdate write both belong to it, not to this object.
        character = transform.parent.gameObject;
        sr = character.GetComponent<SpriteRenderer>();
        DLog.Log("SR name: " + sr.transform.name);
        currentRotationAngle = 0;
        // Fixed here, overriding any inspector value; testRotation derives its per-frame step from
        // it.
        angularSpeed = 500;

        DLog.Log("Handle gender change in RotateSword");
            // Loads subSprites before the first LateUpdate looks sprites up in it.
            HandleGenderChange(1);

        // A defaultSpin of zero or less leaves OrbitSpeed at its inspector value; otherwise the
        // sign alone sets the direction of RotateAround, e.g. defaultSpin 360 gives -360 with
        // spinClockwise set, one full turn per second.
        if (ws.defaultSpin > 0)
        {
            if (AppOptions.spinClockwise)
            {
                OrbitSpeed = -ws.defaultSpin;
                DLog.Log("spin clockwise = true. Default: " + ws.defaultSpin + " Adjusted: " + OrbitSpeed);
            }
            else
            {
                OrbitSpeed = ws.defaultSpin;
                DLog.Log("spin clockwise = false. Default: " + ws.defaultSpin + " Adjusted: " + OrbitSpeed);
            }

        }
    }

    /// <summary>
    /// Every subscription to the static GameEvents events must be undone in OnDisable, or the
    /// static delegates keep calling this component after it is disabled or destroyed. On first
    /// enable this runs before Start, so a checkOnEnable load happens before character and sr are
    /// set; HandleGenderChange does not touch them.
    /// </summary>
    void OnEnable()
    {
        // === Event Management === //
        GameEvents.genderChanged += HandleGenderChange;
        GameEvents.weaponChangeEvent += HandleWeaponChangeEvent;
        if (checkOnEnable)
            HandleGenderChange(0);
    }

    void OnDisable()
    {
        // === Event Management === //
        GameEvents.weaponChangeEvent -= HandleWeaponChangeEvent;
        GameEvents.genderChanged -= HandleGenderChange;
    }

    /// <summary>
    /// Replaces only the WeaponStats reference with the one on the object tagged Weapon; radius and
    /// OrbitSpeed, taken from ws in Start, keep their values.
    /// </summary>
    void HandleWeaponChangeEvent(int specialability)
    {
        ws = GameObject.FindGameObjectWithTag("Weapon").GetComponent<WeaponStats>();
    }

    /// <summary>
    /// A stored RestartGender preference overrides AppOptions.bGlobalIsMale before the sheet is
    /// chosen: 0 means male, any other value female, and with no key the current flag stands. The
    /// chosen sheet is loaded into subSprites, so the change shows on the next LateUpdate.
    /// </summary>
    public void HandleGenderChange(int num)
    {
        DLog.Log("Starting - " + AppOptions.bGlobalIsMale);
        if (SPrefs.HasKey("RestartGender"))
        {
            if (SPrefs.GetInt("RestartGender") == 0)
            {
                AppOptions.bGlobalIsMale = true;//male
            }
            else // == 1
            {
                AppOptions.bGlobalIsMale = false;//female
            }
        }

        if (AppOptions.bGlobalIsMale)
        {
            spriteSheetName = "char_knight01_spin";
        }
        else
        {
            spriteSheetName = "char_knight02_spin";
        }
        DLog.Log("Sprite sheet name: " + spriteSheetName);
        subSprites = Resources.LoadAll<Sprite>("Characters/" + spriteSheetName);
    }

    // Update is called once per frame
    void Update()
    {
        if (rotating)
        {
            // Rotates both position and orientation about the character's z axis, so
            // transform.right turns with the orbit and heading follows the orbit angle; the
            // distance to the character is unchanged.
            transform.RotateAround(character.transform.position, Vector3.forward, OrbitSpeed * Time.deltaTime);

            // Point at exactly radius along the line from the character through this object; if
            // the two coincide, normalized returns zero and the target becomes the character
            // itself.
            desiredPosition =
                (transform.position - character.transform.position).normalized * radius
                + character.transform.position;

            // Eases rather than snaps the distance: with radius 2, a current distance of 1.5 and
            // radiusSpeed 0.5, it takes one second to reach 2.
            transform.position =
                Vector3.MoveTowards(transform.position, desiredPosition, Time.deltaTime * radiusSpeed);

            // Atan2 gives -180 to 180 degrees; e.g. transform.right pointing along world -y gives
            // -90.
            heading = Mathf.Atan2(transform.right.y, transform.right.x) * Mathf.Rad2Deg;
            CheckHeading(heading);
        }
    }

    public void EngageInvulnerability()
    {
        isInvulnerable = !isInvulnerable;

        if (isInvulnerable)
        {
            DLog.Log("Invulnerable is male?: " + AppOptions.bGlobalIsMale);
            if (AppOptions.bGlobalIsMale)
            {
                spriteSheetName = "InvincibleMale";
            }
            else
            {
                spriteSheetName = "InvincibleFemale";
            }
        }
        else
        {
            if (AppOptions.bGlobalIsMale)
            {
                spriteSheetName = "char_knight01_spin";
            }
            else
            {
                spriteSheetName = "char_knight02_spin";
            }
        }
        DLog.Log("Sprite sheet name: " + spriteSheetName);
    }
    
    /// <summary>
    /// Maps heading to one of sixteen 22.5° bands centred on multiples of 22.5: heading 0 is up,
    /// -90 right, 90 left, and both sides of the ±180 seam are down, so down needs two tests. The
    /// branches take priority in the order invulnerable, blocking, normal. Example: heading -40
    /// falls in [-56.25, -33.75) and gives upright.
    /// </summary>
    public void CheckHeading(float heading)
    {
        if(isInvulnerable)
        {
            // The block overlay stays hidden even while the block button is held, since this
            // branch is checked first.
            blockSprite.enabled = false;

            if (heading < 11.25f && heading >= -11.25f)
            {
                if (AppOptions.bGlobalIsMale)
                {
                    sr.sprite = upI;
                }
                else if (!AppOptions.bGlobalIsMale)
                {
                    sr.sprite = upIF;
                }
            }
            else if (heading < -11.25f && heading >= -33.75f)
            {
                if (AppOptions.bGlobalIsMale)
                {
                    sr.sprite = uprighthalfI;
                }
                else if (!AppOptions.bGlobalIsMale)
                {
                    sr.sprite = uprighthalfIF;
                }
            }
            else if (heading < -33.75f && heading >= -56.25f)
            {
                if (AppOptions.bGlobalIsMale)
                {
                    sr.sprite = uprightI;
                }
                else if (!AppOptions.bGlobalIsMale)
                {
                    sr.sprite = uprightIF
        ;
                }
            }
            else if (heading < -56.25f && heading >= -78.75f)
            {
                if (AppOptions.bGlobalIsMale)
                {
                    sr.sprite = rightuphalfI;
                }
                else if (!AppOptions.bGlobalIsMale)
                {
                    sr.sprite = rightuphalfIF;
                }
            }
            else if (heading < -78.75f && heading >= -101.25f)
            {
                if (AppOptions.bGlobalIsMale)
                {
                    sr.sprite = rightI;
                }
                else if (!AppOptions.bGlobalIsMale)
                {
                    sr.sprite = rightIF;
                }
            }
            else if (heading < -101.25f && heading >= -123.75f)
            {
                if (AppOptions.bGlobalIsMale)
                {
                    sr.sprite = rightdownhalfI;
                }
                else if (!AppOptions.bGlobalIsMale)
                {
                    sr.sprite = rightdownhalfIF;
                }
            }
            else if (heading < -123.75f && heading >= -146.25f)
            {
                if (AppOptions.bGlobalIsMale)
                {
                    sr.sprite = downrightI;
                }
                else if (!AppOptions.bGlobalIsMale)
                {
                    sr.sprite = downrightIF;
                }
            }
            else if (heading < -146.25f && heading >= -168.75f)
            {
                if (AppOptions.bGlobalIsMale)
                {
                    sr.sprite = downrighthalfI;
                }
                else if (!AppOptions.bGlobalIsMale)
                {
                    sr.sprite = downrighthalfIF;
                }
            }
            else if (heading < -168.75f && heading >= -180.00f)
            {
                // This band includes -180 itself; the next band covers the positive side of the
                // seam up to just below 180.
                if (AppOptions.bGlobalIsMale)
                {
                    sr.sprite = downI;
                }
                else if (!AppOptions.bGlobalIsMale)
                {
                    sr.sprite = downIF;
                }
            }
            else if (heading < 180.00f && heading >= 168.75f)
            {
                if (AppOptions.bGlobalIsMale)
                {
                    sr.sprite = downI;
                }
                else if (!AppOptions.bGlobalIsMale)
                {
                    sr.sprite = downIF;
                }
            }
            else if (heading < 168.75f && heading >= 146.25f)
            {
                if (AppOptions.bGlobalIsMale)
                {
                    sr.sprite = downlefthalfI;
                }
                else if (!AppOptions.bGlobalIsMale)
                {
                    sr.sprite = downlefthalfIF;
                }
            }
            else if (heading < 146.25f && heading >= 123.75f)
            {
                if (AppOptions.bGlobalIsMale)
                {
                    sr.sprite = downleftI;
                }
                else if (!AppOptions.bGlobalIsMale)
                {
                    sr.sprite = downleftIF;
                }
            }
            else if (heading < 123.75f && heading >= 101.25f)
            {
                if (AppOptions.bGlobalIsMale)
                {
                    sr.sprite = leftdownhalfI;
                }
                else if (!AppOptions.bGlobalIsMale)
                {
                    sr.sprite = leftdownhalfIF;
                }
            }
            else if (heading < 101.25f && heading >= 78.75f)
            {
                if (AppOptions.bGlobalIsMale)
                {
                    sr.sprite = leftI;
                }
                else if (!AppOptions.bGlobalIsMale)
                {
                    sr.sprite = leftIF;
                }
            }
            else if (heading < 78.75f && heading >= 56.25f)
            {
                if (AppOptions.bGlobalIsMale)
                {
                    sr.sprite = leftuphalfI;
                }
                else if (!AppOptions.bGlobalIsMale)
                {
                    sr.sprite = leftuphalfIF;
                }
            }
            else if (heading < 56.25f && heading >= 33.75f)
            {
                if (AppOptions.bGlobalIsMale)
                {
                    sr.sprite = upleftI;
                }
                else if (!AppOptions.bGlobalIsMale)
                {
                    sr.sprite = upleftIF;
                }
            }
            else if (heading < 33.75f && heading >= 11.25f)
            {
                if (AppOptions.bGlobalIsMale)
                {
                    sr.sprite = uplefthalfI;
                }
                else if (!AppOptions.bGlobalIsMale)
                {
                    sr.sprite = uplefthalfIF;
                }
            }
        }
        else if (PlayerControl.blockButton || hijackBlockButton)
        {
            
            // Shows the overlay and sets it to the S sprite for the same band as the character
            // sprite, so both turn together.
            blockSprite.enabled = true;
            if (heading < 11.25f && heading >= -11.25f)
            {
                sr.sprite = up;
                blockSprite.sprite = upS;
            }
            else if (heading < -11.25f && heading >= -33.75f)
            {
                sr.sprite = uprighthalf;
                blockSprite.sprite = uprighthalfS;
            }
            else if (heading < -33.75f && heading >= -56.25f)
            {
                sr.sprite = upright;
                blockSprite.sprite = uprightS;
            }
            else if (heading < -56.25f && heading >= -78.75f)
            {
                sr.sprite = rightuphalf;
                blockSprite.sprite = rightuphalfS;

            }
            else if (heading < -78.75f && heading >= -101.25f)
            {
                sr.sprite = right;
                blockSprite.sprite = rightS;

            }
            else if (heading < -101.25f && heading >= -123.75f)
            {
                sr.sprite = rightdownhalf;
                blockSprite.sprite = rightdownhalfS;



            }
            else if (heading < -123.75f && heading >= -146.25f)
            {
                sr.sprite = downright;
                blockSprite.sprite = downrightS;

            }
            else if (heading < -146.25f && heading >= -168.75f)
            {
                sr.sprite = downrighthalf;
                blockSprite.sprite = downrighthalfS;

            }
            else if (heading < -168.75f && heading >= -180.00f)
            {
                sr.sprite = down;
                blockSprite.sprite = downS;
            }
            else if (heading < 180.00f && heading >= 168.75f)
            {
                sr.sprite = down;
                blockSprite.sprite = downS;
            }
            else if (heading < 168.75f && heading >= 146.25f)
            {
                sr.sprite = downlefthalf;
                blockSprite.sprite = downlefthalfS;
            }
            else if (heading < 146.25f && heading >= 123.75f)
            {
                sr.sprite = downleft;
                blockSprite.sprite = downleftS;

            }
            else if (heading < 123.75f && heading >= 101.25f)
            {
                sr.sprite = leftdownhalf;
                blockSprite.sprite = leftdownhalfS;

            }
            else if (heading < 101.25f && heading >= 78.75f)
            {
                sr.sprite = left;
                blockSprite.sprite = leftS;

            }
            else if (heading < 78.75f && heading >= 56.25f)
            {
                sr.sprite = leftuphalf;
                blockSprite.sprite = leftuphalfS;
            }
            else if (heading < 56.25f && heading >= 33.75f)
            {
                sr.sprite = upleft;
                blockSprite.sprite = upleftS;
            }
            else if (heading < 33.75f && heading >= 11.25f)
            {
                sr.sprite = uplefthalf;
                blockSprite.sprite = uplefthalfS;
            }
        }
        else
        {
            // Normal spin: overlay hidden, plain sprites only.
            blockSprite.enabled = false;

            if (heading < 11.25f && heading >= -11.25f)
            {
                sr.sprite = up;
                // The spin sound fires on every call whose heading is in the up band, not once per
                // turn, and never while Time.timeScale is 0 or while blocking or invulnerable.
                if (Time.timeScale > 0f)
                {
                    DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(ambientSpinSound);
                }
            }
            else if (heading < -11.25f && heading >= -33.75f)
            {
                sr.sprite = uprighthalf;
            }
            else if (heading < -33.75f && heading >= -56.25f)
            {
                sr.sprite = upright;
            }
            else if (heading < -56.25f && heading >= -78.75f)
            {
                sr.sprite = rightuphalf;

            }
            else if (heading < -78.75f && heading >= -101.25f)
            {
                sr.sprite = right;

            }
            else if (heading < -101.25f && heading >= -123.75f)
            {
                sr.sprite = rightdownhalf;
            }
            else if (heading < -123.75f && heading >= -146.25f)
            {
                sr.sprite = downright;
            }
            else if (heading < -146.25f && heading >= -168.75f)
            {
                sr.sprite = downrighthalf;
            }
            else if (heading < -168.75f && heading >= -180.00f)
            {
                sr.sprite = down;
            }
            else if (heading < 180.00f && heading >= 168.75f)
            {
                sr.sprite = down;
            }
            else if (heading < 168.75f && heading >= 146.25f)
            {
                sr.sprite = downlefthalf;
            }
            else if (heading < 146.25f && heading >= 123.75f)
            {
                sr.sprite = downleft;
            }
            else if (heading < 123.75f && heading >= 101.25f)
            {
                sr.sprite = leftdownhalf;
            }
            else if (heading < 101.25f && heading >= 78.75f)
            {
                sr.sprite = left;
            }
            else if (heading < 78.75f && heading >= 56.25f)
            {
                sr.sprite = leftuphalf;
            }
            else if (heading < 56.25f && heading >= 33.75f)
            {
                sr.sprite = upleft;
            }
            else if (heading < 33.75f && heading >= 11.25f)
            {
                sr.sprite = uplefthalf;
            }
        }
    }

    /// <summary>
    /// Starts a coroutine that turns about the character toward deg on the currentRotationAngle
    /// scale, heading + 180, running 0 to 360.
    /// </summary>
    public void testAnimation(float deg)
    {
        StartCoroutine(testRotation(deg));
    }

    IEnumerator testRotation(float deg)
    {
        // The direction is chosen once: positive turns when the angle is below the target,
        // negative otherwise.
        if (currentRotationAngle < deg)
        {
            // deltaAngle is fixed from the first frame's deltaTime, so every later frame turns by
            // the same step whatever its length; e.g. angularSpeed 500 at 0.02 s gives 10° per
            // frame.
            float deltaAngle = angularSpeed * Time.deltaTime;
            DLog.Log("Current Angle: " + currentRotationAngle + " /delta: " + deltaAngle + " /Target: " + deg);

            // Stops before a step would pass deg, so the final angle can fall short of it by less
            // than one step.
            while (currentRotationAngle + deltaAngle <= deg)
            {
                transform.RotateAround(character.transform.position, Vector3.forward, deltaAngle);
                heading = Mathf.Atan2(transform.right.y, transform.right.x) * Mathf.Rad2Deg;
                // Adding 180 shifts -180..180 to 0..360; e.g. heading -90 gives 90.
                currentRotationAngle = Mathf.Abs(heading + 180.0f);

                CheckHeading(heading);

                // One step per frame.
                yield return null;
            }
        }
        else
        {
            float deltaAngle = angularSpeed * Time.deltaTime;
            DLog.Log("Current Angle: " + currentRotationAngle + " /delta: " + deltaAngle + " /Target: " + deg);

            while (currentRotationAngle + deltaAngle >= deg)
            {
                transform.RotateAround(character.transform.position, Vector3.forward, -deltaAngle);
                heading = Mathf.Atan2(transform.right.y, transform.right.x) * Mathf.Rad2Deg;
                currentRotationAngle = Mathf.Abs(heading + 180.0f);

                CheckHeading(heading);

                yield return null;
            }
        }
        // Re-syncs the stored angle to the actual orientation after the loop.
        currentRotationAngle = Mathf.Abs((Mathf.Atan2(transform.right.y, transform.right.x) * Mathf.Rad2Deg) + 180.0f);

        testRotate = false;
    }

    /// <summary>
    /// Runs after every Update, so the sprite CheckHeading picked this frame is replaced by the
    /// same-named sprite from the current sheet; that lets one set of inspector sprites show either
    /// gender or skin, and no match leaves the sprite as is.
    /// </summary>
    void LateUpdate()
    {
        if (sr != null)
        {
            // Needs sr.sprite to be set; matching is by exact sprite name.
            var spriteName = sr.sprite.name;
            Sprite newSprite = System.Array.Find(subSprites, item => item.name == spriteName);

            if (newSprite)
            {
                sr.sprite = newSprite;
            }
        }
    }
}
