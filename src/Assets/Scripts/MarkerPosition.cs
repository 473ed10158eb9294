/*
 * Each frame, turns this object about Z so it points from the Player-tagged object toward target,
 * plus 45 degrees.
 */
using UnityEngine;

public class MarkerPosition : MonoBehaviour {
    public Transform target;
    public Transform parent;
    Vector3 result;
    Transform player;

	// Use this for initialization
	void Start () {
        DLog.Log("Starting marker");
        player = GameObject.FindGameObjectWithTag("Player").transform;
	}
	

	// Update is called once per frame
	void Update () {
        Vector3 diff = target.position - player.position;
        // Example: a target one unit right and one unit up of the player gives 45, so z becomes
        // 90.
        float rotZ = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
        transform.localEulerAngles = new Vector3(0, 0, rotZ + 45);
    }
}
