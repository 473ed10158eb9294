// Stand-in for the A* Pathfinding Project (Pathfinding): a Seeker whose paths run straight from start to end over the open arena.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
	public delegate void OnPathDelegate(Path p);

	/// <summary>A computed path: the points to walk through, in order.</summary>
	public class Path
	{
		public List<Vector3> vectorPath = new List<Vector3>();

		/// <summary>True when no path could be found (never here: the arena has no obstacles for the search).</summary>
		public bool error { get; internal set; }
	}

	public class Seeker : MonoBehaviour
	{
		private Path current;

		/// <summary>Plans a straight path; as in A*, the answer comes on the next frame, and a newer request cancels an older one's callback.</summary>
		public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback = null)
		{
			Path p = new Path();
			p.vectorPath.Add(start);
			p.vectorPath.Add(end);
			current = p;
			StartCoroutine(Deliver(p, callback));
			return p;
		}

		private IEnumerator Deliver(Path p, OnPathDelegate callback)
		{
			yield return null;
			if (p == current && callback != null)
				callback(p);
		}
	}
}
