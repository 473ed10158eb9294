/*
 * Runs the knight's charge attack as a loop driven by AILogic. Enter unlocks facing and starts
 * line-of-sight tracking, and each Execute starts a new attack once the previous one has finished.
 * DoAttack chains three coroutines: SetupAttack stops the knight, aims it at the target and shakes
 * it for setupTime; DashAttack makes it invulnerable and launches it along the stored direction;
 * EndAttack stops it, waits, pushes it back the opposite way and rechecks transitions. Update
 * holds transition checks during a dash, and Exit resets the flags, colliders, effects,
 * pathfinding and velocity.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KnightAttackState : MonoBehaviour, AIState
{
	public Knight owner;
    public Transform hitEffect;

    public int direction;
    /// <summary>
    /// The direction code chosen in SetupAttack and reused by the dash, DashReset and the retreat.
    /// </summary>
    private int storedDirection;

    private KnightAttackTransitionCriteria stateTransition;
    private bool stateActive;
    /// <summary>
    /// True from Attack until EndAttack finishes; while it is set, the attack criteria hold back
    /// most switches.
    /// </summary>
    public bool attacking;
    private bool doingDash;

    public Animator anim;
    public AIPathing aiPath;
    public FlipArt flip;

    public CircleCollider2D breakerCir;

    public float dashDuration = 0.5f;
    public float dashDistance = 2.75f;

    public float setupTime = 1.5f;

    public bool pursueAfterSetup = true;

    /// <summary>
    /// Retreat speed multiplier; a retreat along (0, -1) becomes (0, -4).
    /// </summary>
    public float retreatFactor = 4f;
    public float retreatPause = 2f;

    public float attackEndWait = 1f;

    public float shakeAmount = 0.15f;

    bool canAttack = true;

    private WizardTeleportArea gameField;

    private Transform player;

    private Transform target;

    public GameObject dashFX;

    internal Transform transform;
    internal Rigidbody2D rigidbody2D;
    internal Collider2D collider2D;

    bool debugBool;

    public int stateID { get { return (int)StateType.Attack; } }

	/*
     * Monobehaviour methods
     */

	private void Awake()
    {
        transform = GetComponent<Transform>();
        rigidbody2D = GetComponent<Rigidbody2D>();
        collider2D = GetComponent<Collider2D>();

        stateTransition = new KnightAttackTransitionCriteria(owner);
    }

    private void OnSpawned()
    {
        // PickSpot reads gameField and player, so both must be found here first.
        gameField = GameObject.FindGameObjectWithTag("GameField").GetComponent<WizardTeleportArea>();
        player = GameObject.FindGameObjectWithTag("Player").transform;

        flip.disableFlip = false;
    }

    private void Update()
    {
        if (stateActive)
        {
            // Parsed as (!pursueAfterSetup && attacking) || doingDash: a dash always blocks the
            // checks, and the whole attack blocks them when pursueAfterSetup is false.
            if (!pursueAfterSetup && attacking || doingDash)
            {
                return;
            }

            stateTransition.CheckTransitions();
        }
    }

    /*
     * Private methods
     */

    private void DealDamage(Collider2D targetToDamage)
    {
        targetToDamage.GetComponent<HealthMod>().RegisterDamage((float)owner.attackMod.damage);
    }

    /*
     * AIState methods
     */

    public void Enter()
    {
        flip.disableFlip = false;

        flip.Rectify();

        stateActive = true;

        owner.losMod.StartTrackLOS();
    }
    public void Execute()
    {
        if (!attacking)
        {
            Attack();
        }
    }
    public void Exit()
    {
        ResetAttack();

        stateActive = false;
        // Stops the DoAttack chain along with any DashReset or RevertAnim coroutine; ResetAttack
        // has already cleared the flags and ended the invulnerability they would have handled.
        StopAllCoroutines();

        flip.disableFlip = false;
        breakerCir.enabled = false;
        dashFX.SetActive(false);
        owner.pathFindMod.enabled = true;

        owner.losMod.StopTrackLOS();

        // Zeroes any dash or retreat velocity that is still applied.
        rigidbody2D.velocity = Vector2.zero;
    }

    /*
     * Enumerators
     */

    private void Attack()
	{
	    if (!attacking)
		{
			attacking = true;
            // With attacking already true, only the Die and Search branches of the criteria can
            // fire here.
            stateTransition.CheckTransitions();

			StartCoroutine("DoAttack");
		}
	}

	IEnumerator DoAttack()
	{
        // Pathfinding stays off for the whole attack and is turned back on at the end of EndAttack
        // or in Exit.
        owner.pathFindMod.enabled = false;
		// Each yield waits for the nested coroutine to finish, so the three phases never overlap.
		yield return StartCoroutine("SetupAttack");
		yield return StartCoroutine("DashAttack");
		yield return StartCoroutine("EndAttack");
	}

    IEnumerator SetupAttack() //aiming
    {
        debugBool = true;

        rigidbody2D.velocity = Vector2.zero;

        DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget(owner.sounds.alertSound, this.transform);

        iTween.ShakeScale(this.gameObject, 
                                iTween.Hash("x", shakeAmount,
                                            "y", shakeAmount,
    "time", setupTime,
                                            "name", "ShakeAttack"
                                            ));

        // Aims through aiPath; the absolute value of its direction becomes the code stored for the
        // dash and the retreat.
        aiPath.CallRotate(owner.targetMod.target.position);

        int direction = Mathf.Abs(aiPath.direction);

        flip.Rectify();

        // Facing is locked after Rectify, so the art keeps pointing at the aim for the rest of the
        // attack.
        flip.disableFlip = true;

        anim.SetInteger("Charge", direction);

        storedDirection = direction;

        StartCoroutine(RevertAnim("Charge"));

        yield return new WaitForSeconds(setupTime);

        // doingDash is set only after the full setupTime, so transition checks still run during
        // aiming but stop for the dash.
        doingDash = true;

        debugBool = false;
    }

    IEnumerator RevertAnim(string animName)
    {
        // Keeps the integer set until animator layer 0 leaves any transition and the frame ends,
        // then sets it to -1.
        while (anim.IsInTransition(0))
        {
            yield return null;
        }

        yield return new WaitForEndOfFrame();

        anim.SetInteger(animName, -1);
    }

    IEnumerator DashAttack()
    {
        if (debugBool)
        {
            DLog.LogWarning("Bool is still true");
            DLog.Log("Current health: " + owner.healthMod.currentHealth + " Max: " + owner.healthMod.maxHealth);
        }


        // The knight is invulnerable from the start of the dash until DashReset fires, 0.2 s
        // before the dash ends.
        owner.attackableMod.GoInvulnerable();

        breakerCir.enabled = true;

        DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget(owner.sounds.dashSound, this.transform);

        Vector3 dirV = GetDirectionVector(storedDirection);

        anim.SetInteger("Dash", storedDirection);

        StartCoroutine(RevertAnim("Dash"));

        dashFX.SetActive(true);

        // dashFX is activated first because GetComponentsInChildren skips inactive children by
        // default.
        StartParticles(dashFX);

        // Speed is dashDistance / dashDuration = 2.75 / 0.5 = 5.5 along the direction. Diagonal
        // vectors such as (1, 1) are not normalised, so a diagonal dash moves about 7.8 units/s
        // and covers about 3.9 units.
        rigidbody2D.velocity = dirV * dashDistance / dashDuration;

        StartCoroutine(DashReset(dashDuration - 0.2f, storedDirection));

        yield return new WaitForSeconds(dashDuration);

        doingDash = false;

        // Emission stops, but dashFX stays active until EndAttack, so particles already emitted
        // can finish.
        StopParticles(dashFX);
    }

    IEnumerator DashReset(float time, int dir)
    {
        yield return new WaitForSeconds(time);

        // Runs 0.3 s into a 0.5 s dash, setting the facing animation and ending invulnerability at
        // the same moment.
        anim.SetInteger("Direction", dir);

        StartCoroutine(RevertAnim("Direction"));

		owner.attackableMod.StopInvulnerable();
    }

    IEnumerator EndAttack()
    {
        breakerCir.enabled = false;

        // Velocity is zeroed first, so a direction code that matches no case below leaves the
        // knight still through the retreat.
        rigidbody2D.velocity = Vector2.zero;

        yield return new WaitForSeconds(attackEndWait);

        dashFX.SetActive(false);

        // Each case pushes the knight opposite to the dash from GetDirectionVector, flips the art
        // and sets a new Direction code; code 9 dashes along (0, 1) and retreats along (0, -1).
        switch (storedDirection)
        {
            case 9: // up
                rigidbody2D.velocity = new Vector2(0, -1);
                flip.Flip();
                anim.SetInteger("Direction", 5);
                StartCoroutine(RevertAnim("Direction"));
                break;
            case 5: // down
                rigidbody2D.velocity = Vector2.up;
                flip.Flip();
                anim.SetInteger("Direction", 9);
                StartCoroutine(RevertAnim("Direction"));
                break;
            case 4: // upright
                rigidbody2D.velocity = new Vector2(1, 1);
                flip.Flip();
                anim.SetInteger("Direction", 1);
                StartCoroutine(RevertAnim("Direction"));
                break;
            case 6: // upleft
                rigidbody2D.velocity = new Vector2(-1, 1);
                flip.Flip();
                anim.SetInteger("Direction", 8);
                StartCoroutine(RevertAnim("Direction"));
                break;
            case 7: // right
                rigidbody2D.velocity = -Vector2.right;
                flip.Flip();
                anim.SetInteger("Direction", 3);
                StartCoroutine(RevertAnim("Direction"));
                break;
            case 3: // left
                rigidbody2D.velocity = Vector2.right;
                flip.Flip();
                anim.SetInteger("Direction", 7);
                StartCoroutine(RevertAnim("Direction"));
                break;
            case 2: // left
                rigidbody2D.velocity = Vector2.right;
                flip.Flip();
                anim.SetInteger("Direction", 7);
                StartCoroutine(RevertAnim("Direction"));
                break;
            case 8: // downleft
                rigidbody2D.velocity = new Vector2(-1,-1);
                flip.Flip();
                anim.SetInteger("Direction", 6);
                StartCoroutine(RevertAnim("Direction"));
                break;
            case 1: // downright
                rigidbody2D.velocity = new Vector2(1, -1);
                flip.Flip();
                anim.SetInteger("Direction", 4);
                StartCoroutine(RevertAnim("Direction"));
                break;
                
        }
        
        rigidbody2D.velocity *= retreatFactor;

        yield return new WaitForSeconds(retreatPause);

        flip.disableFlip = false;

        attacking = false;

        owner.pathFindMod.enabled = true;

        // attacking is now false, so every branch of the criteria can switch state.
        stateTransition.CheckTransitions();
    }

    Vector3 GetDirectionVector(int dir)
    {
        Vector2 dirV = Vector2.zero;

        // Each code maps to an axis or diagonal vector, and the result is negated: code 9 gives
        // (0, -1) here and returns (0, 1). Any other code returns zero, so the dash has no motion.
        switch (dir)
        {
            case 9: // up
                dirV = new Vector2(0, -1);
                break;
            case 5: // down
                dirV = Vector2.up;
                break;
            case 4: // upright
                dirV = new Vector2(1, 1);
                break;
            case 6: // upleft
                dirV = new Vector2(-1, 1);
                break;
            case 7: // right
                dirV = -Vector2.right;
                break;
            case 3: // left
                dirV = Vector2.right;
                break;
            case 2: // left
                dirV = Vector2.right;
                break;
            case 8: // downleft
                dirV = new Vector2(-1, -1);
                break;
            case 1: // downright
                dirV = new Vector2(1, -1);
                break;

        }

        return -1f * dirV;
    }

    /*
     * Class methods
     */

    void ResetAttack()
    {
        attacking = false;
        doingDash = false;

        // Exit always leaves the collider solid.
        collider2D.isTrigger = false;

		// Ends invulnerability if Exit cut the dash short before DashReset ran.
		owner.attackableMod.StopInvulnerable();

    } 

	private Vector2 PickSpot()
	{
		var randomV = Vector2.zero;

        randomV.x = Random.Range(gameField.teleportArea.xMin, gameField.teleportArea.xMax);
        randomV.y = Random.Range(gameField.teleportArea.yMin, gameField.teleportArea.yMax);

        // Keeps resampling until the point is at least 2 units from the player.
        while (Vector3.Distance(randomV, player.position) < 2)
		{
            randomV.x = Random.Range(gameField.teleportArea.xMin, gameField.teleportArea.xMax);
            randomV.y = Random.Range(gameField.teleportArea.yMin, gameField.teleportArea.yMax);
        }

		return randomV;
	}

    public void StopParticles(GameObject parentObj)
    {
        ParticleSystem[] parts = parentObj.GetComponentsInChildren<ParticleSystem>();

        for (int i = 0; i < parts.Length; i++)
        {
            // Turning emission off stops new particles only; particles already emitted keep
            // playing.
            parts[i].enableEmission = false;
        }
    }

    public void StartParticles(GameObject parentObj)
    {
        ParticleSystem[] parts = parentObj.GetComponentsInChildren<ParticleSystem>();

        for (int i = 0; i < parts.Length; i++)
        {
            parts[i].enableEmission = true;
        }
    }

}
