/*
 * Drives a pooled enemy that first charges along one axis toward the player, or toward demo
 * placements in intro mode, then wanders in short steps chosen at random or toward the player.
 * Update reads damage flags raised on the Damage component, runs a one-time death sequence, and
 * every raycastFreq seconds probes ahead to start a shake-and-dash when the player is in line.
 * Movement coroutines chain into each other: DashAtPlayer ends by starting BikeAIControl, and most
 * interruptions call StopAllCoroutines before starting a new chain. Shared flags such as
 * safeToMove, hitDashing and firstCharge let collisions halt or redirect whichever coroutine is
 * running. Hits that arrive with a contact go through a facing check, so strikes on the front are
 * blocked or ignored.
 */
using UnityEngine;
using System.Collections;

public class BikeAI : MonoBehaviour {
    /// <summary>
    /// Cooldown in seconds copied into baseTime after each accepted hit or breakable contact. Those
    /// collisions are then ignored until baseTime counts back down to zero.
    /// </summary>
    private float delay = 0.1f;

    public Animator anim;
    /// <summary>
    /// Passed to MoveToPoint as the duration of one 0.75-unit step, so larger values mean slower
    /// wandering. With 2, each step takes 2 seconds.
    /// </summary>
    public float travelSpeed = 2f;
    public float h = 0.5f;
    public LayerMask layerMask = 65536;
    public Vector3 travelDir;
    private int animDir;
    /// <summary>
    /// Only counted down by Time.deltaTime in Update. OnCollisionEnter2D reacts to breakables,
    /// weapons and invulnerable player contact only while it is at or below zero.
    /// </summary>
    private float baseTime;
    private GameEvents events;
    /// <summary>
    /// Facing code shared with the Animator "Direction" parameter: 1 up, 2 right, 3 down, 4 left.
    /// Damage(int, Vector3) reads it to decide which side of the body can be hurt.
    /// </summary>
    private int directionInt;
    public HealthScript healthscript;
    private Vector3 lastDirection;
    public bool deathChecked = false;
    /// <summary>
    /// Seconds between the forward probes that Update makes when looking for the player.
    /// </summary>
    public float raycastFreq = 0.25f;
    private Vector3 relativePosition;
    public Vector3 direction;
    private float raycastTimer;
    /// <summary>
    /// Set when damage lands and the enemy survives. While it is true, Update pulses the tint
    /// toward red, and FlashRed clears it after half a second.
    /// </summary>
    private bool hit = false;
    private Color startColor;
    public Transform coinPrefab;
    private Vector3 playerPosition;
    private Vector3 initialCharge;
    /// <summary>
    /// Side flags written by Damage(int, Vector3): x is 0 when the contact point lies right of the
    /// centre and 1 otherwise; y is 0 when it lies above the centre and 1 otherwise.
    /// </summary>
    private int x;
    private int y;
    public Damage dmgScript;
    public Transform hitFX1;
    public Transform hitFX2;
    public Transform blockFX;
    public Transform deathFX;
    public Transform dashFX;
    public Transform dashFXUI;
    public Transform deathFXUI;
    public Transform blockFXUI;
    public Transform spawnFXUI;
    public bool dumbNut;
    public bool introNut;

    public int hitForce = 100;
    /// <summary>
    /// The movement loops in MoveToPoint and DashAtPlayer stop as soon as this turns false. Hitting
    /// a breakable clears it, and BreakablePause or WaitAndRevert sets it back.
    /// </summary>
    private bool safeToMove = true;
    public bool flashRed = true;
    public string shieldHitSound = "Player - Hit Enemy Shield 07";
    /// <summary>
    /// True from the moment the player is spotted ahead, or from the start of InstantDash, until
    /// BikeAIControl next begins wandering. It blocks further probes and lets a dash smash
    /// breakables.
    /// </summary>
    private bool hitDashing = false;
    public Vector3 shakeVector;
    public float shakeTimer;
    public DeathSpawn ds;
    public SpriteRenderer sr;
    /// <summary>
    /// Set on spawn so the opening charge breaks breakables it runs into. DashAtPlayer clears it
    /// when its movement ends.
    /// </summary>
    private bool firstCharge = false;
    /// <summary>
    /// Guards OnCollisionEnter2D so that one breakable contact is handled only once until the flag
    /// is reset.
    /// </summary>
    private bool hitBreakable = false;
    public CircleCollider2D breaker;
    private Transform dfx;
    private Transform player;
	public Transform spawnFX;
    public bool menuMonster;
    private WeaponStats wstats;
    private HitByAbility hitAbility;
    private Transform demo1;
    private Transform demo2;
    private bool targetDemo1;
    public FlashRed redScript;
    /// <summary>
    /// Set when a further hit at the weapon's maximum damage would kill. It suppresses the red
    /// pulse in Update while redScript handles the flashing.
    /// </summary>
    private bool aboutToDie = false;
    public Transform invulnHitEffect;
    public Texture2D[] paletteTexs;
    public EnemySounds sounds;
    public Transform[] introPositions;
    public Transform uiPlayer;
    private AbilityMenu abilityMenu;
	
