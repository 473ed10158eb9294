/*
 * Chases the current target: it starts hovering and movement on Enter, stops both on Exit, and
 * checks the pursue transitions every frame while active.
 */
using UnityEngine;

public class BossKnightPursueState : MonoBehaviour, AIState {
	public BossKnight owner;
	public float activePursuitRange = 16f;

	public int stateID {
		get { return 3; }
	}
	public Hover hover;
	private bool stateActive;
	private BossKnightPursueTransitionCriteria stateTransition;

	// Use this for initialization
	void Awake() {
		// The inspector value is squared once here, so after Awake the field holds, for example,
		// 256 for 16.
		activePursuitRange *= activePursuitRange;
		stateTransition = new BossKnightPursueTransitionCriteria(owner);
	}

	void Update() {
		if(stateActive) {
			stateTransition.CheckTransitions();
		}
	}

	public void Enter() {
		stateActive = true;
		hover.StartHover();
		if(!owner.moveToTargetMod.isMoving) {
			owner.moveToTargetMod.StartMoving();
		}
	}

	public void Execute() {
		
	}

	public void Exit() {
		hover.StopHover();
		stateActive = false;
		owner.moveToTargetMod.StopMoving();
		StopAllCoroutines();
	}
}
