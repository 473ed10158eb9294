/*
 * Counts a trap's lifetime down from timerOrig once EnableTrap is called. When the timer drops
 * below zero, it fades the sprite out over one second with DOTween and then deactivates the
 * object. EnableTrap also re-arms a linked bomb trap.
 */
using UnityEngine;

using DG.Tweening;

public class TrapTimeOut : MonoBehaviour {

	public float timer;

	public float timerOrig = 60f;

	private bool bombActive;

	public BombTrapScript bombScript;

	public void EnableTrap() {

		timer = timerOrig;

		bombActive = true;

		if(bombScript != null){

			bombScript.Setup();

		}

	}

	public void DisableTrap() {
	
		bombActive = false;

		DLog.Log("disabling a trap: " + transform.name);
	
		SpriteRenderer sr = gameObject.GetComponent<SpriteRenderer> ();
	
		sr.DOFade (0f, 1f).OnComplete (KillTrap);

	}
	
	void KillTrap() {

		gameObject.SetActive (false);
	
	}

	void Update() {

		if(bombActive){

			timer -= Time.deltaTime;

		}

		if(timer < 0){
			
			DisableTrap ();
			
		}

	}
}