	// Use this for initialization
	void Start () {
        // Replaces whatever array was assigned in the inspector with two empty slots.
        introPositions = new Transform[2];
        hitAbility = GetComponent<HitByAbility>();
	}
	
	/// <summary>
	/// Resets all per-life state and starts the behaviour, so it must run each time the object
	/// comes out of the pool. OnEnable calls it directly for menu monsters.
	/// </summary>
	void OnSpawned () {
	if (introNut) {
            demo1 = GameObject.Find("DemoPlacement2").transform;
            demo2 = GameObject.Find("DemoPlacement3").transform;
            abilityMenu = GameObject.Find("AbilityGroup").GetComponent<AbilityMenu>();
        }
        hit = false;
        aboutToDie = false;
        GetComponent<Renderer>().material.color = Color.white;
        breaker.enabled = false;
        sr.enabled = false;
        // The palette is picked by maximum HP: 2 uses entry 0, 1 uses entry 1 and 3 uses entry 2.
        // Any other value keeps the current texture.
        switch (healthscript.maxHP) {
            case 2:
                sr.material.SetTexture("_PaletteTex", paletteTexs[0]);
                break;
            case 3:
                sr.material.SetTexture("_PaletteTex", paletteTexs[2]);
                break;
            case 1:
                sr.material.SetTexture("_PaletteTex", paletteTexs[1]);
                break;
        }

        if (!menuMonster) {
            DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget(sounds.spawnSound, transform);
        }

		// Lets the opening charge break breakables, as handled in OnCollisionEnter2D.
		firstCharge = true;
		transform.localScale = Vector3.one;
        healthscript = GetComponent<HealthScript>();
		healthscript.hp = healthscript.maxHP;
		healthscript.dead = false;
		GetComponent<CircleCollider2D>().enabled = true;
		deathChecked = false;
        if (!introNut && !dumbNut)
		    PoolBoss.SpawnInPool(spawnFX, transform.position, Quaternion.identity);
        else
            PoolBoss.SpawnInPool(spawnFXUI, transform.position, Quaternion.identity);


        events = GameObject.FindGameObjectWithTag ("Scripts2").GetComponent<GameEvents> ();
		startColor = GetComponent<Renderer>().material.color;
		raycastTimer = raycastFreq;
		direction = new Vector3(0, 0, 0);
		lastDirection = new Vector3(0, 0, 0);
		player = GameObject.Find ("Character").transform;
        if (!introNut) {
            Debug.Log("Not intronut");
            playerPosition = player.position;
        }
        else {
            uiPlayer = GameObject.FindGameObjectWithTag("UIPlayer").transform;
            
            Debug.Log("Intronut");
            playerPosition = uiPlayer.position;
        }
		
		// Snaps the offset to the player onto its dominant axis. Example: an offset of (3, -5) has
		// the larger |y| and a negative y, so the charge is (0, -1, 0) with facing 3, and the dash
		// ends 3 units below the spawn point. Ties go to the horizontal branch, and a zero offset
		// gives right.
		initialCharge = playerPosition - transform.position;
		float maxV3 = Mathf.Max(Mathf.Abs(initialCharge.x), Mathf.Abs(initialCharge.y));
		if (Mathf.Abs(initialCharge.x) == maxV3) {
			if (initialCharge.x < 0) {
				initialCharge.x = -1;
				initialCharge.y = 0;
				initialCharge.z = 0;
				directionInt = 4;
				anim.SetInteger("Direction", 4);
			} else {
				initialCharge.x = 1;
				initialCharge.y = 0;
				initialCharge.z = 0;
				directionInt = 2;
				anim.SetInteger("Direction", 2);
			}
		} else if (initialCharge.y < 0) {
			initialCharge.x = 0;
			initialCharge.y = -1;
			initialCharge.z = 0;
			directionInt = 3;
			anim.SetInteger("Direction", 3);
		} else {
			initialCharge.x = 0;
			initialCharge.y = 1;
			initialCharge.z = 0;
			directionInt = 1;
			anim.SetInteger("Direction", 1);
		}

        GetComponent<Renderer>().material.color = Color.white;
        sr.enabled = true;

        // Normal enemies dash 3 units along the snapped axis in 0.5 s. Intro enemies dash straight
        // to the second demo placement in 0.3 s. A dumbNut that is not a menu monster starts no
        // behaviour here, and menu monsters go straight to wandering.
        if (!menuMonster) {
            if (!introNut && !dumbNut)
                StartCoroutine(DashAtPlayer(transform.position, transform.position + (initialCharge * 3), 0.5f));
            else if (!dumbNut) {
                StartCoroutine(DashAtPlayer(transform.position, demo2.position, 0.3f));
            }
        }
        else {
            StartCoroutine(BikeAIControl());
        }
	}

