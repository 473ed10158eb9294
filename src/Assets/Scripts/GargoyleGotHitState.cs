/*
 * Holds the gargoyle in its got-hit state. While active, the only transition it checks is to
 * death. On exit it resets the animator to idle and tweens the shadow back over 0.3 seconds to the
 * local offset captured in Awake. The tween is named ShadowMove so the die state can stop it.
 */
using UnityEngine;

public class GargoyleGotHitState : MonoBehaviour, AIState {
	public Gargoyle owner;
    public GameObject stunnedLandingEffect;

    public GameObject shadow;
    private Vector3 shadowOffset;
	
	private bool stateActive;
	private GargoyleGotHitTransitionCriteria stateTransition;

	public Animator anim;
	
	public int stateID
	{
		get { return 6; }
	}
	
	void Awake() {
        stateTransition = new GargoyleGotHitTransitionCriteria(owner);
        shadowOffset = shadow.transform.localPosition;

    }
	
	void Update() {
		if(stateActive) {
			stateTransition.CheckTransitions();
		}
	}
	
	public void Enter() {
        StopAllCoroutines();
		stateActive = true;
    }
	
	public void Execute() {

	}
	
	public void Exit() { 
		anim.SetTrigger("ResetToIdle");
		iTween.MoveTo(shadow, iTween.Hash("position", shadowOffset, "time", 0.3f, "islocal", true, "name", "ShadowMove"));
        stateActive = false;
	}

    void ShowStunnedLandingEffect() {

    }

}
