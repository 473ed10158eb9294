/*
 * Runs the search state: while active it checks transitions every frame and calls Search on a
 * timed loop.
 */
using UnityEngine;
using System.Collections;

public class BossKnightSearchState : MonoBehaviour, AIState {
	public BossKnight owner;

	public int stateID {
		get { return 4; }
	}
	private bool stateActive;
	private BossKnightSearchTransitionCriteria stateTransition;
	public float updatesPerSecond = 5f;

	// Use this for initialization
	void Awake() {
		stateTransition = new BossKnightSearchTransitionCriteria(owner);
	}

	void Update() {
		if(stateActive) {
			stateTransition.CheckTransitions();
		}
	}

	public void Enter() {
		stateActive = true;
		// This is started by name. Exit does not stop it, but the loop ends when it next wakes and
		// finds stateActive false.
		StartCoroutine("RunSearch");
	}

	public void Execute() {
	}

	public void Exit() {
		stateActive = false;
	}

	private IEnumerator RunSearch() {
		while(stateActive) {
			Search();

			// The value is used as the number of seconds between searches, so 5 means one search
			// every five seconds.
			yield return new WaitForSeconds(updatesPerSecond);
		}
	}

	private void Search() {
		if(owner.targetMod.target == null) {
			
		}
	}
}