    /// <summary>
    /// Reapplies the reduced scale every frame, overriding the Vector3.one written in OnSpawned and
    /// PlayOnce.
    /// </summary>
    void LateUpdate() {
        if (introNut || dumbNut)
            transform.localScale = new Vector3(0.65f, 0.65f, 1);
    }
    void OnEnable() {
        if (menuMonster)
            OnSpawned();
    }
	
	// Update is called once per frame
	void Update () {
		// Both timers are only counted down here; they are reset to delay and raycastFreq
		// elsewhere.
		baseTime -= Time.deltaTime;
		raycastTimer -= Time.deltaTime;

        // Each flag is cleared before the damage is applied, so each hit counts once. Shots go
        // through the facing check with their contact point; hits marked ignoreShield skip it.
        if (dmgScript.hitWithShot) {
            dmgScript.hitWithShot = false;
            Damage(dmgScript.dmgValue, dmgScript.contactPoint);
        }

        if (dmgScript.hit && dmgScript.ignoreShield) {
            dmgScript.hit = false;
            dmgScript.ignoreShield = false;
            Damage(dmgScript.dmgValue);
        }

        //Deathcheck
        if (healthscript.dead && !deathChecked)
        {
            // deathChecked makes the death sequence run only once. Stopping coroutines halts
            // movement before the collider is turned off, and PlayOnce despawns the object about a
            // second later.
            deathChecked = true;

            StopAllCoroutines();

            GetComponent<CircleCollider2D>().enabled = false;
            if (!introNut && !dumbNut)
                PoolBoss.SpawnInPool(deathFX, transform.position, Quaternion.identity);
            else
                PoolBoss.SpawnInPool(deathFXUI, transform.position, Quaternion.identity);
            // The DeathSpawn callback is skipped for objects carrying IsMenuMonster.
            if (gameObject.GetComponent<IsMenuMonster>() == null) {
                ds.OnDeath();
            }
            StartCoroutine(PlayOnce("Death"));
        }
		// Every raycastFreq seconds, and not while a dash attack is under way, probes along
		// travelDir with the fixed 1-unit distance set in CheckForCollisions. If the probe meets
		// the object named "Character", the current behaviour is replaced by a shake followed by a
		// 2-unit dash.
		if (!healthscript.dead && raycastTimer <= 0 && !hitDashing) {
			RaycastHit2D hit = CheckForCollisions(travelDir * 2);
			if (hit.transform != null && hit.transform.name == "Character") {
				hitDashing = true;
				StopAllCoroutines();
				StartCoroutine(PlayerHitDash(transform.position, transform.position + (travelDir * 2), 0.5f));
			}
			raycastTimer = raycastFreq;
		}

        // PingPong over 0.25, divided by 0.25, ramps r from 0 to 1 and back every 0.5 s, pulsing
        // the tint between the start colour and red.
        if (!healthscript.dead && hit && !aboutToDie) {
            float r = Mathf.PingPong(Time.time, 0.25f) / 0.25f;
            GetComponent<Renderer>().material.color = Color.Lerp(startColor, Color.red, r);
            StartCoroutine(FlashRed());
        }

	}

