// An enemy's off-screen pointer: while enablePointer is on and the enemy lives, a compass pointer (CompassPointer) aims at it, and computedDistance says how far outside the screen it is (world units, 0 when on screen).
using UnityEngine;

public class UIindicator : MonoBehaviour
{
	public Transform compassPointer;		// the pooled CompassPointer prefab
	public bool enablePointer = true;
	public bool checkingDistance;			// true while computedDistance is kept up to date
	public float computedDistance;

	private Transform pointer;
	private bool alive;

	void OnEnable()
	{
		alive = true;
	}

	void OnDisable()
	{
		alive = false;
		DropPointer();
	}

	// The enemy died: its pointer goes at once.
	public void OnDeath()
	{
		alive = false;
		DropPointer();
	}

	void Update()
	{
		if (enablePointer && alive)
		{
			if (pointer == null && compassPointer != null)
			{
				pointer = PoolBoss.SpawnInPool(compassPointer, transform.position, Quaternion.identity);
				CompassPointer cp = pointer.GetComponent<CompassPointer>();
				if (cp != null)
					cp.target = transform;
			}
		}
		else
		{
			DropPointer();
		}

		checkingDistance = alive && Camera.main != null;
		if (checkingDistance)
			computedDistance = DistanceOffScreen(Camera.main);
	}

	float DistanceOffScreen(Camera cam)
	{
		Vector3 sp = cam.WorldToScreenPoint(transform.position);
		float dx = Mathf.Max(0f, Mathf.Max(-sp.x, sp.x - Screen.width));
		float dy = Mathf.Max(0f, Mathf.Max(-sp.y, sp.y - Screen.height));
		float unitsPerPixel = 2f * cam.orthographicSize / Screen.height;
		return new Vector2(dx, dy).magnitude * unitsPerPixel;
	}

	void DropPointer()
	{
		if (pointer == null)
			return;
		PoolBoss.Despawn(pointer);
		pointer = null;
	}
}
