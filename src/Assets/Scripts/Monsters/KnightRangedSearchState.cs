/*
 * While active, runs the search transition checks each frame and starts RunSearch, which calls
 * Search repeatedly until Exit clears stateActive. Search checks whether the target module has no
 * target and takes no action in either case, so leaving this state depends on the transition
 * criteria.
 */
using UnityEngine;
using System.Collections;

public class KnightRangedSearchState : MonoBehaviour, AIState
{
    public KnightRanged owner;

	public float updatesPerSecond = 5f;

    private bool stateActive;

    private KnightRangedSearchTransitionCriteria stateTransition;

	public int stateID
	{
		get
        {
			return 4;
		}
	}
	
	private void Awake()
    {
		stateTransition = new KnightRangedSearchTransitionCriteria(owner);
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
        StartCoroutine("RunSearch");
	}
	
	public void Execute()
    {		
	}

	public void Exit()
	{
		stateActive = false;
	}

	private IEnumerator RunSearch()
    {
        while (stateActive)
        {
            Search();
            // The value is used as a wait in seconds, so the default of 5 means one Search call
            // every five seconds.
            yield return new WaitForSeconds(updatesPerSecond);
        }
    }

	private void Search()
    {
		if (owner.targetMod.target == null)
        {
            
        }
    }
}
