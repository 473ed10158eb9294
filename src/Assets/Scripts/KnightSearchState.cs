/*
 * Search state for a knight. While active, the search criteria are checked every frame to leave
 * the state. Separately, RunSearch calls Search repeatedly with a fixed wait between calls until
 * Exit clears stateActive.
 */
using UnityEngine;
using System.Collections;

public class KnightSearchState : MonoBehaviour, AIState 
{
	public Knight owner;

	public int stateID{
		get {return (int)STATE.SEARCH;}
	}
	private bool stateActive = false;	
	private KnightSearchTransitionCriteria stateTransition;
	/// <summary>
	/// Despite the name, this is the wait in seconds between Search calls: 5 means one call every
	/// five seconds.
	/// </summary>
	public float updatesPerSecond = 5.0f;
	
	private void Awake (){
		
		stateTransition = new KnightSearchTransitionCriteria(owner);
	}
	
	void Update( ){
		
		if(stateActive){
			stateTransition.CheckTransitions( );
		}
	}

	public void Enter( ){
		Debug.Log("Enter Search: " + Time.time);
		stateActive = true;
		StartCoroutine("RunSearch");
	}

	public void Execute( ){
		
	}

	public void Exit( ){
		
		stateActive = false;
	}

	private IEnumerator RunSearch(){

		// Exit does not stop this coroutine. The loop ends at the first check after stateActive is
		// cleared, which can be up to one full wait later.
		while(stateActive){

			Search();
			yield return new WaitForSeconds(updatesPerSecond);
		}
	}
	
	//perform a basic search
	private void Search( ){
	
		//do not input facing, that should be handled by the enemy's FacingMod
		if(owner.targetMod.target == null){
		}
	}

}
