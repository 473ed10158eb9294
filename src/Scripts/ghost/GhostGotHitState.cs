/*
 * Event state entered when a ghost takes a hit; while active it only checks for death each frame,
 * and on exit it restores the attack state's animation and trail texture for the current
 * direction.
 */
using UnityEngine;

public class GhostGotHitState : MonoBehaviour, AIState {

	public Ghost owner;
	private bool stateActive;
	public GameObject stunnedLandingEffect;
	private GhostGotHitTransitionCriteria stateTransition;
	
	public int stateID
	{
		get { return 6;}
	}

	void Awake()
	{
		stateTransition = new GhostGotHitTransitionCriteria(owner);
	}
	
	void Update () {
		if (stateActive)
			stateTransition.CheckTransitions();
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
		owner.attackState.ResumeAnimation();
	}
	
	private void ShowStunnedLandingEffect()
	{
	}
	
}
