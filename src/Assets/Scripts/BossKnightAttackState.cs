/*
 * Runs the boss's attack state, alternating between two attack patterns each time Execute starts a
 * new attack. The first pattern charges up and then dashes along one axis until it hits a
 * "Blocker", recoils and is stunned. The second picks a setup point beside the target, charges up,
 * makes a timed dash at the target and then retreats and is stunned. The attacking and doingDash
 * flags are shared between the coroutines and Update, and they hold off transition checks until
 * the sequence is done. Each duration and speed is scaled by the GotHit state's healthStage.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;
using System;
using DG.Tweening;

public class BossKnightAttackState : MonoBehaviour, AIState {
	public BossKnight owner;

	public Transform hitEffect;

	public float dashSpeed = 0.5f;
	public float dashDistance = 2.75f;
	public float dashDistance2 = 5f;

	public float setupTime = 1.5f;
	public bool pursueAfterSetup = true;
	private Vector3 attackDashStartPos;
	private Vector3 setupPosition = Vector3.zero;
	public Vector3 setupOffset = new Vector3(1f, 0.7f, 0);
	private Vector3 invertOffset = new Vector3(-1f, 1f , 0);
	private Vector3 attackDashEndPosition = Vector3.zero;
	private float setupDistance;

	public float dashDuration = 0.5f;

	public float retreatFactor = 4f;
	public float retreatPause = 2f;
	public float attackEndWait = 1f;

	public float shakeAmount = 0.15f;

	public float knockForce = 0.5f;

	public float jumpTime = 1f;
	public float jumpHeight = 0.5f;

	public float velocityNudge = 2f;
	public float stunTime = 2f;

	/// <summary>
	/// Animator code of the last dash. The dash coroutines set it to 2 for left, 7 for right, 5 for
	/// down and 9 for up, and EndAttack reads it to pick the retreat direction.
	/// </summary>
	public int direction;

	public float setupDashSpeed = 2f;

	private float curTime;
	private BossKnightAttackTransitionCriteria stateTransition;
	private bool stateActive;
	private bool canAttack = true;
	public bool attacking;
	private bool doingDash;
	/// <summary>
	/// Flipped by every DoAttack call, so attacks alternate: true runs the blocker dash, false runs
	/// the setup-and-retreat pattern.
	/// </summary>
	private bool dashAttack = true;

	public Animator anim;
	public AIPathing aiPath;

	public GameObject dashFX;

	public Transform stunFX;
	public FlipArt flip;
	public Hover hover;

	private WizardTeleportArea gameField;
	private Transform player;
	private Transform target;

	public bool dashing;

	public float dizzySoundWait = 0.25f;

	public float dashWait1;
	public float dashWait2;

	public int stateID {
		get { return 2; }
	}
	internal Transform transform;
	internal Rigidbody2D rigidbody2D;
	internal Collider2D collider2D;
	
	private Vector3 initialCharge;
	/// <summary>
	/// Holds the unmodified attack-mode distance, so DashToSetup always squares the original value
	/// and not a value it already squared.
	/// </summary>
	private float cachedAttackModeDistance;

	void Awake() {
		transform = GetComponent<Transform>();
		rigidbody2D = GetComponent<Rigidbody2D>();
		collider2D = GetComponent<Collider2D>();
		// This reads owner.attackMod in Awake, so owner must be assigned in the inspector before
		// this component wakes.
		cachedAttackModeDistance = owner.attackMod.attackModeDistance;
		stateTransition = new BossKnightAttackTransitionCriteria(owner);
	}

	void OnSpawned() {
		dashFX.SetActive(false);
		gameField = GameObject.FindGameObjectWithTag("GameField").GetComponent<WizardTeleportArea>();
		player = GameObject.FindGameObjectWithTag("Player").transform;
	}

	void Update() {
		if (stateActive) {
			// While a dash is committed, or while attacking with pursueAfterSetup off, no
			// transition can pull the boss out in the middle of the sequence.
			if ((!pursueAfterSetup && attacking) || doingDash)
				return;

			stateTransition.CheckTransitions();
		}
	}

	public void Enter() {
		stateActive = true;
		owner.losMod.StartTrackLOS();
		dashFX.SetActive(true);
	}

	public void Execute() {
		if (!attacking) {
			 DLog.Log("Executing attack");
			Attack();
		}
	}

	public void Exit() {
		ResetAttack();
		stateActive = false;
		StopAllCoroutines();
		owner.losMod.StopTrackLOS();
		rigidbody2D.velocity = Vector2.zero;
		dashFX.SetActive(false);
	}

	void DealDamage(Collider2D targetToDamage) {
		targetToDamage.GetComponent<HealthMod>().RegisterDamage((float) owner.attackMod.damage);
	}

	void Attack() {
		if(!attacking) {
			attacking = true;
			// Transitions are checked once right after attacking is set, so criteria that look at
			// that flag see the new value before the coroutine starts.
			stateTransition.CheckTransitions();
			StartCoroutine("DoAttack");
		}
	}

	IEnumerator DoAttack() {
		if(dashAttack) {
			DLog.Log("Attack1");
			dashAttack = false;
			yield return StartCoroutine("SetupAttack");
			yield return StartCoroutine("DashAttack");
		}
		else {
			DLog.Log("Attack2");
			dashAttack = true;
			yield return StartCoroutine("DashToSetup");
			yield return StartCoroutine("SetupAttack");
			yield return StartCoroutine("DashAttack2");
			yield return StartCoroutine("EndAttack");
		}
	}

	IEnumerator SetupAttack() {
		if(!stateActive || BossKnightDieState.dead) {
			yield break;
		}

		rigidbody2D.velocity = Vector2.zero;
		MasterAudio.PlaySound3DAtTransformAndForget(owner.sounds.alertSound, null);
		transform.DOShakeScale(setupTime, shakeAmount, 10, 90f, true);

		owner.attackableMod.GoInvulnerable();

		anim.SetInteger("Charge", 5);
		yield return new WaitForEndOfFrame();
		StartCoroutine(RevertAnim("Charge"));

		// healthStage is an int, so healthStage / 2 uses integer division. At stage 1 the divisor
		// is 0.9, giving 1.5 / 0.9 ≈ 1.67 s. At stage 2 it is 1.9, giving about 0.79 s.
		yield return new WaitForSeconds(setupTime / (0.9f + owner.gotHitState.healthStage / 2));
		// From here on Update stops checking transitions until doingDash is cleared by DashAttack2
		// or ResetAttack.
		doingDash = true;
	}

	/// <summary>
	/// Integer animator parameters are used like one-shot triggers. The code waits until layer 0
	/// has finished its transition, then sets the parameter back to -1 so the state is not entered
	/// again.
	/// </summary>
	IEnumerator RevertAnim(string animName) {
		while (anim.IsInTransition(0)) {
			yield return null;
		}
		yield return new WaitForEndOfFrame();
		anim.SetInteger(animName, -1);
	}

	IEnumerator DashAttack() {
		if(!stateActive) {
			yield break;
		}

		initialCharge = owner.targetMod.target.position - transform.position;
		// Picks the dominant axis, and a tie goes to the horizontal one. For example, an offset of
		// (3, -5) has |y| larger and y negative, so the dash goes down with direction 5.
		float maxV3 = Mathf.Max(Mathf.Abs(initialCharge.x), Mathf.Abs(initialCharge.y));
		if(Mathf.Abs(initialCharge.x) == maxV3) {
			if(initialCharge.x < 0) {// LEFT
				initialCharge = Vector3.left;
				direction = 2;
			}
			else {// RIGHT
				initialCharge = Vector3.right;
				direction = 7;
			}
		}
		else {
			if(initialCharge.y < 0) {// BOTTOM
				initialCharge = Vector3.down;
				direction = 5;
			}
			else {// TOP
				initialCharge = Vector3.up;
				direction = 9;
			}
		}

		StartCoroutine("DashSounds");

		anim.SetInteger("Dash", direction);
		DLog.Log("Dashing: " + anim.GetInteger("Dash"));
		StartCoroutine(RevertAnim("Dash"));

		StartParticles(dashFX);
		dashing = true;
		flip.disableFlip = true;

		Vector2 vel = initialCharge;
		MasterAudio.PlaySound3DAtTransformAndForget(owner.sounds.dashSound, transform);
		// The velocity is set again every frame until OnCollisionEnter2D with a "Blocker" clears
		// dashing, so the dash has no time or distance limit.
		while(dashing) {
			rigidbody2D.velocity = vel * dashSpeed * (0.9f + owner.gotHitState.healthStage / 2);
			yield return null;
		}
		DLog.Log("Broke dash loop");

		StopParticles(dashFX);
		rigidbody2D.velocity = Vector2.zero;

		// The recoil target is knockForce units back along the dash direction, for example 0.5
		// units right after a leftward dash.
		Vector3 knockbackPoint = transform.position - initialCharge * knockForce;
		transform.DOShakeScale(setupTime, shakeAmount, 10, 90f, true);

		StopCoroutine("DashSounds");
		MasterAudio.PlaySound3DAtTransformAndForget(owner.sounds.bossKnightThudSound, transform);

		anim.SetTrigger("Hit");
		owner.attackableMod.StopInvulnerable();

		// Steering only happens while the boss is farther than 0.5 from the recoil point. A
		// knockForce of 0.5 or less starts the boss already within range, so the loop ends at
		// once.
		while(Vector3.Distance(transform.position, knockbackPoint) > 0.5f) {
			rigidbody2D.velocity = (knockbackPoint - transform.position) * velocityNudge * (0.9f + owner.gotHitState.healthStage / 2);
			yield return null;
		}
		PoolBoss.SpawnInPool(stunFX, transform.position, Quaternion.identity);
		DLog.Log("Arrived at knockback point");

		float timer = 0f;

		StartCoroutine("DizzySounds");

		anim.SetTrigger("Stunned");
		// The stun lasts stunTime divided by the health factor (2 / 0.9 ≈ 2.2 s at stage 1). It
		// ends early on the first frame that attackableMod.hit is true.
		while(timer <= stunTime / (0.9f + owner.gotHitState.healthStage / 2)) {
			timer += Time.deltaTime;

			if(owner.attackableMod.hit) {
				break;
			}

			yield return null;
		}

		flip.disableFlip = false;
		StopCoroutine("DizzySounds");

		DLog.Log("Ending attack after stun");
		anim.SetTrigger("ResetToIdle");

		// Clearing attacking lets the next Execute start the other pattern, unless the transition
		// check moves to another state first.
		attacking = false;
		stateTransition.CheckTransitions();
	}

	void OnCollisionEnter2D(Collision2D coll) {
		if(coll.transform.tag == "Blocker") {
			DLog.Log("Hit blocker");
			dashing = false;
		}
	}

	void ResetAttack() {
		attacking = false;
		doingDash = false;
	}

	/// <summary>
	/// Rejection sampling: it draws uniform points in the teleport area until one is at least 2
	/// units from the player.
	/// </summary>
	Vector2 PickSpot() {
		Vector2 point = Vector2.zero;
		point.x = UnityEngine.Random.Range(gameField.teleportArea.xMin, gameField.teleportArea.xMax);
		point.y = UnityEngine.Random.Range(gameField.teleportArea.yMin, gameField.teleportArea.yMax);

		while(Vector3.Distance(point, player.position) < 2f) {
			point.x = UnityEngine.Random.Range(gameField.teleportArea.xMin, gameField.teleportArea.xMax);
			point.y = UnityEngine.Random.Range(gameField.teleportArea.yMin, gameField.teleportArea.yMax);
		}

		return point;
	}

	private bool attackingTowardsLeft;

	IEnumerator DashToSetup() {
		// Squares the cached distance, so an original 3 becomes 9 each time and never compounds.
		owner.attackMod.attackModeDistance = cachedAttackModeDistance * cachedAttackModeDistance;
		attackingTowardsLeft = owner.targetMod.TargetIsOnLeftSide;
		// The setup point is target + setupOffset when the target is on the left, and the mirrored
		// offset otherwise. With the default (1, 0.7), the two points are (±1, 0.7) from the
		// target.
		if(attackingTowardsLeft) {
			setupPosition = owner.targetMod.target.position + setupOffset;
			attackDashEndPosition = owner.targetMod.target.position + Vector3.Scale(setupOffset, invertOffset);
		}
		else {
			setupPosition = owner.targetMod.target.position + Vector3.Scale(setupOffset, invertOffset);
			attackDashEndPosition = owner.targetMod.target.position + setupOffset;
		}
		
		setupDistance = Vector3.Distance(setupPosition, transform.position);
		rigidbody2D.velocity = (setupPosition - transform.position).normalized * setupDistance / setupDashSpeed * (0.9f + owner.gotHitState.healthStage / 2);
		rigidbody2D.velocity = Vector2.zero;
		yield return null;
	}

	IEnumerator DashAttack2() {
		if(!stateActive) {
			yield break;
		}

		owner.attackableMod.GoInvulnerable();
		initialCharge = owner.targetMod.target.position - transform.position;
		float maxV3 = Mathf.Max(Mathf.Abs(initialCharge.x), Mathf.Abs(initialCharge.y));
		if(Mathf.Abs(initialCharge.x) == maxV3) {
			if(initialCharge.x < 0) {// LEFT
				initialCharge = Vector3.left;
				direction = 2;
			}
			else {// RIGHT
				initialCharge = Vector3.right;
				direction = 7;
			}
		}
		else {
			if(initialCharge.y < 0) {// BOTTOM
				initialCharge = Vector3.down;
				direction = 5;
			}
			else {// TOP
				initialCharge = Vector3.up;
				direction = 9;
			}
		}

		StartCoroutine("DashSounds");

		anim.SetInteger("Dash", direction);
		DLog.Log("Dashing: " + anim.GetInteger("Dash"));
		StartCoroutine(RevertAnim("Dash"));
		StartParticles(dashFX);

		// The dash aims at the target's exact position, not a snapped axis. With defaults at stage
		// 1 the speed is 5 / 0.5 × 0.9 = 9 units per second.
		rigidbody2D.velocity = (owner.targetMod.target.position - transform.position).normalized * dashDistance2 / dashDuration * (0.9f + owner.gotHitState.healthStage / 2);
		// The facing reset is delayed by dashDuration multiplied by the health factor, while the
		// dash itself waits dashDuration unscaled.
		StartCoroutine(DashReset(dashDuration * (0.9f + owner.gotHitState.healthStage / 2), direction));

		yield return new WaitForSeconds(dashDuration);
		// Clearing doingDash here lets Update resume transition checks during EndAttack.
		doingDash = false;

		StopCoroutine("DashSounds");

		StopParticles(dashFX);
		owner.attackableMod.StopInvulnerable();
	}

	IEnumerator DashReset(float time, int dir) {
		yield return new WaitForSeconds(time);
		anim.SetInteger("Direction", dir);
		StartCoroutine(RevertAnim("Direction"));
	}

	IEnumerator EndAttack() {
		rigidbody2D.velocity = Vector2.zero;
		yield return new WaitForSeconds(attackEndWait);
		anim.SetTrigger("ResetToIdle");
		flip.disableFlip = true;
		DLog.Log("Direction: " + direction);
		// The push and the facing are roughly opposite to the dash: after a right dash (7) the
		// boss moves left and faces 3, and after an up dash (9) it moves down and faces 5.
		switch (direction)
		{
			case 9:
				rigidbody2D.velocity = new Vector2(0, -1);
				flip.Flip();
				anim.SetInteger("Direction", 5);
				StartCoroutine(RevertAnim("Direction"));
				break;
			case 5:
				rigidbody2D.velocity = Vector2.up;
				flip.Flip();
				anim.SetInteger("Direction", 9);
				StartCoroutine(RevertAnim("Direction"));
				break;
			case 4:
				rigidbody2D.velocity = new Vector2(1, 1);
				flip.Flip();
				anim.SetInteger("Direction", 1);
				StartCoroutine(RevertAnim("Direction"));
				break;
			case 6:
				rigidbody2D.velocity = new Vector2(-1, 1);
				flip.Flip();
				anim.SetInteger("Direction", 8);
				StartCoroutine(RevertAnim("Direction"));
				break;
			case 7:
				rigidbody2D.velocity = -Vector2.right;
				flip.Flip();
				anim.SetInteger("Direction", 3);
				StartCoroutine(RevertAnim("Direction"));
				break;
			case 3:
				rigidbody2D.velocity = Vector2.right;
				flip.Flip();
				anim.SetInteger("Direction", 7);
				StartCoroutine(RevertAnim("Direction"));
				break;
			case 2:
				rigidbody2D.velocity = Vector2.right;
				flip.Flip();
				anim.SetInteger("Direction", 7);
				StartCoroutine(RevertAnim("Direction"));
				break;
			case 8:
				rigidbody2D.velocity = new Vector2(-1, -1);
				flip.Flip();
				anim.SetInteger("Direction", 6);
				StartCoroutine(RevertAnim("Direction"));
				break;
			case 1:
				rigidbody2D.velocity = new Vector2(1, -1);
				flip.Flip();
				anim.SetInteger("Direction", 4);
				StartCoroutine(RevertAnim("Direction"));
				break;
		}

		// With retreatFactor 4, a unit push becomes 4 units per second, and a diagonal one about
		// 5.7.
		rigidbody2D.velocity *= retreatFactor;
		// With retreatPause 2 at stage 1, the boss drifts for 2 / 2 / 0.9 ≈ 1.11 s before the stun
		// starts.
		yield return new WaitForSeconds(retreatPause / 2f / (0.9f + owner.gotHitState.healthStage / 2));
	
		float timer = 0f;

		StartCoroutine("DizzySounds");

		anim.SetTrigger("Stunned");
		while(timer <= stunTime / (0.9f + owner.gotHitState.healthStage / 2)) {
			timer += Time.deltaTime;

			if(owner.attackableMod.hit) {
				break;
			}

			yield return null;
		}

		flip.disableFlip = false;
		StopCoroutine("DizzySounds");

		anim.SetTrigger("ResetToIdle");

		DLog.Log("Ending pathing");
		attacking = false;
		stateTransition.CheckTransitions();
	}

	/// <summary>
	/// This walks every ParticleSystem under parentObj, so emission stops but particles already
	/// emitted finish their lifetime.
	/// </summary>
	public void StopParticles(GameObject parentObj) {
		ParticleSystem[] particles = parentObj.GetComponentsInChildren<ParticleSystem>();
		for (int i = 0; i < particles.Length; i++) {
			particles[i].enableEmission = false;
		}
	}
	
	public void StartParticles(GameObject parentObj) {
		ParticleSystem[] particles = parentObj.GetComponentsInChildren<ParticleSystem>();
		for (int i = 0; i < particles.Length; i++) {
			particles[i].enableEmission = true;
		}
	}

	/// <summary>
	/// This loops until a name-based StopCoroutine("DashSounds"), alternating the two dash sounds
	/// with their own waits.
	/// </summary>
	private IEnumerator DashSounds() {
		while(true) {
			MasterAudio.PlaySound3DFollowTransformAndForget(owner.sounds.bossDash1, transform);
			yield return new WaitForSeconds(dashWait1);
			MasterAudio.PlaySound3DFollowTransformAndForget(owner.sounds.bossDash2, transform);
			yield return new WaitForSeconds(dashWait2);
		}
	}

	private IEnumerator DizzySounds() {
		// Each pass waits for the dizzy sound to finish before replaying it, so the clips never
		// overlap. It is stopped by name when the stun ends.
		yield return new WaitForSeconds(0.25f);
		while(true) {
			DLog.Log("Playing dizzy sounds");
			yield return StartCoroutine(MasterAudio.PlaySoundAndWaitUntilFinished(owner.sounds.bossKnightDizzySound));
		}
	}
	
}
