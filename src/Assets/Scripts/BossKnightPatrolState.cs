/*
 * Makes the boss wander the game field. It spawns a pooled marker at a random point in the
 * teleport area, points targetMod at it and moves until within 0.5 units. It then idles for a
 * second and picks a new point. Exit points the target back at the player.
 */
using UnityEngine;
using System.Collections;

public class BossKnightPatrolState : MonoBehaviour, AIState {
	public BossKnight owner;

	public int stateID {
		get { return 1; }
	}
	private bool stateActive;
	private BossKnightPatrolTransitionCriteria stateTransition;
	private Transform target;

	public Animator anim;

	public Transform targetObj;
	public AIPathing aiPath;

	private WizardTeleportArea gameField;

	private Vector2 patrolTarget = Vector3.zero;
	public float patrolTimer = 10f;
	public bool idling;
	public float targetDistance;
	public Hover hover;

	/// <summary>
	/// Counts down every frame, whether this state is active or not. It starts at patrolTimer and
	/// is only reset in Awake.
	/// </summary>
	public float timer;

	// Use this for initialization
	void Awake() {
		stateTransition = new BossKnightPatrolTransitionCriteria(owner);
		timer = patrolTimer;
	}

	void OnSpawned() {
		gameField = GameObject.FindGameObjectWithTag("GameField").GetComponent<WizardTeleportArea>();
	}

	void Update() {
		timer -= Time.deltaTime;
		if(stateActive) {
			stateTransition.CheckTransitions();
		}
	}

	public void Enter() {
		stateActive = true;
		hover.StartHover();
		Patrol();
	}

	public void Execute() {
		
	}

	public void Exit() {
		StopAllCoroutines();
		hover.StopHover();
		owner.targetMod.target = GameObject.FindGameObjectWithTag("Player").transform;
		stateActive = false;
	}

	private void Patrol() {
		patrolTarget = PickSpot();
		// The marker is a pooled object, so targetMod follows a real transform rather than a bare
		// position.
		target = PoolBoss.SpawnInPool(targetObj, patrolTarget, Quaternion.identity);
		owner.targetMod.target = target;
		StartCoroutine(PatrolState());
	}

	private IEnumerator PatrolState() {
		while(stateActive) {
			targetDistance = Vector3.Distance(transform.position, owner.targetMod.target.position);
			// Movement is restarted only when moveToTargetMod reports it has stopped, to avoid
			// restarting it every frame.
			if(targetDistance > 0.5f) {
				if(!owner.moveToTargetMod.isMoving) {
					owner.moveToTargetMod.StartMoving();
				}
				yield return null;
			}
			else {

				DLog.Log("Idling and picking new spot");
				idling = true;
				// This shows the idle pose for the current pathing direction, and RevertAnim then
				// clears the parameter back to -1.
				anim.SetInteger("Idle", aiPath.direction);
				StartCoroutine(RevertAnim("Idle"));
				yield return new WaitForSeconds(1f);
				// The old marker is returned to the pool before the new one is spawned, so only
				// one marker exists per patrol loop.
				PoolBoss.Despawn(target);
				patrolTarget = PickSpot();
				target = PoolBoss.SpawnInPool(targetObj, patrolTarget, Quaternion.identity);
				owner.targetMod.target = target;
				idling = false;
			}
		}
	}

	private IEnumerator RevertAnim(string animName) {
		while(anim.IsInTransition(0)) {
			yield return null;
		}
		yield return new WaitForEndOfFrame();
		anim.SetInteger(animName, -1);
	}

	private Vector2 PickSpot() {
		Vector2 point = Vector2.zero;
		point.x = UnityEngine.Random.Range(gameField.teleportArea.xMin, gameField.teleportArea.xMax);
		point.y = UnityEngine.Random.Range(gameField.teleportArea.yMin, gameField.teleportArea.yMax);

		return point;
	}
}
