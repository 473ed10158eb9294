/*
 * Runs the lich boss's teleport as an AI state. Execute starts at most one teleport sequence at a
 * time. The sequence picks a random point inside the game field's teleport rectangle and re-picks
 * until a pooled tester reports the spot unblocked. It then fades out, moves, fades back in, and
 * either switches to the attack state or waits out a cooldown that scales with health stage. While
 * active, Update checks the transition criteria every frame. Exit clears the engaging guard and
 * stops every coroutine on this component, including pending waits.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class BossLichTeleportState : MonoBehaviour, AIState {
	public BossLich owner;
	
	public WizardTeleportArea wizardTeleportArea;

	public float teleportCooldown = 2f;

	public bool requireLineOfSight;

	public Transform appearEffect;
	public Transform disappearEffect;

	public SpriteRenderer sprite;

	private Collider2D unwalkablePart;

	private bool stateActive;

    private bool engaging;

	public CircleCollider2D cir2d;

	public BoxCollider2D box2d;
	private BossLichTeleportTransitionCriteria stateTransition;
	public Transform teleFX;
	public Animator anim;
	public BossLichAttackState attackState;

	public bool closeTeleport = false;
	public Transform player;

	public GameObject spriteObj;
	public Vector3 fxOffset;

	public Transform spawnTester;
	public Transform breakerVol;

	public FlashRed flashRed;

	public GameObject staffParticles;
	bool particlesActive;

	public GameObject shadow;

	public float collisionCheckRadius = 0.4f;
	public LayerMask collisionCheckLayerMask = 256;

	public float appearDelay = 1f;
	public float disappearDelay = 1f;

	/// <summary>
	/// Shared between steps: FindTeleportPoint writes it, and CheckTeleportPoint and TryTeleport
	/// read it, so the three must run in that order.
	/// </summary>
	private Vector3 teleportPosition = Vector3.zero;
	public Vector3 spawnOffset = new Vector3(0f, -0.4f, 0f);

	internal Transform transform;
	internal Collider2D collider2D;
	internal Rigidbody2D rigidbody2D;
	
	public int stateID
	{
		get { return EnemyDefines.STATE_TELEPORT; }
	}
	
	void Awake() {
		transform = GetComponent<Transform>();
        collider2D = GetComponent<Collider2D>();
        rigidbody2D = GetComponent<Rigidbody2D>();

		// Awake overwrites any inspector value here, so the scene needs objects tagged GameField
		// and Player when this component wakes.
		wizardTeleportArea = GameObject.FindGameObjectWithTag("GameField").GetComponent<WizardTeleportArea>();
		
		stateTransition = new BossLichTeleportTransitionCriteria(owner);
		player = GameObject.FindGameObjectWithTag("Player").transform;
	}

	void OnSpawned(){
		particlesActive = false;
		StopParticles(staffParticles);
		staffParticles.SetActive(false);
	}
	
	void Update() {
		if(stateActive) {
			stateTransition.CheckTransitions();
		}
	}
	
	public void Enter() {
		stateActive = true;
		// The idle trigger is skipped while the attack state is mid-attack, so its animation is
		// not cut short.
		if(!attackState.attacking){
			anim.SetTrigger("Idle");
		}
	}
	
	public void Execute() {
		TryTeleportSequence();
	}
	
	public void Exit() {
		stateActive = false;
        engaging = false;
        StopAllCoroutines();
	}

	void TryTeleportSequence() {
        // The engaging guard makes repeated Execute calls a no-op until the running sequence
        // finishes or Exit clears the flag.
        if (!engaging) {
            engaging = true;
            StartCoroutine("DoTeleportSequence");
        }
    }

    /// <summary>
    /// Each step is awaited in turn. Clearing engaging at the end lets the next Execute start a
    /// fresh sequence.
    /// </summary>
    IEnumerator DoTeleportSequence() {
        yield return StartCoroutine("FindTeleportPoint");
		yield return StartCoroutine("CheckTeleportPoint");
        yield return StartCoroutine("TryTeleport");

        engaging = false;
        StopAllCoroutines();
    }

    IEnumerator FindTeleportPoint() {
		DLog.Log("Close teleport = " + closeTeleport);
		// z is pinned to -1 for every pick; only x and y are drawn from the rectangle.
		teleportPosition.x = Random.Range(wizardTeleportArea.teleportArea.xMin, wizardTeleportArea.teleportArea.xMax);
        teleportPosition.y = Random.Range(wizardTeleportArea.teleportArea.yMin, wizardTeleportArea.teleportArea.yMax);
        teleportPosition.z = -1f;

		if(closeTeleport){
			// Redraws until the point lies within 3 units of the player, so the result depends on
			// the player being inside or near the rectangle.
			while(Vector3.Distance(teleportPosition, player.position) > 3f){
				teleportPosition.x = Random.Range(wizardTeleportArea.teleportArea.xMin, wizardTeleportArea.teleportArea.xMax);
				teleportPosition.y = Random.Range(wizardTeleportArea.teleportArea.yMin, wizardTeleportArea.teleportArea.yMax);
				teleportPosition.z = -1f;
			}
		}

		// The flag flips on every pick, so picks alternate between anywhere and close to the
		// player. Retries from CheckTeleportPoint also flip it.
		closeTeleport = !closeTeleport;

		yield return null;
	}

	IEnumerator CheckTeleportPoint() {
		// The tester starts at the point plus spawnOffset, (0, -0.4, 0) by default. Waiting to the
		// end of the frame gives its blocked flag time to update before it is read.
		Transform tester = PoolBoss.SpawnInPool(spawnTester, teleportPosition + spawnOffset, Quaternion.identity);
		SpawnTester st = tester.GetComponent<SpawnTester>();
		yield return new WaitForEndOfFrame();
		while(st.blocked){
			yield return StartCoroutine("FindTeleportPoint");
			tester.position = teleportPosition;
			yield return new WaitForEndOfFrame();
		}

		PoolBoss.Despawn(tester);

		// A breaker volume sits at the chosen point for 0.1 seconds before it goes back to the
		// pool.
		Transform bv = PoolBoss.SpawnInPool(breakerVol, teleportPosition, Quaternion.identity);
		yield return new WaitForSeconds(0.1f);
		PoolBoss.Despawn(bv);
	}

	IEnumerator TryTeleport() {
		// The teleport only proceeds while unwalkablePart is null. Otherwise this step waits one
		// frame and the sequence ends without moving.
		if (unwalkablePart == null) {
			yield return StartCoroutine("DoDisappearEffect");
			// The move happens between the fade-out and fade-in, so the jump itself is never
			// visible.
			transform.position = teleportPosition;
			yield return StartCoroutine("DoAppearEffect");
			yield return StartCoroutine("ConsiderAttack");
		} else {
			yield return null;
		}
	}

	IEnumerator ConsiderAttack() {
		owner.targetMod.UpdateDistanceImmediate();
		DLog.Log("Target mod distance: " + owner.targetMod.Distance + " attack mode distance: " + owner.attackMod.attackModeDistance);
		if(owner.targetMod.Distance < owner.attackMod.attackModeDistance) {
			if (requireLineOfSight){
				owner.losMod.StartTrackLOS();
			}
			// Reads as (requireLineOfSight and HaveSight) or not requireLineOfSight. When sight is
			// not required, being in range is enough to attack.
			if (requireLineOfSight && owner.losMod.HaveSight || !requireLineOfSight){
				owner.logic.SwitchToState(EnemyDefines.STATE_ATTACK);
			}else{
				// Example: with teleportCooldown 2 and healthStage 0 the wait is 2 / 0.9, about
				// 2.2 seconds; higher stages shorten it.
				yield return new WaitForSeconds(teleportCooldown / (0.9f + owner.gotHitState.healthStage / 2));
			}
		} else {
			yield return new WaitForSeconds(teleportCooldown / (0.9f + owner.gotHitState.healthStage / 2));
		}
    }

	IEnumerator DoDisappearEffect(){
		if(flashRed.flashing){
			flashRed.PauseFlashing(sprite.gameObject);
		}
		// The collider stays off through the fade-out, the move and the fade-in until
		// DoAppearEffect turns it back on, so the boss cannot be hit in transit.
		collider2D.enabled = false;

		StopParticles(staffParticles);

		MasterAudio.PlaySound3DAtTransformAndForget(owner.sounds.bossTeleportOutSound, transform);
		MasterAudio.PlaySound3DAtTransformAndForget(owner.sounds.bossTeleportSweet2, transform);

		Transform teleObj = PoolBoss.SpawnInPool(teleFX, (transform.position), Quaternion.identity);
		StartParticles(teleObj.gameObject);
		// iTween calls UpdateColor with alpha going from 1 to 0 over disappearDelay, while the
		// owner's shadow fades to clear over the same time.
		iTween.ValueTo(spriteObj, iTween.Hash("from", 1, "to", 0, "time", disappearDelay, "onupdatetarget", gameObject, "onupdate", "UpdateColor"));
		iTween.ColorTo(owner.shadow,Color.clear, disappearDelay);
		yield return new WaitForSeconds(disappearDelay);
		StopParticles(teleObj.gameObject);

		if(flashRed.aboutToDie){
			flashRed.RepeatFlashing(sprite.gameObject);
		}
	}

	IEnumerator DoAppearEffect(){
		// Invulnerability ends as soon as the appear effect starts, before the fade-in completes.
		owner.attackable.StopInvulnerable();

		if(flashRed.flashing){
			flashRed.PauseFlashing(sprite.gameObject);
		}

		MasterAudio.PlaySound3DAtTransformAndForget(owner.sounds.bossTeleportInSound, transform);
		MasterAudio.PlaySound3DAtTransformAndForget(owner.sounds.bossTeleportSweet, transform);

		Transform teleObj = PoolBoss.SpawnInPool(teleFX, (transform.position + fxOffset), Quaternion.identity);
		StartParticles(teleObj.gameObject);
		iTween.ValueTo(spriteObj, iTween.Hash("from", 0, "to", 1, "time", appearDelay, "onupdatetarget", gameObject, "onupdate", "UpdateColor"));
		iTween.ColorTo(owner.shadow,Color.white, appearDelay);
		yield return new WaitForSeconds(appearDelay);
		StopParticles(teleObj.gameObject);

		// OnSpawned deactivates the staff particles object, so it is reactivated here before its
		// emission restarts.
		if(!staffParticles.activeSelf){
			staffParticles.SetActive(true);
		}
		StartParticles(staffParticles);

		collider2D.enabled = true;

		if(flashRed.aboutToDie){
			flashRed.RepeatFlashing(sprite.gameObject);
		}
	}

	/// <summary>
	/// Keeps the tint white and sets only alpha; this is the onupdate target of both fades.
	/// </summary>
	public void UpdateColor(float x){
		sprite.color = new Color(1,1,1,x);
    }

	/// <summary>
	/// Appear-only entry point: the sprite and shadow are shown fully transparent so the fade
	/// starts from invisible. It neither moves the boss nor touches the engaging flag.
	/// </summary>
	public void TeleportIn(){
		sprite.enabled = true;
		shadow.SetActive(true);
		sprite.color = new Color(1,1,1, 0);
		StartCoroutine(DoAppearEffect());
	}

	/// <summary>
	/// Turns emission off on the object and all its children; particles already emitted play out.
	/// StartParticles below is the mirror operation.
	/// </summary>
	public void StopParticles(GameObject parentObj){
		ParticleSystem[] parts = parentObj.GetComponentsInChildren<ParticleSystem>();
		for(int i = 0; i < parts.Length; i++){
			parts[i].enableEmission = false;
		}
	}

	public void StartParticles(GameObject parentObj){
		ParticleSystem[] parts = parentObj.GetComponentsInChildren<ParticleSystem>();
		for(int i = 0; i < parts.Length; i++){
			parts[i].enableEmission = true;
		}
	}
}
