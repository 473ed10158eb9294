/*
 * Restores baseScale on each pool spawn, undoing any scaling left from the previous use.
 */
using UnityEngine;

public class HitEffectReset : MonoBehaviour
{
    public Vector3 baseScale;

    void OnSpawned()
    {
        transform.localScale = baseScale;
    }
}
