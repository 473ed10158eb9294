/*
 * Despawns itself back to the pool one second after each spawn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemPickupEffect : MonoBehaviour
{
	void OnSpawned()
    {
        StartCoroutine(DespawnAfterWait());
    }

    IEnumerator DespawnAfterWait()
    {
        yield return new WaitForSeconds(1.0f);
        PoolBoss.Despawn(transform);
    }
}