	/// <summary>
	/// Shakes in place for shakeTimer seconds with an alert sound, then starts the dash 0.1 s
	/// before the shake ends. The dash's end point is the one fixed when the player was spotted.
	/// </summary>
	private IEnumerator PlayerHitDash(Vector3 pos, Vector3 tar, float time) {
		iTween.ShakePosition(gameObject, shakeVector, shakeTimer);
        DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget(sounds.alertSound, transform);
		yield return new WaitForSeconds(shakeTimer - 0.1f);
		StartCoroutine(DashAtPlayer(pos, tar, time));
	}

	/// <summary>
	/// Random.Range with int bounds returns 1 to 8, so each of the four fixed directions gets a
	/// one-in-eight chance. Half the time the enemy turns toward the player along the dominant axis
	/// of the offset. It also writes direction and directionInt as side effects.
	/// </summary>
	private Vector3 PickRandomDir() {
		//Pick vertical or horizontal randomly
		int vh = Random.Range(1,9);	
		switch (vh) {
			case 1:
				direction = Vector3.up;
				directionInt = 1;
				break;
			case 2:
				direction = Vector3.right;
				directionInt = 2;
				break;
			case 3:
				direction = Vector3.down;
				directionInt = 3;
				break;
			case 4:
				direction = Vector3.left;
				directionInt = 4;
				break;
			case 5:
			case 6:
			case 7:
			case 8:
				playerPosition = player.position;
				direction = playerPosition - transform.position;
				float maxV3 = Mathf.Max(Mathf.Abs(direction.x), Mathf.Abs(direction.y));
				if (Mathf.Abs(direction.x) == maxV3) {
					if (direction.x < 0) {
						direction = Vector3.left;
						directionInt = 4;
					}
					else {
						direction = Vector3.right;
						directionInt = 2;
					}
				}
				else {
					if (direction.y < 0) {
						direction = Vector3.down;
						directionInt = 3;
					}
					else {
						direction = Vector3.up;
						directionInt = 1;
					}
				}
				break;
		}
		return direction;
			
	}

	/// <summary>
	/// Intro enemies wait a second, then dash to whichever demo placement is farther away. Because
	/// DashAtPlayer restarts this coroutine, they shuttle between the two placements. Other enemies
	/// wander in 0.75-unit steps until their coroutines are stopped, and do nothing if already
	/// dead.
	/// </summary>
	private IEnumerator BikeAIControl() {
        if (introNut) {

            Debug.Log("Waiting in bikeAIcontrol");
            yield return new WaitForSeconds(1f);

            Transform target;
            if (Vector3.Distance(transform.position, demo1.position) > Vector3.Distance(transform.position, demo2.position)) {
                target = demo1;
            }
            else {
                target = demo2;
            }
            StartCoroutine(DashAtPlayer(transform.position, target.position, 0.3f));

        }
        else if (!healthscript.dead) {
            // Clearing hitDashing here re-enables the player probe in Update.
            travelDir = PickRandomDir();
            hitDashing = false;
            while (true) {
                // Probes ahead before each step. A blocked probe forces a new direction that
                // differs from the blocked one, trying once per frame, and the step is then taken
                // without a second probe.
                RaycastHit2D hit = CheckForCollisions(travelDir * 0.75f);
                if (hit.transform == null) {
                    safeToMove = true;
                    anim.SetInteger("Direction", directionInt);
                    yield return StartCoroutine(MoveToPoint(transform.position, transform.position + (travelDir * 0.75f), travelSpeed));
                }
                else {
                    lastDirection = travelDir;
                    while (travelDir == lastDirection) {
                        travelDir = PickRandomDir();
                        yield return null;
                    }
                    anim.SetInteger("Direction", directionInt);
                    yield return StartCoroutine(MoveToPoint(transform.position, transform.position + (travelDir * 0.75f), travelSpeed));
                }
                // A fresh direction is drawn after every step, so the path is re-rolled every 0.75
                // units.
                travelDir = PickRandomDir();
                yield return null;
            }
        }
	}

