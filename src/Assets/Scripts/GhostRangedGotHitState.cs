/*
 * The ranged ghost's got-hit state. Enter shows the stunned landing effect, and while the state is
 * active, Update runs the got-hit transition criteria every frame to pick the next state.
 */
using UnityEngine;

public class GhostRangedGotHitState : MonoBehaviour, AIState 
{   
	public GhostRanged owner;

    public GameObject stunnedLandingEffect;
    
	private bool stateActive;

	private GhostRangedGotHitTransitionCriteria stateTransition;

    public int stateID { get { return (int)StateType.GotHit; } }

    /*
     * Monobehaviour methods
     */

    private void Awake()
    {
		stateTransition = new GhostRangedGotHitTransitionCriteria(owner);
    }

    private void Update()
    {
        // The checks run in Update rather than in Execute, and only between Enter and Exit.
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

        ShowStunnedLandingEffect();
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
    
    private void ShowStunnedLandingEffect()
    {
        stunnedLandingEffect.SetActive(true);
    }

}
