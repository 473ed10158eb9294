/*
 * Got-hit state for a knight: entering it stops pathfinding, except on UI versions. While active,
 * the got-hit criteria are checked every frame to decide when to leave.
 */
using UnityEngine;

public class KnightGotHitState : MonoBehaviour, AIState 
{
	public Knight owner;
	
	public int stateID{
		get {return (int)STATE.GOT_HIT;}
	}
	private bool stateActive = false;
	private KnightGotHitTransitionCriteria stateTransition;
	
	private void Awake (){
		
		stateTransition = new KnightGotHitTransitionCriteria(owner);
	}
	
	void Update( ){
		
		if(stateActive){
			stateTransition.CheckTransitions( );
		}
	}
	
	public void Enter( ){
		
		stateActive = true;
		// UI-version knights skip this call, so their path module is never touched here.
		if(!owner.uiVersion)
			owner.pathFindMod.StopPathing();
	}
	
	public void Execute( ){
		
	}
	
	public void Exit( ){
		
		stateActive = false;
	}
}