	/// <summary>
	/// The branches are tried in order and only the first match runs. Breakables, weapons and an
	/// invulnerable player respect the baseTime cooldown; blockers do not, and simply restart
	/// wandering.
	/// </summary>
	void OnCollisionEnter2D(Collision2D coll) {
		if (baseTime <= 0 && coll.transform.tag == "Breakable" && !hitBreakable) {
			// Clearing safeToMove halts the running movement loop on its next frame.
			safeToMove = false;
			hitBreakable = true;
			StartCoroutine(BreakablePause());
			baseTime = delay;

            // During a dash at a spotted player or the opening charge, the enemy stops, drops its
            // velocity, removes the dash effect and deals 10 damage to the breakable.
            if (hitDashing || firstCharge) {
                StopAllCoroutines();
                GetComponent<Rigidbody2D>().velocity = Vector2.zero;

                //Destroy Breakable
                if (dfx != null) {
                    PoolBoss.Despawn(dfx);
                }

                BreakableScript bS = coll.gameObject.GetComponent<BreakableScript>();
                if (bS != null) {
                    coll.gameObject.GetComponent<BreakableScript>().Damage(coll.contacts[0].point, 10);
                }
            }
			// This stop also ends the BreakablePause just started, so WaitAndRevert is what
			// restores the flags after 0.5 s and resumes wandering.
			StopAllCoroutines();
			StartCoroutine(WaitAndRevert());
		}
		else if (coll.gameObject.tag == "Blocker") {
			StopAllCoroutines();
			StartCoroutine(BikeAIControl());
		}
		else if (baseTime <= 0 && coll.contacts[0].collider.tag == "Weapon") {
			baseTime = delay;
			WeaponStats wS = coll.contacts[0].collider.gameObject.GetComponent<WeaponStats>();
			// A weapon without WeaponStats deals 0 but still goes through the shield check.
			int d = 0;
            if (wS != null) {
                d = wS.Damage();
            }
            Damage(d, coll);
        } else if (baseTime <= 0 && coll.contacts[0].collider.gameObject.tag == "Player" && PowerUpManager.isInvulnerable) {
            baseTime = delay;
            Damage(1);
            // Picks a rotation of 0, 90, 180 or 270 degrees for the impact effect.
            int invRnd = Random.Range(0, 4);
            invRnd *= 90;
            if (invulnHitEffect != null)
                PoolBoss.SpawnInPool(invulnHitEffect, coll.contacts[0].point, Quaternion.Euler(0, 0, invRnd));
        }
	}

    /// <summary>
    /// Overlapping a breakable trigger damages it by 10 at its own position, so an enemy stuck
    /// inside one can get free.
    /// </summary>
    void OnTriggerEnter2D(Collider2D coll)
    {
        if (coll.transform.tag == "Breakable") {
            Debug.Log("Darknut got stuck, breaking free");
            BreakableScript bS = coll.gameObject.GetComponent<BreakableScript>();
            if (bS != null) {
                bS.Damage(coll.transform.position, 10);
            }
        }
    }

	/// <summary>
	/// Restores the flags after two seconds, but only if it is not stopped first.
	/// </summary>
	private IEnumerator BreakablePause() {
		yield return new WaitForSeconds(2f);
		safeToMove = true;
		hitBreakable = false;
	}

	private IEnumerator WaitAndRevert() {
		yield return new WaitForSeconds(0.5f);
		hitBreakable = false;
		safeToMove = true;
		StartCoroutine(BikeAIControl());
	}

	/// <summary>
	/// Clears hit after half a second and blends the tint 35% of the way back to the start colour.
	/// Update keeps starting it again while hit stays true.
	/// </summary>
	private IEnumerator FlashRed() {
		yield return new WaitForSeconds(0.5f);
        anim.SetTrigger("HitDone");
		hit = false;
		GetComponent<Renderer>().material.color = Color.Lerp(GetComponent<Renderer>().material.color, startColor, 0.35f);
	}

