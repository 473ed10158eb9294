/*
 * Patrol state for a ghost that does no movement of its own; while it is active, the patrol
 * criteria pick die or attack each frame.
 */
using UnityEngine;

public class GhostPatrolState : MonoBehaviour, AIState {

	public Ghost owner;
	
	
	private bool stateActive;
	
	private GhostPatrolTransitionCriteria stateTransition;
	
	public int stateID
	{
		get { return EnemyEnumHolder.GHOST_PATROL_STATE;}
	}
	
	void Awake()
	{
		stateTransition = new GhostPatrolTransitionCriteria(owner);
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
	}
}
