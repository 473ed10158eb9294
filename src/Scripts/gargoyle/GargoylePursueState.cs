/*
 * Pursuit state for a gargoyle: entering starts the hover and, if the owner is idle, its movement;
 * exiting stops both, and while active Update asks the pursue criteria each frame whether to
 * switch state.
 */
using UnityEngine;

public class GargoylePursueState : MonoBehaviour, AIState {

	public Gargoyle owner;
	public Hover hover;

	private Vector3 cachedSpritePosition;
	private bool stateActive;
	private GargoylePursueTransitionCriteria stateTransition;
	public float activePursuitRange = 16f;
	
	public int stateID
	{
		get { return 3;}
	}

	void Awake()
	{
		// Squared once here, so the default 16 becomes 256.
		activePursuitRange *= activePursuitRange;
		stateTransition = new GargoylePursueTransitionCriteria(owner);
	}

	void Update () {
		if (stateActive)
			stateTransition.CheckTransitions();
	}

	public void Enter()
	{
		stateActive = true;
		hover.StartHover();

		if(!owner.moveToTargetMod.isMoving)
		{
			owner.moveToTargetMod.StartMoving();
		}
	}
	
	public void Execute()
	{

	}
	
	public void Exit()
	{
		hover.StopHover();
		stateActive = false;
		//stop movement
		owner.moveToTargetMod.StopMoving();
	}
}
