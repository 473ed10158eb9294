// Stand-in for iTween Visual Path Editor (global namespace): a component holding a path's nodes (the host sets them).
using System.Collections.Generic;
using UnityEngine;

public class iTweenPath : MonoBehaviour
{
	public List<Vector3> nodes = new List<Vector3>() { Vector3.zero, Vector3.zero };

	public int nodeCount
	{
		get { return nodes.Count; }
	}
}
