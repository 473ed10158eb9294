/*
 * While active, runs the search transition checks each frame. Enter sets the flag and calls
 * Search, whose body is empty, so moving out of this state depends on the transition criteria.
 */
using UnityEngine;

public class TeleportingWizardSearchState : MonoBehaviour, AIState
{
    public TeleportingWizard owner;

    private bool stateActive;

    private TeleportingWizardSearchTransitionCriteria stateTransition;

    public int stateID
    {
        get
        {
            return 4;
        }
    }

    private void Awake()
    {
        stateTransition = new TeleportingWizardSearchTransitionCriteria(owner);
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