	/// <summary>
	/// Holds the named Animator bool true for exactly one frame so the transition fires once. After
	/// a second it hides the sprite, resets the scale, raises events and returns the object to the
	/// pool. Score and kill events are sent only in-game and not for menu monsters. An ability kill
	/// is reported if hitAbility.hitByAbility is set or the player is dashing.
	/// </summary>
	private IEnumerator PlayOnce(string dead) {
        if (gameObject.GetComponent<IsMenuMonster>() == null && GameplayManager.inGame) {
            events.MonsterScorePop(2, transform.position);
        }
        DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(sounds.deathSound);
        anim.StopPlayback();
        anim.SetBool(dead, true);
        yield return null;
        anim.SetBool(dead, false);
        yield return new WaitForSeconds(1.0f);

		//Generic despawn to pool
        sr.enabled = false;
        transform.localScale = Vector3.one;
        if (gameObject.GetComponent<IsMenuMonster>() == null && GameplayManager.inGame) {
            events.MonsterKill(2);
        }

        if (hitAbility.hitByAbility || PlayerControl.isDashing) {
            events.AbilityKill();
        }
        PoolBoss.Despawn(transform);
	}

	/// <summary>
	/// Returns the first collider on layerMask within 1 unit along dir. The debug ray stays visible
	/// for 2 seconds in the scene view.
	/// </summary>
	private RaycastHit2D CheckForCollisions(Vector3 dir) {
		RaycastHit2D hit = Physics2D.Raycast(transform.position, dir, 1f, layerMask);
		
		Debug.DrawRay (transform.position, dir * 1f, Color.green, 2f);
		
		return hit;
	}

	/// <summary>
	/// Lerps over time seconds: rate is 1/time, so a time of 2 advances progress by 0.5 per second.
	/// If the loop ends having moved less than 0.1 units, the breaker collider is switched on for
	/// 0.1 s.
	/// </summary>
	private IEnumerator MoveToPoint(Vector3 startPos, Vector3 targetPos, float time) {
		float i = 0.0f;
		float rate = 1.0f / time;
		while (i < 1.0f && safeToMove) {
			i += Time.deltaTime * rate;
			transform.position = Vector3.Lerp(startPos, targetPos, i);
			yield return null;
		}

		if (Vector3.Distance(startPos, transform.position) < 0.1f) {
			breaker.enabled = true;
			yield return new WaitForSeconds(0.1f);
			breaker.enabled = false;
		}
	}

	/// <summary>
	/// The dash effect is kept in dfx so a breakable collision can despawn it. Facing comes from
	/// the exact normalized offset, so only pure axis dashes produce 1 to 4, and a diagonal target
	/// sends 0. The local directionInt shadows the field, which is left unchanged.
	/// </summary>
	private IEnumerator DashAtPlayer(Vector3 startPos, Vector3 targetPos, float time) {
        if (!introNut)
            dfx = PoolBoss.Spawn(dashFX, transform.position, Quaternion.identity, transform);
        else
            dfx = PoolBoss.Spawn(dashFXUI, transform.position, Quaternion.identity, transform);

        DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget(sounds.dashSound, transform);
		Vector3 targetDir = (targetPos - startPos).normalized;
		int directionInt = 0;
		if (targetDir == Vector3.up) {
			directionInt = 1;
		}
		else if (targetDir == Vector3.right) {
			directionInt = 2;
		}
		else if (targetDir == Vector3.down) {
			directionInt = 3;
		}
		else if (targetDir == Vector3.left) {
			directionInt = 4;
		}
		anim.SetInteger("Direction", directionInt);
		float i = 0.0f;
		float rate = 1.0f / time;
        if (introNut) {
            abilityMenu.raiseShield = true;
        }
		while (i < 1.0f && safeToMove) {
			i += Time.deltaTime * rate;
			transform.position = Vector3.Lerp(startPos, targetPos, i);
			yield return null;
		}
		firstCharge = false;
		// Waits i seconds before wandering resumes. That is just over 1 after a full dash, and
		// less if safeToMove cut the dash short.
		yield return new WaitForSeconds (i);
		StartCoroutine(BikeAIControl());
	}

