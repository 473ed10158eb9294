/*
 * Pursue state for a knight. On entry it resets and restarts pathfinding toward the current
 * target, and runs a watchdog coroutine. If the knight has not moved for a second, the watchdog
 * pulses a breaker collider to push it loose. Pursue criteria are checked every frame while
 * active. Once the owner's playerDead flag is set, one final check runs and the state then goes
 * quiet.
 */
using UnityEngine;
using System.Collections;

public class KnightPursueState : MonoBehaviour, AIState 
{
	public Knight owner;

	public int stateID{
		get {return (int)STATE.PURSUE;}
	}
	private bool stateActive = false;
	public CircleCollider2D spawnBreaker;
	private KnightPursueTransitionCriteria stateTransition;

	/// <summary>
	/// Squared in Awake, so after that this field holds the square: 16 becomes 256. Any reader of
	/// activePursuitRange gets the squared value.
	/// </summary>
	public float activePursuitRange = 16.0f;
	
	private void Awake (){
		
		activePursuitRange *=activePursuitRange;
		stateTransition = new KnightPursueTransitionCriteria(owner);
	}
	
	void Update( ){

		// On player death, stateActive is cleared first, so the transition check runs once here
		// and never again from this Update.
		if(owner.playerDead && stateActive){
			stateActive = false;
			stateTransition.CheckTransitions();
		}
		if(stateActive){
			
			stateTransition.CheckTransitions( );
		}
	}

	public void Enter( ){

		stateActive = true;

		//new knights might start in the pursue state. They need to setup
		//the path first and then start it.
		owner.pathFindMod.StopPathing();
		if (!owner.pathFindMod.IsPathfinding){
			StartCoroutine(Path());
			owner.pathFindMod.StartPathing();
		}
	}

	public void Execute( ){
		
	}

	public void Exit( ){
		stateActive = false;
		owner.pathFindMod.StopPathing();
		StopAllCoroutines();
	}
	
	IEnumerator Path(){
		
		float checkPosTimer = 0;
		
		Vector3 pos = transform.position;
		if (!owner.pathFindMod.IsPathfinding){
			owner.pathFindMod.StartPathing();
		}
		
		// The watchdog lives only as long as pathfinding runs. Each frame the knight stays exactly
		// still adds to the timer.
		while (owner.pathFindMod.IsPathfinding){
			
			if(pos == this.transform.position){
				//checking for deadlock
				
				checkPosTimer+= Time.deltaTime;
				// After one second with no movement, the breaker collider is enabled for 0.1
				// seconds and the timer restarts. A knight stuck for 3 seconds gets three pulses.
				if(checkPosTimer >= 1.0f){
					StartCoroutine(BreakerEnable());
					checkPosTimer = 0;
				}
			}
			else{
				
				pos = this.transform.position;
				checkPosTimer = 0;
			}
			
			yield return null;
		}
	}
	
	IEnumerator BreakerEnable(){
		
		spawnBreaker.enabled = true;
		yield return new WaitForSeconds(0.1f);
		spawnBreaker.enabled = false;
	}
}
