/*
 * Holds the lich while it has no target: Enter flags the state active, and Update then polls
 * BossLichSearchTransitionCriteria every frame until it switches to Die or Teleport; Exit stops
 * the polling.
 */
using UnityEngine;

public class BossLichSearchState : MonoBehaviour, AIState 
{	
	public BossLich												owner;
	private bool 													stateActive;
	private BossLichSearchTransitionCriteria 						stateTransition;

	#region AIState interface
    	public int stateID {
        get  { return EnemyState.Search; }
    	}
	#endregion

	//state interfaces
	
	void Awake()
	{
		stateTransition = new BossLichSearchTransitionCriteria(owner);

	}

	void Update()
	{
		if (stateActive)
		{
			stateTransition.CheckTransitions();
		}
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
    
    void Search()
    {
     }
}
