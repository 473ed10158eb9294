/*
 * While active, runs the got-hit transition checks each frame. Enter and Exit only toggle that
 * flag, and ShowStunnedLandingEffect has an empty body.
 */
using UnityEngine;

public class TeleportingWizardGotHitState : MonoBehaviour, AIState
{
	public TeleportingWizard owner;

	public GameObject stunnedLandingEffect;

    private bool stateActive;

    private TeleportingWizardGotHitTransitionCriteria stateTransition;

	public int stateID
	{
		get
        {
			return 6;
		}
	}

	private void Awake()
	{
		stateTransition = new TeleportingWizardGotHitTransitionCriteria(owner);
	}
	
	private void Update()
	{
		if (stateActive)
        {
			stateTransition.CheckTransitions();
		}	
	}

	public void Enter()
    {
		stateActive = true;
	}

	public void Execute()
    {
	}

	public void Exit()
	{
		stateActive = false;
    }
   
    private void ShowStunnedLandingEffect()
    {
    }
}
