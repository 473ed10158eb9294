// The main camera's follower: in LateUpdate it eases towards its target (the player) at xSmooth/ySmooth and never leaves the arena's bounds (xMin..xMax, yMin..yMax).
using UnityEngine;

public class FollowCamera : MonoBehaviour
{
	public float xMin = -10f;
	public float xMax = 10f;
	public float yMin = -10f;
	public float yMax = 10f;
	public float xSmooth = 8f;		// how fast the camera catches up, per second; high values snap
	public float ySmooth = 8f;
	public bool tracking = true;
	public Transform target;

	void Start()
	{
		if (target == null)
		{
			GameObject player = GameObject.FindGameObjectWithTag("Player");
			if (player != null)
				target = player.transform;
		}
	}

	// The player's teleport hands the camera to the landing point and back.
	public void ChangeTarget(Transform newTarget)
	{
		target = newTarget;
	}

	void LateUpdate()
	{
		if (!tracking || target == null)
			return;
		Vector3 pos = transform.position;
		float x = Mathf.Lerp(pos.x, target.position.x, Mathf.Clamp(xSmooth * Time.deltaTime, 0f, 1f));
		float y = Mathf.Lerp(pos.y, target.position.y, Mathf.Clamp(ySmooth * Time.deltaTime, 0f, 1f));
		x = Mathf.Clamp(x, xMin, xMax);
		y = Mathf.Clamp(y, yMin, yMax);
		transform.position = new Vector3(x, y, pos.z);
	}
}
