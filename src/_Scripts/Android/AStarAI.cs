using UnityEngine;
using Pathfinding;

public class AStarAI : MonoBehaviour
{
    public Vector3 targetPosition;

    private Seeker seeker;

    public Path path;

    private int currentWaypoint = 0;

    public float speed = 100;

    public float nextWaypointDistance = 3;
    
    public void Start ()
    {
        seeker = GetComponent<Seeker>();
        
        seeker.StartPath(transform.position, targetPosition, OnPathComplete);
	}
    
    public void OnPathComplete(Path p)
    {
        DLog.Log("Yey, we got a path back. Did it have an error? " + p.error);
        if (!p.error)
        {
            path = p;
            currentWaypoint = 0;
        }
    }
    
    public void FixedUpdate()
    {
        if (path == null)
            return;
        
        if (currentWaypoint >= path.vectorPath.Count)
        {
            return;
        }
        
        Vector3 dir = (path.vectorPath[currentWaypoint]-transform.position).normalized;
        dir *= speed * Time.fixedDeltaTime;
        transform.Translate(dir, Space.World);

        if (Vector3.Distance(transform.position,path.vectorPath[currentWaypoint]) < nextWaypointDistance)
        {
            currentWaypoint++;
            return;
        }
    }
}
