/*
 * Drives a timed sequence that carries the player along a chain of wall bounces while this
 * object's collider damages what it hits. MayhemCinematic engages bullet time, zooms and twists
 * the camera, then waits for the static btDone flag. When that flag is set, it switches off the
 * player's physics and controls, parents the player under mayhemGuide and calls Mayhem. Mayhem
 * builds the waypoint path by raycasting and starts MoveToPoints and Wait together. Wait slows the
 * mover to a stop, freezes the camera, ends the wobble and starts EndMayhem, which restores
 * colliders, parenting, controls and camera tracking and clears the invulnerability flag.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DarkTonic.MasterAudio;


public class MayhemTest : MonoBehaviour
{
    /// <summary>
    /// MayhemCinematic polls this each frame; as soon as it reads true, the cinematic clears it and
    /// launches the run.
    /// </summary>
    public static bool btDone = false;
    public BulletTime bt;
    public float zoomLevel, zoomTimeIn, zoomTimeOut, twistLevel;
    private bool wobbleActivated;
    private FollowCamera followScript;
    public GameObject mayhemParticles;
    public GameObject mayhemInitialFX;
    public GameObject maleParticles;
    public GameObject femaleParticles;
    public GameObject maleInitial;
    public GameObject femaleInitial;
    private float xOrig;
    private float yOrig;
    private RaycastHit2D hit;
    private Vector3 rayDir;
    public float speed = 4f;
    private float originalSpeed;
    public Vector3[] waypoints;
    private Transform player;
    public Transform ObjectToMove;
    public Animator anim;
    /// <summary>
    /// Static, so every instance shares it: starting is true from the cinematic's start until the
    /// run launches.
    /// </summary>
    public static bool starting;
    /// <summary>
    /// Static and shared: true from the start of MayhemCinematic until the end of EndMayhem; the
    /// death and reset handlers also clear it.
    /// </summary>
    public static bool inMayhem;
    public GameObject mayhemGuide, weapon;
    public Transform parent;
    public HealthScript playerHealth;
    private bool slow;
    public LayerMask mask;
    public CircleCollider2D cir2d;
    private FollowCamera follow;
    public Vector3 offset1, offset2, offset3,offset4,offset5,offset6;
    private GameObject[] enemies;
    public bool mayhemActivated, mayhemSequence;
    public UIIndicatorCop uiCop;
    private bool done;
    private bool force;
    /// <summary>
    /// The orthographic size captured just before the zoom-in, so OnCameraZoomComplete can tween
    /// back to it.
    /// </summary>
    private float baseOrtho;

    #region Sounds

    [SoundGroupAttribute]
    public string soundMayhemInitial;
    [SoundGroupAttribute]
    public string soundMayhemBoost;
    [SoundGroupAttribute]
    public string soundMayhemStop;
    [SoundGroupAttribute]
    public string soundMayhemHit;

    #endregion

    #region Methods

    void Start ()
    {
        inMayhem = false;
        uiCop = GameObject.FindGameObjectWithTag("Scripts2").GetComponent<UIIndicatorCop>();
        follow = Camera.main.GetComponent<FollowCamera>();
        player = GameObject.FindGameObjectWithTag("Player").transform;
        // Fifty slots, matching the n of 50 that MayhemCinematic passes to Mayhem; a larger n
        // would index past the end.
        waypoints = new Vector3[50];
        followScript = Camera.main.GetComponent<FollowCamera>();
        // Saved so CameraFreeze can restore the smoothing that MayhemCinematic overrides with 100.
        xOrig = followScript.xSmooth;
        yOrig = followScript.ySmooth;
        cir2d.enabled = false;
        originalSpeed = speed;

    }

    void OnEnable()
    {
        // Each subscription here has a matching removal in OnDisable, so the static events never
        // call into a disabled component.
        GameEvents.gameReset += HandlegameReset;
        GameEvents.playerDead += HandlePlayerDeath;
        GameEvents.deathEvent += HandlePlayerDeath;
    }

    void OnDisable()
    {
        GameEvents.gameReset -= HandlegameReset;
        GameEvents.playerDead -= HandlePlayerDeath;
        GameEvents.deathEvent -= HandlePlayerDeath;
    }

    /// <summary>
    /// Handles both playerDead and deathEvent. Clearing wobbleActivated ends the CameraWobble loop
    /// at its next check.
    /// </summary>
    void HandlePlayerDeath()
    {
        mayhemSequence = false;
        wobbleActivated = false;
        btDone = false;
        starting = false;
        inMayhem = false;
    }

    void HandlegameReset()
    {
        mayhemSequence = false;
        inMayhem = false;
    }

    /// <summary>
    /// Fills waypoints[0..n-1] by bouncing a ray from startPoint, then runs MoveToPoints and Wait
    /// side by side; timer is the run length that Wait counts down.
    /// </summary>
    void Mayhem(Vector3 startPoint, int n, float timer)
    {
        PowerUpManager.isInvulnerable = true;
        // At first this has only a z component, so the first ray starts at startPoint itself.
        // Afterwards it holds the last hit normal, which moves each new ray 0.01 off the surface
        // it just hit.
        Vector3 norm = new Vector3(0,0,-1);
        for (int i = 0; i < n; i++)
        {
            // The ray reaches up to 25 units and tests only the layers in mask. If nothing is hit,
            // hit.point and hit.normal are zero, so the waypoint becomes (0, 0, -1).
            hit = Physics2D.Raycast(startPoint + norm*0.01f, rayDir, 25, mask);
            Vector3 t = new Vector3(hit.point.x, hit.point.y, -1);
            norm = new Vector3(hit.normal.x, hit.normal.y, -1);
            waypoints[i] = t;
            Vector3 diff = (t - startPoint).normalized;
            // A nearly axis-aligned segment, such as diff (0.05, 0.99), gets a random new
            // direction instead of a reflection. Any other segment is mirrored about the hit
            // normal.
            if (Mathf.Abs(diff.x) <= 0.1f || Mathf.Abs(diff.y) <= 0.1f)
            {
                Debug.Log("Match");
                rayDir = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), 0);
            }
            else 
            {
                rayDir = Vector3.Reflect((t - startPoint).normalized, norm);
            }
            // Each hit point becomes the start of the next ray, so the path is a chain of bounces.
            startPoint = t;
        }

        StartCoroutine(Wait(timer));
        StartCoroutine(MoveToPoints());
        
    }

    /// <summary>
    /// Runs when the zoom-in finishes: it untwists the camera and zooms back out over zoomTimeOut.
    /// When the rotation completes, InitialRotDone starts CameraWobble.
    /// </summary>
    void OnCameraZoomComplete()
    {
        Debug.Log("Base ortho size: " + baseOrtho);
        Transform camTrans = Camera.main.transform;
        camTrans.DORotate(Vector3.zero, zoomTimeOut).OnComplete(InitialRotDone);
        DOTween.To(()=> Camera.main.orthographicSize, x=> Camera.main.orthographicSize = x, baseOrtho, zoomTimeOut);
    }

    void InitialRotDone()
    {
        Debug.Log("InitialRotDone()");
        StartCoroutine(CameraWobble());
    }

    /// <summary>
    /// The setup runs once; then the loop below waits a frame at a time for btDone, or ends if the
    /// player's hp reaches 0.
    /// </summary>
    public IEnumerator MayhemCinematic(float timer)
    {
        inMayhem = true;
        weapon = GameObject.FindGameObjectWithTag("Weapon");
        if (Tutorial.inTutorial)
        {
            uiCop.DisablePointers();
        }
        mayhemSequence = true;
        starting = true;
        Debug.Log("mayhem activated");
        mayhemActivated = true;
        // Overrides the follow smoothing for the run; CameraFreeze later restores the xOrig and
        // yOrig saved in Start.
        followScript.xSmooth = 100;
        followScript.ySmooth = 100;
        if (playerHealth.hp <= 0)
        {
            StopAllCoroutines();
        }
        Debug.Log("Engaging bullet time");
        bt.EngageBulletTime();
        baseOrtho = Camera.main.orthographicSize;
        // The zoom and the twist both last zoomTimeIn; only the zoom's completion continues the
        // camera chain.
        DOTween.To(() => Camera.main.orthographicSize, x => Camera.main.orthographicSize = x, zoomLevel, zoomTimeIn).OnComplete(OnCameraZoomComplete);
        Transform camTrans = Camera.main.transform;
        camTrans.DORotate(new Vector3(0, 0, twistLevel), zoomTimeIn);
        MasterAudio.PlaySoundAndForget(soundMayhemInitial);
        mayhemInitialFX.SetActive(true);

        Debug.Log("Is Male? " + AppOptions.bGlobalIsMale);
        if (AppOptions.bGlobalIsMale)
        {
            maleInitial.SetActive(true);
            femaleInitial.SetActive(false);
        }
        else
        {
            femaleInitial.SetActive(true);
            maleInitial.SetActive(false);
        }
        while (true)
        {
            if (playerHealth.hp <= 0)
            {
                break;
            }
            if (btDone)
            {
                btDone = false;
                Debug.Log("Hit this one");
                // The player's collider, its physics and PlayerControl are switched off while it
                // rides mayhemGuide; EndMayhem turns each of them back on.
                player.transform.GetComponent<CircleCollider2D>().enabled = false;
                player.GetComponent<Rigidbody2D>().isKinematic = true;
                // The weapon's BoxCollider2D is preferred; its CircleCollider2D is disabled only
                // when it has no box, and EndMayhem re-enables with the same preference.
                if (weapon.GetComponent<BoxCollider2D>() != null)
                {
                    weapon.GetComponent<BoxCollider2D>().enabled = false;
                }
                else if (weapon.GetComponent<CircleCollider2D>() != null)
                {
                    weapon.GetComponent<CircleCollider2D>().enabled = false;
                }
                parent.transform.position = new Vector3(player.transform.position.x, player.transform.position.y, 0);
                player.transform.parent = mayhemGuide.transform;
                cir2d.enabled = true;
                // The int overload excludes the upper bound, so this picks 1 to 4, one of the four
                // diagonal directions.
                switch (UnityEngine.Random.Range(1, 5))
                {
                    case 1:
                        rayDir = new Vector3(1, 1, 0);
                        break;
                    case 2:
                        rayDir = new Vector3(1, -1, 0);
                        break;
                    case 3:
                        rayDir = new Vector3(-1, -1, 0);
                        break;
                    case 4:
                        rayDir = new Vector3(-1, 1, 0);
                        break;
                }
                // Starts from ObjectToMove's position with 50 waypoints and a 5-second run; Wait
                // plays the stop sound 0.75 s before that time is up.
                Mayhem(ObjectToMove.transform.position, 50, 5);
                Debug.Log("woohoo");
                player.GetComponent<PlayerControl>().enabled = false;
                mayhemParticles.SetActive(true);
                StartParticles(mayhemParticles);
                if (AppOptions.bGlobalIsMale)
                {
                    maleParticles.SetActive(true);
                    femaleParticles.SetActive(false);
                }
                else
                {
                    femaleParticles.SetActive(true);
                    maleParticles.SetActive(false);
                }
                starting = false;
                mayhemInitialFX.SetActive(false);
                StopCoroutine("MayhemCinematic");
                MasterAudio.PlaySoundAndForget(soundMayhemBoost);
            }
            yield return null;
        }
    }

	IEnumerator Wait (float timer)
    {
		// With a timer of 5, this first waits 4.25 s. Next come bullet time, the camera freeze and
		// a 0.6 s tween of speed down to 0. After 0.5 s the wobble stops, and after another 0.25 s
		// EndMayhem starts.
		yield return new WaitForSeconds (timer - 0.75f);
        MasterAudio.PlaySoundAndForget(soundMayhemStop);
        // Started by name so that EndMayhem's StopCoroutine("CameraFreeze") can stop it; a
        // coroutine started by reference cannot be stopped by its name.
        StartCoroutine("CameraFreeze");
        Debug.Log("Engaging bullet time");
        bt.EngageBulletTime();
        Debug.Log("Timer done");
        // iTween calls SpeedDown by name with each interpolated value, so renaming that method
        // stops the slowdown without any error.
        iTween.ValueTo(gameObject, iTween.Hash("from", speed, "to", 0f, "time", 0.6f, "onupdate", "SpeedDown"));
        yield return new WaitForSeconds(0.5f);
        if (Tutorial.inTutorial)
        {
            // Only in the tutorial: each Enemy-tagged object that has a SlimeAI takes 2 damage at
            // this point.
            enemies = GameObject.FindGameObjectsWithTag("Enemy");
            foreach (GameObject e in enemies)
            {
                SlimeAI script = e.GetComponent<SlimeAI>();
                if (script != null)
                {
                    script.Damage(2);
                }
            }
        }
        wobbleActivated = false;
        // 65 and 66 are the ids CameraWobble gives its rotation tweens. Killing them and clearing
        // wobbleActivated stops the wobble before the camera turns back to zero.
        DOTween.Kill(65);
        DOTween.Kill(66);
        Transform camTrans = Camera.main.transform;
        camTrans.DORotate(Vector3.zero, zoomTimeOut);
        StopParticles(mayhemParticles);
        yield return new WaitForSeconds(0.25f);
        StartCoroutine(EndMayhem());
        yield return null;
    }

    public void SpeedDown(float val)
    {
        speed = val;
    }

    /// <summary>
    /// An endless loop: each frame, after rendering, it puts the camera on the player with each
    /// axis clamped to the follow bounds. With xMin 0 and xMax 20, a player at x 25 puts the camera
    /// at x 20.
    /// </summary>
    IEnumerator CameraFreeze()
    {
        followScript.xSmooth = xOrig;
        followScript.ySmooth = yOrig;
        follow.tracking = false;
        float posX = player.position.x;
        float posY = player.position.y;
        while (true)
        {
            yield return new WaitForEndOfFrame();

            if (player.position.x > follow.xMax)
            {
                posX = follow.xMax;
            }
            else if (player.position.x < follow.xMin)
            {
                posX = follow.xMin;
            }
            else
            {
                posX = player.position.x;
            }

            if (player.position.y > follow.yMax)
            {
                posY = follow.yMax;
            }
            else if (player.position.y < follow.yMin)
            {
                posY = follow.yMin;
            }
            else
            {
                posY = player.position.y;
            }

            Camera.main.transform.position = new Vector3(posX, posY, Camera.main.transform.position.z);
            yield return null;
        }
    }

	/// <summary>
	/// Undoes what MayhemCinematic changed, then after 0.5 s restores speed, hides the particles
	/// and clears the invulnerability and sequence flags.
	/// </summary>
	IEnumerator EndMayhem()
	{
		cir2d.enabled = false;
		player.transform.GetComponent<CircleCollider2D>().enabled = true;
		player.GetComponent<Rigidbody2D>().isKinematic = false;

        if (weapon.GetComponent<BoxCollider2D>() != null)
        {
            weapon.GetComponent<BoxCollider2D>().enabled = true;
        }
        else if (weapon.GetComponent<CircleCollider2D>() != null)
        {
            weapon.GetComponent<CircleCollider2D>().enabled = true;
        }

        player.transform.parent = null;
		player.GetComponent<PlayerControl>().enabled = true;
        StopCoroutine("CameraFreeze");
        follow.tracking = true;
        Debug.Log("Mayhem deactivated");
        mayhemActivated = false;
        yield return new WaitForSeconds(0.5f);
        speed = originalSpeed;
        mayhemParticles.SetActive(false);
        mayhemSequence = false;
        PowerUpManager.isInvulnerable = false;
        if (Tutorial.inTutorial)
        {
            uiCop.EnablePointers();
        }
        // Stops every coroutine on this component, including MoveToPoints, which stalls once speed
        // has reached 0.
        StopAllCoroutines();
        inMayhem = false;
    }

    IEnumerator MoveToPoints()
    {
        // Visits the waypoints in order, moving at most speed * deltaTime per frame until within
        // 0.5 units of each. From the second waypoint on, the hit sound plays on every frame of
        // travel.
        for (int i = 0; i < waypoints.Length; i++)
        {
            while (Vector3.Distance(ObjectToMove.transform.position, waypoints[i]) > 0.5f)
            {
                if (i > 0)
                {
                    MasterAudio.PlaySoundAndForget(soundMayhemHit);
                }
                ObjectToMove.transform.position = Vector3.MoveTowards(ObjectToMove.transform.position, waypoints[i], speed * Time.deltaTime);
                yield return null;
            }
        }
    }

    /// <summary>
    /// done and force are reset for each collision. Breakables take 100 damage. Enemies take 3
    /// through Damage and a push of 5000 away from this object; a non-boss AttackableMod takes 3
    /// only when there is no Damage component.
    /// </summary>
    void OnCollisionEnter2D(Collision2D coll)
    {
        done = false;
        force = false;
        if (coll.gameObject.tag == "Breakable")
        {
            BreakableScript script = coll.gameObject.GetComponent<BreakableScript>();
            if (script == null)
            {
                Debug.LogError("Bad script");
            }
            script.Damage(coll.transform.position, 100);

        }
        else if (coll.gameObject.tag == "Enemy")
        {
            Debug.Log("Mayhem hit: " + coll.gameObject.name);
            Damage script = coll.gameObject.GetComponent<Damage>();
            if (script != null)
            {
                script.ReceiveDamage(3);
                done = true;
            }

            Rigidbody2D rb = coll.rigidbody;
            if (rb != null)
            {
                rb.AddForce((coll.transform.position - transform.position).normalized * 5000);
                force = true;
            }
            Debug.Log("Damaging enemy");
            if (!done)
            {
                AttackableMod mod = coll.gameObject.GetComponent<AttackableMod>();
                if (mod != null && !mod.isBoss)
                {
                    mod.ExternalDamage(3, transform.position, false);
                }
            }

        }
    }

    public void StopParticles(GameObject parentObj)
    {
        // Only the emission flag changes, so particles that are already alive finish their
        // lifetime.
        var particles = parentObj.GetComponentsInChildren<ParticleSystem>();
        for(int i = 0; i < particles.Length; i++)
        {
            particles[i].enableEmission = false;
        }
    }

    public void StartParticles(GameObject parentObj)
    {
        var particles = parentObj.GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < particles.Length; i++)
        {
            particles[i].enableEmission = true;
        }
    }

    /// <summary>
    /// Each tween lasts twice zoomTimeOut, but a new target is set every zoomTimeOut, alternating
    /// between -twistLevel and +twistLevel until wobbleActivated goes false.
    /// </summary>
    IEnumerator CameraWobble()
    {
        wobbleActivated = true;
        Transform camTrans = Camera.main.transform;
        Vector3 twist1 = new Vector3(0, 0, twistLevel);
        Vector3 twist2 = new Vector3(0, 0, -twistLevel);
        camTrans.DORotate(twist1, zoomTimeOut);
        while (wobbleActivated)
        {
            Debug.Log("Wobblin'");
            camTrans.DORotate(twist2, zoomTimeOut*2).SetId(65);
            yield return new WaitForSeconds(zoomTimeOut);
            camTrans.DORotate(twist1, zoomTimeOut*2).SetId(66);
            yield return new WaitForSeconds(zoomTimeOut);
        }
    }

    #endregion
}
