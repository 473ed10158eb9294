/*
 * Sends a pooled shot straight at a stored target point: OnSpawned places the target transform,
 * faces it, spawns spawnFX and caches a fixed velocity that FixedUpdate reapplies while flying is
 * true, and a coroutine despawns the shot after five seconds.
 */
using System.Collections;
using UnityEngine;

public class PlayerShotMoveScript : MonoBehaviour
{
    public Transform target;
    Vector3 targetCoords;
    Vector2 targetDir;
    public float speed = 5;
    public Transform spawnFX;
    Vector2 movement;

    /// <summary>
    /// Clearing it stops FixedUpdate from overwriting the Rigidbody2D velocity; OnSpawned sets it
    /// true again.
    /// </summary>
    internal bool flying = true;

    private void OnSpawned()
    {
        flying = true;
        StartCoroutine(SafetyDespawn());
        if (gameObject.tag == "IntroObject")
        {
            target.position = AbilityMenu.shotTarget;
        }
        else
        {
            target.position = PlayerControl.shotTarget;
        }
        // The target must be placed first; e.g. a target 3 right and 4 up with speed 5 gives
        // movement (3, 4).
        targetDir = GetDirection(target);
        RotateToTarget(target);
        movement = targetDir.normalized * speed;
    }

    // Update is called once per frame
    void Update()
    {
    }

    private void FixedUpdate()
    {
        if (flying)
            GetComponent<Rigidbody2D>().velocity = movement;
    }

    Vector2 GetDirection(Transform targ)
    {
        Vector2 direction = targ.position - transform.position;
        return direction;
    }


    void RotateToTarget(Transform targ)
    {
        Quaternion rotation = Quaternion.LookRotation(targ.position - transform.position, transform.TransformDirection(Vector3.back));
        transform.rotation = new Quaternion(0, 0, rotation.z, rotation.w);
        PoolBoss.SpawnInPool(spawnFX, transform.position, transform.rotation);
    }

    IEnumerator SafetyDespawn()
    {
        yield return new WaitForSeconds(5f);
        PoolBoss.Despawn(transform);
    }
}
