/*
 * The ranged ghost's patrol state. Patrol has no body, so while the state is active its only work
 * is running the patrol transition criteria each frame in Update.
 */
using UnityEngine;

public class GhostRangedPatrolState : MonoBehaviour, AIState 
{   
    public GhostRanged owner;
	
    private bool stateActive;

	private GhostRangedPatrolTransitionCriteria stateTransition;

    public int stateID { get { return (int)StateType.Patrol; } }

    /*
     * Monobehaviour methods
     */

    private void Awake()
    {
		stateTransition = new GhostRangedPatrolTransitionCriteria(owner);
    }

	private void Update()
	{
		if (stateActive)
		{
			stateTransition.CheckTransitions();
		} 	
	}

    /*
     * AIState methods
     */

    public void Enter()
    {   
        stateActive = true;

        Patrol();
    }

    public void Execute()
    {   
        // Do nothing.
    }

    public void Exit()
    {
        stateActive = false;
    }

    /*
     * Class methods
     */

    private void Patrol()
    {

    }

}
