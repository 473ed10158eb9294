/*
 * Slows Time.timeScale toward minTimeScale and back to 1, triggered either by the static engageBT
 * flag polled in Update or by a call to EngageBulletTime. Once the slow-down reaches minTimeScale,
 * EndingBT hands off to BulletTimeDone, which waits half a second and toggles back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BulletTime : MonoBehaviour {

	public static bool engageBT = false;
	private bool isBulletTime;
	public float minTimeScale = 0.25f;
	public float transitionTime = 1.0f;
	public Animator anim;
	private bool ending = false;
	private bool engaged = false;
	public dfLabel mayhemLabel;

    void Update () {
		if (engageBT) {
			engageBT = false;
			engaged = true;
			anim.SetBool("Shake", true);
		    // Stopping any running ToggleBulletTime first keeps a single lerp in control of
		    // timeScale.
		    StopCoroutine("ToggleBulletTime");
			StartCoroutine("ToggleBulletTime");
		}
	}

	public void EngageBulletTime() {
		engageBT = false;
		engaged = true;
		anim.SetBool("Shake", true);
	    StopCoroutine("ToggleBulletTime");
		StartCoroutine("ToggleBulletTime");
	}

	IEnumerator EndingBT() {
		while(!ending) {
			if(Time.timeScale == minTimeScale) {
				
				if(!ending && engaged) {
					ending = true;
					StartCoroutine(BulletTimeDone());
				}
			}	
			yield return null;
		}
	}
	
	IEnumerator ToggleBulletTime() {
		
		// Each run flips the state, so one call slows time and the next restores it.
		isBulletTime = !isBulletTime;
		if(isBulletTime) {
			StartCoroutine(EndingBT());
		}
		float start = Time.timeScale;
		float target = isBulletTime ? minTimeScale : 1.0f;
		float lastTick = Time.realtimeSinceStartup;
		
		float t = 0.0f;
		while(t <= 1.0f) {
			t += ((Time.realtimeSinceStartup - lastTick) * (1.0f / transitionTime));
			t += Time.deltaTime * (1.0f / transitionTime);
			lastTick = Time.realtimeSinceStartup;
			Time.timeScale = Mathf.Lerp(start, target, t);
			// Scales the physics step along with time; for example, a timeScale of 0.25 gives a
			// fixedDeltaTime of 0.005.
			Time.fixedDeltaTime = 0.02f * Time.timeScale;
			yield return null;
		}
	}
	
	IEnumerator BulletTimeDone( ) {
		yield return new WaitForSeconds(0.5f);
        engageBT = true;
		if(MayhemTest.starting) {
			MayhemTest.btDone = true;
		}
		engaged = false;
		ending = false;
		EngageBulletTime();
	}
    private void OnEnable()
    {
        GameEvents.gameReset += ResetGame;
    }
    private void OnDisable()
    {
        GameEvents.gameReset -= ResetGame;
    }
    /// <summary>
    /// Clearing engaged on game reset keeps EndingBT from scheduling the automatic return.
    /// </summary>
    private void ResetGame()
    {
        engaged = false;
        engageBT = false;
    }
}
