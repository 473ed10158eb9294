/*
 * Search state for a ghost with no search behaviour of its own; while it is active, Update lets
 * the search criteria choose die or attack each frame.
 */
using UnityEngine;

public class GhostSearchState : MonoBehaviour, AIState {

	public Ghost owner;
	
	
	private bool stateActive;
	
	private GhostSearchTransitionCriteria stateTransition;
	
	public int stateID
	{
		get { return EnemyEnumHolder.GHOST_SEARCH_STATE;}
	}
	
	void Awake()
	{
		stateTransition = new GhostSearchTransitionCriteria(owner);
	}
	
	void Update () {
		if (stateActive)
			stateTransition.CheckTransitions();
	}
	
	public void Enter()
	{
		stateActive = true;
		Search();
	}
	
	public void Execute()
	{
	}
	
	public void Exit()
	{
		stateActive = false;
	}
	
	private void Search()
	{
	}
}
