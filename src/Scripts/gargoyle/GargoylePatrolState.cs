/*
 * Drives a gargoyle's patrol: on Enter it spawns a pooled marker at a random point inside the game
 * field's teleport rectangle, makes it the owner's target and runs a coroutine that starts the
 * owner moving toward it. Once the gargoyle is within one unit, the coroutine waits a second,
 * despawns the marker and spawns a new one somewhere else. While the state is active, Update
 * checks transitions every frame, and the coroutine also checks them whenever the marker is
 * missing. Level-change and monster-enable events re-read the game field, so new spots come from
 * the current level.
 */
using UnityEngine;
using System.Collections;

public class GargoylePatrolState : MonoBehaviour, AIState {

	public Gargoyle owner;

	private bool stateActive;
	private WizardTeleportArea gameField;
	public Transform targetObj;

	private bool playerDead;
	public float updatesPerSecond = 5f;
	private Vector2 patrolTarget = Vector2.zero;
	private Transform target;
	private GargoylePatrolTransitionCriteria stateTransition;
	
	public int stateID
	{
		get { return 1;}
	}

	void Awake()
	{
		playerDead = false;
		stateTransition = new GargoylePatrolTransitionCriteria(owner);
		gameField = GameObject.FindGameObjectWithTag("GameField").GetComponent<WizardTeleportArea>();
	}

	void OnEnable()
	{
		GameEvents.levelChangeTo += HandleLevelChange;
		GameEvents.monstersEnabled += HandleEnable;
		GameEvents.playerDead += HandlePlayerDeath;
	}
	
	void OnDisable()
	{
		GameEvents.levelChangeTo -= HandleLevelChange;
		GameEvents.monstersEnabled -= HandleEnable;
		GameEvents.playerDead -= HandlePlayerDeath;
	}

	void HandlePlayerDeath ()
	{
		playerDead = true;	
	}

	public void HandleLevelChange(int num){
		gameField = GameObject.FindGameObjectWithTag("GameField").GetComponent<WizardTeleportArea>();	
	}

	public void HandleEnable()
	{
		gameField = GameObject.FindGameObjectWithTag("GameField").GetComponent<WizardTeleportArea>();
		// Clearing the flag makes the coroutine call StartMoving again on its next pass instead of
		// treating movement as already running.
		owner.moveToTargetMod.isMoving = false;
	}

	void Update () {
		if (stateActive)
			stateTransition.CheckTransitions();
	}
	
	public void Enter()
	{
		stateActive = true;
		Patrol();
	}
	
	public void Execute()
	{
	}
	
	public void Exit()
	{
		stateActive = false;
	}

	private void Patrol()
	{
		patrolTarget = PickSpot();
		target = PoolBoss.SpawnInPool(targetObj,patrolTarget,Quaternion.identity);
		owner.targetMod.target = target;
		StartCoroutine(PatrolState());
	}

	IEnumerator PatrolState()
	{
		while(stateActive)
		{
			if(target == null)
			{
				stateTransition.CheckTransitions();
			}

			// Distance to the owner's current target, not to the local marker field, decides
			// between moving and arriving; while more than one unit away the loop yields one frame
			// at a time.
			if(Vector3.Distance(transform.position, owner.targetMod.target.position) > 1f)
			{
				if(!owner.moveToTargetMod.isMoving)
				{
					owner.moveToTargetMod.StartMoving();
				}
				yield return null;
			}
			else
			{
				yield return new WaitForSeconds(1f);
				PoolBoss.Despawn(target);
				patrolTarget = PickSpot();
				target = PoolBoss.SpawnInPool(targetObj,patrolTarget,Quaternion.identity);
				owner.targetMod.target = target;
			}
		}
	}

	private Vector2 PickSpot()
	{
		Vector2 target = Vector2.zero;
		target.x = Random.Range(gameField.teleportArea.xMin,gameField.teleportArea.xMax);
		target.y = Random.Range(gameField.teleportArea.yMin,gameField.teleportArea.yMax);
		return target;
	}
}
