/*
 * Restores this object's Awake-time scale whenever GameEvents.gameReset fires, and TweenIn shows
 * its dfSprite, then scales it to Vector3.one over scaleUpTime seconds.
 */
using UnityEngine;
using DG.Tweening;

public class LogoInTweenHelper : MonoBehaviour 
{
	Vector3 initialScale;
	void Awake()
	{
		initialScale = transform.localScale;
	}

	void OnEnable()
	{
		GameEvents.gameReset += GameReset;
	}

	void OnDisable()
	{
		GameEvents.gameReset -= GameReset;
	}
	void GameReset()
	{
		transform.localScale = initialScale;
	}

	public void TweenIn(float scaleUpTime)
	{
		if (!GetComponent<dfSprite>().IsVisible)
			GetComponent<dfSprite>().IsVisible = true;

		transform.DOScale(Vector3.one, scaleUpTime);
	}
}
