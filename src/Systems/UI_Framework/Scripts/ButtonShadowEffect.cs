/*
 * Flips a button's shadow and blocks its input for 0.3 seconds, then flips the shadow back and
 * makes it interactive again.
 */
using UnityEngine;

using System.Collections;

public class ButtonShadowEffect : MonoBehaviour {

	private dfButton thisButton;

	void Start () {

		thisButton = GetComponent<dfButton>();
	}

	public void ShadowToggle() {

		StartCoroutine(Toggle());

	}

	IEnumerator Toggle() {

		thisButton.Shadow = !thisButton.Shadow;

		thisButton.IsInteractive = false;
	
		// realtimeSinceStartup ignores Time.timeScale, so the 0.3-second pause still ends while
		// the game is paused.
		float pauseEndTime = Time.realtimeSinceStartup + 0.3f;
		
		while (Time.realtimeSinceStartup < pauseEndTime)
			yield return null;

		thisButton.Shadow = !thisButton.Shadow;

		thisButton.IsInteractive = true;
	}
	
}
