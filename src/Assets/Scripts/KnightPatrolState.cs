/*
 * Patrol state for a knight. On entry, movement speed is halved and a pooled marker is spawned at
 * a random point in the game field's teleport area; that marker becomes the target. The
 * PatrolState coroutine paths toward it, idles three seconds on arrival, and then moves the marker
 * to a new random point. Patrol criteria run every frame while active. Exit stops the loop,
 * doubles the speed back, and points the target at the player again.
 */
using UnityEngine;
using System.Collections;

public class KnightPatrolState : MonoBehaviour, AIState 
{
	public Knight owner;
	
	public int stateID{
		get {return (int)STATE.PATROL;}
	}
	private bool stateActive = false;
	private KnightPatrolTransitionCriteria stateTransition;
	Transform target;
	public Animator anim;
	public Transform targetObj;
	private Vector2 patrolTarget = Vector3.zero;
	public AIPathing aiPath;
	
	/// <summary>
	/// Re-fetched on level change and on monsters being enabled, so PickSpot always uses the
	/// current field's area.
	/// </summary>
	private WizardTeleportArea gameField;
	
	public bool idling;
	private void Awake (){
		
		stateTransition = new KnightPatrolTransitionCriteria(owner);
		gameField = GameObject.FindGameObjectWithTag("GameField").GetComponent<WizardTeleportArea>();
	}
	
	#region test
	void OnEnable() {
		GameEvents.levelChangeTo += HandleLevelChange;
		GameEvents.monstersEnabled += HandleEnable;
	}
	
	void OnDisable() {
		GameEvents.levelChangeTo -= HandleLevelChange;
		GameEvents.monstersEnabled -= HandleEnable;
	}
	
	public void HandleLevelChange(int num){
		gameField = GameObject.FindGameObjectWithTag("GameField").GetComponent<WizardTeleportArea>();
	}
	#endregion
	
	void Update( ){
		
		if(stateActive){
			stateTransition.CheckTransitions( );
		}
	}
	
	public void HandleEnable(){
		gameField = GameObject.FindGameObjectWithTag("GameField").GetComponent<WizardTeleportArea>();
	}
	
	public void Enter( ){
		
		stateActive = true;
		//establish a patrol point
		aiPath.speed *= 0.5f;
		Patrol();
	}
	
	public void Execute( ){
		
	}
	
	public void Exit( ){
		StopAllCoroutines();
		aiPath.speed *= 2.0f;
		// Pursuit after patrol needs the player as target again, since Patrol replaced it with the
		// marker.
		owner.targetMod.target = GameObject.FindGameObjectWithTag("Player").transform;
		stateActive = false;
	}
	
	
	void Patrol(){
		
		patrolTarget = PickSpot();
		target = PoolBoss.SpawnInPool(targetObj, patrolTarget, Quaternion.identity);
		owner.targetMod.target = target;
		
		// Recorded once when patrol starts and not refreshed inside the loop.
		pos = transform.position;
		StartCoroutine(PatrolState());
	}
	
	Vector3 pos;
	IEnumerator PatrolState(){
		
		while(stateActive){
			// While the path is unfinished, pathfinding is restarted if it has stopped, then the
			// loop waits one frame.
			if(!aiPath.pathComplete){
				if(!owner.pathFindMod.IsPathfinding){
					owner.pathFindMod.StartPathing();
				}
				yield return null;
			}
			else{
				idling = true;
				// The idle pose uses the last movement direction. RevertAnim resets the parameter
				// once the animator settles.
				anim.SetInteger("Idle", aiPath.direction);
				StartCoroutine(RevertAnim("Idle"));
				yield return new WaitForSeconds(3f);
				// The previous marker goes back to the pool before a new one is spawned, so only
				// one marker per knight is live.
				PoolBoss.Despawn(target);
				patrolTarget = PickSpot();
				target = PoolBoss.SpawnInPool(targetObj, patrolTarget, Quaternion.identity);
				owner.targetMod.target = target;
				idling = false;
				// Clearing pathComplete sends the loop back to the pathing branch toward the new
				// marker.
				aiPath.pathComplete = false;
				
				// If the knight stands exactly where patrol began, it is teleported to a random
				// spot, with the spawn effect shown at both the old and new positions.
				if(pos == this.transform.position){
					Debug.LogWarning("Moving because I haven't moved");
					PoolBoss.SpawnInPool(owner.spawnFX, this.transform.position, Quaternion.identity);
					this.transform.position = PickSpot();
					PoolBoss.SpawnInPool(owner.spawnFX, this.transform.position, Quaternion.identity);
				}
			}
		}
	}
	
	IEnumerator RevertAnim(string animName){
		// Waits until layer 0 has no transition in progress, then until the end of frame, before
		// setting the parameter to -1. This keeps the pose from staying selected.
		while(anim.IsInTransition(0)){
			yield return null;
		}
		yield return new WaitForEndOfFrame();
			
		anim.SetInteger(animName, -1);
	}

	/// <summary>
	/// Uniformly random point inside the teleport area's rectangle; the area bounds are read fresh
	/// on every call.
	/// </summary>
	private Vector2 PickSpot(){ 
		Vector2 spot = Vector2.zero;
		spot.x = Random.Range(gameField.teleportArea.xMin, gameField.teleportArea.xMax);
		spot.y = Random.Range(gameField.teleportArea.yMin, gameField.teleportArea.yMax);
		
		return spot;
	}

}
