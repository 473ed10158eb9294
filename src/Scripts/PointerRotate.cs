using UnityEngine;

/// <summary>
/// Turns this object about its Z axis toward the followed target.
/// </summary>
public class PointerRotate : MonoBehaviour {



	// Use this for initialization
	void Start () 
	{
	}

    //declare the target
    public dfFollowObject follow;

    //track rotations and positions
    Quaternion rotation;
    Vector3 targetPos;
    public Vector3 offset;
    Vector3 thisPos;

	
	// Update is called once per frame
	void Update () 
	{
		//check to see if we have a target
		if(follow.attach != null)
		{
			targetPos = follow.attach.transform.position;
			thisPos = transform.position + offset;
			rotation = Quaternion.LookRotation(targetPos - transform.position, transform.TransformDirection(Vector3.up));
			// Only z and w of the look rotation are kept, so the pointer turns only in the screen
			// plane.
			transform.rotation = new Quaternion(0, 0, rotation.z, rotation.w);
		}
	}
}
