// Walks its object along a path to its TargetMod's target while PathFindMod lets it (canMove): asks the Seeker for the path, sets pathComplete on arrival and keeps the 8-way facing code (direction) the animations use.
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

public class AIPathing : MonoBehaviour
{
	public float speed = 3f;
	public bool canMove;
	public bool pathComplete;

	// Facing code: 7 right, 8 up-right, 9 up, 1 up-left, 3 left, 4 down-left, 5 down, 6 down-right.
	public int direction = 5;

	// A moving target gets a new path once it is this far from where the current path ends, at most every repathRate seconds.
	public float repathDistance = 0.25f;
	public float repathRate = 0.25f;

	private static readonly int[] sectorCodes = { 3, 4, 5, 6, 7, 8, 9, 1, 3 };

	private TargetMod targetMod;
	private AIController controller;
	private Seeker seeker;
	private List<Vector3> waypoints;
	private int waypointIndex;
	private Vector3 pathEnd;
	private bool waitingForPath;
	private float nextRepathTime;
	private bool wasMoving;

	public bool TargetReached
	{
		get
		{
			Transform target = Target;
			return target != null && (target.position - transform.position).sqrMagnitude <= 0.0025f;
		}
	}

	private Transform Target
	{
		get { return targetMod != null ? targetMod.target : null; }
	}

	void Awake()
	{
		targetMod = GetComponent<TargetMod>();
		controller = GetComponent<AIController>();
		seeker = GetComponent<Seeker>();
	}

	void OnDisable()
	{
		// A despawn drops a pending path request along with the Seeker's coroutine.
		waitingForPath = false;
		wasMoving = false;
	}

	void Update()
	{
		Transform target = Target;
		if (!canMove || target == null)
		{
			wasMoving = false;
			return;
		}
		if (!wasMoving)
		{
			// (Re)started: the old path began somewhere else.
			wasMoving = true;
			waypoints = null;
		}
		if (!waitingForPath && (waypoints == null || TargetMovedAway(target)))
		{
			RequestPath(target.position);
		}
		if (pathComplete || waypoints == null)
		{
			return;
		}
		FollowPath();
	}

	// Turns to face a point (sets direction) without moving.
	public void CallRotate(Vector3 point)
	{
		Vector3 toPoint = point - transform.position;
		if (toPoint.x != 0f || toPoint.y != 0f)
		{
			direction = DirectionCode(toPoint);
		}
	}

	private bool TargetMovedAway(Transform target)
	{
		return Time.time >= nextRepathTime && (target.position - pathEnd).sqrMagnitude > repathDistance * repathDistance;
	}

	private void RequestPath(Vector3 end)
	{
		nextRepathTime = Time.time + repathRate;
		if (seeker == null)
		{
			SetPath(new List<Vector3> { end });
			return;
		}
		waitingForPath = true;
		seeker.StartPath(transform.position, end, OnPathComplete);
	}

	private void OnPathComplete(Path path)
	{
		waitingForPath = false;
		if (path == null || path.error || path.vectorPath == null || path.vectorPath.Count == 0)
		{
			return;
		}
		SetPath(new List<Vector3>(path.vectorPath));
	}

	private void SetPath(List<Vector3> points)
	{
		waypoints = points;
		waypointIndex = 0;
		pathEnd = points[points.Count - 1];
		pathComplete = false;
	}

	private void FollowPath()
	{
		if (waypointIndex < waypoints.Count)
		{
			Vector3 from = transform.position;
			Vector3 to = Vector3.MoveTowards(from, waypoints[waypointIndex], (controller != null ? controller.speed : speed) * Time.deltaTime);
			transform.position = to;
			Vector3 moved = to - from;
			if (moved.x != 0f || moved.y != 0f)
			{
				direction = DirectionCode(moved);
			}
			if (to == waypoints[waypointIndex])
			{
				waypointIndex++;
			}
		}
		// The end of an old path does not count while a new one is on its way.
		if (waypointIndex >= waypoints.Count && !waitingForPath)
		{
			pathComplete = true;
		}
	}

	private static int DirectionCode(Vector3 v)
	{
		float angle = Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg;
		return sectorCodes[Mathf.RoundToInt(angle / 45f) + 4];
	}
}
