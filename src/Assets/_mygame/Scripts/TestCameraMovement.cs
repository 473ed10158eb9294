// Pixel snapping for the game camera: while rounding is on, LateUpdate puts the camera on whole screen pixels so the pixel art does not shimmer.
using UnityEngine;

public class TestCameraMovement : MonoBehaviour
{
	public bool rounding;

	private Camera cam;

	void Awake()
	{
		cam = GetComponent<Camera>();
	}

	void LateUpdate()
	{
		if (!rounding || cam == null || cam.orthographicSize <= 0f)
			return;
		float pixelsPerUnit = Screen.height / (2f * cam.orthographicSize);
		Vector3 pos = transform.position;
		pos.x = Mathf.Round(pos.x * pixelsPerUnit) / pixelsPerUnit;
		pos.y = Mathf.Round(pos.y * pixelsPerUnit) / pixelsPerUnit;
		transform.position = pos;
	}
}
