// Bobs a flying enemy's sprite object up and down around its resting place (originalPosition, local) while it hovers.
using UnityEngine;

public class Hover : MonoBehaviour
{
	public Vector3 originalPosition;
	public float amplitude = 0.1f;
	public float cyclesPerSecond = 1f;

	private bool hovering;
	private float startTime;

	void Awake()
	{
		originalPosition = transform.localPosition;
	}

	void Update()
	{
		if (hovering)
		{
			float phase = (Time.time - startTime) * cyclesPerSecond * 2f * Mathf.PI;
			transform.localPosition = originalPosition + Vector3.up * (amplitude * Mathf.Sin(phase));
		}
	}

	public void StartHover()
	{
		if (!hovering)
		{
			hovering = true;
			startTime = Time.time;
		}
	}

	public void StopHover()
	{
		hovering = false;
		transform.localPosition = originalPosition;
	}
}