	/// <summary>
	/// Runs after a hit lands. hitDashing blocks the forward probe; after a second the enemy
	/// retargets the Player-tagged object, snaps to its dominant axis as OnSpawned does, and dashes
	/// 3 units in 0.5 s. Setting direction here keeps the shield check in Damage(int, Collision2D)
	/// in step with the facing.
	/// </summary>
	private IEnumerator InstantDash() {
		hitDashing = true;
		yield return new WaitForSeconds(1f);
		playerPosition = GameObject.FindGameObjectWithTag("Player").transform.position;
		initialCharge = playerPosition - transform.position;
		float maxV3 = Mathf.Max(Mathf.Abs(initialCharge.x), Mathf.Abs(initialCharge.y));
		if (Mathf.Abs(initialCharge.x) == maxV3) {
			if (initialCharge.x < 0) {
				initialCharge.x = -1;
				initialCharge.y = 0;
				initialCharge.z = 0;
				directionInt = 4;
				direction = Vector3.left;
				anim.SetInteger("Direction", 4);
			} else {
				initialCharge.x = 1;
				initialCharge.y = 0;
				initialCharge.z = 0;
				directionInt = 2;
				direction = Vector3.right;
				anim.SetInteger("Direction", 2);
			}
		} else if (initialCharge.y < 0) {
			initialCharge.x = 0;
			initialCharge.y = -1;
			initialCharge.z = 0;
			directionInt = 3;
			direction = Vector3.down;
			anim.SetInteger("Direction", 3);
		} else {
			initialCharge.x = 0;
			initialCharge.y = 1;
			initialCharge.z = 0;
			directionInt = 1;
			direction = Vector3.up;
			anim.SetInteger("Direction", 1);
		}

		StartCoroutine(DashAtPlayer(transform.position, transform.position + (initialCharge * 3), 0.5f));
	}

    /// <summary>
    /// Starts wandering after the given delay.
    /// </summary>
    private IEnumerator WaitIntro(float seconds) {
        yield return new WaitForSeconds(seconds);
        StartCoroutine(BikeAIControl());
    }
    
	/// <summary>
	/// Returns the object to the pool at once, without the effects or events of PlayOnce.
	/// </summary>
	private void RemoveDead() {
		PoolBoss.Despawn(transform);
	}

   

    /// <summary>
    /// Applies damage with no facing check. The weapon stats come from the Weapon-tagged object and
    /// are cached; its maxDamage decides whether the enemy counts as one hit from death.
    /// </summary>
    public void Damage(int dmg) {
        if (wstats == null)
            wstats = GameObject.FindGameObjectWithTag("Weapon").GetComponent<WeaponStats>();
        baseTime = delay;
        healthscript.Damage(dmg);
        if (!healthscript.dead) {
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(sounds.damageSound);
            if (healthscript.hp - wstats.maxDamage <= 0) {
                aboutToDie = true;
                redScript.RepeatFlashing(gameObject);
            }
            hit = true;
        }
    }
    /// <summary>
    /// The dot product of the facing direction and the contact normal decides block or hit.
    /// Example: facing right (1,0,0) with a normal of (-1,0) gives -1, so the hit is blocked; a
    /// normal of (0,1) gives 0, so the hit lands. Special abilities 3 and 6 always land.
    /// </summary>
    public void Damage(int dmg, Collision2D contact)
    {
		float dotProd = Vector3.Dot(direction.normalized, contact.contacts[0].normal.normalized);
		WeaponStats wS = contact.contacts[0].collider.gameObject.GetComponent<WeaponStats>();
		if (wS == null) {
			wS = GameObject.FindGameObjectWithTag("Weapon").GetComponent<WeaponStats>();
		}
		if (dotProd > -0.5f || wS.specialAbility == 3 || wS.specialAbility == 6) {

            PoolBoss.SpawnInPool(hitFX1, contact.contacts[0].point, Quaternion.identity);
            PoolBoss.SpawnInPool(hitFX2, contact.contacts[0].point, Quaternion.identity);

			baseTime = delay;
			int copyInt = wS.Damage();
			healthscript.Damage(copyInt);
			if (!healthscript.dead) {
                DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(sounds.damageSound);
				//Spawn FX
				int bloodRandFXr = Random.Range(0,4);
				bloodRandFXr *= 90;
				// The hit effect gets a random quarter-turn rotation. sizeUpEffect adds 5% to its
				// x and y scale and 1 to its z scale.
				Transform blood = PoolBoss.SpawnInPool(wS.hitEffect, contact.contacts[0].point, Quaternion.Euler(0,0,bloodRandFXr));
				if (wS.sizeUpEffect) {
					blood.transform.localScale += new Vector3(blood.localScale.x * 0.05f, blood.localScale.y * 0.05f, 1f);
				}
				if (!hitDashing && direction == Vector3.down)
					anim.SetTrigger("Hit");
				if (healthscript.hp - copyInt <= 0) {
					aboutToDie = true;
					redScript.RepeatFlashing(gameObject);
				}
				hit = true;
			}
			// Any landed hit, fatal or not, replaces the current behaviour with InstantDash.
			StopAllCoroutines();
			StartCoroutine(InstantDash());
		}
		else {
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(sounds.shieldHitSound);
            PoolBoss.SpawnInPool(blockFX, contact.contacts[0].point, Quaternion.identity);
			//Spawn block FX

			Vector3 dirOff = transform.position - contact.transform.position;
            // dirOff points from the other body toward the enemy, so its negation pushes the
            // attacker away with a force of 1000 * 0.25 = 250.
            if (contact.gameObject.GetComponent<Rigidbody2D>() != null)
                contact.gameObject.GetComponent<Rigidbody2D>().AddForce(-dirOff.normalized * 1000f * 0.25f);
		}
    }

