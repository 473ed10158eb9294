// Keeps every off-screen pointer (the SpriteRenderers that CompassPointer registers, and the store man's indicator) so menus, the store and death can switch them all off and on again.
using System.Collections.Generic;
using UnityEngine;

public class UIIndicatorCop : MonoBehaviour
{
	public bool bShowIndicators = true;	// new pointers show themselves only while this is on
	public dfSprite storeIndicator;

	private readonly List<SpriteRenderer> indicators = new List<SpriteRenderer>();

	public void AddIndicator(SpriteRenderer sr)
	{
		if (sr != null && !indicators.Contains(sr))
			indicators.Add(sr);
	}

	public void RemoveIndicator(SpriteRenderer sr)
	{
		indicators.Remove(sr);
	}

	public void DisablePointers()
	{
		bShowIndicators = false;
		Prune();
		foreach (SpriteRenderer sr in indicators)
			sr.enabled = false;
		if (storeIndicator != null)
			storeIndicator.IsVisible = false;
	}

	public void EnablePointers()
	{
		bShowIndicators = true;
		Prune();
		foreach (SpriteRenderer sr in indicators)
			sr.enabled = true;
		if (storeIndicator != null && storeIndicator.gameObject.activeInHierarchy)
			storeIndicator.IsVisible = true;
	}

	// Game over: the pointers go back to their pool.
	public void DespawnPointers()
	{
		Prune();
		foreach (SpriteRenderer sr in indicators.ToArray())
			PoolBoss.Despawn(sr.transform);
		indicators.Clear();
	}

	void Prune()
	{
		indicators.RemoveAll(sr => sr == null);
	}
}
