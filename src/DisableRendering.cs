// The character's drop-in intro sprite: EnableRenderer shows it for its intro animation (introTime long) and hides it again afterwards; animDone tells waiters the intro is over.
using System.Collections;
using UnityEngine;

public class DisableRendering : MonoBehaviour
{
	public float introTime = 1f;	// length of the "Intro" animation
	public bool animDone = true;

	public void EnableRenderer()
	{
		animDone = false;
		SetRenderers(true);
		StopAllCoroutines();
		StartCoroutine(HideAfterIntro());
	}

	IEnumerator HideAfterIntro()
	{
		yield return new WaitForSeconds(introTime);
		SetRenderers(false);
		animDone = true;
	}

	void SetRenderers(bool on)
	{
		foreach (SpriteRenderer sr in GetComponentsInChildren<SpriteRenderer>())
			sr.enabled = on;
	}
}
