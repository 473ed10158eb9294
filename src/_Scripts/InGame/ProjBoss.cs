/*
 * Holds a live projectile count and a cap. While enabled, the count is zeroed on every gameReset
 * event.
 */
using UnityEngine;

public class ProjBoss : MonoBehaviour {

    public int activeProjectiles;
    public int maxProjectiles;

    void OnEnable()
    {
        GameEvents.gameReset += HandleReset;
    }

    void OnDisable()
    {
        GameEvents.gameReset -= HandleReset;
    }

    void HandleReset()
    {
        activeProjectiles = 0;
    }
}
