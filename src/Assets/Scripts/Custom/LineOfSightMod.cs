/*
 * Between StartTrackLOS and StopTrackLOS, casts a ray toward targetMod.target at a fixed rate and
 * stores in HaveSight whether that target is what the ray hits first.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class LineOfSightMod : MonoBehaviour
{
	public TargetMod targetMod;
    public float sightDistance = 16.0f;
	public float updatesPerSecond = 10;
    
	[HideInInspector]
	public Transform sightPoint;

	internal new Transform transform;

	public bool HaveSight;
	private float timeToWait;
	private RaycastHit2D rayHit;
	public LayerMask layerMask;

	void Awake()
	{
		transform = GetComponent<Transform>();
		// Computed once here, so 10 updates per second gives a check every 0.1 s, and later edits
		// to updatesPerSecond have no effect.
		timeToWait = 1.0f / updatesPerSecond;

		if(sightPoint == null)
			sightPoint = transform;

	}

	public void StartTrackLOS()
	{
		StartCoroutine("TrackLOS");
	}
	public void StopTrackLOS()
	{
		StopCoroutine("TrackLOS");
	}
	
	IEnumerator TrackLOS()
	{
		while(true)
		{
			CheckLineOfSight();
			yield return new WaitForSeconds(timeToWait);
		}
	}

	void CheckLineOfSight()
	{
		rayHit = Physics2D.Raycast(sightPoint.position, (targetMod.target.position - sightPoint.position).normalized, sightDistance, layerMask);
		// The ray stops at the first collider in layerMask within sightDistance, so anything in
		// that mask lying between sightPoint and the target clears HaveSight.
		if(rayHit)
		{
			if (rayHit.transform == targetMod.target)
			{
				HaveSight = true;
				return;
			}
		}

		HaveSight = false;
	}
}