    /// <summary>
    /// Damage lands only when the contact point lies on the side opposite the facing along that
    /// axis. Example: facing right (2) needs x == 1, so a shot at the left side or level with the
    /// centre hurts, while one striking the right side does nothing, with no block effect. A facing
    /// outside 1 to 4 ignores every shot.
    /// </summary>
    public void Damage(int dmg, Vector3 contactPoint)
    {
        if (wstats == null)
            wstats = GameObject.FindGameObjectWithTag("Weapon").GetComponent<WeaponStats>();
        if (contactPoint.x > transform.position.x)
            x = 0;
        else
            x = 1;

        if (contactPoint.y > transform.position.y)
            y = 0;
        else
            y = 1;

        switch (directionInt) {
            case 1:
                if (y == 1) {

                    baseTime = delay;
                    healthscript.Damage(dmg);
                    if (!healthscript.dead) {
                        DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(sounds.damageSound);
                        if (healthscript.hp - wstats.maxDamage <= 0) {
                            aboutToDie = true;
                            redScript.RepeatFlashing(gameObject);
                        }
                        hit = true;
                    }

                }
                break;
            case 2:
                if (x == 1) {
                    baseTime = delay;
                    healthscript.Damage(dmg);
                    if (!healthscript.dead) {
                        DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(sounds.damageSound);
                        if (healthscript.hp - wstats.maxDamage <= 0) {
                            aboutToDie = true;
                            redScript.RepeatFlashing(gameObject);
                        }
                        hit = true;
                    }
                }
                break;
            case 3:
                if (y == 0) {
                    baseTime = delay;
                    healthscript.Damage(dmg);
                    if (!healthscript.dead) {
                        DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(sounds.damageSound);
                        if (healthscript.hp - wstats.maxDamage <= 0) {
                            aboutToDie = true;
                            redScript.RepeatFlashing(gameObject);
                        }
                        hit = true;
                    }
                }
                break;
            case 4:
                if (x == 0) {
                    baseTime = delay;
                    healthscript.Damage(dmg);
                    if (!healthscript.dead) {
                        DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(sounds.damageSound);
                        if (healthscript.hp - wstats.maxDamage <= 0) {
                            aboutToDie = true;
                            redScript.RepeatFlashing(gameObject);
                        }
                        hit = true;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Hides the sprite without despawning the object.
    /// </summary>
    public void DisableAfterAnim() {
        sr.enabled = false;
    }
    
}
