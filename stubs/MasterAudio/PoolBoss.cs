// Stand-in for Dark Tonic Pool Boss (global namespace): spawns prefab copies (Instantiate or reuse of a despawned copy) and despawns them (SetActive false).
using System.Collections.Generic;
using UnityEngine;

public class PoolBoss : MonoBehaviour
{
	private class Pool
	{
		public Transform prefab;
		public readonly List<Transform> items = new List<Transform>();
	}

	private static readonly Dictionary<Transform, Pool> poolsByPrefab = new Dictionary<Transform, Pool>();
	private static readonly Dictionary<Transform, Pool> poolsByItem = new Dictionary<Transform, Pool>();

	static PoolBoss()
	{
		Engine.Resetting += Clear;
	}

	private static void Clear()
	{
		poolsByPrefab.Clear();
		poolsByItem.Clear();
	}

	public static Transform SpawnInPool(Transform transToSpawn, Vector3 position, Quaternion rotation)
	{
		return Spawn(transToSpawn, position, rotation, null);
	}

	/// <summary>Reuses a despawned copy of the prefab or makes a new one, places it (under the parent if given), activates it and sends OnSpawned to it and its children.</summary>
	public static Transform Spawn(Transform transToSpawn, Vector3 position, Quaternion rotation, Transform parentTransform)
	{
		if (transToSpawn == null)
		{
			Debug.LogError("[PoolBoss] no Transform passed to Spawn");
			return null;
		}
		Pool pool;
		if (!poolsByPrefab.TryGetValue(transToSpawn, out pool))
		{
			pool = new Pool { prefab = transToSpawn };
			poolsByPrefab[transToSpawn] = pool;
		}
		foreach (Transform dead in pool.items.FindAll(t => t == null))
			poolsByItem.Remove(dead);
		pool.items.RemoveAll(t => t == null);
		Transform item = pool.items.Find(t => !t.gameObject.activeSelf);
		if (item == null)
		{
			item = Instantiate(transToSpawn, position, rotation, parentTransform);
			pool.items.Add(item);
			poolsByItem[item] = pool;
		}
		else
		{
			item.SetParent(parentTransform);
			item.position = position;
			item.rotation = rotation;
		}
		item.gameObject.SetActive(true);
		item.gameObject.BroadcastMessage("OnSpawned", null, SendMessageOptions.DontRequireReceiver);
		return item;
	}

	/// <summary>Sends OnDespawned (to its children too) and deactivates the object; a copy of a pool goes back to it (out from under its parent).</summary>
	public static void Despawn(Transform transToDespawn)
	{
		if (transToDespawn == null)
		{
			Debug.LogError("[PoolBoss] no Transform passed to Despawn");
			return;
		}
		GameObject go = transToDespawn.gameObject;
		if (!go.activeSelf)
			return;
		go.BroadcastMessage("OnDespawned", null, SendMessageOptions.DontRequireReceiver);
		go.SetActive(false);
		if (poolsByItem.ContainsKey(transToDespawn))
			transToDespawn.SetParent(null);
	}

	public static void DespawnAllOfPrefab(Transform transToDespawn)
	{
		Pool pool = FindPool(transToDespawn);
		if (pool == null)
			return;
		foreach (Transform item in pool.items.ToArray())
			if (item != null)
				Despawn(item);
	}

	public static void DespawnAllPrefabs()
	{
		foreach (Pool pool in new List<Pool>(poolsByPrefab.Values))
			foreach (Transform item in pool.items.ToArray())
				if (item != null)
					Despawn(item);
	}

	/// <summary>How many copies of the prefab are spawned (active) now; a spawned copy may stand for its prefab.</summary>
	public static int PrefabSpawnedCount(Transform transPrefab)
	{
		Pool pool = FindPool(transPrefab);
		if (pool == null)
			return 0;
		int n = 0;
		foreach (Transform item in pool.items)
			if (item != null && item.gameObject.activeSelf)
				n++;
		return n;
	}

	private static Pool FindPool(Transform t)
	{
		if (t == null)
			return null;
		Pool pool;
		if (poolsByPrefab.TryGetValue(t, out pool) || poolsByItem.TryGetValue(t, out pool))
			return pool;
		return null;
	}
}
