/*
 * The ranged ghost's search state. Search has no body, so between Enter and Exit its only work is
 * running GhostRangedSearchTransitionCriteria every frame, which can move it to Die or Attack.
 */
using UnityEngine;

public class GhostRangedSearchState : MonoBehaviour, AIState 
{   
    public GhostRanged owner;
    
    private bool stateActive;

	private GhostRangedSearchTransitionCriteria stateTransition;

    public int stateID { get { return (int)StateType.Search; } }

    /*
     * Monobehaviour methods
     */

    private void Awake()
    {
		stateTransition = new GhostRangedSearchTransitionCriteria(owner);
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

        Search();
    }

    public void Execute()
    {            
    }

    public void Exit()
    {
        stateActive = false;
    }

    /*
     * Class methods
     */
     
    private void Search()
    {

    }

}
