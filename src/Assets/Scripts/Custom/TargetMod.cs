/*
 * Targets the object tagged Player found in Awake and keeps the squared distance to it in
 * Distance, refreshed at most updatesPerSecond times a second.
 */
using UnityEngine;

public class TargetMod : MonoBehaviour 
{
	public Transform target;
    public HealthMod targetHealth;
    
    public bool TargetIsOnLeftSide 
	{
		get
		{
			return target.position.x < transform.position.x;
		}
	}

	public float Distance;
	public bool trackDistance = true;
	public float updatesPerSecond = 15;

	internal new Transform transform;

    private float timeToWait;
    private float nextUpdate;

    private Transform player;

    void Awake()
    {
        // Awake needs an object tagged Player in the scene; both player and target start as that
        // object.
        player = GameObject.FindGameObjectWithTag("Player").transform;
        transform = GetComponent<Transform>();

        target = GameObject.FindGameObjectWithTag("Player").transform;
        targetHealth = target.GetComponent<HealthMod>();

        timeToWait = 1.0f / updatesPerSecond;
        // Distance is a squared length, so compare it with squared radii.
        Distance = (target.position - transform.position).sqrMagnitude;
    }
		
	void Update()
	{
		if(target != null)
		{
			if(trackDistance)
			{
				if(Time.time > nextUpdate)
				{
					UpdateDistanceImmediate();
                    // With 15 updates per second, the next refresh comes about 0.067 s later.
                    nextUpdate = Time.time + timeToWait;
				}
			}
		}
		else
		{
			DLog.Log("TargetMod has no target." + gameObject.name);
		}
	}

	public void UpdateDistanceImmediate()
	{
        // Measures to the player cached in Awake, not to target, so reassigning target does not
        // change Distance.
        Distance = (player.position - transform.position).sqrMagnitude;
	}
}
