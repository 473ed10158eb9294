/*
 * While active, runs the got-hit transition checks each frame. Enter stops pathing and this
 * component's coroutines and re-enables sprite flipping, and Exit only stops the checks.
 */
using UnityEngine;

public class KnightRangedGotHitState : MonoBehaviour, AIState
{
    public KnightRanged owner;
    public PathFindMod aiPath;
    public FlipArt flip;
    
	private bool stateActive;
	private KnightRangedGotHitTransitionCriteria stateTransition;
	
	public int stateID
	{
		get
        {
			return 6;
		}
	}
	
	private void Awake()
    {
		stateTransition = new KnightRangedGotHitTransitionCriteria(owner);
	}

	private void Update ()
	{
		if (stateActive)
        {
			stateTransition.CheckTransitions();
		}	
	}
	
	public void Enter()
    {
		stateActive = true;
        aiPath.StopPathing();
        StopAllCoroutines();
        flip.enabled = true;
    }

	public void Execute()
    {
	}

	public void Exit()
    {
		stateActive = false;
    }
}
