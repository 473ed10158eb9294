// Puts a copy of a UI prefab under the UI camera root while its (pooled) enemy is spawned, and returns it to the pool when the enemy is despawned.
using UnityEngine;

public class UIinstantiate : MonoBehaviour
{
	public Transform uiPrefab;

	private Transform instance;

	void OnSpawned()
	{
		if (uiPrefab == null || instance != null)
			return;
		GameObject root = GameObject.FindGameObjectWithTag("UICameraRoot");
		Vector3 at = root != null ? root.transform.position : transform.position;
		instance = PoolBoss.SpawnInPool(uiPrefab, at, Quaternion.identity);
		if (root != null)
			instance.parent = root.transform;
	}

	void OnDespawned()
	{
		if (instance == null)
			return;
		PoolBoss.Despawn(instance);
		instance = null;
	}
}
