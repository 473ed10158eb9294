/*
 * Runs the gargoyle's attack as a four-phase swoop driven by one coroutine chain. It dashes to a
 * point beside and above the target, hovers, then swoops along a sine arc to the mirrored point on
 * the other side. After that it retreats sideways and pauses. While attacking it squares the
 * owner's attack-mode distance so the transition criteria keep it in this state mid-swoop, and
 * both EndAttack and Exit restore the cached value. The attacking flag stops Execute from starting
 * a second chain until EndAttack clears it.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class GargoyleAttackState : MonoBehaviour, AIState {
	public Gargoyle owner;
	public Transform hitEffect;
	public Animator anim;
	private GargoyleAttackTransitionCriteria stateTransition;

	/// <summary>
	/// Offset from the target to the setup point; the x sign is flipped by invertOffset for the
	/// other side, and y also sets the swoop arc height.
	/// </summary>
	public Vector3 setupOffset = new Vector3(1f,0.7f,0);

	private float attackDashDistance;

	public float setupDashSpeed = 2f;
	public float setupTime = 1f;
	public float swoopSpeed = 3f;
	public float afterSwoopPauseDuration = 1.5f;
	public float retreatSpeed = 2f;
	public float retreatDistance = 2f;
	public float retreatPause = 1.5f;
	public float swoopTime = 2f;
	public float speedMult = 1f;

	private Vector3 attackDashEndPosition = Vector3.zero;
	private Vector3 invertOffset = new Vector3(-1, 1, 0);
	private Vector3 setupPosition = Vector3.zero;
	private bool attackingTowardsLeft;
	
	private bool stateActive;

	internal Transform transform;
	internal Rigidbody2D rigidbody2D;
	
	bool attacking;

	float setupDistance;

	/// <summary>
	/// Cached once in Awake, so later changes to attackModeDistance from elsewhere are overwritten
	/// when the attack ends.
	/// </summary>
	float cachedAttackModeDistance;

	Vector3 attackDashStartPos;

	public GameObject shadow;
	public Transform spriteObj;

	float waveTime = 0;

	Vector3 currentPos;

	int i;
    public EnemySounds sounds;

	public int stateID
	{
		get { return EnemyDefines.STATE_ATTACK; }
	}
	
	void Awake() {
		transform = GetComponent<Transform>();
		rigidbody2D = GetComponent<Rigidbody2D>();
		
		stateTransition = new GargoyleAttackTransitionCriteria(owner);

		// Inverted once so these fields hold durations: the default speed 2 becomes 0.5 seconds.
		setupDashSpeed = 1f/setupDashSpeed;
		retreatSpeed = 1f/retreatSpeed;

		cachedAttackModeDistance = owner.attackMod.attackModeDistance;
    }
	
	void Update() {
		if(stateActive) {
			stateTransition.CheckTransitions();
		}
    }

	/// <summary>
	/// Resetting waveTime makes a swoop interrupted by a state change restart from its beginning.
	/// </summary>
	public void Enter() {
		ResetSwoop();
		stateActive = true;
	}
	
	public void Execute() {
		Attack();
    }
	
	public void Exit() {
        attacking = false;
        stateActive = false;
        StopAllCoroutines();
		// Restores the range in case the state is left before EndAttack ran.
		owner.attackMod.attackModeDistance = cachedAttackModeDistance;
	}
	
	void Attack() {
        if (!attacking) {
            attacking = true;
            StartCoroutine("DoAttack");
        }
	}

    /// <summary>
    /// EndAttack is started rather than awaited, so DoAttack finishes while the final pause and the
    /// clearing of attacking still run.
    /// </summary>
    IEnumerator DoAttack() {
		yield return StartCoroutine("DashToSetup");
        yield return StartCoroutine("SetupAttack");
        yield return StartCoroutine("DashAttack");
        yield return StartCoroutine("Retreat");
        StartCoroutine("EndAttack");
    }

	IEnumerator DashToSetup(){
		// Squaring widens the range only when the cached distance is above 1. For example, 2
		// becomes 4, but 0.5 would shrink to 0.25.
		owner.attackMod.attackModeDistance = cachedAttackModeDistance * cachedAttackModeDistance;
        attackingTowardsLeft = owner.targetMod.TargetIsOnLeftSide;
        if (attackingTowardsLeft) {
            // Target on the left: the gargoyle sets up at target + (1, 0.7) and swoops to target +
            // (-1, 0.7). The other case mirrors both points.
            setupPosition = owner.targetMod.target.position + setupOffset;
            attackDashEndPosition = owner.targetMod.target.position + Vector3.Scale(setupOffset, invertOffset);
        } else {
            setupPosition = owner.targetMod.target.position + Vector3.Scale(setupOffset, invertOffset);
            attackDashEndPosition = owner.targetMod.target.position + setupOffset;
        }
        setupDistance = Vector3.Distance(setupPosition, transform.position);
		// The speed is scaled so the whole distance is covered in setupDashSpeed seconds. For
		// example, a 3-unit gap at 0.5 s gives a speed of 6.
		rigidbody2D.velocity = (setupPosition - transform.position).normalized * setupDistance / setupDashSpeed;
		yield return new WaitForSeconds(setupDashSpeed);
		rigidbody2D.velocity = Vector2.zero;

	}

	IEnumerator SetupAttack(){
		rigidbody2D.velocity = Vector2.zero;
		yield return new WaitForSeconds(setupTime);
	}

	IEnumerator DashAttack(){
		anim.SetTrigger("Attack");
		attackDashStartPos = transform.position;
		bool above = false;
		// Decides the arc direction. It bulges upward when the target is above the starting point
		// and dips downward otherwise.
		if(owner.targetMod.target.position.y > transform.position.y){
			above = true;
		}
		
		Vector3 shadowOffset = shadow.transform.localPosition;

		// With speedMult 1, waveTime goes from 0 to 1 in about one second of frames. The arc
		// offset is setupOffset.y × sin(π·waveTime), peaking at 0.7 halfway through.
		while(waveTime < 1){
			currentPos = Vector3.Lerp(attackDashStartPos, attackDashEndPosition, waveTime);
			shadow.transform.position = currentPos + shadowOffset;
			if(!above){
				if(shadow.transform.localPosition.y > -.3f){
					shadow.transform.localPosition = new Vector3(shadow.transform.localPosition.x, -.3f, shadow.transform.localPosition.z);
				}
				// When dipping, the shadow is held no higher than local y -0.3 and its x follows
				// the sprite.
				shadow.transform.localPosition = new Vector3(spriteObj.localPosition.x, shadow.transform.localPosition.y, 0);
			}

			if(above){
				currentPos.y += setupOffset.y * Mathf.Sin(waveTime * Mathf.PI);
				shadow.transform.localPosition = new Vector3(spriteObj.localPosition.x, shadow.transform.localPosition.y + (setupOffset.y * Mathf.Sin(waveTime * Mathf.PI)), 0);
			}else{
				currentPos.y -= setupOffset.y * Mathf.Sin(waveTime * Mathf.PI);
			}
			transform.position = currentPos;
			waveTime += Time.deltaTime * speedMult;
			yield return null;
		}

		// Restores the shadow and resets waveTime so the next swoop starts at 0.
		shadow.transform.localPosition = shadowOffset;
		ResetSwoop();

		rigidbody2D.velocity = Vector2.zero;
        yield return new WaitForSeconds(afterSwoopPauseDuration);

    }

	IEnumerator Retreat() {
		
        // Retreats horizontally away from the direction of the swoop. With the defaults, distance
        // 2 over 0.5 s gives a speed of 4.
        rigidbody2D.velocity = attackingTowardsLeft ? -Vector2.right : Vector2.right;
        rigidbody2D.velocity *= retreatDistance / retreatSpeed;
		yield return new WaitForSeconds(retreatSpeed);
		
	}

	/// <summary>
	/// Only after retreatPause does attacking clear, letting the next Execute start a new attack.
	/// </summary>
	IEnumerator EndAttack() {
        rigidbody2D.velocity = Vector2.zero;
		yield return new WaitForSeconds(retreatPause);
		owner.attackMod.attackModeDistance = cachedAttackModeDistance;
		attacking = false;
	}

	void ResetSwoop(){
		waveTime = 0f;
	}
	/// <summary>
	/// The counter toggles 0, 1, 0, so the move sound plays on every other call.
	/// </summary>
	public void PlayMoveSound(){
		if(i == 0){
			MasterAudio.PlaySound3DAtTransformAndForget(sounds.gargMoveSound, transform);
		}
		i++;
		if(i > 1){
			i = 0;
		}
	}

	public void PlaySwoopSound(){
		MasterAudio.PlaySound3DAtTransformAndForget(sounds.gargSwoopSound, transform);
	}
}
